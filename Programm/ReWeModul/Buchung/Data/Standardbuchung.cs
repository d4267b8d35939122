/*
 * Represents a single ledger posting and how it is built. It holds the posting's accounts,
 * amounts, tax data, dates, cost centres and links to related postings. Most related objects
 * (period, session, editor, payment condition, linked postings, Haben account) are held both as an
 * ID or number field and as a cached object, and the properties load the object from the ID on
 * first access. Four constructors create postings. One starts an empty posting for the current
 * client currency. One loads a stored posting by ID. One copies a posting, optionally as a
 * reversal with Soll and Haben swapped. One derives a balance carry-forward posting for a fiscal
 * year, placed in an inactive session of that year.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tools;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using FiBuModul.Steuerschlüssel;
using FiBuModul.Zahlungsbedingungen;
using ReWeModul.Sitzung;
using Sprachtools = WindowsControlLibrary.Globalization.Sprachtools;
using Stammdaten.Orte;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Währungen;
using CallaTia;
using Debugger = System.Diagnostics.Debugger;

namespace ReWeModul.Buchung.Data
{
    public partial class Standardbuchung : ILockableDatensatz, WindowsControlLibrary.Interfaces.IStandardbuchung
    {
        #region beginning stuff,fields+constructors

        /// <summary>
        /// Static slot for one posting shared process-wide; nothing in this class assigns it, so
        /// callers set and read it themselves.
        /// </summary>
        public static Standardbuchung AktuelleBuchung { get; set; }

        protected User user;
        protected DbConnection dbConn;
        /// <summary>
        /// Row-version locker for a loaded posting; only the load-by-ID constructor creates it,
        /// after Load has run.
        /// </summary>
        protected DataRowLocker rowVersionInfo;
        private Buchungsvorgang aktBuchVorgang;
        /// <summary>
        /// Fiscal parameters of the user's database; the copy constructors take the source
        /// posting's instance instead of fetching it again.
        /// </summary>
        public FiBuParameter fibuParameter;
        private BuchungPeriode aktPeriode;
        /// <summary>
        /// These cached account objects pair with the ID/number fields further down; KontoHaben
        /// shows how such a cache is refreshed from kontoHabenID, kontoHabenNr and kontoArtHaben.
        /// </summary>
        private IKontoInterface ErlösKonto;
        private IKontoInterface kontoHaben;
        private IKontoInterface kontoSoll;
        private IKontoInterface KostenKonto;
        private IKontoInterface MwstKonto;
        private IKontoInterface qStGwStManuellKonto;
        private IKontoInterface sammelkontoEK;
        private IKontoInterface sammelkontoVK;
        private IKontoInterface SkontoKonto;
        private IKontoInterface VStKonto;
        /// <summary>
        /// Decides in the KontoHaben getter whether the account is resolved by ID (Sachkonto) or by
        /// account number (Kunde, Lieferant); null means no account kind is set.
        /// </summary>
        protected KontoArt kontoArtHaben;
        protected KontoArt kontoArtSoll;
        protected Zahlungsbedingung aktZahlungsbedingung;
        public SchlüsselArt tmpSteuerschlüsselArt;

        private Steuerschlüssel qStSchlüsselGewinn;
        private Steuerschlüssel qStSchlüsselGwSt;
        private Steuerschlüssel qStSchlüsselMwSt;
        private ReWeModul.Sitzung.Sitzung aktSitzung;
        protected StapelKennzeichenTyp stapelKennzeichen;
        /// <summary>
        /// Cached posting this one reverses, loaded lazily from StornierungsUrBuchungID by
        /// VorgängerBuchung.
        /// </summary>
        private Standardbuchung vorgängerBuchung;
        /// <summary>
        /// Cached linked EU posting, loaded lazily from euBuchungID by EUBuchung.
        /// </summary>
        private Standardbuchung eubuchung;
        private Standardbuchung euSkontobuchung;
        /// <summary>
        /// Backing list for Buchungsvorgänge; an empty list is treated as not yet loaded.
        /// </summary>
        private List<Buchungsvorgang> buchungsvorgänge = new List<Buchungsvorgang>();
        public List<Standardbuchung> Buchungsliste = new List<Standardbuchung>();
        public List<OffenePosten> OPListe = new List<OffenePosten>();
        /// <summary>
        /// Split accounts used when Aufteilen is set; a reversal copy flips the KontoSeite of each
        /// copied entry.
        /// </summary>
        public List<Hilfskonto> Splitkonten = new List<Hilfskonto>();
        public List<int> OPs = new List<int>();
        public List<int> GelöschteBuchungenIDs = new List<int>();
        /// <summary>
        /// Starts as Kein, so a posting without an explicit payment type reports none.
        /// </summary>
        protected ZahlungsArt zahlungsArt = ZahlungsArt.Kein;
        /// <summary>
        /// Holds one tax key per slot; its length of 3 matches StSchlCount and the other per-key
        /// arrays (SteuerBetrag, Steuersatz, StSchlWert, stSchlIDs).
        /// </summary>
        protected Steuerschlüssel[] stSchl = new Steuerschlüssel[3];
        public bool SucheStornierungen = true;
        public bool WeitereBuchungenLöschen = true;
        private Kostenstelle kstHaben;
        private Kostenstelle kstSoll;
        private Kostenstelle ktrHaben;
        private Kostenstelle ktrSoll;

        #region EigenschaftenSection

        #region AboveSection

        /// <summary>
        /// Set by the carry-forward constructor's caller context only indirectly; in this class it
        /// is a plain public flag with no behaviour attached.
        /// </summary>
        public bool Korrekturmodus;
        /// <summary>
        /// The copy constructor sets this from fibuParameter.Quellensteuermöglich and copies the
        /// withholding-tax fields only when it is true.
        /// </summary>
        public bool Quellensteuerbuchen;

        public Herkunft Herkunft;
        public Anzahlungsart Anzahlungsart;
        public bool NeueErsteEUBuchung;
        public bool NeueZweiteEUBuchung;

        public bool PeriodischVerbuchen;
        /// <summary>
        /// True only for postings built by the carry-forward constructor; the copy constructor
        /// resets it to false.
        /// </summary>
        public bool VortragBuchung;
        #endregion

        #region BelowSection

        // Steuerbeträge je Steuerschlüssel
        public decimal[] SteuerBetrag = new decimal[3];
        // Steuersatz
        public decimal[] Steuersatz = new decimal[3];
        // Kurs in decimal
        protected decimal kurs;
        public Zahlung aktZahlung;
        private Zahlungsposition aktPosition;
        private OPZahlungZuordnung opZahlungZuordnung;

        /// <summary>
        /// Public state flags with no logic in this class; other parts of the posting code read
        /// them.
        /// </summary>
        public bool Sammelzahlungbuchung;
        public decimal SkontoBetrag;
        public decimal SkontoSteuer;
        public bool SkontoEin;
        public bool SteuerNichtAusrechnen;


        // Zugewiesener Wert zum Steuerschlüssel
        public decimal[] StSchlWert = new decimal[3];

        /// <summary>
        /// Copied unchanged by both copy constructors, so a reversal copy carries the source's
        /// Storniert flag and StornoDatum as they were.
        /// </summary>
        public bool Storniert;
        private Währung währung;
        private User bearbeiter;
        private Ort ort;
        /// <summary>
        /// Editor ID; it is set by the User and Bearbeiter setters and read by the lazy Bearbeiter
        /// getter. A value that is not a valid ID means no editor.
        /// </summary>
        protected int bearbeiterID;
        /// <summary>
        /// Zero marks a posting not yet stored; all constructors that create new postings set it to
        /// 0, and the load constructor takes it from its argument before Load.
        /// </summary>
        protected int BuchungID;
        public DateTime Belegdatum;
        public DateTime BuchungDatum;
        private ZephirDate datumMitSkonto1;
        private ZephirDate datumMitSkonto2;
        private ZephirDate datumOhneSkonto;
        /// <summary>
        /// Backing field for LeistungsDatum; it may hold a date with zero ticks, which the getter
        /// reports as null.
        /// </summary>
        private ZephirDate leistungsDatum;

        public ZephirDate StornoDatum;

        #endregion

        #region KleinBelowSection

        public int DatevSchl;

        private bool aufteilen;
        protected bool datevAktiv;

        /// <summary>
        /// Links to other stored records by ID; euBuchungID of 0 makes EUBuchung return null.
        /// </summary>
        private bool deleted;
        private int euBuchungID;

        private int kassenbelegID;
        protected bool isFremdwährung;

        /// <summary>
        /// isnew and modified start true in every constructor that builds a new posting; the load
        /// constructor leaves them to Load.
        /// </summary>
        private bool isnew;

        /// <summary>
        /// Haben and Soll accounts are stored by ID for Sachkonten and by number for Kunde and
        /// Lieferant accounts; see the KontoHaben getter.
        /// </summary>
        protected int kontoHabenID;
        protected int kontoHabenNr;
        protected int kontoSollID;
        protected int kontoSollNr;
        private int kstHabenID;
        private int kstSollID;
        private int ktrHabenID;
        private int ktrSollID;

        private bool modified;

        private int nummer;

        public int OPBuchungID;

        /// <summary>
        /// Period ID kept in step with aktPeriode by the AktPeriode and AktSitzung setters; 0 means
        /// no period.
        /// </summary>
        protected int periodeID;
        private int qStSchlüsselGewinnID;
        private int qStSchlüsselMwStID;
        private int qStSchlüsselGwStID;
        protected int sammelkontoEKID;
        protected int sammelkontoVKID;

        public int SitzungID;
        public int StornierungsUrBuchungID;
        /// <summary>
        /// Number of tax-key slots; every per-key array in this class is allocated with this
        /// length.
        /// </summary>
        public const int StSchlCount = 3;
        public int stSchlNummer;

        /// <summary>
        /// Public scratch values for a tax key being chosen; nothing in this class reads them.
        /// </summary>
        public int tmpSteuerschlüssel;
        private int urBelegID;
        protected int währungID;
        public int WiederkehrendeBuchungID;

        public int ZahlungID;
        protected int zahlbedingungID;
        private decimal qStGwStSteuersatz;
        private decimal qStGewinnBetrag;
        private decimal qStMwStBetrag;
        private decimal qStGwStBetrag;
        public string AusgangBuchText = "";
        public string Belegnummer1 = "";
        public string Belegnummer2 = "";
        public string BuchungText = "";
        public string datevStSchlNummer;
        private string kostenstelle = "";
        private string kostenträger = "";
        public string Fakturahinweis;
        /// <summary>
        /// Gross amount; the carry-forward constructor may reduce it by the first tax amount or add
        /// the discount amount before storing it through Betrag.
        /// </summary>
        private decimal betrag;
        private decimal zahlbetrag;
        /// <summary>
        /// IDs of the tax keys in the three slots, parallel to stSchl.
        /// </summary>
        protected int[] stSchlIDs = new int[3];
        public string UrsprungsBelegnummer1 = "";

        /// <summary>
        /// Flags caching whether linked postings exist; verknüpfteBuchungenGeladen marks that the
        /// check has been done.
        /// </summary>
        private bool verknüpfteNichtEUBuchungenExistieren;
        private bool verknüpfteEUBuchungenExistieren;
        private bool verknüpfteBuchungenGeladen;

        #endregion

        #endregion

        #region ReadonlyPropertySection


        /// <summary>
        /// Die LeistungsDatumproperty liefert im Getter null, wenn kein Leistungsdatum gesetzt ist (Ticks 0)
        /// </summary>
        public ZephirDate LeistungsDatum
        {
            // A date whose ticks are 0 counts as not set, so callers see null instead of the
            // minimum date.
            get
            {
                if (leistungsDatum != null)
                {
                    if (leistungsDatum.Datum.Ticks == 0)
                    {
                        return null;
                    }
                }

                return leistungsDatum;
            }
            set
            {
                // Stores the value as given; a zero-tick date is kept here and only hidden by the
                // getter.
                leistungsDatum = value;
            }
        }

        /// <summary>
        ///     Die übergeordnete Buchungsperiode
        /// </summary>
        public BuchungPeriode AktPeriode
        {
            // Resolves the period in this order: cached object, then periodeID, then the session,
            // whose getter fills aktPeriode as a side effect. Returns null if none of these is
            // available.
            get
            {
                if (aktPeriode == null)
                {
                    if (DatensatzToolkit.IsValidID(periodeID))
                    {
                        aktPeriode = new BuchungPeriode( WindowsControlLibrary.Benutzerverwaltung.User.Current, periodeID);
                    }
                    else
                    {
                        if (DatensatzToolkit.IsValidID(SitzungID))
                        {
                            // The assignment is not the point here; reading AktSitzung loads the
                            // session and sets aktPeriode and periodeID, which the return below
                            // then uses.
                            aktSitzung = AktSitzung;
                        }
                    }
                }
                return aktPeriode;
            }
            set
            {
                // Changes only the period and its ID; the session and SitzungID are left as they
                // are.
                aktPeriode = value;
                periodeID = (aktPeriode == null) ? 0 : aktPeriode.ID;
            }
        }

        public ReWeModul.Sitzung.Sitzung AktSitzung
        {
            // Loads the session once from SitzungID and then replaces period and periodeID with
            // the session's period. The session's period must be non-null, since its ID is read
            // directly.
            get
            {
                if (aktSitzung == null && DatensatzToolkit.IsValidID(SitzungID))
                {
                    aktSitzung = new ReWeModul.Sitzung.Sitzung( WindowsControlLibrary.Benutzerverwaltung.User.Current, SitzungID);
                    aktPeriode = aktSitzung.AktPeriode;
                    periodeID = aktPeriode.ID;
                }
                return aktSitzung;
            }
            set
            {
                // Keeps session, SitzungID, period and periodeID consistent: assigning null clears
                // all four, and assigning a session also takes over its period.
                aktSitzung = value;
                SitzungID = (aktSitzung == null) ? 0 : aktSitzung.ID;
                aktPeriode = (aktSitzung == null) ? null : aktSitzung.AktPeriode;
                periodeID = (aktPeriode == null) ? 0 : aktPeriode.ID;
            }
        }


        public List<Buchungsvorgang> Buchungsvorgänge
        {
            // Loads the operations on first access. Because an empty list means "not loaded", a
            // posting with no operations calls Buchungvorgängeladen again on every read.
            get
            {
                if (buchungsvorgänge.Count != 0)
                {
                    return buchungsvorgänge;
                }
                Buchungvorgängeladen();
                return buchungsvorgänge;
            }
            set
            {
                // Replaces the list object as given; a later empty replacement will trigger a
                // reload on the next read.
                buchungsvorgänge = value;
            }
        }

        public User Bearbeiter
        {
            get
            {
                // Loads the editor once from bearbeiterID; no valid ID yields null.
                if (bearbeiter == null && DatensatzToolkit.IsValidID(bearbeiterID))
                {
                    bearbeiter = new User(bearbeiterID, false);
                }
                return bearbeiter;
            }
            set
            {
                // Sets the editor and its ID together, so a later User assignment only changes the
                // ID and leaves this cached object as it is.
                bearbeiter = value;
                bearbeiterID = DatensatzToolkit.GetNullSafeID(value);
            }
        }

        public User User
        {
            get { return user; }
            // Besides storing the user, this keeps bearbeiterID in step with it, using 0 for null.
            // The constructors rely on this so the editor defaults to the acting user.
            set
            {
                if (value != null)
                {
                    bearbeiterID = value.ID;
                }
                else
                {
                    bearbeiterID = 0;
                }

                user = value;
            }
        }

        public ZephirDate DatumMitSkonto1
        {
            get
            {
                return datumMitSkonto1;
            }
            set
            {
                datumMitSkonto1 = value;
            }
        }

        public ZephirDate DatumMitSkonto2
        {
            get
            {
                return datumMitSkonto2;
            }
            set
            {
                datumMitSkonto2 = value;
            }
        }

        public ZephirDate DatumOhneSkonto
        {
            get
            {
                return datumOhneSkonto;
            }
            set
            {
                datumOhneSkonto = value;
            }
        }
        /// <summary>
        /// Das ist die Methode um die EUBuchung in der aktuellen Buchung zu erhalten
        /// Mit dem getter wird die Buchung über ihre ID aus der DB geladen
        /// </summary>
        public Standardbuchung EUBuchung
        {
            // Loads the EU posting once from euBuchungID with the current user; an ID of 0 returns
            // null without caching anything.
            get
            {
                if (eubuchung == null)
                    if (euBuchungID != 0)
                    {
                        eubuchung =  new Standardbuchung(User.Current, euBuchungID);
                        return eubuchung;
                    }
                    else
                    {
                        return null;
                    }
                return eubuchung;
            }
            set
            {
                // Setting the object does not change euBuchungID, so the getter returns this
                // object for as long as it is non-null.
                eubuchung = value;
            }
        }

        public Standardbuchung EUSkontobuchung
        {
            get
            {
                return euSkontobuchung;
            }
            set
            {
                euSkontobuchung = value;
            }
        }

        public Standardbuchung VorgängerBuchung
        {
            // Lazily loads the reversed original posting through StornierungsUrBuchungID; 0 means
            // this posting reverses nothing and yields null.
            get
            {
                if (vorgängerBuchung == null)
                {
                    if (StornierungsUrBuchungID != 0)
                    {
                        vorgängerBuchung =  new Standardbuchung(User.Current, StornierungsUrBuchungID);
                        return vorgängerBuchung;
                    }
                    return null;
                }
                return vorgängerBuchung;
            }
            set
            {
                vorgängerBuchung = value;
            }
        }
        public Ort Ort
        {
            get
            {
                return ort;
            }
            set
            {
                ort = value;
            }
        }

        /// <summary>
        ///     Das Stapelkennzeichen der Buchung
        /// </summary>
        public StapelKennzeichenTyp StapelKennzeichen
        {
            get { return stapelKennzeichen; }
            set { stapelKennzeichen = value; }
        }

        /// <summary>
        ///     Die ZahlungsArt (Bar,Scheck etc.)
        /// </summary>
        public ZahlungsArt ZahlungsArt
        {
            get { return zahlungsArt; }
            set { zahlungsArt = value; }
        }

        public Zahlungsbedingung Zahlungsbedingung
        {
            // Loads the payment condition once from zahlbedingungID, using this posting's user.
            get
            {
                if (aktZahlungsbedingung == null && DatensatzToolkit.IsValidID(zahlbedingungID))
                {
                    aktZahlungsbedingung = new Zahlungsbedingung( user,zahlbedingungID);
                }
                return aktZahlungsbedingung;
            }
            set
            {
                // The ID is updated before FälligkeitsDatenSetzen runs, so that call sees the new
                // condition; assigning null sets the ID to 0 and still calls it.
                aktZahlungsbedingung = value;
                zahlbedingungID = (value == null) ? 0 : value.ID;
                FälligkeitsDatenSetzen();
            }
        }

        /// <summary>
        ///     Im KontoHaben wird das KontoArtHaben gesetzt
        /// </summary>
        public IKontoInterface KontoHaben
        {
            // The first branch applies when an ID is known or a loaded account with a valid ID and
            // a set kind exists. In that case a fresh account is fetched only when none is cached
            // or the cached Sach- or Personkonto reports a changed row version.
            get
            {
                if (kontoHabenID != 0 || (kontoHaben != null && DatensatzToolkit.IsValidID(kontoHaben.ID) && kontoArtHaben != null))
                {
                    if ((kontoHaben == null) || (((kontoHaben is SachKonto) && (kontoHaben as SachKonto).RowLockerVersionChanged) || (kontoHaben is PersonKonto && (kontoHaben as PersonKonto).RowLockerVersionChanged)))
                    {
                        // Sachkonten are fetched by ID, customer and supplier accounts by account
                        // number; any other kind leaves no account.
                        if (kontoArtHaben == KontoArt.Sachkonto)
                        {
                            kontoHaben = KontoFactory.CreateKonto( user, kontoHabenID, kontoArtHaben);
                        }
                        else
                        {
                            if (kontoArtHaben == KontoArt.Kunde || kontoArtHaben == KontoArt.Lieferant)
                            {
                                kontoHaben = KontoFactory.CreateKonto( user, kontoHabenNr, kontoArtHaben);
                            }
                            else
                            {
                                kontoHaben = null;
                            }
                        }
                    }
                }
                else
                {
                    // Without an ID, only a number can identify the account. That works for
                    // non-Sachkonto kinds, while a Sachkonto known only by number raises an
                    // ApplicationException.
                    if (kontoHabenNr != 0)
                    {
                        if (kontoArtHaben != KontoArt.Sachkonto)
                        {
                            kontoHaben = KontoFactory.CreateKonto( user,kontoHabenNr, kontoArtHaben);
                        }
                        else
                        {
                            throw new System.ApplicationException(Sprachtools.Translate("Es wurde leider keine ID im Quellcode vergeben und der Datensatz konnt nicht gefunden werden."));
                        }
                    }
                    else
                    {
                        kontoHaben = null;
                    }
                }
                return kontoHaben;
            }
            set
            {
                // Copies number, kind and ID from the account so the getter can rebuild it later;
                // null resets number and kind.
                kontoHaben = value;
                if (kontoHaben != null)
                {
                    kontoHabenNr = kontoHaben.KontoNr;
                    kontoArtHaben = kontoHaben.KontoArt;
                    kontoHabenID = kontoHaben.ID;
                }
                else
                {
                    kontoHabenNr = 0;
                    kontoArtHaben = null;
                }
            }
        }

        #endregion

        #region KonstruktorSection

        // Default Constructor 
        public Standardbuchung()
        {
        }

        /// <summary>
        /// der default constructor für neue Buchungen
        /// </summary>
        /// <param name="User"></param>
        public Standardbuchung(User User)
        {
            // In demo licence mode, creating a new posting is refused with ZephirDemoException
            // when CheckDemoConstraints reports its limits as reached.
            if (Lizenzen.IsZephirDemoDongle)
            {
                if (CheckDemoConstraints())
                {
                    throw new ZephirDemoException();
                }
            }
            // Must come first: the User setter fills the user field and bearbeiterID, and the next
            // lines read the user field for the connection and fiscal parameters.
            this.User = User;

            dbConn = user.Datenbankverbindung;

            fibuParameter = FiBuParameter.GetFibuParameter(user);
            BuchungID = 0;

            stapelKennzeichen = 0; // null ist default

            // A new posting starts in the client's own currency at rate 1, hence not
            // foreign-currency.
            währungID = Mandant.Current.WährungID; // mandantenwährungID;
            kurs = 1.00M;
            isFremdwährung = false;
            OPs = new List<int>();

            datevAktiv = true;
            // Marks the posting as unsaved and changed so it is treated as new until it is stored.
            isnew = true; modified = true;
            Aufteilen = false;
        }

        public Standardbuchung(User User, int BuchungID)
        {
            // The user must be set before fibuParameter and dbConn are taken from it, and
            // BuchungID must be set before Load, which reads the record it names.
            this.User = User;
            datevAktiv = true; Aufteilen = false;
            fibuParameter = FiBuParameter.GetFibuParameter(user);
            dbConn = user.Datenbankverbindung;
            this.BuchungID = BuchungID;

            Load();
            // Runs after Load, so the locker is built for the record that was just read.
            rowVersionInfo = CreateDataRowLocker();
        }

        public Standardbuchung(Standardbuchung Buchung, bool Storno = false, bool DatumAktualisieren = false)
        {
            // The copy is made for the current user; the User setter also makes the current user
            // the editor.
            User = User.Current; //es wird erwartet, dass die Benutzerverwaltung.User.Current identisch zu original Buchung.User es ist.
            if (Lizenzen.IsZephirDemoDongle)
            {
                if (CheckDemoConstraints())
                {
                    // bestehende Buchung darf geladen werden!
                    throw new ZephirDemoException();
                }
            }
            dbConn = User.Datenbankverbindung;

            // The copy is a new, unsaved posting with its own number; it does not reuse the
            // source's ID.
            BuchungID = 0;
            datevAktiv = true;
            stapelKennzeichen = 0;
            fibuParameter = Buchung.fibuParameter;
            isnew = true;
            modified = true;
            Aufteilen = Buchung.Aufteilen;
            // The split entries are copied, so the side flip done below for a reversal leaves the
            // Hilfskonto entries of the source as they are.
            Splitkonten = Buchung.Splitkonten.ConvertAll(hk => { var kopie = new Hilfskonto(); kopie.Kopieren(hk); return kopie; });
            OPs = new List<int>();
            // Going through the AktSitzung setter also sets SitzungID, the period and periodeID;
            // AktPeriode.JahrID below depends on this.
            AktSitzung = Buchung.AktSitzung; // !!!

            // A reversal is marked with Herkunft.Storno; a plain copy keeps the source's origin.
            Herkunft = Storno ? Herkunft.Storno : Buchung.Herkunft;
            Anzahlungsart = Buchung.Anzahlungsart;
            Quellensteuerbuchen = fibuParameter.Quellensteuermöglich;

            Fakturahinweis = Buchung.Fakturahinweis;

            VortragBuchung = false;

            AusgangBuchText = Buchung.BuchungText;
            BuchungText = Buchung.BuchungText;
            // The posting date is the database server's current date, not the source's posting
            // date.
            BuchungDatum = user.Datenbankverbindung.GetDate(); // !!!
            this.DatumAktualisieren(DatumAktualisieren, Buchung.Belegdatum, Buchung.LeistungsDatum);

            StornoDatum = Buchung.StornoDatum;

            Storniert = Buchung.Storniert;
            StornierungsUrBuchungID = Buchung.StornierungsUrBuchungID;
            // A reversal prefixes both document numbers with the translated "Storno " text;
            // UrsprungsBelegnummer1 captures the number after that prefix is added.
            Belegnummer1 = (Storno ? Sprachtools.Translate("Storno ") : "") + Buchung.Belegnummer1;
            UrsprungsBelegnummer1 = Belegnummer1;
            Belegnummer2 = (Storno ? Sprachtools.Translate("Storno ") : "") + Buchung.Belegnummer2;


            // Whether the copy counts as foreign-currency is derived from the copied currency ID
            // compared with the current client's currency.
            kurs = Buchung.Kurs; währungID = Buchung.währungID; isFremdwährung = (währungID != Mandant.Current.WährungID);

            // For a reversal, Soll and Haben are swapped. For example, a source with Soll 4000 and
            // Haben 1200 becomes Soll 1200 and Haben 4000, which cancels the source while keeping
            // the same amount.
            KontoHaben = Storno ? Buchung.KontoSoll : Buchung.KontoHaben;
            KontoSoll = Storno ? Buchung.KontoHaben : Buchung.KontoSoll;
            // The split entries are flipped only for a reversal with Aufteilen set, matching the
            // side swap of the main accounts.
            if (Storno && Aufteilen)
            {
                foreach (Hilfskonto hk in Splitkonten)
                {
                    hk.KontoSeite = (hk.KontoSeite == KontoSeite.Soll) ? KontoSeite.Haben : KontoSeite.Soll;
                }
            }
            Betrag = Buchung.Betrag;

            SammelkontoEK = Buchung.SammelkontoEK; SammelkontoVK = Buchung.SammelkontoVK;

            // Cost centres and cost units swap sides together with the accounts for a reversal.
            KSTSoll = Storno ? Buchung.KSTHaben : Buchung.KSTSoll;
            KSTHaben = Storno ? Buchung.KSTSoll : Buchung.KSTHaben;
            KTRSoll = Storno ? Buchung.KTRHaben : Buchung.KTRSoll;
            KTRHaben = Storno ? Buchung.KTRSoll : Buchung.KTRHaben;

            DatevSchl = Buchung.DatevSchl;

            SkontoBetrag = Buchung.SkontoBetrag;
            SkontoEin = Buchung.SkontoEin;

            datevAktiv = Buchung.datevAktiv;
            urBelegID = Buchung.UrBelegID;
            // A copy never carries over the cash-receipt link, while the original document ID is
            // kept.
            kassenbelegID = 0;
            // A new posting number is drawn from the counter of the fiscal year of the session's
            // period.
            nummer = Laufnummer.GetBuchungsnummer(AktPeriode.JahrID);
            // These are array fields, so the copy shares the same arrays with the source; changing
            // an element on one posting changes it on the other.
            SteuerBetrag = Buchung.SteuerBetrag;
            Steuersatz = Buchung.Steuersatz;
            Steuerschlüssel = Buchung.Steuerschlüssel;
            StSchlWert = Buchung.StSchlWert;

            // Withholding-tax amounts, keys, the manual account and the location are copied only
            // when the fiscal parameters allow withholding tax.
            if (Quellensteuerbuchen)
            {
                QStGewinnBetrag = Buchung.QStGewinnBetrag;
                QStGwStBetrag = Buchung.QStGwStBetrag;
                QStMwStBetrag = Buchung.QStMwStBetrag;
                QStGwStManuellKonto = Buchung.QStGwStManuellKonto;
                QStGwStSteuersatz = Buchung.QStGwStSteuersatz;
                QStSchlüsselGewinn = Buchung.QStSchlüsselGewinn;
                QStSchlüsselGwSt = Buchung.QStSchlüsselGwSt;
                QStSchlüsselMwSt = Buchung.QStSchlüsselMwSt;
                Ort = Buchung.Ort;
            }

        }

        public Standardbuchung(Standardbuchung Buchung, GeschaeftsJahr Aktjahrvortrag,
                               IKontoInterface Kntsoll, IKontoInterface Knthaben, bool Kontentausch, ref IKontoInterface Konto2, bool Korrektur = false)
        {
            // The carry-forward posting belongs to the current user, but bearbeiterID is
            // overwritten further down with the source's editor.
            User = User.Current;
            if (Lizenzen.IsZephirDemoDongle)
            {
                if (CheckDemoConstraints())
                {
                    // bestehende Buchung darf geladen werden!
                    throw new ZephirDemoException();
                }
            }
            dbConn = User.Datenbankverbindung;

            BuchungID = 0;
            Aufteilen = false;
            datevAktiv = true;
            stapelKennzeichen = 0;
            fibuParameter = Buchung.fibuParameter;
            OPs = new List<int>();

            // The session description embeds the year in which the target fiscal year begins, and
            // the Korrektur variant has its own text. The same text is used to find, or rename,
            // the year's carry-forward session.
            string sitzungBeschreibung = Korrektur ? Sprachtools.Translate("Vortragsbuchung: Korrektur {0}", Aktjahrvortrag.DateBeginn.Year) : Sprachtools.Translate("Vortragsbuchung {0}", Aktjahrvortrag.DateBeginn.Year);
            ReWeModul.Sitzung.Sitzung sitzung = ReWeModul.Sitzung.Sitzung.SitzungGeschäftsjahr(Aktjahrvortrag, sitzungBeschreibung);
            // If no session exists for the year, a new one is built on the year's booking period;
            // without such a period the constructor throws.
            if (sitzung == null)
            {
                BuchungPeriode per = BuchungPeriode.BuchungsperiodeGeschäftsjahr(Aktjahrvortrag);
                if (per == null)
                {
                    throw new Exception(Sprachtools.Translate("Es wurde keine Buchungsperiode für das Geschäftsjahr {0} gefunden.", Aktjahrvortrag.DateBeginn.ToShortTimeString()));
                }
                sitzung = new ReWeModul.Sitzung.Sitzung(User, per);
            }
            // Update falls noch nicht geschehen (Beschreibung oder Inaktiv?)
            if (sitzung.Aktiv || sitzung.Bezeichnung != sitzungBeschreibung || sitzung.IsNew)
            {
                sitzung.QueryEditmode();
                sitzung.Aktiv = false;
                sitzung.Bezeichnung = sitzungBeschreibung;
                sitzung.Save();
                sitzung.LeaveEditmode();
            }
            // Falls die Periode gesperrt ist, wird das wohl ungewollt so gehandhabt.
            // Dennoch sollte es der Anwender sehen, deshalb hier sperre löschen.
            if (sitzung.AktPeriode.Gesperrt)
            {
                sitzung.AktPeriode.Gesperrt = false;
                sitzung.AktPeriode.Save();
            }
            AktSitzung = sitzung;
            Anzahlungsart = Buchung.Anzahlungsart;
            Herkunft = Herkunft.Perioden_Geschäftsjahr_Abschluss;

            VortragBuchung = true;
            BuchungText = Korrektur ? Sprachtools.Translate("Vortragsbuchung: Korrektur") : Sprachtools.Translate("Vortragsbuchung");

            // A source date from a year before the target year's end is replaced by the date
            // Datumholen returns for that end year; a date from that year or later is kept.
            if (Buchung.BuchungDatum.Year < Aktjahrvortrag.DateEnde.Year)
                BuchungDatum = Datumholen(Aktjahrvortrag.DateEnde.Year);
            else
                BuchungDatum = Buchung.BuchungDatum;
            if (Buchung.Belegdatum.Year < Aktjahrvortrag.DateEnde.Year)
                Belegdatum = Datumholen(Aktjahrvortrag.DateEnde.Year);
            else
                Belegdatum = Buchung.Belegdatum;
            LeistungsDatum = Buchung.LeistungsDatum;
            StornoDatum = Buchung.StornoDatum;

            Storniert = Buchung.Storniert;
            StornierungsUrBuchungID = Buchung.StornierungsUrBuchungID;
            Belegnummer1 = (Korrektur ? Sprachtools.Translate("SVK ") : Sprachtools.Translate("SV ")) + Buchung.Belegnummer1;
            Belegnummer2 = (Korrektur ? Sprachtools.Translate("SVK ") : Sprachtools.Translate("SV ")) + Buchung.Belegnummer2;

            kurs = Buchung.Kurs; währungID = Buchung.währungID; isFremdwährung = (währungID != Mandant.Current.WährungID);

            // Without account exchange, the given accounts and the source amount are used as they
            // are.
            if (!Kontentausch)
            {
                KontoSoll = Kntsoll; KontoHaben = Knthaben;
                Betrag = Buchung.Betrag;
            }
            else
            {
                    // With account exchange, the checks below are tried in order and the first
                    // match decides: a person account on Soll, a person account on Haben, a
                    // carry-forward account on either side, then a balance-transfer account on
                    // either side. Korrektur puts the accounts on the opposite sides.
                    if (Kntsoll is PersonKonto)
                {
                    if (Korrektur)
                    {
                        // Customer accounts are paired with the customer carry-forward account and
                        // suppliers with the supplier one.
                        KontoSoll = (Kntsoll.KontoArt == KontoArt.Kunde) ? fibuParameter.SaldenvortragKukonto : fibuParameter.SaldenvortragLikonto;
                        KontoHaben = Kntsoll;
                    }
                    else
                    {
                        KontoSoll = Kntsoll;
                        KontoHaben = (Kntsoll.KontoArt == KontoArt.Kunde) ? fibuParameter.SaldenvortragKukonto : fibuParameter.SaldenvortragLikonto;
                    }
                }
                else if (Knthaben is PersonKonto)
                {
                    if (Korrektur)
                    {
                        KontoSoll = Knthaben;
                        KontoHaben = (Knthaben.KontoArt == KontoArt.Kunde) ? fibuParameter.SaldenvortragKukonto : fibuParameter.SaldenvortragLikonto;
                    }
                    else
                    {
                        KontoSoll = (Knthaben.KontoArt == KontoArt.Kunde) ? fibuParameter.SaldenvortragKukonto : fibuParameter.SaldenvortragLikonto;
                        KontoHaben = Knthaben;
                    }
                }
                else if (Kntsoll.IstSaldenVortragskontoEinrichtung)
                {
                    KontoSoll = Korrektur ? Knthaben : Kntsoll;
                    KontoHaben = Korrektur ? Kntsoll : Knthaben;
                }
                else if (Knthaben.IstSaldenVortragskontoEinrichtung)
                {
                    KontoSoll = Korrektur ? Knthaben : Kntsoll;
                    KontoHaben = Korrektur ? Kntsoll : Knthaben;

                }
                else if (Kntsoll.Saldoübernahme)
                {
                    // A balance-transfer Sachkonto is paired with the Sachkonto carry-forward
                    // account from the fiscal parameters.
                    KontoSoll = Korrektur ? fibuParameter.SaldenvortragSKkonto : Kntsoll;
                    KontoHaben = Korrektur ? Kntsoll : fibuParameter.SaldenvortragSKkonto;
                }
                else if (Knthaben.Saldoübernahme)
                {
                    KontoSoll = Korrektur ? Knthaben : fibuParameter.SaldenvortragSKkonto;
                    KontoHaben = Korrektur ? fibuParameter.SaldenvortragSKkonto : Knthaben;
                }
            }
            Konto2 = KontoSoll.IstSaldenVortragskontoEinrichtung ? KontoHaben : KontoSoll;
            // Konto2 returns to the caller which of the two given accounts is the counter account.
            // For example, if KontoSoll holds the account passed as Knthaben, Konto2 becomes
            // Kntsoll.
            if (KontoHaben.IstSaldenVortragskontoEinrichtung)
            {
                // dann ist das Gegenkonto immer das in KontoSoll
                Konto2 = (KontoSoll.ID == Knthaben.ID) ? Kntsoll : Knthaben;
            }
            else
            {                // dann ist das Gegenkonto immer das in KontoHaben
                Konto2 = (KontoHaben.ID == Knthaben.ID) ? Kntsoll : Knthaben;
            }

            // Person accounts carry the full gross amount. Other accounts carry the net amount
            // unless the source uses the null tax key: a source of 119 with SteuerBetrag[0] of 19
            // gives 100.
            if (KontoHaben is PersonKonto || KontoSoll is PersonKonto)
            {
                Betrag = Buchung.betrag;
            }
            else
            {
                Betrag = ((Buchung.AktStSchl.ID == FiBuParameter.NullSteuerschlüssel.ID) ? Buchung.Betrag : Buchung.Betrag - Buchung.SteuerBetrag[0]);
            }
            // Skonto des KontenVortrages wird dem Betrag zugerechnet

            if (Buchung.SkontoBetrag != 0.00M)
            {
                // A source discount is added back, so a net 100 with a discount of 2 is carried
                // forward as 102.
                Betrag = Betrag + Buchung.SkontoBetrag;
            }
            SammelkontoEK = Buchung.SammelkontoEK; SammelkontoVK = Buchung.SammelkontoVK;
            kstHaben = null; kstSoll = null;

            // Replaces the editor ID set by the User assignment above with the source posting's
            // editor.
            bearbeiterID = Buchung.bearbeiterID;
            DatevSchl = Buchung.DatevSchl;
            datevAktiv = Buchung.datevAktiv;
            // The carry-forward is not tied to an original document but keeps the source's
            // cash-receipt ID.
            urBelegID = 0;
            kassenbelegID = Buchung.KassenbelegID;
            // Carry-forward postings are posted without tax, so the null tax key is set after the
            // amount has been derived from the source's key.
            AktStSchl = FiBuParameter.NullSteuerschlüssel;
            // Reports the created follow-up posting with both account numbers and names, the
            // amount and the session name; KontoSoll and KontoHaben must be set by this point.
            MeldungFolgebuchungAusgeben(Korrektur ? Sprachtools.Translate("Saldovortrag: Korrektur") : Sprachtools.Translate("Saldovortrag"), KontoSoll.KontoNr.ToString(), KontoSoll.Bezeichnung, KontoHaben.KontoNr.ToString(), KontoHaben.Bezeichnung, Betrag, AktSitzung.Bezeichnung, false);
        }
        #endregion

        #endregion
    }
}
