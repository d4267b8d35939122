/*
 * Represents a shift record stored in the "schicht" table. It holds tolerance pairs, pause
 * options, a working-time model and multilingual texts, plus one Schichttag list that carries
 * per-weekday times with validity ranges. Reading goes through LoadFieldsRaw, which also loads the
 * shift days. Saving writes the row from GetSaveParameter, then SavePost closes the validity of
 * changed shift days, stores new versions and reloads the list. GetKapazitaet walks a date range
 * and combines active shift days, holidays and deviations (the shift's own and those inherited
 * from its category, cached in Abweichungen) into a planned capacity and a deviation delta.
 */
#region Using-Direktiven

using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using Daten.Basis;
using Daten.Mgmt;
using Daten.Mgmt.Personal;
using Daten.Mgmt.Personal._Enumerationen;
using Daten.Rewe.Fibu;
using Mgmt.EinsatzPlanung;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.KategorienControls;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Misc;
using KategorienControls = WindowsControlLibrary.KategorienControls;
using Änderungsverfolgung = WindowsControlLibrary.Änderungsverfolgung;

#endregion

namespace Mgmt.Kalender
{
    /// <summary>
    /// Die Schicht ist die Basis für die generelle Arbeitsplanung des Instituts. Sie beschreibt eine Arbeitszeiteinheit, die feste Zeitfenster für den Beginn, Ende und Pausen definiert.
    /// Durch die Schichttage kann eine Woche mit Schichten abgedeckt werden. Somit enthalten diese indirekt auch eine Montag = Freitag Schicht oder eine
    /// unregelmäßige 10-15-Uhr-Schicht an nur einem Tag in der Woche.
    /// </summary>
    public class Schicht : LockableDatensatz
    {
        #region Fields

        /// <summary>
        /// Multilingual text containers keyed by the current user's ISO code; they start empty for
        /// a new shift and are replaced wholesale when a record is loaded or copied.
        /// </summary>
        private ZJson zjBemerkung = new(User.Current.IsoCode, "");
        private ZJson zjBezeichnung = new(User.Current.IsoCode, "");
        private ZJson zjMatchCode = new(User.Current.IsoCode, "");

        #endregion

        #region Properties

        /// <summary>
        /// die <see cref="KategorienControls.Kategorie"/>-ID, die der Schicht zugeordnet wird
        /// </summary>
        public int KategorieID { get; set; } = KategorienControls.KategorieTyp.Schichten.ID;

        /// <summary>
        /// 1. Wert: Negative Toleranz als Rechenwert (z.B. -30 Min)
        /// 2. Wert: Positive Toleranz als Rechenwert (z.B. 30 Min)
        /// </summary>
        public (int? Item1, int? Item2) SollIstDiff { get; set; } = (-30, 30);

        /// <summary>
        /// definiert ob die Pause 1 automatisch gemeldet werden soll oder nicht
        /// </summary>
        public bool Pause1AutoMelden { get; set; } = true;

        /// <summary>
        /// definiert ob die Pause 2 automatisch gemeldet werden soll oder nicht
        /// </summary>
        public bool Pause2AutoMelden { get; set; } = true;

        /// <summary>
        /// Schichttage, die Definierten Zeiten für einen einzelnen Tag.
        /// </summary>
        public List<Schichttag> Schichttage { get; private set; } = new();

        #endregion

        #region Construction

        /// <summary>
        /// Constructor for a brand-new shift: both dates get the database time, a fresh
        /// alphanumeric number is drawn, and one Schichttag is created per Wochentag value so every
        /// weekday has an entry from the start.
        /// </summary>
        public Schicht()
        {
            this.Erstellungsdatum = this.dbConn.GetDateTime();
            this.Änderungsdatum = this.Erstellungsdatum;
            // A number is drawn on every use of this constructor, including inside CreateCopy, so
            // a copy never shares the original's number.
            this.Nummer = new LaufnummerAlpha(NummerTyp.Schicht, "schicht", "aNummer").Nummer;
            this.Bezeichnung = Sprachtools.Translate("Neue Schicht");
            this.Modell = Arbeitszeitmodell.Gleitzeit;
            foreach (Wochentag wz in EnumWrapper.GetValues<Wochentag>())
                this.Schichttage.Add(new Schichttag(this, wz));
            _ = DbConnection.Current.GetDate().Date;
        }

