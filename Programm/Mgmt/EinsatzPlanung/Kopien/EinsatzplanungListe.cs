/*
 * Builds day-by-day planning data for one resource over a date range held by its parent
 * EinsatzplanungListe. The status classes supply fixed, labelled values for planned days and
 * absences, and the shift plan assignments are kept on the resource in the order they are created.
 * The constructor registers the resource with its parent and creates one EinsatzplanungTag per
 * calendar day. InitEinsatzplanungTage then sets each day's Soll and Ist, and GetSollKapazität
 * reads those Soll values. Get loads a single resource through a new list and, when caching is
 * switched on, keeps the result in a static dictionary guarded by one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mgmt.Kalender;

using PersonalModul;
using PersonalModul.PersonalEinrichtung;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using DatabaseLibrary.Tools;
using Globalization = WindowsControlLibrary.Globalization;

namespace Mgmt.EinsatzPlanung
{
    #region Status

    /// <summary>
    /// Fixed set of planned-day states, each with a numeric value and a translated label.
    /// </summary>
    public class SollStatus : EnumWrapper
    {

        /// <summary>
        /// The constructor is private, so outside this class the instances below are the only
        /// values.
        /// </summary>
        private SollStatus(int Val, string Bez) : base(Val, Bez) {}

        public static readonly SollStatus RessourceInaktiv = new SollStatus(1, Globalization.Sprachtools.Translate(@"Ressource inaktiv"));
        public static readonly SollStatus KeinSchichtplan = new SollStatus(2, Globalization.Sprachtools.Translate(@"Kein Schichtplan"));
        public static readonly SollStatus KeineSchicht = new SollStatus(3, Globalization.Sprachtools.Translate(@"Keine Schicht"));
        public static readonly SollStatus Schichttag = new SollStatus(4, Globalization.Sprachtools.Translate(@"Schichttag"));
        public static readonly SollStatus Feiertag = new SollStatus(6, Globalization.Sprachtools.Translate(@"Feiertag"));
        public static readonly SollStatus FreierTag = new SollStatus(5, Globalization.Sprachtools.Translate(@"Freier Tag"));
        /// <summary>
        /// The absence states take their labels from AbwesenheitTyp and Fehlzeitart, so they follow
        /// those translations. For example, FehlzeitEntschuldigt is the Fehlzeit label, a space,
        /// then the Entschuldigt label.
        /// </summary>
        public static readonly SollStatus Krankmeldung = new SollStatus(7, AbwesenheitTyp.Krankmeldung.Bezeichnung);
        public static readonly SollStatus FehlzeitEntschuldigt = new SollStatus(8, AbwesenheitTyp.Fehlzeit.Bezeichnung + @" " + Fehlzeitart.FehlzeitartTyp.Entschuldigt.Bezeichnung);
        public static readonly SollStatus FehlzeitStundenabbau = new SollStatus(9, AbwesenheitTyp.Fehlzeit.Bezeichnung + @" " + Fehlzeitart.FehlzeitartTyp.Stundenabbau.Bezeichnung);
        public static readonly SollStatus Urlaub = new SollStatus(10, AbwesenheitTyp.Urlaub.Bezeichnung);

    }

    /// <summary>
    /// Absence kinds with values 0, 1, 2 and 10 and translated labels.
    /// </summary>
    public class AbwesenheitTyp : EnumWrapper
    {
        private AbwesenheitTyp(int val, string bez) : base(val, bez) {}

        public static readonly AbwesenheitTyp Urlaub = new AbwesenheitTyp(0, Globalization.Sprachtools.Translate(@"Urlaub"));
        public static readonly AbwesenheitTyp Krankmeldung = new AbwesenheitTyp(1, Globalization.Sprachtools.Translate(@"Krankmeldung"));
        public static readonly AbwesenheitTyp Fehlzeit = new AbwesenheitTyp(2, Globalization.Sprachtools.Translate(@"Fehlzeit"));
        public static readonly AbwesenheitTyp Maschinenmeldung = new AbwesenheitTyp(10, Globalization.Sprachtools.Translate(@"Maschinenmeldung"));
    }

    #endregion

    #region Ressourcen

    public class SollSchichtplanZuordnung : SchichtplanZuordnung
    {
        /// <summary>
        /// Index is the parent's count before this object is appended, so it equals its position in
        /// SchichtplanZuordnungen. InitEinsatzplanungTage uses that position to find the following
        /// assignment. The shift plan's ID, number and label are copied into the base fields.
        /// </summary>
        public SollSchichtplanZuordnung(EinsatzplanungRessource Parent, int ID, Schichtplan Schichtplan) : base(ID, false) 
        {
            this.Index = Parent.SchichtplanZuordnungen.Count();
            Parent.SchichtplanZuordnungen.Add(this);
            this.Schichtplan = Schichtplan;
            base.SchichtplanID = Schichtplan.ID;
            base.SchichtplanNummer = Schichtplan.Nummer;
            base.SchichtplanBezeichnung = Schichtplan.Bezeichnung;
        }

        public int Index { get; }

        public Schichtplan Schichtplan { get; }
    }

    public class EinsatzplanungRessource
    {
        public EinsatzplanungRessource(EinsatzplanungListe Parent, RessourceTyp RessourceTyp, int RessourceID, List<Abwesenheit> Abwesenheiten, PersonalArt PersonalArt, int? PersonalID, DateTime? Eintrittsdatum, DateTime? Austrittsdatum)
        {
            this.Parent = Parent;
            this.RessourceTyp = RessourceTyp;
            this.RessourceID = RessourceID;
            this.Abwesenheiten = Abwesenheiten;
            // Attendance is loaded for the parent's date range only when both PersonalArt and
            // PersonalID are given; otherwise the list is empty.
            this.Anwesenheiten = PersonalArt == null || !PersonalID.HasValue ? new List<Anwesenheit>() : Anwesenheit.Load(PersonalArt, PersonalID.Value, this.Parent.StartDatum, this.Parent.EndeDatum);
            // Work history entries of PersonalArt.Bewerber are dropped, and the rest are sorted by
            // start date as nullable (Von, Bis) pairs.
            this.Aktivität = PersonalArt == null || !PersonalID.HasValue ? new List<(DateTime? Von, DateTime? Bis)>() : Arbeitshistorie.Load(PersonalArt, PersonalID.Value).Where(w => w.PersonalArt != PersonalArt.Bewerber).Select(s => (Von: (DateTime?)s.EintrittsDatum, Bis: (DateTime?)s.AustrittsDatum)).OrderBy(o => o.Von).ToList();
            // The entry and exit dates passed in go to position 0, ahead of the sorted history,
            // even when both are null.
            this.Aktivität.Insert(0, (Eintrittsdatum, Austrittsdatum));
            this.Parent.EinsatzplanungRessourcen.Add(this);
            // Gives one slot per day, both ends included. For example, a start on the 1st and an
            // end on the 7th gives 7 slots. An end before the start gives 0 slots because of
            // Math.Max.
            this.EinsatzplanungTage = new EinsatzplanungTag[Math.Max(0, (int)((this.Parent.EndeDatum - this.Parent.StartDatum).TotalDays) + 1)];
            DateTime d = this.Parent.StartDatum;
            for (int i = 0; i < this.EinsatzplanungTage.Length; i++)
            {
                // Each day gets this resource as owner and the next consecutive date.
                this.EinsatzplanungTage[i] = new EinsatzplanungTag(this, d);
                d = d.AddDays(1);
            }
        }

        #region Methods

        /// <summary>
        /// Keys use date-only values, and null means caching is off.
        /// </summary>
        private static Dictionary<(DateTime StartDatum, DateTime EndeDatum, RessourceTyp RessourceTyp, int RessourceID), EinsatzplanungRessource> cacheEinsatzplanungRessourcen = null;
        private static readonly object locker = new object();
        /// <summary>
        /// Setting true creates an empty dictionary only if none exists, so existing entries
        /// survive. Setting false discards all entries.
        /// </summary>
        public static bool CacheDataFromDB_GetEinsatzplanungRessource
        {
            get => cacheEinsatzplanungRessourcen != null;
            set
            {
                lock(locker)
                {
                    if (cacheEinsatzplanungRessourcen == null && value)
                    {
                        cacheEinsatzplanungRessourcen = new Dictionary<(DateTime StartDatum, DateTime EndeDatum, RessourceTyp RessourceTyp, int RessourceID), EinsatzplanungRessource>();
                    }
                    else if (cacheEinsatzplanungRessourcen != null && !value)
                    {
                        cacheEinsatzplanungRessourcen = null;
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: InitEinsatzplanungTage expects ascending GültigVonDatum, because it takes
        /// the last match and then the entry at Index + 1.
        /// </summary>
        public List<SollSchichtplanZuordnung> SchichtplanZuordnungen { get; } = new List<SollSchichtplanZuordnung>();

        /// <summary>
        /// Aktualisiert alle EinsatzplanungTag-Felder.
        /// </summary>
        public void InitEinsatzplanungTage()
        {
            using (Measure.UsingSpan(nameof(InitEinsatzplanungTage))) 
            {
                // Holds the current assignment across days and is looked up again only once a day
                // passes its end date.
                SollSchichtplanZuordnung cache = null;
                foreach (EinsatzplanungTag ele in this.EinsatzplanungTage)
                {
                    ele.Zeitkonto = new ZeitkontoSpannen();
                    if (cache == null || ele.Datum > cache.GültigBisDatum)
                    {
                        // Picks the last assignment starting on or before the day, so later
                        // entries override earlier ones.
                        cache = SchichtplanZuordnungen.Where(w => w.GültigVonDatum <= ele.Datum).LastOrDefault();
                        if (cache != null)
                        {
                            // The end date is taken from the first of these that applies: the
                            // assignment's own end date; the day before the next assignment
                            // starts; DateTime.MaxValue.Date. For example, if the next assignment
                            // starts on the 10th, this one ends on the 9th. The result is written
                            // back onto the shared assignment object.
                            cache.GültigBisDatum = cache.GültigBisDatum?.Date ?? (cache.Index + 1 < SchichtplanZuordnungen.Count ? (DateTime?)SchichtplanZuordnungen[cache.Index + 1].GültigVonDatum.Date.AddDays(-1) : null) ?? DateTime.MaxValue.Date;
                        }
                    }
                    // When cache is null the lifted comparison is false, so the day takes the else
                    // branch.
                    if (ele.Datum <= cache?.GültigBisDatum)
                    {
                        // Week number is the assignment's starting week plus the whole weeks since
                        // its start, clamped to at least 1.
                        int woche = Math.Max(1, cache.AnfangsWochennummer + AbstandWochen(cache.GültigVonDatum.Date, ele.Datum));
                        byte wochenanzahl = cache.Schichtplan.GetWochenanzahl(ele.Datum);
                        // Maps the week into the plan's cycle. For example, week 5 in a 2-week
                        // plan gives ((5 - 1) % 2) + 1 = 1.
                        ele.Soll = new SollTag(ele, cache, (byte)(((woche - 1) % wochenanzahl) + 1), wochenanzahl);
                    }
                    else
                    {
                        // Days with no valid assignment get a SollTag without an assignment, week
                        // or cycle length.
                        ele.Soll = new SollTag(ele, null, null, null);
                    }
                    ele.Ist = new IstTag(ele);
                    // Called only after Zeitkonto, Soll and Ist are set.
                    ele.Inited();
                }
            }
        }

        /// <summary>
        /// Gibt die EinsatzplanungTag an einem Datum zurück.
        /// </summary>
        /// <param name="Datum">Das Datum, an dem die EinsatzplanungTag zurück gegeben werden soll</param>
        public EinsatzplanungTag GetEinsatzplanungTag(DateTime Datum)
        {
            // Dates outside the array give an out-of-range index; the exception is swallowed and
            // null is returned.
            try
            {
                return this.EinsatzplanungTage[this.GetIndex(Datum)];
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Gibt die EinsatzplanungTag im angegebenen Zeitraum in einer Enumeration zurück.
        /// </summary>
        /// <param name="VonDatum">Das erste Datum des Zeitraums</param>
        /// <param name="BisDatum">Das letzte Datum des Zeitraums</param>
        public IEnumerable<EinsatzplanungTag> GetEinsatzplanungTage(DateTime VonDatum, DateTime BisDatum)
        {
            VonDatum = VonDatum.Date;
            BisDatum = BisDatum.Date;
            // A reversed range gives an empty list, while a range outside the loaded period gives
            // null, so callers must handle both.
            if (VonDatum > BisDatum)
            {
                return new List<EinsatzplanungTag>();
            }
            else if (VonDatum < this.Parent.StartDatum || BisDatum > this.Parent.EndeDatum)
            {
                return null;
            }
            try
            {
                int von = this.GetIndex(VonDatum);
                int bis = this.GetIndex(BisDatum);
                // Returns a lazy Skip/Take view over the array, not a copy.
                return this.EinsatzplanungTage.Skip(von).Take(bis - von + 1);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gibt den Index, an dem in dieser Liste die EinsatzplanungTag am angegebenen Tag abrufbar ist, zurück.
        /// </summary>
        /// <param name="Datum">Das Datum</param>
        public int GetIndex(DateTime Datum)
        {
            // Counts whole days from the parent's StartDatum, with the time part of Datum dropped.
            // For example, a start on the 1st and a Datum of the 3rd gives 2. Dates before the
            // start give negative values.
            return (int)(Datum.Date - this.Parent.StartDatum).TotalDays;
        }

        private int AbstandWochen(DateTime VonDatum, DateTime BisDatum)
        {
            // Moves both dates back to the day in their week whose Wochentag ID is 1, so the
            // difference is a multiple of 7. Two dates in the same week give 0.
            DateTime vonDatum = VonDatum.Date.AddDays(-VonDatum.Wochentag().ID + 1);
            DateTime bisDatum = BisDatum.Date.AddDays(-BisDatum.Wochentag().ID + 1);
            return (bisDatum - vonDatum).Days / 7;
        }

        #endregion

        #region Properties

        public EinsatzplanungListe Parent { get; }

        public RessourceTyp RessourceTyp { get; }

        public int RessourceID { get; }

        public string RessourceBezeichnung { get; set; }

        public List<(DateTime? Von, DateTime? Bis)> Aktivität { get; }

        public string RessourceBereichBezeichnung { get; set; }

        public List<Abwesenheit> Abwesenheiten { get; }

        public List<Anwesenheit> Anwesenheiten { get; }

        public EinsatzplanungTag[] EinsatzplanungTage { get; }

        #endregion

        #region Berechnung

        /// <summary>
        /// Gibt die Soll-Kapazität der Ressource im angegebenen Zeitraum zurück.
        /// </summary>
        public Kapazität GetSollKapazität(DateTime? StartDatum = null, DateTime? EndeDatum = null)
        {
            StartDatum = StartDatum ?? Parent.StartDatum;
            EndeDatum = EndeDatum ?? Parent.EndeDatum;
            // Defaults fill the whole loaded range, and explicit bounds must lie inside it.
            if (StartDatum < Parent.StartDatum || EndeDatum > Parent.EndeDatum)
            {
                throw new ArgumentException("Der übergebene Zeitraum liegt außerhalb des geladenen Bereichs.");
            }
            var rv = new Kapazität(StartDatum.Value, EndeDatum.Value);
            int von = GetIndex(StartDatum.Value), bis = GetIndex(EndeDatum.Value);
            // Starts one day before the requested start, but never below index 0, so the previous
            // day's planned capacity is also collected.
            for (int i = Math.Max(0, von - 1); i <= bis; i++)
            {
                // Needs Soll to be set by InitEinsatzplanungTage, or this dereference fails.
                var kapzwischen = this.EinsatzplanungTage[i].Soll.GetKapazität();
                rv.Anwesenheiten.AddRange(kapzwischen.Anwesenheiten);
                rv.Abwesenheiten.AddRange(kapzwischen.Abwesenheiten);
            }
            return rv;
        }

        public static EinsatzplanungRessource Get(RessourceTyp RessourceTyp, int RessourceID, DateTime StartDatum, DateTime EndeDatum)
        {
            // Dates are normalised so cache keys match whatever time parts callers pass.
            StartDatum = StartDatum.Date;
            EndeDatum = EndeDatum.Date;
            lock (locker)
            {
                // A cache hit returns the same shared instance to every caller.
                if (CacheDataFromDB_GetEinsatzplanungRessource && cacheEinsatzplanungRessourcen.TryGetValue((StartDatum, EndeDatum, RessourceTyp, RessourceID), out var cache))
                {
                    return cache;
                }
                else
                {
                    // The temporary list holds only the requested resource type, and Init loads
                    // the range for this ID.
                    EinsatzplanungListe el = new EinsatzplanungListe();
                    el.RessourceTypen.Add(RessourceTyp);
                    el.Init(StartDatum, EndeDatum, RessourceID);
                    // SingleOrDefault throws if loading produced more than one resource.
                    var err = el.EinsatzplanungRessourcen.SingleOrDefault();
                    if (err == null)
                    {
                        // Fallback for an ID that loaded nothing: there are no absences and no
                        // personnel data. The constructor adds it to el, and its days are
                        // initialised so Soll is never null.
                        err = new EinsatzplanungRessource(el, RessourceTyp, RessourceID, new List<Abwesenheit>(), null, null, null, null);
                        err.InitEinsatzplanungTage();
                    }
                    if (CacheDataFromDB_GetEinsatzplanungRessource)
                    {
                        // Add cannot collide with an existing key, because the lookup above ran
                        // under the same lock and the setter also takes that lock.
                        cacheEinsatzplanungRessourcen.Add((StartDatum, EndeDatum, RessourceTyp, RessourceID), err);
                    }
                    return err;
                }
            }
        }

        #endregion
    }

    #endregion
}
