/*
 * Models a vacation booking as an absence record that is saved to and loaded from the urlaub
 * table, and builds two per-employee balances from such records. Urlaub maps its fields to columns
 * through GetSaveParameter and LoadFieldsRaw, and GetBetroffeneTage counts the planning days it
 * covers, with half days weighted 0.5. Krankmeldungskonto and Urlaubskonto read an employee's
 * carry-over values and closing year, either from a Mitarbeiter or by a query on personal. They
 * then load the records that start after that closing year and split their days into year buckets.
 * Urlaubskonto also spends carry-over first and moves excess days into the following year.
 */
using DatabaseLibrary;
using Mgmt.EinsatzPlanung;
using PersonalModul.PersonalEinrichtung.Urlaubsart;
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Journal;
using WindowsControlLibrary.Misc;
using Control = System.Windows.Forms.Control;

namespace PersonalModul.Arbeitszeiterfassung
{
    public class Urlaub : Mgmt.EinsatzPlanung.Abwesenheit
    {
        /// <summary>
        /// Cache for VertretungVollname; null means either not yet loaded or no substitute.
        /// </summary>
        private string vertretungVollname = null;


        /// <summary>
        /// Hides the base Erstellungsdatum; new objects get today's date, loaded ones the
        /// dateErstellt column.
        /// </summary>
        public new DateTime Erstellungsdatum { get; private set; } = DateTime.Today;



        /// <summary>
        /// Creates an unsaved vacation booked against the employee as resource. It picks the active
        /// Urlaubsart with the lowest ID; if there is none, it creates and saves a type named with
        /// the translated "Neu", so building this object can write to the database.
        /// </summary>
        public Urlaub(int PersonalID) : base()
        {
            this.PersonalID = PersonalID;
            RessourceTyp = RessourceTyp.Mitarbeiter;
            RessourceID = PersonalID;

            Anschrift = new Anschrift(true);

            BisDatum = DateTime.Today;
            Urlaubsart = PersonalModul.PersonalEinrichtung.Urlaubsart.Urlaubsart.Cache.LoadAll().Where(w => w.IsAktiv).OrderBy(o => o.ID).FirstOrDefault();
            if (Urlaubsart == null)
            {
                Urlaubsart = new Urlaubsart()
                {
                    Bezeichnung = Sprachtools.Translate("Neu")
                };
                Urlaubsart.Save();
            }
        }

        /// <summary>
        /// Used by the Definition factory for rows read from the table.
        /// </summary>
        public Urlaub(int ID, bool Load) : base(ID, Load)
        {

        }

        public int PersonalID { get; private set; }
        public int? VertretungID { get; set; }
        public Urlaubsart Urlaubsart { get; set; }
        /// <summary>
        /// Non-nullable view of the base end date; reading it throws InvalidOperationException
        /// while the base value is null.
        /// </summary>
        public new DateTime BisDatum { get => base.BisDatum.Value; set => base.BisDatum = value; }
        public bool HalbtagsVon { get; set; }
        public bool HalbtagsBis { get; set; }
        public string Telefon { get; set; }
        public Anschrift Anschrift { get; set; }

        public bool UnabhängigSchichtplan { get; set; }


        public override AbwesenheitTyp AbwesenheitTyp => AbwesenheitTyp.Urlaub;

        public override string ArtBezeichnung => Urlaubsart.Bezeichnung;

        public string VertretungVollname
        {
            get
            {
                // Loads "first name last name" from personal on the first read and reuses it
                // afterwards. The cached name is dropped only when VertretungID has no value, and
                // the setter can overwrite it directly.
                if (!VertretungID.HasValue)
                    vertretungVollname = null;
                else if (vertretungVollname == null)
                    vertretungVollname = this.dbConn.gettext(" SELECT CONCAT(aVName, ' ', aName) FROM personal WHERE PersID = " + VertretungID.Value);

                return vertretungVollname;
            }
            set
            {
                vertretungVollname = value;
            }
        }

        public override TableDefinition TableDefinition => Definition;