        /// <summary>
        /// Constructor for an existing record identified by ID; populating the fields is left to
        /// the base class.
        /// </summary>
        public Schicht(int ID, bool Load = true) : base(ID, Load)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// gibt eine Kopie dieser Schicht zurück
        /// </summary>
        /// <param name="GültigDatum">das Datum ab dem die Kopie gültig sein soll</param>
        /// <returns>Kopie der Schicht</returns>
        public Schicht CreateCopy(DateTime GültigDatum)
        {
            // Built with the parameterless constructor, so the copy gets its own number and
            // creation date and stays non-archived; the texts are cloned so editing the copy
            // leaves the original's texts unchanged.
            Schicht copy = new Schicht
            {
                zjBezeichnung = this.zjBezeichnung.Clone(),
                zjBemerkung = this.zjBemerkung.Clone(),
                zjMatchCode = this.zjMatchCode.Clone(),
                KategorieID = this.KategorieID,
                SollIstDiff = this.SollIstDiff,
                PausendauerDiff = this.PausendauerDiff,
                SchichtstartDiff = this.SchichtstartDiff,
                SchichtendeDiff = this.SchichtendeDiff,
                Modell = this.Modell,
                SchichtPuffer = this.SchichtPuffer,
                ModellZeitVon = this.ModellZeitVon,
                ModellZeitBis = this.ModellZeitBis,
                Pause1UnterbrechungsartID = this.Pause1UnterbrechungsartID,
                Pause2UnterbrechungsartID = this.Pause2UnterbrechungsartID,
                ÜberstundenErlaubt = this.ÜberstundenErlaubt,
                Schichtverspätungsregel = this.Schichtverspätungsregel,
                Pause1AutoMelden = this.Pause1AutoMelden,
                Pause2AutoMelden = this.Pause2AutoMelden
            };
            // Replaces the seven default days from the constructor with copies of only those days
            // valid on GültigDatum, each attached to the new shift with an unbounded validity
            // range; if no day is valid on that date, the copy ends up with an empty list.
            copy.Schichttage = this.Schichttage.Where(w => w.IsGültig(GültigDatum)).Select(s => s.CreateCopy(copy, DateTime.MinValue.Date, DateTime.MaxValue.Date)).ToList();
            return copy;
        }

        /// <summary>
        /// löscht einen Datensatz aus der Datenbank. Es wird eine Transaktion verwendet, um Fehler rückgängig zu machen.
        /// </summary>
        /// <exception cref="System.Exception">wenn der Datensatz derzeit nicht bearbeitet wird</exception>
        public override void Delete()
        {
            // An unsaved shift has nothing in the database, so deleting it is a silent no-op.
            if (this.IsNew) return;

            // Deleting a saved shift requires edit mode; otherwise it throws before any database
            // work.
            if (!this.Editiermodus) throw new Exception("Editiermodus inaktiv");

            // Both the row delete and the deviation delete run in one transaction, so a failure in
            // either leaves the database unchanged.
            using (Transaction trans = Transaction.Wrap(this.dbConn))
            {
                try
                {
                    base.Delete();
                    // Only deviations whose context is this shift are removed; deviations attached
                    // to the category stay, since they belong to the category.
                    this.dbConn.DeleteMultipleRows("schichtabweichung", "eAbweichungKontext=" + AbweichungKontext.Schicht.ID.ToString() + " AND KontextID=" + this.ID.ToString());
                }
                catch (Exception ex)
                {
                    // Any failure rolls back and is rethrown with the translated "still in use"
                    // message, keeping the original exception as the inner exception.
                    trans.Rollback();
                    throw new ApplicationException(Sprachtools.Translate("Datensatz wird noch verwendet!"), ex);
                }
            }
        }

