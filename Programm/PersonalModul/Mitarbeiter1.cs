/*
 * Holds one row of the personal table, used for both employees and applicants, and keeps it in
 * sync with the database. A new record is built by copying settings from the row with PersID 1 and
 * saving it inside one transaction. Existing rows are loaded through LoadFieldsRaw, and
 * GetSaveParameter writes them back, turning group names back into IDs. Bank connections,
 * relatives, contact data and history are created on first access. Static helpers list employees
 * and applicants, mark departed staff and cache loaded instances. PersonalKontaktdaten passes
 * contact fields straight through to its Mitarbeiter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daten;
using Daten.Basis;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.BankenControls.KontenControls;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Interfaces.Personen;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Änderungsverfolgung;

namespace PersonalModul
{
    // Datenmodellklasse für den Mitarbeiter
    public class Mitarbeiter : PersonalBase
    {
        /// <summary>
        /// Key column of the personal table; TableDefinition uses the same column name.
        /// </summary>
        public override string ArbeitskraftColumnIdBezeichnung { get; } = "PersID";

        /// <summary>
        /// Each of these three is created by its property on first read and then kept for the
        /// object's lifetime.
        /// </summary>
        private Kontaktdaten kontaktdaten;
        private AngehörigenListe angehörige;
        private Bankverbindungen bankverbindungen;
        public override TeilnehmerTyp TeilnehmerTyp => TeilnehmerTyp.MitarbeiterBewerber;
        public ZephirDate Geburtstag { get; set; }
        /// <summary>
        /// Caching is on exactly when ht_cache exists. Turning it off drops every cached instance.
        /// Turning it on while it is already on keeps the entries. The setter locks on the same
        /// type object as LoadCached.
        /// </summary>
        public static bool CacheDataFromDB
        {
            get { return ht_cache != null; }
            set
            {
                lock (typeof(Mitarbeiter))
                {
                    if (!value && ht_cache != null) { ht_cache = null; return; }
                    if (value && ht_cache == null) { ht_cache = new Dictionary<int, Mitarbeiter>(); }
                }
            }
        }
        /// <summary>
        /// Filled either by the new-record constructor's copy or lazily by
        /// AlternativeLohnkostenTabelle.
        /// </summary>
        DatabaseLibrary.ZephirDataTable alternativeLohnkostenTabelle;

      

        public override string NummerKürzel { get; } = "P";
        /// <summary>
        /// Creates and saves a new record inside one transaction. It takes the next free
        /// Personalnummer, copies pay and option values from the row with PersID 1, saves, then
        /// copies categories and alternative labour costs. Any exception rolls back and is rethrown
        /// wrapped in a translated ApplicationException.
        /// </summary>
        public Mitarbeiter(bool Bewerber) : base() // Konstruktor zum Anlegen eines neuen Personalstammdaten-Datensatzes
        {
            using (var transaction = Transaction.Wrap(dbConn))
            {
                try
                {
                    this.Bewerber = Bewerber;
                    laufnummer = new FreieLaufendeNummer("Personalnummer", "Personal", "Nummer");
                    Nummer = (int)laufnummer.Nummer;
                    // Sets the Personalnummer sequence to disallow alphanumeric numbers before the
                    // record is saved.
                    new LaufnummerAlpha(NummerTyp.Personalnummer, "personal", "Nummer", null).SetAllowAlpha("Personalnummer", false);

                    string GehaltsGruppeID = null, LohnGruppeID = null;
                    // The template is the row with PersID 1. If that row is missing, the
                    // constructor throws, and the catch below turns this into a rollback.
                    using (IDataReaderEx RD = dbConn.getResultReaderEx("SELECT * FROM personal WHERE personal.PersID=" + 1, new DatabaseLibrary.Parameter[0]))
                    {
                        if (!RD.Read())
                            throw new ApplicationException(Sprachtools.Translate("Die Personal ID war ungültig."));
                        var OptionenInt = RD.GetInt32("eOptionen");
                        GehaltsGruppeID = RD.GetString("GehaltsGruppeID");
                        LohnGruppeID = RD.GetString("LohnGruppeID");
                        
                        Dokart = DokArt.GetByID(RD.GetInt32("eDokArt"));
                        DokumentNR = RD.GetString("DokNr");
                        JahresurlaubTage = RD.GetDecimal("fpAnzUtage");
                        StundenLohn = RD.GetDecimal("stundenlohn");
                        Vwl_monat = RD.GetDecimal("Vwl_monat");
                        Vwl_monat2 = RD.GetDecimal("Vwl_monat2");
                        KrankenkasseID = RD.GetNullsafeInt("KrankenkasseID", 0);
                        Kinderfreibetrag = RD.GetDecimal("fpKinderfreibetrag");
                        KinderVorhanden = RD.GetBoolean("bKinderVorhanden");
                        maxÜberstunden = RD.GetNullableDecimal("fpMaxUeberstunden");
                        maxMinusstunden = RD.GetNullableDecimal("fpMaxMinusstunden");
                        Minijob = RD.GetBoolean("bMinijob");
                        // eOptionen is a bit field: bit value 1 sets RalvenorPerApp and bit value 2
                        // sets RalvenorPerAvenue, so a stored 3 sets both.
                        RalvenorPerApp = WindowsControlLibrary.Misc.Util.HasFlag(OptionenInt, 1);
                        RalvenorPerAvenue = WindowsControlLibrary.Misc.Util.HasFlag(OptionenInt, 2);
                    }
                    // These three columns hold JSON text, and ZJson picks the entry for the
                    // current user's IsoCode.
                    Funktion = new ZJson(user.IsoCode, dbConn.gettext("SELECT f.aFunktion FROM personal p,Funktion f WHERE f.FunkID=p.FunkID and p.PersID=" + 1)).GetString();
                    Abteilung = new ZJson(user.IsoCode, dbConn.gettext("SELECT a.aAbtName FROM personal p,Abteilung a WHERE a.AbtID=p.AbtID and p.PersID=" + 1)).GetString();
                    Personengruppe = new ZJson(user.IsoCode, dbConn.gettext("SELECT g.aPersGrup FROM personal p,Personengruppe g where g.PersGrupID=p.PersGrupID AND p.PersID=" + 1)).GetString();
                    // Group IDs from the template row are resolved to names, because
                    // GetSaveParameter maps names back to IDs when saving.
                    GehaltsGruppe = dbConn.gettext("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " aGehaltsgruppe FROM gehaltsgruppe WHERE GehaltsGruppeID=?", new DatabaseLibrary.Parameter("GehaltsGruppeID", GehaltsGruppeID));
                    LohnGruppe = dbConn.gettext("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " aLohngruppe FROM lohngruppe WHERE LohnGruppeID=?", new DatabaseLibrary.Parameter("LohnGruppeID", LohnGruppeID));

                    // Save runs first, so SetModified and IsNew = true are applied after the
                    // insert and are still set when the constructor returns.
                    Save();
                    SetModified();
                    IsNew = true;
                    CopyKategorienListe();

                    // Storing the copy here means the AlternativeLohnkostenTabelle getter returns
                    // it instead of querying again.
                    alternativeLohnkostenTabelle = AlternativeLohnkosten.CopyAlternativeLohnkosten(this);
                }
                catch (Exception Ex)
                {
                    transaction.Rollback();
                    throw new ApplicationException(Sprachtools.Translate("Fehler beim Anlegen des Datensatzes aufgetreten"), Ex);
                }
            }
        }
        /// <summary>
        /// Loads an existing row by PersID unless Load is false. LoadForPps makes LoadFieldsRaw
        /// skip the Steuerklasse and Familienstand lookups, which leaves those two properties
        /// unset.
        /// </summary>
        public Mitarbeiter(int ID, bool LoadForPps = false, bool Load = true) : base(ID) // Konstruktor zum Laden eines Mitarbeiters aus der DB über seine PersID
        {
            this.loadForPps = LoadForPps;
            if (Load)
            {
                this.Load();
            }
        }
        /// <summary>
        /// Derived only from Bewerber; it flips once BewerberEinstellen clears that flag.
        /// </summary>
        public override PersonalModul.PersonalArt PersonalArt { get { return Bewerber ? PersonalArt.Bewerber : PersonalArt.Mitarbeiter; } }
        public override PersonalTable PersonalTable { get { return PersonalTable.Mitarbeiter; } }

        bool istKopie = false;
        private readonly bool loadForPps;
        public bool IstKopie { get => istKopie; set => istKopie = value; }
        public bool KinderVorhanden { get; set; }
        public bool Minijob { get; set; }
        public decimal FaktorVKalk { get; set; }
        decimal jahresurlaubTage;
        /// <summary>
        /// Before storing, the setter reports the old and new value to History under a translated
        /// label. Because LoadFieldsRaw assigns through this setter, loading also passes through
        /// History.
        /// </summary>
        public decimal JahresurlaubTage
        {
            get { return jahresurlaubTage; }
            set { History.OnUpdateValue(Sprachtools.Translate("Jahresurlaub"), jahresurlaubTage, value); jahresurlaubTage = value; }
        }
        decimal zusatzurlaubTage;
        public decimal ZusatzurlaubTage
        {
            get { return zusatzurlaubTage; }
            set { History.OnUpdateValue(Sprachtools.Translate("Zusatzurlaub"), zusatzurlaubTage, value); zusatzurlaubTage = value; }
        }
        public decimal Kinderfreibetrag { get; set; }
        public decimal Lohnkosten_min { get; set; }
        public decimal StundenLohn { get; set; }

        decimal urlaubVortragVerfallen;
        public decimal UrlaubVortragVerfallen
        {
            get { return urlaubVortragVerfallen; }
            set { History.OnUpdateValue(Sprachtools.Translate("Urlaub - Vorjahresvortrag verfallen"), urlaubVortragVerfallen, value); urlaubVortragVerfallen = value; }
        }
        decimal urlaubVortragVorjahr;
        public decimal UrlaubVortragVorjahr
        {
            get { return urlaubVortragVorjahr; }
            set { History.OnUpdateValue(Sprachtools.Translate("Urlaub - Vorjahresvortrag"), urlaubVortragVorjahr, value); urlaubVortragVorjahr = value; }
        }
        int krankmeldungTageVortrag;
        public int KrankmeldungTageVortrag
        {
            get { return krankmeldungTageVortrag; }
            set { History.OnUpdateValue(Sprachtools.Translate("Krankentage-Vortrag"), krankmeldungTageVortrag, value); krankmeldungTageVortrag = value; }
        }
        public decimal Verrechnung { get; set; }
        public decimal Vwl_monat { get; set; }
        public decimal Vwl_monat2 { get; set; }

        public int FamilienstandID { get; set; }
        public int KrankenkasseID { get; set; }
        public string Familienstand { get; set; }
        public string Geburtsort { get; set; }
        public string GehaltsGruppe { get; set; }
        public string Gefahrtarifstelle { get; set; }
        public string LohnGruppe { get; set; }
        public string RentenversNr { get; set; }
        public string SteuerKlasse { get; set; }
        int bankverbindungenID;
        /// <summary>
        /// Created on first read with the bankverbindungenID read in LoadFieldsRaw, which is 0 if
        /// never loaded, and the VollName current at that moment.
        /// </summary>
        public Bankverbindungen Bankverbindungen
        {
            get
            {
                if (bankverbindungen == null) bankverbindungen = new Bankverbindungen(user, this.bankverbindungenID, this.VollName);
                return bankverbindungen;
            }
        }
        public AngehörigenListe Angehörige
        {
            get
            {
                if (angehörige == null) angehörige = new AngehörigenListe(this);
                return angehörige;
            }
        }
        /// <summary>
        /// The getter queries aText for this ID on every read. The setter only stores the value in
        /// the text field, with null becoming an empty string.
        /// </summary>
        public string Text
        {
            get { return dbConn.gettext("select aText from Personal where PersID=" + this.ID); }
            set { text = value ?? ""; }
        }
        public DatabaseLibrary.ZephirDataTable AlternativeLohnkostenTabelle
        {
            get
            {
                if (alternativeLohnkostenTabelle == null)
                {
                    alternativeLohnkostenTabelle = AlternativeLohnkosten.GetAlternativeLohnkosten(this);
                }
                return alternativeLohnkostenTabelle;
            }
        }
        /// <summary>
        /// True whenever LohnGruppe holds a non-empty name; an ID that resolved to no name counts
        /// as no group.
        /// </summary>
        public bool GehörtZuLohngruppe { get { return !string.IsNullOrEmpty(LohnGruppe); } }

        public override Kontaktdaten Kontaktdaten
        {
            get
            {
                if (kontaktdaten == null) kontaktdaten = new PersonalKontaktdaten(this);
                return kontaktdaten;
            }
        }

        /// <summary>
        /// Static definition for the personal table with key PersID and alias "pers", shared by
        /// every instance.
        /// </summary>
        public static TableDefinition Definition { get; } = new TableDefinition("personal", "PersID", Sprachtools.Translate("Mitarbeiter"), "pers", GetSelectFromJoin("personal"));
        public override TableDefinition TableDefinition => Definition;


        /// <summary>
        /// The history object is created on first access and stored in the base class, so later
        /// reads reuse it.
        /// </summary>
        public override DatensatzHistory History => base.History ?? (base.History = new DatensatzHistory(HistoryModul.Mitarbeiter, this));

        public override global::Mgmt.EinsatzPlanung.RessourceTyp RessourceTyp => global::Mgmt.EinsatzPlanung.RessourceTyp.Mitarbeiter;

        public bool Bewerber { get; private set; }
        
        /// <summary>
        /// Turns an applicant into an active employee after checks and a Yes/No prompt. It returns
        /// false if the user declines. The record with ID 1 is refused. So is an exit date after
        /// today, and a missing entry date throws.
        /// </summary>
        public bool BewerberEinstellen()
        {
            if (ID == 1) throw new ApplicationException(Sprachtools.Translate("Der Standard-Datensatz kann an dieser Stelle nicht geändert werden."));
            if (AustrittsDatum > dbConn.GetDate())
                throw new Exception(Sprachtools.Translate("Das Austrittsdatum aus dem Bewerber-Status darf nicht in der Zukunft liegen."));
            // The applicant's own entry date becomes the start of the applicant period written to
            // Arbeitshistorie.
            DateTime eingestelltAm = (EintrittsDatum ?? throw new Exception(Sprachtools.Translate("Bitte geben Sie das Eintrittsdatum des Bewerbers an."))).Datum;
            DateTime austretenAm = AustrittsDatum?.Datum ?? dbConn.GetDate();
            // A past entry date is moved to today, while a future one is kept. For example, an
            // entry date of day 5 with today as day 10 gives day 10, and an entry date of day 15
            // stays day 15.
            DateTime eintretenAm = EintrittsDatum == null || EintrittsDatum <= dbConn.GetDate() ? dbConn.GetDate() : EintrittsDatum.Datum;

            // The prompt shows eintretenAm as dd.MM.yyyy. Any answer other than Yes returns false
            // before anything is changed.
            if (Daten.VerweisManager.SendMessage(Sprachtools.Translate("Möchten Sie den Bewerber '{0}' zum {1} einstellen?", VollName, eintretenAm.ToString("dd.MM.yyyy")), null, Daten.MessageType.Question, Daten.MessageOptions.NoYes, null, Daten.MessageOutput.Dialog) != Daten.MessageOption.Yes) return false;
            using (var trans = Transaction.Wrap(dbConn))
            {
                try
                {
                    // Inside the transaction the record becomes an active non-applicant with the
                    // new entry date and no exit data, and it is saved. The applicant period from
                    // eingestelltAm to the exit date (or today) is then stored and added to the
                    // in-memory list. On any exception the transaction is rolled back and the
                    // exception rethrown.
                    Bewerber = false;
                    NochAktiv = true;
                    EintrittsDatum = (ZephirDate)eintretenAm;
                    AustrittsDatum = null;
                    AustrittsGrund = "";
                    AustrittsGrundID = 0;
                    Save();
                    var Arbeitshistorie = new Arbeitshistorie(ID, PersonalArt.Bewerber, eingestelltAm, austretenAm);
                    Arbeitshistorie.Save();
                    this.Arbeitshistorie.Add(Arbeitshistorie);
                    return true;
                }
                catch { trans.Rollback(); throw; }
            }
        }

        /// <summary>
        /// After the base deletion the bank connections are deleted too. Reading the property
        /// creates the object first if it was never loaded.
        /// </summary>
        protected override void DeletePost()
        {
            base.DeletePost();
            Bankverbindungen.Delete();
        }
        /// <summary>
        /// The lohngruppe, steuerklasse and gehaltsgruppe names are looked up through DataTableMap
        /// by their text column to get the IDs to store. The resulting parameters are appended to
        /// the base parameters. Null strings are saved as empty strings.
        /// </summary>
        protected override DatabaseLibrary.Parameter[] GetSaveParameter()
        {
            var lohngruppeID = new DataTableMap("lohngruppe", "lohngruppeID", "aLohngruppe").GetID(LohnGruppe);
            var steuerklasseID = new DataTableMap("steuerklasse", "steuerklasseID", "aSteuerklasse").GetID(SteuerKlasse);
            var gehaltsgruppeID = new DataTableMap("gehaltsgruppe", "gehaltsgruppeID", "aGehaltsgruppe").GetID(GehaltsGruppe);
            return base.GetSaveParameter().Concat(new DatabaseLibrary.Parameter[]
            {
                new DatabaseLibrary.Parameter("BankVerbindungenID",DatabaseLibrary.DbConnection.NullsafeInt(Bankverbindungen.ID)),
                new DatabaseLibrary.Parameter("faktor_vk_kalk",FaktorVKalk),
                new DatabaseLibrary.Parameter("Stundenlohn",StundenLohn),
                new DatabaseLibrary.Parameter("Vwl_monat",Vwl_monat),
                new DatabaseLibrary.Parameter("Vwl_monat2",Vwl_monat2),
                new DatabaseLibrary.Parameter("fpKinderfreibetrag",Kinderfreibetrag),
                new DatabaseLibrary.Parameter("bKinderVorhanden",KinderVorhanden),
                new DatabaseLibrary.Parameter("bMinijob",Minijob),
                new DatabaseLibrary.Parameter("Lohnkosten_min",Lohnkosten_min),
                new DatabaseLibrary.Parameter("Verrechnung",Verrechnung),
                new DatabaseLibrary.Parameter("rentenvers_nr",RentenversNr ?? string.Empty),
                new DatabaseLibrary.Parameter("dateGeburtstag",Geburtstag),
                new DatabaseLibrary.Parameter("aGeburtsort",Geburtsort??string.Empty),
                new DatabaseLibrary.Parameter("KrankenkasseID",DatabaseLibrary.DbConnection.NullsafeInt(KrankenkasseID)),
                new DatabaseLibrary.Parameter("lohngruppeID",lohngruppeID),
                new DatabaseLibrary.Parameter("SteuerklasseID",steuerklasseID),
                new DatabaseLibrary.Parameter("GehaltsgruppeID",gehaltsgruppeID),
                new DatabaseLibrary.Parameter("FamID",FamilienstandID),
                new DatabaseLibrary.Parameter("bMitarbeiternochaktiv",NochAktiv),
                new DatabaseLibrary.Parameter("aGefahrtarifstelle",Gefahrtarifstelle??string.Empty),
                new DatabaseLibrary.Parameter("bBewerber",Bewerber),
                new DatabaseLibrary.Parameter("fpAnzUtage",JahresurlaubTage),
                new DatabaseLibrary.Parameter("fpRestVJ",UrlaubVortragVorjahr),
                new DatabaseLibrary.Parameter("fpZusatzurl",ZusatzurlaubTage),
                new DatabaseLibrary.Parameter("fpVerfallenerUrl",UrlaubVortragVerfallen),
                new DatabaseLibrary.Parameter("krankVortrag",KrankmeldungTageVortrag),
            }).ToArray();
        }
        /// <summary>
        /// Reads this class's columns after the base fields. The group IDs are not kept; each is
        /// turned into its display name with a separate query, so a row costs several extra round
        /// trips.
        /// </summary>
        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            base.LoadFieldsRaw(RD);
            NochAktiv = RD.GetBoolean("bMitarbeiternochaktiv");
            Bewerber = RD.GetBoolean("bBewerber");
            var SteuerklasseID = RD.GetString("SteuerklasseID");
            var GehaltsGruppeID = RD.GetString("GehaltsGruppeID");
            var LohnGruppeID = RD.GetString("LohnGruppeID");
            KrankenkasseID = RD.GetNullsafeInt("KrankenkasseID", 0);
            FamilienstandID = RD.GetNullsafeInt("FamID", 0);
            bankverbindungenID = RD.GetNullsafeInt("BankverbindungenID", 0);
            FaktorVKalk = RD.GetDecimal("faktor_vk_kalk");
            StundenLohn = RD.GetDecimal("stundenlohn");
            Vwl_monat = RD.GetDecimal("Vwl_monat");
            Vwl_monat2 = RD.GetDecimal("Vwl_monat2");
            Kinderfreibetrag = RD.GetDecimal("fpKinderfreibetrag");
            KinderVorhanden = RD.GetBoolean("bKinderVorhanden");
            RentenversNr = RD.GetString("rentenvers_nr");
            Lohnkosten_min = RD.GetDecimal("Lohnkosten_min");
            Verrechnung = RD.GetDecimal("Verrechnung");
            Gefahrtarifstelle = RD.GetString("aGefahrtarifstelle");
            Minijob = RD.GetBoolean("bMinijob");
            JahresurlaubTage = RD.GetDecimal("fpAnzUtage");
            UrlaubVortragVorjahr = RD.GetDecimal("fpRestVJ");
            ZusatzurlaubTage = RD.GetDecimal("fpZusatzurl");
            UrlaubVortragVerfallen = RD.GetDecimal("fpVerfallenerUrl");
            KrankmeldungTageVortrag = RD.GetInt32("krankVortrag");
            Geburtstag = RD.GetZephirDate("dateGeburtstag");
            Geburtsort = RD.GetString("aGeburtsort");
            GehaltsGruppe = dbConn.gettext("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " aGehaltsgruppe FROM gehaltsgruppe WHERE GehaltsGruppeID=?", new DatabaseLibrary.Parameter("GehaltsGruppeID", GehaltsGruppeID));
            LohnGruppe = dbConn.gettext("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " aLohngruppe FROM lohngruppe WHERE LohnGruppeID=?", new DatabaseLibrary.Parameter("LohnGruppeID", LohnGruppeID));
            // In PPS mode the steuerklasse name and the JSON-encoded Familienstand are not
            // queried.
            if (!loadForPps)
            {
                SteuerKlasse = dbConn.gettext("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " aSteuerklasse FROM steuerklasse WHERE SteuerklasseID=?", new DatabaseLibrary.Parameter("SteuerklasseID", SteuerklasseID));
                Familienstand = new ZJson(user.IsoCode, dbConn.gettext("SELECT f.aFamilienstand FROM personal p,familienstand f WHERE f.FamID=p.FamID AND p.PersID=" + ID)).GetString();
            }
        }
        /// <summary>
        /// Saves the bank connections as part of the pre-save step, creating the object if it was
        /// not yet loaded.
        /// </summary>
        protected override void SavePrä(bool OnlyIfModified)
        {
            base.SavePrä(OnlyIfModified);
            Bankverbindungen.Save();
        }
        /// <summary>
        /// Runs only when the personnel settings enable AutoPersonalEntlassen. Every row with an
        /// exit date before today, applicants included, gets bMitarbeiternochaktiv set to 0.
        /// </summary>
        public static void AusgeschiedeneMitarbeiterAlsEntlassenKennzeichnen()
        {
            if (PersonalModul.PersonalEinrichtung.PersonalEinrichtung.GetPersonalEinrichtung().AutoPersonalEntlassen)
            {
                DatabaseLibrary.DbConnection.Current.nonquery("UPDATE personal SET bMitarbeiternochaktiv=0 WHERE dateaustritt IS NOT NULL AND dateaustritt<"
                   + DatabaseLibrary.DbTools.DateToDBValue(DatabaseLibrary.DbConnection.Current.GetDate()));
            }
        }
        /// <summary>
        /// Returns active non-applicant employees whose exit date is before today. Each is loaded
        /// fully through the PersID constructor, one load per row.
        /// </summary>
        public static List<Mitarbeiter> AusgeschiedenenListe(DbConnection dbConn, User user)
        {
            var IDs = dbConn.getSingleColumn_Raw("SELECT PersID FROM personal WHERE bBewerber=0 AND bMitarbeiternochaktiv=1 AND dateAustritt IS NOT NULL AND dateAustritt<?", new Parameter("dateAustritt", dbConn.GetDate()));
            var result = new List<Mitarbeiter>();
            foreach (int ID in IDs)
            {
                var MA = new Mitarbeiter(ID);
                result.Add(MA);
            }
            return result;
        }
        /// <summary>
        /// Joins first and last name with a space and trims the result, so a missing first name
        /// leaves no leading blank. Any exception returns an empty string.
        /// </summary>
        public static string GetVollname(int PersID)
        {
            try
            {
                return DatabaseLibrary.DbConnection.Current.gettext("SELECT TRIM(CONCAT(aVName,' ',aName)) FROM personal WHERE PersID=" + PersID);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Null means caching is off; see CacheDataFromDB.
        /// </summary>
        static Dictionary<int, Mitarbeiter> ht_cache = null;
        /// <summary>
        /// With caching on, the first call for a persID loads it in PPS mode and stores it, and
        /// later calls return that same instance. The lock covers both lookup and load. With
        /// caching off, each call loads a new instance, also in PPS mode.
        /// </summary>
        public static Mitarbeiter LoadCached(int persID)
        {
            lock (typeof(Mitarbeiter))
            {
                if (CacheDataFromDB)
                {
                    if (!ht_cache.TryGetValue(persID, out var data))
                    {
                        data = new Mitarbeiter(persID, true);
                        ht_cache.Add(persID, data);
                    }
                    return data;
                }
            }
            return new Mitarbeiter(persID, true);
        }
        /// <summary>
        /// Looks up the PersID for a personnel number. If no row matches, the object is built
        /// through the loading constructor with ID -1 instead of null being returned.
        /// </summary>
        public static Mitarbeiter PersonalLaden(int Nummer)
        {

            var scalar = DatabaseLibrary.DbConnection.Current.getScalar(string.Format("SELECT PersID FROM personal WHERE Nummer={0}", Nummer));
            if (scalar == null)
                return new Mitarbeiter(-1);
            return new Mitarbeiter(Convert.ToInt32(scalar));
        }
        /// <summary>
        /// Only rows whose RalvenorUserGuid has at least 36 characters are listed. With RalvenorPerAvenue,
        /// only rows with option bit 2 set. The text is the number padded to three digits plus the
        /// PersID, e.g. number 7 and PersID 42 give "P007 42".
        /// </summary>
        public static List<KeyValuePair<Guid, string>> Ralvenor_Mitarbeiter_Liste(DbConnection dbConn, bool RalvenorPerAvenue = false)
        {
            var result = new List<KeyValuePair<Guid, string>>();
            // When RalvenorPerAvenue is false, the appended null adds nothing to the query string.
            using (var r = dbConn.getResultReaderEx(@" SELECT RalvenorUserGuid,Nummer,PersID FROM personal WHERE LENGTH(RalvenorUserGuid)>=36" + (RalvenorPerAvenue ? " AND (eOptionen & 2 = 2)" : null)))
            {
                while (r.Read())
                {
                    // Columns are read by position in the order of the SELECT: guid, Nummer,
                    // PersID.
                    var item = new KeyValuePair<Guid, string>(r.GetGuid(0), string.Format("P{0:D3} {1}", r.GetInt32(1), r.GetInt32(2)));
                    result.Add(item);
                }
                return result;
            }
        }
        /// <summary>
        /// Loads every active non-applicant employee, one full load per PersID.
        /// </summary>
        public static List<Mitarbeiter> MitarbeiterListe(DbConnection dbConn)
        {
            var IDs = dbConn.getSingleColumn_Raw("SELECT PersID FROM personal WHERE bBewerber=0 AND bMitarbeiternochaktiv=1");
            var result = new List<Mitarbeiter>();
            foreach (int ID in IDs)
            {
                var MA = new Mitarbeiter(ID);
                result.Add(MA);
            }
            return result;
        }
    }

    /// <summary>
    /// Exposes a Mitarbeiter as Kontaktdaten without storing anything itself. Getters read and
    /// setters write the employee's own fields, so changes land directly on the Mitarbeiter.
    /// </summary>
    public class PersonalKontaktdaten : Kontaktdaten
    {
        private readonly Mitarbeiter gp;

        public PersonalKontaktdaten(Mitarbeiter GP)
        {
            gp = GP;
        }

        public override Anschrift Anschrift => gp.Anschrift;

        public string Anrede => gp.Anrede;

        public override string Email
        {
            get { return gp.Email; }
            set { gp.Email = value; }
        }

        public override string Fax
        {
            get { return gp.Fax; }
            set { gp.Fax = value; }
        }

        public override string FaxVorw
        {
            get { return gp.FaxVorw; }
            set { gp.FaxVorw = value; }
        }

        public override string Funktion => gp.Funktion;

        /// <summary>
        /// Mobil maps to the employee's Handy fields, and TelefonVorw further down maps to Vorw.
        /// </summary>
        public override string Mobil
        {
            get { return gp.Handy; }
            set { gp.Handy = value; }
        }

        public override string MobilVorw
        {
            get { return gp.HandyVorw; }
            set { gp.HandyVorw = value; }
        }

        public override string Nachname => gp.Name;

        /// <summary>
        /// The numeric personnel number as text, without the "P" prefix used by
        /// Ralvenor_Mitarbeiter_Liste.
        /// </summary>
        public override string Nummer => gp.Nummer.ToString();

        public override string Telefon
        {
            get { return gp.Tel; }
            set { gp.Tel = value; }
        }

        public override string TelefonVorw
        {
            get { return gp.Vorw; }
            set { gp.Vorw = value; }
        }

        public override string Titel => gp.Titel;

        public override string VollName => gp.VollName;

        public override string Vorname => gp.Vorname;
    }
}