        /// <summary>
        /// Urlaubsart and Anschrift must not be null, since their IDs are read here.
        /// UnabhängigSchichtplan is stored as 1 or 0 in eOptionen, which LoadFieldsRaw reads back
        /// as a flag.
        /// </summary>
        protected override DatabaseLibrary.Parameter[] GetSaveParameter()
        {
            return new DatabaseLibrary.Parameter[]
            {
                new DatabaseLibrary.Parameter("PersonalID", PersonalID),
                new DatabaseLibrary.Parameter("VertretungID", VertretungID),
                new DatabaseLibrary.Parameter("UrlaubsartID", Urlaubsart.ID),
                new DatabaseLibrary.Parameter("aTelefon", Telefon),
                new DatabaseLibrary.Parameter("bHalbVon", HalbtagsVon),
                new DatabaseLibrary.Parameter("bHalbBis", HalbtagsBis),
                new DatabaseLibrary.Parameter("dateVon", VonDatum),
                new DatabaseLibrary.Parameter("dateBis", BisDatum),
                new DatabaseLibrary.Parameter("aBemerkungen", Bemerkungen),
                new DatabaseLibrary.Parameter("AnschriftID", Anschrift.ID),
                new DatabaseLibrary.Parameter("eOptionen", UnabhängigSchichtplan ? 1 : 0)
            };
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            PersonalID = rd.GetInt32("PersonalID");
            VonDatum = rd.GetDateTime("dateVon");
            BisDatum = rd.GetDateTime("dateBis");
            HalbtagsVon = rd.GetBoolean("bHalbVon");
            HalbtagsBis = rd.GetBoolean("bHalbBis");
            Anschrift = new Anschrift(rd.GetInt32("AnschriftID"));
            Telefon = rd.GetString("aTelefon");
            Bemerkungen = rd.GetString("aBemerkungen");
            VertretungID = rd.GetNullableInt("VertretungID");
            // The type comes from the shared Urlaubsart cache rather than from a separate query.
            Urlaubsart = Urlaubsart.Cache.Get(rd.GetInt32("UrlaubsartID"));
            Erstellungsdatum = rd.GetDateTime("dateErstellt");
            var optionen = rd.GetInt32("eOptionen");
            UnabhängigSchichtplan = Util.HasFlag(optionen, (int)UrlaubOptionen.UnabhängigSchichtplan);

            // Only rows from LoadAsArbeitskraft's join carry RessourcenHeaderID; those vacations
            // are booked against that Arbeitskraft, and all others against the employee, as in the
            // first constructor.
            if (rd.TryGetOrdinal("RessourcenHeaderID") >= 0)
            {
                RessourceTyp = RessourceTyp.Arbeitskraft;
                RessourceID = rd.GetInt32("RessourcenHeaderID");
            }
            else
            {
                RessourceTyp = RessourceTyp.Mitarbeiter;
                RessourceID = PersonalID;
            }
        }

        /// <summary>
        /// Saves the address along with the vacation; DeletePost removes it again when the vacation
        /// is deleted.
        /// </summary>
        protected override void SavePrä(bool OnlyIfModified)
        {
            Anschrift.Save();
        }

        protected override void DeletePost()
        {
            Anschrift.Delete();
        }


        /// <summary>
        /// Returns the planning days inside the vacation whose target status is Urlaub. It also
        /// returns the weighted day count and the sums of both time-account values over those days.
        /// </summary>
        public IEnumerable<EinsatzplanungTag> GetBetroffeneTage(out decimal AnzahlTage, out int UrlaubKonto, out int SchichtplanKonto, EinsatzplanungRessource Cache = null)
        {
            // This is a deferred filter: each Sum below and the caller's own enumeration run it
            // again.
            var tage = GetEinsatzplanungTage(Cache).Where(w => w.Soll.Status == SollStatus.Urlaub);

            // A start day counts 0.5 when HalbtagsVon is set, an end day 0.5 when HalbtagsBis is
            // set, and any other day 1. A single-day vacation with either flag counts 0.5.
            // Example: Monday to Friday with HalbtagsVon, all five days in Urlaub status, gives
            // 4.5.
            AnzahlTage = tage.Sum(s => HalbtagsVon && s.Datum == VonDatum ? 0.5M : HalbtagsBis && s.Datum == BisDatum ? 0.5M : 1);
            UrlaubKonto = tage.Sum(s => s.Zeitkonto.Urlaub);
            SchichtplanKonto = tage.Sum(s => s.Zeitkonto.Schichtplan);
            return tage;
        }

        public override string GetZeitspanneString()
        {
            // Adds a translated "halbtags" marker to whichever end is a half day, plus a note when
            // UnabhängigSchichtplan is set; null parts add nothing to the string.
            return Zeitspanne.GetZeitspanneString(VonDatum, BisDatum, true, HalbtagsVon ? " (" + Sprachtools.Translate("halbtags") + ")" : null, HalbtagsBis ? " (" + Sprachtools.Translate("halbtags") + ")" : null)
                + (UnabhängigSchichtplan ? " (" + Sprachtools.Translate("unabh. Schichtplan") + ")" : null);
        }