        /// <summary>
        /// gibt die nötigen Parameter für das Speichern des Datensatzes zurück
        /// </summary>
        /// <returns></returns>
        protected override Parameter[] GetSaveParameter()
        {
            // Each tolerance pair maps Item1 to the Neg column and Item2 to the Pos column;
            // SchichtPuffer maps Item1 to SchichtendePuffer and Item2 to SchichtstartPuffer.
            // LoadFieldsRaw reads them back in the same order. eOptionen packs the auto-report
            // flags as bits: both true gives 3, only pause 2 gives 2.
            return new Parameter[]
            {
                new Parameter("aNummer", this.Nummer),
                new Parameter("aBezeichnung", this.zjBezeichnung.JSON),
                new Parameter("aMatchCode", this.zjMatchCode.JSON),
                new Parameter("aBemerkung", this.zjBemerkung.JSON),
                new Parameter("dateErstellt", this.Erstellungsdatum),
                new Parameter("StrukturID", this.KategorieID),
                new Parameter("SollIstDiffPos",this.SollIstDiff.Item2),
                new Parameter("SollIstDiffNeg", this.SollIstDiff.Item1),
                new Parameter("PausendauerDiffPos",this.PausendauerDiff.Item2),
                new Parameter("PausendauerDiffNeg", this.PausendauerDiff.Item1),
                new Parameter("SchichtstartDiffPos",this.SchichtstartDiff.Item2),
                new Parameter("SchichtstartDiffNeg", this.SchichtstartDiff.Item1),
                new Parameter("SchichtendeDiffPos",this.SchichtendeDiff.Item2),
                new Parameter("SchichtendeDiffNeg", this.SchichtendeDiff.Item1),
                new Parameter("SchichtstartPuffer", this.SchichtPuffer.Item2),
                new Parameter("SchichtendePuffer", this.SchichtPuffer.Item1),
                new Parameter("Pause1UnterbrechungsartID", this.Pause1UnterbrechungsartID),
                new Parameter("Pause2UnterbrechungsartID", this.Pause2UnterbrechungsartID),
                new Parameter("ArbeitzeitModell", this.Modell.ID),
                new Parameter("ModellZeitStart", this.ModellZeitVon),
                new Parameter("ModellZeitEnde", this.ModellZeitBis),
                new Parameter("Schichtverspaetungsregel", this.Schichtverspätungsregel),
                new Parameter("bUeberstundenErlaubt", this.ÜberstundenErlaubt),
                new Parameter("bArchiv", this.Archiviert),
                new Parameter("eOptionen", (this.Pause1AutoMelden ? 1 : 0) + (this.Pause2AutoMelden ? 2 : 0)),
            };
        }

        /// <summary>
        /// Mirrors GetSaveParameter column for column, so a saved shift loads back with the same
        /// values.
        /// </summary>
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            this.Nummer = rd.GetString("aNummer");
            this.zjBezeichnung = new ZJson(User.Current.IsoCode, rd.GetString("aBezeichnung"));
            this.zjMatchCode = new ZJson(User.Current.IsoCode, rd.GetString("aMatchCode"));
            this.zjBemerkung = new ZJson(User.Current.IsoCode, rd.GetString("aBemerkung"));
            // A NULL category column falls back to the default Schichten category, the same
            // default the property initializer uses.
            this.KategorieID = rd.IsDBNull("StrukturID") ? KategorieTyp.Schichten.ID : rd.GetInt32("StrukturID");
            this.Erstellungsdatum = rd.GetDateTime("dateErstellt");
            this.Änderungsdatum = rd.GetDateTime("dateGeaendert");
            // Tuples are built as (Neg, Pos) to keep Item1 as the negative and Item2 as the
            // positive tolerance.
            this.SollIstDiff = (rd.GetNullableInt("SollIstDiffNeg"), rd.GetNullableInt("SollIstDiffPos"));
            this.PausendauerDiff = (rd.GetNullableInt("PausendauerDiffNeg"), rd.GetNullableInt("PausendauerDiffPos"));
            this.SchichtstartDiff = (rd.GetNullableInt("SchichtstartDiffNeg"), rd.GetNullableInt("SchichtstartDiffPos"));
            this.SchichtendeDiff = (rd.GetNullableInt("SchichtendeDiffNeg"), rd.GetNullableInt("SchichtendeDiffPos"));
            // Order is (Ende, Start), matching the Item1/Item2 meaning documented on
            // SchichtPuffer.
            this.SchichtPuffer = (rd.GetNullableInt("SchichtendePuffer"), rd.GetNullableInt("SchichtstartPuffer"));
            this.Pause1UnterbrechungsartID = rd.GetNullableInt("Pause1UnterbrechungsartID");
            this.Pause2UnterbrechungsartID = rd.GetNullableInt("Pause2UnterbrechungsartID");
            this.Schichtverspätungsregel = rd.GetInt32("Schichtverspaetungsregel");
            this.Archiviert = rd.GetBoolean("bArchiv");
            this.ÜberstundenErlaubt = rd.GetBoolean("bUeberstundenErlaubt");
            this.Modell = EnumWrapper.GetByID<Arbeitszeitmodell>(rd.GetInt16("ArbeitzeitModell"));
            this.ModellZeitVon = rd.GetNullableInt("ModellZeitStart");
            this.ModellZeitBis = rd.GetNullableInt("ModellZeitEnde");
            // Decodes the bit field written on save: 3 sets both flags, 1 sets only
            // Pause1AutoMelden.
            var optionen = rd.GetInt32("eOptionen");
            this.Pause1AutoMelden = Util.HasFlag(optionen, 1);
            this.Pause2AutoMelden = Util.HasFlag(optionen, 2);
            // Replaces the shift days with those loaded for this shift, after all other fields are
            // set.
            this.Schichttage = Schichttag.Load(this);
        }

