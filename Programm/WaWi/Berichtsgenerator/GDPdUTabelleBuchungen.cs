/*
 * Describes a table of bookings for a semicolon-separated export: a running-number column that is
 * always present, followed by 25 optional columns, each switched by its own Write flag. A caller
 * that shows the columns in a list view reads ListViewItems as checkable items, then assigns the
 * edited list back, which updates the flags. Format, Header and Row read the same flags to build
 * the type line, the caption line and one data line. For each record a caller sets the Row fields,
 * reads Row, and clears the fields with ResetValues.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using WindowsControlLibrary.Globalization;

namespace WaWi.Berichtsgenerator
{
	/// <summary>
	/// Overrides the members of GDPdUTabelle for bookings. url and datenträgernummer, which the
	/// constructor sets, are inherited fields, because this class does not declare them.
	/// </summary>
	public class GDPdUTabelleBuchungen : GDPdUTabelle
	{
		/// <summary>
		/// ResetValues runs first, so every Row field is an empty string rather than null before
		/// the first Row read.
		/// </summary>
		public GDPdUTabelleBuchungen()
		{
			ResetValues();
		
			// The file name follows the current language, because the base word is translated
			// before ".csv" is appended. Bezeichnung, by contrast, returns the untranslated word.
			url = Sprachtools.TranslateVar("Buchungen")+".csv";
			// A fixed value that, unlike url, is not passed through Sprachtools.
			datenträgernummer = "Datentraeger";

		}
		/// <summary>
		/// Getter: gives one item per column after the running number, which is never offered and
		/// is always written. Every column is listed in the order of Header, checked according to
		/// its Write flag, so columns switched off can be switched on again.
		/// </summary>
		public override System.Collections.ICollection ListViewItems{
			get{
				// Holds plain ListViewItem objects, the same type the setter casts each element
				// back to.
				ArrayList ret = new ArrayList();
				// h and w are parallel arrays: h[i] and w[i] must name the same column, so index 0
				// pairs HeaderBuchungsnummer with WriteBuchungsnummer. HeaderID is left out of
				// both, so the running number can never be switched off here.
				string[] h = {HeaderBuchungsnummer, HeaderBelegnummer1, HeaderBelegdatum, HeaderWährung, HeaderKonto, HeaderGegenkonto, HeaderUmsatzSoll, HeaderUmsatzHaben, HeaderBuchungstext, HeaderSteuerschlüssel, HeaderSteuersatz, HeaderBuchungsperiode, HeaderBPJahr, HeaderBPMonat, HeaderBPQuartal, HeaderBPStatus, HeaderBPAbgeschlossen, HeaderGeschäftsjahrVon, HeaderGeschäftsjahrBis, HeaderBuchungsdatum, HeaderKontobezeichnung, HeaderGegenkontobezeichnung, HeaderMandant, HeaderBearbeiter, HeaderBelegTyp};
				bool[] w = {WriteBuchungsnummer, WriteBelegnummer1, WriteBelegdatum, WriteWährung, WriteKonto, WriteGegenkonto, WriteUmsatzSoll, WriteUmsatzHaben, WriteBuchungstext, WriteSteuerschlüssel, WriteSteuersatz, WriteBuchungsperiode, WriteBPJahr, WriteBPMonat, WriteBPQuartal, WriteBPStatus, WriteBPAbgeschlossen, WriteGeschäftsjahrVon, WriteGeschäftsjahrBis, WriteBuchungsdatum, WriteKontobezeichnung, WriteGegenkontobezeichnung, WriteMandant, WriteBearbeiter, WriteBelegTyp};
				for(int i=0;i<h.Length;i++)
				{
					// A one-element string array gives the item exactly one subitem. SubItems[0]
					// is the item's own Text, which the setter later compares.
					ListViewItem toadd = new ListViewItem(new string[1]);
					// Captions are shown translated, so the setter must translate in the same
					// language. If the language changes between get and set, no caption matches
					// and every flag keeps its value.
					toadd.SubItems[0].Text = Sprachtools.TranslateVar(h[i]);
					toadd.Checked = w[i];
					ret.Add(toadd);
				}
				return ret;
			}
			// Setter: matches items against the translated Header constants by text. An item whose text
			// matches none is ignored. Columns with no item in the list keep their current
			// setting.
			set{
				// foreach casts each element to ListViewItem, so an element of any other type
				// throws InvalidCastException part-way, after earlier items have already changed
				// their flags. If two items carry the same caption, the later one decides.
				foreach(ListViewItem LVI in value)
				{
					// string == compares ordinally and case-sensitively, so the item text must
					// equal the translation exactly. Each branch translates again for every item,
					// so 25 items matching in list order cost 1+2+...+25 = 325 lookups.
					if(LVI.Text == Sprachtools.TranslateVar(HeaderBuchungsnummer))
					{
						this.WriteBuchungsnummer = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBelegnummer1))
					{
						this.WriteBelegnummer1 = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBelegdatum))
					{
						this.WriteBelegdatum = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderWährung))
					{
						this.WriteWährung = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderKonto))
					{
						this.WriteKonto = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderGegenkonto))
					{
						this.WriteGegenkonto = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderUmsatzSoll))
					{
						this.WriteUmsatzSoll = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderUmsatzHaben))
					{
						this.WriteUmsatzHaben = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBuchungstext))
					{
						this.WriteBuchungstext = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderSteuerschlüssel))
					{
						this.WriteSteuerschlüssel = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderSteuersatz))
					{
						this.WriteSteuersatz = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBuchungsperiode))
					{
						this.WriteBuchungsperiode = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBPJahr))
					{
						this.WriteBPJahr = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBPMonat))
					{
						this.WriteBPMonat = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBPQuartal))
					{
						this.WriteBPQuartal = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBPStatus))
					{
						this.WriteBPStatus = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBPAbgeschlossen))
					{
						this.WriteBPAbgeschlossen = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderGeschäftsjahrVon))
					{
						this.WriteGeschäftsjahrVon = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderGeschäftsjahrBis))
					{
						this.WriteGeschäftsjahrBis = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBuchungsdatum))
					{
						this.WriteBuchungsdatum = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderKontobezeichnung))
					{
						this.WriteKontobezeichnung = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderGegenkontobezeichnung))
					{
						this.WriteGegenkontobezeichnung = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderMandant))
					{
						this.WriteMandant = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBearbeiter))
					{
						this.WriteBearbeiter = LVI.Checked;
					}
						else if(LVI.Text == Sprachtools.TranslateVar(HeaderBelegTyp))
					{
						this.WriteBelegTyp = LVI.Checked;
					}

				}
			}
		}
		/// <summary>
		/// A fixed name that does not go through Sprachtools, unlike the file name built in the
		/// constructor.
		/// </summary>
		public override string Bezeichnung
		{
			get
			{
				return "Buchungen";
			}
		}
		public override string Beschreibung
		{
			get{
				return "enthaelt alle Buchungsvorgaenge über einen angebenenen Zeitraum";
			}
		}
		/// <summary>
		/// Format, Header and Row must test the Write flags in the same order, so that the n-th
		/// type, caption and value describe the same column. A new column has to be added to all
		/// three, to ResetValues and to the list setter.
		/// </summary>
		public override string Format
		{
			get
			{
				// The running number column is always written, so its type always comes first.
				string ret = ("Numeric;");

				// Example: with only WriteBuchungsnummer and WriteBelegdatum true, ret becomes
				// "Numeric;Numeric;Date;" and is returned as "Numeric;Numeric;Date".
				if(WriteBuchungsnummer)
				{
					ret+=("Numeric;");
				}
				if(WriteBelegnummer1)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteBelegdatum)
				{
					ret+=("Date;");
				}
				if(WriteWährung)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteKonto)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteGegenkonto)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteUmsatzSoll)
				{
					ret+=("Numeric;");
				}
				if(WriteUmsatzHaben)
				{
					ret+=("Numeric;");
				}
				if(WriteBuchungstext)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteSteuerschlüssel)
				{
					ret+=("AlphaNumeric;");
				}
				// Steuersatz is declared AlphaNumeric rather than Numeric, and Row passes its
				// value through ReplaceInvalidChars like the other text columns.
				if(WriteSteuersatz)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteBuchungsperiode)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteBPJahr)
				{
					ret+=("Numeric;");
				}
				if(WriteBPMonat)
				{
					ret+=("Numeric;");
				}
				if(WriteBPQuartal)
				{
					ret+=("Numeric;");
				}
				if(WriteBPStatus)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteBPAbgeschlossen)
				{
					ret+=("Date;");
				}
				if(WriteGeschäftsjahrVon)
				{
					ret+=("Date;");
				}
				if(WriteGeschäftsjahrBis)
				{
					ret+=("Date;");
				}
				if(WriteBuchungsdatum)
				{
					ret+=("Date;");
				}
				if(WriteKontobezeichnung)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteGegenkontobezeichnung)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteMandant)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteBearbeiter)
				{
					ret+=("AlphaNumeric;");
				}
				if(WriteBelegTyp)
				{
					ret+=("AlphaNumeric;");
				}
				// Drops the trailing semicolon. ret always holds at least "Numeric;", so this
				// branch is always taken. With only Buchungsnummer on, the result is
				// "Numeric;Numeric".
				if(ret.Length>1)
				{
					return ret.Substring(0,ret.Length-1);
				}
				else
				{
					return ret;
				}

			}
		}
		/// <summary>
		/// Gives the translated column captions. The first column is always the running number.
		/// </summary>
		public override string Header
		{
			get
			{
				Sprachtools.Translate(HeaderID);
				// The running-number caption comes first with no flag test, matching the leading
				// Numeric in Format and RowID in Row.
				string ret = Sprachtools.TranslateVar(HeaderID)+";";

				// Each caption is looked up when Header is read, so the header follows the
				// language active at that moment, not when the flags were set.
				if(WriteBuchungsnummer)
				{
					ret+=Sprachtools.TranslateVar(HeaderBuchungsnummer)+";";
				}
				if(WriteBelegnummer1)
				{
					ret+=Sprachtools.TranslateVar(HeaderBelegnummer1)+";";
				}
				if(WriteBelegdatum)
				{
					ret+=Sprachtools.TranslateVar(HeaderBelegdatum)+";";
				}
				if(WriteWährung)
				{
					ret+=Sprachtools.TranslateVar(HeaderWährung)+";";
				}
				if(WriteKonto)
				{
					ret+=Sprachtools.TranslateVar(HeaderKonto)+";";
				}
				if(WriteGegenkonto)
				{
					ret+=Sprachtools.TranslateVar(HeaderGegenkonto)+";";
				}
				if(WriteUmsatzSoll)
				{
					ret+=Sprachtools.TranslateVar(HeaderUmsatzSoll)+";";
				}
				if(WriteUmsatzHaben)
				{
					ret+=Sprachtools.TranslateVar(HeaderUmsatzHaben)+";";
				}
				if(WriteBuchungstext)
				{
					ret+=Sprachtools.TranslateVar(HeaderBuchungstext)+";";
				}
				if(WriteSteuerschlüssel)
				{
					ret+=Sprachtools.TranslateVar(HeaderSteuerschlüssel)+";";
				}
				if(WriteSteuersatz)
				{
					ret+=Sprachtools.TranslateVar(HeaderSteuersatz)+";";
				}
				if(WriteBuchungsperiode)
				{
					ret+=Sprachtools.TranslateVar(HeaderBuchungsperiode)+";";
				}
				if(WriteBPJahr)
				{
					ret+=Sprachtools.TranslateVar(HeaderBPJahr)+";";
				}
				if(WriteBPMonat)
				{
					ret+=Sprachtools.TranslateVar(HeaderBPMonat)+";";
				}
				if(WriteBPQuartal)
				{
					ret+=Sprachtools.TranslateVar(HeaderBPQuartal)+";";
				}
				if(WriteBPStatus)
				{
					ret+=Sprachtools.TranslateVar(HeaderBPStatus)+";";
				}
				if(WriteBPAbgeschlossen)
				{
					ret+=Sprachtools.TranslateVar(HeaderBPAbgeschlossen)+";";
				}
				if(WriteGeschäftsjahrVon)
				{
					ret+=Sprachtools.TranslateVar(HeaderGeschäftsjahrVon)+";";
				}
				if(WriteGeschäftsjahrBis)
				{
					ret+=Sprachtools.TranslateVar(HeaderGeschäftsjahrBis)+";";
				}
				if(WriteBuchungsdatum)
				{
					ret+=Sprachtools.TranslateVar(HeaderBuchungsdatum)+";";
				}
				if(WriteKontobezeichnung)
				{
					ret+=Sprachtools.TranslateVar(HeaderKontobezeichnung)+";";
				}
				if(WriteGegenkontobezeichnung)
				{
					ret+=Sprachtools.TranslateVar(HeaderGegenkontobezeichnung)+";";
				}
				if(WriteMandant)
				{
					ret+=Sprachtools.TranslateVar(HeaderMandant)+";";
				}
				if(WriteBearbeiter)
				{
					ret+=Sprachtools.TranslateVar(HeaderBearbeiter)+";";
				}
				if(WriteBelegTyp)
				{
					ret+=Sprachtools.TranslateVar(HeaderBelegTyp)+";";
				}
				// Drops the trailing semicolon after the last caption.
				if(ret.Length>1)
				{
					return ret.Substring(0,ret.Length-1);
				}
				else
				{
					// Reached only when ret is a lone semicolon, which happens when every flag is
					// false and the ID caption translates to an empty text.
					return ret;
				}
			}
		}
		/// <summary>
		/// Only the text columns go through ReplaceInvalidChars. Numbers, dates and the rest are
		/// written exactly as set, so callers must pre-format them to match Format and keep them
		/// free of semicolons and line breaks.
		/// </summary>
		public override string Row
		{
			get
			{
				// The running number always leads the row, matching the first Header and Format
				// entries.
				string ret = RowID+";";
				// Example: RowID "1", RowBuchungsnummer "17" and only WriteBuchungsnummer true
				// give "1;17;", which is trimmed to "1;17".
				if(WriteBuchungsnummer)
				{
					ret+=RowBuchungsnummer+";";
				}
				if(WriteBelegnummer1)
				{
					ret+=RowBelegnummer1+";";
				}
				if(WriteBelegdatum)
				{
					ret+=RowBelegdatum+";";
				}
				// Text values pass through the inherited ReplaceInvalidChars before the separator
				// is appended.
				if(WriteWährung)
				{
					ret+=ReplaceInvalidChars(RowWährung)+";";
				}
				if(WriteKonto)
				{
					ret+=ReplaceInvalidChars(RowKonto)+";";
				}
				if(WriteGegenkonto)
				{
					ret+=ReplaceInvalidChars(RowGegenkonto)+";";
				}
				if(WriteUmsatzSoll)
				{
					// Amounts are written raw, so their decimal separator and sign are whatever
					// the caller put into RowUmsatzSoll and RowUmsatzHaben.
					ret+=RowUmsatzSoll+";";
				}
				if(WriteUmsatzHaben)
				{
					ret+=RowUmsatzHaben+";";
				}
				if(WriteBuchungstext)
				{
					ret+=ReplaceInvalidChars(RowBuchungstext)+";";
				}
				if(WriteSteuerschlüssel)
				{
					ret+=ReplaceInvalidChars(RowSteuerschlüssel)+";";
				}
				if(WriteSteuersatz)
				{
					ret+=ReplaceInvalidChars(RowSteuersatz)+";";
				}
				if(WriteBuchungsperiode)
				{
					ret+=ReplaceInvalidChars(RowBuchungsperiode)+";";
				}
				if(WriteBPJahr)
				{
					ret+=RowBPJahr+";";
				}
				if(WriteBPMonat)
				{
					ret+=RowBPMonat+";";
				}
				if(WriteBPQuartal)
				{
					ret+=RowBPQuartal+";";
				}
				if(WriteBPStatus)
				{
					ret+=ReplaceInvalidChars(RowBPStatus)+";";
				}
				if(WriteBPAbgeschlossen)
				{
					ret+=RowBPAbgeschlossen+";";
				}
				if(WriteGeschäftsjahrVon)
				{
					ret+=RowGeschäftsjahrVon+";";
				}
				if(WriteGeschäftsjahrBis)
				{
					ret+=RowGeschäftsjahrBis+";";
				}
				if(WriteBuchungsdatum)
				{
					ret+=RowBuchungsdatum+";";
				}
				if(WriteKontobezeichnung)
				{
					ret+=ReplaceInvalidChars(RowKontobezeichnung)+";";
				}
				if(WriteGegenkontobezeichnung)
				{
					ret+=ReplaceInvalidChars(RowGegenkontobezeichnung)+";";
				}
				if(WriteMandant)
				{
					ret+=ReplaceInvalidChars(RowMandant)+";";
				}
				if(WriteBearbeiter)
				{
					ret+=ReplaceInvalidChars(RowBearbeiter)+";";
				}
				if(WriteBelegTyp)
				{
					ret+=ReplaceInvalidChars(RowBelegTyp)+";";
				}
				// Drops the trailing semicolon. With every column off, only RowID remains.
				if(ret.Length>1)
				{
					return ret.Substring(0,ret.Length-1);
				}
				else
				{
					// Reached when ret is just ";". For example, every flag is false and RowID is
					// still empty after ResetValues, so the row is a lone semicolon.
					return ret;
				}
			}
		}

		/// <summary>
		/// Call between rows so values from the previous row are not written again. The Write flags
		/// are kept.
		/// </summary>
		public override void ResetValues()
		{
			// RowID is cleared too, so every record needs its running number set again before Row
			// is read.
			RowID = "";
			RowBuchungsnummer = "";
			RowBelegnummer1 = "";
			RowBelegdatum = "";
			RowWährung = "";
			RowKonto = "";
			RowGegenkonto = "";
			RowUmsatzSoll = "";
			RowUmsatzHaben = "";
			RowBuchungstext = "";
			RowSteuerschlüssel = "";
			RowSteuersatz = "";
			RowBuchungsperiode = "";
			RowBPJahr = "";
			RowBPMonat = "";
			RowBPQuartal = "";
			RowBPStatus = "";
			RowBPAbgeschlossen = "";
			RowGeschäftsjahrVon = "";
			RowGeschäftsjahrBis = "";
			RowMandant = "";
			RowBuchungsdatum = "";
			RowKontobezeichnung = "";
			RowGegenkontobezeichnung = "";
			RowBearbeiter = "";
			RowBelegTyp = "";
		}

		/// <summary>
		/// These constants are the keys handed to Sprachtools.TranslateVar and, once translated,
		/// the captions the ListViewItems setter matches against. Changing one changes both the
		/// lookup and the match. HeaderID is used only by Header.
		/// </summary>
		public const string HeaderID = "lfnd. Nummer";
		public const string HeaderBearbeiter = "Bearbeiter";
		public const string HeaderBelegdatum = "Belegdatum";
		public const string HeaderBelegnummer1 = "Belegnummer1";
		public const string HeaderBelegTyp = "Belegtyp";
		public const string HeaderBPAbgeschlossen = "BP abgeschlossen";
		public const string HeaderBPJahr = "BP Jahr";
		public const string HeaderBPMonat = "BP Monat";
		public const string HeaderBPQuartal = "BP Quartal";
		public const string HeaderBPStatus = "BP Status";
		public const string HeaderBuchungsdatum = "Buchungsdatum";
		public const string HeaderBuchungsnummer = "Buchungsnummer";
		public const string HeaderBuchungsperiode = "Buchungsperiode (BP)";
		public const string HeaderBuchungstext = "Buchungstext";
		public const string HeaderGegenkonto = "Gegenkonto";
		public const string HeaderGegenkontobezeichnung = "Gegenkonto Bezeichnung";
		public const string HeaderGeschäftsjahrBis = "Geschäftsjahr bis";
		public const string HeaderGeschäftsjahrVon = "Geschäftsjahr von";
		public const string HeaderKonto = "Konto";
		public const string HeaderKontobezeichnung = "Konto Bezeichnung";
		public const string HeaderMandant = "Mandant";
		public const string HeaderSteuersatz = "Steuersatz";
		public const string HeaderSteuerschlüssel = "Steuerschlüssel";
		public const string HeaderUmsatzHaben = "Umsatz Haben";
		public const string HeaderUmsatzSoll = "Umsatz Soll";
		public const string HeaderWährung = "Währung";

		/// <summary>
		/// Callers fill these before each Row read. Row only joins them and does no formatting.
		/// </summary>
		public string RowBearbeiter;
		public string RowBelegdatum;
		/// <summary>
		/// Typed AlphaNumeric in Format, but Row writes it without ReplaceInvalidChars, like the
		/// numeric and date fields.
		/// </summary>
		public string RowBelegnummer1;
		public string RowBelegTyp;
		public string RowBPAbgeschlossen;
		public string RowBuchungsdatum;
		public string RowBPJahr;
		public string RowBPMonat;
		public string RowBPQuartal;
		public string RowBPStatus;
		public string RowBuchungsnummer;
		public string RowBuchungsperiode;
		public string RowBuchungstext;
		public string RowGegenkonto;
		public string RowGegenkontobezeichnung;
		public string RowGeschäftsjahrBis;
		public string RowGeschäftsjahrVon;
		/// <summary>
		/// Written first and unconditionally, and not passed through ReplaceInvalidChars.
		/// </summary>
		public string RowID;
		public string RowKonto;
		public string RowKontobezeichnung;
		public string RowMandant;
		public string RowSteuersatz;
		public string RowSteuerschlüssel;
		public string RowUmsatzHaben;
		public string RowUmsatzSoll;
		public string RowWährung;

		/// <summary>
		/// Every column is on by default until the list setter turns some off.
		/// </summary>
		public bool WriteBearbeiter = true;
		public bool WriteBelegdatum = true;
		public bool WriteBelegnummer1 = true;
		public bool WriteBelegTyp = true;
		public bool WriteBPAbgeschlossen = true;
		public bool WriteBPJahr = true;
		public bool WriteBPMonat = true;
		public bool WriteBPQuartal = true;
		public bool WriteBPStatus = true;
		public bool WriteBuchungsdatum = true;
		/// <summary>
		/// Read by Format, Header, Row and the ListViewItems getter. The flags are public, so code
		/// outside the list setter can also change one directly.
		/// </summary>
		public bool WriteBuchungsnummer = true;
		public bool WriteBuchungsperiode = true;
		public bool WriteBuchungstext = true;
		public bool WriteGegenkonto = true;
		public bool WriteGegenkontobezeichnung = true;
		public bool WriteGeschäftsjahrBis = true;
		public bool WriteGeschäftsjahrVon = true;
		public bool WriteKonto = true;
		public bool WriteKontobezeichnung = true;
		public bool WriteMandant = true;
		public bool WriteSteuersatz = true;
		public bool WriteSteuerschlüssel = true;
		public bool WriteUmsatzHaben = true;
		public bool WriteUmsatzSoll = true;
		public bool WriteWährung = true;

	}
}