        /// <summary>
        /// Binds Urlaub to table urlaub with key UrlaubID; the lambda is how Load and LoadByQuery
        /// create each object.
        /// </summary>
        public static TableDefinition<Urlaub> Definition { get; } = new TableDefinition<Urlaub>("urlaub", "UrlaubID", (id, load) => new Urlaub(id, load), Sprachtools.Translate("Urlaub"), null);

        public static List<Urlaub> Load(int? PersonalID, DateTime? VonDatum, DateTime? BisDatum)
        {
            // WHERE 1=1 lets each optional filter be appended with AND, and a null argument adds
            // nothing. The date filters select every vacation that overlaps the range: for days 10
            // to 20, a vacation on days 18 to 25 passes, since 10 <= 25 and 20 >= 18.
            return Definition.Load(" WHERE 1=1" +
                (PersonalID == null ? null : (" AND PersonalID=" + PersonalID)) +
                (VonDatum == null ? null : (" AND " + VonDatum.Value.Date.ValueToDBValue() + "<=dateBis")) +
                (BisDatum == null ? null : (" AND " + BisDatum.Value.Date.ValueToDBValue() + ">=dateVon"))
                 + " ORDER BY dateVon");
        }

        public static List<Urlaub> LoadAsArbeitskraft(int? RessourcenHeaderID, DateTime? VonDatum, DateTime? BisDatum)
        {
            // Uses the same filters as Load, but the inner join adds RessourcenHeaderID, so
            // LoadFieldsRaw books each result against the Arbeitskraft. Vacations of persons
            // without an arbeitskraft row are left out, and a person with several rows yields one
            // object per row.
            return Definition.LoadByQuery(
                " SELECT urlaub.*, arbeitskraft.RessourcenHeaderID FROM urlaub JOIN arbeitskraft ON arbeitskraft.PersID = urlaub.PersonalID "
                + " WHERE 1=1"
                + (RessourcenHeaderID == null ? null : (" AND RessourcenHeaderID=" + RessourcenHeaderID))
                + (VonDatum == null ? null : (" AND " + VonDatum.Value.Date.ValueToDBValue() + "<=dateBis"))
                + (BisDatum == null ? null : (" AND " + BisDatum.Value.Date.ValueToDBValue() + ">=dateVon"))
                + " ORDER BY dateVon");
        }
    }



    /// <summary>
    /// Sick-note balance of one employee, computed once in the constructor.
    /// </summary>
    [Journaltyp(" Krankmeldungskonto", "Krankmeldungskonto", (int)Module.Personalwesen, 0)]
    public class Krankmeldungskonto
    {
        /// <summary>
        /// Optional planning cache passed to each Krankmeldung.GetBetroffeneTage call.
        /// </summary>
        private EinsatzplanungRessource cache = null;


        public Krankmeldungskonto(Mitarbeiter Mitarbeiter, EinsatzplanungRessource Cache = null)
        {
            cache = Cache;


            MitarbeiterID = Mitarbeiter.ID;
            KrankmeldungTageVortrag = Mitarbeiter.KrankmeldungTageVortrag;
            Abschlussjahr = Mitarbeiter.Abschlussjahr;
            Load();
        }

        /// <summary>
        /// Reads the carry-over and closing year from personal, and throws when no employee row
        /// matches.
        /// </summary>
        public Krankmeldungskonto(int MitarbeiterID, EinsatzplanungRessource Cache = null)
        {
            cache = Cache;


            this.MitarbeiterID = MitarbeiterID;

            using (var rd = DbConnection.Current.getResultReaderEx(" SELECT krankVortrag, jahr FROM personal LEFT JOIN pjahresabschluss pj ON pj.pJahresabschlussID=personal.pJahresabschlussID WHERE PersID = " + MitarbeiterID))
            {
                if (rd.Read())
                {
                    KrankmeldungTageVortrag = rd.GetInt32("krankVortrag");
                    // A year of 0 is treated as no closing year.
                    Abschlussjahr = rd.GetInt32("jahr") == 0 ? null : rd.GetInt32("jahr");
                }
                else
                    throw new Exception(string.Format("Mitarbeiter mit ID {0} existiert nicht.", MitarbeiterID));
            }

            Load();
        }