        /// <summary>
        /// Versions the shift days after the shift row itself has been written, then reloads them.
        /// </summary>
        protected override void SavePost(bool OnlyIfModified)
        {
            // nimmt aktuelle Schichttage in Historie und speichert neue Schichttage ab
            var heute = DbConnection.Current.GetDate().Date;
            // Only days valid today are considered; days whose validity lies wholly in the past or
            // future are not touched.
            foreach (Schichttag tag in this.Schichttage.Where(w => w.IsGültig(heute)))
            {
                // A shift created today keeps no history, so its valid days are saved in place
                // instead of being versioned.
                if (this.Erstellungsdatum.Date == heute)
                    tag.Save(true);
                else if (tag.IsNew || tag.Modified)
                {
                    // Closes every stored row of the same shift and weekday whose end lies on or
                    // after the new start, setting its end to the day before the new start. A
                    // start of DateTime.MinValue is used unchanged, because subtracting a day from
                    // it would throw. The last condition leaves rows that already end before they
                    // begin untouched.
                    this.dbConn.nonquery($" UPDATE schichttag SET dateGueltigBis = " +
                        DbTools.DateTimeToDBValueApostr(tag.GültigVonDatum.Date.AddDays(tag.GültigVonDatum.Date == DateTime.MinValue.Date ? 0 : -1)) +
                        $" WHERE SchichtID = {this.ID}" +
                        $" AND eWochentag = {tag.Wochentag.ID}" +
                        $" AND dateGueltigBis >= " + DbTools.DateTimeToDBValueApostr(tag.GültigVonDatum.Date) +
                        $" AND dateGueltigBis >= dateGueltigVon");
                    // A new day is inserted as is; a modified existing day is saved as a copy, so
                    // the old row stays as history with its closed end date.
                    if (tag.IsNew)
                        tag.Save();
                    else
                        tag.CreateCopy(this).Save();
                }
            }

            // Reloads so the list matches the stored rows, including the closed and newly inserted
            // versions.
            this.Schichttage = Schichttag.Load(this);
        }

