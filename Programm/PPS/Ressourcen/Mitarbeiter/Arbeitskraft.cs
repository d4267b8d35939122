/*
 * Represents a worker as a planning resource, backed by an employee, a temp worker or an external
 * supplier, and stored in three linked rows: Arbeitskraft, RessourcenDetailDatensatz and
 * RessourcenHeader. The parameterless constructor prepares an unsaved record; the id and number
 * constructors read the joined rows through Load. Before an existing record is changed,
 * QueryEditmode locks the header row and reloads it. Save then writes all three tables and copies
 * the cost back to the personnel record in one transaction, while Delete checks references before
 * removing the rows. Most setters log old and new values through History, and two static
 * dictionaries hold cached instances and earlier cost values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using PersonalModul;
using Mgmt.EinsatzPlanung;
using PPS.Konstanten;
using DatabaseLibrary;
using PPS.Enumerations;
using PPS.Planung;
using PPS.Planung.Technologien.Logging;
using FiBuModul.Kostenstelle;
using PPS.Organisationseinheiten;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Base;
using WaWi.Geschäftspartner;
using Daten;
using CallaTia;
using CallaTia.Basis;

namespace PPS.Ressourcen.Mitarbeiter
{
    /// <summary>
    /// Beschreibung der Klasse Arbeitskraft.
    /// </summary>
    public class Arbeitskraft : Ressource, ILockableDatensatz, IPersonalArbeitskraft
    {
        /// <summary>
        /// The user is fixed at construction, and its database connection is used for every read
        /// and write of this instance.
        /// </summary>
        private readonly User user;
        /// <summary>
        /// Null means caching is off. CacheDataFromDB creates or drops the dictionary, and
        /// GetArbeitskraft fills it, with one shared instance per ID.
        /// </summary>
        private static Dictionary<int, Arbeitskraft> ht_cacheArbeitskraft = null;
        private DbConnection dbConn;
        // Wird für den Abschluss benötigt da dort auch die Historie wegfallen soll
        public bool WasNew;
        /// <summary>
        /// Shared by all instances and keyed by ID. UpdateKostenTS writes an earlier KostenTS here
        /// and GetOldKostenTS reads it back; entries are never removed in this class.
        /// </summary>
        private static Dictionary<int, decimal> arbeitskraftKostenDictionary = new Dictionary<int, decimal>();

        /// <summary>
        /// Stays null until Load runs or Save inserts a new record. Editiermodus and LeaveEditmode
        /// allow null, but QueryEditmode calls it directly.
        /// </summary>
        private DataRowLocker rowLocker;
        /// <summary>
        /// Filled lazily from the linked employee by AlternativeLohnkostenTabelle.
        /// </summary>
        private ZephirDataTable alternativeLohnkostenTabelle;
        /// <summary>
        /// May stay null, in which case EinheitLohn returns the unit with ID 12 without storing it.
        /// </summary>
        private Einheit einheitlohn;
        private HistoryLogHelper histLogHelper;
        /// <summary>
        /// Loaded once on first access to Abwesenheiten and never refreshed afterwards.
        /// </summary>
        private List<Abwesenheit> abwesenheiten;

        /// <summary>
        /// Prepares an unsaved record: the creation time comes from the database clock, the
        /// standard Werkbereich is assigned and an empty Kostenobjekt is created. No row exists
        /// until Save inserts it.
        /// </summary>
        public Arbeitskraft()
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;

            // Das Modified muss gesetzt sein, da der Datensatz dann beim Speichern auf 
            // jeden Fall aktualisiert wird, auch wenn ich hier nichts ändere
            IsNew = true;
            Modified = true;
            IsoCode isoCode = User.Current.IsoCode;
            // The match-code JSON is built for the current user's ISO code, the same way Load does
            // it.
            zjMatchCode = new ZJson(isoCode);

            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                // Optionale Ausgangsdaten setzen
                AngelegtAm = dbConn.GetDateTime(false);
                Werkbereich = Werkbereich.GetStandardwerkbereich();

                // Kostenobjekt erzeugen
                Kostenobjekt = new Kostenobjekt();

                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                // Only the message is carried over, so the original exception is not attached as
                // an inner exception here.
                throw new ApplicationException(ex.Message);
            }
        }

        public Arbeitskraft(int id)
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            // ID is set before Load so that later calls such as QueryEditmode, which reloads by
            // ID, work on the same row.
            ID = id;
            // Load throws ZephirRecordNotFoundException if no joined row with the Arbeitskraft
            // type exists for this ID.
            Load(id);
        }

        public Arbeitskraft(string nummer)
        {
            user = User.Current;
            dbConn = user.Datenbankverbindung;

            // Looks up the record by the aNummer of its header row, and only the first matching
            // row is used. The reader is disposed before Load opens its own reader.
            using (IDataReaderEx reader = dbConn.getResultReaderEx(
                "SELECT ArbeitskraftID from Arbeitskraft a left join Ressourcenheader h " +
                "on h.RessourcenHeaderID = a.ressourcenheaderId " +
                "where h.aNummer=@nummer", new Parameter("nummer", nummer)))
            {
                if (!reader.Read())
                {
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Arbeitskraft wurde nicht gefunden!"));
                }
                ID = reader.GetInt32("ArbeitskraftID");
            }
            Load(ID);
        }

        /// <summary>
        /// Null when neither an employee nor a temp worker is linked; an external supplier alone
        /// gives null.
        /// </summary>
        public RessourceTyp RessourceTyp { get { return PersonalBase?.RessourceTyp; } }

        public override string Nummer
        {
            get
            {
                // C# treats null strings as empty when concatenating, so with no personnel record
                // the result is "". A prefix "X" with number "42" gives "X42".
                return PersonalBase?.NummerKürzel + PersonalBase?.Nummer;
            }
        }

        public PersonalModul.Mitarbeiter Mitarbeiter
        {
            get
            {
                // Loaded on first access through LoadCached and then kept. PersonalID 0 returns
                // null without storing anything, and the setter does not change PersonalID.
                if (mitarbeiter == null)
                {
                    if (PersonalID == 0)
                    {
                        return null;
                    }
                    else
                    {
                        mitarbeiter = PersonalModul.Mitarbeiter.LoadCached(PersonalID);
                    }
                }
                return mitarbeiter;
            }
            set
            {
                mitarbeiter = value;
            }
        }
        private PersonalModul.Mitarbeiter mitarbeiter = null;

        public int PersonalID
        {
            // 0 means no employee. Load fills it from PersID, where a null column gives 0.
            get;
            set;
        }

        public int ExternerMitarbeiterLieferantID
        {
            get;
            set;
        }

        public int LeiharbeiterID
        {
            get;
            set;
        }

        public PersonalModul.Leiharbeiter.Leiharbeiter Leiharbeiter
        {
            get
            {
                // Follows the same lazy pattern as Mitarbeiter, keyed by LeiharbeiterID, where 0
                // means none.
                if (leiharbeiter == null)
                {
                    if (LeiharbeiterID == 0)
                    {
                        return null;
                    }
                    else
                    {
                        leiharbeiter = PersonalModul.Leiharbeiter.Leiharbeiter.LoadCached(LeiharbeiterID);
                    }
                }
                return leiharbeiter;
            }
            set
            {
                leiharbeiter = value;
            }
        }
        private PersonalModul.Leiharbeiter.Leiharbeiter leiharbeiter = null;

        /// <summary>
        /// The "as" cast binds tighter than "??", so the employee wins and the temp worker is used
        /// only when no employee is linked.
        /// </summary>
        public PersonalBase PersonalBase { get { return Mitarbeiter ?? Leiharbeiter as PersonalBase; } }

        internal WaWi.Geschäftspartner.Lieferant ExternerMitarbeiter
        {
            get
            {
                // Loaded through the Lieferant constructor on first access and kept afterwards. An
                // ID of 0 returns null.
                if (externerMitarbeiter == null)
                {
                    if (ExternerMitarbeiterLieferantID == 0)
                    {
                        return null;
                    }
                    externerMitarbeiter = new Lieferant(ExternerMitarbeiterLieferantID);
                }
                return externerMitarbeiter;
            }
            set
            {
                externerMitarbeiter = value;
            }
        }
        private WaWi.Geschäftspartner.Lieferant externerMitarbeiter;

        public bool NochAktiv
        {
            get
            {
                // False when no employee or temp worker is linked, for example for an external
                // supplier.
                return PersonalBase?.NochAktiv ?? false;
            }
        }

        public bool AktivLautDatum
        {
            get { return PersonalBase?.AktivLautDatum ?? false; }
        }

        public DateTime DateEintritt
        {
            get
            {
                // Returns DateTime.MinValue when there is no personnel record or no entry date;
                // DateAustritt below does the same.
                DateTime? eintrittsdatum = PersonalBase?.EintrittsDatum?.Datum;
                return eintrittsdatum ?? new DateTime();
            }
        }

        public DateTime DateAustritt
        {
            get
            {
                DateTime? austrittsdatum = PersonalBase?.AustrittsDatum?.Datum;
                return austrittsdatum ?? new DateTime();
            }
        }

        /// <summary>
        /// Gibt den Name der Arbeitskraft zurück
        /// </summary>
        public override string Bezeichnung
        {
            get
            {
                // The external supplier's company name takes precedence. Otherwise the name is
                // "Name, Vorname", so N and V give "N, V", and the result is "" when no personnel
                // record exists.
                if (ExternerMitarbeiter != null && externerMitarbeiter != null)
                {
                    return externerMitarbeiter.FirmBez1;
                }
                if (PersonalBase == null)
                {
                    return "";
                }
                return PersonalBase.Name + ", " + PersonalBase.Vorname;
            }
        }

        public static bool CacheDataFromDB
        {
            get
            {
                return ht_cacheArbeitskraft != null;
            }
            // Setting true creates an empty cache only if none exists, so cached entries stay.
            // Setting false discards all cached instances.
            set
            {
                if (!value && ht_cacheArbeitskraft != null)
                {
                    ht_cacheArbeitskraft = null;
                }
                else if (value && ht_cacheArbeitskraft == null)
                {
                    ht_cacheArbeitskraft = new Dictionary<int, Arbeitskraft>();
                }
            }
        }

        public Einheit EinheitLohn
        {
            get
            {
                // The fallback is not stored, so einheitlohn stays null until it is set.
                return einheitlohn ?? EinheitenTabelle.GetEinheitByID(12);
            }
            set
            {
                einheitlohn = value;
            }
        }

        public int TeamID
        {
            get;
            set;
        }

        public override FapTyp FapTyp
        {
            get
            {
                return FapTyp.Arbeitskraft;
            }
        }

        public override int SchichtplanSetID
        {
            get
            {
                // Taken from the linked employee or temp worker; 0 when neither exists.
                if (PersonalBase != null)
                {
                    return PersonalBase.SchichtplanSetID;
                }
                return 0;
            }
        }

        /// <summary>
        /// Loads every absence of this header over the full DateTime range on first access. The
        /// list is tied to the RessourcenHeaderID current at that moment.
        /// </summary>
        public override List<Abwesenheit> Abwesenheiten => abwesenheiten ?? (abwesenheiten = Abwesenheit.LoadAbwesenheiten(RessourceTyp.Arbeitskraft, RessourcenHeaderID, DateTime.MinValue, DateTime.MaxValue));

        public FiBuModul.Kostenstelle.Kostenstelle Kostenstelle
        {
            get
            {
                // Checks the employee first, then the temp worker, then the external supplier, and
                // uses the first non-zero cost-centre ID. A found cost centre is kept for later
                // calls, while null is computed again each time. The supplier branch reads the
                // backing field, so it applies only once ExternerMitarbeiter has been loaded or
                // set.
                if (kst == null)
                {
                    if (Mitarbeiter == null || Mitarbeiter.KostenstelleID == 0)
                    {
                        if (Leiharbeiter == null || Leiharbeiter.KostenstelleID == 0)
                        {
                            if (externerMitarbeiter == null || externerMitarbeiter.KostenStelleID == 0)
                            {
                                return null;
                            }
                            else
                            {
                                return kst = new FiBuModul.Kostenstelle.Kostenstelle(User.Current, externerMitarbeiter.KostenStelleID);
                            }
                        }
                        else
                        {
                            return kst = new FiBuModul.Kostenstelle.Kostenstelle(User.Current, Leiharbeiter.KostenstelleID);
                        }
                    }
                    else
                    {
                        return kst = new FiBuModul.Kostenstelle.Kostenstelle(User.Current, Mitarbeiter.KostenstelleID);
                    }
                }
                else
                {
                    return kst;
                }
            }
        }

        public FiBuModul.Kostenstelle.Kostenstelle Kostenträger
        {
            get
            {
                // Uses the same order and caching as Kostenstelle, but with the cost-object IDs.
                if (ktr == null)
                {
                    if (Mitarbeiter == null || Mitarbeiter.KostenträgerID == 0)
                    {
                        if (Leiharbeiter == null || Leiharbeiter.KostenträgerID == 0)
                        {
                            if (externerMitarbeiter == null || externerMitarbeiter.KostenTraegerID == 0)
                            {
                                return null;
                            }
                            else
                            {
                                return ktr = new FiBuModul.Kostenstelle.Kostenstelle(User.Current, externerMitarbeiter.KostenTraegerID);
                            }
                        }
                        else
                        {
                            return ktr = new FiBuModul.Kostenstelle.Kostenstelle(User.Current, Leiharbeiter.KostenträgerID);
                        }
                    }
                    else
                    {
                        return ktr = new FiBuModul.Kostenstelle.Kostenstelle(User.Current, Mitarbeiter.KostenträgerID);
                    }
                }
                else
                {
                    return ktr;
                }
            }
        }

        public decimal Lohnkosten_min
        {
            get
            {
                // Cost per minute. The employee's value is used as stored. A temp worker's
                // Kostensatz is divided by 60 unless its unit is Minute, so 30 gives 0.5. With
                // neither linked the result is 0.
                if (Mitarbeiter != null)
                {
                    return Mitarbeiter.Lohnkosten_min;
                }
                else if (Leiharbeiter != null)
                {
                    if (Leiharbeiter.KostenPro != PersonalModul.Leiharbeiter.Kostensatzeinheit.Minute)
                    {
                        return Leiharbeiter.Kostensatz / 60;
                    }
                    else
                    {
                        return Leiharbeiter.Kostensatz;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        public decimal FaktorVKalk
        {
            get
            {
                // The employee's own factor, otherwise 1 for a temp worker or a loaded external
                // supplier, and 0 when nothing is linked.
                if (Mitarbeiter != null)
                {
                    return Mitarbeiter.FaktorVKalk;
                }
                else if (Leiharbeiter != null)
                {
                    return 1;
                }
                else if (externerMitarbeiter != null) // Externer Unternehmen
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gibt das Team dem die Arbeitskraft zugeordnet ist zurück
        /// </summary>
        public ArbeitskraftGruppe Team
        {
            get
            {
                // Loaded from TeamID on first access; TeamID 0 gives null.
                if (aktTeam == null)
                {
                    if (TeamID == 0)
                    {
                        return null;
                    }
                    else
                    {
                        return aktTeam = new ArbeitskraftGruppe(TeamID);
                    }
                }
                else
                {
                    return aktTeam;
                }
            }
            set
            {
                // Compares against the backing field, not the getter, so changing a team that has
                // not been loaded yet is logged as a first assignment. Removals and first
                // assignments pass false as second argument, while a real change uses the default.
                if (aktTeam != null && value == null)
                {
                    History.AddEntry(new HistoryCheckEntry(string.Empty, string.Empty, ArbeitskraftKonstanten.TEAM_PROPNAME), false);
                }
                else if (aktTeam == null && value != null)
                {
                    History.AddEntry(new HistoryCheckEntry(string.Empty, value.Bezeichnung, ArbeitskraftKonstanten.TEAM_PROPNAME), false);
                }
                else if (aktTeam != null && value != null)
                {
                    History.AddEntry(new HistoryCheckEntry(aktTeam.Bezeichnung, value.Bezeichnung, ArbeitskraftKonstanten.TEAM_PROPNAME));
                }

                aktTeam = value;

                if (value == null)
                {
                    TeamID = 0;
                }
                else
                {
                    // TeamID follows the new value so that Save and later reloads of Team agree
                    // with it.
                    TeamID = value.ID;
                }
            }
        }
        private ArbeitskraftGruppe aktTeam;

        public override string BeschreibungRTF
        {
            get { return base.BeschreibungRTF; }
            set
            {
                // The old and new text is logged before the base value changes. Load sets this
                // while History is disabled, so reading a record adds no entries.
                History.AddEntry(new HistoryCheckEntry(base.BeschreibungRTF, value, Konstanten.Konstanten.BEMERK_PROPNAME));
                base.BeschreibungRTF = value;
            }
        }

        public override string BeschreibungHistoryRTF
        {
            get { return base.BeschreibungHistoryRTF; }
            set
            {
                History.AddEntry(new HistoryCheckEntry(base.BeschreibungHistoryRTF, value, Konstanten.Konstanten.BEMERKHIST_PROPNAME));
                base.BeschreibungHistoryRTF = value;
            }
        }

        /// <summary>
        /// Only the RessourcenStatus getter sets these, and only while automatic locking is active.
        /// </summary>
        public DateTime? GesperrtVon { get; private set; }
        public DateTime? GesperrtBis { get; private set; }

        public override RessourcenStatus RessourcenStatus
        {
            get
            {
                // With the licensed automatic lock and a status other than Inaktiv, today's
                // planned shift decides the status. A shift day sets Frei and clears the lock
                // period. Anything else sets Gesperrt, including no planning at all, in which case
                // the dates stay null.
                if (RessourcenSperreAutomatisch && ressourcenStatus != RessourcenStatus.Inaktiv)
                {
                    var einsatzplanungHeute = PersonalBase?.GetEinsatzplanungHeute();
                    if (einsatzplanungHeute?.Soll.Status == SollStatus.Schichttag)
                    {
                        ressourcenStatus = RessourcenStatus.Frei;
                        GesperrtVon = null;
                        GesperrtBis = null;
                    }
                    else
                    {
                        ressourcenStatus = RessourcenStatus.Gesperrt;
                        // "&&" binds tighter than "||", so each clause pairs one planned status
                        // with its absence type: Urlaub with vacation, Krankmeldung with sick
                        // leave, and excused or time-reduction absence only with a Fehlzeit
                        // covering the whole shift. The first match gives the lock period.
                        var sollRelevantAbwesenheit = einsatzplanungHeute?.Soll.Abwesenheiten.Where(w =>
                            einsatzplanungHeute.Soll.Status == SollStatus.Urlaub && w is PersonalModul.Arbeitszeiterfassung.Urlaub
                            || einsatzplanungHeute.Soll.Status == SollStatus.Krankmeldung && w is PersonalModul.Arbeitszeiterfassung.Krankmeldung
                            || (einsatzplanungHeute.Soll.Status == SollStatus.FehlzeitEntschuldigt || einsatzplanungHeute.Soll.Status == SollStatus.FehlzeitStundenabbau)
                            && w is PersonalModul.Arbeitszeiterfassung.Fehlzeit fehlzeit && fehlzeit.GanzerSchichttag).FirstOrDefault();
                        GesperrtVon = sollRelevantAbwesenheit?.VonDatum;
                        GesperrtBis = sollRelevantAbwesenheit?.BisDatum;
                    }
                }
                if (ressourcenStatus == RessourcenStatus.Frei || ressourcenStatus == RessourcenStatus.InProduktion)
                {
                    // Frei and InProduktion are refined by live time recording at the current
                    // database time. The getter stores its result, so reading the status can
                    // change the stored field.
                    ressourcenStatus = Fertigungsaufträge.BDE.LfdZeiterfassung.InProduktion(DbConnection.Current.GetDateTime(false), this) ? RessourcenStatus.InProduktion : RessourcenStatus.Frei;
                }
                return ressourcenStatus;
            }
            set
            {
                RessourcenStatus oldStatus = ressourcenStatus;
                ressourcenStatus = value;
                // Reads the status back through the getter, so the history shows the effective
                // value. Setting Frei on a day with automatic lock and no shift logs Gesperrt.
                RessourcenStatus newStatus = RessourcenStatus;
                History.AddEntry(new HistoryCheckEntry(oldStatus.Bezeichnung, newStatus.Bezeichnung, Konstanten.Konstanten.STATUS_PROPNAME));
            }
        }

        public override string MatchCode
        {
            get
            {
                return base.MatchCode;
            }
            set
            {
                // The change is logged before the base value is replaced, so the entry holds the
                // old match code.
                History.AddEntry(new HistoryCheckEntry(base.MatchCode, value, Konstanten.Konstanten.MATCHCODE_PROPNAME));
                base.MatchCode = value;
            }
        }

        public override Kategorie Kategorie
        {
            get
            {
                return base.Kategorie;
            }
            set
            {
                // Uses the same three-way logging as the Team setter: adding or removing a
                // category passes false, and a real change uses the default.
                if (base.Kategorie == null && value != null)
                {
                    History.AddEntry(new HistoryCheckEntry(string.Empty, value.Bezeichnung, Konstanten.Konstanten.UTYP_PROPNAME), false);
                }
                else if (base.Kategorie != null && value == null)
                {
                    History.AddEntry(new HistoryCheckEntry(string.Empty, string.Empty, Konstanten.Konstanten.UTYP_PROPNAME), false);
                }
                else if (base.Kategorie != null && value != null)
                {
                    History.AddEntry(new HistoryCheckEntry(base.Kategorie.Bezeichnung, value.Bezeichnung, Konstanten.Konstanten.UTYP_PROPNAME));
                }

                base.Kategorie = value;
            }
        }

        /// <summary>
        /// Created on first use and bound to this instance and the Arbeitskraft history table.
        /// </summary>
        public override HistoryLogHelper History => histLogHelper ?? (histLogHelper = new HistoryLogHelper(this, HistoryTables.Arbeitskraft));

        public decimal StandardLohnkosten { get; set; }

        public decimal StandardVKFaktor { get; set; }

        public decimal StandardVKPreis { get; set; }

        public ZephirDataTable AlternativeLohnkostenTabelle
        {
            get
            {
                if (alternativeLohnkostenTabelle == null)
                {
                    // Stays null when no employee is linked, so each access tries again.
                    alternativeLohnkostenTabelle = Mitarbeiter?.AlternativeLohnkostenTabelle ?? null;
                }
                return alternativeLohnkostenTabelle;
            }
            set
            {
                alternativeLohnkostenTabelle = value;
            }
        }

        /// <summary>
        /// Lists the distinct production orders whose technology contains a work step with an
        /// own-performance assignment to this header. The text is built on every read from the
        /// current RessourcenHeaderID.
        /// </summary>
        public string AuftragQuery => "SELECT DISTINCT fa.* FROM fertigungsauftrag as fa " +
                                      "LEFT JOIN Techposition as tp ON fa.TechnologieID = tp.TechnologieID " +
                                      "LEFT JOIN Arbeitsgang as ag ON tp.KomponentID = ag.ArbeitsgangID " +
                                      "LEFT JOIN Eigenleistung as el ON ag.ArbeitsgangID = el.ArbeitsgangID " +
                                      "LEFT JOIN EigenleistungRessZuo as elz ON el.EigenleistungID = elz.EigenleistungID " +
                                      "LEFT JOIN RessourcenHeader as rh ON elz.RessourcenHeaderID = rh.RessourcenHeaderID " +
                                      "WHERE rh.RessourcenHeaderID = " + RessourcenHeaderID;

        /// <summary>
        /// Set only by Delete after the rows and history have been removed.
        /// </summary>
        public bool Deleted { get; private set; }

        /// <summary>
        /// Prüft ob das Objekt im Zustand Edit ist
        /// </summary>
        public bool Editiermodus
        {
            get
            {
                // Without a locker the record is never in edit mode.
                if (rowLocker == null)
                {
                    return false;
                }
                return rowLocker.Editiermodus;
            }
        }

        /// <summary>
        /// Reads one joined row and fills the fields. History is switched off while setters such as
        /// BeschreibungRTF run, so a load adds no change entries. Throws
        /// ZephirRecordNotFoundException when no row matches.
        /// </summary>
        private void Load(int id)
        {
            if (Kostenobjekt == null)
            {
                Kostenobjekt = new Kostenobjekt();
            }
            IsoCode isoCode = User.Current.IsoCode;
            zjMatchCode = new ZJson(isoCode);

            // The aliases HeaderID, vh and resstatus keep these header columns separate from
            // same-named columns of the other tables returned by the star selects. The TypID
            // filter limits the header row to the Arbeitskraft type.
            string sqlQuery = "SELECT a.*, d.*, d.fpStueckkosten as Kosten,p.*,h.*,h.RessourcenHeaderID as " +
                              "HeaderID,h.VersionHash as vh,h.estatus as resstatus, h.werkbereichID as werkbereichID " +
                              "FROM Arbeitskraft a " +
                              "left join kategorien ts on a.UnterTypID = ts.kategorienid " +
                              "left join Personal p on a.PersID = p.PersID " +
                              "left join Kunden k on a.LieferantID = k.KundenID " +
                              "left join Leiharbeiter l on a.LeiharbeiterID = l.LeiharbID " +
                              "LEFT JOIN RessourcenHeader h ON " +
                              "h.RessourcenHeaderID = a.RessourcenHeaderID," +
                              "ressourcendetaildatensatz d where a.DetailID=d.RessourcenDetailID and " +
                              "ArbeitskraftID= " + id.ToString() + " and " +
                              "h.ressourcenHeaderID = a.RessourcenHeaderID and " +
                              "h.TypID = " + ((int)FapTyp.Arbeitskraft);

            ulong verVal = 0;

            using (IDataReaderEx reader = dbConn.getResultReaderEx(sqlQuery))
            {
                if (!reader.Read())
                {
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Arbeitskraft wurde nicht gefunden!"));
                }
                bezeichnung = reader.GetString("aBezeichnung");
                zjMatchCode.JSON = reader.GetString("aMatchCode");
                // Turned back on below, once all setters that log have run.
                History.Enabled = false;

                RessourcenHeaderID = reader.GetInt32("HeaderID");

                AngelegtAm = reader.GetDateTime("dateAngelegtAm");
                LetzteÄnderung = reader.GetZephirDate("dateletzteAenderung");
                DetailDatensatzID = reader.GetInt32("DetailID");

                kategorieID = reader.GetNullsafeInt("UntertypID", 0);
                kstID = reader.GetNullsafeInt("KostenstelleID", 0);
                ktrID = reader.GetNullsafeInt("KostentraegerID", 0);

                BeschreibungRTF = reader.GetString("aBemerkung");
                BeschreibungHistoryRTF = reader.GetString("aBemerkungHistory");

                PersonalID = reader.GetNullsafeInt("PersID", 0);
                ExternerMitarbeiterLieferantID = reader.GetNullsafeInt("LieferantID", 0);
                LeiharbeiterID = reader.GetNullsafeInt("LeiharbeiterID", 0);

                // The detail row's unit cost is the default, and a lower branch may replace it
                // with the personnel-side cost.
                Kostenobjekt.KostenTS = reader.GetDecimal("Kosten");
                Kostenobjekt.KostenTWP = reader.GetDecimal("Kosten");

                // A null EinheitLohnID is passed on as 0, and the EinheitLohn getter falls back to
                // unit 12 if the lookup gives null.
                EinheitLohn = EinheitenTabelle.GetEinheitByID(reader.GetNullsafeInt("EinheitLohnID", 0));
                TeamID = reader.GetNullsafeInt("TeamID", 0);

                ressourcenStatus = RessourcenStatus.GetByID(reader.GetInt32("ResStatus"));
                try
                {
                    // A Werkbereich that is missing in the database leaves Werkbereich null
                    // instead of stopping the load.
                    Werkbereich = Werkbereich.GetWerkbereich(reader.GetNullsafeInt("WerkbereichID", 0));
                }
                catch (ZephirRecordNotFoundException)
                {
                    Werkbereich = null;
                }

                // The signed 64-bit value is cast to ulong, which in the default unchecked context
                // keeps the bit pattern, so negative values become large unsigned ones.
                verVal = (ulong)reader.GetInt64("vh");
                History.Enabled = true;
                // Without an employee, the Arbeitskraft row's own fpLohnkosten is used. With one,
                // Lohnkosten_min from the joined Personal row is used. Either value replaces the
                // detail cost only when the column is not null.
                if (PersonalID == 0)
                {
                    if (!reader.IsDBNull("fpLohnkosten"))
                    {
                        Kostenobjekt.KostenTS = reader.GetDecimal("fpLohnkosten");
                        Kostenobjekt.KostenTWP = reader.GetDecimal("fpLohnkosten");
                    }
                }
                else
                {
                    if (!reader.IsDBNull("Lohnkosten_min"))
                    {
                        Kostenobjekt.KostenTS = reader.GetDecimal("Lohnkosten_min");
                        Kostenobjekt.KostenTWP = reader.GetDecimal("Lohnkosten_min");
                    }
                }
            }

            // The locker gets the version hash that was read, so a later Modify or edit request
            // can detect that someone else changed the header row in the meantime. A reload after
            // QueryEditmode keeps the locker that holds the lock.
            if (rowLocker == null)
                rowLocker = CreateRowVersionInfo(verVal);
        }

        /// <summary>
        /// Prüft ob die Arbeitskraft intern an dem geforderten DateTime aktiv ist, da z.B.
        /// ein frühes Eintrittsdatum oder spätes Ausstiegsdatum vorliegt
        /// </summary>
        public bool IsAktiv(DateTime zeitpunkt, bool prüfeEintritt, bool prüfeAustritt)
        {
            // The flags are passed as copies, so the caller's values stay unchanged; see the ref
            // overload for the rules.
            return IsAktiv(zeitpunkt, ref prüfeEintritt, ref prüfeAustritt);
        }

        /// <summary>
        /// Prüft ob die Arbeitskraft intern an dem geforderten DateTime aktiv ist, da z.B.
        /// ein frühes Eintrittsdatum oder spätes Ausstiegsdatum vorliegt
        /// </summary>
        public bool IsAktiv(DateTime zeitpunkt, ref bool prüfeEintritt, ref bool prüfeAustritt)
        {
            // Each flag is overwritten with its check's result. It is true when the check was off,
            // the date is missing or has year 1 or earlier, or the date does not contradict
            // zeitpunkt. An entry date after zeitpunkt makes prüfeEintritt false and the method
            // return false. Without an employee or temp worker the flags stay as they were and the
            // result is false.
            PersonalBase personal = Mitarbeiter ?? (PersonalBase)Leiharbeiter;

            if (personal != null)
            {
                prüfeEintritt = (!prüfeEintritt || personal.EintrittsDatum == null || personal.EintrittsDatum.Datum.Year <= 1 || !(personal.EintrittsDatum > zeitpunkt));
                prüfeAustritt = (!prüfeAustritt || personal.AustrittsDatum == null || personal.AustrittsDatum.Datum.Year <= 1 || !(personal.AustrittsDatum < zeitpunkt));
                return prüfeEintritt && prüfeAustritt;
            }
            return false;
        }

        /// <summary>
        /// Speichert die Änderungen in die Datenbank.
        /// </summary>
        /// <exception cref="ApplicationException">Die Arbeitskraft konnte nicht gespeichert werden</exception>
        public override void Save()
        {
            // The check reads the backing fields, so a record whose IDs are set but whose linked
            // objects were never loaded or assigned is refused.
            if (mitarbeiter == null && externerMitarbeiter == null && leiharbeiter == null)
            {
                throw new ApplicationException(Sprachtools.Translate("Es wurde kein Personal ausgewählt!" + "\n" + "Arbeitskräfte können nur einem Personaldatensatz zugeordnet werden!"));
            }

            try
            {
                // All inserts and updates below, including the write-back to the personnel tables,
                // share this transaction and are rolled back together on any exception.
                dbConn.BeginTransaction_OBSOLETE();

                if (IsNew) // Datensatze im Falle eines neuen Eintrags neu anlegen 
                {
                    // A new record first inserts the header, then the detail row, then the
                    // Arbeitskraft row referring to both, so each insert has the IDs it needs.
                    RessourcenHeaderID = dbConn.InsertValues_ID("RessourcenHeader",
                        new Parameter("dateAngelegtAm", AngelegtAm),
                        new Parameter("aNummer", Nummer),
                        new Parameter("TypID", FapTyp),
                        new Parameter("WerkbereichID", Werkbereich.ID));

                    DetailDatensatzID = dbConn.InsertValues_ID("RessourcenDetailDatensatz", new Parameter("KostenstelleID", kst),
                        new Parameter("KostentraegerID", ktr));

                    ID = dbConn.InsertValues_ID("Arbeitskraft",
                        new Parameter("DetailID", DetailDatensatzID),
                        new Parameter("RessourcenHeaderID", RessourcenHeaderID));

                    // The new header row gets a locker without a version hash. QueryEditmode then
                    // locks it and, on success, reloads the record through Load inside the open
                    // transaction.
                    rowLocker = CreateDataRowLocker();
                    QueryEditmode();

                    WasNew = true;
                }

                dbConn.UpdateValues("Arbeitskraft", "ArbeitskraftID = " + ID,
                    new Parameter("UntertypID", Kategorie.ID),

                    new Parameter("aBemerkungHistory", BeschreibungHistoryRTF),
                    new Parameter("aBemerkung", BeschreibungRTF),

                    new Parameter("PersID", Mitarbeiter),
                    new Parameter("LeiharbeiterID", Leiharbeiter),
                    new Parameter("LieferantID", ExternerMitarbeiter),
                    new Parameter("TeamID", Team),
                    new Parameter("EinheitLohnID", EinheitLohn),

                    new Parameter("KostenstelleID", kst),
                    new Parameter("fpLohnkosten", Kostenobjekt.KostenTWP)
                    );

                // An inactive resource has its planning-board row marked hidden and flagged as
                // modified.
                if (ressourcenStatus == RessourcenStatus.Inaktiv)
                {
                    PlantafelElementEinstellungen.SetModified();
                    PlantafelElementEinstellungen.ZeileIsAusgeblendet = true;
                }

                // The planning-board settings are saved only if something already loaded them, so
                // Save does not load them just to write them back.
                if (PlantafelElementEinstellungenLoaded)
                {
                    PlantafelElementEinstellungen.Save();
                }

                dbConn.UpdateValues("RessourcenDetailDatensatz", "RessourcenDetailID = " + DetailDatensatzID, new Parameter("KostenstelleID", kst),
                    new Parameter("KostentraegerID", ktr),
                    new Parameter("fpStueckkosten", Kostenobjekt.KostenTWP));

                // The header is written after the other tables, with Bezeichnung and Nummer taken
                // from the linked personnel or supplier record.
                dbConn.UpdateValues("RessourcenHeader", "RessourcenHeaderID = " + RessourcenHeaderID,
                    new Parameter("RessourcenID", ID),
                    new Parameter("amatchCode", matchCode),
                    new Parameter("eStatus", ressourcenStatus),
                    new Parameter("TypID", FapTyp),
                    new Parameter("aBezeichnung", Bezeichnung),
                    new Parameter("aNummer", Nummer),
                    new Parameter("WerkbereichID", WerkbereichID));

                // The cost from Kostenobjekt.KostenTWP is copied back to the Personal row,
                // together with the cost centre when KST is set. The in-memory employee is updated
                // to match.
                if (Mitarbeiter != null)
                {
                    if (KST != null)
                    {
                        dbConn.UpdateValues("personal", "PersID=" + Mitarbeiter.ID, new Parameter("KostenstelleID", KST.ID), new Parameter("lohnkosten_min", Kostenobjekt.KostenTWP));
                    }
                    else
                    {
                        dbConn.UpdateValues("personal", "PersID=" + Mitarbeiter.ID, new Parameter("lohnkosten_min", Kostenobjekt.KostenTWP));
                    }

                    Mitarbeiter.Lohnkosten_min = Kostenobjekt.KostenTWP;

                    // Short-circuit order matters. With werkbereichspeichern false, as in
                    // CreatePpsArbeitskraft, no dialog appears. Otherwise the user is asked only
                    // when the employee's Werkbereich differs from this one, and the transaction
                    // stays open while the dialog waits.
                    if (werkbereichspeichern && Werkbereich != null &&
                        (Mitarbeiter.Bereich == null || Mitarbeiter.Bereich.Werkbereich == null ||
                        Mitarbeiter.Bereich.Werkbereich.ID != Werkbereich.ID) &&
                        VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Soll der Werkbereich für den Mitarbeiter übernommen werden?"), Sprachtools.S_Hinweis,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        Mitarbeiter.Bereich = Werkbereich.Bereich;
                        Mitarbeiter.SaveWerkbereich();
                    }
                }
                else if (Leiharbeiter != null)
                {
                    // For a temp worker, the cost goes to fpKostensatz of the leiharbeiter row
                    // instead of lohnkosten_min.
                    if (KST != null)
                    {
                        dbConn.UpdateValues("leiharbeiter", "LeihArbID=" + Leiharbeiter.ID, new Parameter("kostenstelleID", KST.ID), new Parameter("fpKostensatz", Kostenobjekt.KostenTWP));
                    }
                    else
                    {
                        dbConn.UpdateValues("leiharbeiter", "LeihArbID=" + Leiharbeiter.ID, new Parameter("fpKostensatz", Kostenobjekt.KostenTWP));
                    }

                    // Asks the same Werkbereich question as for employees, but for the temp worker
                    // record.
                    if (werkbereichspeichern && Werkbereich != null)
                    {
                        if (Leiharbeiter.Bereich == null || Leiharbeiter.Bereich.Werkbereich == null ||
                                Leiharbeiter.Bereich.Werkbereich.ID != Werkbereich.ID)
                        {
                            if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Soll der Werkbereich für den Fremdarbeiter übernommen werden?"), Sprachtools.S_Hinweis,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                Leiharbeiter.Bereich = Werkbereich.Bereich;
                                Leiharbeiter.SaveWerkbereich();
                            }
                        }
                    }
                }

                // An existing record bumps its row version here through the locker. A new record
                // already got a fresh locker above.
                if (!IsNew)
                {
                    //  Verändern der RowVersion erfolgt so direkt hier
                    rowLocker.Modify();
                }

                dbConn.Commit_OBSOLETE();

                // Änderungen als abgeschlossen markieren
                History.Save();
                // The flags are reset only after commit and History.Save, so a failed save leaves
                // the record marked as new or modified.
                IsNew = false;
                Modified = false;
            }
            catch (ZephirDuplicateEntryException duEx)
            {
                // A duplicate key is reported as an already used number. Every path rolls back
                // before the ApplicationException is thrown.
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(Sprachtools.Translate("Die Arbeitskraftnummer ist bereits vergeben!" + "\n" + "Bitte wählen Sie eine andere aus!"), duEx);
            }
            catch (ZephirIllegalOperationException illEx)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(illEx.Message, illEx);
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Speichert die Zuordnung zur Arbeitskraftgruppe in die Datenbank
        /// </summary>
        /// <param name="id">Id der Arbeitskraftgruppe</param>
		/// <exception cref="ApplicationException">Die Zuordnung konnte nicht gespeichert werden</exception>
		public void SaveTeamZuordnung(int id)
        {
            try
            {
                // Writes TeamID directly, without history and without changing TeamID or the
                // cached team on this instance. Only ZephirIllegalOperationException is converted.
                string sql = "update Arbeitskraft set TeamID = " + id + " where ArbeitskraftID = " + this.ID;
                dbConn.nonquery(sql);
            }
            catch (ZephirIllegalOperationException ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Entfernt die Zuordnung der Arbeitskraft zu einer Arbeitskraftgruppe
        /// aus der Datenbank
        /// </summary>
        public void LöscheTeamZuordnung()
        {
            try
            {
                // Clears the team column in the database only. The in-memory TeamID and Team keep
                // their values.
                string sql = "update Arbeitskraft set TeamID = null where ArbeitskraftID = " + this.ID;
                dbConn.nonquery(sql);
            }
            catch (ZephirIllegalOperationException ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Löscht die Arbeitskraft aus der Datenbank.
        /// </summary>
        public override void Delete()
        {
            // Remembers whether edit mode was already held, so the finally block releases the lock
            // only if this call took it. QueryEditmode locks and reloads in both cases.
            bool requireLock = !Editiermodus;

            QueryEditmode();
            try
            {
                // References are checked in this order: team, pool, own-performance assignments,
                // shop-floor history. The first two raise ApplicationException and the last two
                // ZephirConstraintException.
                int anzahl = Convert.ToInt32(dbConn.gettext("SELECT COUNT(*) FROM Arbeitskraft WHERE ArbeitskraftID = " + ID + " AND TeamID is not null"));

                if (anzahl > 0)
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Arbeitskraft wird noch in einer Arbeitskraftgruppe verwendet."));
                }

                if (Convert.ToInt32(dbConn.gettext("SELECT COUNT(*) FROM poolZuo WHERE ressourcenHeaderID = " + RessourcenHeaderID)) > 0)
                {
                    throw new ApplicationException(Sprachtools.Translate("Die Arbeitskraft wird noch in einem Arbeitskraftpool verwendet."));
                }

                if (Convert.ToInt32(dbConn.gettext("SELECT COUNT(*) FROM eigenleistungresszuo WHERE RessourcenHeaderID = " + RessourcenHeaderID)) > 0)
                {
                    throw new ZephirConstraintException(Sprachtools.Translate("Die Arbeitskraft wird noch in einem Arbeitsgang oder Fertigungsauftrag verwendet."));
                }

                if (Convert.ToInt32(dbConn.gettext("SELECT COUNT(*) FROM arbeitsgangstatus WHERE ArbeitskraftID = " + ID)) > 0)
                {
                    throw new ZephirConstraintException(Sprachtools.Translate("Die Arbeitskraft wird noch in der BDE-Historie verwendet."));
                }

                // Rows are deleted from the most dependent upward: alternative wage costs,
                // Arbeitskraft, then its detail and header rows. The history is removed in the
                // same transaction.
                using (Transaction t = Transaction.Wrap(dbConn))
                {
                    try
                    {
                        dbConn.DeleteMultipleRows("AlternativeLohnKosten", "ArbeitskraftID =" + ID);
                        dbConn.DeleteRow("Arbeitskraft", "ArbeitskraftID=" + ID);
                        dbConn.DeleteRow("RessourcenDetailDatensatz", "RessourcenDetailID=" + DetailDatensatzID);
                        dbConn.DeleteRow("RessourcenHeader", "RessourcenHeaderID=" + RessourcenHeaderID);

                        //Änderungshistorie löschen
                        History.Delete();

                        Deleted = true;
                        IsNew = false;
                        Modified = false;
                    }
                    catch (ZephirConstraintException ex)
                    {
                        // A constraint hit during deletion is rolled back and reported as the
                        // resource still being in use. Any other error is rolled back and rethrown
                        // unchanged.
                        t.Rollback();
                        throw new ZephirConstraintException(Sprachtools.Translate("Die Arbeitskraft kann nicht gelöscht werden, da sie noch verwendet wird.", ex));
                    }
                    catch
                    {
                        t.Rollback();
                        throw;
                    }
                }
            }
            finally
            {
                if (requireLock)
                {
                    LeaveEditmode();
                }
            }
        }

        public override Kostenobjekt GetNeueKostenAusStamm()
        {
            // Falls back to the current connection when none is set.
            if (dbConn == null)
            {
                dbConn = DbConnection.Current;
            }
            // Only with a valid PersonalID is the cost reread from Personal. Otherwise the current
            // Kostenobjekt is returned as it is. A missing Personal row raises
            // ApplicationException.
            if (DatensatzToolkit.IsValidID(PersonalID))
            {
                string query = "select lohnkosten_min from Personal where PersID = " + PersonalID;
                using (IDataReaderEx reader = dbConn.getResultReaderEx(query))
                {
                    if (!reader.Read())
                    {
                        throw new ApplicationException(Sprachtools.Translate("Daten konnten nicht erneut abgerufen werden!"));
                    }
                    Kostenobjekt.KostenTWP = reader.GetDecimal("lohnkosten_min");
                    Kostenobjekt.KostenTS = reader.GetDecimal("lohnkosten_min");
                }
            }

            return Kostenobjekt;
        }

        public override void Discard()
        {
            // A new record only loses its Modified flag. An existing one also releases its lock.
            // Field values are not reloaded, and pending history entries are rejected in both
            // cases.
            if (IsNew == true)
            {
                Modified = false;
            }
            else
            {
                LeaveEditmode();
                Modified = false;
            }

            History.Reject();
        }

        public bool QueryEditmode()
        {
            try
            {
                // On success the record is reloaded, so editing starts from the current database
                // state. A refusal without exception returns false, and a lock held by another
                // user becomes an ApplicationException naming that user.
                if (rowLocker.QueryEditmode())
                {
                    Load(ID);
                    return true;
                }
                return false;
            }
            catch (EditmodeFailedException ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Das Personal kann nicht bearbeitet werden da es bereits von {0} bearbeitet wird", ex.User.VollName));
            }
        }

        public void LeaveEditmode()
        {
            // Does nothing when no locker exists yet.
            if (rowLocker != null)
            {
                rowLocker.LeaveEditmode();
            }
        }

        private DataRowLocker CreateDataRowLocker()
        {
            // Has no version hash and is used right after the header row is inserted in Save.
            return new DataRowLocker(User.Current, "RessourcenHeader", "RessourcenHeaderID", RessourcenHeaderID);
        }

        /// <summary>
        /// Erzeugt den DataRowLocker mit dem gelesenen Versionsstand
        /// </summary>
        /// <param name="versionHash">
        /// Versionsstand des Datensatzes
        /// </param>
        private DataRowLocker CreateRowVersionInfo(ulong versionHash)
        {
            // Load uses this with the hash it read, so a later Modify or lock request can compare
            // versions.
            return new DataRowLocker(User.Current, "RessourcenHeader", "RessourcenHeaderID", RessourcenHeaderID, versionHash);
        }

        /// <summary>
        /// Gibt den Namen der Arbeitskraft zurück.
        /// </summary>
        public override string ToString()
        {
            // Checks the temp worker after the employee, so when both are linked the temp worker's
            // name wins, unlike in PersonalBase. An external supplier alone gives "".
            string name = "";

            if (Mitarbeiter != null)
            {
                name = Mitarbeiter.Name + ", " + Mitarbeiter.Vorname;
            }
            if (Leiharbeiter != null)
            {
                name = Leiharbeiter.Name + ", " + Leiharbeiter.Vorname;
            }

            return name;
        }

        public void CreatePpsArbeitskraft(int PersonalID, PersonalTable PersonalTable)
        {
            try
            {
                // The PersonalID parameter hides the property. A separate new Arbeitskraft is
                // built and saved, and this instance is left unchanged. PersonalTable values other
                // than the two handled do nothing.
                if (PersonalTable == PersonalTable.Mitarbeiter)
                {
                    PersonalModul.Mitarbeiter mitarbeiter = new PersonalModul.Mitarbeiter(PersonalID, true, true);
                    Arbeitskraft ak = new Arbeitskraft
                    {
                        Mitarbeiter = mitarbeiter,
                        matchCode = mitarbeiter.Matchcode,
                        Werkbereich = (mitarbeiter.Bereich != null && mitarbeiter.Bereich.Werkbereich != null) ? (Werkbereich)mitarbeiter.Bereich.Werkbereich : Werkbereich.GetWerkbereich(1),
                        kategorieID = (int)KategorieTyp.Arbeitskräfte // Ohne Typ wird hier nichts gefunden
                    };
                    // Turning the flag off keeps Save from asking about the Werkbereich. It is
                    // turned back on afterwards, and LeaveEditmode releases the lock Save took for
                    // the new row.
                    ak.werkbereichspeichern = false;
                    ak.Save();
                    ak.werkbereichspeichern = true;
                    ak.LeaveEditmode();
                }
                else if (PersonalTable == PersonalTable.Leiharbeiter)
                {
                    PersonalModul.Leiharbeiter.Leiharbeiter leiharbeiter = new PersonalModul.Leiharbeiter.Leiharbeiter(PersonalID, true);
                    Arbeitskraft ak = new Arbeitskraft
                    {
                        Leiharbeiter = leiharbeiter,
                        matchCode = leiharbeiter.Matchcode,
                        Werkbereich = (leiharbeiter.Bereich != null && leiharbeiter.Bereich.Werkbereich != null
                        ? (Werkbereich)leiharbeiter.Bereich.Werkbereich : Werkbereich.GetWerkbereich(1)),
                        kategorieID = (int)KategorieTyp.Arbeitskräfte // Ohne Typ wird hier nichts gefunden
                    };
                    ak.werkbereichspeichern = false;
                    ak.Save();
                    ak.werkbereichspeichern = true;
                    ak.LeaveEditmode();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from Save, is wrapped with the message "Arbeitskraft
                // konnte nicht angelegt werden!" and keeps the cause as inner exception.
                throw new ApplicationException(Sprachtools.Translate("Arbeitskraft konnte nicht angelegt werden! {0}", ex.Message), ex);
            }
        }

        public static void UpdateKostenTS(Arbeitskraft arbeitskraft, decimal oldKostenTS)
        {
            // Adds or overwrites the entry for this ID, so only the last value passed in is kept.
            if (arbeitskraftKostenDictionary.ContainsKey(arbeitskraft.ID))
            {
                arbeitskraftKostenDictionary[arbeitskraft.ID] = oldKostenTS;
            }
            else
            {
                arbeitskraftKostenDictionary.Add(arbeitskraft.ID, oldKostenTS);
            }
        }

        public static decimal GetOldKostenTS(Arbeitskraft arbeitskraft)
        {
            // Returns 0 for a null argument or an ID that was never recorded.
            if(arbeitskraft != null && arbeitskraftKostenDictionary.TryGetValue(arbeitskraft.ID, out var value))
            {
                return value;
            }
            return decimal.Zero;

        }

        public void DeletePpsArbeitskraft(int ArbeitskraftID)
        {
            // Loads a separate instance by ID and deletes it, so the lock and reference checks of
            // Delete apply. An unknown ID throws from the constructor.
            Arbeitskraft arbeitskraft = new Arbeitskraft(ArbeitskraftID);
            arbeitskraft.Delete();
        }

        /// <summary>
        /// Lists positions of one production order that use an inactive worker, together with the
        /// parent work-step position's name and number. Deleted positions are excluded. COALESCE
        /// takes the employee flag, then the temp worker flag, then 1, so without either row only
        /// header status Inaktiv marks it inactive.
        /// </summary>
        public static string GetSqlInaktiveRessourcen(int fertigungsauftragsID) =>
            "SELECT rh.ressourcenheaderid, a.arbeitskraftid AS ressourcenid, rh.anummer, rh.abezeichnung, " +
                   "fap.apositionsnummer AS positionsnummer, rh.typid, ag.abezeichnung AS agbez, ag.aarbeitsgangnummer " +
            "FROM fertigungsauftragsposition fap " +
            $"JOIN arbeitskraft a ON fap.etyp={FapTyp.Arbeitskraft.ID} " +
                "AND a.arbeitskraftid = fap.komponentenid " +
            "JOIN ressourcenheader rh on rh.ressourcenheaderid=a.ressourcenheaderid " +
            "LEFT JOIN personal ap ON a.persid=ap.persid " +
            "LEFT JOIN leiharbeiter alh ON alh.leiharbid=a.leiharbeiterid " +
            $"JOIN fertigungsauftragsposition o ON o.positionid=fap.oberpositionid AND o.etyp={FapTyp.Arbeitsgang.ID} " +
            "JOIN arbeitsgang ag ON ag.arbeitsgangid=o.komponentenid " +
            "WHERE fap.fapgeloeschtid IS NULL" +
            $" AND (COALESCE(ap.bMitarbeiternochaktiv, alh.bNochaktiv, 1) = 0 OR rh.eStatus = {RessourcenStatus.Inaktiv.ID})" +
            $" AND fap.auftragid={fertigungsauftragsID}";

        /// <summary>
        /// Uses the same inactivity rule as GetSqlInaktiveRessourcen, across all workers, sorted by
        /// ID.
        /// </summary>
        public static List<int> GetArchivierteArbeitskraftIDs() => DbConnection.Current.getSingleColumn_Int32(
            " SELECT a.ArbeitskraftID FROM arbeitskraft a " +
            "JOIN ressourcenheader rh on rh.ressourcenheaderid=a.ressourcenheaderid " +
            " LEFT JOIN personal p ON p.persid = a.persid" +
            " LEFT JOIN leiharbeiter l ON l.LeiharbID = a.LeiharbeiterID" +
            $" WHERE (COALESCE(p.bMitarbeiternochaktiv, l.bNochaktiv, 1) = 0 OR rh.eStatus = {RessourcenStatus.Inaktiv.ID})" +
            " ORDER BY ArbeitskraftID");

        public static Arbeitskraft GetArbeitskraft(int id)
        {
            // Without a cache, each call loads a new instance. With a cache, all callers share one
            // instance per ID, including its edit state and lock.
            if (ht_cacheArbeitskraft == null)
            {
                return new Arbeitskraft(id);
            }
            else if (ht_cacheArbeitskraft.ContainsKey(id))
            {
                return ht_cacheArbeitskraft[id];
            }
            else
            {
                Arbeitskraft ak = new Arbeitskraft(id);
                if (ht_cacheArbeitskraft != null && !ht_cacheArbeitskraft.ContainsKey(id))
                {
                    ht_cacheArbeitskraft.Add(id, ak);
                }
                return ak;
            }
        }

        /// <summary>
        /// Save asks about taking over the Werkbereich only while this is true.
        /// CreatePpsArbeitskraft turns it off for its own save.
        /// </summary>
        private bool werkbereichspeichern = true;
        /// <summary>
        /// Evaluated once when the type is initialized, so a licence change takes effect only after
        /// a restart. It turns on the shift-based status logic in RessourcenStatus.
        /// </summary>
        public static bool RessourcenSperreAutomatisch = Lizenzen.GetLicenseCount(LizenzTyp.RessourcensperreAutomatisch) > 0;
    }
}