        [Journalfeld("Mitarbeiter", 0, typeof(Mitarbeiter))]
        public int MitarbeiterID { get; }
        [Journalfeld("Krankmeldungstage Vortrag", 1, typeof(Int32Control))]
        public int KrankmeldungTageVortrag { get; }
        public int? Abschlussjahr { get; }




        [Journalfeld("Tage Vorjahre", 10, typeof(Int32Control))]
        public int TageVorjahre { get; private set; }



        [Journalfeld("Tage lfd. Jahr", 20, typeof(Int32Control))]
        public int TageLfdJahr { get; private set; }



        [Journalfeld("Tage Folgejahr", 30, typeof(Int32Control))]
        public int TageFolgejahr { get; private set; }



        [Journalfeld("Offene Krankmeldungen", 20, typeof(ListControl<Krankmeldung>))]
        public List<Krankmeldung> KrankmeldungenOffen { get; private set; }

        public int KalendertageLetzte12Monate { get; private set; }


        /// <summary>
        /// Must run only once per object, since the counters start at zero and are only added to.
        /// </summary>
        private void Load()
        {
            // Open notes are those starting after the closing year; with no closing year the
            // filter becomes YEAR(dateVon) > 0.
            KrankmeldungenOffen = Krankmeldung.Definition.Load(" WHERE PersonalID=" + MitarbeiterID + " AND YEAR(dateVon)>" + Abschlussjahr.GetValueOrDefault(), " ORDER BY dateVon");

            foreach (var k in KrankmeldungenOffen)
            {
                // Notes starting in closing year + 1 count toward the current year, and + 2 toward
                // the next. With a null Abschlussjahr both comparisons are false and neither
                // counter grows. Count() makes every affected day a whole day.
                if (k.VonDatum.Year == (Abschlussjahr + 1))
                {
                    TageLfdJahr += k.GetBetroffeneTage(out var d, out var d2, cache).Count();
                }
                else if (k.VonDatum.Year == (Abschlussjahr + 2))
                {
                    TageFolgejahr += k.GetBetroffeneTage(out var d, out var d2, cache).Count();
                }
            }

            // Earlier years come from the monthly accounts up to the closing year, with 0 as the
            // ToNullsafeInt fallback, plus the stored carry-over.
            TageVorjahre = DbConnection.Current.getScalar(" SELECT SUM(KrankmeldungTage) FROM pmonatskonto WHERE PersID=" + MitarbeiterID + " AND Jahr <= " + Abschlussjahr.GetValueOrDefault()).ToNullsafeInt(0) + KrankmeldungTageVortrag;

            KalendertageLetzte12Monate = GetKrankKalendertageLetzte12Monate(MitarbeiterID);
        }