        /// <summary>
        /// ermittelt die Soll-Kapazität, sowie jene der Schichtabweichungen
        /// </summary>
        /// <param name="VonDatum">das Datum, ab dem berechnet werden soll</param>
        /// <param name="BisDatum">das Datum, bis zu dem berechnet werden soll</param>
        /// <param name="SchichtKapazität">die errechnete Kapazität, welche durch die Schicht entsteht</param>
        /// <param name="AbweichungKapazität">Gibt die durch Abweichungen entstehende Differenz gegenüber der Schichtarbeitszeit wieder</param>
        public void GetKapazitaet(DateTime VonDatum, DateTime BisDatum, out int SchichtKapazität, out int AbweichungKapazität)
        {
            // Both outputs start at zero, so an empty range (VonDatum after BisDatum) returns
            // zeros.
            SchichtKapazität = 0;
            AbweichungKapazität = 0;

            // Holidays are fetched once for the whole range and looked up per day by date key.
            var fts = FeiertagTools.GetGültigeFeiertage(VonDatum, BisDatum);

            for (DateTime datum = VonDatum; datum <= BisDatum; datum = datum.AddDays(1))
            {
                // Uses the first shift day for the weekday that is valid on that date; if none
                // exists, the date contributes nothing.
                var schichttag = this.Schichttage.Where(w => w.Wochentag == datum.Wochentag() && w.IsGültig(datum)).FirstOrDefault();

                if (schichttag is null)
                    continue;

                // Day length without pauses; it is combined below with the minute-based durations
                // of partial deviations.
                var dauer = schichttag.GetDauer(Schichttag.Dauertyp.SchichtAbzglPausen);
                // Covers both the shift's own deviations and those inherited through its category.
                var abweichungen = this.Abweichungen.Where(w => w.BetrifftTag(datum)).ToList();

                var hasFreierTag = abweichungen.Select(s => s.AbweichungTyp).Contains(AbweichungTyp.FreierTag);
                var hasArbeitstag = abweichungen.Select(s => s.AbweichungTyp).Contains(AbweichungTyp.Arbeitstag);

                var wasApplied = false;
                // Example with a 480-minute active non-holiday day. With no deviation, it adds 480
                // to the shift capacity. With FreierTag only, it adds 480 and subtracts 480 from
                // the deviation, a net of zero, and partial deviations are skipped. If Arbeitstag
                // is present as well, the day counts as worked. On an inactive day or a holiday,
                // Arbeitstag adds 480 to the deviation only.
                if (schichttag.IsAktiv && !fts.ContainsKey(datum))
                {
                    SchichtKapazität += dauer;
                    wasApplied = true;

                    if (hasFreierTag && !hasArbeitstag)
                    {
                        AbweichungKapazität -= dauer;
                        wasApplied = false;
                    }
                }
                else if (hasArbeitstag)
                {
                    AbweichungKapazität += dauer;
                    wasApplied = true;
                }

                // Partial-time deviations count only on days that ended up being worked.
                if (!wasApplied)
                    continue;

                // Whole-shift deviation types were already handled above; only time-window
                // deviations are evaluated here.
                foreach (var abw in abweichungen.Where(w => !w.AbweichungTyp.GanzeSchicht))
                {
                    Zeitspanne abwZsp = abw.Uhrzeit.ToZeitspanne(datum);
                    Zeitspanne schichtZsp = schichttag.Schichtzeit.ToZeitspanne(datum);

                    int abwDauer = (int)(abwZsp.Bis - abwZsp.Von).TotalMinutes;
                    // Overlap of the deviation window with the shift window, clamped at zero.
                    // Example: shift 8–16 and MehrArbeit 15–18 gives a duration of 180 and an
                    // overlap of 60, so 120 is added. WenigerArbeit 12–14 subtracts 120, and
                    // WenigerArbeit 17–18 has no overlap and subtracts nothing.
                    int uePause = Math.Max(0, (int)(Util.Min(abwZsp.Bis, schichtZsp.Bis) - Util.Max(abwZsp.Von, schichtZsp.Von)).TotalMinutes);

                    if (abw.AbweichungTyp == AbweichungTyp.MehrArbeit)
                    {
                        AbweichungKapazität += abwDauer - uePause;
                        continue;
                    }
                    else if (abw.AbweichungTyp == AbweichungTyp.WenigerArbeit)
                    {
                        AbweichungKapazität -= uePause;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// True as soon as any schichtzuordnung row references this shift's ID.
        /// </summary>
        public bool WirdVerwendet()
        {
            return Convert.ToInt32(DbConnection.Current.getScalar("SELECT COUNT(SchichtZuordnungID) FROM schichtzuordnung WHERE SchichtID = " + this.ID.ToString())) > 0;
        }

        public override string ToString()
        {
            // Uses the Bezeichnung in the current user's language.
            return Nummer + " - " + Bezeichnung;
        }

        /// <summary>
        /// Resolves a shift number to its ID from the first matching row, or throws a not-found
        /// exception if no row matches.
        /// </summary>
        public static int GetID(string Nummer)
        {
            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx("SELECT SchichtID FROM schicht WHERE aNummer=" + DbTools.ValueToDBValue(Nummer)))
            {
                if (rd.Read())
                    return rd.GetInt32("SchichtID");
                else
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Die Schicht wurde nicht gefunden!"));
            }
        }

        #endregion

        #region Eigenschaften

        private string nummer;

        public string Nummer
        {
            get { return this.nummer; }
            set
            {
                // The old and new values are recorded in History before the field changes; reading
                // History creates it on first use.
                this.History.OnUpdateValue(Sprachtools.Translate("Nummer"), this.nummer, value);
                this.nummer = value;
            }
        }

        private Arbeitszeitmodell modell;

        public Arbeitszeitmodell Modell
        {
            get { return this.modell; }
            set
            {
                this.History.OnUpdateValue(Sprachtools.Translate("Arbeitszeitmodell"), this.modell, value);
                this.modell = value;
            }
        }

        public bool ÜberstundenErlaubt { get; set; }

        public int? ModellZeitVon { get; set; }

        public int? ModellZeitBis { get; set; }

        /// <summary>
        /// gibt die Schichtzeit des Modells wieder
        /// </summary>
        public Spanne? ModellSchichtzeit => ModellZeitVon is not null && ModellZeitBis is not null ? new Spanne((int)this.ModellZeitVon, (int)this.ModellZeitBis) : null;

        public string Bezeichnung
        {
            get { return this.zjBezeichnung.GetString(); }
            set
            {
                // Name changes are logged to History; Bemerkung below is not.
                this.History.OnUpdateValue(Sprachtools.Translate("Bezeichnung"), this.zjBezeichnung.GetString(), value);
                this.zjBezeichnung.SetString(value);
            }
        }

        /// <summary>
        /// Changes to this text are not recorded in History.
        /// </summary>
        public string Bemerkung
        {
            get { return this.zjBemerkung.GetString(); }
            set { this.zjBemerkung.SetString(value); }
        }

        /// <summary>
        /// Set only by the constructor and when loading; the value is not among the save
        /// parameters.
        /// </summary>
        public DateTime Erstellungsdatum { get; private set; }

        public DateTime Änderungsdatum { get; private set; }

        /// <summary>
        /// 1. Wert: Negative Toleranz  
        /// 2. Wert: Positive Toleranz  
        /// </summary>
        public (int? Item1, int? Item2) PausendauerDiff { get; set; } = (null, null);

        /// <summary>
        /// 1. Wert: Negative Toleranz  
        /// 2. Wert: Positive Toleranz  
        /// </summary>
        public (int? Item1, int? Item2) SchichtstartDiff { get; set; } = (null, null);

        /// <summary>
        /// 1. Wert: Negative Toleranz  
        /// 2. Wert: Positive Toleranz  
        /// </summary>
        public (int? Item1, int? Item2) SchichtendeDiff { get; set; } = (null, null);

        /// <summary>
        /// 1. Wert: Schichtende  
        /// 2. Wert: Schichtstart  
        /// </summary>
        public (int? Item1, int? Item2) SchichtPuffer { get; set; } = (null, null);

        public int? Pause1UnterbrechungsartID { get; set; }

        public int? Pause2UnterbrechungsartID { get; set; }

        public bool Archiviert { get; set; }

        public int Schichtverspätungsregel { get; set; }

        /// <summary>
        /// die <see cref="Kategorie"/> der Schicht
        /// </summary>
        public KategorienControls.Kategorie? Kategorie
        {
            get
            {
                // Rebuilds the cached object when it is missing or no longer matches KategorieID,
                // so assigning KategorieID directly takes effect on the next read.
                if (this.kategorie is null || this.kategorie.ID != KategorieID)
                    return this.kategorie = new Kategorie(KategorieID);
                return this.kategorie;
            }
            set
            {
                this.kategorie = value;
                // Assigning null resets the ID to the default Schichten category; the next read
                // then builds that category object anew.
                KategorieID = value?.ID ?? KategorienControls.KategorieTyp.Schichten.ID;
            }
        }

        private Kategorie? kategorie;

        /// <summary>
        /// Binds the table name, key column and the (id, load) constructor used to create instances
        /// for this table.
        /// </summary>
        public static TableDefinition<Schicht> Definition { get; } = new TableDefinition<Schicht>("schicht", "SchichtID", (id, load) => new Schicht(id, load), Sprachtools.Translate("Schicht"));

        /// <summary>
        /// Static initializers run in textual order, so Definition already exists when this cache
        /// is built from it.
        /// </summary>
        public static TableCache<Schicht> Cache { get; } = new TableCache<Schicht>(Schicht.Definition);

        public override TableDefinition TableDefinition => Schicht.Definition;

        /// <summary>
        /// Created on first access and stored in the base class, so all tracked setters write to
        /// the same history object.
        /// </summary>
        public override Änderungsverfolgung.DatensatzHistory History => base.History ?? (base.History = new Änderungsverfolgung.DatensatzHistory(Änderungsverfolgung.HistoryModul.Schicht, this));

        /// <summary>
        /// Filled once on first read of Abweichungen, by loading the shift's deviations and then
        /// those of its category; later changes to KategorieID do not refresh it.
        /// </summary>
        private List<Schichtabweichung> abweichungen;

        /// <summary>
        /// aktuelle Schichtabweichungen, die diese Schicht betreffen und somit direkt vererbt bekommen.
        /// </summary>
        public List<Schichtabweichung> Abweichungen => this.abweichungen ?? (this.abweichungen = Schichtabweichung.Load(AbweichungKontext.Schicht, this.ID).Concat(Schichtabweichung.Load(AbweichungKontext.Kategorie, this.KategorieID)).ToList());

        #endregion
    }
}
