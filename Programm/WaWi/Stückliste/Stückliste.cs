/*
 * Loads, creates, edits, saves, copies and deletes bills of materials (Stücklisten), which are
 * kept as one header row in stuecklisten, position rows in stklst_positionen and per-position
 * serial and batch objects in stklst_posobj. An instance holds the header and the positions in
 * ZephirDataTable objects and reaches their columns through static ordinals that are filled once
 * from the first loaded schema. Positions can point to sub-lists by ArtikelID, and the recursive
 * methods walk these sub-lists to collect articles, supplier-provided parts or exploded
 * quantities. Save and Delete coordinate a DataRowLocker and database transactions. Static helpers
 * do the price, discount and unit-price arithmetic for positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data.Odbc;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatensatzToolkit = DatabaseLibrary.Base.DatensatzToolkit;
using DbConnection = DatabaseLibrary.DbConnection;
using FiBuModul.FiBuEinrichtung;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Artikel.Serials;
using WaWi.Belege.WaWiEinrichtung;


namespace WaWi.Stückliste
{
	/// <summary>
	/// Klasse zum Verwalten von Stücklisten
	/// </summary>
	public class Stückliste : IDatensatz, IDatabaseRow, IEnumerable, ILockableDatensatz
	{
		/// <summary>
		/// Translated notice that ArtikelPrüfenUndWandeln appends to each message about a position
		/// it turns into a direct article.
		/// </summary>
		public static string PosDirektartikelGewandelt = Sprachtools.Translate("Die Position wird in einen Direktartikel umgewandelt.");

		/// <summary>
		/// Created on first access through KategorienListe, with the SL_ID at that moment, and then
		/// reused.
		/// </summary>
		private WindowsControlLibrary.KategorienControls.KategorieListe kategorienListe;

		/// <summary>
		/// Aktueller Benutzer
		/// </summary>
		WindowsControlLibrary.Benutzerverwaltung.User User;

		#region Datenspeicher
		/// <summary>
		/// Header table; after Load or the new-list constructor it holds the single stuecklisten
		/// row that all SL_ properties read and write.
		/// </summary>
		private ZephirDataTable zdt1;
		private ZephirDataTable zdtEinheit;

        /// <summary>
		/// Tabelle mit den Stücklistenpositionen
		/// </summary>
		private ZephirDataTable zdtStkLst;
		/// <summary>
		/// Objects of all positions of this list, read by joining on stklst_positionen; Load groups
		/// its rows into a SingleObjects collection in the Objekte column of the matching position.
		/// </summary>
		private ZephirDataTable zdtStklstObj;
        #endregion

		/// <summary>
		/// Stays null for a new list until Save has produced an ID, and also when creating it
		/// failed in the loading constructor; Editiermodus and Edit then report true, QueryEditmode
		/// reports false.
		/// </summary>
		DataRowLocker drlock;

		/// <summary>
		/// IDs of stuecklisten rows that Save and Discard delete, each together with its text, and
		/// then clear; Discard fills it with sub-list IDs.
		/// </summary>
		internal ArrayList del_table;

        /// <summary>
        /// Only set by the placeholder constructor; a non-zero historyID makes SL_ID and ToString
        /// answer from these two fields instead of the header table.
        /// </summary>
        readonly string historyName;
		int historyID;		

		/// <summary>
		/// Created lazily by History; SL_Bemerkung and SL_Nummer report their changes to it.
		/// </summary>
		DatensatzHistory history;

		/// <summary>Statische Verbindung zur Datenbank</summary>
		private static DbConnection dbConn = null;

        /// <summary>
        /// While true, CalcAuxColumns does nothing; the loading constructor sets it around Load so
        /// the derived columns are computed once, in EndUpdate.
        /// </summary>
        private bool bUpdate;

        /// <summary>
        /// Computed at the end of Load by the three scans of the positions; the public setters can
        /// overwrite them, and nothing else recomputes them.
        /// </summary>
        bool hatChargennummernführung;
		bool hatSeriennummernführung;
		bool hatZeichnungsnummernführung;

        /// <summary>
        /// isnew comes from the constructor used and is cleared by Save; modified makes Load return
        /// early so unsaved rows are not replaced by a reload.
        /// </summary>
        bool isnew, modified;

		/// <summary>
		/// Die einzelnen Spaltenummern der Kopfdatentabelle
		/// </summary>
		static internal int aBemerkung;
		/// <summary>
		/// Column ordinals are static, so all instances share them; they are read from the first
		/// loaded tables, which assumes each instance sees the same column layout. Names beginning
		/// with a, fp or gl belong to the header table, most i names to the position table.
		/// </summary>
		static internal int aBezeichnung;
		static internal int aNummer;
		static internal int aSeriennummer;
		static internal int aKundenartikelnummer;
		static internal int fpEKpreis;
		static internal int fpNetto;
		static internal int glKostenstelleID;
		static internal int glKostentraegerID;
		static internal int glPreislisteID;
		static internal int glStuecklistenID;
		static internal int glProjektID;
		static internal int iArt;
		static internal int iArtikelID;
		static internal int iArtikelnummer;
		static internal int iBaseStklstID;
		static internal int iBeschreibung;
		static internal int iBeschreibung2;
		static internal int iBezeichnung;
		static internal int iBildTag;
		static internal int iChargenAddon;
		static internal int iChargenVorgabe;
		static internal int iDatum;
		static internal int iDeziLohnminuten;
		static internal int iDeziLohnminutenSumme;
		static internal int iDSZ;
		static internal int ieEinheitModus;
		static internal int iEinheitID;
		static internal int iEinzelpreis;
		static internal int iEinzelpreisRabattiert;
		static internal int iEK;
		static internal int iEkFaktorID;
		static internal int iEPMenge;
		static internal int iErtrag;
		static internal int iGesamtlohnkosten;
		static internal int iGesamtpreis;
		static internal int iImportObjekte;
		static internal int iImportOptionen;
		static internal int iKostenstelleID;
		static internal int iKostenträgerID;
		static internal int iLagerplatzID;
		static internal int iLohnkostensatz;
		static internal int iMarge;
		static internal int iMenge;
		static internal int iNeu;
		static internal int iObjekte;
		static internal int iPosition;
		static internal int iRabatt;
		static internal int iRichText;
		static internal int iSerialAddon;
		static internal int iSerialChargenType;
		static internal int iSerialVorgabe;
		static internal int iStklst_PosID;
		static internal int iStSchl_VK;
		static internal int iStuecklistenID;
		static internal int iTexteID;
		static internal int iVersionHash;
		static internal int iVersionsNummer;
		static internal int iZeichnDatum;
		static internal int iZeichnNummer;
		static internal int iZeichnVersion;
		static internal int iZeichnungsDatum;
		static internal int iZeichnungsNummer;
		static internal int iZeichnungsVersion;

        static internal int StSchl_VK;
		static internal int iZeichnungVorgabe;
		static internal int iZeichnungAddon;
		/// <summary>
		/// Set once InitKopfIndices or InitIndices has filled the ordinals, after which both return
		/// at once for the rest of the process.
		/// </summary>
		static private bool bInitIdxHead = false;
		static private bool bInitIdxPos = false;

		/// <summary>
		/// Legt eine neue Stückliste mit der nächsten freien Nummer an
		/// </summary>
		public Stückliste(DbConnection DbConn)
		{
			// The static connection is overwritten by every constructor that takes a connection,
			// so all instances use the most recently passed one.
			dbConn = DbConn;
			string nummer = "";
			string anfang = "";
			string zahl = "";
			User = WindowsControlLibrary.Benutzerverwaltung.User.Current;
			try
			{
				// The number counter is read with FOR UPDATE inside a transaction, so concurrent
				// creators wait for each other until the new value is written and committed.
				dbConn.BeginTransaction_OBSOLETE();
				// An empty or missing counter starts the numbering at "1"; in that branch the
				// counter row is left unchanged.
				nummer = dbConn.gettext("SELECT aWert FROM laufendenummern WHERE aBez='aNummer' FOR UPDATE");
				if (string.IsNullOrEmpty(nummer))
				    nummer = "1";
				else
				{
					int stellen = 0;
					// Candidate is the counter value with its trailing digits raised by one, e.g.
					// "SL0099" gives "SL0100"; anfang, zahl and stellen receive prefix, digits and
					// digit count.
					string neueNummer = GenNeueNummer(nummer, ref anfang, ref zahl, ref stellen);
					string maxNummer = "";
					// The candidate is used only if no list carries that number yet.
					if (dbConn.gettext("SELECT StuecklistenID FROM stuecklisten WHERE aNummer=" + DbTools.ValueToDBValue(neueNummer) + " LIMIT 1") == null)
					    nummer = neueNummer;
					else
					{
						// Builds a LIKE pattern with one '_' wildcard per digit, e.g. prefix "SL"
						// and 4 digits give "SL____", so only numbers with the same prefix and
						// digit count are matched.
						string muster = "".PadLeft(stellen, '_');
						if (anfang.Length > 0)
						    muster = anfang + muster;
						// Finds the highest matching number above the candidate by string
						// comparison; e.g. candidate "SL0100" with "SL0150" in use gives "SL0150",
						// whose successor "SL0151" becomes the new number. With no higher match
						// the candidate's successor "SL0101" is used.
						maxNummer = dbConn.gettext("SELECT MAX(aNummer) FROM stuecklisten WHERE aNummer LIKE " + DbTools.ValueToDBValue(muster) + " AND aNummer>" + DbTools.ValueToDBValue(neueNummer));
						if (maxNummer == null)
						    maxNummer = neueNummer;
						nummer = GenNeueNummer(maxNummer, ref anfang, ref zahl, ref stellen);
					}
					// The counter stores the number handed out, so the next creation starts from
					// it.
					dbConn.UpdateValues("laufendenummern", "aBez='aNummer'", new Parameter("aWert", nummer));
				}
				dbConn.Commit_OBSOLETE();
			}
			catch
			{
				// Any failure while numbering rolls the counter back; construction continues with
				// whatever value nummer held at that moment.
				dbConn.Rollback_OBSOLETE();
			}
			// Load(0) runs before isnew is set, because Load returns at once for new lists; with
			// ID 0 it yields empty tables that still carry the column layout needed by AddRow and
			// the ordinals.
			Load(0);
			isnew = true;
			// The single header row receives all defaults below; the tax key and lab cost rate
			// come from the FiBu parameters and the warehouse setup, the import options from the
			// WaWi setup.
			zdt1.AddRow();
			InitIndices();
			InitKopfIndices();
			zdt1[glStuecklistenID] = 0;
			zdt1[aNummer] = nummer;
			zdt1[aBezeichnung] = "";
			zdt1[aBemerkung] = "";
			zdt1[aSeriennummer] = "";
			zdt1[aKundenartikelnummer] = "";
			zdt1[iDatum] = DateTime.Now;
			zdt1[iNeu] = true;
			zdt1[glPreislisteID] = 0;
			zdt1[StSchl_VK] = FiBuParameter.GetFibuParameter(WindowsControlLibrary.Benutzerverwaltung.User.Current).StSchlVerkaufID;
			zdt1[fpNetto] = 0d;
			zdt1[fpEKpreis] = 0d;
			zdt1[iBaseStklstID] = 0;
			zdt1[iImportOptionen] = (int)WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().DefaultStücklistenImportOptionen;
			zdt1[iImportObjekte] = WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung().DefaultStücklistenImportObjekte;
			zdt1[iTexteID] = 0;
			zdt1[iChargenVorgabe] = 0;
			zdt1[iSerialVorgabe] = 0;
			zdt1[iChargenAddon] = 1;
			zdt1[iSerialAddon] = 1;
			zdt1[iVersionHash] = 0;
			zdt1[iZeichnungVorgabe] = 0;
			zdt1[iZeichnungAddon] = 1;
			zdt1[iVersionsNummer] = 0;
			zdt1[iZeichnungsDatum] = null;
			zdt1[iZeichnungsNummer] = "";
			zdt1[iZeichnungsVersion] = "";
			zdt1[iLohnkostensatz] = LagerEinrichtung.GetEinrichtung().Lohnkostensatz;
			zdt1[iGesamtlohnkosten] = 0;
			zdt1[iDeziLohnminutenSumme] = 0;
			// Default price list for new lists comes from the warehouse setup, overriding the 0
			// written just above.
			SL_PreislisteID = LagerEinrichtung.GetEinrichtung().DefaultStücklistenPreislistenID;
			del_table = new ArrayList();
		}

		/// <summary>
		/// Platzhalter einer gelöschten Stückliste für die Änderungsverfolgung
		/// </summary>
		public Stückliste(string HistoryName, int StücklistenID)
		{
			// Placeholder only: no tables are loaded and zdt1 stays unset, so only SL_ID and
			// ToString answer; Delete passes it to DatensatzHistory to remove history entries of a
			// deleted list.
			historyName = HistoryName;
			historyID = StücklistenID;
		}

		/// <summary>
		/// Lädt eine vorhandene Stückliste
		/// </summary>
		public Stückliste(DbConnection DbConn, int StücklistenID)
		{
			dbConn = DbConn;
			User = WindowsControlLibrary.Benutzerverwaltung.User.Current;
			// BeginUpdate keeps Load's own CalcAuxColumns call from running; EndUpdate then
			// computes the derived columns once for all rows, without the per-row discount query.
			BeginUpdate();
			Load(StücklistenID);
			EndUpdate();
			try
			{
				// A failed lock creation is only logged; the list stays usable and is treated as
				// editable because drlock remains null.
				drlock = new DataRowLocker(WindowsControlLibrary.Benutzerverwaltung.User.Current, "stuecklisten", "StuecklistenID", StücklistenID);
			}
			catch (Exception ex)
			{
				VerweisManager.SendException(ex, null, null, null, null, null, false, MessageOutput.Log);
			}
			// Each loaded list starts with no pending sub-list deletions.
			del_table = new ArrayList();
		}

		/// <summary>
		/// Datum der Stückliste
		/// </summary>
		public DateTime SL_Datum
		{
			get
			{
				return zdt1.GetDateTime(iDatum);
			}
			set
			{
				zdt1[iDatum] = value;
			}
		}

		/// <summary>
		/// Import-Optionen
		/// </summary>
		public ExportType SL_ImportOptionen
		{
			get
			{
				// The stored integer is cast straight to ExportType; the setter stores the enum
				// value.
				return (ExportType) zdt1.GetInt32(iImportOptionen);
			}
			set
			{
				zdt1[iImportOptionen] = value;
			}
		}

		public SerialVorgabe SL_SerialVorgabe
		{
			get
			{
				// Enum values are stored as int; GetByID maps the stored number back, and the
				// setter writes only when the number differs.
				return SerialVorgabe.GetByID(zdt1.GetInt32(iSerialVorgabe));
			}
			set
			{
				if (zdt1.GetInt32(iSerialVorgabe) != (int)value)
					zdt1[iSerialVorgabe] = (int)value;
			}
		}

        public ChargenVorgabe SL_ChargenVorgabe
        {
            get
            {
                return ChargenVorgabe.GetByID(zdt1.GetInt32(iChargenVorgabe));
            }
            set
            {
                if (zdt1.GetInt32(iChargenVorgabe) != (int)value)
                    zdt1[iChargenVorgabe] = (int)value;
            }
        }

		public ZephirDate SL_ZeichnungsDatum
		{
			get
			{
				return zdt1.GetZephirDate(iZeichnungsDatum);
			}
			set
			{
				if (zdt1.GetZephirDate(iZeichnungsDatum) != value)				
				    zdt1[iZeichnungsDatum] = value;
			}
		}

		public DataRowLocker SL_Lock
		{
			get
			{
				return drlock;
			}
		}

		public KategorieListe KategorienListe
		{
			get
			{
				// The category list is keyed by SL_ID at first access, so for an unsaved list it
				// is built with ID 0.
				if (kategorienListe == null)
				    kategorienListe = new KategorieListe(SL_ID, "stuecklistenkategorienzuordnung", "StuecklistenID", KategorieTyp.Stücklisten);
				return kategorienListe;
			}
		}

		public ZephirDataTable DataTable
		{
			get
			{
				return zdtStkLst;
			}
		}

		public ZephirDataTable ObjDataTable
		{
			get
			{
				return zdtStklstObj;
			}
		}

		public ZephirDataTable SL_DataTable
		{
			get
			{
				return zdt1;
			}
		}

		public StücklistenPosition Current
		{
			get
			{
				// Wraps whichever row the position table's cursor is on, so the result depends on
				// the last First, Next, Locate or MoveTo done on DataTable.
				return new StücklistenPosition(this, zdtStkLst.CurrentDataRow);
			}
		}

		public DatensatzHistory History
		{
			get
			{
				if (history == null)
				    history = new DatensatzHistory(HistoryModul.Stückliste, this);
				return history;
			}
		}

        public bool Editiermodus
        {
            get
            {
                // No lock object counts as edit mode, so new lists and lists whose lock failed are
                // editable.
                return drlock == null || drlock.Editiermodus;
            }
        }

        public bool HatChargennummernführung
		{
			get
			{
				return hatChargennummernführung;
			}
			set
			{
				hatChargennummernführung = value;
			}
		}

		public bool HatSeriennummernführung
		{
			get
			{
				return hatSeriennummernführung;
			}
			set
			{
				hatSeriennummernführung = value;
			}
		}

		public bool HatZeichnungsnummernführung
		{
			get
			{
				return hatZeichnungsnummernführung;
			}
			set
			{
				hatZeichnungsnummernführung = value;
			}
		}

		public bool IsNew
		{
			get
			{
				// Reads the row state of the header table, unlike isnew, which follows the
				// constructor used and Save.
				return zdt1.IsNew(0);
			}
		}

		bool IDatensatz.Modified
		{
			get
			{
				return modified;
			}
		}

        public bool Modified
		{
			get
			{
				return modified;
			}
			set
			{
				modified = value;
			}
		}

		public bool SL_Neu
		{
			get
			{
				return zdt1.GetBoolean(iNeu);
			}
			set
			{
				zdt1[iNeu] = value;
			}
		}

		public byte[] imageData;

		public byte[] ImageData {
			get {
				// Every read goes to the database through DbConnection.Current, not the instance
				// connection, and stores the result in the public imageData field; the image row
				// is keyed by the list ID.
				imageData = DbConnection.Current.ReadBlob(
					"stklstbild",
					"blBild",
					"StklstBildID", SL_ID);

				return imageData;
			}
		}

		public decimal SL_EkPreis
        {
            get
            {
                return zdt1.GetDecimal(fpEKpreis);
            }
            set
            {
                zdt1[fpEKpreis] = value;
            }
        }

		/// <summary>
		/// Gesamtlohnkosten der Stückliste (sind in den gesamten Preisen mit drinn)
		/// </summary>
		public decimal SL_GsLohnkosten
		{
			get
			{
				return zdt1.GetDecimal(iGesamtlohnkosten);
			}
			set
			{
				if(zdt1.GetDecimal(iGesamtlohnkosten) != value)
				    zdt1[iGesamtlohnkosten] = value;
			}
		}

		/// <summary>
		/// Gesamtpreis der Stückliste (sind in den gesamten Preisen mit drinn)
		/// </summary>
		public decimal SL_GsNetto
		{
			get
			{
				// Sum of the price total without labour and the labour total, e.g. 800.00 plus
				// 120.00 gives 920.00.
				return SL_Netto + SL_GsLohnkosten;
			}
		}

		/// <summary>
		/// Lohnkostensatz pro Stunden (1/100 €)
		/// </summary>
		public decimal SL_Lohnkostensatz
		{
			get
			{
				return zdt1.GetDecimal(iLohnkostensatz);
			}
			set
			{
				if(zdt1.GetDecimal(iLohnkostensatz) != value)
				    zdt1[iLohnkostensatz] = value;
			}
		}

		/// <summary>
		/// Summe der Lohnminuten der Stückliste in Minuten
		/// </summary>
		public decimal SL_LohnminutenSumme
		{
			get
			{
				// The column holds tenths of minutes: a stored 125 is returned as 12.5 minutes,
				// and setting 12.5 stores 125.
				return zdt1.GetDecimal(iDeziLohnminutenSumme) / 10;
			}
			set
			{
				if (SL_LohnminutenSumme != value)
				    zdt1[iDeziLohnminutenSumme] = (value * 10);
			}
		}

		/// <summary>
		/// Nettogesamtwert der Stücklistenpreise OHNE Lohnkosten
		/// </summary>
		public decimal SL_Netto
		{
			get
			{
				return zdt1.GetDecimal(fpNetto);
			}
			set
			{
				zdt1[fpNetto] = value;
			}
		}

		public int ID
		{
			get
			{
				return SL_ID;
			}
		}					
	
		/// <summary>
		/// StücklistenID des von geöffneten Dokument
		/// </summary>
		public int SL_BaseStklstID
		{
			get
			{
				return zdt1.GetInt32(iBaseStklstID);
			}					   
			set
			{
				zdt1[iBaseStklstID] = value;
			}
		}

		public int SL_BildTag
		{
			get
			{
				return zdt1.GetInt32(iBildTag);
			}
			set
			{
				zdt1[iBildTag] = value;
			}
		}

		public int SL_ChargenAddon
		{
			get
			{
				return zdt1.GetInt32(iChargenAddon);
			}
			set
			{
				if (zdt1.GetInt32(iChargenAddon) != value)				
				    zdt1[iChargenAddon] = value;
			}
		}
        
		public int SL_ID
		{
			get
			{				
				// A placeholder built for history deletion answers with its historyID; all other
				// instances read the header row.
				if (historyID != 0)
					return historyID;
				else
					return zdt1.GetInt32(glStuecklistenID);
			}
		}

		public int SL_ImportObjekte
		{
			get
			{
				return zdt1.GetInt32(iImportObjekte);
			}
			set
			{
				zdt1[iImportObjekte] = value;
			}
		}

		public int SL_KostenstelleID
		{
			get
			{
				return zdt1.GetNullsafeInt(glKostenstelleID);
			}
			set
			{
				zdt1[glKostenstelleID] = DbConnection.NullsafeInt(value);
			}
		}

		public int SL_KostenträgerID
		{
			get
			{
				return zdt1.GetNullsafeInt(glKostentraegerID);
			}
			set
			{
				zdt1[glKostentraegerID] = DbConnection.NullsafeInt(value);
			}
		}

		public int SL_ProjektID
		{
			get
			{
				return zdt1.GetNullsafeInt(glProjektID);
			}
			set
			{
				zdt1[glProjektID] = DbConnection.NullsafeInt(value);
			}
		}

		public int SL_LangtextID
		{
			get
			{
				return zdt1.GetNullsafeInt(iTexteID);
			}
			set
			{
				// A text ID of 0 is stored as NULL in TexteID.
				zdt1[iTexteID] = value == 0 ? DBNull.Value : value;
			}
		}

		public int SL_PreislisteID
		{
			get
			{
				return zdt1.GetInt32(glPreislisteID);
			}
			set
			{
				zdt1[glPreislisteID] = value;
			}
		}

		public int SL_SerialAddon
		{
			get
			{
				return zdt1.GetInt32(iSerialAddon);
			}
			set
			{
				if (zdt1.GetInt32(iSerialAddon) != value)
				    zdt1[iSerialAddon] = value;
			}
		}

		public int SL_StSchl_VK
		{
			get
			{
				// A missing or zero tax key is reported, and on write stored, as the ID of
				// FiBuParameter.NullSteuerschlüssel, so callers never see 0.
				int id = zdt1.GetNullsafeInt(StSchl_VK);

				if (id == 0)
				    id = FiBuParameter.NullSteuerschlüssel.ID ;

				return id;
			}
			set
			{
                int id = value;				

				if (id == 0)
				    id = FiBuParameter.NullSteuerschlüssel.ID ;

				zdt1[StSchl_VK] = DbConnection.NullsafeInt(id);
			}
		}						

		public int SL_Versionsnummer
		{
			get
			{
				return zdt1.GetInt32(iVersionsNummer);
			}
			set
			{
				if (zdt1.GetInt32(iVersionsNummer) != value)
				    zdt1[iVersionsNummer] = value;
            }
		}
                
        public string SL_Bemerkung
        {
            get
            {
                return zdt1.GetString(aBemerkung);
            }
            set
            {
                if (zdt1.GetString(aBemerkung) != value)
                {
                    zdt1[aBemerkung] = value;
                    // The history entry receives an empty string as old value and the new text as
                    // new value.
                    History.OnUpdateValue(Sprachtools.Translate("Bemerkung"), "", value);                    
                }
            }
        }
        
        public string SL_Seriennummer
		{
			get
			{				
				return zdt1.GetString(aSeriennummer);
			}
			set
			{
				if (zdt1.GetString(aSeriennummer) != value)
					zdt1[aSeriennummer] = value;				
			}
		}
		
		public string SL_Kundenartikelnummer
		{
			get
			{
				return zdt1.GetString(aKundenartikelnummer);
			}
			set
			{
				if (zdt1.GetString(aKundenartikelnummer) != value)
					zdt1[aKundenartikelnummer] = value; ;
			}
		}

		public string SL_Bezeichnung
		{
			get
			{
				return zdt1.GetString(aBezeichnung);
			}
			set
			{
				zdt1[aBezeichnung] = value;
			}
		}

		public string SL_Nummer
		{
			get
			{
				// Returns an empty string when the header table has no row or no current row,
				// instead of reading the column.
				if (zdt1.RowCount == 0 || zdt1.Cursor == -1)
				{
					return String.Empty;
				}
				return zdt1.GetString(aNummer);
			}
			set
			{
				if (zdt1.GetString(aNummer) != value)
				{
					zdt1[aNummer] = value;
					History.OnUpdateValue(Sprachtools.Translate("Nummer"), "", value);					
				}
			}
		}

		public string SL_ZeichnungsNummer
		{
			get
			{
				return zdt1.GetString(iZeichnungsNummer);
			}
			set
			{
				if (zdt1.GetString(iZeichnungsNummer) != value)
				    zdt1[iZeichnungsNummer] = value;
			}
		}

		public string SL_ZeichnungsVersion
		{
			get
			{
				return zdt1.GetString(iZeichnungsVersion);
			}
			set
			{
				if (zdt1.GetString(iZeichnungsVersion) != value)
				    zdt1[iZeichnungsVersion] = value;
			}
		}

		public ZeichnungsnummerVorgabe SL_ZeichnungVorgabe
		{
			get
			{
				return ZeichnungsnummerVorgabe.GetByID(zdt1.GetInt32(iZeichnungVorgabe));
			}
			set
			{
				if (zdt1.GetInt32(iZeichnungVorgabe) != (int)value)
					zdt1[iZeichnungVorgabe] = (int)value;
			}
		}

		public int SL_ZeichnungsAddon
		{
			get
			{
				return zdt1.GetInt32(iZeichnungAddon);
			}
			set
			{
				if (zdt1.GetInt32(iZeichnungAddon) != value)				
				    zdt1[iZeichnungAddon] = value;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new SLE(this);
		}

		public void BeginUpdate()
		{
			bUpdate = true;
		}

		public StücklistenPosition GetStücklistenPositionByNummer(Stückliste stklst, int positionsnummer)
		{
			// Walks the given list's position table from the first row and leaves its cursor on
			// the match, or past the end when no position has that number.
			if (stklst == null)
			    return null;

			stklst.DataTable.First();
			while (!stklst.DataTable.EOF)
			{
				StücklistenPosition stsp = stklst.Current;
				if (stsp.Position == positionsnummer)
					return stsp;
				stklst.DataTable.Next();
			}
			return null;
		}

		/// <summary>
		/// Berechnet die Spalten abhängig vom aktuellen Datensatz
		/// </summary>
		/// <param name="All">Alle Spalten für alle Datensätze berechnen</param>
		internal void CalcAuxColumns(bool All, bool New = false)
		{
			int i;
			// Does nothing while an update bracket is open; text positions never get discount,
			// gross profit or margin values.
			if (!bUpdate)
			{
				if (All)
				{
					// The cursor position is saved and restored, so callers keep their current row
					// after a full recalculation.
					i = zdtStkLst.Cursor;
					zdtStkLst.First();
					while (!zdtStkLst.EOF)
					{
						if (zdtStkLst.GetSByte(iArt) != (int)PositionsTyp.Text)
						{
                            // With New set, the discount stored in stklst_positionen is not
                            // queried, which avoids one database read per row; EndUpdate uses this
                            // after loading.
                            if (!New)
							    zdtStkLst[iRabatt] = GetRabatt(zdtStkLst[iStklst_PosID]); // gespeicherten Wert holen
							zdtStkLst[iErtrag] = CalcRohertrag();
							zdtStkLst[iMarge] = CalcMarge();
						}
						zdtStkLst.Next();
					}
					zdtStkLst.MoveTo(i);
				}
				else
				{
					// Without All only the current row is recalculated, and its stored discount is
					// always read back from the database.
					if (zdtStkLst.GetSByte(iArt) != (int)PositionsTyp.Text)
					{
						zdtStkLst[iRabatt] = GetRabatt(zdtStkLst[iStklst_PosID]); // gespeicherten Wert holen
						zdtStkLst[iErtrag] = CalcRohertrag();
						zdtStkLst[iMarge] = CalcMarge();
					}
				}
			}
		}

		internal void SetRabatt(decimal rabatt)
		{
			zdtStkLst[iRabatt] = rabatt;
		}

		private decimal GetRabatt(object PosID)
		{
			object o;
			// Reads the saved discount of one position through the user's connection; a missing
			// row or NULL value yields 0.
			o = User.Datenbankverbindung.getScalar(
				"SELECT fpRabatt FROM stklst_positionen WHERE Stklst_PosID=?",
				new Parameter("Stklst_PosID", PosID));
			return o == null || o == DBNull.Value ? decimal.Zero : Convert.ToDecimal(o);
		}

		private decimal CalcMarge()
		{
			// A position with total price 0 gets margin 0.
			decimal gspr = zdtStkLst.GetDecimal(iGesamtpreis);
			if (gspr == decimal.Zero)
			    return decimal.Zero;
			// Unit cost is fpEK divided by fpEPMenge; e.g. total 200, quantity 10, EK 15 per 1
			// gives cost 150 and margin (200 − 150) / 200 × 100 = 25.
			return (gspr - zdtStkLst.GetDecimal(iMenge) * (zdtStkLst.GetDecimal(iEK) / zdtStkLst.GetDecimal(iEPMenge))) / gspr * 100;
		}

		private decimal CalcRabatt()
		{
			return sCalcRabatt(zdtStkLst.GetDecimal(iEinzelpreis),
				zdtStkLst.GetDecimal(iEPMenge),
				zdtStkLst.GetDecimal(iGesamtpreis),
				zdtStkLst.GetDecimal(iMenge)
                );
		}

		private decimal CalcRohertrag()
		{
			// Gross profit is the total price minus quantity times unit cost; the same numbers as
			// for the margin give 200 − 10 × 15 / 1 = 50.
			return zdtStkLst.GetDecimal(iGesamtpreis) - zdtStkLst.GetDecimal(iMenge) * zdtStkLst.GetDecimal(iEK) / zdtStkLst.GetDecimal(iEPMenge);
		}

		/// <summary>
		/// Stellt fest ob in der Stückliste eine Chargennummernführung besteht
		/// </summary>
		private void Chargennummernführung()
		{
			// The flag becomes true at the first non-text position whose batch handling is not
			// Keine; later positions are not looked at.
			hatChargennummernführung = false;
			foreach (StücklistenPosition stsp in this)
			{
				if (
                    stsp.Art != PositionsTyp.Text
                    && stsp.ChargenNrVerw != ChargenNrVerw.Keine
                )
				{
					hatChargennummernführung = true;
					break;
				}
			}
		}

		/// <summary>
		/// Löscht die aktuell geladene Stückliste
		/// </summary>
		public void Delete()
		{
			// Discard first deletes sub-lists that only exist because of unsaved positions; a new
			// list is then left alone since nothing of it is stored.
			Discard();
			if (!isnew)
			{
				drlock.QueryEditmode();

				// Lists with BaseStklstID 0 are deleted without a number, so their history entries
				// stay; lists derived from a base pass their number so their history is removed as
				// well.
				if (SL_BaseStklstID == 0)
				    Delete(dbConn, null, SL_ID, SL_LangtextID);
				else
				    Delete(dbConn, SL_Nummer, SL_ID, SL_LangtextID);
            }
		}

        public bool Edit()
        {
            // With no lock object editing is always allowed; otherwise the lock decides.
            return drlock==null || drlock.QueryEditmode();
        }

		/// <summary>
		/// Beendet die Änderungsphase
		/// </summary>
		public void EndUpdate()
		{
			bUpdate = false;
			// Closing the update bracket recalculates gross profit and margin for every row,
			// without reading stored discounts.
			CalcAuxColumns(true,true);
		}

		public List<StücklistenPosition> FindKBSinStückliste()
		{
			return FindKBSinStückliste(this);
		}

		public List<StücklistenPosition> FindKBSinStückliste(Stückliste Liste)
		{
			// Collects customer-provided positions of this list and, recursively, of every
			// sub-list, which is loaded from the database with the position's ArtikelID as list
			// ID.
			List<StücklistenPosition> lstsp = new List<StücklistenPosition>();

			foreach (StücklistenPosition stsp in Liste)
			{
				if (stsp.Art == PositionsTyp.Kundenbeistellung)
				    lstsp.Add(stsp);
				else if (stsp.Art == PositionsTyp.Stückliste)
				{
					List<StücklistenPosition> xstsp = FindKBSinStückliste(new Stückliste(DbConnection.Current, stsp.ArtikelID));
					if (xstsp != null)
					    lstsp.AddRange(xstsp);
				}
			}

			return lstsp;
		}

		public List<StücklistenPosition> FindLBSinStückliste()
		{
			return FindLBSinStückliste(this);
		}

		public List<StücklistenPosition> FindLBSinStückliste(Stückliste Liste)
		{
			// Same walk as for customer-provided parts, but collecting supplier-provided
			// positions.
			List<StücklistenPosition> lstsp = new List<StücklistenPosition>();

			foreach (StücklistenPosition stsp in Liste)
			{
				if (stsp.Art == PositionsTyp.Lieferantenbeistellung)
				    lstsp.Add(stsp);
				else if (stsp.Art == PositionsTyp.Stückliste)
				{
					List<StücklistenPosition> xstsp = FindLBSinStückliste(new Stückliste(DbConnection.Current, stsp.ArtikelID));
					if (xstsp != null)
					    lstsp.AddRange(xstsp);
				}
			}

			return lstsp;
		}

		public int FindeLetztePosNr()
		{
			// Highest position number in the list, or 0 for a list without positions.
			int nr = 0;
			foreach (StücklistenPosition stsp in this)
			{
				if (stsp.Position > nr)
				    nr = stsp.Position;
			}
			return nr;
		}

		/// <summary>
		/// Generiert die nächstfolgende Nummer (Stückliste) 
		/// </summary>
		private string GenNeueNummer(string Nummer, ref string An, ref string Nm, ref int J)
		{
			// Counts the trailing digits of Nummer into J and splits off the prefix; e.g. "SL0099"
			// gives J 4, prefix "SL", digits "0099" and the result "SL0100".
			J = 0;
			int i;
			for (i = Nummer.Length - 1; i >= 0; i--)
			{
				if ((Nummer[i] < '0') || (Nummer[i] > '9'))
				    break;
				J++;
			}
			if (J > 0)
			{
				// After the loop i stands on the last non-digit, so the increment makes it the
				// index of the first trailing digit.
				i++;
				An = Nummer.Remove(i, J);
				Nm = Nummer.Remove(0, i);
				i = System.Convert.ToInt32(Nm) + 1;
				// Padding keeps the digit count, so "0099" becomes "0100"; when the number
				// outgrows it, "9999" becomes "10000" and the result is one character longer.
				Nm = i.ToString().PadLeft(Nm.Length, '0');
				return An + Nm;
			}
			else
			{
				// Without trailing digits no successor can be formed: the whole text is treated as
				// prefix and an empty string is returned.
				An = Nummer;
				Nm = "";
				return "";
			}
		}

		public ZList<int> GetStücklistenArtikelIDs(ref ZList<int> ArtikelIDs)
		{
			// ArtikelIDs is replaced by a new list at the start of the call, so any IDs the caller
			// passed in are not kept.
			ArtikelIDs = new ZList<int>();
			ZList<int> kid = new ZList<int>();

			int basisid;
			Lieferantenkatalog lk;

			foreach (StücklistenPosition stsp in this)
			{
				// Text positions and positions with quantity 0 are skipped.
				if (stsp.Art != PositionsTyp.Text && !stsp.Menge.Equals(0))
				{
					if (stsp.Art == PositionsTyp.Katalogartikel)
					{
						// For a catalog position the catalog ID goes into the return value and its
						// base article, if valid, into ArtikelIDs.
						lk = new Lieferantenkatalog(stsp.ArtikelID);
						kid.TryAdd(lk.ID);
						basisid = lk.StammartikelID;
						if (DatensatzToolkit.IsValidID(basisid)) ArtikelIDs.TryAdd(basisid);
					}
					else if (stsp.Art == PositionsTyp.Direktartikel)
					{
						basisid = stsp.ArtikelID;
						if (DatensatzToolkit.IsValidID(basisid)) ArtikelIDs.TryAdd(stsp.ArtikelID);
					}
					else if (stsp.Art == PositionsTyp.Stückliste)
					{
						// Sub-lists are loaded and walked recursively; their catalog IDs are
						// appended to the result.
						Stückliste stkLst = new Stückliste(dbConn, stsp.ArtikelID);
						kid.AddRange(stkLst.GetStücklistenArtikelIDs(ref ArtikelIDs));
					}
					else
					{
						Trace.WriteLine("-> " + stsp.Art.ToString() + " GetStücklistenArtikelIDs() einbauen!!!");
					}
				};

			};



			return kid;
		}

		public List<ArtikelObjekt> GetStücklistenArtikelPositionen(User User,decimal Menge, bool KeineSerials)
		{
			// Starts the cumulative walk with the requested quantity as multiplier and returns the
			// collected stock objects.
			List<ArtikelObjekt> lst = new List<ArtikelObjekt>();
			GetStücklistenArtikelPositionenIDsMitKumulierterMenge(User,lst,Menge,KeineSerials);
			return lst;
		}

		private void GetStücklistenArtikelPositionenIDsMitKumulierterMenge(User User,List<ArtikelObjekt> List, decimal Menge, bool KeineSerials)
		{
			decimal menge;
			foreach (StücklistenPosition stsp in this)
			{
				// Text positions and positions with quantity 0 contribute nothing.
				if (stsp.Art != PositionsTyp.Text && !stsp.Menge.Equals(0))
				{
					Lieferantenkatalog lk = null;

					if (stsp.Art == PositionsTyp.Katalogartikel)
					{
						try
						{
							// When the catalog entry cannot be loaded, the user is warned and the
							// position is turned into a direct article with ArtikelID -1 and an
							// empty article number, both in memory and in stklst_positionen.
							lk = new Lieferantenkatalog(stsp.ArtikelID);
						}
						catch
						{
							VerweisManager.SendMessage_OBSOLETE(
								Sprachtools.Translate("Stückliste")+": "+ SL_Nummer+"\r\n" +
								Sprachtools.Translate("Der Katalogartikel {0} {1} konnte nicht gefunden werden.\r\n(Die Position wird in einen Direktartikel umgewandelt.)",
								stsp.Artikelnummer,stsp.Bezeichnung)
								,Sprachtools.S_Achtung, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							stsp.Art = PositionsTyp.Direktartikel;
							stsp.Artikelnummer = "";
							stsp.ArtikelID = -1;
							dbConn.UpdateValues("stklst_positionen", "Stklst_PosID="+ stsp.ID,
								new Parameter("aArtikelnummer",""),
								new Parameter("ArtikelID",-1),
								new Parameter("Art",stsp.Art)
							);
						}
					}

					// Only catalog entries that loaded and direct articles reach the stock
					// calculation; a failure anywhere inside it skips the whole position through
					// the catch below.
					if (lk != null || stsp.Art == PositionsTyp.Direktartikel)
					{						
						try
						{
							if (lk != null ||
								DatensatzToolkit.IsValidID(stsp.ArtikelID)
							)
							{
								// Direktartikel oder Katalogartikel -> keine Stückliste oder Text
								// ReSharper disable once AssignNullToNotNullAttribute
								Variante artikel = lk == null ? Variante.Load(stsp.ArtikelID) : lk.Artikel;
								Basisartikel basis = artikel.BasisArtikel;
                                
								decimal stkMenge;

								menge = 0;
								// Positions with serial or batch objects produce one entry per
								// object, or per storage place, and set menge to 0 so no plain
								// quantity entry follows.
								if (stsp.Objekte != null && stsp.Objekte.Count>0)
								{									
									if (KeineSerials)
									{
										// With KeineSerials the objects are grouped by storage
										// place: the object's own place, else the position's
										// place, else null. Quantities are summed per place, while
										// Artikel, EKP and the places are overwritten by each
										// object, so the last object of a place sets them.
										Dictionary<LagerPlatz, ArtikelObjekt> lAobj = new Dictionary<LagerPlatz, ArtikelObjekt>();
										foreach (SingleObject sobj in stsp.Objekte)
										{
											ArtikelObjekt aobj;
											LagerPlatz lp;
											if (DatensatzToolkit.IsValidID(sobj.LagerplatzID)) lp = LagerManager.GetLagerPlatz(sobj.LagerplatzID);
											else if (DatensatzToolkit.IsValidID(stsp.LagerplatzID)) lp = LagerManager.GetLagerPlatz(stsp.LagerplatzID);
											else lp = null;
											if (lAobj.ContainsKey(lp))
											{
												aobj = lAobj[lp];
											}
											else
											{
												aobj = new ArtikelObjekt();
												lAobj.Add(lp, aobj);
											}
											// The object quantity takes the sign of the requested
											// quantity, and the entry then gets the position's
											// sign and the requested amount; e.g. object 2,
											// requested −3, position quantity 1 give stkMenge −2
											// and an entry of −6.
											stkMenge = sobj.Menge * Math.Sign(Menge);

											aobj.Artikel = artikel;
											aobj.Menge += stkMenge * Math.Sign(stsp.Menge) * Math.Abs(Menge);
											aobj.EKP = Math.Abs(sobj.EKP);
											aobj.LagerPlatz = lp;
											aobj.LagerplanungsObjekt = stsp;
											aobj.UrsprungsLagerPlatz = lp;
										}
										List.AddRange(lAobj.Values);
										menge = 0;
									}
									else
									{
										// Without KeineSerials each object gives its own entry and
										// keeps a reference to the object.
										foreach (SingleObject sobj in stsp.Objekte)
										{
											ArtikelObjekt aobj = new ArtikelObjekt();
											stkMenge = sobj.Menge * Math.Sign(Menge);

											aobj.Artikel = artikel;
											aobj.Menge = stkMenge * Math.Sign(stsp.Menge) * Math.Abs(Menge);
											aobj.EKP = Math.Abs(sobj.EKP);
											aobj.LagerObjekt = sobj;
											if (DatensatzToolkit.IsValidID(sobj.LagerplatzID)) aobj.LagerPlatz = LagerManager.GetLagerPlatz(sobj.LagerplatzID);
											else if (DatensatzToolkit.IsValidID(stsp.LagerplatzID)) aobj.LagerPlatz = LagerManager.GetLagerPlatz(stsp.LagerplatzID);
											else aobj.LagerPlatz = null;
											aobj.UrsprungsLagerPlatz = aobj.LagerPlatz;
											aobj.LagerplanungsObjekt = stsp;

											// The object itself is changed: its quantity takes the
											// signed value, and empty version or drawing numbers
											// are filled from the base article.
											sobj.Menge = stkMenge;
											sobj.Artikel = artikel;
											sobj.Version = string.IsNullOrEmpty(sobj.Version) ?
												basis.Version : sobj.Version;
											sobj.Zeichnungsnummer = string.IsNullOrEmpty(sobj.Zeichnungsnummer) ?
												basis.Zeichnungsnummer : sobj.Zeichnungsnummer;

											List.Add(aobj);
										}
										menge = 0;
									}
								}
								else
								{
									// Without objects the quantity is position quantity times
									// requested quantity, e.g. 4 × 2.5 = 10.
									menge = stsp.Menge * Menge;
								}							

								if (menge != 0)
								{
									ArtikelObjekt aobj = new ArtikelObjekt();

									aobj.Artikel = artikel;
									aobj.Menge = menge;
									aobj.LagerplanungsObjekt = stsp;
									aobj.EKP = stsp.EkPreis;
									aobj.LagerPlatz = DatensatzToolkit.IsValidID(stsp.LagerplatzID) ? LagerManager.GetLagerPlatz(stsp.LagerplatzID) : null;
									// Without a storage place on the position, articles with stock
									// keeping are booked on the default store of the warehouse
									// setup.
									if (aobj.LagerPlatz == null && basis.Bestandführung)
										aobj.LagerPlatz = LagerEinrichtung.GetEinrichtung().Standardlager;										

									aobj.UrsprungsLagerPlatz = aobj.LagerPlatz;

									List.Add(aobj);
								}
							}							
						}
						catch
						{
							// Any error while loading the article or building the entries skips
							// this position without a message.
							continue;
						}
					}
					else if (stsp.Art == PositionsTyp.Stückliste)
					{
						// Sub-lists are walked with the requested quantity times the position
						// quantity, so nested levels multiply; e.g. 2 of a sub-list needing 3
						// screws per unit, requested 5 times, gives 30 screws.
						Stückliste stkLst = new Stückliste(dbConn, stsp.ArtikelID);
						stkLst.GetStücklistenArtikelPositionenIDsMitKumulierterMenge(User,List, Menge * stsp.Menge, KeineSerials);
					}
					else
					{
						Trace.WriteLine("-> " + stsp.Art.ToString() + " noch in GetStücklistenArtikelPositionenIDsMitKumulierterMenge() einbauen!!!");
					}
				}
			}
		}

		/// <summary>
		/// Speicher die Spaltenummern der Datentabelle Stückliste
		/// </summary>
		private void InitIndices()
		{
			// Runs once per process; later instances reuse the ordinals read from the first
			// position table.
			if (bInitIdxPos)
				return;

			iArtikelnummer = zdtStkLst.GetOrdinal("aArtikelnummer");
			iBezeichnung = zdtStkLst.GetOrdinal("aBezeichnung");
			iBeschreibung = zdtStkLst.GetOrdinal("aBeschreibung");
			iBeschreibung2 = zdtStkLst.GetOrdinal("aBeschreibung2");
			iDSZ = zdtStkLst.GetOrdinal("DSZ");
			iArt = zdtStkLst.GetOrdinal("Art");
			iEinzelpreis = zdtStkLst.GetOrdinal("fpEinzelpreis");
			iEinzelpreisRabattiert = zdtStkLst.GetOrdinal("fpEinzelpreisRabattiert");
			iGesamtpreis = zdtStkLst.GetOrdinal("fpGesamtpreis");
			iEK = zdtStkLst.GetOrdinal("fpEK");
			iMenge = zdtStkLst.GetOrdinal("fpMenge");
			iDeziLohnminuten = zdtStkLst.GetOrdinal("deziLohnminuten");
			iEPMenge = zdtStkLst.GetOrdinal("fpEPMenge");
			iArtikelID = zdtStkLst.GetOrdinal("ArtikelID");
			iEkFaktorID = zdtStkLst.GetOrdinal("EkFaktorID");
			ieEinheitModus = zdtStkLst.GetOrdinal("eEinheitModus");
			iEinheitID = zdtStkLst.GetOrdinal("EinheitID");
			iStklst_PosID = zdtStkLst.GetOrdinal("Stklst_PosID");
			iStuecklistenID = zdtStkLst.GetOrdinal("StuecklistenID");
			iPosition = zdtStkLst.GetOrdinal("Position");
			iRichText = zdtStkLst.GetOrdinal("tRichText");
			iKostenträgerID = zdtStkLst.GetOrdinal("KostentraegerID");
			iKostenstelleID = zdtStkLst.GetOrdinal("KostenstelleID");
			iStSchl_VK = zdtStkLst.GetOrdinal("StSchl_VK");
			iLagerplatzID = zdtStkLst.GetOrdinal("LagerplatzID");
			iSerialChargenType = zdtStkLst.GetOrdinal("SerialChargenType");
			iZeichnVersion = zdtStkLst.GetOrdinal("aZeichnungsVersion");
			iZeichnNummer = zdtStkLst.GetOrdinal("aZeichnungsNummer");
			iZeichnDatum = zdtStkLst.GetOrdinal("dateZeichnungsDatum");
			iErtrag = zdtStkLst.GetOrdinal("fpErtrag");
			iRabatt = zdtStkLst.GetOrdinal("fpRabatt");
			iMarge = zdtStkLst.GetOrdinal("fpMarge");
			iObjekte = zdtStkLst.GetOrdinal("Objekte");
			bInitIdxPos = true;
		}

		/// <summary>
		/// Speicher die Spaltenummern der Datentabelle Stücklistenkopf
		/// </summary>
		private void InitKopfIndices()
		{
			// Runs once per process, like InitIndices, but for the header table's columns.
			if (bInitIdxHead)
				return;
			aBezeichnung = zdt1.GetOrdinal("aBezeichnung");
			aBemerkung = zdt1.GetOrdinal("aBemerkung");
			aSeriennummer = zdt1.GetOrdinal("aSeriennummer");
			aKundenartikelnummer = zdt1.GetOrdinal("aKundenartikelnummer");
			aNummer = zdt1.GetOrdinal("aNummer");
			iDatum = zdt1.GetOrdinal("dateDatum");
			iNeu = zdt1.GetOrdinal("bNeu");
			glStuecklistenID = zdt1.GetOrdinal("StuecklistenID");
			glKostenstelleID = zdt1.GetOrdinal("KostenstelleID");
			glKostentraegerID = zdt1.GetOrdinal("KostentraegerID");
			glPreislisteID = zdt1.GetOrdinal("PreislisteID");
			iImportOptionen = zdt1.GetOrdinal("ImportOptionen");
			iImportObjekte = zdt1.GetOrdinal("ImportObjekte");
			fpNetto = zdt1.GetOrdinal("fpNetto");
			fpEKpreis = zdt1.GetOrdinal("fpEKpreis");
			StSchl_VK = zdt1.GetOrdinal("StSchl_VK");
			iBildTag = zdt1.GetOrdinal("BildTag");
			iTexteID = zdt1.GetOrdinal("TexteID");
			iBaseStklstID = zdt1.GetOrdinal("BaseStklstID");
			iChargenVorgabe = zdt1.GetOrdinal("eChargenVorgabe");
			iSerialVorgabe = zdt1.GetOrdinal("eSerialVorgabe");
			iZeichnungVorgabe = zdt1.GetOrdinal("eZeichnungVorgabe");
			iChargenAddon = zdt1.GetOrdinal("ChargenAddon");
			iSerialAddon = zdt1.GetOrdinal("SerialAddon");
			iZeichnungAddon = zdt1.GetOrdinal("ZeichnungAddon");
			iVersionHash = zdt1.GetOrdinal("VersionHash");
			iVersionsNummer = zdt1.GetOrdinal("VersionsNummer");
			iZeichnungsDatum = zdt1.GetOrdinal("dateZeichnungsDatum");
			iZeichnungsNummer = zdt1.GetOrdinal("aZeichnungsNummer");
			iZeichnungsVersion = zdt1.GetOrdinal("aZeichnungsVersion");
			iLohnkostensatz = zdt1.GetOrdinal("fpLohnkostensatz");
			iGesamtlohnkosten = zdt1.GetOrdinal("fpGesamtlohnkosten");
			iDeziLohnminutenSumme = zdt1.GetOrdinal("deziLohnminutenSumme");
			glProjektID = zdt1.GetOrdinal("ProjektID");
			bInitIdxHead = true;
		}

		/// <summary>
		/// Fügt eine neue Zeile ein und sortiert neu
		/// </summary>
		public void Ins_n_Reorder(int Ins)
		{
			// Ins must lie between 0 and the row count, otherwise nothing changes.
			if ((Ins < 0) || (Ins > zdtStkLst.RowCount))
			    return;
			// Every row at or after Ins moves one place down and the row marked with position −1
			// takes Ins; e.g. positions 1, 2, 3 and a new −1 row with Ins 2 end as 1, 3, 4 and 2.
			zdtStkLst.Last();
			while (!zdtStkLst.BOF)
			{
				int pos = zdtStkLst.GetInt32(iPosition);
				if (pos >= Ins)
				    zdtStkLst[iPosition] = (pos + 1);
				else if (pos == -1)
				    zdtStkLst[iPosition] = Ins;
				zdtStkLst.Prior();
			}
		}

		public void LeaveEditmode()
		{
			// Only releases the lock when one exists.
			if (drlock != null)
			    drlock.LeaveEditmode();
		}

        public void Load()
        {
            // Reloads the list with its current ID; nothing happens for new lists or while changes
            // are pending.
            Load(ID);
        }

        private void Load(int ID)
		{
			// A new or modified list is not reloaded, so unsaved rows stay in memory; this also
			// makes the new-list constructor call Load before it sets isnew.
			if (isnew || modified)
			    return;

			// Positions are read in position order with extra in-memory columns for gross profit,
			// discount, margin, an entry flag and the objects collection.
			zdtStkLst = new ZephirDataTable(dbConn, "stklst_positionen",
				"SELECT * FROM stklst_positionen WHERE StuecklistenID=" + ID + " ORDER BY Position",
				new ColumnDescriptor[] {
					new ColumnDescriptor("fpErtrag", "decimal"),
					new ColumnDescriptor("fpRabatt", "decimal"),
					new ColumnDescriptor("fpMarge", "decimal"),
					new ColumnDescriptor("bEintragVorhanden", "int"),
					new ColumnDescriptor("Objekte")
				},
				new string[] { "Stklst_PosID" }
			);
			InitIndices();
			// Objects are sorted by position, batch and serial, so each position's objects arrive
			// together.
			zdtStklstObj = new ZephirDataTable(dbConn, "stklst_posobj",
				"SELECT o.* FROM stklst_posobj o JOIN stklst_positionen p ON o.StklstPosID=p.Stklst_PosID WHERE p.StuecklistenID=" + ID + " ORDER BY o.StklstPosID,o.aCharge,o.aSerial",
				new ColumnDescriptor[] { new ColumnDescriptor("SObject") },
				new string[] { "ObjID" });
			int PosID;
			// Locate moves the position table's cursor to the object's position; the first object
			// creates its SingleObjects with the position quantity, later ones are added to it and
			// reset its Artikel.
			foreach (ZephirDataRow row in zdtStklstObj)
			{
				PosID = row.GetInt32("StklstPosID");
				if (zdtStkLst.Locate("Stklst_PosID", PosID.ToString()))
				{
					SingleObjects lsobjs = zdtStkLst[iObjekte] as SingleObjects;
					if (lsobjs == null)
					{
						lsobjs = new SingleObjects(ID, PosID, row, zdtStklstObj,zdtStkLst.GetDecimal("fpMenge"));
						zdtStkLst[iObjekte] = lsobjs;
					}
                    else
                    {
                        lsobjs.Add(row);
						lsobjs.Artikel = null;
                    }
				}
			}
			// The header table gets an extra BildTag column.
			zdt1 = new ZephirDataTable(dbConn, "stuecklisten",
				"SELECT * FROM stuecklisten WHERE StuecklistenID=" + ID,
				new ColumnDescriptor[] { new ColumnDescriptor("BildTag", "tinyint") },
				new string[] { "StuecklistenID" }
			);
			zdtEinheit = new ZephirDataTable(dbConn,
				"SELECT * FROM einheit");
			InitKopfIndices();
			for (int i = 0; i < zdt1.RowCount - 1; i++)
			{
				zdt1[iBildTag] = 0;
			}
			// The header row must be current before the derived columns and the three handling
			// scans run.
			zdt1.First();
			CalcAuxColumns(true, false);
			Seriennummernführung();
			Chargennummernführung();
			Zeichnungsnummernführung();
		}

		/// <summary>
		/// Verschiebt eine Zeile und sortiert neu
		/// </summary>
		public void Move_n_Reorder(int Src, int Dst)
		{
			// A target beyond the row count is clamped to it; moving onto the same position
			// changes nothing.
			if (Dst > zdtStkLst.RowCount)
			    Dst = zdtStkLst.RowCount;
			if (Src == Dst)
			    return;
			int pos;
			// Moving down: rows between source and target move up by one and the source row takes
			// the target; e.g. positions 1 to 5, Src 2, Dst 4 give 3 to 2, 4 to 3 and 2 to 4.
			if (Src < Dst)
			{
				zdtStkLst.First();
				while (!zdtStkLst.EOF)
				{
					pos = zdtStkLst.GetInt32(iPosition);
					if (pos > Src && pos <= Dst)
					    zdtStkLst[iPosition] = pos - 1;
					else if (pos == Src)
					    zdtStkLst[iPosition] = Dst;
					zdtStkLst.Next();
				}
			}
			else
			{
				// Moving up: rows from target up to the source move down by one, walking from the
				// last row; e.g. Src 4, Dst 2 give 2 to 3, 3 to 4 and 4 to 2.
				zdtStkLst.Last();
				while (!zdtStkLst.BOF)
				{
					pos = zdtStkLst.GetInt32(iPosition);
					if (pos < Src && pos >= Dst)
					    zdtStkLst[iPosition] = pos + 1;
					else if (pos == Src)
					    zdtStkLst[iPosition] = Dst;
					zdtStkLst.Prior();
				}
			}
		}

		public bool QueryEditmode()
		{
			// Unlike Edit, a missing lock object means no edit mode here.
			return drlock != null && drlock.QueryEditmode();
		}

		public void Discard()
		{
			object xID;

			// A new list has nothing stored, so only the modified flag is reset.
			if (isnew)
			{
				modified = false;
				return;
			}

			// Sub-lists referenced by positions in memory are queued; those still referenced by a
			// stored position are taken off the queue again, so only sub-lists added since the
			// last save are deleted.
			foreach (StücklistenPosition sp in this)
			{
				if (sp.Art == PositionsTyp.Stückliste)
				    del_table.Add(sp.ArtikelID);
			}

			IList ids = dbConn.getSingleColumn_Raw(
				"SELECT ArtikelID FROM stklst_positionen " +
				"WHERE StuecklistenID=" + SL_ID + " AND Art=" +
				((int)PositionsTyp.Stückliste));
			if (ids != null && ids.Count > 0)
			{
				foreach (int i in ids)
				{
					for (int j = del_table.Count - 1; j > -1; j--)
					{
						if (i == (int)del_table[j])
						    del_table.RemoveAt(j);
					}
				}
			}

			// With no such sub-lists only the flag is reset.
			if (del_table.Count == 0)
			{
				modified = false;
				return;
			}

			try
			{
				// All queued sub-lists are deleted in one transaction; a list without a text row
				// is deleted with TexteID 0.
				dbConn.BeginTransaction_OBSOLETE();
				foreach (int ID in del_table)
				{
					xID = dbConn.getScalar(
						"SELECT TexteID FROM stuecklisten " +
						"WHERE StuecklistenID=" + ID);
					if (xID == null)
					    Delete(dbConn, null, ID, 0);
					else
					    Delete(dbConn, null, ID, Convert.ToInt32(xID));
				}
				del_table.Clear();
				dbConn.Commit_OBSOLETE();
				modified = false;
			}
			catch (Exception)
			{
				dbConn.Rollback_OBSOLETE();
				throw;
			}
		}

		public void Save()
		{
			// Datentabelle noch nicht im Editiermodus?
			if (!isnew && !drlock.Editiermodus)
			{
				// Editiermodus nicht möglich?
				string zusatztext = "";
				// A stored list whose lock is not in edit mode may still be saved if nobody else
				// holds it and the row version is unchanged; the lock is then taken again.
				// Otherwise an exception is thrown, with a suffix naming a version mismatch or a
				// failed reactivation.
				bool throwException = true;
				if (drlock.CheckEditmode() == 0 /* von niemandem gesperrt */)
				{
					try
					{
						if (!drlock.VersionChanged)
						{
							drlock.QueryEditmode();
							throwException = false;
						}
						else
						    zusatztext = Sprachtools.Translate(" (Datensatzversion abweichend)");
                    }
					catch
					{
                        zusatztext = Sprachtools.Translate(" (Reaktivierung fehlgeschlagen)");
                    }
				}
				if (throwException)
				    throw new Exception(Sprachtools.Translate("Die Stückliste ist nicht im Editiermodus.") + zusatztext);
			}

			try
			{
				// The transaction level before saving decides whether Save commits, so a
				// transaction opened by the caller is left for the caller.
				int level = dbConn.TransactionLevel;
				// Datensatz neu edit und post??
				if (zdt1.IsNew(0))
				{
					// Inserting the header provides the list ID, which is then copied into every
					// position row before the positions are written.
					zdt1.Update();
					zdtStkLst.First();
					while (!zdtStkLst.EOF)
					{
						zdtStkLst[iStuecklistenID] = ID;
						zdtStkLst.Next();
					}
				}
				else
				{
					// For a stored list the header is written only when changed, and the lock is
					// told about the modification first.
					if (zdt1.IsTableModified())
					{
						drlock.Modify();
						zdt1.Update();
					}
				}
				if (zdtStkLst.IsTableModified())
				    zdtStkLst.Update();

				// Objects are saved after the positions, because new positions only get their
				// Stklst_PosID when the position table is written; IDs still 0 are filled in now.
				zdtStkLst.First();
				while (!zdtStkLst.EOF)
				{
					SingleObjects lsobjs = zdtStkLst[iObjekte] as SingleObjects;
					if (lsobjs != null)
					{
						if (lsobjs.PosID == 0)
						    lsobjs.PosID = zdtStkLst.GetInt32(iStklst_PosID);
						if (lsobjs.StücklistenID == 0)
						    lsobjs.StücklistenID = SL_ID;
						lsobjs.Save();
                    }
					zdtStkLst.Next();
				}

				// Sub-lists queued for deletion are removed with their texts, as in Discard.
				if (del_table.Count > 0)
				{
					foreach (int ID in del_table)
					{
						object xID = dbConn.getScalar(
							"SELECT TexteID FROM stuecklisten " +
							"WHERE StuecklistenID=" + ID);
						if (xID == null)
						    Delete(dbConn, null, ID, 0);
						else
						    Delete(dbConn, null, ID, Convert.ToInt32(xID));
					}
					del_table.Clear();
				}
				// Commits only when a transaction was opened during this save and the caller had
				// none.
				if (level == 0 && dbConn.TransactionLevel > 0)
				{
					dbConn.Commit_OBSOLETE();
					drlock.Modify();
				}

			    // A new list gets its lock only now that its ID exists, and immediately takes edit
			    // mode.
			    if (isnew)
			    {
					drlock = new DataRowLocker(WindowsControlLibrary.Benutzerverwaltung.User.Current, "stuecklisten", "StuecklistenID", ID);
					drlock.QueryEditmode();
			        drlock.Modify();
			    }

                modified = false;
                isnew = false;
			}
			catch (Exception)
			{
                // Any failure rolls back an open transaction and rethrows, leaving modified and
                // isnew unchanged.
                if(dbConn.TransactionLevel > 0)
				    dbConn.Rollback_OBSOLETE();
				throw;
            }
		}

		private void Seriennummernführung()
		{
			// True at the first non-text position with serial number handling other than Keine.
			hatSeriennummernführung = false;
			foreach (StücklistenPosition stsp in this)
			{
				if (
                    stsp.Art != PositionsTyp.Text
                    && stsp.SerienNrVerw != SerienNrVerw.Keine        
				)
				{
					hatSeriennummernführung = true;
					break;
				}
			}
		}

		public void SetModified()
		{
			modified = true;
		}

		public int Sort_n_Reorder(int InsPos, int DelPos)
		{
			// Returns the highest position after the change; when inserting, positions above
			// InsPos move up by one, e.g. 1, 2, 3 with InsPos 1 become 1, 3, 4 and 4 is returned.
			int pos;
			int MaxPos = 0;
			// Einfügen
			if (InsPos >= 0 && DelPos == 0)
			{
				zdtStkLst.First();
				while (!zdtStkLst.EOF)
				{
					if (zdtStkLst.GetInt32(iPosition) > InsPos)
					    zdtStkLst[iPosition] = zdtStkLst.GetInt32(iPosition) + 1;
					if (zdtStkLst.GetInt32(iPosition) > MaxPos)
					    MaxPos = zdtStkLst.GetInt32(iPosition);
					zdtStkLst.Next();
				}
			}
			else if (DelPos > 0)
			{
				// When deleting, positions above DelPos move up by one, e.g. 1, 3, 4 with DelPos 2
				// become 1, 2, 3 and 3 is returned; with InsPos negative and DelPos 0 nothing
				// changes and 0 is returned.
				zdtStkLst.First();
				while (!zdtStkLst.EOF)
				{
					pos = zdtStkLst.GetInt32(iPosition);
					if (pos > DelPos)
					{
						pos -= 1;
						zdtStkLst[iPosition] = pos;
					}
					if (pos > MaxPos)
					    MaxPos = pos;
					zdtStkLst.Next();
				}
			}
			return MaxPos;
		}

		/// <summary>
		/// String-Repräsentation des Artikels
		/// </summary>
		public override string ToString()
		{
			// A history placeholder shows its given name, a loaded list its number.
			return historyID == 0 ? SL_Nummer : historyName;
		}

		/// <summary>
		/// Stellt fest ob in der Stückliste eine Zeichnungsnummernnummernführung besteht
		/// </summary>
		private void Zeichnungsnummernführung()
		{
			hatZeichnungsnummernführung = false;
			foreach (StücklistenPosition stsp in this)
			{
				if (
                    stsp.Art != PositionsTyp.Text
                    && stsp.ZeichnungsNrVerw != ZeichnungsNrVerw.Keine
				)
				{
					hatZeichnungsnummernführung = true;
					break;
				}
			}
		}

        public List<ArtikelMenge> ZuStammartikelliste(decimal MengeVar, decimal MengeFix,
			bool LieferantenBeistellungenEinbeziehen,
			bool Rekursiv)
		{
            // The own ID is entered first with an empty label, so the list cannot be entered again
            // and its positions have no prefix.
            Hashtable ForbiddenIDs = new Hashtable();
            ForbiddenIDs.Add(ID, "");
			return ZuStammartikelliste(MengeVar,MengeFix
				,LieferantenBeistellungenEinbeziehen,ForbiddenIDs,Rekursiv);
		}

		private List<ArtikelMenge> ZuStammartikelliste(decimal MengeVar,decimal MengeFix,  
			bool LieferantenBeistellungenEinbeziehen, 
			Hashtable ForbiddenIDs,
			bool Rekursiv)
		{
			// Expands the list into article quantities, scaling both the variable and the fixed
			// quantity by each level's position quantity.
			List<ArtikelMenge> lst = new List<ArtikelMenge>();

			foreach (StücklistenPosition stsp in this)
			{
				// Without Rekursiv, sub-list positions fall into the other branch and match none
				// of its types, so they are left out.
				if(stsp.Art==PositionsTyp.Stückliste & Rekursiv)
				{
					// IDs are never removed from the table, so each sub-list is expanded at most
					// once in the whole walk.
					if (!ForbiddenIDs.ContainsKey(stsp.ArtikelID))
					{
						Stückliste stkLst = new Stückliste(DbConnection.Current,stsp.ArtikelID);
						// The stored value is the parent's label plus the position and " / ", e.g.
						// "3 / " for position 3 of the top list; position 2 inside that sub-list
						// is then labelled "3 / 2".
						ForbiddenIDs.Add(stkLst.ID, ((ForbiddenIDs[ID]?.ToString() + stsp.Position.ToString()) + " / "));
                        lst.AddRange(
                            stkLst.ZuStammartikelliste(
                                stsp.Menge * MengeVar,
                                stsp.Menge * MengeFix,
                                LieferantenBeistellungenEinbeziehen,
                                ForbiddenIDs,
                                    Rekursiv));
					};
				}	
				else
				{
					// Direct articles, services and customer-provided parts are always listed,
					// supplier-provided parts only with LieferantenBeistellungenEinbeziehen.
					if(stsp.Art==PositionsTyp.Direktartikel || stsp.Art==PositionsTyp.Dienstleistung || stsp.Art==PositionsTyp.Kundenbeistellung || (LieferantenBeistellungenEinbeziehen && stsp.Art==PositionsTyp.Lieferantenbeistellung))
					{
						try
						{
					        lst.Add(new ArtikelMenge(ForbiddenIDs[ID]?.ToString()+stsp.Position.ToString(),
								Variante.Load(stsp.ArtikelID),stsp.Beschreibung2,
								stsp.Menge*MengeVar, 
								stsp.Menge*MengeFix,
								stsp.Art == PositionsTyp.Kundenbeistellung,
								stsp.Art == PositionsTyp.Lieferantenbeistellung, 
								stsp.Einheit
							    ));
						}
						catch
						{
                            // When the variant cannot be loaded, the entry is built from the
                            // position's own texts instead.
                            lst.Add(new ArtikelMenge(ForbiddenIDs[ID]?.ToString() + stsp.Position.ToString(),
								stsp.Bezeichnung, stsp.Beschreibung,  stsp.Beschreibung2,
								stsp.Menge * MengeVar,
								stsp.Menge * MengeFix, 
								stsp.Art == PositionsTyp.Kundenbeistellung, 
								stsp.Art == PositionsTyp.Lieferantenbeistellung,
								stsp.Einheit)
							    );
                        }								
					}
					else if(stsp.Art==PositionsTyp.Katalogartikel)
					{
						try
						{	
							lst.Add(new ArtikelMenge(ForbiddenIDs[ID]?.ToString() + stsp.Position.ToString(),
								new Lieferantenkatalog(stsp.ArtikelID),
								stsp.Beschreibung2,
								stsp.Menge * MengeVar, 
								stsp.Menge * MengeFix, 
								false , false, 
								stsp.Einheit
								));
						}
						catch
						{
							lst.Add(new ArtikelMenge(ForbiddenIDs[ID]?.ToString() + stsp.Position.ToString(),
								stsp.Bezeichnung, stsp.Beschreibung, stsp.Beschreibung2,
								stsp.Menge * MengeVar,
								stsp.Menge * MengeFix, 
								false,
								false,
								stsp.Einheit)
							    );
						}
					};
				};
			}

			return lst;
		}

		/// <summary>
		/// Prüft, ob ein Stücklisten-Direktartikelnummer tatsächlich noch als Direktartikel im System besteht
		/// und überführt gegebenenfalls die Artikel von Direktartikeln zu Katalogartikeln
		/// </summary>
        private static int ArtikelPrüfenUndWandeln(User User,Stückliste stückliste)
		{
			// Finds positions with an ArtikelID above −1 whose direct article has no variant row,
			// united with catalog positions whose catalog entry is missing.
			string query = "SELECT sp.Art,sp.Stklst_PosID FROM stklst_positionen sp";
			string whereBasic = string.Format(" WHERE sp.StuecklistenID={0} AND sp.ArtikelID>-1 AND sp.Art=", stückliste.ID);
            // Both halves of the UNION select the position type and position ID, which the loop
            // reads by column index 0 and 1.
            ZephirDataTable zdt = new ZephirDataTable(User.Datenbankverbindung,
					query + " LEFT JOIN varianten v ON sp.ArtikelID=v.VariantenID" +
					string.Format("{0}{1} AND v.VariantenID IS NULL", whereBasic, (int)PositionsTyp.Direktartikel)
					+ "\r\nUNION\r\n" +
					query + " LEFT JOIN lieferantenartikelstamm la ON sp.ArtikelID=la.LieferantenArtikelstammID" +
					string.Format("{0}{1} AND la.LieferantenArtikelstammID IS NULL", whereBasic, (int)PositionsTyp.Katalogartikel));

			if (zdt.RowCount>0)
			{
				ZephirDataTable zdtStkLst = stückliste.DataTable;
				zdt.First();
				while (!zdt.EOF)
				{
					// Each found position is located in the loaded table, gets its old article
					// number written into Beschreibung2, and is turned into a direct article with
					// ArtikelID −1.
					if (zdtStkLst.Locate("Stklst_PosID",zdt[1].ToString()))
					{
						int Type = zdt.GetInt32(0);
						StücklistenPosition stsp = new StücklistenPosition(stückliste,zdtStkLst.CurrentDataRow);
						stsp.Beschreibung2 = "Art.Nr: " + stsp.Artikelnummer;

						if (ProtokollCache.IstAktiv)
						{
							string txtTranslated = "'" + stsp.Bezeichnung + " (" + stsp.Beschreibung2 + ")'";
							string message;
							switch (Type)
							{
								case (int)PositionsTyp.Direktartikel:
									message = Sprachtools.Translate("Der Artikel {0} konnte nicht gefunden werden.", txtTranslated);
									break;
								case (int) PositionsTyp.Katalogartikel:
									message = Sprachtools.Translate("Der Lieferantenartikel {0} konnte nicht gefunden werden.", txtTranslated);
                                    break;
								default:
									message = Sprachtools.Translate("Der Datensatz {0} konnte nicht gefunden werden.", txtTranslated);
									break;
							}
							VerweisManager.SendMessage(
								message + " " + Stückliste.PosDirektartikelGewandelt  + "\r\n"
                                , null
							);
						}

						stsp.ArtikelID = -1;
						stsp.Artikelnummer = "";
						stsp.Art = PositionsTyp.Direktartikel;
					}
					zdt.Next();
				};
				// All changed positions are written back together after the loop.
				zdtStkLst.Update();
			}
			// Returns the number of positions found, which is 0 when nothing had to change.
			return zdt.RowCount;
		}

		/// <summary>
		/// Erstellt eine Kopie der aktuellen Stückliste
		/// </summary>
		/// <param name="User">Benutzer</param>
		/// <param name="StklstID">StücklistenID die dupliziert werden soll</param>
		/// <param name="TexteID">TexteID die dupliziert werden soll</param>
		/// <param name="NeueNummer">Nr der neuen Stückliste</param>
		private static int _Duplizieren(User User, int StklstID, int TexteID,
			string NeueNummer, bool BHardCopy, bool EkFaktorAktualisieren,
			// ReSharper disable once InconsistentNaming
			bool Stücklistekopieren)
		{
			// Copies one list without its sub-lists: header, positions and image get the new ID;
			// Duplizieren handles sub-lists and the transaction.
			DbConnection db = User.Datenbankverbindung;

			// Only trace output about the incoming text ID; exceptions from these checks are
			// traced and ignored.
			Trace.WriteLine(TexteID, "## TexteID1");
			try
			{
				if (DbTools.CheckDBNull0(TexteID) == DBNull.Value)
				    Trace.WriteLine("- DbNull -", "## TexteID2");
				if (DbTools.CheckDBNull0(TexteID) == (object)0)
				    Trace.WriteLine("- 0 -", "## TexteID2");
			}
			catch
			{
				Trace.WriteLine("## TexteID3");
			}

			int ret;

			// Kopf
			int neuTexteID = TexteID == 0 ? TexteID : MehrsprachenText.Duplicate(db, TexteID);
			// The text is duplicated only when the source has one, so TexteID 0 stays 0.
			int baseStklstID = 0;

			if (BHardCopy)
			{
				// With BHardCopy the BaseStklstID chain is followed to the list that has none;
				// e.g. 30 → 20 → 10 → 0 records 10, and a source without a base records itself.
				// Without BHardCopy the copy gets 0.
				int ID = StklstID;
				while (true)
				{
					IList id = db.getSingleColumn_Raw("SELECT BaseStklstID FROM stuecklisten WHERE StuecklistenID=" + ID + " AND BaseStklstID <> 0");
					if (id==null || id.Count <= 0) break;
					ID = Convert.ToInt32(id[0]);
				}
				baseStklstID = ID;
			}

			string Kundenartikelnummer, Seriennummer;
			// Without Stücklistekopieren the customer article and serial number are passed as
			// null, with it as empty strings.
			if (! Stücklistekopieren) {
				Kundenartikelnummer = null;
				Seriennummer = null;
			} else {
				Kundenartikelnummer = "";
				Seriennummer = "";
			}

			// The parameter list names the columns of the copied header row; new number, bNeu 1,
			// base ID and new text ID are given values, the other columns are passed as null.
			ret = db.InsertSelect_ID("stuecklisten","stuecklisten","StuecklistenID="+StklstID,
				new Parameter("aNummer",NeueNummer),
				new Parameter("aBezeichnung",null),
				new Parameter("aBemerkung",null),
				new Parameter("aKundenartikelnummer",Kundenartikelnummer),
				new Parameter("aSeriennummer",Seriennummer),
				new Parameter("dateDatum",null),
				new Parameter("bNeu",1),
				new Parameter("KostentraegerID",null),
				new Parameter("PreislisteID",null),
				new Parameter("fpEKpreis",null),
				new Parameter("fpNetto",null),
				new Parameter("StSchl_VK",null),
				new Parameter("BaseStklstID",baseStklstID,OdbcType.Int),
				new Parameter("ImportOptionen",null),
				new Parameter("ImportObjekte",null),
				new Parameter("TexteID",DbTools.CheckDBNull0(neuTexteID),OdbcType.Int,true),
				new Parameter("eChargenVorgabe",null),
				new Parameter("eSerialVorgabe",null),
				new Parameter("eZeichnungVorgabe",null),
				new Parameter("ChargenAddon",null),
				new Parameter("SerialAddon",null),
				new Parameter("ZeichnungAddon",null),
				new Parameter("GruppeID",null),
				new Parameter("VersionsNummer",null),
				new Parameter("dateZeichnungsDatum",null),
				new Parameter("aZeichnungsNummer",null),
				new Parameter("aZeichnungsVersion",null),
				new Parameter("fpLohnkostensatz",null),
				new Parameter("fpGesamtlohnkosten",null),
				new Parameter("deziLohnminutenSumme",null),
				new Parameter("ProjektID", null));

			// Positions are copied with the new list ID; sub-list positions still point to the old
			// sub-lists until Duplizieren repoints them.
			db.InsertSelect("stklst_positionen","stklst_positionen","StuecklistenID="+StklstID,			
				new Parameter("StuecklistenID",ret,OdbcType.Int),
				new Parameter("Position",null),
				new Parameter("ArtikelID",null),
				new Parameter("aArtikelnummer",null),
				new Parameter("LagerplatzID",null),
				new Parameter("Art",null),
				new Parameter("aBezeichnung",null),
				new Parameter("aBeschreibung",null),
				new Parameter("aBeschreibung2",null),
				new Parameter("aZeichnungsNummer", null),
				new Parameter("aZeichnungsVersion",null),
				new Parameter("dateZeichnungsDatum",null),
				new Parameter("fpMenge",null),
				new Parameter("EkFaktorID",null),
				new Parameter("eEinheitModus",null),
				new Parameter("EinheitID",null),
				new Parameter("fpEK",null),
				new Parameter("fpEinzelpreis",null),
				new Parameter("fpEPMenge",null),
				new Parameter("fpGesamtpreis",null),
				new Parameter("deziLohnminuten",null),
				new Parameter("tRichText",null),
				new Parameter("KostentraegerID",null),
				new Parameter("KostenstelleID",null),
				new Parameter("StSchl_VK",null),
				new Parameter("DSZ",null),
				new Parameter("SerialChargenType",null),
				new Parameter("fpRabatt",null),
				new Parameter("fpEinzelpreisRabattiert",null)
			);

			// Optionally takes the current EK factor of each position's base article instead of
			// the copied one.
			if (EkFaktorAktualisieren)	// Aktuellen EK-Faktor verwenden !
				db.nonquery("UPDATE stklst_positionen sp,basisartikel b SET sp.EkFaktorID=b.EkFaktorID WHERE sp.ArtikelID=b.BasisartikelID AND sp.StuecklistenID=" + ret);

			// Bild
			db.InsertSelect("StklstBild", "StklstBild","StklstBildID="+StklstID,
				new Parameter("StklstBildID",ret,OdbcType.Int),
				new Parameter("blBild",null));

			// Returns the ID of the new header row.
			return ret;
		}

		/// <summary>
		/// Löscht eine Stückliste
		/// </summary>
		/// <param name="DBConn">DB-Verbindung</param>
		/// <param name="Nummer">Nummer der zu löschenden Stückliste zwecks Löschen aller History Einträge (optional)</param>
		/// <param name="StklstID">StücklistenID der zu löschenden Stückliste</param>
		/// <param name="TexteID">TexteID der zu löschenden Stückliste</param>
		public static void Delete(DbConnection DBConn, string Nummer, int StklstID, int TexteID)
		{
			// Opens and commits its own transaction only when the caller has none, so nested calls
			// and callers like Discard share one transaction.
			bool ownTransaction = !DBConn.InTransaction;

			try
			{
				if (ownTransaction)
					DBConn.BeginTransaction_OBSOLETE();

				// Stückliste oder Dokument
				IList ret =
					DBConn.getmore(
						"SELECT p.ArtikelID,s.TexteID FROM stklst_positionen p JOIN stuecklisten s ON p.ArtikelID=s.StuecklistenID WHERE p.StuecklistenID=" + StklstID
						+ " AND p.Art=" + (sbyte)PositionsTyp.Stückliste);

				// Sub-lists are deleted first, recursively and with their text IDs, taken from the
				// join of the positions with stuecklisten.
				if (ret != null && ret.Count > 0)
				{
					foreach (ArrayList row in ret)
					{
						// NULL values from the query are read as 0.
						Delete(DBConn, null, (int)(row[0] ?? 0), (int)(row[1] ?? 0));
					}
				}
				// Text
				if (TexteID != 0)
				{
					// Then text, storage planning entries of the positions, image, positions and
					// finally the header are deleted, so no dependent row outlives the header.
					DBConn.nonquery("DELETE FROM sprachtext WHERE TexteID=" + TexteID);
				}
				// Lagerzugänge zurücksetzen
				DBConn.nonquery("DELETE FROM lagerplanung USING lagerplanung,stuecklisten s,stklst_positionen p WHERE lagerplanung.StklstPosID=p.Stklst_PosID AND p.StuecklistenID=s.StuecklistenID AND s.StuecklistenID=" + StklstID);
				// Bild
				DBConn.nonquery("DELETE FROM stklstbild WHERE StklstBildID=" + StklstID);
				// Positionen
				DBConn.nonquery("DELETE FROM stklst_positionen WHERE StuecklistenID=" + StklstID);
				// KAnnach Kopf
				DBConn.nonquery("DELETE FROM stuecklisten WHERE StuecklistenID=" + StklstID);
				// Transaktion bestaetigen
				if (ownTransaction)
					DBConn.Commit_OBSOLETE();
			}
			catch
			{
				if (ownTransaction)
					DBConn.Rollback_OBSOLETE();
				throw;
			}
			// History entries are removed after the commit and only when a number was given,
			// through a placeholder carrying number and ID.
			if (Nummer != null)
			{
                new DatensatzHistory(HistoryModul.Stückliste, new Stückliste(Nummer, StklstID)).Delete();
            }
		}

		/// <summary>
		/// Duplizieren einer Stückliste (hart). Im Änderungsspeicher wird die Basisstückliste gesucht.
		/// </summary>
		/// <param name="User">Benutzer</param>
		/// <param name="StklstID">Die ID der zu duplizierenden Stückliste</param>
		/// <param name="TexteID">Eine ID, die auf einen Text zeigt</param>
		/// <param name="NeueNummer">Neue Stücklistennummer</param>
		/// <param name="BHardCopy">true für eine Kopie, false für eine Referenzkopie</param>
        public static int Duplizieren(User User, int StklstID, int TexteID, string NeueNummer,
			bool BHardCopy, bool EkFaktorAktualisieren, bool Stücklistekopieren)
		{

			DbConnection db = User.Datenbankverbindung;
			int ret;

			try
			{
				// The whole copy, including all sub-lists, runs in one transaction and is rolled
				// back completely on any error.
				db.BeginTransaction_OBSOLETE();

                ret = _Duplizieren(User, StklstID, TexteID, 
					NeueNummer, BHardCopy, EkFaktorAktualisieren, Stücklistekopieren);

				// Unterstücklisten
				IList result;
				// Reads the sub-list positions of the new copy together with the article number
				// and text ID of each referenced list.
				result =
					db.getmore(
					"SELECT p.Stklst_PosID,p.ArtikelID,p.aArtikelnummer,s.TexteID FROM stklst_positionen p JOIN stuecklisten s ON p.ArtikelID=s.StuecklistenID AND p.Art=" +
					(sbyte)PositionsTyp.Stückliste + " WHERE p.StuecklistenID=" + ret);
				if (result != null && result.Count > 0)
				{
					foreach (ArrayList row in result)
					{
						// Each sub-list is copied recursively with BHardCopy and
						// Stücklistekopieren set and the position's article number as its number,
						// and the position is repointed to the copy.
						int newID = Duplizieren(User, (int)row[1], (int)row[3], (string)row[2], true, EkFaktorAktualisieren, true);
						db.UpdateValues("stklst_positionen", "Stklst_PosID=" + row[0],
							new Parameter("ArtikelID",newID));
					}
				}

				// The copy is loaded and its positions checked, so positions whose article no
				// longer exists become direct articles before the commit.
				Stückliste stückliste = new Stückliste(db,ret);

				// Artikel Prüfen
				ArtikelPrüfenUndWandeln(User,stückliste);

				db.Commit_OBSOLETE();
			}
			catch (Exception)
			{
				db.Rollback_OBSOLETE();
				throw;
			}

			return ret;
		}

		/// <summary>
		/// Sucht eine Referenzkopie einer Stückliste aus dem Änderungsspeicher
		/// </summary>
		public static Stückliste Find_Org_Stüli(User User, int ID, string ANummer)
		{
			DbConnection db = User.Datenbankverbindung;
			// The version mask is ANDed with VersionHash to sort candidates by version.
			ulong vmask = DataRowLocker.VersionMask;
			int OrgID;

			// Suche die neueste Version...

			IList liste = db.getSingleRow_Raw("SELECT StuecklistenID FROM Stuecklisten WHERE aNummer=? AND BaseStklstID=0",
				new Parameter("aNummer", ANummer));

			// A list with this number and no base is taken first; otherwise the one with the
			// highest masked version, and an exception is thrown when none carries the number.
			if (liste != null && liste[0] != null)
				OrgID = (int)liste[0];
			else {
				liste = db.getmore("SELECT StuecklistenID,VersionHash & " + vmask +
					" as Version FROM Stuecklisten WHERE aNummer=?" +
				" ORDER BY Version DESC LIMIT 1",
					new Parameter("aNummer", ANummer));
				if (liste.Count == 0)
					throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die referenzierte Stücklistenkopie wurde nicht gefunden."));
				else OrgID = (int)((ArrayList)liste[0])[0];
			}
			return new Stückliste(db, OrgID);
		}

		/// <summary>
		/// Umwandlungsroutine von Art zum StringWert
		/// </summary>
		public static string GetArtString(PositionsTyp Art)
		{
			string s;
			// Types not listed, such as Katalogartikel or Dienstleistung, give "Unbekannt".
			switch (Art)
			{
				case PositionsTyp.Direktartikel: 
					s = Sprachtools.Translate("Artikel");
					break;
				case PositionsTyp.Stückliste: 
					s = Sprachtools.Translate("Stückliste");
					break;
				case PositionsTyp.Text: 
					s = Sprachtools.Translate("Text");
					break;
				case PositionsTyp.Kundenbeistellung: 
					s = Sprachtools.Translate("Kundenbeistellung");
					break;
				case PositionsTyp.Lieferantenbeistellung:
					s = Sprachtools.Translate("Lieferantenbeistellung");
					break;
				default: s = Sprachtools.Translate("Unbekannt");
					break;
			}
			return s;
		}

		// ReSharper disable once InconsistentNaming
		public static string GetDruckSteuerzeichen(int Wert)
		{
			// Holds 32 two-character codes; bit i of Wert selects the pair at offset 2i.
			string Zwischenspeicher = " 1 2 3 4 5 6S1S2S3S4S5S6R1R2R3R4R5R6    SLSZRZFFUBUF            ";
			string txt = "";
			BitVector32 BV32 = new BitVector32(Wert);

			// Bits are tested from the lowest; a set bit whose pair is blank after Trim adds
			// nothing.
			for (int i = 0; i < 32; i++)
			{
				if (BV32[1 << i])
				{
					// ReSharper disable once RedundantAssignment
					string Text = Zwischenspeicher.Substring(i + i, 2).Trim();
					if (Text!="")
						txt = txt + Text + ".";
				}
			}
			// Codes are joined with dots and the trailing dot is removed; Wert 0 gives an empty
			// string.
			return txt.TrimEnd('.');
		}

		/// <summary>
		/// Berechnet den GesamtPreis aus Einzelpreis / EPproMenge * Menge betriebswirt. Rundung bei 1ct. Rabatt enthalten !
		/// </summary>
        // ReSharper disable once InconsistentNaming
        public static decimal sCalcGsPreis(decimal EzPreis, decimal EPproMenge, decimal Menge, decimal Rabatt)
		{
			// A unit quantity of 0 is treated as 1, so the formula never divides by zero.
			if (EPproMenge.Equals(0.0M))
			    EPproMenge = 1.0M;
			// E.g. price 12.50 per 1, quantity 4 and discount 10 give 50.00 minus 5.00, so 45.00
			// after rounding to cents.
			decimal result = Menge * EzPreis / EPproMenge;
			if (Rabatt!=0.0M)
			    result -= result / 100.0M * Rabatt;
			return result.Round_1c();
		}

		/// <summary>
		/// Liefert den Rabatt zurück.
		/// </summary>
		/// <exception cref="DivideByZeroException"></exception>
		/// <exception cref="Exception"></exception>
        // ReSharper disable once InconsistentNaming
        public static decimal sCalcRabatt(decimal EzPreis, decimal EPproMenge, decimal GsPreis, decimal Menge)
		{
			// Quantity or unit price 0 gives discount 0.
			if (Menge == 0.0M || EzPreis == 0.0M)
			    return 0.0M;
			if (EPproMenge == 0.0M)
			    EPproMenge = 1.0M;
            // Discount in percent from the gap between total and list value; e.g. price 12.50 per
            // 1, quantity 4 and total 45 give (1 − 45 / 50) × 100 = 10.
            return (1.0M - GsPreis / (Menge * EzPreis / EPproMenge)) * 100.0M;
		}

		/// <summary>
		/// Berechnet neuen EZP und Rabatt aus Einzelpreis / EPproMenge / Menge / Gesamtpreis. (umgekehrte FN von _GsPreis())
		/// </summary>
        // ReSharper disable once InconsistentNaming
        public static decimal sRecalcEzPr_Rabatt(decimal EzPreis, decimal EPproMenge, decimal GsPreis, decimal Menge, ref decimal Rabatt)
		{
			// With quantity 0 the discount is reset and the unit price returned unchanged.
			if (Menge.Equals(0.0M))
			{
				Rabatt = 0.0M;
				return EzPreis;
			}
			if (EPproMenge.Equals(0.0M))
				EPproMenge = 1.0M;
			// A negative discount means the total is above the list value; a zero unit price with
			// a non-zero total is handled the same way.
			Rabatt = sCalcRabatt(EzPreis, EPproMenge, GsPreis, Menge);
			if (Rabatt<0.0m || Rabatt==0.0M && EzPreis == 0.0M && GsPreis !=0.0m && Menge !=0m)
			{
				// The unit price is derived from the total and rounded to cents; e.g. price 10,
				// total 50, quantity 4 give discount −25, then unit price 12.50 and discount 0.
				EzPreis = (GsPreis / Menge * EPproMenge).Round_1c();
				Rabatt = (1.0M - GsPreis / (Menge * EzPreis / EPproMenge)) * 100.0M;
				// Rounding down can leave the discount negative, so the price is raised by cents
				// until it is not; e.g. total 10 for 3 gives 3.33, still negative, then 3.34 with
				// about 0.2 percent.
				while (Rabatt < 0.0M)
				{
					EzPreis += 0.01M;
					Rabatt = (1.0M - GsPreis / (Menge * EzPreis / EPproMenge)) * 100.0M;
				}
			};
			return EzPreis;
		}

		/// <summary>
		/// Gibt eine Stückliste zurück
		/// </summary>
        public static Stückliste StücklisteLaden(DbConnection DBConn, string Nummer)
		{	
			Stückliste stlst;

			// Only lists without a base are found by number.
			object ID = DBConn.getScalar("SELECT StuecklistenID FROM stuecklisten WHERE aNummer=? and BaseStkLstID=0",
				new Parameter("aNummer",Nummer));

			// A missing number throws ZephirRecordNotFoundException; otherwise the list is loaded
			// with its lock.
			if (ID == null)
				throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Stückliste wurde nicht gefunden"));

			stlst = new Stückliste(DBConn, Convert.ToInt32(ID));

			return stlst;
		}
	}
}