        /// <summary>
        /// Counts calendar days of sick notes in the last 12 months up to today, clipping each note
        /// to that window and counting both ends. Only notes whose type has the
        /// AuswertungKrankmeldungstageAnPersonalübergeben bit set count; notes without a type fail
        /// the test through the LEFT JOIN's NULL. Example: a note starting 5 days before the window
        /// and ending 3 days into it gives 3 + 1 = 4.
        /// </summary>
        public static int GetKrankKalendertageLetzte12Monate(int MitarbeiterID)
        {
            return Convert.ToInt32(DbConnection.Current.getScalar(
                @" SELECT 
  	SUM(DATEDIFF(
    		IF(dateBis > CURDATE(), CURDATE(), dateBis), 
    		IF(dateVon < CURDATE() - INTERVAL 12 MONTH, CURDATE() - INTERVAL 12 MONTH, dateVon)
 	) + 1) AS totalKrankheitstage
 FROM krankmeldungen km
 LEFT JOIN krankmeldungsart kma ON km.KrankmeldungsartID = kma.KrankmeldungsartID
 WHERE PersonalID = " + MitarbeiterID + @" AND (kma.eOptionen & " + (int)KrankmeldungsartOptionen.AuswertungKrankmeldungstageAnPersonalübergeben + @") = " + (int)KrankmeldungsartOptionen.AuswertungKrankmeldungstageAnPersonalübergeben + @" 
   AND dateBis >= CURDATE() - INTERVAL 12 MONTH
  AND dateVon <= CURDATE();"));
        }
    }




    /// <summary>
    /// Vacation balance of one employee. Entitlements come from the constructor and booked days
    /// from UrlaubeOffen; BeanspruchteTage splits those days across carry-over, current year and
    /// next year.
    /// </summary>
    [Journaltyp(" Urlaubskonto", "Urlaubskonto", (int)Module.Personalwesen, (int)JournaltypOptions.IgnoreNavigationWarning)]
    public class Urlaubskonto
    {
        /// <summary>
        /// Cache for BeanspruchteTage, filled on the first read; its inputs are not reassigned
        /// after construction.
        /// </summary>
        private (decimal TageVorjahr, decimal TageLfdJahr, decimal TageLfdJahrVorausAnDenFolgejahr, decimal TageVorjahrVorAusAnDenFolgejahr)? zeitkontoTage = null;
        private EinsatzplanungRessource cache = null;


        /// <summary>
        /// Takes the entitlement values from the Mitarbeiter object without a query.
        /// </summary>
        public Urlaubskonto(Mitarbeiter Mitarbeiter, EinsatzplanungRessource Cache = null)
        {
            cache = Cache;

            MitarbeiterID = Mitarbeiter.ID;
            JahresurlaubTage = Mitarbeiter.JahresurlaubTage;
            ZusatzurlaubTage = Mitarbeiter.ZusatzurlaubTage;
            UrlaubVortragVorjahr = Mitarbeiter.UrlaubVortragVorjahr;
            UrlaubVortragVerfallen = Mitarbeiter.UrlaubVortragVerfallen;
            Abschlussjahr = Mitarbeiter.Abschlussjahr;
            Load();
        }

        public Urlaubskonto(int MitarbeiterID, EinsatzplanungRessource Cache = null)
        {
            cache = Cache;

            this.MitarbeiterID = MitarbeiterID;

            using (var rd = DbConnection.Current.getResultReaderEx(" SELECT fpAnzUtage, fpRestVJ, fpZusatzurl, fpVerfallenerUrl, jahr FROM personal LEFT JOIN pjahresabschluss pj ON pj.pJahresabschlussID=personal.pJahresabschlussID WHERE PersID = " + MitarbeiterID))
            {
                if (rd.Read())
                {
                    JahresurlaubTage = rd.GetDecimal("fpAnzUtage");
                    UrlaubVortragVorjahr = rd.GetDecimal("fpRestVJ");
                    ZusatzurlaubTage = rd.GetDecimal("fpZusatzurl");
                    UrlaubVortragVerfallen = rd.GetDecimal("fpVerfallenerUrl");
                    // A year of 0 is treated as no closing year.
                    Abschlussjahr = rd.GetInt32("jahr") == 0 ? null : rd.GetInt32("jahr");
                }
                else
                    throw new Exception(string.Format("Mitarbeiter mit ID {0} existiert nicht.", MitarbeiterID));
            }

            Load();
        }


        [Journalfeld("Mitarbeiter", 0, typeof(Mitarbeiter))]
        public int MitarbeiterID { get; }
        [Journalfeld("Jahresurlaub", 3, typeof(DecimalControl))]
        public decimal JahresurlaubTage { get; }
        [Journalfeld("Zusatzurlaub", 4, typeof(DecimalControl))]
        public decimal ZusatzurlaubTage { get; }
        [Journalfeld("Urlaubsvortrag Vorjahr", 5, typeof(DecimalControl))]
        public decimal UrlaubVortragVorjahr { get; }
        [Journalfeld("Urlaubsvortrag verfallen", 6, typeof(DecimalControl))]
        public decimal UrlaubVortragVerfallen { get; }
        public int? Abschlussjahr { get; }


        [Journalfeld("Offene Urlaube", 10, typeof(ListControl<Urlaub>))]
        public List<Urlaub> UrlaubeOffen { get; private set; }



        /// <summary>
        /// A negative carry-over is kept as a deficit; otherwise the expired part is deducted,
        /// floored at 0. Example: 5 carried and 2 expired give 3, while 2 carried and 5 expired
        /// give 0.
        /// </summary>
        [Journalfeld("Urlaubsvortrag Saldo", 20, typeof(DecimalControl))]
        public decimal UrlaubVortragSaldo => UrlaubVortragVorjahr < 0 ? UrlaubVortragVorjahr : Math.Max(0, UrlaubVortragVorjahr - UrlaubVortragVerfallen);
        [Journalfeld("Urlaub gesamt", 20, typeof(DecimalControl))]
        public decimal UrlaubGesamt => JahresurlaubTage + ZusatzurlaubTage + UrlaubVortragSaldo;
        [Journalfeld("Urlaub gesamt Folgejahr", 21, typeof(DecimalControl))]
        public decimal UrlaubGesamtFolgejahr => JahresurlaubTage;

        [Journalfeld("Beanspruchte Tage", 30, typeof(Control))]
        public (decimal TageVorjahr, decimal TageLfdJahr, decimal TageLfdJahrVorausAnDenFolgejahr, decimal TageVorjahrVorAusAnDenFolgejahr) BeanspruchteTage
        {
            get
            {
                if (zeitkontoTage == null)
                {
                    decimal TageVorjahr = 0;
                    decimal TageLfdJahr = 0;
                    decimal TageLfdJahrVorAusAnDenFolgejahr = 0;
                    decimal TageVorjahrVorAusAnDenFolgejahr = 0;

                    foreach (var u in UrlaubeOffen)
                    {
                        // Only vacation types with Abgezogen set reduce the balance. A start in
                        // closing year + 1 counts for the current year, and + 2 counts as an
                        // advance booking against the next year. With no closing year nothing
                        // matches and all four values stay 0.
                        if (u.Urlaubsart.Abgezogen)
                        {
                            if (u.VonDatum.Year == (Abschlussjahr + 1))
                            {
                                u.GetBetroffeneTage(out var AnzahlTage, out var d, out var d2, cache);
                                TageLfdJahr += AnzahlTage;
                            }
                            else if (u.VonDatum.Year == (Abschlussjahr + 2))
                            {
                                u.GetBetroffeneTage(out var AnzahlTage, out var d, out var d2, cache);
                                TageVorjahrVorAusAnDenFolgejahr += AnzahlTage;
                            }
                        }
                    }

                    // Current-year days are taken from the carry-over balance first. With a
                    // negative balance the else branch runs, so TageVorjahr turns negative and
                    // TageLfdJahr grows by the deficit: a balance of -1 and 10 days give -1 and
                    // 11.
                    var tagvj = UrlaubVortragSaldo;
                    if (TageLfdJahr <= tagvj)
                    {
                        TageVorjahr += TageLfdJahr;//Resturlaub nehmen
                        TageLfdJahr -= TageLfdJahr;
                    }
                    else
                    {
                        TageVorjahr += tagvj;
                        TageLfdJahr -= tagvj;
                    }

                    // Days beyond the annual plus extra entitlement move to the next year. The
                    // amount is capped so that it, plus the next-year advance bookings, doesn't
                    // exceed UrlaubGesamtFolgejahr, and a negative result moves nothing. Example:
                    // 30 annual, 0 extra, balance 3, 35 days this year and 2 next year. The
                    // carry-over takes 3, leaving 32; 2 move, leaving 30.
                    var _JahresurlaubTage = TageLfdJahr - (JahresurlaubTage + ZusatzurlaubTage);
                    if (TageVorjahrVorAusAnDenFolgejahr + _JahresurlaubTage > UrlaubGesamtFolgejahr)
                        _JahresurlaubTage = UrlaubGesamtFolgejahr - TageVorjahrVorAusAnDenFolgejahr;

                    if (_JahresurlaubTage >= 0)
                    {
                        TageLfdJahrVorAusAnDenFolgejahr += _JahresurlaubTage;
                        TageLfdJahr -= _JahresurlaubTage;//in das Folgejahr übertragen
                    }

                    zeitkontoTage = (TageVorjahr, TageLfdJahr, TageLfdJahrVorAusAnDenFolgejahr, TageVorjahrVorAusAnDenFolgejahr);
                }

                return zeitkontoTage.Value;
            }
        }


        [Journalfeld("Resturlaub", 40, typeof(DecimalControl))]
        public decimal Rest => UrlaubGesamt - BeanspruchteTage.TageLfdJahr - BeanspruchteTage.TageVorjahr;
        [Journalfeld("Resturlaub Folgejahr", 41, typeof(DecimalControl))]
        public decimal RestFolgejahr => UrlaubGesamtFolgejahr - BeanspruchteTage.TageVorjahrVorAusAnDenFolgejahr - BeanspruchteTage.TageLfdJahrVorausAnDenFolgejahr;



        private void Load()
        {
            // Loads every vacation starting after the closing year, whatever its Urlaubsart;
            // BeanspruchteTage filters by Abgezogen later.
            UrlaubeOffen = Urlaub.Definition.Load(" WHERE PersonalID = " + MitarbeiterID + " AND YEAR(dateVon) > " + Abschlussjahr.GetValueOrDefault(), " ORDER BY dateVon");
        }
    }
}
