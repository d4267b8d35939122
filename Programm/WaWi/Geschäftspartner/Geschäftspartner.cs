/*
 * Holds the shared data and persistence logic for customers and suppliers, which live together as
 * rows of the kunden table and are told apart by the eTyp column. The creating constructor copies
 * the settings of the default row (ID 1 or 2), reserves a running number and inserts a new row in
 * one transaction. The loading path reads a row into private fields while History is disabled.
 * Related objects such as address, account, bank data and terms are then fetched by their stored
 * IDs when first read. Setters log the old and new value into DatensatzHistory, and Save writes
 * every field back in one transaction while the row locker is in edit mode. Static helpers load
 * partners by ID or number, delete rows with their dependents, turn deadline texts into day counts
 * and read VDA master groupings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;

using Daten;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;

using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Steuerschlüssel;
using FiBuModul.Zahlungsbedingungen;

using Logistik.Lieferbedingungen;
using Logistik.Transportdienste;

using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Berichtsgenerator;
using WaWi.Pakete;

using WindowsControlLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.BankenControls.KontenControls;
using WindowsControlLibrary.BankenControls.KreditkartenControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Interfaces.Personen;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;

using CallaTia;
namespace WaWi.Geschäftspartner
{
    /// <summary>
    /// Base for Kunde and Lieferant, converted for designers and grids by
    /// GeschäftspartnerConverter. Each instance stands for one kunden row, and Equals compares only
    /// that row's ID.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(GeschäftspartnerConverter))]
    abstract public class Geschäftspartner
        : ILockableDatensatz
        , IDatensatz
        , IDatabaseRow
        , IPerson
        , IGeschäftspartner
    {
        #region Fields

        /// <summary>
        /// Built on first use by the History property. Most setters call it before changing their
        /// field, so writing a field directly records no history entry.
        /// </summary>
        private DatensatzHistory history;

        private GeschäftspartnerStatus status;
        protected GeschäftspartnerTyp geschäftspartnerTyp;

        private LieferantenTyp lieferantenTyp;
        /// <summary>
        /// Created by the creating constructor, or by Load when InitDataRowLocker is true.
        /// Editiermodus, LeaveEditmode and Save all go through it, and a Load call with false
        /// leaves the existing locker untouched.
        /// </summary>
        protected DataRowLocker rowLocker;

        private ZephirDate kontaktDate;

        /// <summary>
        /// These cached objects stay null until their property builds them from the matching ID
        /// field. Setters that take an object also store its ID, so Save writes the new reference
        /// even if the getter is never read.
        /// </summary>
        private Anschrift anschrift;
        private Bonitaet bonitaet;
        private PersonKonto personKonto;
        private KundenZuschüsse zuschüsse;
        private Steuerschlüssel stSchl = null;
        private Transportart transportart = null;
        private Bankverbindungen bankverbindungen;
        private Zahlungsbedingung zahlungsbedingung = null;
        /// <summary>
        /// Assigned only in the creating constructor, so instances that were loaded from an
        /// existing row keep it null.
        /// </summary>
        public readonly FiBuParameter fibuParameter;
        private Ansprechpartner.AnsprechpartnerCollection ansprechpartnerList = null;
        private ZahlungsArt zahlungsArt;
        private Steuerregelung steuerregelung;
        private SteuerzahlerTyp steuerzahlerTyp;
        private UmsatzsteuerIDArt uStIDArt;
        private RechnungsSchnelldruck rechnungsschnelldruckart;
        private GeschäftspartnerImage image;
        private Kontaktdaten kontaktdaten = null;
        private MwStBerechungsart mwStBerechungsart;
        private SteuerNrArt steuerNrArt;
        private KategorieListe kategorienListe;
        private Kreditkarten kreditkarten;
        private SepaMandate sepamandat;
        private Lieferbedingung lieferbedingung;
        private LetzteWerte letzteWerte;

        /// <summary>
        /// Assigned only by the creating constructor, so Save pushes the number back into the
        /// running-number source only for instances built that way.
        /// </summary>
        FreieLaufendeNummer KundenNummer;
        private Geschäftspartner lieferungAn;
        private Geschäftspartner zahlungAn;
        private Geschäftspartner rechnungAn;
        private ZephirDate mahnungDate;
        private ZephirDate zahlungDate;
        /// <summary>
        /// The last-contact fields start empty and are filled or reset by KontaktLaden on the first
        /// read of KontaktDate or Kontaktart.
        /// </summary>
        private ZephirDate letzteKontakte = default;
        private DatabaseLibrary.JSON.ZJson letztekontaktart = new ZJson(User.Current.IsoCode);
        private ZJson kontaktart = new ZJson(User.Current.IsoCode);
        /// <summary>
        /// Set both by the creating constructor and by Load. VersandInfo and VersandInfoJson
        /// dereference it without a null check.
        /// </summary>
        private ZJson jsonversandinfo;
        private ZJson jsonversicherung;
        private List<KundenKondition> kundenkonditionen;
        /// <summary>
        /// The creating constructor resets kontoID and zuschussID to -1 before it builds the
        /// account and subsidy objects. Load replaces every ID below with the column value, or 0
        /// for NULL.
        /// </summary>
        private int kontoID = -1;
        private int KreditkartenID = -1;
        private int lieferbedingungID = -1;
        private int tourID = -1;
        /// <summary>
        /// Starts at 1 rather than -1. Load overwrites it from ZBedID before the Zahlungsbedingung
        /// getter is normally reached.
        /// </summary>
        private int zahlungsbedingungID = 1;
        private int zuschussID = -1;

        private bool archiv;
        private bool auftragssperre;
        private bool deleted;
        private bool direktLieferung;
        private bool infoKreditlimit;
        /// <summary>
        /// Set by the creating constructor, which has already inserted a row, and cleared by the
        /// first successful Save. Discard deletes the row while it is still set.
        /// </summary>
        private bool isnew;
        private bool istKopie;
        private bool keinePreiseSpeichern;
        /// <summary>
        /// Makes KontaktLaden query the contacts table only once per instance.
        /// </summary>
        private bool kontaktGeladen;
        private bool leistungsempfängerDrucken;
        private bool liefersperre;
        private bool liefersperreLimit;
        private bool mahnsperre;
        /// <summary>
        /// Set only through SetModified and cleared by Save, Delete and Discard. The property
        /// setters never set it.
        /// </summary>
        private bool modified;
        private bool nurKomplettLieferung;
        private bool qStGewinnBefreit;
        private bool qStGwStBefreit;
        private bool qStMwStBefreit;
        private bool rabattiertePreise;
        private bool vdazeilenumbruch;
        private bool vdaGemischtLabel;

        private int anschriftID;
        private int bankverbindungenID;
        private int betreuerid;
        private int boniID;
        private int datevnr;
        /// <summary>
        /// Row IDs of the template partners. IsDefaultGeschäftspartner protects them from deletion,
        /// and the creating constructor loads them as the starting values for a new customer (1) or
        /// supplier (2).
        /// </summary>
        public const int DefaultKundenID = 1;
        public const int DefaultLieferantID = 2;
        private int id;
        private int kostenstelleID;
        private int kostentraegerID;
        private int liefersperreabmahnstufe;
        private int lieferungAnID;
        private int mahnRhyt;
        private int mahnStufeID;
        private int mTag1;
        private int mTag2;
        private int mTag3;
        private int nummer;
        private int preisliste;
        private int rechnungAnID;
        private int stSchlID;
        private int transArtID;
        private int verkaufsgebietID;
        private int waehrungID;
        private int zahlungAnID;

        /// <summary>
        /// Static hand-over slot: CreateGeschäftspartner(Typ, Text) stores the text here, and the
        /// creating constructor logs it and clears it. Because it is shared, two constructions
        /// running at the same time would see each other's value.
        /// </summary>
        private static string wert;
        /// <summary>
        /// Read anew on every access, so every query goes to whatever DbConnection.Current is at
        /// that moment.
        /// </summary>
        private DbConnection dbConn => DbConnection.Current;
        public abstract GeschäftspartnerTyp Typ { get; }
        public abstract bool QueryEditmode();
        private string abc = "";
        private string angebotsfrist = "";
        private string auftragsbestätigungsfrist = "";
        private string eigenenummer = "";
        private string email = "";
        private string fakturanotizen = "";
        private string fax = "";
        private string faxvorw = "";
        private string firmbez1 = "";
        private string firmbez2 = "";
        private string firmbez3 = "";
        private string lieferzeit = "";
        private string matchcode = "";
        private string mobil = "";
        private string mobilvorw = "";
        private string notizen = "";
        /// <summary>
        /// Starts as "0". Both constructors overwrite it through Load from aSteuerNr.
        /// </summary>
        private string steuernummer = "0";
        private string telefon = "";
        private string telefonvorw = "";
        public string UST = "";
        private string vdadateiprefix = "";
        private string vdatransferordner = "";
        private string web = "";
        public string WirtschaftsID = "";

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Chains to the creating constructor with type Kein. Every branch there that is not Kunde
        /// then treats the partner as a supplier, such as the demo count, the account kind and the
        /// number series name.
        /// </summary>
        protected Geschäftspartner()
        : this(GeschäftspartnerTyp.Kein)
        {
        }

        /// <summary>
        /// Passes a null type, so Load reads the row without an eTyp filter and builds the row
        /// locker from the row's VersionHash.
        /// </summary>
        protected Geschäftspartner(int ID)
        : this(ID, null)
        {
        }

        /// <summary>
        /// Loads the same row as GP, by its ID; no new row is inserted. It then writes a creation
        /// entry into this instance's history.
        /// </summary>
        protected Geschäftspartner(Geschäftspartner GP)
        : this(GP.ID)
        {
            History.LogDatensatzErstellt();
        }

        /// <summary>
        /// Creates and inserts a new partner row. All database work runs in one transaction, so a
        /// failure leaves neither a row nor a used number behind.
        /// </summary>
        protected Geschäftspartner(GeschäftspartnerTyp GeschäftspartnerTyp)
        {
            // When the demo limit is reached, the constructor returns before any field is set. The
            // object then has ID 0, no row locker and no JSON fields.
            if (CheckDemoConstraints(GeschäftspartnerTyp))
            {
                return;
            }

            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                fibuParameter = FiBuParameter.GetFibuParameter(User.Current);
                // Logs the creation with the text passed through the static wert slot. The slot is
                // cleared at once so a later construction does not reuse it.
                History.LogDatensatzErstellt(wert);
                wert = null;
                // Copies every setting from template row 1 (this is a Kunde) or 2 (otherwise); the
                // statements that follow overwrite the fields that must differ. Load re-enables
                // History at its end, so the next line disables it again to keep these resets out
                // of the log.
                Load((this is Kunde) ? 1 : 2, GeschäftspartnerTyp);
                History.Enabled = false;
                jsonversandinfo = new ZJson(User.Current.IsoCode);
                jsonversicherung = new ZJson(User.Current.IsoCode);

                WaehrungID = Mandant.Current.WährungID;

                geschäftspartnerTyp = GeschäftspartnerTyp;
                FirmBez1 = "";
                FirmBez2 = "";
                FirmBez3 = "";
                kontoID = -1;
                zuschussID = -1;

                mahnStufeID = 0;
                VdaDateiPrefix = "";
                VdaTransferOrdner = "";

                // A new partner gets its own address, credit rating, account and subsidy record
                // instead of the template's. kontoID and zuschussID are taken from the freshly
                // created objects so the insert and later Saves point at them.
                anschrift = new Anschrift(true);
                bonitaet = new Bonitaet(geschäftspartnerTyp);
                personKonto = new PersonKonto(geschäftspartnerTyp == GeschäftspartnerTyp.Kunde ? KontoArt.Kunde : KontoArt.Lieferant);
                kontoID = personKonto.ID;
                zuschüsse = new KundenZuschüsse();
                zuschussID = zuschüsse.ID;

                string typeBezeichnung = geschäftspartnerTyp == GeschäftspartnerTyp.Kunde ? "Kunde" : "Lieferant";
                // The number series is filtered by "eTyp=" plus the subclass's Typ ID, so
                // customers and suppliers are numbered independently. Typ here is the abstract
                // property, not the constructor argument.
                KundenNummer = new FreieLaufendeNummer(typeBezeichnung, "kunden", "Nummer", "eTyp=" + Typ.ID.ToString());
                nummer = (int)KundenNummer.Nummer;

                // Only the columns needed to create the row are inserted; everything else reaches
                // the row on the first Save. The Anschrift property already has the object from
                // above, so reading it here creates nothing new.
                Parameter[] col = new Parameter[]
                {
                    new Parameter("eTyp", Typ),
                    new Parameter("eStatus", Status),
                    new Parameter("aNotizen", Notizen),
                    new Parameter("AnschriftID", Anschrift.ID),
                    new Parameter("BoniID", Bonitaet.BonitaetID),
                    new Parameter("nummer", KundenNummer.Nummer)
                };

                // The returned key becomes ID. The row locker and the image below both depend on
                // it, so they must come after the insert.
                id = dbConn.InsertValues_ID("Kunden", col);

                rowLocker = CreateDataRowLocker();
                image = new GeschäftspartnerImage(ID);

                History.Enabled = true;
                dbConn.Commit_OBSOLETE();
                isnew = true;
            }
            catch (ZephirDuplicateEntryException)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten"));
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Loads an existing row with the eTyp filter set to the given type and builds the row
        /// locker from the row's VersionHash.
        /// </summary>
        protected Geschäftspartner(int ID, GeschäftspartnerTyp GeschäftspartnerTyp)
        {
            geschäftspartnerTyp = GeschäftspartnerTyp;

            this.id = ID;

            Load(ID, true, geschäftspartnerTyp);
        }

        #endregion Constructors

        #region Properties

        public ZephirDate LetzteKontakte { get => letzteKontakte; set => letzteKontakte = value; }
        public ZJson Letztekontaktart { get => letztekontaktart; set => letztekontaktart = value; }
        public SepaMandate Sepamandat { get => sepamandat; set => sepamandat = value; }
        /// <summary>
        /// The history is built on first use and bound to this instance under
        /// HistoryModul.Geschäftspartner.
        /// </summary>
        public DatensatzHistory History => history ??= new DatensatzHistory(HistoryModul.Geschäftspartner, this);

        /// <summary>
        /// Queries the contact-person IDs whenever the cached list is null or empty, so a partner
        /// without contacts re-queries on every access. ResetAnsprechpartner forces a reload.
        /// </summary>
        public Ansprechpartner.AnsprechpartnerCollection Ansprechpartner
        {
            get
            {
                if (ansprechpartnerList == null || ansprechpartnerList.Count == 0)
                {
                    var erg = dbConn.Datenbankverbindung.getSingleColumn_Raw("SELECT AnspID FROM ansprechpartner WHERE KundenID=" + ID.ToString());
                    ansprechpartnerList = new Ansprechpartner.AnsprechpartnerCollection(this, erg.ZuListe<int>());
                }
                return ansprechpartnerList;
            }
        }

        /// <summary>
        /// Built once per instance as GeschäftspartnerKontaktdaten wrapping this partner.
        /// </summary>
        public Kontaktdaten Kontaktdaten
        {
            get
            {
                if (kontaktdaten == null)
                {
                    kontaktdaten = new GeschäftspartnerKontaktdaten(this);
                }
                return kontaktdaten;
            }
        }

        /// <summary>
        /// Loaded from KreditkartenID on first access. That ID stays -1 on an instance whose row
        /// was never read.
        /// </summary>
        public Kreditkarten Kreditkarten
        {
            get
            {
                if (kreditkarten == null)
                {
                    kreditkarten = new Kreditkarten(KreditkartenID);
                }
                return kreditkarten;
            }
        }

        /// <summary>
        /// Computed once per instance by LetzteBelegeWerteLaden. Documents added later show up only
        /// on a new instance.
        /// </summary>
        public LetzteWerte LetzteWerte
        {
            get
            {
                if (letzteWerte == null)
                {
                    letzteWerte = LetzteBelegeWerteLaden();
                }
                return letzteWerte;
            }
        }

        /// <summary>
        /// Like most setters below, this one logs the translated label with the old and new value
        /// before storing. While Load runs, History is disabled, so loading produces no entries.
        /// </summary>
        public GeschäftspartnerStatus Status
        {
            get => status;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Status"), status, value);
                status = value;
            }
        }

        public LieferantenTyp LieferantenTyp
        {
            get => lieferantenTyp;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("LieferantentTyp"), lieferantenTyp, value);
                lieferantenTyp = value;
            }
        }

        #endregion Properties

        #region

        /******
        *   öffentliche Eigenschaften, die lokale Werte liefern
        *   sobald vom Benutzer editierbar wird auch das Editieren aufgezeichnet!
        */
        public Bonitaet Bonitaet
        {
            get
            {
                if (bonitaet == null)
                {
                    // Built from boniID, which Load reads from BoniID. The creating constructor
                    // sets the field directly instead.
                    bonitaet = new Bonitaet(boniID);
                }
                return bonitaet;
            }
        }

        /**********************
        * Properties
        ************************/
        public MwStBerechungsart MwStBerechungsart
        {
            get => mwStBerechungsart;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("MwSt Berechungsart"), mwStBerechungsart, value);
                mwStBerechungsart = value;
            }
        }

        /// <summary>
        /// The getter caches the object once transArtID is valid. The setter stores the ID first,
        /// so Save writes the new reference even if the getter is never called again.
        /// </summary>
        public Transportart Transportart
        {
            get
            {
                if (transportart == null && transArtID.IsValidID())
                {
                    transportart = Transportart.GetByID(transArtID);
                }
                return transportart;
            }
            set
            {
                transArtID = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Transportart"), transportart, value);
                transportart = value;
            }
        }

        /// <summary>
        /// Save passes this property itself as the ZBedID parameter, so saving triggers the lazy
        /// load whenever the cache is empty.
        /// </summary>
        public Zahlungsbedingung Zahlungsbedingung
        {
            get
            {
                if (zahlungsbedingung == null && zahlungsbedingungID.IsValidID())
                {
                    zahlungsbedingung = new Zahlungsbedingung(User.Current, zahlungsbedingungID);
                }
                return zahlungsbedingung;
            }
            set
            {
                zahlungsbedingungID = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Zahlungsbedingung"), zahlungsbedingung, value);
                zahlungsbedingung = value;
            }
        }

        /// <summary>
        /// Loaded for the current user from lieferbedingungID. The public LieferbedingungID setter
        /// changes only the ID and leaves an already cached object in place.
        /// </summary>
        public Lieferbedingung Lieferbedingung
        {
            get
            {
                if (lieferbedingung == null && lieferbedingungID.IsValidID())
                {
                    lieferbedingung = new Lieferbedingung(User.Current, lieferbedingungID);
                }

                return lieferbedingung;
            }
            set
            {
                lieferbedingungID = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Lieferbedingung"), lieferbedingung, value);
                lieferbedingung = value;
            }
        }

        public ZahlungsArt ZahlungsArt
        {
            get => zahlungsArt;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Zahlungsart"), zahlungsArt, value);
                zahlungsArt = value;
            }
        }

        public Steuerregelung Steuerregelung
        {
            get => steuerregelung;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Steuerregelung"), steuerregelung, value);
                steuerregelung = value;
            }
        }

        public SteuerzahlerTyp SteuerzahlerTyp
        {
            get => steuerzahlerTyp;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Steuerzahlertyp"), steuerzahlerTyp, value);
                steuerzahlerTyp = value;
            }
        }

        public UmsatzsteuerIDArt UStIDArt
        {
            get => uStIDArt;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Art der UmsatzsteuerID"), uStIDArt, value);
                uStIDArt = value;
            }
        }

        public SteuerNrArt SteuerNrArt
        {
            get => steuerNrArt;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Art der Steuernummer"), steuerNrArt, value);
                steuerNrArt = value;
            }
        }

        public RechnungsSchnelldruck Rechnungsschnelldruckart
        {
            get => rechnungsschnelldruckart;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Rechnungsdruckart"), rechnungsschnelldruckart, value);
                rechnungsschnelldruckart = value;
            }
        }

        /// <summary>
        /// When the cache is null, the getter always builds a collection, even for an unset ID, and
        /// passes the current Firmenname. Assigning null stores -1 as the ID, and the next read
        /// builds a fresh collection.
        /// </summary>
        public Bankverbindungen Bankverbindungen
        {
            get
            {
                if (bankverbindungen is null)
                {
                    bankverbindungen = new Bankverbindungen(User.Current, bankverbindungenID, Firmenname);
                }

                return bankverbindungen;
            }
            set
            {
                bankverbindungen = value;
                bankverbindungenID = value?.ID ?? -1;
            }
        }

        /// <summary>
        /// Returns the DefaultKonto of the collection the Bankverbindungen getter provides.
        /// </summary>
        public Bankverbindung Standardbankverbindung
        {
            get
            {
                if (Bankverbindungen is not null)
                {
                    return Bankverbindungen.DefaultKonto;
                }

                return null;
            }
        }

        /// <summary>
        /// A valid anschriftID loads the stored address with this partner's History attached.
        /// Otherwise a new address is created, and an existing row is pointed at it at once.
        /// </summary>
        public Anschrift Anschrift
        {
            get
            {
                if (anschrift is null)
                {
                    //Wenn wir eine gültige ID haben, laden wir Daten aus der Datenbank
                    if (anschriftID.IsValidID())
                    {
                        anschrift = new Anschrift(anschriftID, History);
                    }
                    else
                    {
                        //Ansonsten erstellen wir eine neue Anschrift
                        anschrift = new Anschrift(true);

                        //Wenn der Datensatz in der Datenbank existiert, wurde sollte er eine neue
                        //ID zugeordnet bekommen
                        if (id.IsValidID())
                        {
                            // Any failure of this update is swallowed. The new address stays in
                            // memory, and Save later writes AnschriftID anyway.
                            dbConn.EnableExceptions();
                            try
                            {
                                dbConn.UpdateValues("kunden", "KundenID=" + id.ToString(), new Parameter("AnschriftID", anschrift.ID));
                            }
                            catch { }
                        }
                    }
                }
                return anschrift;
            }
        }

        /// <summary>
        /// Customers map to KontoArt.Kunde; every other type maps to the supplier kind.
        /// </summary>
        public KontoArt KontoArt => Typ == GeschäftspartnerTyp.Kunde ? KontoArt.Kunde : KontoArt.Lieferant;

        public KategorieListe KategorienListe
        {
            get
            {
                if (kategorienListe == null)
                {
                    // Links categories through kundenkundenkategorienzuordnung by KundenID,
                    // choosing customer or supplier categories from Typ, and logs changes into
                    // this partner's History.
                    kategorienListe = new KategorieListe(ID, "kundenkategorienzuordnung", "KundenID", Typ == GeschäftspartnerTyp.Kunde ? KategorieTyp.Kunden : KategorieTyp.Lieferanten, History, true);
                }
                return kategorienListe;
            }
        }

        /// <summary>
        /// Without a valid kontoID, a new account is created whose account number equals the
        /// partner number, for example partner 10023 gets KontoNr 10023. KontoID is written to the
        /// row immediately, outside any transaction opened here.
        /// </summary>
        public PersonKonto PersonKonto
        {
            get
            {
                if (personKonto == null)
                {
                    if (kontoID.IsValidID())
                    {
                        personKonto = new PersonKonto(kontoID);
                    }
                    else
                    {
                        personKonto = new PersonKonto(geschäftspartnerTyp == GeschäftspartnerTyp.Kunde ? KontoArt.Kunde : KontoArt.Lieferant);
                        personKonto.KontoNr = nummer;
                        kontoID = personKonto.ID;
                        dbConn.UpdateValues("kunden", "KundenID=" + id.ToString(), new Parameter("KontoID", DbConnection.NullsafeInt(kontoID)));
                    }
                }
                return personKonto;
            }
        }

        /// <summary>
        /// Unlike most setters, this one records no history entry. It stores the object and its ID,
        /// which Save writes as StSchlID.
        /// </summary>
        public Steuerschlüssel Steuerschlüssel
        {
            get
            {
                if (stSchlID.IsValidID() && stSchl == null)
                {
                    stSchl = new Steuerschlüssel(User.Current, stSchlID);
                }
                return stSchl;
            }
            set
            {
                stSchl = value;
                stSchlID = value.GetNullSafeID();
            }
        }

        /// <summary>
        /// A missing subsidy record is created and saved first so that it has an ID, then linked to
        /// the row with an immediate update.
        /// </summary>
        public KundenZuschüsse Zuschüsse
        {
            get
            {
                if (zuschüsse is null)
                {
                    if (zuschussID.IsValidID())
                    {
                        zuschüsse = new KundenZuschüsse(zuschussID);
                    }
                    else
                    {
                        zuschüsse = new KundenZuschüsse();
                        zuschüsse.Save();
                        zuschussID = zuschüsse.ID;
                        dbConn.UpdateValues("kunden", "KundenID=" + ID.ToString(), new Parameter("kundenzuschussID", zuschussID));
                    }
                }
                return zuschüsse;
            }
        }

        /// <summary>
        /// The second argument is true only for suppliers, so the loader picks supplier or customer
        /// conditions.
        /// </summary>
        public List<KundenKondition> Kundenkonditionen
        {
            get
            {
                if (kundenkonditionen == null)
                {
                    kundenkonditionen = KundenKondition.KundenkonditionenLaden(ID, geschäftspartnerTyp.ID == GeschäftspartnerTyp.Lieferant.ID);
                }
                return kundenkonditionen;
            }
        }

        /// <summary>
        /// The linked partner is built by CreateGeschäftspartner(int), so it becomes a Kunde or
        /// Lieferant according to its own eTyp. This constructs a full second partner with its own
        /// row locker.
        /// </summary>
        public Geschäftspartner LieferungAn
        {
            get
            {
                if (lieferungAn == null && lieferungAnID.IsValidID())
                {
                    lieferungAn = CreateGeschäftspartner(lieferungAnID);
                }
                return lieferungAn;
            }
            set
            {
                lieferungAnID = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Lieferung an"), lieferungAn, value);
                lieferungAn = value;
            }
        }

        public Geschäftspartner ZahlungAn
        {
            get
            {
                if (zahlungAn == null && zahlungAnID.IsValidID())
                {
                    zahlungAn = CreateGeschäftspartner(zahlungAnID);
                }
                return zahlungAn;
            }
            set
            {
                zahlungAnID = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Zahlung an"), zahlungAn, value);
                zahlungAn = value;
            }
        }

        public Geschäftspartner RechnungAn
        {
            get
            {
                if (rechnungAn == null && rechnungAnID.IsValidID())
                {
                    rechnungAn = CreateGeschäftspartner(rechnungAnID);
                }
                return rechnungAn;
            }
            set
            {
                rechnungAnID = value.GetNullSafeID();
                History.OnUpdateValue(Sprachtools.Translate("Rechnung an"), rechnungAn, value);
                rechnungAn = value;
            }
        }

        /// <summary>
        /// Reading it runs KontaktLaden first. A value set before the first read is overwritten
        /// when that read loads the latest contact.
        /// </summary>
        public ZephirDate KontaktDate
        {
            get
            {
                KontaktLaden();
                return kontaktDate;
            }
            set => kontaktDate = value;
        }

        /// <summary>
        /// Delegates to PersonKonto, which may create and link an account when none is set.
        /// </summary>
        public ZephirDate DatumLtzUmsatz => PersonKonto.DatumLtzUmsatz;

        public ZephirDate MahnungDate
        {
            get => mahnungDate;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Datum letzte Mahnung"), mahnungDate, value);
                mahnungDate = value;
            }
        }

        /// <summary>
        /// A default value triggers the payment query. When the partner has no payments the value
        /// stays default, and the query runs again on each read.
        /// </summary>
        public ZephirDate ZahlungDate
        {
            get
            {
                if (zahlungDate == default(ZephirDate))
                {
                    LetzteZahlungWerteLaden();
                }
                return zahlungDate;
            }
        }

        /// <summary>
        /// The image is created by both constructors and by Load, so the property assumes one of
        /// them has run.
        /// </summary>
        public byte[] ImageData
        {
            get => image.ImageData;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Bild"), image.ImageData, value);
                image.ImageData = value;
            }
        }

        /// <summary>
        /// Builds a new list on every call, in the fixed order profit, VAT, trade tax.
        /// </summary>
        public List<bool> QStBefreiungsliste => new(new bool[] { qStGewinnBefreit, qStMwStBefreit, qStGwStBefreit });

        /**********************
        * Properties
        ************************/

        public bool Archiv
        {
            get => archiv;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Archiv"), archiv, value);
                archiv = value;
            }
        }

        public bool Auftragssperre
        {
            get => auftragssperre;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Auftragssperre"), auftragssperre, value);
                auftragssperre = value;
            }
        }

        public bool Deleted => deleted;

        public bool DirektLieferung
        {
            get => direktLieferung;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Direktlieferung"), direktLieferung, value);
                direktLieferung = value;
            }
        }

        /// <summary>
        /// Comes straight from the row locker, which Save checks before writing anything.
        /// </summary>
        public bool Editiermodus => rowLocker.Editiermodus;

        public bool InfoKreditlimit
        {
            get => infoKreditlimit;
            set => infoKreditlimit = value;
        }

        public bool IsNew => isnew;

        public bool IstKopie
        {
            get => istKopie;
            set => istKopie = value;
        }

        public bool KeinePreiseSpeichern
        {
            get => keinePreiseSpeichern;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Keine Preise speichern"), keinePreiseSpeichern, value);
                keinePreiseSpeichern = value;
            }
        }

        public bool RabattiertePreise
        {
            get => rabattiertePreise;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Keine Preise speichern"), rabattiertePreise, value);
                rabattiertePreise = value;
            }
        }

        public bool LeistungsempfängerDrucken
        {
            get => leistungsempfängerDrucken;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Leistungsempfänger drucken"), leistungsempfängerDrucken, value);
                leistungsempfängerDrucken = value;
            }
        }

        public bool Liefersperre
        {
            get => liefersperre;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Liefersperre"), liefersperre, value);
                liefersperre = value;
            }
        }

        public bool LiefersperreLimit
        {
            get => liefersperreLimit;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Liefersperrelimit"), liefersperreLimit, value);
                liefersperreLimit = value;
            }
        }

        public bool Mahnsperre
        {
            get => mahnsperre;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Mahnsperre"), mahnsperre, value);
                mahnsperre = value;
            }
        }

        public bool Modified => modified;

        public bool NurKomplettLieferung
        {
            get => nurKomplettLieferung;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Nur Komplettlieferung"), nurKomplettLieferung, value);
                nurKomplettLieferung = value;
            }
        }

        public bool QStGewinnBefreit
        {
            get => qStGewinnBefreit;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Befreiung Quellensteuer Gewinn"), qStGewinnBefreit, value);
                qStGewinnBefreit = value;
            }
        }

        public bool QStGwStBefreit
        {
            get => qStGwStBefreit;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Befreiung Quellensteuer Gewerbe"), qStGwStBefreit, value);
                qStGwStBefreit = value;
            }
        }

        public bool QStMwStBefreit
        {
            get => qStMwStBefreit;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Befreiung Quellensteuer Mehrwertsteuer"), qStMwStBefreit, value);
                qStMwStBefreit = value;
            }
        }

        public bool VDA_GemischtLabel
        {
            get => vdaGemischtLabel;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("VDA Gemischt Chargennummern"), vdaGemischtLabel, value);
                vdaGemischtLabel = value;
            }
        }

        public bool VDA4913_Zeilenumbruch
        {
            get => vdazeilenumbruch;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("VDA4913 Zeilenumruch"), vdazeilenumbruch, value);
                vdazeilenumbruch = value;
            }
        }

        /*******************
        * Buchhaltung
        ********************/
        public decimal LtzUmsatz => PersonKonto.LtzUmsatz;
        public decimal OffenePosten => PersonKonto.OffenePosten;
        public decimal Saldo2VorJahr => PersonKonto.Saldo2VorJahr;
        /// <summary>
        /// Removes the net turnover of the following period from PersonKonto.SaldoAktuell. For
        /// example, 1000 minus (300 Haben minus 100 Soll) gives 800.
        /// </summary>
        public decimal SaldoAktPeriode => PersonKonto.SaldoAktuell - (PersonKonto.UmsatzHabenFolgePeriode - PersonKonto.UmsatzSollFolgePeriode);
        /// <summary>
        /// Carry-forward plus this year's Haben minus Soll. For example, Vortrag 100, Haben 500 and
        /// Soll 200 give 400.
        /// </summary>
        public decimal SaldoAktuell => PersonKonto.Vortrag + (PersonKonto.UmsatzHabenJahr - PersonKonto.UmsatzSollJahr);
        /// <summary>
        /// The same calculation as SaldoAktuell, using the previous year's carry-forward and
        /// turnovers.
        /// </summary>
        public decimal SaldoVorJahr => PersonKonto.VortragVorJahr + (PersonKonto.UmsatzHabenVorJahr - PersonKonto.UmsatzSollVorJahr);
        public decimal UmsatzHabenAktPeriode => PersonKonto.UmsatzHabenAktPeriode;
        public decimal UmsatzHabenFolgePeriode => PersonKonto.UmsatzHabenFolgePeriode;
        public decimal UmsatzHabenGesamt => PersonKonto.UmsatzHabenGesamt;
        public decimal UmsatzHabenJahr => PersonKonto.UmsatzHabenJahr;
        public decimal UmsatzHabenLMVorJahr => PersonKonto.UmsatzHabenLMVorJahr;
        public decimal UmsatzHabenVorJahr => PersonKonto.UmsatzHabenVorJahr;
        public decimal UmsatzHabenVorPeriode => PersonKonto.UmsatzHabenVorPeriode;
        public decimal UmsatzSollAktPeriode => PersonKonto.UmsatzSollAktPeriode;
        public decimal UmsatzSollFolgePeriode => PersonKonto.UmsatzSollFolgePeriode;
        public decimal UmsatzSollGesamt => PersonKonto.UmsatzSollGesamt;
        public decimal UmsatzSollJahr => PersonKonto.UmsatzSollJahr;
        public decimal UmsatzSollLMVorJahr => PersonKonto.UmsatzSollLMVorJahr;
        public decimal UmsatzSollVorJahr => PersonKonto.UmsatzSollVorJahr;
        public decimal UmsatzSollVorPeriode => PersonKonto.UmsatzSollVorPeriode;
        public decimal Vortrag => PersonKonto.Vortrag;
        public decimal Vortrag2VorJahr => PersonKonto.Vortrag2VorJahr;
        public decimal VortragVorJahr => PersonKonto.VortragVorJahr;

        /// <summary>
        /// Converts the deadline text through IntCharToDays, so "2W" gives 14 and an unreadable
        /// text gives -1.
        /// </summary>
        public int AngebotsfristTage => IntCharToDays(Angebotsfrist);

        public int AnschriftID => anschriftID;

        public int AuftragsbestätigungsfristTage => IntCharToDays(Auftragsbestätigungsfrist);

        public int BetreuerID { get => betreuerid; set => betreuerid = value; }
        public int DatevNr { get => datevnr; set { History.OnUpdateValue(Sprachtools.Translate("DatevNr"), datevnr, value); datevnr = value; } }
        public int ID => id;
        /// <summary>
        /// Reading KontoID or KontoNr goes through PersonKonto and can therefore create a new
        /// account when none is linked.
        /// </summary>
        public int KontoID => PersonKonto.ID;
        public int KontoNr => PersonKonto.KontoNr;
        public int KostenStelleID { get => kostenstelleID; set => kostenstelleID = value; }
        public int KostenTraegerID { get => kostentraegerID; set => kostentraegerID = value; }
        public int LieferbedingungID { get => lieferbedingungID; set => lieferbedingungID = value; }
        public int LieferfristTage => IntCharToDays(Lieferzeit);

        public int LiefersperreAbMahnstufe
        {
            get => liefersperreabmahnstufe;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Liefersperre ab Mahnstufe"), liefersperreabmahnstufe, value);
                liefersperreabmahnstufe = value;
            }
        }

        public int MahnRhyt
        {
            get => mahnRhyt; set
            {
                History.OnUpdateValue(Sprachtools.Translate("Mahnrhythmus"), mahnRhyt, value);
                mahnRhyt = value;
            }
        }
        public int MahnStufeID
        {
            get => mahnStufeID;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Mahnstufe"), mahnStufeID, value);
                mahnStufeID = value;
            }
        }
        public int MTag1
        {
            get => mTag1;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Kulanztage 1. Mahnung"), mTag1, value);
                mTag1 = value;
            }
        }

        public int MTag2
        {
            get => mTag2;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Kulanztage 2. Mahnung"), mTag2, value);
                mTag2 = value;
            }
        }

        public int MTag3
        {
            get => mTag3;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Kulanztage 3. Mahnung"), mTag3, value);
                mTag3 = value;
            }
        }

        public int Nummer
        {
            get => nummer;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Nummer"), nummer, value);
                nummer = value;
            }
        }

        /// <summary>
        /// Logs only that the field changed, without the old or new value, and only when the value
        /// actually differs.
        /// </summary>
        public int Preisliste
        {
            get => preisliste;
            set
            {
                if (preisliste != value)
                {
                    History.LogFeldGeändertUnbekannt(Sprachtools.Translate("Preisliste"));
                }
                preisliste = value;
            }
        }

        public int TourID { get => tourID; set => tourID = value; }
        public int VerkaufsGebietID { get => verkaufsgebietID; set => verkaufsgebietID = value; }
        public int WaehrungID { get => waehrungID; set => waehrungID = value; }

        public string ABC
        {
            get => abc;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("ABC"), abc, value);
                abc = value;
            }
        }

        public string Angebotsfrist
        {
            get => angebotsfrist;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Angebotsfrist"), angebotsfrist, value);
                angebotsfrist = value;
            }
        }

        public string Auftragsbestätigungsfrist
        {
            get => auftragsbestätigungsfrist;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Auftragsbestätigungsfrist"), auftragsbestätigungsfrist, value);
                auftragsbestätigungsfrist = value;
            }
        }

        public string BuchungsText => PersonKonto.BuchungsText;
        public string EigeneNummer
        {
            get => eigenenummer;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Eigene Nummer bei Geschäftspartner"), eigenenummer, value);
                eigenenummer = value;
            }
        }

        public string Email
        {
            get => email;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("E-Mail"), email, value);
                email = value;
            }
        }

        public string FakturaNotizen
        {
            get => fakturanotizen;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Fakturanotizen"), fakturanotizen, value);
                fakturanotizen = value;
            }
        }

        public string Fax
        {
            get => fax;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Fax"), fax, value);
                fax = value;
            }
        }

        public string FaxVorw
        {
            get => faxvorw;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Faxvorwahl"), faxvorw, value);
                faxvorw = value;
            }
        }

        public string FirmBez1
        {
            get => firmbez1;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Firmenbezeichnung 1"), firmbez1, value);
                firmbez1 = value;
            }
        }
        public string FirmBez2
        {
            get => firmbez2;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Firmenbezeichnung 2"), firmbez2, value);
                firmbez2 = value;
            }
        }
        public string FirmBez3
        {
            get => firmbez3;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Firmenbezeichnung 3"), firmbez3, value);
                firmbez3 = value;
            }
        }
        /// <summary>
        /// Joins the three name parts with single spaces and skips empty ones. For example "A", ""
        /// and "C" give "A C".
        /// </summary>
        public string Firmenname => (FirmBez1 + (string.IsNullOrEmpty(FirmBez2) ? "" : " " + FirmBez2) + (string.IsNullOrEmpty(FirmBez3) ? "" : " " + FirmBez3)).Trim();

        /// <summary>
        /// The setter writes into the existing JSON object without loading first, so the first
        /// getter call afterwards replaces it with the stored contact type.
        /// </summary>
        public string Kontaktart
        {
            get
            {
                KontaktLaden();
                return kontaktart.GetString();
            }
            set => kontaktart.SetString(value);
        }

        public string Lieferzeit
        {
            get => lieferzeit;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Lieferzeit"), lieferzeit, value);
                lieferzeit = value;
            }
        }

        public string MatchCode
        {
            get => matchcode;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Matchcode"), matchcode, value);
                matchcode = value;
            }
        }

        public string Mobil
        {
            get => mobil;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Mobil"), mobil, value);
                mobil = value;
            }
        }

        public string MobilVorw
        {
            get => mobilvorw;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Mobilvorwahl"), mobilvorw, value);
                mobilvorw = value;
            }
        }

        public string Notizen
        {
            get => notizen;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Notizen"), notizen, value);
                notizen = value;
            }
        }

        public string Steuernummer
        {
            get => steuernummer;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Steuernummer"), steuernummer, value);
                steuernummer = value;
            }
        }

        public string Telefon
        {
            get => telefon;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Telefon"), telefon, value);
                telefon = value;
            }
        }

        public string TelefonVorw
        {
            get => telefonvorw;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Telefonvorwahl"), telefonvorw, value);
                telefonvorw = value;
            }
        }

        /// <summary>
        /// entfernt alle Punkte und Bindestriche
        /// max. 9 Stellen
        /// </summary>
        public string USTElektronischeRechnung
        {
            // For example "DE.123-456.789" becomes "DE123456789", 11 characters, and is cut to
            // "DE1234567".
            get
            {
                string ID = UST;
                ID = ID.Replace(".", "");
                ID = ID.Replace("-", "");
                if (ID.Length > 9)
                {
                    ID = ID.Substring(0, 9);
                }
                return ID;
            }
        }

        public string VdaDateiPrefix
        {
            get => vdadateiprefix;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("VDA4913 Dateiprefix"), vdadateiprefix, value);
                vdadateiprefix = value;
            }
        }

        public string VdaTransferOrdner
        {
            get => vdatransferordner;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("VDA-Transfer-/Archivordner"), vdatransferordner, value);
                vdatransferordner = value;
            }
        }

        /// <summary>
        /// The setter replaces the whole JSON object with one built from the text in the current
        /// user's language. VersandInfoJson exposes the serialized form that Save stores.
        /// </summary>
        public string VersandInfo
        {
            get => jsonversandinfo.GetString();
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Versandinfo"), jsonversandinfo.GetString(), value);
                jsonversandinfo = new ZJson(User.Current.IsoCode, value);
            }
        }
        public string VersandInfoJson => jsonversandinfo.JSON;

        /// <summary>
        /// Works like VersandInfo. Save writes VersicherungJson into aVersicherung.
        /// </summary>
        public string Versicherung
        {
            get => jsonversicherung.GetString();
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Versandversicherung"), jsonversicherung.GetString(), value);
                jsonversicherung = new ZJson(User.Current.IsoCode, value);
            }
        }

        public string VersicherungJson => jsonversicherung.JSON;

        public string Web
        {
            get => web;
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Website"), web, value);
                web = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns true when the partner's credit rating has no query date. Otherwise it returns
        /// whether that date plus KreditlimitJahre years is still on or after the database date;
        /// with 2 years, a query two years and one day old gives false.
        /// </summary>
        public bool AnfragedatumsPruefung(int Kundenid)
        {
            var res = DbConnection.Current.getSingleColumn_Raw("SELECT b.dateAnfragedatum FROM kunden AS k JOIN bonitaet AS b ON k.BoniID =b.BoniID WHERE k.KundenID = " + Kundenid.ToString());
            if (res.Count >= 1 && res[0] is not null && !string.IsNullOrEmpty(res[0].ToString()))
            {
                DateTime LetzteAnfrageDatum = (DateTime)res[0];
                DateTime AktuellesDatum = DbConnection.Current.GetDate();
                int Kreditlimitjahre = FiBuParameter.GetFibuParameter().KreditlimitJahre;
                return LetzteAnfrageDatum.AddYears(Kreditlimitjahre) >= AktuellesDatum;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Positions are deleted before the documents they belong to. Only the positions of offer
        /// and proforma documents are removed; the last statement deletes every einkaufbeleg row of
        /// this partner, which the positions of any other document refuse through their key.
        /// </summary>
        private void AngeboteLöschen()
        {

            // Collects the offer and proforma documents of this partner and deletes their order
            // positions one document at a time.
            foreach (IList gesper in dbConn.getmore("Select BelegID FROM Einkaufbeleg WHERE GeschaeftspartnerID=" + ID.ToString() + " AND (BelegTyp = " + ((int)BelegTyp.Angebot).ToString() + " OR BelegTyp =" + ((int)BelegTyp.ProformarechnungVK).ToString() + ")"))
            {
                dbConn.nonquery("delete FROM BestellungartikelPositionen WHERE BestellungID =" + ((int)gesper[0]).ToString());
            }


            dbConn.nonquery("Delete FROM Einkaufbeleg WHERE GeschaeftspartnerID=" + ID.ToString());
        }
        /// <summary>
        /// The locker is tied to this partner's kunden row through kundenID, so ID must already be
        /// set.
        /// </summary>
        private DataRowLocker CreateDataRowLocker()
        {
            return new DataRowLocker(User.Current, "kunden", "kundenID", ID);
        }

        /// <summary>
        /// This variant also passes the VersionHash read from the row. Load uses it when asked to
        /// initialise the locker.
        /// </summary>
        private DataRowLocker CreateDataRowLocker(ulong VersionHash)
        {
            Trace.WriteLine("++++ AUTO-DR-Logger");
            return new DataRowLocker(User.Current, "kunden", "kundenID", ID, VersionHash);
        }

        /// <summary>
        /// Deletes the partner with its contact persons, address, credit rating, cards, bank data
        /// and history in one transaction. Afterwards Deleted is true and Modified is false.
        /// </summary>
        public void Delete()
        {
            // Runs before the already-deleted check and before the transaction begins, so it is
            // neither blocked by that check nor rolled back on failure.
            VDAhelper.Unmaster(this);
            if (Deleted)
            {
                throw new ApplicationException(Sprachtools.Translate("{0} bereits gelöscht!", geschäftspartnerTyp.Bezeichnung));
            }
            // The partner is put into edit mode before anything is removed.
            QueryEditmode();
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // Offers are removed only for prospects or partners without order-type documents.
                // Otherwise the document rows remain and the row delete can fail on their
                // reference.
                if (status == GeschäftspartnerStatus.Interessent || !HatAufträge())
                {
                    // wir müssen die Angebote löschen, damit die Position auf jedenfall gelöscht werden kann
                    AngeboteLöschen();
                }
                // Re-reads Count on each pass and always deletes the first entry until the list
                // reports no more contacts.
                while (Ansprechpartner.Count != 0)
                {
                    Ansprechpartner[0].Delete();
                }
                // The static Delete detaches contacts and appointments, removes the kunden row and
                // the account, and refuses the default partners.
                Delete(ID);
                // An address that is still referenced elsewhere raises a constraint error, which
                // is ignored so that the partner deletion continues.
                try
                {
                    Anschrift.Delete();
                }
                catch (ZephirConstraintException)
                {
                }
                Bonitaet.Delete();
                Kreditkarten.Delete();
                Bankverbindungen.Delete();
                History.Delete();
                dbConn.Commit_OBSOLETE();
                deleted = true;
                modified = false;
            }
            catch (ZephirConstraintException)
            {
                dbConn.Rollback_OBSOLETE();
                if (Lieferantenkatalog.GetLieferantenartikelIDs(ID).Length != 0)
                {
                    throw new ApplicationException(Sprachtools.Translate("Der {0} konnte nicht gelöscht werden, da sich noch Katalogartikel auf ihn beziehen.", geschäftspartnerTyp.Bezeichnung));
                }
                throw new ApplicationException(Sprachtools.Translate("Der {0} konnte nicht gelöscht werden, da er noch verwendet wird.", geschäftspartnerTyp.Bezeichnung));
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Two instances are equal when they stand for the same row ID, whatever their loaded field
        /// values.
        /// </summary>
        public override bool Equals(object Obj)
        {
            return Obj is Geschäftspartner gp && (gp.ID == ID);
        }

        /// <summary>
        /// Creates an account when kontoID is 0 and then writes KontoID and the new status in one
        /// transaction. The status is written only to the row, not to the status field.
        /// </summary>
        public void GeschäftpartnerTypWandeln(GeschäftspartnerStatus Status)
        {
            try
            {
                if (kontoID == 0)
                {
                    personKonto = new PersonKonto(geschäftspartnerTyp == GeschäftspartnerTyp.Kunde ? KontoArt.Kunde : KontoArt.Lieferant);
                    kontoID = personKonto.ID;
                }
                dbConn.BeginTransaction_OBSOLETE();
                dbConn.UpdateValues("kunden", "KundenID=" + id.ToString(), new Parameter("KontoID", DbConnection.NullsafeInt(kontoID)), new Parameter("eStatus", (int)Status));

                dbConn.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Counts every document row of this partner, whatever its type, and returns 0 when there
        /// is no connection.
        /// </summary>
        public int GetAnzahlBelege()
        {
            if (dbConn is not null)
            {
                return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM einkaufbeleg WHERE GeschaeftspartnerID=" + id.ToString()));
            }
            return 0;
        }

        /// <summary>
        /// Counts contacts whose participant is this ID as either customer/prospect or
        /// supplier/manufacturer.
        /// </summary>
        public int GetAnzahlKontakte()
        {
            if (dbConn is not null)
            {
                return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM kontakte WHERE (eTeilnehmerTyp=" + TeilnehmerTyp.KundeInteressent.ID.ToString() + " OR eTeilnehmerTyp=" + TeilnehmerTyp.LieferantHersteller.ID.ToString() + ") AND TeilnehmerID=" + ID.ToString()));
            }
            return 0;
        }

        /// <summary>
        /// Counts only appointments that have a date and are neither done nor deleted.
        /// </summary>
        public int GetAnzahlTermine()
        {
            if (dbConn is not null)
            {
                return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM termine WHERE dateDatum IS NOT NULL  AND bErledigt=0 AND bDeleted=0 AND (eTeilnehmerTyp=" + TeilnehmerTyp.KundeInteressent.ID.ToString() + " OR eTeilnehmerTyp=" + TeilnehmerTyp.LieferantHersteller.ID.ToString() + ") AND TeilnehmerID=" + ID.ToString()));
            }
            return 0;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// True when at least one document of type order, goods-receipt minus correction, inverted
        /// credit note or inverted order exists.
        /// </summary>
        public bool HatAufträge()
        {
            if (dbConn is null)
            {
                return false;
            }
            return Convert.ToInt32(dbConn.getScalar("SELECT COUNT(*) FROM einkaufbeleg WHERE GeschaeftspartnerID=" + ID.ToString() + " AND BelegTyp IN(" + ((int)BelegTyp.Auftrag).ToString() + "," + ((int)BelegTyp.WareneingangskorrekturMinus).ToString() + "," + ((int)BelegTyp.InvertedGutschrift).ToString() + "," + ((int)BelegTyp.InvertedAuftrag).ToString() + ")")) > 0;
        }

        /// <summary>
        /// Reads the newest contact by date and then time, at most one row. Without a contact, all
        /// four fields are reset to empty values, and the flag stops any repeat query.
        /// </summary>
        private void KontaktLaden()
        {
            if (kontaktGeladen)
            {
                return;
            }
            using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT a.akontaktart,k.dateDatum FROM kontaktart a, kontakte k " +
                " WHERE (eTeilnehmerTyp = " + TeilnehmerTyp.KundeInteressent.ID.ToString() + " OR eTeilnehmerTyp = " + TeilnehmerTyp.LieferantHersteller.ID.ToString() + ") " +
                "AND TeilnehmerID=" + ID.ToString() + " AND k.kontaktartid=a.kontaktartid  ORDER BY k.datedatum DESC,k.dateuhrzeit DESC LIMIT 1"))
            {
                if (dr.Read())
                {
                    kontaktart = new ZJson(User.Current.IsoCode, dr.GetString("akontaktart"));
                    kontaktDate = dr.GetZephirDate("dateDatum");
                    letzteKontakte = dr.GetZephirDate("dateDatum");
                    letztekontaktart = new ZJson(User.Current.IsoCode, dr.GetString("akontaktart"));
                }
                else
                {
                    kontaktart = new ZJson(User.Current.IsoCode);
                    kontaktDate = null;
                    letzteKontakte = null;
                    letztekontaktart = new ZJson(User.Current.IsoCode);
                }
            }
            kontaktGeladen = true;
        }

        /// <summary>
        /// First rejects when ZusatzWert minus open items alone exceeds the limit, then adds the
        /// unbooked remainder. For example, an addition of 1000, open items of 300, an unbooked
        /// remainder of 1500 and a limit of 2000 give 2200, so the result is false.
        /// </summary>
        public bool KreditAusreichend(decimal ZusatzWert)
        {
            if (ZusatzWert - OffenePosten > Bonitaet.Kreditlimit)
            {
                return false;
            }

            decimal OPs = ZusatzWert - OffenePosten + LoadRechnungsrestNichtgebucht(out _);
            int krdt = FiBuParameter.GetFibuParameter().KreditlimitJahre;
            decimal krlimit = Bonitaet.Kreditlimit;

            return OPs <= krlimit;
        }

        public void LeaveEditmode()
        {
            rowLocker.LeaveEditmode();
        }

        /// <summary>
        /// The inner query orders this partner's documents newest first, and the outer query groups
        /// by type, returning one row per type. Only offer, order and outgoing invoice rows are
        /// kept; other types pass through the switch unused.
        /// </summary>
        private LetzteWerte LetzteBelegeWerteLaden()
        {
            LetzteWerte res = new();
            using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM (SELECT BelegTyp,fpGesamtwert,dateAusgang FROM einkaufbeleg WHERE GeschaeftspartnerID=? ORDER BY dateAusgang DESC LIMIT " + ulong.MaxValue.ToString() + ") AS eb GROUP BY belegtyp", new Parameter("GeschaeftspartnerID", ID)))
            {
                while (dr.Read())
                {
                    ZephirDate dat = dr.GetZephirDate("dateAusgang");
                    decimal wert = dr.GetDecimal("fpGesamtwert");
                    BelegTyp typ = (BelegTyp)dr.GetInt32("Belegtyp");

                    switch (typ)
                    {
                        case BelegTyp.Angebot:
                            res.AngebotDate = dat;
                            res.AngebotWert = wert;
                            break;

                        case BelegTyp.Auftrag:
                            res.AuftragDate = dat;
                            res.AuftragWert = wert;
                            break;

                        case BelegTyp.Ausgangsrechnung:
                            res.RechnungDate = dat;
                            res.RechnungWert = wert;
                            break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Walks from booking to payment, payment position, open-item assignment and open item to
        /// the partner row, then keeps the newest booking date. When nothing is found the field
        /// stays default.
        /// </summary>
        private void LetzteZahlungWerteLaden()
        {
            using (IDataReaderEx dr = dbConn.getResultReaderEx(@"SELECT b.dateBelegDatum
						FROM buchung b 
						LEFT JOIN zahlung z on z.buchungid=b.buchungid OR z.zahlungid=b.zahlungid
						LEFT JOIN zahlungsposition zp on zp.zahlungid=z.zahlungid 
						LEFT JOIN opzahlungzuordnung oz on oz.zahlungspositionid= zp.zahlungspositionid
						LEFT JOIN offene_posten op on op.opid=oz.opid 
						LEFT JOIN kunden k on k.kundenid = op.kundenid 
						WHERE k.KundenID=" + ID.ToString() + " ORDER BY b.dateBelegDatum DESC LIMIT 1"))
            {
                while (dr.Read())
                {
                    zahlungDate = dr.GetZephirDate("dateBelegDatum");
                }
            }
        }

        /// <summary>
        /// Reads the row's type first, then loads without touching the row locker. An unknown ID
        /// raises a translated error.
        /// </summary>
        public void Load(int KundenID)
        {
            using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT eTyp FROM kunden WHERE KundenID=" + KundenID.ToString()))
            {
                if (!dr.Read())
                {
                    throw new ApplicationException(Sprachtools.Translate("Der Geschäftspartner konnte nicht gefunden werden"));
                }
                Load(KundenID, false, GeschäftspartnerTyp.GetByID(dr.GetInt32("eTyp")));
            }
        }

        public void Load(int KundenID, GeschäftspartnerTyp Gtyp)
        {
            Load(KundenID, false, Gtyp);
        }

        /// <summary>
        /// Fills every field from the row. History stays disabled throughout, so the field
        /// assignments and the three deadline setters at the end leave no entries.
        /// </summary>
        protected void Load(int KundenID, bool InitDataRowLocker, GeschäftspartnerTyp Gtyp)
        {
            History.Enabled = false;

            int lieferzeitID;
            int angebotsfristID;
            int auftragsbestätigungs_fristID;
            // A null Gtyp omits the type filter. Otherwise a row of another type is reported as
            // not found.
            using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM kunden WHERE KundenID=" + KundenID.ToString() + (Gtyp != null ? " AND eTyp=" + ((int)Gtyp).ToString() : "")))
            {

                if (!dr.Read())
                {
                    throw new ApplicationException(Sprachtools.Translate("Der {0} konnte nicht gefunden werden", geschäftspartnerTyp.Bezeichnung));
                }

                // Only this path replaces the row locker, built from the row's current
                // VersionHash.
                if (InitDataRowLocker)
                {
                    rowLocker = CreateDataRowLocker(Convert.ToUInt64(dr.GetInt64("VersionHash")));
                }

                nummer = dr.GetInt32("Nummer");

                firmbez1 = (string)dr["aFirm1"];
                firmbez2 = (string)dr["aFirm2"];
                firmbez3 = (string)dr["aFirm3"];
                status = GeschäftspartnerStatus.GetByID(dr.GetInt32("eStatus"));
                geschäftspartnerTyp = GeschäftspartnerTyp.GetByID(dr.GetInt32("eTyp"));
                lieferantenTyp = LieferantenTyp.GetByID(dr.GetInt32("eLieferantenTyp"));
                // NULL foreign keys become 0 through GetNullsafeInt, and the properties then
                // decide with IsValidID whether to load anything.
                kontoID = dr.GetNullsafeInt("kontoID", 0);
                stSchlID = dr.GetNullsafeInt("StSchlID", 0);
                zuschussID = dr.GetNullsafeInt("kundenzuschussID", 0);
                datevnr = int.Parse(dr["DatevNr"].ToString());
                matchcode = dr.GetString("aMatchCode");
                web = dr.GetString("aWeb");
                telefon = dr.GetString("aTelefon");
                telefonvorw = dr.GetString("aTelefonVorw");
                fax = dr.GetString("aFax");
                faxvorw = dr.GetString("aFaxVorw");
                mobil = dr.GetString("aMobil");
                mobilvorw = dr.GetString("aMobilVorw");
                email = dr.GetString("aEmail");
                abc = dr.GetString("aAbc");
                notizen = dr.GetString("aNotizen");
                eigenenummer = dr.GetString("aEigeneNummer");
                anschriftID = dr.GetNullsafeInt("AnschriftID", 0);
                transArtID = dr.GetNullsafeInt("TransportartID", 0);
                betreuerid = dr.GetNullsafeInt("BetreuerID", 0);
                verkaufsgebietID = dr.GetNullsafeInt("VerkaufsgebietID", 0);
                preisliste = dr.GetInt32("preisliste");
                lieferbedingungID = DbConnection.DBToInt(dr["LieferbedingungID"]);
                tourID = DbConnection.DBToInt(dr["TourID"]);

                zahlungsArt = ZahlungsArt.GetByID(dr.GetInt32("eZahlungsart"));
                steuerregelung = Steuerregelung.GetByID(dr.GetNullsafeInt("eSteuerregelung", 0));
                steuerzahlerTyp = SteuerzahlerTyp.GetByID(dr.GetNullsafeInt("eSteuerzahlerTyp", 0));
                uStIDArt = UmsatzsteuerIDArt.GetByID(dr.GetInt32("eUStIDArt"));
                steuerNrArt = SteuerNrArt.GetByID(dr.GetInt32("eSteuerNrArt"));
                qStGewinnBefreit = dr.GetBoolean("bQStGewinnBefreit");
                qStMwStBefreit = dr.GetBoolean("bQStMwStBefreit");
                qStGwStBefreit = dr.GetBoolean("bQStGwStBefreit");
                rechnungsschnelldruckart = RechnungsSchnelldruck.GetByID(dr.GetInt32("eRechnungsSchnelldruck"));
                lieferzeitID = dr.GetInt32("Lieferzeit");
                angebotsfristID = dr.GetInt32("Angebotsfrist");
                auftragsbestätigungs_fristID = dr.GetInt32("Auftragsbestaetigungsfrist");
                waehrungID = dr.GetInt32("waehrungID");
                vdadateiprefix = dr.GetNullsafeString("aVDADateiPrefix");
                vdatransferordner = dr.GetNullsafeString("aVDATransferOrdner");

                // A row without a valid currency falls back to the currency of the current client.
                if (!WaehrungID.IsValidID())
                {
                    waehrungID = Mandant.Current.WährungID;
                }

                bankverbindungenID = DbConnection.DBToInt(dr["BankverbindungenID"]);
                KreditkartenID = DbConnection.DBToInt(dr["KreditkartenID"]);
                zahlungsbedingungID = dr.GetNullsafeInt("ZBedID", 0);
                UST = dr["UST"].ToString();
                WirtschaftsID = dr.GetNullsafeString("aWirtschaftsID");

                mwStBerechungsart = MwStBerechungsart.GetByID(dr.GetInt32("eMehrwertsteuerBerechnungsart"));
                steuernummer = dr["aSteuerNr"].ToString();

                kostenstelleID = dr.GetNullsafeInt("KstStID", 0);
                kostentraegerID = dr.GetNullsafeInt("KstTraeID", 0);
                boniID = dr.GetNullsafeInt("BoniID", 0);
                mahnStufeID = dr.GetNullsafeInt("MahnStufeID", 0);
                liefersperreabmahnstufe = dr.GetNullsafeInt("LieferMahnSt", 0);
                mahnungDate = dr.GetZephirDate("dateLtzMahnung");
                mTag1 = dr.GetInt32("Kulanztage1");
                mTag2 = dr.GetInt32("Kulanztage2");
                mTag3 = dr.GetInt32("Kulanztage3");
                mahnRhyt = dr.GetInt32("MahnRhythmus");
                auftragssperre = dr.GetBoolean("bAuftragssperre");
                liefersperre = dr.GetBoolean("bLiefersperre");
                liefersperreLimit = dr.GetBoolean("bLiefersperreLimit");
                mahnsperre = dr.GetBoolean("bMahnsperre");
                fakturanotizen = dr["aFakturaNotizen"].ToString();
                nurKomplettLieferung = dr.GetBoolean("bNurKomplettLieferung");
                direktLieferung = dr.GetBoolean("bDirektLieferung");
                jsonversandinfo = new ZJson(User.Current.IsoCode, dr.GetString("aVersandinfo"));
                jsonversicherung = new ZJson(User.Current.IsoCode, dr.GetString("aVersicherung"));

                lieferungAnID = dr.GetNullsafeInt("LieferungAnID", 0);
                zahlungAnID = dr.GetNullsafeInt("ZahlungAnID", 0);
                rechnungAnID = dr.GetNullsafeInt("RechnungGeschaeftspartnerID", 0);

                // The column is a bit field: bit 0 is KeinePreiseSpeichern and bit 1 is
                // LeistungsempfängerDrucken. For example, 3 sets both and 2 sets only the second.
                int sonderoptionsencodierung = dr.GetInt32("bKeinePreiseSpeichern");
                keinePreiseSpeichern = (sonderoptionsencodierung & 1) == 1;
                leistungsempfängerDrucken = (sonderoptionsencodierung & 0b000010) == 0b000010;

                archiv = dr.GetBoolean("bArchiv");
                vdazeilenumbruch = dr.GetBoolean("bVDA4913Einstellung");
                vdaGemischtLabel = dr.GetBoolean("bVDAGemischt");
                rabattiertePreise = dr.GetBoolean("bRabattiertePreise");

                //Nicht jeder Datensatz braucht einen SEPA - Mandat, deshalb wird nur für Kunden ein Datensatz geladen
                if (Gtyp == GeschäftspartnerTyp.Kunde)
                {
                    sepamandat = new SepaMandate(this, User.Current);
                }

            }

            // The three deadline IDs are resolved to their texts in the tage table. A shared ID is
            // queried only once, for example when Lieferzeit and Angebotsfrist both point to ID 5.
            string untertext = "SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " aTagValue FROM tage WHERE TagID=";
            SortedList<int, string> res = new();

            // ID -1 maps to "0" without a query.
            res.Add(-1, "0");

            if (!res.ContainsKey(lieferzeitID))
            {
                res.Add(lieferzeitID, dbConn.gettext(untertext + lieferzeitID.ToString()));
            }

            if (!res.ContainsKey(angebotsfristID))
            {
                res.Add(angebotsfristID, dbConn.gettext(untertext + angebotsfristID.ToString()));
            }

            if (!res.ContainsKey(auftragsbestätigungs_fristID))
            {
                res.Add(auftragsbestätigungs_fristID, dbConn.gettext(untertext + auftragsbestätigungs_fristID.ToString()));
            }

            // These assignments go through the setters, which is why History is enabled again only
            // after them.
            Lieferzeit = res[lieferzeitID];
            Angebotsfrist = res[angebotsfristID];
            Auftragsbestätigungsfrist = res[auftragsbestätigungs_fristID];

            // The image is reloaded for this ID each time Load runs.
            image = new GeschäftspartnerImage(ID);
            History.Enabled = true;
        }

        /// <summary>
        /// Returns the amount the partner owes that has not been booked yet. It first tries the
        /// temporary credit-rating table; when that fails or throws, the amount is summed from the
        /// individual queries below and RestLimits comes back empty.
        /// </summary>
        public decimal LoadRechnungsrestNichtgebucht(out List<RestLimit> RestLimits)
        {
            object res;
            decimal var;
            try
            {
                TMPBonitaetOPsTable bop = new TMPBonitaetOPsTable("bop")
                {
                    opmode = OpMode.Query
                };
                // When the table is built for this partner, its single remainder column is the
                // result.
                if (bop.Create_W2(dbConn, "KundenID=" + id.ToString(), " AND eb.GeschaeftspartnerID=" + id.ToString() + " ", out RestLimits))
                {

                    dbConn.EnableExceptions();
                    return Convert.ToDecimal(dbConn.getScalar("SELECT " + bop.RestGesamtpreis.ColumnName + " FROM " + bop.TableName));
                }
            }
            catch { }

            // Fallback sum: unbooked unpaid invoices, minus unbooked unpaid own credit notes, plus
            // the uninvoiced share of delivery notes, plus open proforma amounts.
            RestLimits = new List<RestLimit>();

            //Ausgangsrechnungen
            res = dbConn.getScalar("SELECT SUM(fpGesamtwert+fpSteuerBetrag-IFNULL(fpBezahlt,0)) FROM einkaufbeleg WHERE BelegTyp=" + ((int)BelegTyp.Ausgangsrechnung).ToString() + " AND bVerbucht=0 AND bBezahlt=0 AND GeschaeftspartnerID=" + ID.ToString());
            var = Convert.ToDecimal(res);

            //Eigene Gutschriften (Diese reduzieren Debitoren - Kredit)
            res = dbConn.getScalar("SELECT SUM(fpGesamtwert+fpSteuerBetrag-IFNULL(fpBezahlt,0)) FROM einkaufbeleg WHERE BelegTyp=" + ((int)BelegTyp.GutschriftVK).ToString() + " AND bVerbucht=0 AND bBezahlt=0 AND GeschaeftspartnerID=" + ID.ToString());
            var -= Convert.ToDecimal(res);

            //echt nicht schön, aber in die Bonitätstabelle läßt sich der String nicht einbinden
            res = dbConn.getScalar("SELECT SUM(eap.fpgesamtpreis*(1-0.01*eb.fpRabatt)*(1+0.01*eb.fpEnergieZuschlag)*IF(eb.eBruttoNetto=1 AND s.fpsteuersatz<>0,1+0.01*s.fpsteuersatz,1)*(eap.fpMenge-eap.fpInRechnung)/eap.fpMenge) AS fpSum FROM einkaufbeleg eb JOIN einkaufartikelpositionen eap ON eap.BelegID=eb.BelegID AND eap.fpMenge>0 AND eb.bRechnungErhalten=0 AND eb.BelegTyp="
                + ((int)BelegTyp.Lieferschein).ToString() + " AND eb.GeschaeftspartnerID=" + ID.ToString() + " AND eap.fpInRechnung<>eap.fpMenge " + " JOIN bestellungartikelpositionen bap ON bap.BestellungartikelpositionenID=eap.BestellungartikelpositionenID LEFT JOIN steuerschluessel s ON s.SteuerschluesselID=bap.SteuerschluesselID WHERE eap.bRetourePos=0 AND eap.fpMenge<>0");
            // Each delivery-note position adds price times (1 − discount %) times (1 + energy
            // surcharge %), times the tax factor for gross documents, times the uninvoiced share.
            // For example, 100 with 10 % discount, net, quantity 4 and 1 invoiced gives 90 × 3/4 =
            // 67.5.
            var += Convert.ToDecimal(res);

            //Proformarechnungen
            res = dbConn.getScalar(" SELECT SUM(fpProformarechnungsbetrag-IFNULL(fpBezahlt,0)) FROM einkaufbeleg WHERE GeschaeftspartnerID=" + ID.ToString() + " AND BelegTyp=" + ((int)BelegTyp.ProformarechnungVK).ToString() + " GROUP BY GeschaeftspartnerID");
            var += Convert.ToDecimal(res);
            return var;
        }

        /// <summary>
        /// A partner that was never saved already has a row, because the creating constructor
        /// inserted it, so discarding deletes that row.
        /// </summary>
        public void Discard()
        {
            LeaveEditmode();
            if (isnew)
            {
                Delete();
            }
            modified = false;
        }

        public void ResetAnsprechpartner()
        {
            ansprechpartnerList = null;
        }

        /// <summary>
        /// Saves with history, which also refreshes the day counts of the deadline rows in tage.
        /// </summary>
        public void Save()
        {
            Save(true);
        }

        /// <summary>
        /// Writes all fields and dependent objects in one transaction. It requires edit mode, and
        /// on any error it rolls back and rethrows.
        /// </summary>
        private void Save(bool SaveHistory)
        {
            if (!Editiermodus)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Der {0} kann nicht gespeichert werden, da er nicht im Bearbeitungsmodus ist.", geschäftspartnerTyp));
            }

            try
            {
                // Passes when there are no bank connections at all. Otherwise at least one of them
                // must be marked Standard.
                bool standardVorhanden = Bankverbindungen?.DataTable?.Tabelle is null || Bankverbindungen.DataTable.Tabelle.Count == 0;
                foreach (Bankverbindung dr in Bankverbindungen)
                {
                    if (dr.Standard)
                    {
                        standardVorhanden = true;
                        break;
                    }
                }

                if (!standardVorhanden)
                {
                    throw new ZephirIllegalOperationException(Sprachtools.Translate("Der {0} kann nicht gespeichert werden, da er keine Standardbankverbindung vorhanden ist.", geschäftspartnerTyp));
                }

                dbConn.BeginTransaction_OBSOLETE();
                // Maps each deadline text back to its tage ID; when getScalar returns null,
                // Convert.ToInt32 yields 0. Texts equal to Angebotsfrist reuse its ID, so "2W" in
                // both needs one lookup.
                int angebotsFristID = Convert.ToInt32(dbConn.getScalar("SELECT TagID FROM tage WHERE aTagValue=" + DbTools.ValueToDBValue(Angebotsfrist)));
                int lieferzeitFristID = Angebotsfrist == Lieferzeit ? angebotsFristID : Convert.ToInt32(dbConn.getScalar("SELECT TagID FROM tage WHERE aTagValue=" + DbTools.ValueToDBValue(Lieferzeit)));
                int auftragsbestätigungsFristID = Angebotsfrist == Auftragsbestätigungsfrist ? angebotsFristID : Convert.ToInt32(dbConn.getScalar("SELECT TagID FROM tage WHERE aTagValue=" + DbTools.ValueToDBValue(Auftragsbestätigungsfrist)));
                // Only a save with history updates the stored day count, for example "2W" writes
                // 14. The confirmation deadline is updated only when its ID differs from both
                // other IDs.
                if (SaveHistory)
                {
                    dbConn.nonquery("UPDATE tage SET Tag=" + IntCharToDays(Angebotsfrist).ToString() + " WHERE TagID=" + angebotsFristID.ToString());
                    if (angebotsFristID != lieferzeitFristID)
                    {
                        dbConn.nonquery("UPDATE tage SET Tag=" + IntCharToDays(Lieferzeit).ToString() + " WHERE TagID=" + lieferzeitFristID.ToString());
                    }

                    if (angebotsFristID != auftragsbestätigungsFristID && auftragsbestätigungsFristID != lieferzeitFristID)
                    {
                        dbConn.nonquery("UPDATE tage SET Tag=" + IntCharToDays(Auftragsbestätigungsfrist).ToString() + " WHERE TagID=" + auftragsbestätigungsFristID.ToString());
                    }
                }
                // The dependent objects are saved before the row update so that their IDs, such as
                // Bonitaet.BonitaetID, are current when written.
                Bankverbindungen.Save();
                Kreditkarten.Save();
                Anschrift.Save();
                Bonitaet.Save();
                // Encodes the two flags back into the bit field that Load decodes. For example,
                // only LeistungsempfängerDrucken set gives 2.
                int sonderoptionsencodierung = (keinePreiseSpeichern ? 0b000001 : 0b000000) | (leistungsempfängerDrucken ? 0b000010 : 0b000000);

                // A bank connection set may belong to one partner only. Finding it on another row
                // aborts the save and rolls back the saves above.
                if (bankverbindungenID.IsValidID())
                {
                    string sql = $"SELECT BankverbindungenID FROM kunden WHERE BankverbindungenID={bankverbindungenID} AND kundenID <> {ID}";
                    int Count = dbConn.getSingleColumn_Int32(sql).Count;
                    if (Count > 0)
                    {
                        throw new ZephirIllegalOperationException(Sprachtools.Translate("Die Bankverbindung ist bereits einem anderen Geschäftspartner zugeordnet."));
                    }
                }
                // Most values come through the properties, which can lazily load or create
                // Anschrift, Zahlungsbedingung, Bankverbindungen and Kreditkarten during the save.
                dbConn.UpdateValues("kunden", "KundenID=" + ID.ToString(),
                    new Parameter("aEigeneNummer", EigeneNummer),
                    new Parameter("kontoID", DbConnection.NullsafeInt(kontoID)),
                    new Parameter("kundenzuschussID", DbConnection.NullsafeInt(zuschussID)),
                    new Parameter("StSchlID", DbConnection.NullsafeInt(stSchlID)),
                    new Parameter("eLieferantenTyp", (int)LieferantenTyp),
                    new Parameter("BoniID", Bonitaet.BonitaetID),
                    new Parameter("aFirm1", FirmBez1),
                    new Parameter("aFirm2", FirmBez2),
                    new Parameter("aFirm3", FirmBez3),
                    new Parameter("eStatus", (int)Status),
                    new Parameter("nummer", nummer),
                    new Parameter("Kulanztage1", MTag1),
                    new Parameter("Kulanztage2", MTag2),
                    new Parameter("Kulanztage3", MTag3),
                    new Parameter("bMahnsperre", Mahnsperre),
                    new Parameter("MahnRhythmus", MahnRhyt),
                    new Parameter("bAuftragssperre", Auftragssperre),
                    new Parameter("aFakturaNotizen", FakturaNotizen),
                    new Parameter("eMehrwertsteuerBerechnungsart", MwStBerechungsart),
                    new Parameter("bLiefersperreLimit", LiefersperreLimit),
                    new Parameter("bLiefersperre", Liefersperre),
                    new Parameter("aTelefon", Telefon),
                    new Parameter("aTelefonVorw", TelefonVorw),
                    new Parameter("aFax", Fax),
                    new Parameter("aFaxVorw", FaxVorw),
                    new Parameter("aMobil", Mobil),
                    new Parameter("aMobilVorw", MobilVorw),
                    new Parameter("aEmail", Email),
                    new Parameter("aWeb", Web),
                    new Parameter("aSteuernr", Steuernummer),
                    new Parameter("aMatchcode", MatchCode),
                    new Parameter("aNotizen", Notizen),
                    new Parameter("UST", UST),
                    new Parameter("aWirtschaftsID", DbConnection.NullsafeString(WirtschaftsID)),
                    new Parameter("WaehrungID", DbConnection.NullsafeInt(WaehrungID)),
                    new Parameter("DatevNr", datevnr),
                    new Parameter("Preisliste", preisliste),
                    new Parameter("BetreuerID", DbConnection.NullsafeInt(BetreuerID)),
                    new Parameter("Angebotsfrist", angebotsFristID),
                    new Parameter("Auftragsbestaetigungsfrist", auftragsbestätigungsFristID),
                    new Parameter("AnschriftID", Anschrift),
                    new Parameter("BankverbindungenID", DbConnection.NullsafeInt(Bankverbindungen.ID)),
                    new Parameter("KreditKartenID", DbConnection.NullsafeInt(Kreditkarten.KreditkartenID)),
                    new Parameter("KStStID", DbConnection.NullsafeInt(KostenStelleID)),
                    new Parameter("KStTraeID", DbConnection.NullsafeInt(KostenTraegerID)),
                    new Parameter("VerkaufsgebietID", DbConnection.NullsafeInt(VerkaufsGebietID)),
                    new Parameter("LieferMahnSt", LiefersperreAbMahnstufe),
                    new Parameter("ZBedID", Zahlungsbedingung),
                    new Parameter("eZahlungsart", (int)ZahlungsArt),
                    new Parameter("eSteuerregelung", (int)Steuerregelung),
                    new Parameter("eSteuerzahlerTyp", (int)SteuerzahlerTyp),
                    new Parameter("eUStIDArt", (int)UStIDArt),
                    new Parameter("eSteuerNrArt", (int)SteuerNrArt),
                    new Parameter("eRechnungsSchnelldruck", (int)Rechnungsschnelldruckart),
                    new Parameter("bQStGewinnBefreit", QStGewinnBefreit),
                    new Parameter("bQStMwStBefreit", QStMwStBefreit),
                    new Parameter("bQStGwStBefreit", QStGwStBefreit),
                    new Parameter("bNurKomplettLieferung", nurKomplettLieferung),
                    new Parameter("bDirektLieferung", direktLieferung),
                    new Parameter("aVersandinfo", jsonversandinfo.JSON),
                    new Parameter("aVersicherung", jsonversicherung.JSON),
                    new Parameter("Lieferzeit", lieferzeitFristID),
                    new Parameter("TourID", DbConnection.NullsafeInt(TourID)),
                    new Parameter("LieferungAnID", DbConnection.NullsafeInt(lieferungAnID)),
                    new Parameter("ZahlungAnID", DbConnection.NullsafeInt(zahlungAnID)),
                    new Parameter("RechnungGeschaeftspartnerID", DbConnection.NullsafeInt(rechnungAnID)),
                    new Parameter("LieferbedingungID", DbConnection.NullsafeInt(lieferbedingungID)),
                    new Parameter("TransportartID", DbConnection.NullsafeInt(transArtID)),
                    new Parameter("aABC", ABC),
                    new Parameter("aVDADateiPrefix", VdaDateiPrefix),
                    new Parameter("aVDATransferOrdner", VdaTransferOrdner),
                    new Parameter("bArchiv", Archiv),
                    new Parameter("bKeinePreiseSpeichern", sonderoptionsencodierung),
                    new Parameter("bVDA4913Einstellung", vdazeilenumbruch),
                    new Parameter("bVDAGemischt", vdaGemischtLabel),
                    new Parameter("bRabattiertePreise", rabattiertePreise));
                // Writes the number, possibly changed through Nummer, back into the running-number
                // source. This happens only for instances built by the creating constructor.
                if (KundenNummer is not null)
                {
                    KundenNummer.Nummer = nummer;
                    KundenNummer.Save();
                }

                #region

                //SEPA - Mandat
                if (geschäftspartnerTyp == GeschäftspartnerTyp.Kunde && sepamandat.datenbankoperation != SepaMandate.Datenbankoperation.Nichts)
                {
                    switch (sepamandat.datenbankoperation)
                    {
                        case SepaMandate.Datenbankoperation.Einfügen:
                            sepamandat.Speichern();
                            break;

                        case SepaMandate.Datenbankoperation.Überschreiben:
                            sepamandat.überschreiben();
                            break;

                        case SepaMandate.Datenbankoperation.Löschen:
                            sepamandat.Löschen();
                            break;

                        default:
                            break;
                    }
                }

                #endregion

                // SpeichernOhneHistorie skips this step, so edits saved that way leave the pending
                // history unsaved.
                if (SaveHistory)
                {
                    History.Save();
                }
                // Runs inside the same transaction, before the commit, together with saving the
                // image.
                rowLocker.Modify();
                image.Save();
                dbConn.Commit_OBSOLETE();
                modified = false;
                isnew = false;
            }
            catch (ZephirDuplicateEntryException)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Nummer aufgetreten"));
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }

        /// <summary>
        /// Writes only the last reminder date and reminder level, directly and without an edit-mode
        /// check or transaction.
        /// </summary>
        public void SaveLtzMahnung()
        {
            dbConn.UpdateValues("kunden", "KundenID=" + ID.ToString(),
                new Parameter("dateLtzMahnung", MahnungDate),
                new Parameter("MahnStufeID", DbConnection.NullsafeInt(MahnStufeID)));
        }

        /// <summary>
        /// A null argument is ignored, and the previous collection and ID stay in place.
        /// </summary>
        [Obsolete("Bitte Set-Methode entfernen, Werte dem vorhandenen Bankverbindungenobjekt zuweisen anstatt ein neues Bonitätsobjekt zuzuweisen.")]
        public void SetBankverbindungen(Bankverbindungen Bankverbindungen)
        {
            if (Bankverbindungen != null)
            {
                bankverbindungen = Bankverbindungen;
                bankverbindungenID = bankverbindungen.BankverbindungenID;
            }
        }

        /// <summary>
        /// Loads the credit rating for BID and takes boniID from the loaded object.
        /// </summary>
        [Obsolete("bitte set-methode entfernen, werte dem vorhandenen bonitätsobjekt zuweisen anstatt ein neues bonitätsobjekt zuzuweisen")]
        public void SetBonitätID(int BID)
        {
            bonitaet = new Bonitaet(BID);
            boniID = bonitaet.BonitaetID;
        }

        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// Saves with SaveHistory false, which skips both the history and the tage day-count
        /// updates.
        /// </summary>
        public void SpeichernOhneHistorie()
        {
            Save(false);
        }

        /// <summary>
        /// Returns only the first name part, not the combined Firmenname.
        /// </summary>
        public override string ToString()
        {
            return FirmBez1;
        }

        #endregion Methods

        #region Static Methods

        /// <summary>
        /// True when a kunden row with this ID exists, whatever its type.
        /// </summary>
        public static bool ConfirmInDB(int ID)
        {
            using DataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT KundenID FROM kunden WHERE KundenID=" + ID.ToString());
            return dr.Read();
        }

        /// <summary>
        /// The Kunde or Lieferant constructor inserts the new row, and the partner is put into edit
        /// mode straight away so it can be saved.
        /// </summary>
        public static Geschäftspartner CreateGeschäftspartner(GeschäftspartnerTyp Typ)
        {
            Geschäftspartner gp = Typ == GeschäftspartnerTyp.Kunde ? new Kunde() : new Lieferant();
            gp.QueryEditmode();
            return gp;
        }

        /// <summary>
        /// An ID with no row is treated as a customer with ID -1, so the caller gets whatever new
        /// Kunde(-1) produces instead of null.
        /// </summary>
        public static Geschäftspartner CreateGeschäftspartner(int ID)
        {
            var typ = DbConnection.Current.getScalar("SELECT eTyp FROM kunden WHERE KundenID=" + ID.ToString());
            int typID;
            if (typ is null)
            {
                typID = 1;
                ID = -1;
            }
            else
            {
                typID = Convert.ToInt32(typ);
            }
            if (GeschäftspartnerTyp.GetByID(typID) == GeschäftspartnerTyp.Kunde)
            {
                return new Kunde(ID);
            }
            else
            {
                return new Lieferant(ID);
            }
        }

        /// <summary>
        /// Passes Text through the static wert slot to the creating constructor, which logs it as
        /// the creation entry.
        /// </summary>
        public static Geschäftspartner CreateGeschäftspartner(GeschäftspartnerTyp Typ, string Text)
        {
            wert = Text;
            Geschäftspartner gp = Typ == GeschäftspartnerTyp.Kunde ? new Kunde() : new Lieferant();
            gp.QueryEditmode();
            return gp;
        }

        /// <summary>
        /// Clears the participant of this partner's contacts and appointments, reads the account
        /// and subsidy IDs, and refuses the default partners. It then deletes the subsidy, checks
        /// the account, and finally removes the row and the account. Each step runs directly on the
        /// current connection.
        /// </summary>
        public static void Delete(int GPID)
        {
            //Kontakte eine Bezüge entfernen
            DbConnection.Current.UpdateValues("Kontakte",
                "(eTeilnehmerTyp=" + TeilnehmerTyp.KundeInteressent.ID.ToString() + " OR eTeilnehmerTyp=" + TeilnehmerTyp.LieferantHersteller.ID.ToString() + ") AND TeilnehmerID=" + GPID.ToString(),
                new Parameter("eTeilnehmerTyp", TeilnehmerTyp.Kein),
                new Parameter("TeilnehmerID", DbConnection.NullsafeInt(0)));
            //Termine eine Bezüge entfernen
            DbConnection.Current.UpdateValues("Termine",
                "(eTeilnehmerTyp=" + TeilnehmerTyp.KundeInteressent.ID.ToString() + " OR eTeilnehmerTyp=" + TeilnehmerTyp.LieferantHersteller.ID.ToString() + ") AND TeilnehmerID=" + GPID.ToString(),
                new Parameter("eTeilnehmerTyp", TeilnehmerTyp.Kein),
                new Parameter("TeilnehmerID", DbConnection.NullsafeInt(0)));

            int KontoID;
            GeschäftspartnerTyp Typ;
            int KundenZuschussID;
            using (DataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT KontoID,KundenzuschussID,eTyp FROM kunden WHERE KundenID=" + GPID.ToString()))
            {
                dr.Read();
                KontoID = dr.GetNullsafeInt("KontoID", 0);
                Typ = GeschäftspartnerTyp.GetByID(dr.GetInt32("eTyp"));
                KundenZuschussID = dr.GetNullsafeInt("KundenzuschussID", 0);
            }

            // The contacts and appointments are already detached when this check throws; inside
            // the instance Delete the transaction rolls them back.
            if (IsDefaultGeschäftspartner(GPID))
            {
                throw new ApplicationException(Sprachtools.Translate("Die {0} darf nicht gelöscht werden.", Typ.Standardbezeichnung));
            }

            PersonKonto DPPersonKonto = null;
            if (KontoID.IsValidID())
            {
                DPPersonKonto = new PersonKonto(KontoID);
            }

            KundenZuschüsse DPKundenZuschüsse = null;
            if (KundenZuschussID.IsValidID())
            {
                DPKundenZuschüsse = new KundenZuschüsse(KundenZuschussID);
            }

            // The subsidy is deleted before the booked-account check, so a refused deletion
            // happens after it.
            if (DPKundenZuschüsse is not null)
            {
                DPKundenZuschüsse.Delete();
            }

            // An account that already has bookings blocks the deletion of the partner.
            if (DPPersonKonto is not null && DPPersonKonto.KontoBebucht)
            {
                throw new ApplicationException(Sprachtools.Translate("Das Konto ist bereits bebucht, der {0} kann nicht gelöscht werden.", Typ.ToString()));
            }
            // The row goes first and the account after it, so the account is no longer referenced
            // when it is deleted.
            DbConnection.Current.DeleteRow("kunden", "KundenID=" + GPID.ToString());
            DPPersonKonto?.Delete();
        }

        /// <summary>
        /// Returns aFirm1 and aFirm2 joined by a space and trimmed. ID 0 or an unknown ID gives "".
        /// </summary>
        public static string FirmenBezeichnung(int ID)
        {
            if (ID != 0)
            {
                var res = DbConnection.Current.getScalar("SELECT TRIM(CONCAT(aFirm1,' ',aFirm2)) FROM kunden WHERE KundenID=" + ID.ToString());
                return res is not null ? res.ToString() : "";
            }
            return "";
        }

        /// <summary>
        /// Nummer is reset to 0 first, so it stays 0 when ID is 0 or no row matches.
        /// </summary>
        public static string FirmenBezeichnung(int ID, ref int Nummer)
        {
            Nummer = 0;
            if (ID != 0)
            {
                using IDataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT Nummer,TRIM(CONCAT(aFirm1,' ',aFirm2)) AS aFirm FROM kunden WHERE KundenID=" + ID.ToString());
                if (dr.Read())
                {
                    Nummer = dr.GetInt32("Nummer");
                    return dr.GetString("aFirm");
                }
            }
            return "";
        }

        /// <summary>
        /// Returns null for an unknown ID and raises a consistency error for types other than
        /// customer or supplier.
        /// </summary>
        public static Geschäftspartner GeschäftspartnerLaden(int ID)
        {
            var obj = DbConnection.Current.getScalar("SELECT eTyp FROM kunden WHERE KundenID=" + ID.ToString());
            int typID = obj is null ? 0 : Convert.ToInt32(obj);
            if (typID == 0)
            {
                return null;
            }
            var GPTyp = GeschäftspartnerTyp.GetByID(typID);
            if (GPTyp == GeschäftspartnerTyp.Kunde)
            {
                return new Kunde(ID);
            }
            else if (GPTyp == GeschäftspartnerTyp.Lieferant)
            {
                return new Lieferant(ID);
            }
            else
            {
                throw new ZephirConsistencyException();
            }
        }

        /// <summary>
        /// The text must parse as an integer. An unknown number raises a not-found error instead of
        /// returning null.
        /// </summary>
        public static Geschäftspartner GeschäftspartnerLaden(string Nummer)
        {
            int nummer = Convert.ToInt32(Nummer);
            var obj = DbConnection.Current.getScalar("SELECT eTyp FROM kunden WHERE Nummer=" + nummer.ToString());
            int typID = obj is null ? 0 : Convert.ToInt32(obj);
            if (typID == 0)
            {
                throw new ZephirRecordNotFoundException();
            }
            var GPTyp = GeschäftspartnerTyp.GetByID(typID);
            if (GPTyp == GeschäftspartnerTyp.Kunde)
            {
                return Kunde.KundeLaden(nummer);
            }
            else if (GPTyp == GeschäftspartnerTyp.Lieferant)
            {
                return Lieferant.LieferantLaden(nummer);
            }
            else
            {
                throw new ZephirConsistencyException();
            }
        }

        /// <summary>
        /// Returns null both for an unknown ID and for a type that is neither customer nor
        /// supplier.
        /// </summary>
        public static Geschäftspartner GetGeschäftspartner(int ID)
        {
            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(@"SELECT eTyp FROM kunden WHERE KundenID=" + ID.ToString()))
            {
                if (dr.Read())
                {
                    int GPTyp = dr.GetInt16("eTyp");
                    if (GPTyp == GeschäftspartnerTyp.Kunde.ID)
                    {
                        return new Kunde(ID);
                    }
                    else if (GPTyp == GeschäftspartnerTyp.Lieferant.ID)
                    {
                        return new Lieferant(ID);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns 0 when the partner has no VDA master entry or its master is NULL.
        /// </summary>
        public static int GetVDAmasterGPID(int GPID)
        {
            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(@"SELECT masterid FROM vdamasterkunde WHERE kundeid=" + GPID.ToString()))
            {
                if (dr.Read())
                {
                    return dr.GetNullsafeInt("masterid", 0);
                }
            }
            return 0;
        }

        /// <summary>
        /// Finds the master of the given partner, then every member of the same master group with
        /// the master's VDA sender and recipient numbers. ImStamm marks the member that is the
        /// master itself.
        /// </summary>
        public static List<VDAGPDatensatz> GPDatensätzeNachID(int KundenID)
        {
            string sql = "SELECT m.afirm1 AS Masterkunde, m.nummer AS MasterNr, m.kundenid AS MasterID ,k.afirm1 AS Unterkunde, k.nummer AS UnterNr, k.kundenid AS UnterID, vgp.kundenNr AS EmpfängerNR, vgp.LieferantenNr AS SenderNr FROM vdamasterkunde v1 JOIN vdamasterkunde v2 ON v1.masterid = v2.masterid JOIN vda4905gpzuordnung vgp ON v2.masterID = vgp.kundeid JOIN kunden k ON v2.kundeid = k.kundenid JOIN kunden m ON v2.masterid = m.kundenid WHERE v1.kundeID = " + KundenID.ToString();

            List<VDAGPDatensatz> res = new();

            using (var dr = DbConnection.Current.getResultReaderEx(sql))
            {
                while (dr.Read())
                {
                    int unterID = dr.GetInt32("UnterID");
                    int masterID = dr.GetInt32("MasterID");
                    bool ImStamm = unterID == masterID;
                    int maste = dr.GetInt32("MasterNr");
                    string unter = dr.GetString("UnterNr") + " - " + dr.GetString("Unterkunde");
                    string sender = dr.GetString("SenderNr");
                    string reicpient = dr.GetString("EmpfängerNR");
                    VDAGPDatensatz vdaDS = new VDAGPDatensatz(ImStamm, unterID, masterID, unter, reicpient, sender, maste);
                    res.Add(vdaDS);
                }
            }
            return res;
        }

        /// <summary>
        /// Lists the group members as "number - name", sorted by number.
        /// </summary>
        public static List<string> GPnamenNachMasterID(int Mastergp)
        {
            List<string> list = new();
            using (var dr = DbConnection.Current.getResultReaderEx("SELECT k.aFirm1,k.nummer FROM kunden k JOIN vdamasterkunde m ON m.kundeid=k.kundenid AND m.masterid=" + Mastergp.ToString() + " ORDER BY nummer"))
            {
                while (dr.Read())
                {
                    list.Add(dr.GetString("nummer") + " - " + dr.GetString("aFirm1"));
                }
            }
            return list;
        }

        /// <summary>
        /// Lists only the members' numbers, in the same order as GPnamenNachMasterID.
        /// </summary>
        public static List<string> GPnummernNachMasterID(int Mastergp)
        {
            List<string> list = new();
            using (var dr = DbConnection.Current.getResultReaderEx("SELECT k.nummer FROM kunden k JOIN vdamasterkunde m ON m.kundeid=k.kundenid AND m.masterid=" + Mastergp.ToString() + " ORDER BY nummer"))
            {
                while (dr.Read())
                {
                    list.Add(dr.GetString("nummer"));
                }
            }
            return list;
        }

        /// <summary>
        /// Returns -1 for "" and for any value outside the accepted ranges. A plain number from 0
        /// to 999 is taken as days; a number followed by exactly W, M or T (any case) is converted,
        /// for example "3W" gives 21, "3M" gives 91 and "45t" gives 45.
        /// </summary>
        public static int IntCharToDays(string S)
        {
            int ret = -1;
            char[] nonNumeric = { 'T', 't', 'W', 'w', 'M', 'm' };
            try
            {
                if (!S.Equals(""))
                {
                    int nanIndex = S.IndexOfAny(nonNumeric);
                    // Covers texts without a letter and texts that start with one. For the latter,
                    // int.Parse throws a FormatException and the result is -1.
                    if (nanIndex <= 0 && int.Parse(S) < 1000 && (int.Parse(S) >= 0))
                    {
                        ret = int.Parse(S);
                    }
                    else if (nanIndex > 0)
                    {
                        // The suffix is everything from the first letter onward, so "2Wo" yields
                        // "WO" and falls through to -1.
                        string hinter = S.Substring(S.IndexOfAny(nonNumeric)).ToUpper();
                        int vor = int.Parse(S.Substring(0, nanIndex));
                        switch (hinter)
                        {
                            case "W":
                                if (vor < 0 || vor > 156)
                                {
                                    break;
                                }

                                ret = vor * 7;
                                break;

                            case "M":
                                if (vor < 0 || vor > 36)
                                {
                                    break;
                                }

                                // Months count as 30.5 days, truncated. For example, 3 months give
                                // 91, not 91.5.
                                ret = (int)(30.5 * vor);
                                break;

                            case "T":
                                if (vor < 0 || vor > 999)
                                {
                                    break;
                                }

                                ret = vor;
                                break;

                            default:
                                break;
                        }
                    }
                }
                return ret;
            }
            catch (FormatException)
            {
                // Reports the accepted ranges to the user and returns -1.
                VerweisManager.SendMessage(Sprachtools.Translate("Wert muss zwischen 0 und 999 \nzwischen 0T und 999T \nzwischen 0W und 156W \nzwischen 0M und 36M liegen"));
                return ret;
            }
        }

        /// <summary>
        /// The template partners, IDs 1 and 2, count as defaults.
        /// </summary>
        public static bool IsDefaultGeschäftspartner(int ID)
        {
            return ID == DefaultKundenID || ID == DefaultLieferantID;
        }

        /// <summary>
        /// ID 0 is never a customer; any other ID is looked up and compared with the Kunde type.
        /// </summary>
        public static bool IstKunde(int GpID)
        {
            if (GpID == 0)
            {
                return false;
            }
            DbConnection dbConn = DbConnection.Current;
            var erg = dbConn.getScalar("SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " eTyp FROM kunden WHERE KundenID=" + GpID.ToString());
            return erg is not null && Convert.ToInt32(erg) == ((int)GeschäftspartnerTyp.Kunde);
        }

        /// <summary>
        /// Returns the partner number as text, or "" for ID 0 or an unknown ID.
        /// </summary>
        public static string Kundennummer(int ID)
        {
            if (ID != 0)
            {
                var res = DbConnection.Current.getScalar("SELECT Nummer FROM kunden WHERE KundenID=" + ID.ToString());
                return res is not null ? res.ToString() : "";
            }

            return "";
        }

        #endregion

        #region Demo-Constraints

        /// <summary>
        /// Only with a demo licence, counts numbered rows of the requested type, where every type
        /// other than Kunde counts the eTyp=2 rows. At 100 or more it shows a warning and returns
        /// true, which makes the creating constructor stop.
        /// </summary>
        public static bool CheckDemoConstraints(GeschäftspartnerTyp GeschäftspartnerTyp)
        {
            if (Lizenzen.IsZephirDemoDongle)
            {
                int maxZahl = 0;
                string listenname = "Unbekannt";
                string where;

                if (GeschäftspartnerTyp == GeschäftspartnerTyp.Kunde)
                {
                    maxZahl = 100;
                    where = "eTyp=1";
                    listenname = "Kunden";
                }
                else
                {
                    maxZahl = 100;
                    where = "eTyp=2";
                    listenname = "Lieferanten bzw. Hersteller";
                }

                object cnt = DbConnection.Current.getScalar("SELECT COUNT(*) FROM kunden WHERE Nummer<>0 AND " + where);
                Trace.WriteLine(cnt, "Neuer Kunde");

                if (Convert.ToInt32(cnt) >= maxZahl)
                {
                    VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Sie können in der Demo-Version nur {0} {1} verwalten.", maxZahl, listenname), Sprachtools.Translate("ZEPHIR Avenue Demo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return true;
                }
            }
            return false;
        }
        #endregion

    }
}
