/*
 * Holds one row of the sachkonto table for the current SKR and keeps its turnover, carry-forward
 * and plan figures in step with postings. Constructors load a row by ID or by number, insert a
 * fresh row, or copy another account. Every change to balances follows the same order: take the
 * edit lock (a DataRowLocker, or an MRL_Person_Sachkonto when MRL_Base.MRLVerwenden is set),
 * change the values in memory, then Save and leave edit mode. Save writes most columns as absolute
 * values and some as deltas added in SQL. Static helpers run consistency reports, find the first
 * or last account, and roll period and year columns for every account of the SKR in single UPDATE
 * statements.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Data;
using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Base;
using FiBuModul.Kostenstelle;
using FiBuModul.Zahlungsbedingungen;
using FiBuModul.Steuerschlüssel;
using System.Text;

namespace FiBuModul.Sachkonto
{
    #region SachKonto

    /// <summary>
    /// The Umsatz... turnover properties that UmsatzBuchen and UmsatzLöschen change are not
    /// declared in this class, so they come from KontoBase1's hierarchy. So do base.Load(reader),
    /// PreSave and PostSave, which Load and Save call in a fixed place in their sequence. The
    /// interfaces tie the account into the row-locking framework: ILockableDatensatz3 for the
    /// single-row locker and IMultiRowLockerSupport for a shared multi-row locker.
    /// </summary>
    public class SachKonto : KontoBase1, IKontoInterface, ILockableDatensatz3, IMultiRowLockerSupport
    {
        /// <summary>
        /// Every constructor except the two copy constructors takes user and dbConn from
        /// User.Current. The copy constructors take them from the source account, so a copy always
        /// works on the same connection as its source.
        /// </summary>
        private User user;
        private DbConnection dbConn;
        /// <summary>
        /// Lock and version holder for this row. Load builds it from the row's VersionHash.
        /// InsertNew and the same-level copy constructor build it without a hash once the row
        /// exists. Editiermodus, VersionChanged and the save paths read it.
        /// </summary>
        private DataRowLocker rowVersionInfo;

        /// <summary>
        /// Cache filled on first use by FibuParam. Many methods call
        /// FiBuParameter.GetFibuParameter() directly instead, so this field is not the only source
        /// of parameters.
        /// </summary>
        private FiBuParameter fibuParam = null;

        /// <summary>
        /// The account number kept as a LaufendeNummer whose Nummer is a string. KontoNr, ToString
        /// and KontenklasseErmitteln parse or slice that string.
        /// </summary>
        private LaufendeNummer kontoNr;
        private KontoArt kontoKennzeichen;
        private Zahlungsbedingung zahlungsbedingung;
        /// <summary>
        /// Input for the lookup by number: the (Kontonummer, Sachkontenrahmen) constructor sets it
        /// before it calls Load(false), which puts it into the WHERE clause.
        /// </summary>
        public int nummer;
        private string bezeichnung;
        private KontoFunktion funktion;
        private bool kassekonto;
        private bool opKonto;
        private bool saldoübernahme;
        private bool automatikkonto;
        private bool kSTRechnung;
        private bool sperre;
        private bool datevsperre;
        private bool folgebuchung;

        private int kontoID;
        private int skrNummer;

        /// <summary>
        /// Cached linked account for the MwSt follow-up posting. mwStKontoID is the value that Save
        /// writes. The cache is rebuilt only when it is missing or its ID differs from mwStKontoID.
        /// </summary>
        private SachKonto mwStKonto;
        private int mwStKontoID;
        /// <summary>
        /// Set again on every read of SachkontoUntergeordnet, so it holds the last account that
        /// property returned.
        /// </summary>
        private SachKonto sachkontoUntergeordnet;

        private SachKonto vstKonto;
        private int vstKontoID;

        private Steuerschlüssel.Steuerschlüssel steuerschlüssel;
        private int steuerschlüsselID;
        public int SchlüsselVorgabe;

        private bool uStVA;
        private int bilanz1ID;
        private int bilanz2ID;
        private int bilanz3ID;
        private int bilanz4ID;
        private int guvID;
        private int bwaID;
        private int kategorieID;

        private int kontoKlasse;

        /// <summary>
        /// Each ...Base field holds the value as last read from the database, and the matching
        /// ...Diff field holds the change made since then. The public property returns Base + Diff.
        /// ResetDiff clears the deltas after a load.
        /// </summary>
        private decimal umsatzSoll2VorJahr;
        private decimal umsatzHaben2VorJahr;
        private decimal vortragBase;
        private decimal vortragDiff;
        private decimal vortragVorJahrBase;
        private decimal vortragVorJahrDiff;
        private decimal vortrag2VorJahrBase;
        private decimal vortrag2VorJahrDiff;

        /// <summary>
        /// The same Base/Diff split applies to the plan figures. Save adds only planMonatDiff and
        /// planJahrDiff to the stored columns and does not overwrite them.
        /// </summary>
        private decimal planMonatBase;
        private decimal planMonatDiff;
        private decimal planJahrBase;
        private decimal planJahrDiff;

        private int jahr;
        /// <summary>
        /// These two fields are static, so all instances share them. In this class only
        /// VorlJahresAbschluss writes and reads them, as it holds the summed Soll and Haben of the
        /// account it is checking.
        /// </summary>
        private static decimal soll;
        private static decimal haben;

        /// <summary>
        /// The position numbers that Load reads through LEFT JOINs on bilanzaufbau, bwaaufbau and
        /// guvpositionen. They stay null when no position matches. Neither save method writes them.
        /// </summary>
        private string bilanz1;
        private string bilanz2;
        private string bilanz3;
        private string bilanz4;
        private string bwa;
        private string guv;

        /// <summary>
        /// Load(false) and the static lookups by number match only rows where SubSachKontoID IS
        /// NULL. SachkontoUntergeordnet looks for the row whose SubSachKontoID equals this
        /// account's ID.
        /// </summary>
        private int subsachkontoid;

        /// <summary>
        /// Flags that track whether the in-memory object matches the database. Save and
        /// Saveohneupdate clear isnew, iscopy and modified after commit. Discard deletes the row
        /// only while isnew is still true.
        /// </summary>
        private bool modified = false;
        private bool isnew = false;
        private bool deleted = false;
        private bool iscopy = false;
        /// <summary>
        /// Set only by Load(false): false when no main account with the requested number exists in
        /// the given SKR, true when one was found.
        /// </summary>
        private bool kontoexistiert;
        /// <summary>
        /// The multi-row locker comes from one of two places. QueryEditmode creates it itself, and
        /// then mrl_psk_selfcreated is true. SetMultiRowLocker supplies it from outside.
        /// LeaveEditmode and QueryEditmode enter and leave edit mode only on a locker this class
        /// created.
        /// </summary>
        private MRL_Person_Sachkonto mrl_psk;
        private bool mrl_psk_selfcreated = false;

        /// <summary>
        /// Results of the LtzUmsatz getter. Reading that property refreshes the amount, and when a
        /// posting exists it also refreshes the text and date. DatumLtzUmsatz starts at
        /// DateTime.MinValue until then.
        /// </summary>
        private decimal ltzUmsatz;
        private string buchungsText;
        private ZephirDate datumLtzUmsatz = new ZephirDate(System.DateTime.MinValue);

        #region ** Konstruktoren **

        /// <summary>
        /// Creating an account this way writes a row to the database at once and takes the edit
        /// lock through InsertNew. If the caller never saves, Discard has to remove that row again.
        /// </summary>
        public SachKonto()
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            InsertNew();
        }

        /// <summary>
        /// Looks up a main account by number within the given SKR. If none exists, no row is
        /// inserted: the object only reserves a free ID and sets Kontoexistiert to false.
        /// </summary>
        public SachKonto(int Kontonummer, int Sachkontenrahmen)
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            nummer = Kontonummer;
            kontoKennzeichen = KontoArt.Sachkonto;
            skrNummer = Sachkontenrahmen;
            Load(false);
        }

        /// <summary>
        /// Loads by primary key. Load(true) also filters by the SKR currently set in FiBuParameter,
        /// so an ID that belongs to another SKR raises "Das Konto wurde nicht gefunden."
        /// </summary>
        public SachKonto(int KontoID)
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            kontoID = KontoID;
            kontoKennzeichen = KontoArt.Sachkonto;
            Load(true);
        }

        /// <summary>
        /// Creates a copy within the same SKR. It inserts a minimal row at once, copies the UStVA
        /// assignments, copies the settings in memory, and takes the edit lock. The remaining
        /// columns reach the database only on a later Save.
        /// </summary>
        public SachKonto(SachKonto AktSachKonto)
        {
            // Eine Kopie für ein Konto in der gleichen Kontenebene anlegen
            this.user = AktSachKonto.user;
            this.dbConn = AktSachKonto.dbConn;
            try
            {
                this.modified = true;
                // The copy always goes into the SKR that is currently set, whatever the source's
                // SKRNummer is.
                this.skrNummer = FiBuParameter.GetFibuParameter().SKR.ID;
                this.Jahr = AktSachKonto.Jahr;
                // The static Minimum flag is switched on only around this one LaufendeNummer
                // construction, which gets the source's number as its starting value and a filter
                // on the current SKR.
                LaufendeNummer.Minimum = true;
                this.kontoNr = new LaufendeNummer(dbConn, false, "sachkonto", "Nummer", " AND t1.SKRNummer = " + FiBuParameter.GetFibuParameter().SKR.ID.ToString(), false, AktSachKonto.kontoNr.Nummer);
                LaufendeNummer.Minimum = false;
                // InsertValues_ID returns the generated SachKontoID. The rowVersionInfo locker can
                // only be built on that ID, which is why it is created further down.
                this.kontoID = dbConn.InsertValues_ID("sachkonto", new Parameter("Nummer", this.kontoNr.Nummer), new Parameter("Jahr", this.Jahr), new Parameter("SKRNummer", FiBuParameter.GetFibuParameter().SKR.ID));

                // Copies every UStID that ustvakontozuordnung assigns to the source and inserts
                // one row per UStID for the new ID. It reads through DbConnection.Current and
                // writes through dbConn.
                using (DataReaderEx dataReaderX = DbConnection.Current.getResultReaderEx("SELECT UStID FROM ustvakontozuordnung WHERE SkID=" + AktSachKonto.ID.ToString())) { 
                    while (dataReaderX.Read()) 
                    {
                        dbConn.nonquery( "INSERT INTO ustvakontozuordnung (UStID, SkID) VALUES(" + dataReaderX.GetInt32("UStID").ToString() + "," + this.kontoID.ToString() + ")" );
                    }
                }

                // Marks the row as new so that Discard deletes it if the copy is abandoned before
                // Save.
                this.isnew = true;
                this.iscopy = true;
                this.kontoKennzeichen = KontoArt.Sachkonto;
                this.Bezeichnung = AktSachKonto.Bezeichnung;
                this.funktion = AktSachKonto.funktion;
                this.Kassekonto = AktSachKonto.Kassekonto;
                this.OPKonto = AktSachKonto.OPKonto;
                this.Saldoübernahme = AktSachKonto.Saldoübernahme;
                this.Automatikkonto = AktSachKonto.Automatikkonto;
                this.kSTRechnung = AktSachKonto.kSTRechnung;
                this.Sperre = AktSachKonto.Sperre;
                this.datevsperre = AktSachKonto.datevsperre;
                this.folgebuchung = AktSachKonto.folgebuchung;
                this.MwStKonto = AktSachKonto.MwStKonto;
                this.VstKonto = AktSachKonto.VstKonto;
                this.GuVID = AktSachKonto.GuVID;
                this.UStVA = AktSachKonto.UStVA;
                this.steuerschlüsselID = AktSachKonto.steuerschlüsselID;
                this.Bilanz1ID = AktSachKonto.Bilanz1ID;
                this.Bilanz2ID = AktSachKonto.Bilanz2ID;
                this.Bilanz3ID = AktSachKonto.Bilanz3ID;
                this.Bilanz4ID = AktSachKonto.Bilanz4ID;
                this.BWAID = AktSachKonto.BWAID;
                this.KategorieID = AktSachKonto.KategorieID;
                this.KontoKlasse = AktSachKonto.KontoKlasse;
                this.PlanMonat = AktSachKonto.PlanMonat;
                this.PlanJahr = AktSachKonto.PlanJahr;

                // The lock needs this.ID, which exists only after the insert above. QueryEditmode
                // then puts the new row into edit mode under the current user.
                this.rowVersionInfo = CreateRowVersionInfo();
                this.QueryEditmode();
                this.ResetDiff();
            }
            catch (ZephirDuplicateEntryException e)
            {
                // A duplicate number from the insert reaches the caller as a translated
                // ApplicationException. The original exception is not attached.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten!"));
            }
        }

        /// <summary>
        /// Creates a copy for an SKR update. It only reserves the next free SachKontoID and copies
        /// the values in memory. It inserts nothing, creates no row locker and enters no edit mode.
        /// Saveohneupdate is the method in this class that inserts a full row including
        /// SachKontoID.
        /// </summary>
        public SachKonto(SachKonto AktSachKonto, bool SKRupdate)
        {
			// Eine Kopie für SKR-Update anlegen
            this.user = AktSachKonto.user;
            this.dbConn = AktSachKonto.dbConn;
            try
            {
                this.isnew = true;
                this.iscopy = true;
                this.kontoID = dbConn.NextAvailableID("sachkonto", "SachKontoID");
                this.kontoNr = AktSachKonto.kontoNr;
                this.kontoKennzeichen = KontoArt.Sachkonto;
                this.Bezeichnung = AktSachKonto.Bezeichnung;
                this.funktion = AktSachKonto.funktion;
                this.Kassekonto = AktSachKonto.Kassekonto;
                this.OPKonto = AktSachKonto.OPKonto;
                this.Saldoübernahme = AktSachKonto.Saldoübernahme;
                this.Automatikkonto = AktSachKonto.Automatikkonto;
                this.kSTRechnung = AktSachKonto.kSTRechnung;
                this.Sperre = AktSachKonto.Sperre;
                this.datevsperre = AktSachKonto.datevsperre;
                this.folgebuchung = AktSachKonto.folgebuchung;
                this.MwStKonto = AktSachKonto.MwStKonto;
                this.VstKonto = AktSachKonto.VstKonto;
                this.GuVID = AktSachKonto.GuVID;
                this.UStVA = AktSachKonto.UStVA;
                this.steuerschlüsselID = AktSachKonto.steuerschlüsselID;
                this.Bilanz1ID = AktSachKonto.Bilanz1ID;
                this.Bilanz2ID = AktSachKonto.Bilanz2ID;
                this.Bilanz3ID = AktSachKonto.Bilanz3ID;
                this.Bilanz4ID = AktSachKonto.Bilanz4ID;
                this.BWAID = AktSachKonto.BWAID;
                this.KategorieID = AktSachKonto.KategorieID;
                this.KontoKlasse = AktSachKonto.KontoKlasse;
                this.PlanMonat = AktSachKonto.PlanMonat;
                this.PlanJahr = AktSachKonto.PlanJahr;
                this.Jahr = AktSachKonto.Jahr;
                // Unlike the same-level copy, this one keeps the source's SKRNummer and
                // Kontoexistiert and does not use the current SKR.
                this.Kontoexistiert = AktSachKonto.Kontoexistiert;
                this.skrNummer = AktSachKonto.SKRNummer;
                this.ResetDiff();
            }
            catch (ZephirDuplicateEntryException e)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten!"));
            }
        }
        #endregion

        #region ** Properties **

        /// <summary>
        /// Liefert die Fibu-Parameter.
        /// </summary>
        public FiBuParameter FibuParam
        {
            // Reads FiBuParameter.GetFibuParameter() once per instance and returns the same object
            // on every later read.
            get
            {
                if (fibuParam == null)
                {
                    fibuParam = FiBuParameter.GetFibuParameter();
                }
                return fibuParam;
            }
        }

        public ZephirDate DatumLtzUmsatz
        {
            get { return datumLtzUmsatz; }
            set { datumLtzUmsatz = value; }
        }

        /// <summary>
        /// Queries the database on every read. It takes the first row whose SubSachKontoID points
        /// at this account and returns a fresh SachKonto loaded by that ID. A result ID of 0, or no
        /// row at all, gives null.
        /// </summary>
        public SachKonto SachkontoUntergeordnet
        {
            get
            {
                int NR = 0;
                using (IDataReaderEx readerX = dbConn.getResultReaderEx("SELECT SachKontoID FROM sachkonto WHERE SubSachKontoID=" + ID.ToString()))
                {
                    if (readerX.Read())
                    {
                        NR = readerX.GetInt32("SachKontoID");
                    }
                }
                if (NR == 0)
                {
                    return null;
                }
                sachkontoUntergeordnet = new SachKonto(NR);
                return sachkontoUntergeordnet;
            }
        }

        /// <summary>
        /// The getter reloads the linked account only when mwStKontoID is valid and the cache is
        /// empty or holds another ID. With an invalid ID it returns whatever is cached, which may
        /// be null. The setter stores 0 for null.
        /// </summary>
        public SachKonto MwStKonto
        {
            get
            {
                if (DatensatzToolkit.IsValidID(this.mwStKontoID))
                {
                    if (this.mwStKonto == null || (this.mwStKonto != null && this.mwStKontoID != this.mwStKonto.ID))
                    {
                        this.mwStKonto = new SachKonto(mwStKontoID);
                    }
                }
                return this.mwStKonto;
            }
            set
            {
                this.mwStKontoID = value == null ? 0 : value.ID;
                this.mwStKonto = value;
            }
        }

        /// <summary>
        /// Works like MwStKonto, but for the VSt follow-up account behind vstKontoID.
        /// </summary>
        public SachKonto VstKonto
        {
            get
            {
                if (DatensatzToolkit.IsValidID(vstKontoID))
                {
                    if (this.vstKonto == null || (this.vstKonto != null && this.vstKontoID != this.vstKonto.ID))
                    {
                        this.vstKonto = new SachKonto(vstKontoID);
                    }
                }
                return this.vstKonto;
            }
            set
            {
                vstKontoID = value == null ? 0 : value.ID;
                this.vstKonto = value;
            }
        }

        public KontoArt KontoArt
        {
            get { return kontoKennzeichen; }
            set { kontoKennzeichen = value; }
        }

        /// <summary>
        /// When no valid key ID is stored, the getter substitutes FiBuParameter.NullSteuerschlüssel
        /// and writes its ID back into steuerschlüsselID. Save therefore stores that substitute's
        /// ID. The setter derives the ID through DatensatzToolkit.GetNullSafeID.
        /// </summary>
        public Steuerschlüssel.Steuerschlüssel Steuerschlüssel
        {
            get
            {
                if (steuerschlüssel == null)
                {
                    if (DatensatzToolkit.IsValidID(this.steuerschlüsselID))
                    {
                        steuerschlüssel = new Steuerschlüssel.Steuerschlüssel(User.Current, steuerschlüsselID);
                    }
                    else
                    {
                        steuerschlüssel = FiBuParameter.NullSteuerschlüssel;
                        steuerschlüsselID = steuerschlüssel.ID;
                    }
                }
                return steuerschlüssel;
            }
            set
            {
                steuerschlüsselID = DatensatzToolkit.GetNullSafeID(value);
                steuerschlüssel = value;
            }
        }

        public KontoFunktion Funktion
        {
            get { return funktion; }
            set { funktion = value; }
        }

        public Zahlungsbedingung Zahlungsbedingung
        {
            get { return zahlungsbedingung; }
            set { zahlungsbedingung = value; }
        }

        public bool Automatikkonto
        {
            get { return automatikkonto; }
            set { automatikkonto = value; }
        }

        public bool Datevsperre
        {
            get { return datevsperre; }
            set { datevsperre = value; }
        }

        public bool Deleted => deleted;

        /// <summary>
        /// When multi-row locking is on, the account counts as editable only if an
        /// MRL_Person_Sachkonto is attached and in edit mode. Otherwise the row locker decides.
        /// </summary>
        public bool Editiermodus
        {
            get
            {
                if (MRL_Base.MRLVerwenden)
                    return (mrl_psk != null && mrl_psk.Editiermodus);
                else
                    return rowVersionInfo.Editiermodus;
            }
        }

        public bool Folgebuchung
        {
            get { return folgebuchung; }
            set { folgebuchung = value; }
        }

        public bool IsCopy => iscopy;

        public bool IsNew => isnew;

        /// <summary>
        /// True when this account's ID equals one of the three Saldenvortrag accounts configured in
        /// the FiBu parameters. A configured account that is null is skipped.
        /// AnzahlNichtVortragsbuchungenAktjahr uses this to skip its count.
        /// </summary>
        public bool IstSaldenVortragskontoEinrichtung
        {
            get
            {
                if (FibuParam.SaldenvortragKukonto != null && kontoID == FibuParam.SaldenvortragKukonto.ID)
                    return true;
                else if (FibuParam.SaldenvortragLikonto != null && kontoID == FibuParam.SaldenvortragLikonto.ID)
                    return true;
                else if (FibuParam.SaldenvortragSKkonto != null && kontoID == FibuParam.SaldenvortragSKkonto.ID)
                    return true;
                return false;
            }
        }

        public bool Kassekonto
        {
            get { return kassekonto; }
            set { kassekonto = value; }
        }

        public bool KSTRechnung
        {
            get { return kSTRechnung; }
            set { kSTRechnung = value; }
        }

        /// <summary>
        /// Checks for any buchungsvorgang row with this ID as KontoID or GegenkontoID. LIMIT 1
        /// stops at the first match, and a non-null result means the account has been posted to.
        /// </summary>
        public bool KontoBebucht
        {
            get
            {
                return (dbConn.gettext("SELECT BuchungVorgangID FROM buchungsvorgang WHERE " + kontoID.ToString() + " IN(KontoID,GegenkontoID) LIMIT 1") != null
                ? true
                : false
                );
            }
        }

        public bool Kontoexistiert
        {
            get { return kontoexistiert; }
            set { kontoexistiert = value; }
        }

        public bool Modified => modified;

        public bool OPKonto
        {
            get { return opKonto; }
            set { opKonto = value; }
        }

        public bool RowLockerVersionChanged => rowVersionInfo.VersionChanged;

        public bool Saldoübernahme
        {
            get { return saldoübernahme; }
            set { saldoübernahme = value; }
        }

        public bool Sperre
        {
            get { return sperre; }
            set { sperre = value; }
        }

        public bool UStVA
        {
            get { return uStVA; }
            set { uStVA = value; }
        }

        public bool VersionChanged => rowVersionInfo.VersionChanged;

        /// <summary>
        /// Takes at most the 500 newest buchungsvorgang rows of this account by BuchungVorgangID,
        /// joins them to buchung, and keeps the one with the latest Belegdatum. The result is Haben
        /// minus Soll: Haben 120 and Soll 0 give 120, and Soll 50 gives -50. With no row it returns
        /// 0 and leaves BuchungsText and DatumLtzUmsatz unchanged.
        /// </summary>
        public decimal LtzUmsatz
        {
            get
            {
                ltzUmsatz = 0;
                using (IDataReaderEx dataReaderX = dbConn.getResultReaderEx("SELECT bv.fpUmsatzsoll,bv.fpUmsatzhaben,bu.dateBelegDatum,bu.aBuchungtext FROM (SELECT bv.fpUmsatzsoll,bv.fpUmsatzhaben,bv.BuchungVorgangID,bv.BuchungID FROM buchungsvorgang bv WHERE bv.KontoID=" + ID.ToString() + " ORDER BY bv.BuchungVorgangID DESC LIMIT 500) bv JOIN buchung bu ON bu.BuchungID=bv.BuchungID ORDER BY bu.dateBelegDatum DESC,bv.BuchungVorgangID DESC LIMIT 1"))
                {
                    if (dataReaderX.Read())
                    {
                        buchungsText = dataReaderX.GetString("aBuchungtext");
                        datumLtzUmsatz = dataReaderX.GetZephirDate("dateBelegDatum");
                        ltzUmsatz = dataReaderX.GetDecimal("fpUmsatzHaben") - dataReaderX.GetDecimal("fpUmsatzSoll");
                    }
                }
                return ltzUmsatz;
            }
        }

        /// <summary>
        /// The setter stores only the difference to the loaded value. With a base of 1000, setting
        /// 1200 gives a delta of 200, and Save adds 200 to fpPlanJahr in SQL.
        /// </summary>
        public decimal PlanJahr
        {
            get { return planJahrBase + planJahrDiff; }
            set { planJahrDiff = value - planJahrBase; }
        }

        public decimal PlanMonat
        {
            get { return planMonatBase + planMonatDiff; }
            set { planMonatDiff = value - planMonatBase; }
        }

        /// <summary>
        /// Removes the net of the following period from the current balance. Vortrag 100, Haben for
        /// the year 300 and Soll for the year 50 give SaldoAktuell 350. With Haben 40 and Soll 10
        /// in the following period, the result is 350 - 30 = 320.
        /// </summary>
        public decimal SaldoAktPeriode
        {
            get { return SaldoAktuell - (UmsatzHabenFolgePeriode - UmsatzSollFolgePeriode); }
        }

        /// <summary>
        /// The balance is the carry-forward plus Haben minus Soll for the year, so a positive value
        /// means Haben exceeds Soll.
        /// </summary>
        public decimal SaldoAktuell
        {
            get { return (Vortrag + (UmsatzHabenJahr - UmsatzSollJahr)); }
        }

        public decimal SaldoVorJahr
        {
            get { return (VortragVorJahr + (UmsatzHabenVorJahr - UmsatzSollVorJahr)); }
        }

        public decimal UmsatzHaben2VorJahr
        {
            get { return umsatzHaben2VorJahr; }
            set { umsatzHaben2VorJahr = value; }
        }

        public decimal UmsatzHabenGesamt { get; set; }

        public decimal UmsatzSoll2VorJahr
        {
            get { return umsatzSoll2VorJahr; }
            set { umsatzSoll2VorJahr = value; }
        }

        public decimal UmsatzSollGesamt { get; set; }

        /// <summary>
        /// Save writes Vortrag as an absolute fpVortrag value, unlike the previous-year
        /// carry-forwards and plan figures, which it adds as deltas.
        /// </summary>
        public decimal Vortrag
        {
            get { return vortragBase + vortragDiff; }
            set { vortragDiff = value - vortragBase; }
        }

        /// <summary>
        /// Only vortragVorJahrDiff reaches the database, as an increment in the second UPDATE of
        /// Save. Saveohneupdate writes the full value instead.
        /// </summary>
        public decimal VortragVorJahr
        {
            get { return vortragVorJahrBase + vortragVorJahrDiff; }
            set { vortragVorJahrDiff = value - vortragVorJahrBase; }
        }

        public decimal Vortrag2VorJahr
        {
            get { return vortrag2VorJahrBase + vortrag2VorJahrDiff; }
            set { vortrag2VorJahrDiff = value - vortrag2VorJahrBase; }
        }

        public int Bilanz1ID
        {
            get { return bilanz1ID; }
            set { bilanz1ID = value; }
        }

        public int Bilanz2ID
        {
            get { return bilanz2ID; }
            set { bilanz2ID = value; }
        }

        public int Bilanz3ID
        {
            get { return bilanz3ID; }
            set { bilanz3ID = value; }
        }

        public int Bilanz4ID
        {
            get { return bilanz4ID; }
            set { bilanz4ID = value; }
        }

        public int BWAID
        {
            get { return bwaID; }
            set { bwaID = value; }
        }

        public int GuVID
        {
            get { return guvID; }
            set { guvID = value; }
        }

        public int ID => kontoID;

        public int Jahr
        {
            get { return jahr; }
            set { jahr = value; }
        }

        public int KategorieID
        {
            get { return kategorieID; }
            set { kategorieID = value; }
        }

        public int KontoKlasse
        {
            get { return kontoKlasse; }
            set { kontoKlasse = value; }
        }

        /// <summary>
        /// Parses the string number on every read, so a non-numeric Nummer throws a FormatException
        /// here and in ToString. The setter replaces the LaufendeNummer with one built from the
        /// decimal text.
        /// </summary>
        public int KontoNr
        {
            get
            {
                return int.Parse(kontoNr.Nummer);
            }
            set
            {
                kontoNr = new LaufendeNummer(value.ToString());
            }
        }

        /// <summary>
        /// A general ledger account carries no customer, so this IKontoInterface member is always
        /// 0.
        /// </summary>
        public int KundenID => 0;

        public int SKRNummer => skrNummer;

        public int SteuerschlüsselID
        {
            get { return steuerschlüsselID; }
            set { steuerschlüsselID = value; }
        }

        public int Subsachkontoid
        {
            get { return subsachkontoid; }
            set { subsachkontoid = value; }
        }

        /// <summary>
        /// The currency is not stored per account: it is always the currency of the current
        /// Mandant.
        /// </summary>
        public int WährungID => Mandant.Current.WährungID;

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }

        public string Bilanz1
        {
            get { return bilanz1; }
            set { bilanz1 = value; }
        }

        public string Bilanz2
        {
            get { return bilanz2; }
            set { bilanz2 = value; }
        }

        public string Bilanz3
        {
            get { return bilanz3; }
            set { bilanz3 = value; }
        }

        public string Bilanz4
        {
            get { return bilanz4; }
            set { bilanz4 = value; }
        }

        public string BuchungsText
        {
            get { return buchungsText; }
            set { buchungsText = value; }
        }

        public string BWA
        {
            get { return bwa; }
            set { bwa = value; }
        }

        public string GuV
        {
            get { return guv; }
            set { guv = value; }
        }
        #endregion

        /// <summary>
        /// Counts distinct postings that touch this account as Konto or Gegenkonto inside the
        /// period-ID range of the given fiscal year, not counting postings whose origin is
        /// Herkunft.Vortrag. For a Saldenvortrag account it runs no query and returns 0. LIMIT 1
        /// applies to the single COUNT row.
        /// </summary>
        public int AnzahlNichtVortragsbuchungenAktjahr(GeschaeftsJahr AktJahr)
        {
            int a = 0;
            if (!IstSaldenVortragskontoEinrichtung)
                a = Convert.ToInt32(dbConn.getScalar("SELECT COUNT(DISTINCT b.buchungid) FROM buchung b"
                            + " JOIN buchungsvorgang bv ON bv.buchungid = b.buchungID"
                            + " WHERE (bv.KontoID = " + kontoID.ToString()
                            + " OR bv.GegenkontoID = " + kontoID.ToString() + ")"
                            + " AND b.eHerkunft <>" + (int)FiBuModul.Base.Herkunft.Vortrag
                            + " AND b.PeriodeID >=" + AktJahr.ErstePeriodeID.ToString()
                            + " AND b.PeriodeID <=" + AktJahr.LetztePeriodeID.ToString()
                            + " LIMIT 1"));

            return a;
        }

        #region ** private Methoden **

        /// <summary>
        /// The locker is flagged for use with TryQueryEditmode. This overload has no version hash
        /// and is used when the row was just inserted and not read.
        /// </summary>
        private DataRowLocker CreateRowVersionInfo()
        {
            var drl = new DataRowLocker(user, "sachkonto", "SachKontoID", this.ID);
            drl.use_with_TryQueryEditmode = true;
            return drl;
        }

        /// <summary>
        /// Passes the VersionHash read by Load so the locker can report through VersionChanged
        /// whether the row changed after it was read.
        /// </summary>
        private DataRowLocker CreateRowVersionInfo(ulong VersionHash)
        {
              var drl = new DataRowLocker(user, "sachkonto", "SachKontoID", this.ID, VersionHash);
              drl.use_with_TryQueryEditmode = true;
              return drl;
        }

        #endregion

        #region ** öffentliche Methoden **

        /// <summary>
        /// Takes the lock, then deletes the UStVA and USt assignments and the account row in one
        /// transaction. An ApplicationException, including the refusal for an account that already
        /// has postings, is rolled back and not rethrown. The caller learns the outcome only
        /// through Deleted. Other exceptions are rolled back and rethrown. In every case the
        /// finally block still saves and leaves edit mode.
        /// </summary>
        public void Delete()
        {
            try
            {
                this.TryQueryEditmode();
                dbConn.BeginTransaction_OBSOLETE();
                // prüfen, ob das Konto bereits bebucht ist
                if (this.KontoBebucht && !isnew)
                {
                    // A new row may be deleted even if the posting check finds rows, because isnew
                    // bypasses this refusal.
                    throw new System.ApplicationException(Sprachtools.Translate("Das Konto kann nicht gelöscht werden, da es bereits bebucht ist."));

                }
                dbConn.nonquery("DELETE FROM ustkontozuordnung WHERE SKID=" + kontoID.ToString());
                dbConn.nonquery("DELETE FROM ustvakontozuordnung WHERE SKID=" + kontoID.ToString());
                dbConn.nonquery("DELETE FROM sachkonto WHERE SachKontoID=" + kontoID.ToString());
                dbConn.Commit_OBSOLETE();
                deleted = true;
            }
            catch (ApplicationException e)
            {
                dbConn.Rollback_OBSOLETE();
                deleted = false;
            }
            catch (Exception e)
            {
                dbConn.Rollback_OBSOLETE();
                deleted = false;
                throw e;
            }
            finally
            {
                this.Save_and_LeaveEditmode();
            }
        }

        /// <summary>
        /// Returns the attached multi-row locker, whether this class created it or it was set from
        /// outside. It is null while neither has happened.
        /// </summary>
        public IMultiRowLocker GetMultiRowLocker()
        {
            return this.mrl_psk;
        }

        /// <summary>
        /// Reserves the next SachKontoID, takes the current SKR, the year of the database server
        /// date and the next free number within that SKR, and inserts a row with just these four
        /// columns. It then marks the object new and enters edit mode, so Discard or Save must
        /// follow.
        /// </summary>
        public void InsertNew()
        {
            this.modified = true;
            kontoID = dbConn.NextAvailableID("sachkonto", "SachKontoID");
            skrNummer = FiBuParameter.GetFibuParameter().SKR.ID;
            jahr = DbConnection.Current.GetDate().Year;
            kontoNr = new LaufendeNummer(dbConn, false, "sachkonto", "Nummer", "SKRNummer=" + skrNummer.ToString(), false);
            dbConn.InsertValues("sachkonto", new Parameter("SachKontoID", kontoID), new Parameter("Nummer", kontoNr.Nummer), new Parameter("Jahr", Jahr), new Parameter("SKRNummer", skrNummer));
            this.isnew = true;
            this.iscopy = false;
            this.rowVersionInfo = CreateRowVersionInfo();
            QueryEditmode();
        }

        /// <summary>
        /// Derives the account class from the leading digit of the number. For a non-Kolumbien SKR,
        /// a number with fewer digits than Kontonummern.ID gets class 0. With Kontonummern.ID 4 the
        /// limit is 10^3 = 1000, so 845 gives 0 and 8400 gives 8. If Substring fails on a number
        /// that is too short, kontoKlasse keeps its previous value.
        /// </summary>
        private void KontenklasseErmitteln()
        {
            try
            {
                if (FiBuParameter.GetFibuParameter().SKRKolumbienEingestellt)
                {
                    kontoKlasse = int.Parse(kontoNr.Nummer.Substring(0, 1));
                }
                else
                {
                    int anz = FiBuParameter.GetFibuParameter().Kontonummern.ID;
                    if (int.Parse(kontoNr.Nummer) < Math.Pow(10, (anz - 1)))
                    {
                        kontoKlasse = 0;
                    }
                    else
                    {
                        kontoKlasse = int.Parse(kontoNr.Nummer.Substring(0, 1));
                    }
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                // Muss unbedingt mit abgefangen werden können, damit der
                // zu Datenbankverbindung zugehörige SKR-Wechsel durchlaufen kann!
            }
        }

        /// <summary>
        /// With multi-row locking, only a self-created locker that is in edit mode is left, and the
        /// row locker's temporary edit flag is cleared. A locker supplied from outside stays with
        /// its owner.
        /// </summary>
        public void LeaveEditmode()
        {
            if (MRL_Base.MRLVerwenden)
            {
                if (mrl_psk_selfcreated && mrl_psk.Editiermodus)
                {
                    mrl_psk.LeaveEditMode();
                    rowVersionInfo.SetTempEditiermodus(false);
                }
            }
            else
                rowVersionInfo.LeaveEditmode();
        }

        /// <summary>
        /// Same as the public LeaveEditmode, except that in the multi-row path it first records the
        /// modification on the row locker. Save_and_LeaveEditmode uses this path so the version
        /// change is registered before the locker is released.
        /// </summary>
        private void LeaveEditmode(bool rviModify)
        {
            if (MRL_Base.MRLVerwenden)
            {
                if (mrl_psk_selfcreated && mrl_psk.Editiermodus)
                {
                    rowVersionInfo.Modify(rviModify);
                    rowVersionInfo.SetTempEditiermodus(false);
                    mrl_psk.LeaveEditMode();
                }
            }
            else
                rowVersionInfo.LeaveEditmode();
        }

        /// <summary>
        /// Both branches select the same columns and fill the same fields. They differ only in the
        /// WHERE clause and in what happens when no row is found. Each ends by building the row
        /// locker from VersionHash and clearing the deltas, so the Base values are the loaded ones.
        /// </summary>
        private void Load(bool idgegeben)
        {
            if (idgegeben)
            {
                using (IDataReaderEx dataReaderX = dbConn.getResultReaderEx("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " s.*, b1.Nummer AS Bilanz1NR, b2.Nummer AS Bilanz2NR, b3.Nummer AS Bilanz3NR, b4.Nummer AS Bilanz4NR, ba.Nummer AS BWANR, gu.GuVPosition AS GuVNR FROM sachkonto s "
                    + " LEFT JOIN bilanzaufbau b1 ON b1.BilanzpositionID=s.Bilanz1 LEFT JOIN bilanzaufbau b2 ON b2.BilanzpositionID=s.Bilanz2 LEFT JOIN bilanzaufbau b3 ON b3.BilanzpositionID=s.Bilanz3 LEFT JOIN bilanzaufbau b4 ON b4.BilanzpositionID=s.Bilanz4"
                    + " LEFT JOIN bwaaufbau ba ON ba.BWApositionID=s.BWA"
                    + " LEFT JOIN guvpositionen gu ON gu.GuVPositionID=s.GuV "
                    + " WHERE SachKontoID=" + kontoID.ToString() + " AND s.SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString()))
                {
                    // A lookup by ID that finds nothing in the current SKR is an error, unlike the
                    // lookup by number below.
                    if (!dataReaderX.Read())
                    {
                        throw new ApplicationException(Sprachtools.Translate("Das Konto wurde nicht gefunden."));
                    }
                    kontoNr = new LaufendeNummer(dataReaderX.GetString("Nummer"));
                    bezeichnung = dataReaderX.GetString("aBezeichnung");
                    funktion = KontoFunktion.GetByID(dataReaderX.GetInt32("eFunktion"));
                    kassekonto = dataReaderX.GetBoolean("bKassekonto");
                    automatikkonto = dataReaderX.GetBoolean("bDatevAutomatikkonto");
                    saldoübernahme = dataReaderX.GetBoolean("bSaldouebernahme");
                    opKonto = dataReaderX.GetBoolean("bOPKonto");
                    kSTRechnung = dataReaderX.GetBoolean("bKST");
                    sperre = dataReaderX.GetBoolean("bSperre");
                    datevsperre = dataReaderX.GetBoolean("bDatevsperre");
                    folgebuchung = dataReaderX.GetBoolean("bFolgebuchung");
                    mwStKontoID = dataReaderX.GetNullsafeInt("FolgeMwStSachKontoID", 0);
                    vstKontoID = dataReaderX.GetNullsafeInt("FolgeVStSachKontoID", 0);
                    uStVA = dataReaderX.GetBoolean("bUstVA");
                    steuerschlüsselID = dataReaderX.GetNullsafeInt("StSchl", 0);
                    bilanz1ID = dataReaderX.GetNullsafeInt("Bilanz1", 0);
                    bilanz2ID = dataReaderX.GetNullsafeInt("Bilanz2", 0);
                    bilanz3ID = dataReaderX.GetNullsafeInt("Bilanz3", 0);
                    bilanz4ID = dataReaderX.GetNullsafeInt("Bilanz4", 0);
                    guvID = dataReaderX.GetNullsafeInt("GuV", 0);
                    bwaID = dataReaderX.GetNullsafeInt("BWA", 0);
                    bilanz1 = dataReaderX.GetNullsafeString("Bilanz1NR");
                    bilanz2 = dataReaderX.GetNullsafeString("Bilanz2NR");
                    bilanz3 = dataReaderX.GetNullsafeString("Bilanz3NR");
                    bilanz4 = dataReaderX.GetNullsafeString("Bilanz4NR");
                    bwa = dataReaderX.GetNullsafeString("BWANR");
                    guv = dataReaderX.GetNullsafeString("GuVNR");
                    kategorieID = dataReaderX.GetNullsafeInt("KategorieID", 0);
                    // For the Kolumbien SKR the class always comes from the first character of the
                    // number. Otherwise the stored KontoKlasse column is used.
                    if (FibuParam.SKRKolumbienEingestellt)
                    {
                        kontoKlasse = int.Parse(kontoNr.Nummer.Substring(0, 1));
                    }
                    else
                    {
                        kontoKlasse = dataReaderX.GetInt32("KontoKlasse");
                    }
                    this.skrNummer = dataReaderX.GetInt32("SKRNummer");
                    // The base class reads its own columns, such as the turnover counters, from
                    // the same reader row. So it must run while this row is current, before the
                    // reader is disposed.
                    base.Load(dataReaderX);
                    umsatzSoll2VorJahr = dataReaderX.GetDecimal("fpUmsatzSoll2VorJahr");
                    umsatzHaben2VorJahr = dataReaderX.GetDecimal("fpUmsatzHaben2VorJahr");
                    vortragBase = dataReaderX.GetDecimal("fpVortrag");
                    vortragVorJahrBase = dataReaderX.GetDecimal("fpVortragVorjahr");
                    vortrag2VorJahrBase = dataReaderX.GetDecimal("fpVortrag2Vorjahr");
                    planMonatBase = dataReaderX.GetDecimal("fpPlanMonat");
                    planJahrBase = dataReaderX.GetDecimal("fpPlanJahr");
                    jahr = dataReaderX.GetInt32("Jahr");
                    subsachkontoid = dataReaderX.GetNullsafeInt("SubSachKontoID", 0);
                    rowVersionInfo = CreateRowVersionInfo((ulong)dataReaderX.GetInt64("VersionHash"));
                    // Clears the deltas after the Base values are replaced. Otherwise a later Save
                    // would add changes from before the reload a second time.
                    ResetDiff();
                }
            }
            else
            {
                using (IDataReaderEx dataReaderX = dbConn.getResultReaderEx("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " s.*, b1.Nummer AS Bilanz1NR, b2.Nummer AS Bilanz2NR, b3.Nummer AS Bilanz3NR, b4.Nummer AS Bilanz4NR, ba.Nummer AS BWANR, gu.GuVPosition AS GuVNR FROM sachkonto s "
                    + " LEFT JOIN bilanzaufbau b1 ON b1.BilanzpositionID=s.Bilanz1 LEFT JOIN bilanzaufbau b2 ON b2.BilanzpositionID=s.Bilanz2 LEFT JOIN bilanzaufbau b3 ON b3.BilanzpositionID=s.Bilanz3 LEFT JOIN bilanzaufbau b4 ON b4.BilanzpositionID=s.Bilanz4"
                    + " LEFT JOIN bwaaufbau ba ON ba.BWApositionID=s.BWA"
                    + " LEFT JOIN guvpositionen gu ON gu.GuVPositionID=s.GuV "
                    + " WHERE s.Nummer=" + nummer.ToString() + " AND s.SKRNummer=" + skrNummer.ToString() + " AND SubSachKontoID IS NULL"))
                {
                    // With no main account of that number, the object gets a fresh ID and KontoNr
                    // 1, so kontoKlasse becomes 1. It returns without a row locker, and nothing is
                    // written to the database.
                    if (!dataReaderX.Read())
                    {
                        Kontoexistiert = false;
                        kontoID = dbConn.NextAvailableID("sachkonto", "SachKontoID");
                        this.KontoNr = 1;
                        kontoKlasse = KontoNr;
                        return;
                    }
                    Kontoexistiert = true;
                    this.kontoID = dataReaderX.GetNullsafeInt("SachKontoID", 0);
                    kontoNr = new LaufendeNummer(dataReaderX.GetString("Nummer"));
                    bezeichnung = dataReaderX.GetString("aBezeichnung");
                    funktion = KontoFunktion.GetByID(dataReaderX.GetInt32("eFunktion"));
                    kassekonto = dataReaderX.GetBoolean("bKassekonto");
                    automatikkonto = dataReaderX.GetBoolean("bDatevAutomatikkonto");
                    saldoübernahme = dataReaderX.GetBoolean("bSaldouebernahme");
                    opKonto = dataReaderX.GetBoolean("bOPKonto");
                    kSTRechnung = dataReaderX.GetBoolean("bKST");
                    sperre = dataReaderX.GetBoolean("bSperre");
                    datevsperre = dataReaderX.GetBoolean("bDatevsperre");
                    folgebuchung = dataReaderX.GetBoolean("bFolgebuchung");
                    mwStKontoID = dataReaderX.GetNullsafeInt("FolgeMwStSachKontoID", 0);
                    vstKontoID = dataReaderX.GetNullsafeInt("FolgeVStSachKontoID", 0);
                    uStVA = dataReaderX.GetBoolean("bUstVA");
                    steuerschlüsselID = dataReaderX.GetNullsafeInt("StSchl", 0);
                    bilanz1ID = dataReaderX.GetNullsafeInt("Bilanz1", 0);
                    bilanz2ID = dataReaderX.GetNullsafeInt("Bilanz2", 0);
                    bilanz3ID = dataReaderX.GetNullsafeInt("Bilanz3", 0);
                    bilanz4ID = dataReaderX.GetNullsafeInt("Bilanz4", 0);
                    bwaID = dataReaderX.GetNullsafeInt("BWA", 0);
                    guvID = dataReaderX.GetNullsafeInt("GuV", 0);
                    bilanz1 = dataReaderX.GetNullsafeString("Bilanz1NR");
                    bilanz2 = dataReaderX.GetNullsafeString("Bilanz2NR");
                    bilanz3 = dataReaderX.GetNullsafeString("Bilanz3NR");
                    bilanz4 = dataReaderX.GetNullsafeString("Bilanz4NR");
                    bwa = dataReaderX.GetNullsafeString("BWANR");
                    guv = dataReaderX.GetNullsafeString("GuVNR");
                    kategorieID = dataReaderX.GetNullsafeInt("KategorieID", 0);
                    if (FibuParam.SKRKolumbienEingestellt)
                    {
                        kontoKlasse = int.Parse(kontoNr.Nummer.Substring(0, 1));
                    }
                    else
                    {
                        kontoKlasse = dataReaderX.GetInt32("KontoKlasse");
                    }
                    skrNummer = dataReaderX.GetInt32("SKRNummer");
                    base.Load(dataReaderX);
                    umsatzSoll2VorJahr = dataReaderX.GetDecimal("fpUmsatzSoll2VorJahr");
                    umsatzHaben2VorJahr = dataReaderX.GetDecimal("fpUmsatzHaben2VorJahr");
                    vortragBase = dataReaderX.GetDecimal("fpVortrag");
                    vortragVorJahrBase = dataReaderX.GetDecimal("fpVortragVorjahr");
                    vortrag2VorJahrBase = dataReaderX.GetDecimal("fpVortrag2Vorjahr");
                    planMonatBase = dataReaderX.GetDecimal("fpPlanMonat");
                    planJahrBase = dataReaderX.GetDecimal("fpPlanJahr");
                    jahr = dataReaderX.GetInt32("Jahr");
                    subsachkontoid = dataReaderX.GetNullsafeInt("SubSachKontoID", 0);
                    rowVersionInfo = CreateRowVersionInfo((ulong)dataReaderX.GetInt64("VersionHash"));
                    ResetDiff();
                }
            }
        }

        /// <summary>
        /// With multi-row locking, it creates its own MRL_Person_Sachkonto once, registered with a
        /// dictionary that holds only this account. It asks for edit mode only on a self-created
        /// locker and always returns false. Without multi-row locking it uses the retrying
        /// TryQueryEditmode.
        /// </summary>
        public bool QueryEditmode()
        {
            if (MRL_Base.MRLVerwenden)
            {
                if (mrl_psk == null)
                {
                    mrl_psk_selfcreated = true;
                    mrl_psk = new MRL_Person_Sachkonto(user);
                    Dictionary<int, ILockableDatensatz3> ds = new Dictionary<int, ILockableDatensatz3>();
                    ds.Add(this.ID, this);
                    mrl_psk.Init(null, ds);
                }
                if (mrl_psk_selfcreated)
                    mrl_psk.QueryEditMode();
                return false;
            }
            else
                return TryQueryEditmode();
        }

        /// <summary>
        /// After the row lock is obtained, it reloads the row so that edits start from the current
        /// database values and Base values. A failed lock becomes an ApplicationException that
        /// names the holder and keeps the EditmodeFailedException as InnerException, which
        /// TryQueryEditmode checks for.
        /// </summary>
        private bool QueryEditmodeOrg()
        {
            try
            {
                if (rowVersionInfo.QueryEditmode())
                {
                    Load(true);
                    return true;
                }
                return false;
            }
            catch (EditmodeFailedException e)
            {
                throw new ApplicationException(Sprachtools.Translate("Das Sachkonto {0}{1} kann nicht bearbeitet werden, da es bereits von {2} bearbeitet wird.", Sprachtools.TranslateDom(Domain.Fibu, "S"), kontoNr, e.User.VollName), e);
            }
        }

        /// <summary>
        /// Only an unsaved new row, one inserted by InsertNew or the same-level copy constructor,
        /// is removed from the database. Otherwise only the modified flag is cleared.
        /// </summary>
        public void Discard()
        {
            if (isnew)
                Delete();
            modified = false;
        }

        /// <summary>
        /// Reloads by ID. The ResetDiff call in Load drops any unsaved deltas.
        /// </summary>
        public void Reload()
        {
            Load(true);
        }

        /// <summary>
        /// Clears only the Vortrag and plan deltas. The turnover counters of the base class are not
        /// touched here.
        /// </summary>
        private void ResetDiff()
        {
            planMonatDiff = 0;
            planJahrDiff = 0;
            vortragDiff = 0;
            vortragVorJahrDiff = 0;
            vortrag2VorJahrDiff = 0;
        }

        /// <summary>
        /// Moves one of the three carry-forward values depending on how many years lie between the
        /// parameter year and the period's fiscal year: 0, 1 or 2 selects Vortrag, VortragVorJahr
        /// or Vortrag2VorJahr. Any other difference changes nothing, but the account is still
        /// saved. A Soll amount lowers the carry-forward and a Haben amount raises it, so a Soll of
        /// 100 on a Vortrag of 250 leaves 150. A zero amount returns before any lock is taken.
        /// </summary>
        public void SaldenvortragBuchen(decimal Betrag, KontoSeite KontoSeite, Buchungsperiode.BuchungPeriode BuchPeriode)
        {
            if (Betrag == decimal.Zero)
                return;
            try
            {
                this.TryQueryEditmode();
                int diff = GeschaeftsJahr.DifferenzZwischenZweiJahren(FiBuParameter.GetFibuParameter().Jahr, BuchPeriode.Geschäftsjahr);
                // wenn das Konto zum aktuellen Jahr gehört
                if (diff == 0)
                {
                    // wenn das Konto im Soll gebucht wird
                    if (KontoSeite == KontoSeite.Soll)
                    {
                        Vortrag -= Betrag;
                    }
                    // wenn das Konto im Haben gebucht wird
                    else
                    {
                        Vortrag += Betrag;
                    }
                }
                // öft. nötig, wenn das Konto zum Vorjahr gehört
                else if (diff == 1)
                {
                    // wenn das Konto im Soll gebucht wird
                    if (KontoSeite == KontoSeite.Soll)
                    {
                        VortragVorJahr -= Betrag;
                    }
                    // wenn das Konto im Haben gebucht wird
                    else
                    {
                        VortragVorJahr += Betrag;
                    }
                }
                else if (diff == 2)
                {
                    // wenn das Konto im Soll gebucht wird
                    if (KontoSeite == KontoSeite.Soll)
                    {
                        Vortrag2VorJahr -= Betrag;
                    }
                    // wenn das Konto im Haben gebucht wird
                    else
                    {
                        Vortrag2VorJahr += Betrag;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                this.Save_and_LeaveEditmode();
            }
        }

        public void SaldenvortragLöschen(decimal Betrag, KontoSeite KontoSeite, Buchungsperiode.BuchungPeriode BuchPeriode)
        {
            SaldenvortragLöschen(Betrag, KontoSeite, BuchPeriode, false);
        }

        /// <summary>
        /// Reverses SaldenvortragBuchen with the opposite signs. If the caller already holds the
        /// lock (RowLockerIstSchonAktiv), it only calls Save and leaves the lock in place.
        /// Otherwise it takes the lock itself and releases it in finally, even when an exception
        /// occurs.
        /// </summary>
        public void SaldenvortragLöschen(decimal Betrag, KontoSeite KontoSeite, Buchungsperiode.BuchungPeriode BuchPeriode, bool RowLockerIstSchonAktiv)
        {
            if (Betrag == decimal.Zero)
                return;
            try
            {
                if (!RowLockerIstSchonAktiv)
                {
                    this.TryQueryEditmode();
                }
                int diff = GeschaeftsJahr.DifferenzZwischenZweiJahren(FiBuParameter.GetFibuParameter().Jahr, BuchPeriode.Geschäftsjahr);
                // wenn das Konto zum aktuellen Jahr gehört
                if (diff == 0)
                {
                    // wenn das Konto im Soll gebucht wird
                    if (KontoSeite == KontoSeite.Soll)
                    {
                        Vortrag += Betrag;
                    }
                    // wenn das Konto im Haben gebucht wird
                    else
                    {
                        Vortrag -= Betrag;
                    }
                }
                // öft. nötig, wenn das Konto zum Vorjahr gehört
                else if (diff == 1)
                {
                    // wenn das Konto im Soll gebucht wird
                    if (KontoSeite == KontoSeite.Soll)
                    {
                        VortragVorJahr += Betrag;
                    }
                    // wenn das Konto im Haben gebucht wird
                    else
                    {
                        VortragVorJahr -= Betrag;
                    }
                }
                else if (diff == 2)
                {
                    // wenn das Konto im Soll gebucht wird
                    if (KontoSeite == KontoSeite.Soll)
                    {
                        Vortrag2VorJahr += Betrag;
                    }
                    // wenn das Konto im Haben gebucht wird
                    else
                    {
                        Vortrag2VorJahr -= Betrag;
                    }
                }
                if (RowLockerIstSchonAktiv)
                {
                    this.Save();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (!RowLockerIstSchonAktiv)
                {
                    this.Save_and_LeaveEditmode();
                }
            }
        }

        /// <summary>
        /// Saves and records the modification on the row locker, but stays in edit mode.
        /// </summary>
        public void Save()
        {
            Save(true);
        }

        /// <summary>
        /// Runs in one transaction: an UPDATE with absolute column values, then a second UPDATE for
        /// the delta columns. KontenklasseErmitteln runs first so that the KontoKlasse column
        /// matches the current number. Save_and_LeaveEditmode passes RviModify false because its
        /// leave step records the modification itself.
        /// </summary>
        private void Save(bool RviModify)
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                if (RviModify)
                    rowVersionInfo.Modify();
                KontenklasseErmitteln();
                dbConn.UpdateValues("sachkonto", "SachKontoID=" + kontoID.ToString(),
                    new Parameter("Nummer", kontoNr),
                    new Parameter("SKRNummer", skrNummer),
                    new Parameter("aBezeichnung", Bezeichnung),
                    new Parameter("eFunktion", Funktion),
                    new Parameter("bSperre", Sperre),
                    new Parameter("bDatevsperre", datevsperre),
                    new Parameter("bFolgebuchung", folgebuchung),
                    new Parameter("FolgeVStSachKontoID", DbConnection.NullsafeInt(vstKontoID)),
                    new Parameter("FolgeMwStSachKontoID", DbConnection.NullsafeInt(mwStKontoID)),
                    new Parameter("bKassekonto", Kassekonto),
                    new Parameter("bOPKonto", OPKonto),
                    new Parameter("bSaldouebernahme", Saldoübernahme),
                    new Parameter("bKST", KSTRechnung),
                    new Parameter("BWA", DbConnection.NullsafeInt(BWAID)),
                    new Parameter("Bilanz1", DbConnection.NullsafeInt(bilanz1ID)),
                    new Parameter("Bilanz2", DbConnection.NullsafeInt(bilanz2ID)),
                    new Parameter("Bilanz3", DbConnection.NullsafeInt(bilanz3ID)),
                    new Parameter("Bilanz4", DbConnection.NullsafeInt(bilanz4ID)),
                    new Parameter("StSchl", this.Steuerschlüssel),
                    new Parameter("GuV", DbConnection.NullsafeInt(GuVID)),
                    new Parameter("KategorieID", DbConnection.NullsafeInt(KategorieID)),
                    new Parameter("bUStVA", UStVA),
                    new Parameter("bDatevAutomatikkonto", Automatikkonto),
                    new Parameter("KontoKlasse", KontoKlasse),
                    new Parameter("fpUmsatzSoll2VorJahr", UmsatzSoll2VorJahr),
                    new Parameter("fpUmsatzHaben2VorJahr", UmsatzHaben2VorJahr),
                    new Parameter("fpVortrag", Vortrag),
                    new Parameter("Jahr", Jahr),
                    new Parameter("SubSachKontoID", DbConnection.NullsafeInt(Subsachkontoid))
                    );
                StringBuilder sb = new StringBuilder();
                // Each delta becomes a line like "fpPlanJahr=fpPlanJahr+<value>,", so the database
                // adds the change to whatever the column holds at that moment and does not
                // overwrite it.
                const string fmt = "\r\n {0}={0}+{1},";
                if (vortragVorJahrDiff != decimal.Zero)
                {
                    sb.AppendFormat(fmt, "fpVortragVorJahr", DbTools.ValueToDBValue(vortragVorJahrDiff));
                }
                if (vortrag2VorJahrDiff != decimal.Zero)
                {
                    sb.AppendFormat(fmt, "fpVortrag2VorJahr", DbTools.ValueToDBValue(vortrag2VorJahrDiff));
                }
                if (planMonatDiff != decimal.Zero)
                {
                    sb.AppendFormat(fmt, "fpPlanMonat", DbTools.ValueToDBValue(planMonatDiff));
                }
                if (planJahrDiff != decimal.Zero)
                {
                    sb.AppendFormat(fmt, "fpPlanJahr", DbTools.ValueToDBValue(planJahrDiff));
                }
                // PreSave may append further delta clauses from the base class in the same
                // builder. That is why the emptiness check and the prefix come only afterwards.
                this.PreSave(ref sb);
                if (sb.Length > 0)
                {
                    sb.Insert(0, "UPDATE sachkonto SET");
                    // Removes the trailing comma of the last clause before the WHERE is appended.
                    // With no deltas at all, no second statement runs.
                    --sb.Length;
                    dbConn.nonquery(sb.Append("\r\n WHERE SachKontoID=" + kontoID.ToString()).ToString());
                }
                dbConn.Commit_OBSOLETE();
                // PostSave runs only after the commit, and the state flags are cleared only after
                // that. An exception in either part leaves the flags set.
                this.PostSave();
                this.isnew = false;
                this.iscopy = false;
                this.modified = false;
            }
            catch (ZephirDuplicateEntryException e)
            {
                dbConn.Rollback_OBSOLETE();
                // A duplicate key on save is rolled back and reported as a translated
                // ApplicationException without the inner exception.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten!"));
            }
            catch
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }


        /// <summary>
        /// Saves without Modify, then leaves edit mode through the path that records the
        /// modification: LeaveEditmode(true) when multi-row locking is on, otherwise
        /// Modify_and_LeaveEditmode on the row locker.
        /// </summary>
        public void Save_and_LeaveEditmode()
        {
            Save(false);
            if (MRL_Base.MRLVerwenden)
                LeaveEditmode(true);
            else
                rowVersionInfo.Modify_and_LeaveEditmode();
        }

        /// <summary>
        /// Inserts a complete row, including SachKontoID, SKRNummer and the absolute values of all
        /// three carry-forward columns. It uses no lock and no delta UPDATE. This fits objects
        /// built by the SKR-update copy constructor, which reserved an ID but inserted nothing.
        /// </summary>
        public void Saveohneupdate()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                KontenklasseErmitteln();
                Parameter[] parameter__1 = new Parameter[]{new Parameter("SachKontoID", kontoID),
                                                           new Parameter("Nummer", kontoNr),
                                                           new Parameter("aBezeichnung", Bezeichnung),
                                                           new Parameter("eFunktion", Funktion),
                                                           new Parameter("bSperre", Sperre),
                                                           new Parameter("bDatevsperre", datevsperre),
                                                           new Parameter("bFolgebuchung", folgebuchung),
                                                           new Parameter("FolgeVStSachKontoID", DbConnection.NullsafeInt(vstKontoID)),
                                                           new Parameter("FolgeMwStSachKontoID", DbConnection.NullsafeInt(mwStKontoID)),
                                                           new Parameter("bKassekonto", Kassekonto),
                                                           new Parameter("bOPKonto", OPKonto),
                                                           new Parameter("bSaldouebernahme", Saldoübernahme),
                                                           new Parameter("bKST", KSTRechnung),
                                                           new Parameter("BWA", DbConnection.NullsafeInt(BWAID)),
                                                           new Parameter("Bilanz1", DbConnection.NullsafeInt(Bilanz1ID)),
                                                           new Parameter("Bilanz2", DbConnection.NullsafeInt(Bilanz2ID)),
                                                           new Parameter("Bilanz3", DbConnection.NullsafeInt(Bilanz3ID)),
                                                           new Parameter("Bilanz4", DbConnection.NullsafeInt(Bilanz4ID)),
                                                           new Parameter("StSchl", this.Steuerschlüssel),
                                                           new Parameter("GuV", DbConnection.NullsafeInt(GuVID)),
                                                           new Parameter("KategorieID", DbConnection.NullsafeInt(KategorieID)),
                                                           new Parameter("bUStVA", UStVA),
                                                           new Parameter("bDatevAutomatikkonto", Automatikkonto),
                                                           new Parameter("KontoKlasse", KontoKlasse),
                                                           new Parameter("fpUmsatzSoll2VorJahr", UmsatzSoll2VorJahr),
                                                           new Parameter("fpUmsatzHaben2VorJahr", UmsatzHaben2VorJahr),
                                                           new Parameter("fpVortrag", Vortrag),
                                                           new Parameter("fpVortragVorJahr", VortragVorJahr),
                                                           new Parameter("fpVortrag2VorJahr", Vortrag2VorJahr),
                                                           new Parameter("SKRNummer", this.SKRNummer),
                                                           new Parameter("Jahr", Jahr),
                                                           new Parameter("SubSachKontoID", DbConnection.NullsafeInt(Subsachkontoid))};
                dbConn.InsertValues("sachkonto", parameter__1);
                dbConn.Commit_OBSOLETE();
                this.isnew = false;
                this.iscopy = false;
                this.modified = false;
            }
            catch (ZephirDuplicateEntryException e)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten!"));
            }
            catch
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// The cast with as leaves mrl_psk null for any locker of another type. A locker set this
        /// way is never entered or left by QueryEditmode or LeaveEditmode, because they act only on
        /// self-created ones.
        /// </summary>
        public void SetMultiRowLocker(IMultiRowLocker MRL)
        {
            mrl_psk = MRL as MRL_Person_Sachkonto;
        }

        /// <summary>
        /// Both overloads pass straight to the row locker, even when multi-row locking is active.
        /// </summary>
        public void SetTempEditiermodus(bool Value)
        {
            rowVersionInfo.SetTempEditiermodus(Value);
        }

        public void SetTempEditiermodus(bool Value, int Version)
        {
            rowVersionInfo.SetTempEditiermodus(Value, Version);
        }

        /// <summary>
        /// Returns the number parsed as int, so any leading zeros in the stored string are dropped.
        /// </summary>
        public override String ToString()
        {
            return KontoNr.ToString();
        }

        /// <summary>
        /// Without multi-row locking it retries QueryEditmodeOrg only while the failure wraps an
        /// EditmodeFailedException. It sleeps 500 ms after failures 1 to 79, about 39.5 seconds in
        /// total. The 80th failure asks the user through VerweisManager. Retry restarts the count,
        /// while Cancel, or any other ApplicationException, is rethrown.
        /// </summary>
        public bool TryQueryEditmode()
        {
            if (MRL_Base.MRLVerwenden)
                return QueryEditmode();

            int retry = 0;
            while (true)
            {
                try
                {
                    return QueryEditmodeOrg();
                }
                catch (ApplicationException e)
                {
                    // Only a lock held by another user is worth waiting for. Any other
                    // ApplicationException from QueryEditmodeOrg falls through to the rethrow.
                    if (e.InnerException != null && e.InnerException is EditmodeFailedException)
                    {
                        if ((++retry) < 80)
                        {
                            Thread.Sleep(500);
                            continue;
                        }
                        else
                        {
                            if (Daten.VerweisManager.SendMessage(e.Message + "\r\n\r\nSie können nun den Besitzer der Datensatzsperre darum bitten,\r\ndiesen Datensatz freizugeben (Bearbeiten-Modus verlassen).\r\n\r\nUm danach den Vorgang fortzusetzen <Wiederholen> wählen, ansonsten  <Abbrechen>.", "Datensatzsperre verweigert", Daten.MessageType.Question, Daten.MessageOptions.RetryCancel) == Daten.MessageOption.Retry)
                            {
                                retry = 0;
                                continue;
                            }
                        }
                    }
                    throw;
                }
            }
        }



        /// <summary>
        /// Adds a posting amount to the counters that match its period. PeriodeStatus is tested
        /// first, then a provisional year-end close, then the fiscal year type, and the first match
        /// wins. For a Soll of 100 in the current period, UmsatzSollAktPeriode and UmsatzSollJahr
        /// each grow by 100. A zero amount returns at once. Lock, change and save happen as one
        /// sequence, and the finally block saves even after an exception.
        /// </summary>
        public void UmsatzBuchen(decimal Betrag, KontoSeite KontoSeite, Buchungsperiode.BuchungPeriode BuchPeriode)
        {
            if (Betrag == decimal.Zero)
                return;
            // A closed period does not stop the posting. It only produces a message through
            // Kostenstelle.MeldungUmsätzeAusgeben, and the counters are still updated below.
            if (BuchPeriode.Gesperrt)
            {
                Kostenstelle.Kostenstelle.MeldungUmsätzeAusgeben(Sprachtools.Translate("Die Buchungsperiode ({0}.{1}) ist bereits abgeschlossen.\r\n(#1#, Betrag: {2}, Kontoseite {3})", BuchPeriode.Monat, BuchPeriode.Jahr, Betrag, KontoSeite.Bezeichnung));
            }
            try
            {
                this.TryQueryEditmode();
                if (KontoSeite == KontoSeite.Soll)
                {
                    if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
                    {
                        UmsatzSollAktPeriode += Betrag;
                        UmsatzSollJahr += Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
                    {
                        UmsatzSollFolgePeriode += Betrag;
                        UmsatzSollJahr += Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
                    {
                        UmsatzSollVorPeriode += Betrag;
                        UmsatzSollJahr += Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
                    {
                        UmsatzSollLMVorJahr += Betrag;
                        UmsatzSollVorJahr += Betrag;
                    }
                    else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
                    {
                        UmsatzSollVorJahr += Betrag;
                        if (BuchPeriode.Monat == 12)
                        {
                            UmsatzSollLMVorJahr += Betrag;
                        }
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
                    {
                        UmsatzSollVorJahr += Betrag;
                        if (BuchPeriode.Monat == 12)
                        {
                            UmsatzSollLMVorJahr += Betrag;
                        }
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorvorjahr.ID)
                    {
                        UmsatzSoll2VorJahr += Betrag;
                        // For the year before last there is a stored balance as well. A Soll
                        // amount lowers it and a Haben amount raises it, the same way SaldoAktuell
                        // treats Haben minus Soll.
                        Saldo2VorJahr -= Betrag;
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
                    {
                        UmsatzSollJahr += Betrag;
                    }
                }
                else
                {
                    if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
                    {
                        UmsatzHabenAktPeriode += Betrag;
                        UmsatzHabenJahr += Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
                    {
                        UmsatzHabenFolgePeriode += Betrag;
                        UmsatzHabenJahr += Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
                    {
                        UmsatzHabenVorPeriode += Betrag;
                        UmsatzHabenJahr += Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
                    {
                        UmsatzHabenLMVorJahr += Betrag;
                        UmsatzHabenVorJahr += Betrag;
                    }
                    else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
                    {
                        UmsatzHabenVorJahr += Betrag;
                        if (BuchPeriode.Monat == 12)
                        {
                            UmsatzHabenLMVorJahr += Betrag;
                        }
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
                    {
                        UmsatzHabenVorJahr += Betrag;
                        if (BuchPeriode.Monat == 12)
                        {
                            UmsatzHabenLMVorJahr += Betrag;
                        }
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorvorjahr.ID)
                    {
                        UmsatzHaben2VorJahr += Betrag;
                        Saldo2VorJahr += Betrag;
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
                    {
                        UmsatzHabenJahr += Betrag;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                this.Save_and_LeaveEditmode();
            }
        }

        /// <summary>
        /// Mirror of UmsatzBuchen that subtracts the amount from the same counters chosen by the
        /// same order of checks. Calling it with the same arguments undoes an earlier UmsatzBuchen.
        /// </summary>
        public void UmsatzLöschen(decimal Betrag, KontoSeite KontoSeite, Buchungsperiode.BuchungPeriode BuchPeriode)
        {
            if (Betrag == decimal.Zero)
                return;
            if (BuchPeriode.Gesperrt)
            {
                Kostenstelle.Kostenstelle.MeldungUmsätzeAusgeben(Sprachtools.Translate("Die Buchungsperiode ({0}.{1}) ist bereits abgeschlossen.\r\n(#4#, Betrag: {2}, Kontoseite {3})", BuchPeriode.Monat, BuchPeriode.Jahr, Betrag, KontoSeite.Bezeichnung));
            }
            try
            {
                this.TryQueryEditmode();
                if (KontoSeite == KontoSeite.Soll)
                {
                    if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
                    {
                        UmsatzSollAktPeriode -= Betrag;
                        UmsatzSollJahr -= Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
                    {
                        UmsatzSollFolgePeriode -= Betrag;
                        UmsatzSollJahr -= Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
                    {
                        UmsatzSollVorPeriode -= Betrag;
                        UmsatzSollJahr -= Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
                    {
                        UmsatzSollLMVorJahr -= Betrag;
                        UmsatzSollVorJahr -= Betrag;
                    }
                    else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
                    {
                        UmsatzSollVorJahr -= Betrag;
                        if (BuchPeriode.Monat == 12)
                        {
                            UmsatzSollLMVorJahr -= Betrag;
                        }
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
                    {
                        UmsatzSollVorJahr -= Betrag;
                        if (BuchPeriode.Monat == 12)
                        {
                            UmsatzSollLMVorJahr -= Betrag;
                        }
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorvorjahr.ID)
                    {
                        // Removing a Soll amount from the year before last raises the stored
                        // balance again, the reverse of UmsatzBuchen.
                        UmsatzSoll2VorJahr -= Betrag;
                        Saldo2VorJahr += Betrag;
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
                    {
                        UmsatzSollJahr -= Betrag;
                    }
                }
                else
                {
                    if (BuchPeriode.PeriodeStatus == BPStatus.Aktuell)
                    {
                        UmsatzHabenAktPeriode -= Betrag;
                        UmsatzHabenJahr -= Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.Folgeperiode)
                    {
                        UmsatzHabenFolgePeriode -= Betrag;
                        UmsatzHabenJahr -= Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.Vorperiode)
                    {
                        UmsatzHabenVorPeriode -= Betrag;
                        UmsatzHabenJahr -= Betrag;
                    }
                    else if (BuchPeriode.PeriodeStatus == BPStatus.LtzMonVorjahr)
                    {
                        UmsatzHabenLMVorJahr -= Betrag;
                        UmsatzHabenVorJahr -= Betrag;
                    }
                    else if (BuchPeriode.Jahresabschluss == Jahresabschluss.Vorläufig)
                    {
                        UmsatzHabenVorJahr -= Betrag;
                        if (BuchPeriode.Monat == 12)
                        {
                            UmsatzHabenLMVorJahr -= Betrag;
                        }
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorjahr.ID)
                    {
                        UmsatzHabenVorJahr -= Betrag;
                        if (BuchPeriode.Monat == 12)
                        {
                            UmsatzHabenLMVorJahr -= Betrag;
                        }
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Vorvorjahr.ID)
                    {
                        UmsatzHaben2VorJahr -= Betrag;
                        Saldo2VorJahr -= Betrag;
                    }
                    else if (BuchPeriode.Geschäftsjahr.JahrTyp.ID == JahrTyp.Aktuell.ID)
                    {
                        UmsatzHabenJahr -= Betrag;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                this.Save_and_LeaveEditmode();
            }
        }
        #endregion

        #region ** statische Methoden **

        /// <summary>
        /// Builds a report of booked general ledger accounts with Nummer below 9000 in the current
        /// SKR whose GuV and Bilanz1/Bilanz2 references match no existing position. Each account
        /// gets one count query. An empty reference becomes 0 so the SQL stays valid. The header is
        /// added once, before the first hit, and an empty string means nothing was found.
        /// </summary>
        public static string AuswertungKonsistenzprüfung()
        {
            DbConnection dbConn = DbConnection.Current;
            ZephirDataTable ds = new ZephirDataTable(dbConn, "SELECT DISTINCT(Konto),sk.aBezeichnung,GuV,Bilanz1,Bilanz2 FROM buchungsvorgang bv"
                   + " JOIN sachkonto sk ON sk.SachKontoID=bv.KontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID.ToString()
                   + " WHERE sk.Nummer<9000 AND SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString()
                   + " ORDER BY sk.Nummer"
                  );
            string msg = "";
            if (ds.RowCount == 0)
            {
                return msg;
            }
            ds.First();
            while (!ds.EOF)
            {
                object o = dbConn.getScalar(String.Format("SELECT (SELECT COUNT(*) FROM guvpositionen WHERE GuVPositionID={0}) + (SELECT COUNT(*) FROM bilanzaufbau WHERE BilanzpositionID IN({1},{2})) AS Anzahl",
                    String.IsNullOrEmpty(ds.GetString("GuV")) ? "0" : ds.GetString("GuV"),
                    String.IsNullOrEmpty(ds.GetString("Bilanz1")) ? "0" : ds.GetString("Bilanz1"),
                    String.IsNullOrEmpty(ds.GetString("Bilanz2")) ? "0" : ds.GetString("Bilanz2")
                    ));
                // A null scalar or a total of 0 means neither the GuV position nor either Bilanz
                // position exists.
                if (o == null || Convert.ToInt32(o) == 0)
                {
                    if (msg == "")
                    {
                        msg = "\n" + Sprachtools.Translate("GuV-/Bilanzposition nicht zugeordnet:") + "\n\n";
                    }
                    msg += Sprachtools.Translate("Sachkonto:") + " " + ds.GetInt32("Konto").ToString() + " " + ds.GetString("aBezeichnung") + "\n";
                }
                ds.Next();
            }
            return msg;
        }

        /// <summary>
        /// Same report as AuswertungKonsistenzprüfung, but checks the BWA position instead of GuV.
        /// An empty reference is compared with IS NULL and not with 0.
        /// </summary>
        public static string BWAKonsistenzprüfung()
        {
            DbConnection dbConn = DbConnection.Current;
            ZephirDataTable ds = new ZephirDataTable(dbConn, "SELECT DISTINCT(Konto),sk.aBezeichnung,BWA,Bilanz1,Bilanz2 FROM buchungsvorgang bv"
                   + " JOIN sachkonto sk ON sk.SachKontoID=bv.KontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID.ToString()
                   + " WHERE sk.Nummer<9000 AND SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString()
                   + " ORDER BY sk.Nummer"
                  );
            string msg = "";
            if (ds.RowCount == 0)
            {
                return msg;
            }
            ds.First();
            while (!ds.EOF)
            {
                object o = dbConn.getScalar(
                    String.Format("SELECT (SELECT COUNT(*) FROM bwaaufbau WHERE BWAPositionID {0}) + (SELECT COUNT(*) FROM bilanzaufbau WHERE BilanzpositionID {1} OR BilanzpositionID {2}) AS Anzahl",
                    String.IsNullOrEmpty(ds.GetNullsafeString("BWA")) ? " IS NULL" : "=" + ds.GetNullsafeString("BWA"),
                    String.IsNullOrEmpty(ds.GetNullsafeString("Bilanz1")) ? " IS NULL" : "=" + ds.GetNullsafeString("Bilanz1"),
                    String.IsNullOrEmpty(ds.GetNullsafeString("Bilanz2")) ? " IS NULL" : "=" + ds.GetNullsafeString("Bilanz2")
                    ));
                if (o == null || Convert.ToInt32(o) == 0)
                {
                    if (msg == "")
                    {
                        msg = "\n" + Sprachtools.Translate("BWA-/Bilanzposition nicht zugeordnet:") + "\n\n";
                    }
                    msg += ds.GetInt32("Konto").ToString() + " " + ds.GetString("aBezeichnung") + "\n";
                }
                ds.Next();
            }
            return msg;
        }

        /// <summary>
        /// Finds the main account with the smallest nonzero Nummer in the current SKR and loads it
        /// by ID. It returns null when the SKR has no such account.
        /// </summary>
        public static SachKonto ErstesKonto()
        {
            int skr = FiBuParameter.GetFibuParameter().SKR.ID;
            object o = DbConnection.Current.getScalar("SELECT SachKontoID FROM sachkonto WHERE Nummer=(SELECT MIN(Nummer) FROM sachkonto WHERE Nummer<>0 AND SKRNummer=" + skr.ToString() + " AND SubSachKontoID IS NULL) AND SKRNummer=" + skr.ToString() + " AND SubSachKontoID IS NULL");
            if (o != null)
            {
                return new SachKonto(Convert.ToInt32(o));
            }
            return null;
        }

        /// <summary>
        /// Looks up an account referenced as Erloeskonto (Verkauf) or Kostenkonto in
        /// steuerschluessel that has Folgebuchung set, with the other follow-up column not null.
        /// Its follow-up account (FolgeMwSt for Verkauf, FolgeVSt otherwise) must have a
        /// description containing the rate formatted with "n0". A rate of 19.00 becomes "19" and
        /// matches LIKE "%19%". It returns null when nothing matches.
        /// </summary>
        public static SachKonto KontoMitFolgekonten(decimal Steuersatz, bool Verkauf)
        {
            int skr = FiBuParameter.GetFibuParameter().SKR.ID;
            object o = DbConnection.Current.getScalar(
                "SELECT s1.SachkontoID "
                + "FROM steuerschluessel ss JOIN sachkonto s1 ON ss." + (Verkauf ? "Erloes" : "Kosten") + "konto = s1.sachkontoID JOIN sachkonto s2  ON s2.sachkontoID = s1.Folge" + (Verkauf ? "Mw" : "V") + "StSachkontoID "
                + "WHERE s1.bFolgebuchung = 1 AND s1.Folge" + (Verkauf ? "V" : "Mw") + "StSachkontoID IS NOT NULL AND s2.aBezeichnung LIKE \"%" + Steuersatz.ToString("n0") + "%\" "
                + "AND s1.SKRNummer = " + skr.ToString()
                );
            if (o != null)
            {
                return new SachKonto(Convert.ToInt32(o));
            }
            return null;
        }

        /// <summary>
        /// Mirror of ErstesKonto that uses the largest nonzero Nummer.
        /// </summary>
        public static SachKonto LetztesKonto()
        {
            int skr = FiBuParameter.GetFibuParameter().SKR.ID;
            object o = DbConnection.Current.getScalar("SELECT SachKontoID FROM sachkonto WHERE Nummer=(SELECT MAX(Nummer) FROM sachkonto WHERE Nummer<>0 AND SKRNummer=" + skr.ToString() + " AND SubSachKontoID IS NULL) AND SKRNummer=" + skr.ToString() + " AND SubSachKontoID IS NULL");
            if (o != null)
            {
                return new SachKonto(Convert.ToInt32(o));
            }
            return null;
        }

        /// <summary>
        /// Lists every booked general ledger account of the current SKR with KategorieID 0. Unlike
        /// the other reports it has no Nummer limit, and every returned row is a hit.
        /// </summary>
        public static string KennzahlenKonsistenzprüfung()
        {
            ZephirDataTable ds = new ZephirDataTable(DbConnection.Current, "SELECT DISTINCT(Konto),sk.aBezeichnung,KategorieID FROM buchungsvorgang bv"
                   + " JOIN sachkonto sk ON sk.SachKontoID=bv.KontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID.ToString()
                   + " WHERE KategorieID=0 AND SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString()
                   + " ORDER BY sk.Nummer"
                  );
            string msg = "";
            if (ds.RowCount == 0)
            {
                return msg;
            }
            ds.First();
            while (!ds.EOF)
            {
                if (msg == "")
                {
                    msg = "\n" + Sprachtools.Translate("Kontenkategorie nicht zugeordnet:") + "\n\n";
                }
                msg += ds.GetInt32("Konto").ToString() + " " + ds.GetString("abezeichnung") + "\n";
                ds.Next();
            }
            return msg;
        }

        /// <summary>
        /// Returns true when a hint about the Leistungsdatum applies. The date must be set, with
        /// Ticks above 0. With Datev it must also lie before Belegdatum. When both accounts are
        /// given, neither may be a general ledger account with function Geldkonto. With
        /// Belegverbuchen that result is replaced: true when the date is set and not after
        /// Belegdatum. So with Datev, a date two days before Belegdatum gives true, and one two
        /// days after gives false.
        /// </summary>
        public static bool LeistungsdatumPrüfen(ZephirDate LeistungsDatum, ZephirDate Belegdatum, IKontoInterface KontoSoll = null, IKontoInterface KontoHaben = null, bool Datev = false, bool Belegverbuchen = false)
        {
            bool hinweis = LeistungsDatum != null && LeistungsDatum.Datum.Ticks > 0 && ((Datev && (LeistungsDatum.Datum.Date < Belegdatum.Datum.Date)) || Datev == false) && (KontoSoll == null || KontoHaben == null || ((!(KontoSoll is SachKonto) || (KontoSoll as SachKonto).Funktion != KontoFunktion.Geldkonto) && (!(KontoHaben is SachKonto) || (KontoHaben as SachKonto).Funktion != KontoFunktion.Geldkonto)));
            if (Belegverbuchen)
            {
                hinweis = LeistungsDatum != null && LeistungsDatum.Datum.Ticks > 0 && LeistungsDatum.Datum.Date <= Belegdatum.Datum.Date;
            }
            return hinweis;
        }

        /// <summary>
        /// Shifts the period turnover for every account of the current SKR in one statement: the
        /// current period moves to the previous period, the following period moves to the current
        /// period, and the following period is set to 0. The assignment order matters where SET
        /// clauses are applied left to right using already updated values, as MySQL does.
        /// </summary>
        public static void PeriodenAbschluss(User User, Buchungsperiode.BuchungPeriode Periode)
        {
            try
            {
                User.Datenbankverbindung.nonquery("UPDATE sachkonto SET fpUmsatzSollVorPeriode=fpUmsatzSollAktPeriode, fpUmsatzHabenVorPeriode=fpUmsatzHabenAktPeriode, fpUmsatzSollAktPeriode=fpUmsatzSollFolgePeriode, fpUmsatzHabenAktPeriode=fpUmsatzHabenFolgePeriode, fpUmsatzSollFolgePeriode=0, fpUmsatzHabenFolgePeriode=0 WHERE SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString());
            }
            catch (ApplicationException e)
            {
                throw e;
            }
        }

        public static SachKonto SachKontoLaden(int NR)
        {
            object o = DbConnection.Current.getScalar("SELECT SachKontoID FROM sachkonto WHERE Nummer=" + NR.ToString() + " AND SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString() + " AND SubSachKontoID IS NULL");
            if (o == null)
            {
                throw new ApplicationException(Sprachtools.Translate("Das Sachkonto mit der Nummer {0} konnte nicht gefunden werden.", NR));
            }
            return new SachKonto(Convert.ToInt32(o));

        }

        public static SachKonto SachKontoLaden(User User, Int32 ID)
        {
            return new SachKonto(ID);
        }

        /// <summary>
        /// Empties the whole monatsabschluss table, for every SKR.
        /// </summary>
        public static void SummenSaldenLaden()
        {
            DbConnection.Current.nonquery("TRUNCATE monatsabschluss");
        }

        /// <summary>
        /// Runs inside one transaction. For each account of the current SKR it sums the Soll and
        /// Haben of its non-Vortrag postings in the fiscal year and records a jahresabschluss row
        /// when either sum is nonzero. It checks both sums against the account's year counters. The
        /// first mismatch throws and rolls everything back. Only when all accounts match does one
        /// UPDATE roll every column a year back.
        /// </summary>
        public static void VorlJahresAbschluss(User User)
        {
            DbConnection dbConn = User.Datenbankverbindung;
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                FiBuParameter FiPa = FiBuParameter.GetFibuParameter(User);
                // Restricts the sums to non-Vortrag postings whose period month and year fall
                // inside the fiscal year range from the parameters, also for a year that spans two
                // calendar years.
                string wheresql = " AND sk.SKRNummer=" + FiPa.SKR.ID.ToString()
                + " AND bu.eHerkunft<>" + ((int)FiBuModul.Base.Herkunft.Vortrag).ToString()
                + " AND (bp.Jahr * 100 + bp.Monat) BETWEEN " + (FiPa.DateBeginnJahr.Year * 100 + FiPa.DateBeginnJahr.Month).ToString() + " AND " + (FiPa.DateEndeJahr.Year * 100 + FiPa.DateEndeJahr.Month).ToString()
                + " GROUP BY bv.Konto"
                ;
                string kak = KontoArt.Sachkonto.ID.ToString();
                // Loads each account as a full SachKonto, so its base-class counters
                // UmsatzSollJahr and UmsatzHabenJahr are available for the comparison below.
                foreach (object o in dbConn.getSingleColumn_Raw("SELECT SachKontoID FROM sachkonto WHERE SKRNummer=" + FiPa.SKR.ID.ToString()))
                {
                    SachKonto sk = new SachKonto(Convert.ToInt32(o));
                    using (IDataReaderEx dataReaderX = dbConn.getResultReaderEx("SELECT SUM(bv.fpUmsatzSoll) AS Soll,SUM(bv.fpUmsatzHaben) AS Haben FROM sachkonto sk"
                    + " LEFT JOIN buchungsvorgang bv ON sk.SachKontoID=bv.KontoID AND bv.eKontoArtKonto=" + kak
                    + " LEFT JOIN buchung bu ON bv.BuchungID=bu.BuchungID"
                    + " LEFT JOIN buchungsperiode bp ON bp.PeriodeID=bu.PeriodeID"
                    + " WHERE sk.SachKontoID=" + sk.ID.ToString() + wheresql
                              ))
                    {
                        // The WHERE conditions on buchung and buchungsperiode drop the LEFT JOIN
                        // null rows. An account with no matching posting therefore returns no row
                        // at all, and the else branch compares against 0.
                        if (dataReaderX.Read())
                        {
                            soll = dataReaderX.GetDecimal("Soll");
                            haben = dataReaderX.GetDecimal("Haben");
                            if (soll != decimal.Zero || haben != decimal.Zero)
                            {
                                dbConn.InsertValues_ID("jahresabschluss",
                                    new Parameter("JahrID", FiPa.JahrID),
                                    new Parameter("SachKontoID", sk.ID),
                                    new Parameter("fpUmsatzSollFakt", soll),
                                    new Parameter("fpUmsatzHabenFakt", haben));
                            }
                        }
                        else
                        {
                            soll = 0;
                            haben = 0;
                        }
                    }
                    // Both sides are rounded to two places first, so differences smaller than a
                    // cent do not stop the close.
                    if (Math.Round(sk.UmsatzSollJahr, 2) != Math.Round(soll, 2) || Math.Round(sk.UmsatzHabenJahr, 2) != Math.Round(haben, 2))
                    {
                        throw new ApplicationException(Sprachtools.Translate("Die Kennzahl Umsatz Soll ({0}) oder Umsatz Haben ({1}) Akt. Jahr im Sachkonto {2} {3} stimmt nicht mit den Summen (Soll: {4} Haben: {5}) der Buchungsvorgänge überein. Es wird dringend empfohlen den Vorgang abzubrechen und als Administrator im Menü Dienste die Sach- und Personenkonten zu validieren.", sk.UmsatzSollJahr, sk.UmsatzHabenJahr, sk.KontoNr, sk.Bezeichnung, soll, haben));
                    }
                }
                // Assignments are applied in order, so fpVortrag2VorJahr and fpSaldo2VorJahr read
                // the old previous-year values before those are overwritten. The following-period
                // amounts stay in the new year. With UmsatzSollJahr 1000 and
                // UmsatzSollFolgePeriode 80, the new UmsatzSollVorJahr is 920 and the new
                // UmsatzSollJahr is 80. fpVortrag is reset to 0.
                dbConn.nonquery("UPDATE sachkonto SET fpVortrag2VorJahr=fpVortragVorJahr, fpSaldo2VorJahr=fpVortragVorJahr+(fpUmsatzHabenVorJahr-fpUmsatzSollVorJahr), fpUmsatzSoll2VorJahr=fpUmsatzSollVorJahr, fpUmsatzHaben2VorJahr=fpUmsatzHabenVorJahr, fpVortragVorJahr=fpVortrag, fpVortrag=0, fpUmsatzSollVorJahr=fpUmsatzSollJahr-fpUmsatzSollFolgePeriode, fpUmsatzHabenVorJahr=fpUmsatzHabenJahr-fpUmsatzHabenFolgePeriode, fpUmsatzSollJahr=fpUmsatzSollFolgePeriode, fpUmsatzHabenJahr=fpUmsatzHabenFolgePeriode, fpUmsatzSollVorPeriode=0, fpUmsatzHabenVorPeriode=0, fpUmsatzSollLMVorjahr=fpUmsatzSollAktPeriode, fpUmsatzHabenLMVorjahr=fpUmsatzHabenAktPeriode, fpUmsatzSollAktPeriode=fpUmsatzSollFolgePeriode, fpUmsatzHabenAktPeriode=fpUmsatzHabenFolgePeriode, fpUmsatzSollFolgePeriode=0, fpUmsatzHabenFolgePeriode=0 WHERE SKRNummer=" + FiBuParameter.GetFibuParameter().SKR.ID.ToString());
                dbConn.Commit_OBSOLETE();
            }
            catch (ApplicationException e)
            {
                dbConn.Rollback_OBSOLETE();
                throw e;
            }
        }
        #endregion
    }

    #endregion
}
