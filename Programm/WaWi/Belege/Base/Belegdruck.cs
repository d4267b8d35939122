/*
 * Holds the state for printing a business document (Beleg) and provides helpers for building the
 * print data. It holds the document, its print settings, the print DataSet and its tables, many
 * column references, and flags that select the kind of print. The static constructor turns the
 * separate contact-person feature on once per process, from a license or from a per-user registry
 * value. The instance constructor loads the WaWi setup. The helpers join text lines, spell amounts
 * out as words in several languages, and, for invoices, add a QR image table to the print DataSet
 * and store its row in the database. The document must be set before DataSetAusBelegstammErweitern
 * or ElektronischeRechnungMöglich is used, because both read it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using DatabaseLibrary;
using Daten;
using Daten.Basis;
using Daten.Converter.Math;
using Microsoft.Win32;
using WawiEinrichtung = WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung;
using CrystalDecisions.CrystalReports.Engine;
using WindowsControlLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.ZephirEinrichtung;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Währungen;
using BelegTyp = WindowsControlLibrary.Belege.BelegTyp;
using Threading = System.Threading;
using WaWi.Belege.WaWiEinrichtung;
using WaWi.Belege.Zugferd;


namespace WaWi.Belege.Base
{
	/// <summary>
	/// Enthaelt alle Routinen zum Bedrucken von Angeboten, Auftraegen,
	/// Rechnungen, Mahnungen und Pick-Listen.
	/// </summary>
	public partial class Belegdruck
	{
		public Zollgrund Zollursache;
		/// <summary>
		/// Static, so every instance shares the connection that is current when the type is
		/// initialised. DataSetAusBelegstammErweitern uses it to lock the table and to insert.
		/// </summary>
		private static readonly DbConnection dbConn = DbConnection.Current;
		private DataTable dtAnschriftBelegkopf;
		private readonly WawiEinrichtung wawiEinrichtung;

		private WaWi.Belege.Interfaces.IBeleg beleg;
		public WaWi.Belege.Interfaces.IBeleg Beleg { get { return beleg; } }
		public bool Ausgedruckt { get; private set; }
		private WindowsControlLibrary.Globalization.Sprache empfängerSprache;
		private WindowsControlLibrary.Globalization.IsoCode empfängerSpracheIsoCode;
		private ZephirEinrichtung ze;
		public WaWi.Belege.Zugferd.ZugferdXMLExport Zugferd = null;
		public bool ElektronischeRechnungMöglich
		{
			get
			{
				// Evaluation stops at the first false operand, so beleg is read only when an
				// export object is assigned and ElekRechnung is set. Only outgoing invoices
				// (Ausgangsrechnung) qualify.
				return (Zugferd != null && ElekRechnung && this.beleg.BelegTyp == WindowsControlLibrary.Belege.BelegTyp.Ausgangsrechnung);
			}
		}

		private WaWi.Belege.Allgemein.Lieferanschrift lieferanschriftbelegkopf;
		private WindowsControlLibrary.Belege.BelegDruckeinstellungen belegDruckeinstellungen;
		private WaWi.Belege.WaWiEinrichtung.BelegtypDruckparameter belegdruckparameter;
		private int formularID;


		private readonly Dictionary<int, string> dictStSchl = new Dictionary<int, string>();
		public int FormularID
		{
			get { return formularID; }
			set { formularID = value; }
		}
		private DataSet ds;
		private DataTable sdt;
		private DataTable bdt;
		private DataTable ldt;
		private DataTable dt;
		private DataColumn dc_baDateVersionVon;
		private DataColumn dc_baVersion;
		private DataColumn dcAbgerufeneMenge;
		private DataColumn dcAbrufGesamtmenge;
		private DataColumn dcAlternativ;
		private DataColumn dcAngebotsnummer;
		private DataColumn dcAnschriftTyp;
		private DataColumn dcAnsprechpartner;
		private DataColumn dcBelegID;
		private DataColumn dcBelegKürzel;
		private DataColumn dcBelegNr2;
		private DataColumn dcBelegnummer1_4BC;
		private DataColumn dcBelegnummer2_4BC;
		private DataColumn dcBelegnummer1_Grafikpfad;
		private DataColumn dcBelegnummer2_Grafikpfad;
		private DataColumn dcBereitsgeliefert;
		private DataColumn dcBestellnummer;
		private DataColumn dcBestellnummer4BC;
		private DataColumn dcBestellungPosID;
		private DataColumn dcBez1;
		private DataColumn dcBez2;
		private DataColumn dcBild;
		private DataColumn dcChargentabelleAnzeigen;
		private DataColumn dcDruckBelegSessionID;
		private DataColumn dcEinheit;
		private DataColumn dcEinzelpreis;
		private DataColumn dcEinzelpreisPro;
		private DataColumn dcEinzelpreisProEinheit;
		private DataColumn dcEntsprichtEinheit;
		private DataColumn dcEntsprichtEinzelpreis;
		private DataColumn dcEntsprichtMenge;
		private DataColumn dcFälligkeitsdatum;
		private DataColumn dcFälligkeitsdatum2;
		private DataColumn dcFA_Bemerkung;
		private DataColumn dcFormatPositionsTyp;
		private DataColumn dcGesamtgewicht;
		private DataColumn dcEinzelgewicht;
		private DataColumn dcGesamtpreis;
		private DataColumn dcGewichtEinheit;
		private DataColumn dcIntraLand;
		private DataColumn dcIntraRegion;
		private DataColumn dcKNum;
		private DataColumn dcKundenposition;
		private DataColumn dcLagerbereich;
		private DataColumn dcLagerPlatz;
		private DataColumn dcLGAEBLeistungsdatum;
		private DataColumn dcLGAEBLieferdatum;
		private DataColumn dcLGAEBMenge;
		private DataColumn dcLGAEBPos;
		private DataColumn dcLGAEBQuellzeile;
		private DataColumn dcLieferanschrift;
		private DataColumn dcLieferbedingung;
		private DataColumn dcMenge;
		private DataColumn dcMHD;
		private DataColumn dcNum;
		private DataColumn dcNum2;
		private DataColumn dcObjekt;
		private DataColumn dcPaketnummer;
		private DataColumn dcPos;
		private DataColumn dcPosID;
		private DataColumn dcPositionsanzeige;
		private DataColumn dcPosSteuerSchluessel;
		private DataColumn dcProformabezug;
		private DataColumn dcProjekt;
		private DataColumn dcProjektNR;
		private DataColumn dcQuellzeile;
		private DataColumn dcQuellzeileABR;
		private DataColumn dcRabatt;
		private DataColumn dcRabattiertePreise;
		private DataColumn dcReverseCharge;
		private DataColumn dcRohs;
		private DataColumn dcSCharge;
		private DataColumn dcSChargennummer4BC;
		private DataColumn dcSChargennummerGrafikpfad;
		private DataColumn dcSEinheit;
		private DataColumn dcSkonto;
		private DataColumn dcSMenge;
		private DataColumn dcSMHD;
		private DataColumn dcSModus;
		private DataColumn dcSPos;
		private DataColumn dcSSerienNummern;
		private DataColumn dcSSeriennummer4BC;
		private DataColumn dcSSeriennummerGrafikpfad;
		private DataColumn dcSVersion;
		private DataColumn dcSZeichnungsnummer;
		private DataColumn dcSZeichnungsnummer4BC;
		private DataColumn dcSZeichnungsnummerGrafikpfad;
		private DataColumn dcText1;
		private DataColumn dcText2;
		private DataColumn dcTransportart;
		private DataColumn dcTransportdienst;
		private DataColumn dcTransportversicherung;
		private DataColumn dcTyp;
		private DataColumn dcTypID;
		private DataColumn dcVariantenID;
		private DataColumn dcVerkaufspreis;
		private DataColumn dcVersandinfo;
		private DataColumn dcVersion;
		private DataColumn dcWarennummer;
		private DataColumn dcXTeilsumme;
		private DataColumn dcZeichnungsnummer;
		private DataColumn dcZeichnungsnummer4BC;
		private DataColumn dcLieferantenNummer4BC;
		private DataColumn dcLieferantenGrafikpfad;
		private DataColumn dcZuammenhalten;
		private DataColumn dcZugeordneterGP;
		private DataColumn dcStuecklistenSnr;
		private DataColumn dcStuecklistenSnrGrafikpfad;
		private DataColumn dcKNumGrafikpfad;
		private DataColumn dcbPosID;
		private DataColumn dcbPosNummer;
		private DataColumn dcbKundenArtikelNummer;
		private DataColumn dcbMHD;
		private DataColumn dcbSerienNummer;
		private DataColumn dcbSerienNummerStückliste;
		private DataColumn dcbSerienNummerGrafikpfad;
		private DataColumn dcbSerienNummerStücklisteGrafikpfad;
		private DataColumn dcBruttoNetto;
		private DataColumn dcGewichtDrucken;


		public EventHandler<bool> Closed;
		private KeyValuePair<string, IEcoDmsDokument> belegPDFPfad;

		public bool
			Aufkleberdruck,
			DruckohneFormular,
			ElekRechnung,
			ExportStatus,
			Kassenbondruck;

		private bool druckProjektElementsInBelegKopf;
		private bool kumuliert;
		private bool lagerDruck;
		private bool lieferanschriftdrucken;
		private bool mehrereLieferanschriftenvorhanden;
		/// <summary>
		/// Written only in the static constructor, so its value is fixed for the life of the
		/// process.
		/// </summary>
		private static readonly bool separaterAnsprechpartner;
		public bool Zolldokumentdruck;
		private decimal nettoGesamtWertGaebOhneRabatt;
		private int datatableindexDruckBelegStamm;
		private int druckBelegID;
		private int druckBelegStammID;
		private readonly Calendar cal = CultureInfo.CurrentCulture.Calendar;
		private string firstBelegNr2;
		private int vorgängerBelegID;
		private List<int> vorgängerbelegIDs = new List<int>();
		private int sprachID;
		private string hauptbelegnr2, leistungsEmpfänger;
		private string referenznummer;
		private string referenznummervergleich;
		/// <summary>
		/// Fixed marker text, kept as a static constant for string handling elsewhere in the class.
		/// </summary>
		private static readonly string magicPrefix1 = "@@GÆB@@";
		/// <summary>
		/// An RTF fragment that contains a single empty paragraph.
		/// </summary>
		private static readonly string rtfUmbruch = "{\\rtf1\\ansi\\viewkind4\\uc1\\pard\\lang1031 \\par}";
		/// <summary>
		/// Translated once when the instance is constructed, so later language switches do not
		/// affect this instance.
		/// </summary>
		private readonly string KwString = Sprachtools.Translate("KW");

		static Belegdruck()
		{
			#region Separater Ansprechpartner
			// The license check sets the starting value. The registry can only turn the feature
			// on, because the result is combined with OR.
			separaterAnsprechpartner = CallaTia.Lizenzen.CheckExtendedFeature(CallaTia.Lizenzmodul.Separater_Ansprechpartner);
			try
			{
				// OpenSubKey returns null when the key is missing, and that case is skipped, so
				// the license result stands.
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Valnefen\ZEPHIR\Anpassungen\Pelsavia"))
				{
					if (key != null)
					{
						// When the value is absent, the default 0 becomes "0", which matches
						// neither "1" nor "true" and leaves the flag unchanged.
						string val = key.GetValue("Separater Ansprechpartner", 0).ToString();
						// "true" is compared without regard to case, so "TRUE" and "True" also
						// enable the feature.
						separaterAnsprechpartner |= (val == "1" || string.Equals(val, "true", StringComparison.OrdinalIgnoreCase));
					}
				}
			}
			catch
			{
			}
			#endregion
		}

		public Belegdruck()
		{
			wawiEinrichtung = WawiEinrichtung.GetEinrichtung();
		}

		/// <summary>
		/// Adds Addition followed by CRLF only when it is neither null nor empty, so missing parts
		/// of an address block leave no blank lines.
		/// </summary>
		private string AddLine(string S, string Addition)
		{
			if (!string.IsNullOrEmpty(Addition)) return S + Addition + "\r\n";
			else return S;
		}

		/// <summary>
		/// Spells an amount out as words: the whole units, the currency name, and then the
		/// fractional digits as a second number word when they are non-zero. The sign is dropped.
		/// </summary>
		private string ConvertNumberToText(decimal Zahl, string Iso, Währung Währung)
		{
			string S1;
			// Formats the absolute amount with two decimals in the invariant culture and splits it
			// at the dot. 1234.5m gives "1234.50", so Teile[0] is "1234" and Teile[1] is "50".
			string[] Teile = Math.Abs(Zahl).ToString("f2", CultureInfo.InvariantCulture).Split(new char[] { '.' });

			// The whole-unit part goes into NachKommastellenWert. For 1234.50 that is 1234.
			ulong.TryParse(Teile[0].Trim(), out var NachKommastellenWert);
			ZahlwortConverter z = new ZahlwortConverter();
			// "esp" or "spa" selects Spanish, "fre" selects French and "eng" selects English. Any
			// other code, including null, falls through to German.
			if (Iso == "esp" || Iso == "spa")
			{
				S1 = z.AsSpanischesZahlwort(NachKommastellenWert) + " " + Währung.Bezeichnung;
				// Teile always has two parts, because "f2" output always contains a dot. The
				// fractional words are added only when the cents are non-zero and the currency has
				// decimal places. For 12.07, "07" parses to 7, and the word for 7 follows the
				// currency name with no unit name of its own.
				if (Teile.Length == 2 && ulong.Parse(Teile[1]) != 0 && Währung.Nachkommastellen > 0)
				{
					ulong.TryParse(Teile[1].Trim(), out var VorKommastellenWert);
					S1 = S1 + " " + z.AsSpanischesZahlwort(VorKommastellenWert);
				}
			}
			else
				if (Iso == "fre")
				{
					S1 = z.AsFranzösischesZahlwort(NachKommastellenWert) + " " + Währung.Bezeichnung;
					if (Teile.Length == 2 && ulong.Parse(Teile[1]) != 0 && Währung.Nachkommastellen > 0)
					{
						ulong.TryParse(Teile[1].Trim(), out var VorKommastellenWert);
						S1 = S1 + " " + z.AsFranzösischesZahlwort(VorKommastellenWert);
					}
				}
				else
					if (Iso == "eng")
					{
						S1 = z.AsEnglischesZahlwort(NachKommastellenWert) + " " + Währung.Bezeichnung;
						if (Teile.Length == 2 && ulong.Parse(Teile[1]) != 0 && Währung.Nachkommastellen > 0)
						{
							ulong.TryParse(Teile[1].Trim(), out var VorKommastellenWert);
							S1 = S1 + " " + z.AsEnglischesZahlwort(VorKommastellenWert);
						}
					}
					else
					{
						// This is the fallback for every ISO code not matched above.
						S1 = z.AsDeutschesZahlwort(NachKommastellenWert) + " " + Währung.Bezeichnung;
						if (Teile.Length == 2 && ulong.Parse(Teile[1]) != 0 && Währung.Nachkommastellen > 0)
						{
							ulong.TryParse(Teile[1].Trim(), out var VorKommastellenWert);
							S1 = S1 + " " + z.AsDeutschesZahlwort(VorKommastellenWert);
						}
					}

			return S1;
		}

		/// <summary>
		/// For invoice documents under a ZUGFeRD license, adds a one-row table that carries the QR
		/// image to DS. It then copies that row into druckbelegstamm and keeps the new row ID.
		/// </summary>
		private void DataSetAusBelegstammErweitern(DataSet DS)
		{
			bool bTableLocked = false;
			try
			{
				// For any other document type, or when no ZUGFeRD license is counted, DS is left
				// unchanged.
				if (BelegTypen.IstRechnungsbeleg(this.beleg.BelegTyp) && CallaTia.Lizenzen.GetLicenseCount(CallaTia.Basis.LizenzTyp.ZUGFERD) > 0)
				{
					QRKodierung q = Daten.Wawi.VerweisManager.Instanz.GetQrVonUBLXMLExport(this.beleg as BelegBase, this.wawiEinrichtung);

					// The method returns before any table is added or any lock is taken. The
					// finally block then sees bTableLocked as false and does not unlock.
					if (q == null)
						return;

					DataTable belegStamm = new DataTable("DruckBelegStamm");
					// AllowDBNull permits a QR object whose BildListe is null.
					DataColumn colbildListe = belegStamm.Columns.Add("blobBild", typeof(byte[]));
					colbildListe.AllowDBNull = true;

					DataRow rowBelegstamm = belegStamm.NewRow();
					rowBelegstamm[colbildListe] = q.BildListe;

					belegStamm.Rows.Add(rowBelegstamm);

					DS.Tables.Add(belegStamm);
					// Records the position of the appended table in DS.Tables for later lookup by
					// index.
					this.datatableindexDruckBelegStamm = DS.Tables.Count - 1;


					#region Stamm in datenbank übernehmen

					// The write lock is held across all inserts. bTableLocked is set right after
					// it is taken, so the finally block unlocks only when the lock was actually
					// acquired.
					dbConn.Datenbankverbindung.LockTables("druckbelegstamm", "WRITE");
					bTableLocked = true;
					// WHERE FALSE returns no rows, only the table schema. HasField then filters
					// the DataSet columns down to those that exist in the database table.
					ZephirDataTable dztBelegStamm = new ZephirDataTable(dbConn, "SELECT * FROM druckbelegstamm WHERE FALSE");
					DataColumnCollection columns = DS.Tables["DruckBelegStamm"].Columns;
					ParameterArray insertparam = new ParameterArray
					{
					new Parameter("UserID", User.Current.UserID)
					};
					ParameterArray pa = new ParameterArray();
					// The lowercase name still finds the "DruckBelegStamm" table, because the
					// DataSet falls back to a case-insensitive match when only one table fits. The
					// loop covers the single row that was added above.
					foreach (DataRow dr in DS.Tables["druckbelegstamm"].Rows)
					{
						for (int i = 0; i < columns.Count; i++)
						{
							var columnName = columns[i].ColumnName;

							if (dztBelegStamm.HasField(columnName))
							{
								pa.Add(new Parameter(columnName, dr[columns[i]]));
							}
						}
						// UserID comes last, after the matching row columns, for every inserted
						// row.
						pa.AddRange(insertparam.ToArray());

						#region Insert in Datenbank ausführen
						// Each insert overwrites druckBelegStammID. With the single row, it holds
						// that row's ID.
						this.druckBelegStammID = dbConn.InsertValues_ID("druckbelegstamm", pa.ToArray());
						#endregion
						// Clearing the list keeps parameters from one row out of the next insert.
						pa.Clear();
					}
					#endregion
				}
			}
			catch (Exception ex)
			{
				// Errors are reported, not rethrown. DS may then already contain the QR table
				// while druckBelegStammID was never set.
				VerweisManager.SendException(ex);
			}
			finally
			{
				// The unlock runs on both the normal path and the error path, so the table is
				// never left locked by this method.
				if (bTableLocked) dbConn.UnlockTables();
			}
		}
	}}
