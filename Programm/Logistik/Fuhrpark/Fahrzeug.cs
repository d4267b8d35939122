/*
 * Holds one vehicle record on top of LockableDatensatz, filling fields in LoadFieldsRaw and
 * supplying row values in GetSaveParameter. Loading turns stored null or zero foreign keys into -1
 * and a missing category into 12. Saving turns -1, and for some keys 0, back into null parameters.
 * SavePrä throws when required vehicle or holder address fields are empty. For a new vehicle,
 * GetSaveParameter also moves a document folder created under a temporary ID to the ID read from
 * the table status. It also saves the holder address before building the row values, which carry
 * that address's ID.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Dokumentenverwaltung;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Logistik.Tools;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using Daten;
using Fenvito.Dal.Schema;
using WindowsControlLibrary.Base.Helper;

namespace Logistik.Fuhrpark
{
	public class Fahrzeug : LockableDatensatz
	{
		public override TableDefinition TableDefinition { get; } = new TableDefinition(Fenvito.Dal.Schema.Tables.Fahrzeug, Sprachtools.Translate("Fahrzeug"), null);

		private int leistungPs;

		private int hubraumCcm;

		private int lieferantenid;

		private int kategorieid;

		private int kraftstoff;

		private int versichererid;

		/// <summary>
		/// -1 marks no external staff member; GetSaveParameter writes both -1 and 0 as null.
		/// </summary>
		private int fremdid = -1;

		/// <summary>
		/// New vehicles keep 0 here, which GetSaveParameter treats like -1 and writes as null.
		/// </summary>
		private int anlagegutid;

		/// <summary>
		/// -1 marks no staff member; with a real ID here, fremdid must stay 0 or -1 or saving
		/// throws.
		/// </summary>
		private int personalid = -1;

		private decimal anfangsKm;

		private decimal listenpreis;

		private decimal anschaffungspreis;

		private int stdNutzung;

		private string fahrzeugnr = "";

		private string marke = "";

		private string typ = "";

		private string kennzeichen = "";

		private string halterName = "";

		private string versicherungsnehmer = "";

		private string kfzBriefnummer = "";

		private string fahrgestellnummer = "";

		private string motornummer = "";

		private bool archiviert;

		private string reifengrösse = "";

		/// <summary>
		/// Names the document folder of a vehicle that has no real ID yet; GetSaveParameter renames
		/// the folder and rewrites fahrzeugdokumente when the real ID differs.
		/// </summary>
		private string tempid;

		private string doctext = "";

		/// <summary>
		/// Set to true after documents were moved to the new ID; nothing in this class resets it.
		/// </summary>
		private bool doccontrolländern;

		private decimal ust;

		private decimal ustvorabzug;

		private string währung = "";

		/// <summary>
		/// The setter stores 1 or 0, and IsLeasing reads any nonzero value as true.
		/// </summary>
		private short isleasing;

		private ZephirDate beginnafa;

		private int dauerafa;

		private WindowsControlLibrary.AnschriftControls.Anschrift anschriftHalter;

		private DbConnection dbConn;

		private FahrzeugImage image;

		/// <summary>
		/// Supplies the column names for the foreign-key parameters in GetSaveParameter.
		/// </summary>
		private FahrzeugTable table = Fenvito.Dal.Schema.Tables.Fahrzeug;

		private string stdFahrerName = "";

		private string stdFahrerVorname = "";

		private string stdRoute = "";

		private string stdRouteNach = "";

		private string stdRouteVon = "";

		public WindowsControlLibrary.AnschriftControls.Anschrift AnschriftHalter
		{
			get
			{
				return anschriftHalter;
			}
		}

		public FahrzeugImage Image
		{
			get
			{
				return image;
			}
			set
			{
				image = value;
			}
		}

		public ZephirDate BeginnAfA
		{
			get
			{
				return beginnafa;
			}
			set
			{
				beginnafa = value;
			}
		}

		public bool Archiviert
		{
			get
			{
				return archiviert;
			}
			set
			{
				archiviert = value;
			}
		}

		public bool Doccontrolländern
		{
			get
			{
				return doccontrolländern;
			}
			set
			{
				doccontrolländern = value;
			}
		}

		public bool IsLeasing
		{
			get
			{
				return isleasing != 0;
			}
			set
			{
				isleasing = (short)((value == true) ? 1 : 0);
			}
		}

		public decimal AnfangsKm
		{
			get
			{
				return anfangsKm;
			}
			set
			{
				anfangsKm = value;
			}
		}

		public decimal Anschaffungspreis
		{
			get
			{
				return anschaffungspreis;
			}
			set
			{
				anschaffungspreis = value;
			}
		}

		public decimal KmStandAkt
		{
			get
			{
				// Not cached: each read asks FBToolkit for the current reading of this vehicle's
				// ID.
				return FBToolkit.GetAktuellenKmStand(ID);
			}
		}

		public decimal Listenpreis
		{
			get
			{
				return listenpreis;
			}
			set
			{
				listenpreis = value;
			}
		}

		public decimal UST
		{
			get
			{
				return ust;
			}
			set
			{
				ust = value;
			}
		}

		public decimal USTVorabzug
		{
			get
			{
				return ustvorabzug;
			}
			set
			{
				ustvorabzug = value;
			}
		}

		public int Anlagegutid
		{
			get
			{
				return anlagegutid;
			}
			set
			{
				anlagegutid = value;
			}
		}

		public int DauerAfA
		{
			get
			{
				return dauerafa;
			}
			set
			{
				dauerafa = value;
			}
		}

		public int Fremdid
		{
			get
			{
				return fremdid;
			}
			set
			{
				fremdid = value;
			}
		}

		public int HubraumCcm
		{
			get
			{
				return hubraumCcm;
			}
			set
			{
				// Values below MinHubraum (0) throw: -1 throws, 0 is kept. LoadFieldsRaw writes
				// the field directly, so stored values skip this check.
				if (value >= MinHubraum)
				{
					hubraumCcm = value;
					return;
				}
				throw new ArgumentException(Sprachtools.Translate("Der Hubraum darf nicht negativ sein"));
			}
		}

		public int KategorieID
		{
			get
			{
				return kategorieid;
			}
			set
			{
				kategorieid = value;
			}
		}

		public int Kraftstoff
		{
			get
			{
				return kraftstoff;
			}
			set
			{
				kraftstoff = value;
			}
		}

		public static int MinHubraum
		{
			get
			{
				return 0;
			}
		}

		public int Personalid
		{
			get
			{
				return personalid;
			}
			set
			{
				personalid = value;
			}
		}

		public int Versichererid
		{
			get
			{
				return versichererid;
			}
			set
			{
				versichererid = value;
			}
		}

		public int LeistungPs
		{
			get
			{
				return leistungPs;
			}
			set
			{
				leistungPs = value;
			}
		}

		public int Lieferantenid
		{
			get
			{
				return lieferantenid;
			}
			set
			{
				lieferantenid = value;
			}
		}

		public int StdNutzung
		{
			get
			{
				return stdNutzung;
			}
			set
			{
				stdNutzung = value;
			}
		}

		public string Doctext
		{
			get
			{
				return doctext;
			}
			set
			{
				doctext = value;
			}
		}

		public string Fahrgestellnummer
		{
			get
			{
				return fahrgestellnummer;
			}
			set
			{
				fahrgestellnummer = value;
			}
		}

		public string Fahrzeugnr
		{
			get
			{
				return fahrzeugnr;
			}
			set
			{
				fahrzeugnr = value;
			}
		}

		public string HalterName
		{
			get
			{
				return halterName;
			}
			set
			{
				halterName = value;
			}
		}

		public string Kennzeichen
		{
			get
			{
				return kennzeichen;
			}
			set
			{
				kennzeichen = value;
			}
		}

		public string KfzBriefnummer
		{
			get
			{
				return kfzBriefnummer;
			}
			set
			{
				kfzBriefnummer = value;
			}
		}

		public string Marke
		{
			get
			{
				return marke;
			}
			set
			{
				marke = value;
			}
		}

		public string Motornummer
		{
			get
			{
				return motornummer;
			}
			set
			{
				motornummer = value;
			}
		}

		public string Reifengrösse
		{
			get
			{
				return reifengrösse;
			}
			set
			{
				reifengrösse = value;
			}
		}

		public string StdFahrerName
		{
			get
			{
				return stdFahrerName;
			}
			set
			{
				stdFahrerName = value;
			}
		}

		public string StdFahrerVorname
		{
			get
			{
				return stdFahrerVorname;
			}
			set
			{
				stdFahrerVorname = value;
			}
		}

		public string StdRoute
		{
			get
			{
				return stdRoute;
			}
			set
			{
				stdRoute = value;
			}
		}

		public string StdRouteNach
		{
			get
			{
				return stdRouteNach;
			}
			set
			{
				stdRouteNach = value;
			}
		}

		public string StdRouteVon
		{
			get
			{
				return stdRouteVon;
			}
			set
			{
				stdRouteVon = value;
			}
		}

		public string TempID
		{
			get
			{
				return tempid;
			}
			set
			{
				tempid = value;
			}
		}

		public string Typ
		{
			get
			{
				return typ;
			}
			set
			{
				typ = value;
			}
		}

		public string Versicherungsnehmer
		{
			get
			{
				return versicherungsnehmer;
			}
			set
			{
				versicherungsnehmer = value;
			}
		}

		public string Währung
		{
			get
			{
				return währung;
			}
			set
			{
				währung = value;
			}
		}

		/// <summary>
		/// Sets up a new vehicle: -1 for no supplier and no insurer, the currency from FBToolkit,
		/// an empty holder address and an image bound to ID 0.
		/// </summary>
		public Fahrzeug(User User)
		{
			image = new FahrzeugImage();
			lieferantenid = -1;
			versichererid = -1;
			währung = Logistik.Tools.FBToolkit.GetWährung();
			dbConn = DbConnection.Current;
            anschriftHalter = new WindowsControlLibrary.AnschriftControls.Anschrift(true);
		}

		/// <summary>
		/// Loads an existing vehicle through the base class and reads the image stored for the same
		/// ID.
		/// </summary>
		public Fahrzeug(User User, int ID)
            : base(ID, Load: true)
		{
			währung = Logistik.Tools.FBToolkit.GetWährung();
			image = new FahrzeugImage(ID);
			dbConn = DbConnection.Current;
		}

		protected override Parameter[] GetSaveParameter()
		{
			Parameter pKundenID = null;
			Parameter pVersichererid = null;
			Parameter pAnlagegutID = null;
			Parameter pPersID = null;
			Parameter pLeihArbeiterID = null;
            Parameter pKategorieID = null;
			// -1 writes null and a positive ID is written as is; any other value leaves pKundenID
			// null, so its slot in the returned array is null rather than a parameter.
			if (lieferantenid == -1)
			{
				pKundenID = new Parameter(table.KundenID, null);
			}
			else if (lieferantenid > 0)
			{
				pKundenID = new Parameter(table.KundenID, lieferantenid);
			}

            if (versichererid == -1)
			{
				pVersichererid = new Parameter(table.VersichererID, null);
			}
			else if (versichererid > 0)
			{
				pVersichererid = new Parameter(table.VersichererID, versichererid);
			}
			// Here 0 also means none, because new vehicles start with anlagegutid 0.
			if (anlagegutid == 0 || anlagegutid == -1)
			{
				pAnlagegutID = new Parameter(table.AnlagegutID, null);
			}
			else if (anlagegutid > 0)
			{
				pAnlagegutID = new Parameter(table.AnlagegutID, anlagegutid);
			}
			// Staff and external staff exclude each other: without a personalid, fremdid may be
			// written alone; with one, a fremdid other than 0 or -1 throws before anything is
			// returned.
			if (personalid == 0 || personalid == -1)
			{
				pPersID = new Parameter(table.PersID, null);
				if (fremdid == 0 || fremdid == -1)
				{
					pLeihArbeiterID = new Parameter(table.LeihArbID, null);
				}
				else
				{
					pLeihArbeiterID = new Parameter(table.LeihArbID, fremdid);
				}
			}
			else
			{
				pPersID = new Parameter(table.PersID, personalid);
				if (fremdid == 0 || fremdid == -1)
				{
					pLeihArbeiterID = new Parameter(table.LeihArbID, null);
				}
				else
				{
					throw new ArgumentException(Sprachtools.Translate("Es dürfen nicht PersonalID und FremdpersonalID gesetzt sein"));
				}
			}
			// -1 writes null and 0 writes category 12, the same fallback LoadFieldsRaw uses when
			// reading 0.
			if (kategorieid == -1)
			{
				pKategorieID = new Parameter(table.KategorieID, null);
			}
			else if (kategorieid > 0)
			{
				pKategorieID = new Parameter(table.KategorieID, kategorieid);
			}
            else if (kategorieid == 0)
			{
				pKategorieID = new Parameter(table.KategorieID, 12);
			}
			if (base.IsNew)
			{
				DocPfad docPfad = new DocPfad(User.Current);
				// For a new vehicle the table status row is read, and its value at index 10 is
				// used as the ID the new row is compared against.
				IList singleRow = DbConnection.Current.getSingleRow("SHOW TABLE STATUS LIKE 'fahrzeug'");
				string text = "";
				// Stays empty when the status query returns no row.
				if (singleRow != null && singleRow.Count > 0)
				{
					text = singleRow[10].ToString();
				}
				// Nothing moves when the IDs already match, there is no temporary ID or no folder
				// exists for it.
				if (text != tempid && !string.IsNullOrEmpty(tempid) && Directory.Exists(docPfad.Allgemein + "\\" + tempid))
				{
					// The folder is renamed first, then both document columns that hold the old ID
					// are switched to the new one. Setting tempid afterwards keeps a later save
					// from moving anything again.
					Directory.Move(docPfad.Allgemein + "\\" + tempid, docPfad.Allgemein + "\\" + text);
					DbConnection.Current.nonquery("UPDATE fahrzeugdokumente SET DokumentenID = @neueID WHERE DokumentenID = @alteID", new Parameter("@neueID", text), new Parameter("@alteID", tempid));
					DbConnection.Current.nonquery("UPDATE fahrzeugdokumente SET aZielVerzeichnis = @neueID WHERE aZielVerzeichnis = @alteID", new Parameter("@neueID", text), new Parameter("@alteID", tempid));
					doccontrolländern = true;
					tempid = text;
				}
			}
			// Saved before the array is built, because the array reads anschriftHalter.ID.
			anschriftHalter.Save();
			// 26 fixed columns plus the six foreign-key parameters built above; a key whose rule
			// set nothing stays a null slot.
			return new Parameter[32]
			{
				new Parameter("aFahrgestellnummer", fahrgestellnummer),
				new Parameter("aHalterName", halterName),
				new Parameter("HalterAnschriftID", anschriftHalter.ID),
				new Parameter("aKennzeichen", kennzeichen),
				new Parameter("aKFZBriefnummer", kfzBriefnummer),
				new Parameter("aMarke", marke),
				new Parameter("aMotornummer", motornummer),
				new Parameter("aReifengroesse", reifengrösse),
				new Parameter("aTyp", typ),
				new Parameter("bArchiv", archiviert),
				new Parameter("aVersicherungsnehmer", versicherungsnehmer),
				new Parameter("eKraftstoff", kraftstoff),
				new Parameter("StdNutzung", stdNutzung),
				new Parameter("FahrzeugNr", fahrzeugnr),
				new Parameter("fpAnfangsKm", anfangsKm),
				new Parameter("fpAnschaffungspreis", anschaffungspreis),
				new Parameter("fpListenpreis", listenpreis),
				new Parameter("HubraumCcm", hubraumCcm),
				new Parameter("LeistungPs", leistungPs),
				new Parameter("blobBild", image.ImageData),
				new Parameter("aDocText", doctext),
				new Parameter("fpUST", ust),
				new Parameter("fpUSTVorabzug", ustvorabzug),
				new Parameter("bIsLeasing", isleasing),
				new Parameter("dateBeginnAfA", beginnafa),
				new Parameter("DauerAfA", dauerafa),
				pKundenID,
				pVersichererid,
				pAnlagegutID,
				pPersID,
				pLeihArbeiterID,
				pKategorieID
			};
		}

        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            leistungPs = RD.GetInt32("LeistungPs");
            hubraumCcm = RD.GetInt32("HubraumCcm");
            fahrzeugnr = RD.GetString("FahrzeugNr");
            marke = RD.GetString("aMarke");
            typ = RD.GetString("aTyp");
            kennzeichen = RD.GetString("aKennzeichen");
            halterName = RD.GetString("aHalterName");
            // A null or 0 HalterAnschriftID gives a fresh empty address; otherwise the stored
            // address is opened by its ID.
            if (RD.GetNullsafeInt("HalterAnschriftID", 0) == 0)
            {
                anschriftHalter = new WindowsControlLibrary.AnschriftControls.Anschrift(true);
            }
            else
            {
                anschriftHalter = new WindowsControlLibrary.AnschriftControls.Anschrift(RD.GetInt32("HalterAnschriftID"), null);
            }
            versicherungsnehmer = RD.GetString("aVersicherungsnehmer");
            kfzBriefnummer = RD.GetString("aKFZBriefnummer");
            fahrgestellnummer = RD.GetString("aFahrgestellnummer");
            motornummer = RD.GetString("aMotornummer");
            archiviert = RD.GetBoolean("bArchiv");
            reifengrösse = RD.GetString("aReifengroesse");
            anfangsKm = RD.GetDecimal("fpAnfangsKm");
            listenpreis = RD.GetDecimal("fpListenpreis");
            anschaffungspreis = RD.GetDecimal("fpAnschaffungspreis");
            stdNutzung = RD.GetInt32("StdNutzung");
            kategorieid = RD.GetNullsafeInt("KategorieID", 0);
            kraftstoff = RD.GetInt16("eKraftstoff");
            lieferantenid = RD.GetNullsafeInt("KundenID", 0);
            versichererid = RD.GetNullsafeInt("VersichererID", 0);
            anlagegutid = RD.GetNullsafeInt("AnlagegutID", 0);
            personalid = RD.GetNullsafeInt("PersID", 0);
            fremdid = RD.GetNullsafeInt("LeihArbID", 0);
            doctext = RD.GetString("aDocText");
            ust = RD.GetDecimal("fpUST");
            ustvorabzug = RD.GetDecimal("fpUSTVorabzug");
            isleasing = RD.GetInt16("bIsLeasing");
            beginnafa = RD.GetZephirDate("dateBeginnAfA");
            dauerafa = RD.GetInt32("DauerAfA");
            // Null and 0 both arrive as 0 and become -1, the unset marker that GetSaveParameter
            // writes back as null. For example, KundenID null is read as 0, set to -1 and saved
            // again as null.
            if (lieferantenid == 0)
            {
                lieferantenid = -1;
            }
            if (versichererid == 0)
            {
                versichererid = -1;
            }
            if (anlagegutid == 0)
            {
                anlagegutid = -1;
            }
            if (personalid == 0)
            {
                personalid = -1;
            }
            if (fremdid == 0)
            {
                fremdid = -1;
            }
            // A missing category becomes 12, so the next save writes 12 for this vehicle.
            if (kategorieid == 0)
            {
                kategorieid = 12;
            }
            // A StdNutzung above the count of NutzungsArt values falls back to 0; the write goes
            // through the property, which has no range check.
            if (StdNutzung > NutzungsArt.GetValues().Length)
            {
                StdNutzung = 0;
            }
        }

		protected override void SavePrä(bool OnlyIfModified)
		{
			// Throws ZephirIllegalOperationException when make, type, plate or holder name equals
			// the empty string.
			if (marke == "" || typ == "" || kennzeichen == "" || halterName == "")
			{
				throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Felder : Marke Typ\nKennzeichen und Halter dürfen nicht leer sein"));
			}
            // A holder address without street, postal code or city throws ArgumentException
            // instead.
            if (anschriftHalter.Straße == "" || anschriftHalter.Plz == "" || anschriftHalter.Ort == "")
			{
				throw new ArgumentException(Sprachtools.Translate("Die Anschrift des Halters ist unvollständig.\nStraße PLZ und Ort müssen gesetzt sein."));
			}
		}

		/// <summary>
		/// Returns a loaded vehicle typed as its base class, for callers that load records by user
		/// and ID.
		/// </summary>
		public static LockableDatensatz FahrzeugLaden(User User, int ID)
		{
			return new Fahrzeug(User, ID);
		}
	}
}
