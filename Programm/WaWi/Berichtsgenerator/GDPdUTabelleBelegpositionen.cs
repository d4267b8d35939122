/*
 * Describes one semicolon-separated table of line items for the export, with columns that can be
 * switched on and off. The 24 Write flags decide which optional columns appear. Header, Format and
 * Row each test those flags in the same fixed order, after an ID column that is always written, so
 * the header line, type line and data lines stay column-aligned. A record is emitted by filling
 * the Row fields and reading Row; ResetValues sets them back to empty strings. ListViewItems
 * exposes the flags as checkable list items and reads the user's choices back into them.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WaWi.Berichtsgenerator
{
	public class GDPdUTabelleBelegpositionen : GDPdUTabelle
	{
		#region Header
		/// <summary>
		/// Untranslated keys. Header passes them through Sprachtools.TranslateVar, and the
		/// ListViewItems setter matches items against the same translated text. Renaming a constant
		/// therefore changes both the output header and which list item sets its flag.
		/// </summary>
		public const string HeaderAnteilSteuer = @"Steuer";
		public const string HeaderArtikelnummer = @"Artikelnummer";
		public const string HeaderBelegdatum = @"Belegdatum";
		public const string HeaderBelegnummer = @"Belegnummer";
		public const string HeaderBelegTyp = @"Belegtyp";
		public const string HeaderBezahlt = @"Bezahlt";
		public const string HeaderBezeichnung1 = @"Bezeichnung 1";
		public const string HeaderBezeichnung2 = @"Bezeichnung 2";
		public const string HeaderEinzelpreis = @"Einzelpreis";
		public const string HeaderGesamtpreis = @"Gesamtpreis ohne Steuer";
		public const string HeaderGeschäftspartner = @"Geschäftspartner";
		public const string HeaderID = @"lfnd. Nummer";
		public const string HeaderKonto = @"Konto";
		public const string HeaderKostenstelle = @"Kostenstelle";
		public const string HeaderKostenträger = @"Kostenträger";
		public const string HeaderLieferdatum = @"Lieferdatum";
		public const string HeaderLieferadresseLand = @"Lieferadr. Land";
		public const string HeaderLieferadresseOrt = @"Lieferadr. Ort";
		public const string HeaderLieferadresseStraße = @"Lieferadr. Straße";
		public const string HeaderMenge = @"Menge";
		public const string HeaderMandant = @"Mandant";
		public const string HeaderRabatt = @"Rabatt";
		public const string HeaderSteuerschlüssel = @"Steuerschlüssel";
		public const string HeaderVerbucht = @"Verbucht";
		public const string HeaderBearbeiter = @"Bearbeiter";
		#endregion

		#region Row Variables
		/// <summary>
		/// Text for each column of the record currently being written. Row appends these strings in
		/// place; ResetValues sets them all to empty strings rather than null.
		/// </summary>
		public string RowAnteilSteuer;
		public string RowArtikelnummer;
		public string RowBelegdatum;
		public string RowBelegnummer;
		public string RowBelegTyp;
		public string RowBezahlt;
		public string RowBezeichnung1;
		public string RowBezeichnung2;
		public string RowEinzelpreis;
		public string RowGeschäftspartner;
		public string RowGesamtpreis;
		public string RowID;
		public string RowKonto;
		public string RowKostenstelle;
		public string RowKostenträger;
		public string RowLieferadresseLand;
		public string RowLieferadresseOrt;
		public string RowLieferadresseStraße;
		public string RowLieferdatum;
		public string RowMandant;
		public string RowMenge;
		public string RowRabatt;
		public string RowSteuerschlüssel;
		public string RowVerbucht;
		public string RowBearbeiter;
		#endregion

		#region Where Variables
		/// <summary>
		/// Every column starts enabled, so a new table writes all 25 columns until a flag is
		/// cleared, either directly or through the ListViewItems setter.
		/// </summary>
		public bool WriteAnteilSteuer = true;
		public bool WriteArtikelnummer = true;
		public bool WriteBelegdatum = true;
		public bool WriteBelegnummer = true;
		public bool WriteBelegTyp = true;
		public bool WriteBezahlt = true;
		public bool WriteBezeichnung1 = true;
		public bool WriteBezeichnung2 = true;
		public bool WriteEinzelpreis = true;
		public bool WriteGesamtpreis = true;
		public bool WriteGeschäftspartner = true;
		public bool WriteKonto = true;
		public bool WriteKostenstelle = true;
		public bool WriteKostenträger = true;
		public bool WriteLieferadresseOrt = true;
		public bool WriteLieferadresseLand = true;
		public bool WriteLieferadresseStraße = true;
		public bool WriteLieferdatum = true;
		public bool WriteMandant = true;
		public bool WriteMenge = true;
		public bool WriteRabatt = true;
		public bool WriteSteuerschlüssel = true;
		public bool WriteVerbucht = true;
		public bool WriteBearbeiter = true;
		#endregion

		/// <summary>
		/// Must behave identically in Header, Format, Row and the ListViewItems arrays: the same
		/// column order and the same flag for each column.
		/// </summary>
		public GDPdUTabelleBelegpositionen()
		{
			// Runs first so every Row field holds an empty string. A Row read before any field is
			// filled then yields empty columns between the separators.
			ResetValues();

			// The file name is the translated "Belege" key with a ".csv" extension appended. Both
			// url and datenträgernummer belong to the base class.
			url = Sprachtools.TranslateVar("Belege") + @".csv";
			datenträgernummer = @"Datenträger";
		}

		public override ICollection ListViewItems
		{
			get
			{
				ArrayList erg = new ArrayList();
				
				// The header constants in the order of Header, with their Write flags.
				string[] headers = new string[]{HeaderBelegTyp, HeaderBelegnummer, HeaderBezahlt, HeaderVerbucht, HeaderArtikelnummer, HeaderBezeichnung1, HeaderBezeichnung2, HeaderMenge, HeaderGesamtpreis, HeaderAnteilSteuer, HeaderSteuerschlüssel, HeaderKonto, HeaderKostenstelle, HeaderKostenträger, HeaderEinzelpreis, HeaderRabatt, HeaderLieferdatum, HeaderBelegdatum, HeaderGeschäftspartner, HeaderLieferadresseStraße, HeaderLieferadresseOrt, HeaderLieferadresseLand, HeaderMandant, HeaderBearbeiter};
				// Must stay index-aligned with headers: entry i of writes is the flag for header
				// i. Both arrays hold 24 entries; a column added to one but not the other would
				// pair labels with the wrong flags or run past the end of writes.
				bool[] writes = new bool[]{WriteBelegTyp, WriteBelegnummer, WriteBezahlt, WriteVerbucht, WriteArtikelnummer, WriteBezeichnung1, WriteBezeichnung2, WriteMenge, WriteGesamtpreis, WriteAnteilSteuer, WriteSteuerschlüssel, WriteKonto, WriteKostenstelle, WriteKostenträger, WriteEinzelpreis, WriteRabatt, WriteLieferdatum, WriteBelegdatum, WriteGeschäftspartner, WriteLieferadresseStraße, WriteLieferadresseOrt, WriteLieferadresseLand, WriteMandant, WriteBearbeiter};

				// The ID column is always written and so is not offered for switching off.
				// Every other column is listed, checked according to its Write flag.
				for (int i=0; i< headers.Length; i++)
				{
					// The one-element array gives the item a single subitem, and subitem 0 is the
					// item's own Text. This is what the setter compares against.
					ListViewItem newItem = new ListViewItem(new string[1]);
					newItem.SubItems[0].Text = Sprachtools.TranslateVar (headers[i]);
					newItem.Checked = writes[i];
					erg.Add(newItem);
				}
				
				return erg;
				
			}

			// Each item is compared with the translated headers in the order of this chain, and
			// the first match wins. If two headers translated to the same text, only the earlier
			// flag in the chain could ever be set.
			set
			{
				// Items whose text matches no translated header constant are ignored, and flags
				// whose header is absent from the collection keep their current value.
				foreach (ListViewItem i in value)
				{
					if (i.Text==Sprachtools.TranslateVar(HeaderBelegTyp))
						WriteBelegTyp = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderBelegnummer))
						WriteBelegnummer = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderBezahlt))
						WriteBezahlt = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderVerbucht))
						WriteVerbucht = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderArtikelnummer))
						WriteArtikelnummer = i.Checked; 
					else if (i.Text==Sprachtools.TranslateVar(HeaderBezeichnung1))
						WriteBezeichnung1 = i.Checked; 
					else if (i.Text==Sprachtools.TranslateVar(HeaderBezeichnung2))
						WriteBezeichnung2 = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderMenge))
						WriteMenge = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderGesamtpreis))
						WriteGesamtpreis = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderAnteilSteuer))
						WriteAnteilSteuer = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderSteuerschlüssel))
						WriteSteuerschlüssel = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderKonto))
						WriteKonto = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderKostenstelle))
						WriteKostenstelle = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderKostenträger))
						WriteKostenträger = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderEinzelpreis))
						WriteEinzelpreis = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderRabatt))
						WriteRabatt = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderLieferdatum))
						WriteLieferdatum = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderBelegdatum))
						WriteBelegdatum = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderGeschäftspartner))
						WriteGeschäftspartner = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderLieferadresseStraße))
						WriteLieferadresseStraße = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderLieferadresseOrt))
						WriteLieferadresseOrt = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderLieferadresseLand))
						WriteLieferadresseLand = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderMandant))
						WriteMandant = i.Checked;
					else if (i.Text==Sprachtools.TranslateVar(HeaderBearbeiter))
						WriteBearbeiter = i.Checked;					
				}
			}
		}

		#region Überschreibungen
		/// <summary>
		/// Fixed German description of the table, returned untranslated, unlike the column headers.
		/// </summary>
		public override string Beschreibung
		{
			get
			{
				return "enthält alle Belegpositionen über einen angebenenen Zeitraum";
			}
		}

		/// <summary>
		/// Fixed German name of the table, also returned untranslated.
		/// </summary>
		public override string Bezeichnung
		{
			get
			{
				return "Belegpositionen";
			}
		}
		/// <summary>
		/// Builds the type line that matches Header and Row column for column. Example: with only
		/// WriteBelegnummer and WriteMenge set, back becomes "AlphaNumeric;Numeric;Numeric;", and
		/// the trim returns "AlphaNumeric;Numeric;Numeric".
		/// </summary>
		public override string Format
		{
			get
			{
				// Type of the ID column. It is always present because Header and Row always begin
				// with the ID.
				string back = @"AlphaNumeric;";
				if (WriteBelegTyp)
					back += @"AlphaNumeric;";
								
				if (WriteBelegnummer)
					back += @"Numeric;";

				if (WriteBezahlt)
					back += @"AlphaNumeric;";

				if (WriteVerbucht)
					back += @"AlphaNumeric;";

				if (WriteArtikelnummer)
					back += @"AlphaNumeric;";

				if (WriteBezeichnung1)
					back += @"AlphaNumeric;";

				if (WriteBezeichnung2)
					back += @"AlphaNumeric;";

				if (WriteMenge)
					back += @"Numeric;";

				if (WriteGesamtpreis)
					back += @"Numeric;";

				if (WriteAnteilSteuer)
					back += @"AlphaNumeric;";

				if (WriteSteuerschlüssel)
					back += @"AlphaNumeric;";

				if (WriteKonto)
					back += @"AlphaNumeric;";

				if (WriteKostenstelle)
					back += @"AlphaNumeric;";

				if (WriteKostenträger)
					back += @"AlphaNumeric;";

				if (WriteEinzelpreis)
					back += @"Numeric;";

				if (WriteRabatt)
					back += @"Numeric;";

				// Both date columns are typed Date, while Row appends RowLieferdatum and
				// RowBelegdatum unchanged, so their text has to be in the form the Date type
				// expects.
				if (WriteLieferdatum)
					back += @"Date;";

				if (WriteBelegdatum)
					back += @"Date;";

				if (WriteGeschäftspartner)
					back += @"AlphaNumeric;";

				if (WriteLieferadresseStraße)
					back += @"AlphaNumeric;";

				if (WriteLieferadresseOrt)
					back += @"AlphaNumeric;";

				if (WriteLieferadresseLand)
					back += @"AlphaNumeric;";

				if (WriteMandant)
					back += @"AlphaNumeric;";

				if (WriteBearbeiter)
					back += "AlphaNumeric"+@";";
				
				// Drops the trailing separator left by the last appended column. Because back
				// always starts with a non-empty literal, this branch is always taken here.
				if (back.Length>1)
					return back.Substring (0, back.Length-1);
				else
					return back;
			}
		}

		

		/// <summary>
		/// The column order in this getter is the order of Format and Row. Moving one column means
		/// moving it in all three getters and in both ListViewItems arrays.
		/// </summary>
		public override string Header
		{
			get
			{
				// The ID label comes first regardless of the flags, matching RowID in Row and the
				// leading "AlphaNumeric;" in Format.
				string back = Sprachtools.TranslateVar (HeaderID)+";";
				if (WriteBelegTyp)
					back += Sprachtools.TranslateVar (HeaderBelegTyp) +@";";
                
				if (WriteBelegnummer)
					back += Sprachtools.TranslateVar (HeaderBelegnummer)+@";";

				if (WriteBezahlt)
					back += Sprachtools.TranslateVar (HeaderBezahlt)+@";";

				if (WriteVerbucht)
					back += Sprachtools.TranslateVar (HeaderVerbucht)+@";";

				if (WriteArtikelnummer)
					back += Sprachtools.TranslateVar (HeaderArtikelnummer)+@";";

				if (WriteBezeichnung1)
					back += Sprachtools.TranslateVar (HeaderBezeichnung1)+@";";

				if (WriteBezeichnung2)
					back += Sprachtools.TranslateVar (HeaderBezeichnung2)+@";";

				if (WriteMenge)
					back += Sprachtools.TranslateVar (HeaderMenge)+@";";

				if (WriteGesamtpreis)
					back += Sprachtools.TranslateVar (HeaderGesamtpreis)+@";";

				if (WriteAnteilSteuer)
					back += Sprachtools.TranslateVar (HeaderAnteilSteuer)+@";";

				if (WriteSteuerschlüssel)
					back += Sprachtools.TranslateVar (HeaderSteuerschlüssel)+@";";

				if (WriteKonto)
					back += Sprachtools.TranslateVar (HeaderKonto)+@";";

				if (WriteKostenstelle)
					back += Sprachtools.TranslateVar (HeaderKostenstelle)+@";";

				if (WriteKostenträger)
					back += Sprachtools.TranslateVar (HeaderKostenträger)+@";";

				if (WriteEinzelpreis)
					back += Sprachtools.TranslateVar (HeaderEinzelpreis)+@";";

				if (WriteRabatt)
					back += Sprachtools.TranslateVar (HeaderRabatt)+@";";

				if (WriteLieferdatum)
					back += Sprachtools.TranslateVar (HeaderLieferdatum)+@";";				
				
				if (WriteBelegdatum)
					back += Sprachtools.TranslateVar (HeaderBelegdatum)+@";";

				if (WriteGeschäftspartner)
					back += Sprachtools.TranslateVar (HeaderGeschäftspartner)+@";";

				if (WriteLieferadresseStraße)
					back += Sprachtools.TranslateVar (HeaderLieferadresseStraße)+@";";

				if (WriteLieferadresseOrt)
					back += Sprachtools.TranslateVar (HeaderLieferadresseOrt)+@";";

				if (WriteLieferadresseLand)
					back += Sprachtools.TranslateVar (HeaderLieferadresseLand)+@";";

				if (WriteMandant)
					back += Sprachtools.TranslateVar(HeaderMandant)+@";";

				if (WriteBearbeiter)
					back += Sprachtools.TranslateVar(HeaderBearbeiter)+@";";
				
				// Removes the final ';'. If the ID translation were empty and every flag were off,
				// back would be just ";", which has length 1 and is returned unchanged.
				if (back.Length>1)
					return back.Substring (0, back.Length-1);
				else
					return back;
			}
		}

		

		/// <summary>
		/// Produces one data line from the current Row fields. Text columns go through
		/// ReplaceInvalidChars. RowID, Belegnummer, Bezahlt, Verbucht, the price, tax and discount
		/// columns and both dates are appended unchanged, so a ';' inside any of them would add an
		/// extra column to the line.
		/// </summary>
		public override string Row
		{
			get
			{
				// Always written first. With every flag off and RowID "7", back is "7;" and the
				// trim returns "7".
				string back = RowID+@";";
				if (WriteBelegTyp)
					back += ReplaceInvalidChars (RowBelegTyp)+@";";
                
				if (WriteBelegnummer)
					back += RowBelegnummer+@";";

				if (WriteBezahlt)
					back += RowBezahlt+@";";

				if (WriteVerbucht)
					back += RowVerbucht+@";";

				if (WriteArtikelnummer)
					back += ReplaceInvalidChars (RowArtikelnummer)+@";";

				if (WriteBezeichnung1)
					back += ReplaceInvalidChars (RowBezeichnung1)+@";";

				if (WriteBezeichnung2)
					back += ReplaceInvalidChars (RowBezeichnung2)+@";";

				// Menge goes through ReplaceInvalidChars even though Format types it as Numeric.
				// The other Numeric columns do not.
				if (WriteMenge)
					back += ReplaceInvalidChars (RowMenge)+@";";

				if (WriteGesamtpreis)
					back += RowGesamtpreis+@";";

				if (WriteAnteilSteuer)
					back += RowAnteilSteuer+@";";

				if (WriteSteuerschlüssel)
					back += ReplaceInvalidChars (RowSteuerschlüssel)+@";";

				if (WriteKonto)
					back += ReplaceInvalidChars (RowKonto)+@";";
				
				if (WriteKostenstelle)
					back += ReplaceInvalidChars (RowKostenstelle)+@";";

				if (WriteKostenträger)
					back += ReplaceInvalidChars (RowKostenträger)+@";";
				
				if (WriteEinzelpreis)
					back += RowEinzelpreis+@";";

				if (WriteRabatt)
					back += RowRabatt+@";";

				if (WriteLieferdatum)
					back += RowLieferdatum+@";";				
				
				if (WriteBelegdatum)
					back += RowBelegdatum+@";";

				if (WriteGeschäftspartner)
					back += ReplaceInvalidChars (RowGeschäftspartner)+@";";

				if (WriteLieferadresseStraße)
					back += ReplaceInvalidChars (RowLieferadresseStraße)+@";";

				if (WriteLieferadresseOrt)
					back += ReplaceInvalidChars (RowLieferadresseOrt)+@";";

				if (WriteLieferadresseLand)
					back += ReplaceInvalidChars (RowLieferadresseLand)+@";";

				if (WriteMandant)
					back += ReplaceInvalidChars(RowMandant)+@";";

				if (WriteBearbeiter)
					back += ReplaceInvalidChars(RowBearbeiter)+@";";
        
				// With an empty RowID and every flag off, back is ";" of length 1. It is returned
				// as ";" rather than as an empty string.
				if (back.Length>1)
					return back.Substring (0, back.Length-1);
				else
					return back;
			}
		}

		/// <summary>
		/// Clears every Row field to an empty string without touching the Write flags. Column
		/// selection therefore survives from one record to the next, and only the values are
		/// cleared.
		/// </summary>
		public override void ResetValues()
		{
			RowID = @"";
			RowBelegTyp = @"";
			RowBelegnummer = @"";
			RowBezahlt = @"";
			RowVerbucht = @"";
			RowArtikelnummer = @"";
			RowBezeichnung1 = @"";
			RowBezeichnung2 = @"";
			RowMenge = @"";
			RowGesamtpreis = @"";
			RowAnteilSteuer = @"";
			RowSteuerschlüssel = @"";
			RowKonto = @"";
			RowKostenstelle = @"";
			RowKostenträger = @"";
			RowEinzelpreis = @"";
			RowRabatt = @"";
			RowLieferdatum = @"";
			RowBelegdatum = @"";
			RowGeschäftspartner = @"";
			RowLieferadresseStraße = @"";
			RowLieferadresseOrt = @"";
			RowLieferadresseLand = @"";
			RowMandant = @"";
			RowBearbeiter = @"";
		}
		
		#endregion
	}
}
