/*
 * Loads, creates, saves and deletes one sales representative row of the vertreter table. It also
 * loads lists of that representative's open documents, conditions and open commissions on first
 * access, and recomputes direct-assignment totals from the vertreterbelege table. A new object
 * inserts a placeholder row and draws its number in one transaction straight away; a later Save
 * keeps that row, and Discard deletes it. Loaded objects read every column in one of two
 * constructors, by ID or by number. The Direkt methods and Save_Provision write single columns
 * straight to the row, while Save writes all fields in one transaction. Three EnumWrapper types at
 * the end supply IDs that are stored in, or used to filter, these tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using WindowsControlLibrary.AnschriftControls;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
    /// <summary>
    /// Summary description for Vertreter.
    /// </summary>
    public class Vertreter : IDatensatz, IDatabaseRow
    {
        /// <summary>
        /// Connection taken from the user in every constructor; all instance queries, updates and
        /// transactions run on it, while the static members use DbConnection.Current instead.
        /// </summary>
        [ZephirNonSerialisable()]
        public readonly DbConnection dbConn;
        private User user;
        /// <summary>
        /// Number generator, assigned only by the constructor that creates a new row, so it stays
        /// null for loaded objects and Save commits a drawn number just for new ones.
        /// </summary>
        private LaufnummerAlpha lfdnr;
        #region public Datenspalten
        /// <summary>
        /// Direct-assignment totals held in public fields: loaded from the fp...Direkt columns,
        /// overwritten by MargeDirekt, GesamtumsatzDirekt and RohgewinnDirekt, and written back by
        /// Save.
        /// </summary>
        public decimal Marge_Direkt;
        private Margenbasis margenbasis = Margenbasis.Rechnungsposition;
        private ZephirDate dateBerechnenBis;
        private ZephirDate dateEintritt;
        private ZephirDate dateAustritt;
        /// <summary>
        /// Booked commission; Save_Provision adds it to the three provisionAuf amounts to form
        /// gesamtprovision.
        /// </summary>
        private decimal gebuchteprovision = 0.00m;
        private decimal gesamtprovision = 0.00m;
        /// <summary>
        /// Caches filled by the matching properties; an empty list counts as not loaded, so it is
        /// queried again on the next access.
        /// </summary>
        private IList vertreterbelege;
        private IList vertreterkonditionen;
        private IList vertreterprovisionen;
        private Anschrift anschrift;
        private VertreterTyp vertretertyp;
        /// <summary>
        /// deleted is set only by Delete; isnew is true from the creating constructor until a
        /// successful Save; modified is cleared by Save, Delete and Discard.
        /// </summary>
        private bool deleted;
        private bool isnew;
        private bool modified;
        public decimal Gesamtumsatz_Direkt;
        #endregion //Datenspalten
        /// <summary>
        /// Read from and written to the fpMindestUmsatz column.
        /// </summary>
        private decimal mindestrohertrag;
        private decimal provisionAufMarge = 0.00m;
        private decimal provisionAufRohgewinn = 0.00m;
        private decimal provisionAufUmsatz = 0.00m;
        public decimal Rohgewinn_Direkt;
        private int anschriftID;
        private int direkt_ProvGrID;
        private int fremdID;
        /// <summary>
        /// Cost centre and cost unit IDs start at -1 for a new object and are passed through
        /// DbConnection.NullsafeInt when Save writes them.
        /// </summary>
        private int kostenstellenID = -1;
        private int kostenträgerID = -1;
        /// <summary>
        /// Primary key; every instance query, update and delete filters on it.
        /// </summary>
        private int vertreterID;
        private string fremdnummer;
        private string name;
        private string notiz;
        private string vertreternummer;

        #region public construction / destruction / reading methods
        ///<summary>
        /// Neuen Vertreter mit uninitialisierten Werten anlegen
        ///</summary>
        public Vertreter(User User)
        {
            // Inserting the row, drawing the number and setting defaults share one transaction, so
            // a failure in any step rolls back the placeholder row.
            try
            {
                user = User;
                dbConn = User.Datenbankverbindung;
                dbConn.BeginTransaction_OBSOLETE();

                // einen neuen Vertreter erstellen
                vertreterID = dbConn.InsertValues_ID("vertreter",
                    //Parameter
                    new Parameter("aName", ""));

                // Draws the next value for the Nummer column of the vertreter table; lfdnr is kept
                // so that Save can commit this number later.
                lfdnr = new LaufnummerAlpha(NummerTyp.Vertreter, "vertreter", "Nummer", null, true);
                lfdnr.SetAllowAlpha("Vertreter", false);
                vertreternummer = lfdnr.Nummer;
                // Entry date defaults to the connection's current date, so Aktiv is true for the
                // new object as long as no exit date is set.
                dateEintritt = new ZephirDate(User.Datenbankverbindung.GetDate());
                Vertretertyp = VertreterTyp.Personal;

                dbConn.Commit_OBSOLETE();
                // Set only after the commit: Discard checks isnew and deletes this placeholder row
                // again, while Save clears it once the data is written.
                isnew = true;
                modified = true;
            }
            catch (Exception e)
            {
                // Rolls back the inserted row and rethrows the same exception object to the
                // caller.
                dbConn.Rollback_OBSOLETE();
                throw e;
            }
        }
        ///<summary>
        /// Vorhandenen Vertreter anhand Vertreter-ID laden
        ///</summary>
        public Vertreter(User User, int VertreterID)
        {
            user = User;
            dbConn = User.Datenbankverbindung;
            vertreterID = VertreterID;

            try
            {
                // Reads the whole row in one pass; the using block disposes the reader before the
                // address is loaded below.
                using (IDataReaderEx tmp_VertreterrDaten = dbConn.getResultReaderEx("SELECT * FROM Vertreter WHERE vertreterID = " + vertreterID))
                {
                    // The not-found exception thrown here is caught by the catch below and
                    // replaced, like any other read error, by the generic loading error, so
                    // callers see only that message.
                    if (!tmp_VertreterrDaten.Read())
                        throw new ApplicationException(Sprachtools.Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", vertreterID));

                    //Datenbankfelder einlesen
                    Name = tmp_VertreterrDaten.GetString("aName");
                    // Enum columns are mapped back to wrapper instances through GetByID;
                    // commission amounts and direct totals are taken as stored, not recomputed.
                    vertretertyp = VertreterTyp.GetByID(tmp_VertreterrDaten.GetInt32("eVertreterTyp"));
                    margenbasis = Margenbasis.GetByID(tmp_VertreterrDaten.GetInt32("eMargenbasis"));
                    fremdID = tmp_VertreterrDaten.GetNullsafeInt("fremdID");
                    anschriftID = tmp_VertreterrDaten.GetNullsafeInt("anschriftID");
                    Notiz = tmp_VertreterrDaten.GetString("aNotiz");
                    dateEintritt = tmp_VertreterrDaten.GetZephirDate("dateEintritt");
                    dateAustritt = tmp_VertreterrDaten.GetZephirDate("dateAustritt");
                    dateBerechnenBis = tmp_VertreterrDaten.GetZephirDate("dateBerechnenBis");
                    kostenstellenID = tmp_VertreterrDaten.GetNullsafeInt("kostenstelleID");
                    kostenträgerID = tmp_VertreterrDaten.GetNullsafeInt("kostentraegerID");
                    gesamtprovision = tmp_VertreterrDaten.GetDecimal("fpGesamtprovision");
                    gebuchteprovision = tmp_VertreterrDaten.GetDecimal("fpGebuchteprovision");
                    provisionAufMarge = tmp_VertreterrDaten.GetDecimal("fpProvisionAufMarge");
                    provisionAufRohgewinn = tmp_VertreterrDaten.GetDecimal("fpProvisionAufRohgewinn");
                    provisionAufUmsatz = tmp_VertreterrDaten.GetDecimal("fpProvisionAufUmsatz");
                    // Name, Notiz, Direkt_ProvGrID and Mindestrohertrag go through their
                    // properties, which only assign fields, so loading sets no change flag.
                    Direkt_ProvGrID = tmp_VertreterrDaten.GetNullsafeInt("Direkt_ProvGrID");
                    Mindestrohertrag = tmp_VertreterrDaten.GetNullsafeInt("fpMindestUmsatz");
                    fremdnummer = tmp_VertreterrDaten.GetString("afremdnummer");
                    vertreternummer = tmp_VertreterrDaten.GetString("nummer");
                    Gesamtumsatz_Direkt = tmp_VertreterrDaten.GetDecimal("fpGesamtumsatz_Direkt");
                    Rohgewinn_Direkt = tmp_VertreterrDaten.GetDecimal("fpRohgewinn_Direkt");
                    Marge_Direkt = tmp_VertreterrDaten.GetDecimal("fpMargeDirekt");
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden des Vertreters #{0}\" aufgetreten", vertreternummer));
            }

            // Loaded outside the try block, so an error while building the address reaches the
            // caller unwrapped.
            Anschrift = new Anschrift(anschriftID, null);

        }
        ///<summary>
        /// Vorhandenen Vertreter anhand Vertreternummer laden
        ///</summary>
        public Vertreter(User User, string Nummer)
        {
            user = User;
            dbConn = User.Datenbankverbindung;
            // vertreternummer keeps the passed value, because this constructor never reads the
            // stored nummer column; vertreterID stays 0 until the row is read.
            vertreternummer = Nummer;

            try
            {

                // Looks up the row by number with a bound parameter instead of a concatenated
                // value.
                using (IDataReaderEx tmp_VertreterrDaten = dbConn.getResultReaderEx("SELECT * FROM Vertreter WHERE nummer = @nummer", new Parameter("nummer", Nummer)))
                {
                    if (!tmp_VertreterrDaten.Read())
                        throw new ApplicationException(Sprachtools.Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", vertreterID));

                    //Datenbankfelder einlesen
                    Name = tmp_VertreterrDaten.GetString("aName");
                    // The key comes from the row here, so ID, the lazy lists and all later updates
                    // address the row that was found by number.
                    vertreterID = tmp_VertreterrDaten.GetNullsafeInt("vertreterID");
                    vertretertyp = VertreterTyp.GetByID(tmp_VertreterrDaten.GetInt32("eVertreterTyp"));
                    margenbasis = Margenbasis.GetByID(tmp_VertreterrDaten.GetInt32("eMargenbasis"));
                    fremdID = tmp_VertreterrDaten.GetNullsafeInt("fremdID");
                    anschriftID = tmp_VertreterrDaten.GetNullsafeInt("anschriftID");
                    Notiz = tmp_VertreterrDaten.GetString("aNotiz");
                    dateEintritt = tmp_VertreterrDaten.GetZephirDate("dateEintritt");
                    dateAustritt = tmp_VertreterrDaten.GetZephirDate("dateAustritt");
                    dateBerechnenBis = tmp_VertreterrDaten.GetZephirDate("dateBerechnenBis");
                    kostenstellenID = tmp_VertreterrDaten.GetNullsafeInt("kostenstelleID");
                    kostenträgerID = tmp_VertreterrDaten.GetNullsafeInt("kostentraegerID");
                    gesamtprovision = tmp_VertreterrDaten.GetDecimal("fpGesamtprovision");
                    gebuchteprovision = tmp_VertreterrDaten.GetDecimal("fpGebuchteprovision");
                    provisionAufMarge = tmp_VertreterrDaten.GetDecimal("fpProvisionAufMarge");
                    provisionAufRohgewinn = tmp_VertreterrDaten.GetDecimal("fpProvisionAufRohgewinn");
                    provisionAufUmsatz = tmp_VertreterrDaten.GetDecimal("fpProvisionAufUmsatz");
                    Direkt_ProvGrID = tmp_VertreterrDaten.GetNullsafeInt("Direkt_ProvGrID");
                    Mindestrohertrag = tmp_VertreterrDaten.GetNullsafeInt("fpMindestUmsatz");
                    fremdnummer = tmp_VertreterrDaten.GetString("afremdnummer");
                    Marge_Direkt = tmp_VertreterrDaten.GetDecimal("fpMargeDirekt");
                    Gesamtumsatz_Direkt = tmp_VertreterrDaten.GetDecimal("fpGesamtumsatz_Direkt");
                    Rohgewinn_Direkt = tmp_VertreterrDaten.GetDecimal("fpRohgewinn_Direkt");
                }
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden des Vertreters #{0}\" aufgetreten", vertreternummer));
            }

            // As in the ID constructor, the address is built from the loaded anschriftID after the
            // reader is closed.
            Anschrift = new Anschrift(anschriftID, null);

        }
        #endregion

        #region public properties + indexer

        /// <summary>
        /// Null for objects made by the creating constructor. Setting it does not change
        /// AnschriftID, which is the value Save writes.
        /// </summary>
        public Anschrift Anschrift
        {
            get { return anschrift; }
            set { anschrift = value; }
        }

        public User User
        {
            get { return user; }
        }

        /// <summary>
        /// Save casts it to int for the eVertreterTyp column, and the loaders restore it with
        /// GetByID.
        /// </summary>
        public VertreterTyp Vertretertyp
        {
            get { return vertretertyp; }
            set { vertretertyp = value; }
        }
        public Margenbasis Margenbasis
        {
            get { return margenbasis; }
            set { margenbasis = value; }
        }
        /// <summary>
        /// Alle aktiven Vertreter mit nicht abgeschlossenen Belegen
        /// </summary>
        public static ZephirDataTable VertreterOhneBelege
        {
            get
            {
                // Static, on DbConnection.Current: returns active representatives joined to each
                // of their open documents, so a representative with three open documents appears
                // in three rows.
                return new ZephirDataTable(DbConnection.Current,
                    "SELECT v.VertreterID, v.Nummer, v.aName FROM vertreter v " +
                    "JOIN vertreterbelege vb ON vb.VertreterID=v.VertreterID " +
                    "WHERE v.bAktiv=1 and vb.bAbgeschlossen=0"
                    );

            }
        }
        public ZephirDate DateAustritt
        {
            get { return dateAustritt; }
            set { dateAustritt = value; }
        }

        public ZephirDate DateBerechnenBis
        {
            get { return dateBerechnenBis; }
            set { dateBerechnenBis = value; }
        }

        public ZephirDate DateEintritt
        {
            get { return dateEintritt; }
            set { dateEintritt = value; }
        }
        /// <summary>
        /// Gibt die Vertreterbelege eines Vertreters zurück
        /// </summary>
        /// <value>
        /// Collection aller VertreterBelege die nicht abgeschlossen sind.
        /// </value>
        public IList Vertreterbelege
        {
            get
            {
                // Reloads only when the cache is null or empty; only documents with bAbgeschlossen
                // = 0 enter the list, each wrapped with this object and its data row.
                if (vertreterbelege == null || vertreterbelege.Count == 0)
                {
                    var tmp_daten = new ZephirDataTable(dbConn, "SELECT * FROM vertreterbelege WHERE bAbgeschlossen = 0 AND vertreterID = " + vertreterID);
                    tmp_daten.First();

                    // Capacity comes from the row count; the loop walks the table from First until
                    // EOF.
                    vertreterbelege = new ArrayList(tmp_daten.RowCount);
                    while (!tmp_daten.EOF)
                    {
                        vertreterbelege.Add(new VertreterBelege(this, tmp_daten.CurrentDataRow));
                        tmp_daten.Next();
                    }
                }
                return vertreterbelege;
            }
        }
        /// <summary>
        /// Eigenschaft VertreterIDs
        /// </summary>
        /// <value>geben die IDs aller aktiven Vertreter zurück</value>
        public static IList VertreterIDs
        {
            get
            {
                // bAktiv holds the value of Aktiv as of the last Save, not as of the current date.
                return DbConnection.Current.getSingleColumn("SELECT vertreterID FROM vertreter WHERE bAktiv = 1");
            }
        }
        /// <summary>
        /// Gibt die Vertreter-Konditionen des Vertreters aus
        /// </summary>
        /// <value>Konditionen des Vertreters</value>
        public IList Vertreterkonditionen
        {
            get
            {
                if (vertreterkonditionen == null || vertreterkonditionen.Count == 0)
                {
                    vertreterkonditionen = new ArrayList();
                    // Each ID returned by getSingleColumn is parsed and used to build a
                    // VertreterKonditionen that receives this object.
                    foreach (string vertreterkonditionenID in dbConn.getSingleColumn("SELECT vertreterkonditionID FROM vertreterkonditionen WHERE vertreterID = " + vertreterID))
                    {
                        vertreterkonditionen.Add(new VertreterKonditionen(this, int.Parse(vertreterkonditionenID)));
                    }
                }
                return vertreterkonditionen;
            }
        }

        /// <summary>
        /// Gibt die VertreterProvisionen eines Vertreters zurück
        /// </summary>
        /// <value>VertreterProvisionen eines Vertreters</value>
        public IList Vertreterprovisionen
        {
            get
            {
                if (vertreterprovisionen == null || vertreterprovisionen.Count == 0)
                {
                    vertreterprovisionen = new ArrayList();
                    // Only open commissions (bAbgeschlossen = 0) are loaded; closed ones cannot be
                    // reached through this list.
                    foreach (string vertreterprovisionenID in dbConn.getSingleColumn("SELECT vertreterprovisionID FROM vertreterprovision WHERE bAbgeschlossen = 0 AND vertreterID = " + vertreterID))
                    {
                        vertreterprovisionen.Add(new VertreterProvision(this, int.Parse(vertreterprovisionenID)));
                    }
                }
                return vertreterprovisionen;
            }
        }
        /// <summary>
        /// Gibt alle offenen ProvisionsIDs aller Vertreter zurück
        /// </summary>
        /// <value>Gibt alle vertreterprovisionIDs mit bAbgeschlossen = 0 zurück</value>
        public static IList VertreterProvisionenIDs
        {
            get
            {
                // Covers all representatives; there is no vertreterID filter.
                return DbConnection.Current.getSingleColumn("SELECT vertreterprovisionID FROM vertreterprovision WHERE bAbgeschlossen = 0 ");
            }
        }


        #endregion


        #region Eigenschaften


        public bool Aktiv
        {
            get
            {
                // A null bound counts as met: active when the entry date is null or at or before
                // the current database time, and the exit date is null or strictly later. Example:
                // an exit date equal to the current time gives false, because the exit check needs
                // Datum > now.
                return (DateEintritt == null
                        || (DateEintritt != null
                            && DateEintritt.Datum <= DbConnection.Current.GetDate()))
                       && (DateAustritt == null
                           || (DateAustritt != null
                               && DateAustritt.Datum > DbConnection.Current.GetDate()));

            }
        }

        public bool Deleted
        {
            get { return deleted; }
        }

        public bool IsNew
        {
            get { return isnew; }
            // The public setter changes whether Discard deletes the row.
            set { isnew = value; }
        }

        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        /// <summary>
        /// Plain field wrappers; setting them does not touch Modified, so change tracking relies on
        /// SetModified or the Modified setter.
        /// </summary>
        public decimal Gebuchteprovision { get { return gebuchteprovision; } set { gebuchteprovision = value; } }
        public decimal Gesamtprovision { get { return gesamtprovision; } set { gesamtprovision = value; } }
        public decimal Mindestrohertrag { get { return mindestrohertrag; } set { mindestrohertrag = value; } }
        public decimal ProvisionAufMarge { get { return provisionAufMarge; } set { provisionAufMarge = value; } }
        public decimal ProvisionAufRohgewinn { get { return provisionAufRohgewinn; } set { provisionAufRohgewinn = value; } }
        public decimal ProvisionAufUmsatz { get { return provisionAufUmsatz; } set { provisionAufUmsatz = value; } }

        public int AnschriftID { get { return anschriftID; } set { anschriftID = value; } }
        /// <summary>
        /// Legt die Direktprovisionsgruppe des VP fest
        /// </summary>
        public int Direkt_ProvGrID
        {
            get { return direkt_ProvGrID; }
            set { direkt_ProvGrID = value; }
        }

        public int FremdID { get { return fremdID; } set { fremdID = value; } }
        /// <summary>
        /// Changing ID sends every later query, list load, Delete and Save to another row; the
        /// cached lists are not cleared.
        /// </summary>
        public int ID { get { return vertreterID; } set { vertreterID = value; } }
        public int KostenstellenID { get { return kostenstellenID; } set { kostenstellenID = value; } }
        public int KostenträgerID { get { return kostenträgerID; } set { kostenträgerID = value; } }
        public string FremdNummer { get { return fremdnummer; } set { fremdnummer = value; } }
        public string Name { get { return name; } set { name = value; } }
        public string Notiz { get { return notiz; } set { notiz = value; } }
        /// <summary>
        /// Save writes this value to the nummer column and, for new objects, also passes it to
        /// lfdnr.Save.
        /// </summary>
        public string Nummer { get { return vertreternummer; } set { vertreternummer = value; } }
        #endregion //Eigenschaften


        #region public methods
        /// <summary>
        /// Ermittlung der offenen, nicht verbuchten Direktbelege des Vertreters
        /// </summary>
        /// <param name="DateBerechnenAb">Date berechnen ab.</param>
        public ZephirDataTable BelegeDirektzuweisung(ZephirDate DateBerechnenAb, ZephirDate DateBerechnenBis)
        {
            // Returns this representative's documents with eHerkunft equal to
            // ZuweisungsHerkunft.Direkt (0) that are neither booked nor closed.
            string sql = "select * from vertreterbelege where vertreterID =" + vertreterID + " and bVerbucht = 0 " +
                         "and bAbgeschlossen = 0 and eHerkunft = " + ((int)ZuweisungsHerkunft.Direkt);
            return new ZephirDataTable(dbConn, sql);
        }
        /// <summary>
        /// Löscht einen Vertreter aus der Datenbank
        /// </summary>
        public void Delete()
        {
            try
            {
                // All deletes run in one transaction, so a failure leaves the representative and
                // its dependent rows in place.
                dbConn.BeginTransaction_OBSOLETE();

                // Period IDs are read from vertreterprovision before those rows are deleted, since
                // the link to the periods disappears with them.
                foreach (string ProvisionBerechnungPeriodeID in dbConn.getSingleColumn("select provisionberechnungperiodeID from vertreterprovision where provisionberechnungperiodeID is not Null and vertreterID = " + vertreterID))
                {
                    dbConn.nonquery("DELETE FROM vertreterprovisionberechnungperiode WHERE provisionberechnungperiodeID = " + int.Parse(ProvisionBerechnungPeriodeID));
                }

                // Dependent rows go first and the vertreter row itself last.
                dbConn.nonquery("delete from vertreterprovision where vertreterID = " + vertreterID);
                dbConn.nonquery("delete from vertreterbelege where vertreterID = " + vertreterID);
                dbConn.nonquery("delete from vertreterkonditionen where vertreterID = " + vertreterID);
                dbConn.nonquery("delete from vertreter where vertreterID = " + vertreterID);
                dbConn.Commit_OBSOLETE();

                // The flags change only after the commit; on failure the rollback keeps the data
                // and the exception is rethrown.
                deleted = true;
                modified = false;
            }
            catch (Exception e)
            {
                dbConn.Rollback_OBSOLETE();
                throw e;
            }
        }
        /// <summary>
        /// Update des GesamtUmsatz Direktzuweisung
        /// </summary>
        /// <returns>GesamtUmsatz Direktzuweisung</returns>
        public decimal GesamtumsatzDirekt()
        {
            // Weights each open, unbooked direct document's revenue by its percentage share.
            // Example: revenue 200 at share 50 plus revenue 75.5 at share 10 gives 100 + 7.55 =
            // 107.55.
            string sqlGesamtumsatz = dbConn.gettext("select SUM(fpUmsatz * Anteil / 100) from vertreterbelege where vertreterID =" + vertreterID + " and bVerbucht = 0 " +
                                             "and bAbgeschlossen = 0 and eHerkunft = " + ((int)ZuweisungsHerkunft.Direkt));
            // A null result becomes 0.00; otherwise the text is parsed and rounded to two decimals
            // before it is stored and returned.
            Gesamtumsatz_Direkt = sqlGesamtumsatz != null ? Math.Round(decimal.Parse(sqlGesamtumsatz), 2) : 0.00m;
            // Written straight to the row outside any transaction; a later Save writes the same
            // field value again.
            dbConn.UpdateValues("Vertreter", "vertreterID = " + vertreterID, new Parameter("fpGesamtumsatz_Direkt", Gesamtumsatz_Direkt));
            return Gesamtumsatz_Direkt;
        }
        /// <summary>
        /// Update des Marge Direktzuweisung
        /// </summary>
        /// <returns>Marge Direktzuweisung</returns>
        public decimal MargeDirekt()
        {
            // Same filter and weighting as GesamtumsatzDirekt, applied to fpMarge: margin 40 at
            // share 25 contributes 10.
            string sqlMargeDirekt = dbConn.gettext("select SUM(fpMarge * Anteil / 100) from vertreterbelege where vertreterID =" + vertreterID + " and bVerbucht = 0 " +
                                                "and bAbgeschlossen = 0 and eHerkunft = " + ((int)ZuweisungsHerkunft.Direkt));
            Marge_Direkt = sqlMargeDirekt != null ? Math.Round(decimal.Parse(sqlMargeDirekt), 2) : 0.00m;
            dbConn.UpdateValues("Vertreter", "vertreterID = " + vertreterID, new Parameter("fpMargeDirekt", Marge_Direkt));
            return Marge_Direkt;
        }
        /// <summary>
        /// gibt eine Aussage, ob ein Datum im Vertreter zwischen Eintritt und Berechnungsende liegt 
        /// </summary>
        public bool PositionGültigFürVertreter(ZephirDate Date)
        {
            // Both bounds are inclusive and a null bound is unlimited; the upper bound is
            // DateBerechnenBis, not DateAustritt. Example: if entry date and calculation end both
            // equal Date, the result is true.
            return (DateEintritt == null || DateEintritt <= Date) &&
            (DateBerechnenBis == null || DateBerechnenBis >= Date);
        }
        /// <summary>
        /// Änderungen am Vertreter verwerfen
        /// </summary>
        public void Discard()
        {
            //wenn der Vertreter neu ist, Datensatz in Datenbank löschen
            if (isnew)
            {
                // Only a new object's placeholder row is removed; for a loaded or saved object
                // Discard just clears modified and leaves the changed fields in memory.
                Delete();
            }
            modified = false;
        }
        /// <summary>
        /// Update des Rohgewinn Direktzuweisung
        /// </summary>
        public decimal RohgewinnDirekt()
        {
            // Same filter and weighting as the other Direkt totals, applied to fpRohgewinn: gross
            // profit 120 at share 50 contributes 60.
            string sqlRohgewinn = dbConn.gettext("select SUM(fpRohgewinn * Anteil / 100) from vertreterbelege where vertreterID =" + vertreterID + " and bVerbucht = 0 " +
                                            "and bAbgeschlossen = 0 and eHerkunft = " + ((int)ZuweisungsHerkunft.Direkt));
            Rohgewinn_Direkt = sqlRohgewinn != null ? Math.Round(decimal.Parse(sqlRohgewinn), 2) : 0.00m;
            dbConn.UpdateValues("Vertreter", "vertreterID = " + vertreterID, new Parameter("fpRohgewinn_Direkt", Rohgewinn_Direkt));
            return Rohgewinn_Direkt;
        }
        /// <summary>
        /// Änderungen am Vertreter speichern
        /// </summary>
        public void Save()
        {
            try
            {
                // The update and committing the number share one transaction, so a duplicate
                // number rolls back both.
                dbConn.BeginTransaction_OBSOLETE();

                // Writes every column in one UPDATE; baktiv is computed from Aktiv at this moment,
                // and VertreterIDs and VertreterOhneBelege filter on that stored value.
                dbConn.UpdateValues("Vertreter", "VertreterID = " + vertreterID,
                    //Parameter
                    new Parameter("aName", Name),
                    new Parameter("eVertreterTyp", (int)Vertretertyp),
                    new Parameter("eMargenbasis", (int)Margenbasis),
                    new Parameter("fremdID", DbConnection.NullsafeInt(fremdID)),
                    new Parameter("afremdnummer", fremdnummer),
                    new Parameter("anschriftID", DbConnection.NullsafeInt(anschriftID)),
                    new Parameter("aNotiz", Notiz),
                    new Parameter("kostenstelleID", DbConnection.NullsafeInt(kostenstellenID)),
                    new Parameter("kostentraegerID", DbConnection.NullsafeInt(kostenträgerID)),
                    new Parameter("Direkt_ProvGrID", DbConnection.NullsafeInt(Direkt_ProvGrID)),
                    new Parameter("fpMindestUmsatz", Mindestrohertrag),
                    new Parameter("nummer", vertreternummer),
                    new Parameter("baktiv", Aktiv),
                    new Parameter("dateEintritt", dateEintritt),
                    new Parameter("dateAustritt", dateAustritt),
                    new Parameter("dateBerechnenBis", dateBerechnenBis),
                    new Parameter("fpGesamtprovision", gesamtprovision),
                    new Parameter("fpGebuchteprovision", gebuchteprovision),
                    new Parameter("fpProvisionAufMarge", provisionAufMarge),
                    new Parameter("fpProvisionAufRohgewinn", provisionAufRohgewinn),
                    new Parameter("fpProvisionAufUmsatz", provisionAufUmsatz),
                    new Parameter("fpMargeDirekt", Marge_Direkt),
                    new Parameter("fpGesamtumsatz_Direkt", Gesamtumsatz_Direkt),
                    new Parameter("fpRohgewinn_Direkt", Rohgewinn_Direkt));

                // Only objects from the creating constructor have lfdnr, so loaded objects skip
                // this step.
                if (lfdnr != null)
                {
                    lfdnr.Save(vertreternummer);
                }


                dbConn.Commit_OBSOLETE();
                modified = false;
                isnew = false;

            }
            catch (ZephirDuplicateEntryException)
            {
                // After the rollback, a duplicate entry is reported with the translated message
                // that the number is already assigned.
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Vertreternummer schon vergeben!"));
            }
            catch (Exception e)
            {
                dbConn.Rollback_OBSOLETE();
                throw e;
            }
        }
        /// <summary>
        /// Vertreterprovision speichern
        /// </summary>
        public void Save_Provision()
        {
            try
            {
                // Recomputes the total before writing. Example: booked 100 plus gross-profit 20,
                // revenue 30 and margin 50 commission gives 200. Only these five columns are
                // updated, outside a transaction and without touching Modified.
                gesamtprovision = gebuchteprovision + provisionAufRohgewinn + provisionAufUmsatz + provisionAufMarge;
                dbConn.UpdateValues("Vertreter", "vertreterID = " + vertreterID,
                new Parameter("fpGesamtprovision", gesamtprovision),
                new Parameter("fpGebuchteprovision", gebuchteprovision),
                new Parameter("fpProvisionAufRohgewinn", provisionAufRohgewinn),
                new Parameter("fpProvisionAufMarge", provisionAufMarge),
                new Parameter("fpProvisionAufUmsatz", provisionAufUmsatz));
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// Setzt das Modified auf true
        /// </summary>
        public void SetModified()
        {
            modified = true;
        }
        /// <summary>
        /// Funktion, die für den angegebenen Vertreter den korrekten Namen zurückliefert
        /// </summary>
        /// <returns>Namen des Vertreters</returns>
        public override string ToString()
        {
            // Returns Name, which is null for a newly created object until it is set, because the
            // creating constructor does not assign it.
            return Name;
        }
        #endregion
    }
    #region enumerables
    /// <summary>
    /// Wraps fixed integer IDs with translated labels; 0, 1, 2, 5 and 6 are the values stored and
    /// passed to GetByID.
    /// </summary>
    public class PositionTyp : EnumWrapper
    {
        private PositionTyp(int ID, string Bez) : base(ID, Bez) { }
        public static readonly PositionTyp Kunde = new PositionTyp(0, Sprachtools.Translate("Kunde"));
        public static readonly PositionTyp Artikel = new PositionTyp(1, Sprachtools.Translate("Artikel"));
        public static readonly PositionTyp Stückliste = new PositionTyp(2, Sprachtools.Translate("Stückliste"));
        public static readonly PositionTyp Kostenstelle = new PositionTyp(5, Sprachtools.Translate("Kostenstelle"));
        public static readonly PositionTyp Projekt = new PositionTyp(6, Sprachtools.Translate("Projekt"));

        /// <summary>
        /// new hides the base static members, so callers get the typed instance or array without
        /// casting.
        /// </summary>
        public static new PositionTyp GetByID(int Val)
        {
            return (PositionTyp)EnumWrapper.GetByID(typeof(PositionTyp), Val);
        }
        public static new PositionTyp[] GetValues()
        {
            return (PositionTyp[])EnumWrapper.GetValues(typeof(PositionTyp));
        }
    }

    public class ZuweisungsHerkunft : EnumWrapper
    {
        private ZuweisungsHerkunft(int ID, string Bez) : base(ID, Bez) { }
        /// <summary>
        /// Direkt (0) is the eHerkunft value that the Vertreter queries use to select direct
        /// assignments; the Konditionen values 1 to 4 are the other origins.
        /// </summary>
        public static readonly ZuweisungsHerkunft Direkt = new ZuweisungsHerkunft(0, Sprachtools.Translate("Direktzuweisung"));
        public static readonly ZuweisungsHerkunft KonditionenUnd = new ZuweisungsHerkunft(1, Sprachtools.Translate("Konditionen/Und"));
        public static readonly ZuweisungsHerkunft KonditionenNicht = new ZuweisungsHerkunft(2, Sprachtools.Translate("Konditionen/Nicht"));
        public static readonly ZuweisungsHerkunft KonditionenVorrang = new ZuweisungsHerkunft(3, Sprachtools.Translate("Konditionen/Vorrang"));
        public static readonly ZuweisungsHerkunft KonditionenNachrang = new ZuweisungsHerkunft(4, Sprachtools.Translate("Konditionen/Nachrang"));

        /// <summary>
        /// Typed lookup over the base EnumWrapper registry, as in PositionTyp.
        /// </summary>
        public static new ZuweisungsHerkunft GetByID(int Val)
        {
            return (ZuweisungsHerkunft)EnumWrapper.GetByID(typeof(ZuweisungsHerkunft), Val);
        }
        public static new ZuweisungsHerkunft[] GetValues()
        {
            return (ZuweisungsHerkunft[])EnumWrapper.GetValues(typeof(ZuweisungsHerkunft));
        }
    }

    /// <summary>
    /// Two settlement modes: one commission rate for all rating areas (0) or a separate rate per
    /// area (1).
    /// </summary>
    public class Abrechnungsablauf : EnumWrapper
    {
        private Abrechnungsablauf(int ID, string Bez) : base(ID, Bez) { }
        public static readonly Abrechnungsablauf AlleBereiche = new Abrechnungsablauf(0, Sprachtools.Translate("ein Provisionssatz für alle Bewertungsbereiche"));
        public static readonly Abrechnungsablauf JeBereich = new Abrechnungsablauf(1, Sprachtools.Translate("eigener Provisionssatz je Bewertungsbereich"));
        /// <summary>
        /// Typed lookup and value list, hiding the base static members like the other wrappers.
        /// </summary>
        public static new Abrechnungsablauf GetByID(int Val)
        {
            return (Abrechnungsablauf)EnumWrapper.GetByID(typeof(Abrechnungsablauf), Val);
        }
        public static new Abrechnungsablauf[] GetValues()
        {
            return (Abrechnungsablauf[])EnumWrapper.GetValues(typeof(Abrechnungsablauf));
        }
    }
    #endregion
}
