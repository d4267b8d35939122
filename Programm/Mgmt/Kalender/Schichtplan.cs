/*
 * Represents a shift plan stored in the "schichtplan" table, along with its list of shift
 * assignments. The Bezeichnung, Bemerkung and MatchCode texts are held as ZJson objects built with
 * the current user's language code, and their JSON is what gets saved. Loading reads the plan's
 * columns and then reloads its assignments. After each save, SavePost processes the assignments
 * valid on the database's current date and then reloads the list. If the plan was created that
 * day, assignments are saved or deleted directly. Otherwise, matching existing rows are ended on
 * the day before and new or copied rows are stored. Static helpers look up an ID by number and
 * write the colour directly.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using Mgmt.Kalender;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Änderungsverfolgung;

namespace Mgmt.Kalender
{
    /// <summary>
    /// Schichtplan
    /// </summary>
    public class Schichtplan : LockableDatensatz
    {
        #region Static members

        /// <summary>
        /// Binds the class to table "schichtplan" with key column SchichtplanID, and supplies the
        /// factory used to build instances by ID.
        /// </summary>
        public static TableDefinition<Schichtplan> Definition { get; } = new TableDefinition<Schichtplan>("schichtplan", "SchichtplanID", (id, load) => new Schichtplan(id, load), Sprachtools.Translate("Schichtplan"));
        public static TableCache<Schichtplan> Cache { get; } = new TableCache<Schichtplan>(Definition);

        #endregion

        #region Felder
        /// <summary>
        /// Die Vollständige Nummer inkl. des Kurzkürzels
        /// </summary>
        private string nummer;
        /// <summary>
        /// Bemerkung im JSON Format
        /// </summary>
        private ZJson zjBemerkung = new ZJson(User.Current.IsoCode, String.Empty);
        /// <summary>
        /// Bezeichnung im JSON Format
        /// </summary>
        private ZJson zjBezeichnung = new ZJson(User.Current.IsoCode, String.Empty);
        /// <summary>
        /// Matchcode im JSON Format
        /// </summary>
        private ZJson zjMatchCode = new ZJson(User.Current.IsoCode, String.Empty);
        /// <summary>
        /// Status des Schichtplans
        /// </summary>
        private SchichtplanStatus status = SchichtplanStatus.Planung;
        #endregion

        /// <summary>
        /// Liste der Schichtzuordnungen
        /// </summary>
        public List<SchichtZuordnung> SchichtZuordnungen { get; private set; } = new List<SchichtZuordnung>();

        /// <summary>
        /// neuen Schichtplan erstellen
        /// </summary>
        public Schichtplan()
        {
            // Both dates come from the database connection, not the local clock, so SavePost can
            // compare Erstellungsdatum with the database's date.
            Erstellungsdatum = dbConn.GetDateTime();
            Änderungsdatum = Erstellungsdatum;
            // The number is taken from a LaufnummerAlpha built for NummerTyp.Schichtplan, with the
            // table and column names passed in.
            Nummer = new LaufnummerAlpha(NummerTyp.Schichtplan, "schichtplan", "aNummer").Nummer;
            Bezeichnung = Sprachtools.Translate("Neuer Schichtplan");
            Color = GuiTools.GetRandomLightColor();
            //Neuen Schichtplan Immer 1 Woche definieren, ansonsten beim erstellen zu fehlern führen, Zuordnungen die null sind.
            SchichtZuordnungen.Add(new SchichtZuordnung(this, 1, Wochentag.Montag));
        }
        /// <summary>
        /// Schichtplan laden
        /// </summary>
        public Schichtplan(int ID, bool Load = true) : base(ID, Load) { }

        /// <summary>
        /// Vollständige Nummer inkl. Kürzel (laufendeNummern.NummerTyp)
        /// </summary>
        public string Nummer
        {
            get
            {
                return nummer;
            }
            set
            {
                // Each change is reported to History with the old and new value before the field
                // is overwritten.
                History.OnUpdateValue(Sprachtools.Translate("Nummer"), nummer, value);
                nummer = value;
            }
        }
        /// <summary>
        /// Bezeichnung
        /// </summary>
        public string Bezeichnung
        {
            get
            {
                return zjBezeichnung.GetString();
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Bezeichnung"), zjBezeichnung.GetString(), value);
                zjBezeichnung.SetString(value);
            }
        }
        /// <summary>
        /// Bemerkungsfeld
        /// </summary>
        public string Bemerkung
        {
            get
            {
                return zjBemerkung.GetString();
            }
            set
            {
                // Unlike Nummer, Bezeichnung, MatchCode and Status, this setter does not report to
                // History.
                zjBemerkung.SetString(value);
            }
        }
        /// <summary>
        /// Matchcode
        /// </summary>
        public string MatchCode
        {
            get
            {
                return zjMatchCode.GetString();
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Matchcode"), zjMatchCode.GetString(), value);
                zjMatchCode.SetString(value);
            }
        }
        /// <summary>
        /// Erstellungsdatum
        /// </summary>
        public DateTime Erstellungsdatum { get; private set; }
        /// <summary>
        /// Änderungsdatum
        /// </summary>
        public DateTime Änderungsdatum { get; private set; }
        /// <summary>
        /// Status : SchichtplanStatus
        /// </summary>
        public SchichtplanStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                History.OnUpdateValue(Sprachtools.Translate("Status"), status, value);
                status = value;
            }
        }

        /// <summary>
        /// Saved as an ARGB integer; LoadFieldsRaw forces the alpha channel to 255.
        /// </summary>
        public Color Color { get; set; }

        public override TableDefinition TableDefinition => Definition;

        /// <summary>
        /// The history object is created on first access with module Schichtplan and kept in
        /// base.History, so later reads reuse it.
        /// </summary>
        public override DatensatzHistory History => base.History ?? (base.History = new DatensatzHistory(HistoryModul.Schichtplan, this));


        /// <summary>
        /// The copy runs the normal constructor, so it gets a fresh number, the current database
        /// dates and a random colour. The constructor's default week-1 Monday assignment is
        /// replaced by the copied list. The texts are cloned so that edits do not affect this plan.
        /// Only assignments valid on GültigDatum are copied, each with its validity widened to the
        /// full MinValue..MaxValue date range.
        /// </summary>
        public Schichtplan CreateCopy(DateTime GültigDatum)
        {
            Schichtplan Ret = new Schichtplan();
            Ret.Status = Status;
            Ret.zjMatchCode = zjMatchCode.Clone();
            Ret.zjBemerkung = zjBemerkung.Clone();
            Ret.zjBezeichnung = zjBezeichnung.Clone();
            Ret.SchichtZuordnungen = SchichtZuordnungen.Where(w => w.IsGültig(GültigDatum)).Select(s => s.CreateCopy(Ret, DateTime.MinValue.Date, DateTime.MaxValue.Date)).ToList();
            return Ret;
        }

        /// <summary>
        /// A new, unsaved plan returns without touching the database. Otherwise edit mode is
        /// required. Any failure in base.Delete is rethrown as "Datensatz wird noch verwendet!",
        /// with the original as the inner exception.
        /// </summary>
        public override void Delete()
        {
            if (IsNew)
            {
                return;
            }
            if (!Editiermodus)
            {
                throw new Exception("Editiermodus inaktiv");
            }

            try
            {
                base.Delete();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Datensatz wird noch verwendet!"), ex);
            }
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            Nummer = rd.GetString("aNummer");
            Status = SchichtplanStatus.GetByID(rd.GetInt32("eStatus"));
            zjMatchCode = new ZJson(User.Current.IsoCode, rd.GetString("aMatchCode"));
            zjBemerkung = new ZJson(User.Current.IsoCode, rd.GetString("aBemerkung"));
            zjBezeichnung = new ZJson(User.Current.IsoCode, rd.GetString("aBezeichnung"));
            Erstellungsdatum = rd.GetDateTime("dateErstellt");
            Änderungsdatum = rd.GetDateTime("dateGeaendert");
            Color = Color.FromArgb(rd.GetInt32("Color"));
            // A stored value whose alpha byte is 0 would load fully transparent; rebuilding with
            // alpha 255 makes the colour opaque.
            Color = Color.FromArgb(255, Color);
            // Each field load replaces the in-memory assignment list with what is stored.
            SchichtZuordnungen = SchichtZuordnung.Load(this);
        }
        protected override DatabaseLibrary.Parameter[] GetSaveParameter()
        {
            // Änderungsdatum is not among the saved values. The text columns receive the full
            // JSON, not just the current-language string.
            return new Parameter[] {
                new Parameter("aBezeichnung",zjBezeichnung.JSON),
                new Parameter("aMatchCode",zjMatchCode.JSON),
                new Parameter("aBemerkung",zjBemerkung.JSON),
                new Parameter("aNummer",Nummer),
                new Parameter("eStatus",Status),
                new Parameter("dateErstellt",Erstellungsdatum),
                new Parameter("Color",Color.ToArgb())
            };
        }
        /// <summary>
        /// Nachbereitung für das Speichern
        /// </summary>
        protected override void SavePost(bool OnlyIfModified)
        {
            // Uses the database date so the comparison with Erstellungsdatum uses the same clock.
            var heute = DbConnection.Current.GetDate().Date;
            // Only assignments valid today are handled; others keep their stored state.
            foreach (var zuordnung in SchichtZuordnungen.Where(w => w.IsGültig(heute)))
            {
                // New and removed assignments were never stored, so there is nothing to save or
                // delete.
                if (zuordnung.IsNew && zuordnung.Removed)
                {
                    //Gelöschte neue Datensätze ignorieren
                    continue;
                }

                //Neue Zuordnungen werden am aktuellen Tag zugewiesen.
                if (Erstellungsdatum.Date == heute)
                {
                    // For a plan created today, no validity history is kept: removed assignments
                    // are deleted and the others are saved in place.
                    if (zuordnung.Removed)
                    {
                        zuordnung.Delete();
                    }
                    else
                    {
                        zuordnung.Save(true);
                    }
                    continue;
                }
                // For a plan created on an earlier day, each new, modified or removed assignment
                // first ends the stored rows it supersedes. The matched rows belong to this plan
                // and are either the row without a shift (when SchichtID is null) or the rows with
                // the same week number and weekday. They must still end on or after the new start
                // date and have a non-inverted range. Their end is set to the day before
                // GültigVonDatum: a start on the 10th ends them on the 9th. A start of MinValue
                // ends them on MinValue itself, because subtracting a day would go below the
                // minimum.
                if (zuordnung.IsNew || zuordnung.Modified || zuordnung.Removed)
                {
                    //Vorhandene Schichtzuordnungen mit Gültigkeit bis zum Vortag beenden
                    dbConn.nonquery(" UPDATE schichtZuordnung SET" +
                    $" dateGueltigBis = {DbTools.DateTimeToDBValueApostr(zuordnung.GültigVonDatum.Date.AddDays(zuordnung.GültigVonDatum.Date == DateTime.MinValue.Date ? 0 : -1))}" + //GültigVonDatum ist default Datetime.MinValue -> einfach 1 Tag abziehen ist zu viel, der erste Tag sollte dann auf min gesetzt werden.
                    $" WHERE SchichtplanID = {ID}" +
                    (!zuordnung.SchichtID.HasValue ? " AND SchichtID IS NULL" : $" AND Wochennummer = {zuordnung.Wochennummer} AND eWochentag = {zuordnung.Wochentag.ID} AND SchichtID IS NOT NULL") +
                    $" AND dateGueltigBis >= {DbTools.DateTimeToDBValueApostr(zuordnung.GültigVonDatum.Date)}" +
                    " AND dateGueltigBis >= dateGueltigVon");

                    // A removed assignment stops after the closing update. A new one is saved as
                    // is. A modified stored one is saved as a copy through CreateCopy(this), so
                    // the old row keeps its shortened validity and the new row carries the change.
                    if (zuordnung.Removed == false)
                    {
                        if (zuordnung.IsNew)
                        {
                            zuordnung.Save(); //Zukunftswerde speicher
                        }
                        else
                        {
                            zuordnung.CreateCopy(this).Save();
                        }
                        continue;
                    }
                }

            }
            // Reloading picks up the ended and newly inserted rows, and drops removed entries from
            // the list.
            SchichtZuordnungen = SchichtZuordnung.Load(this);
        }
        /// <summary>
        /// Wochenzählung ermitteln
        /// </summary>
        /// <param name="GültigDatum"></param>
        /// <returns></returns>
        public byte GetWochenanzahl(DateTime GültigDatum)
        {
            // The assignment without a shift that is valid on the date holds the rotation length
            // in Wochennummer. For example, a marker row with Wochennummer 3 yields 3. If there is
            // no such row, the method returns 1.
            SchichtZuordnung ZuordnungLeer = SchichtZuordnungen.Where(w => w.SchichtID == null && w.IsGültig(GültigDatum)).FirstOrDefault();
            if (ZuordnungLeer == null)
            {
                return 1;
            }
            return ZuordnungLeer.Wochennummer;
        }

        public override string ToString()
        {
            return $"{Nummer} - {Bezeichnung}";
        }

        /// <summary>
        /// Ermittle SchichtplanID anhand der Nummer
        /// </summary>
        public static int GetID(string Nummer)
        {
            // The number is passed through DbTools.ValueToDBValue. Only the first row is read, and
            // finding no row throws ZephirRecordNotFoundException.
            using (var rd = DbConnection.Current.getResultReaderEx("SELECT SchichtplanID FROM schichtplan WHERE aNummer=" + DbTools.ValueToDBValue(Nummer)))
            {
                if (rd.Read())
                {
                    return rd.GetInt32("SchichtplanID");
                }
                else
                {
                    throw new ZephirRecordNotFoundException(Sprachtools.Translate("Der Schichtplan wurde nicht gefunden!"));
                }
            }
        }

        /// <summary>
        /// Farbe des Schichtplans ändern
        /// </summary>
        public static void SetColor(int SchichtplanID, Color Color)
        {
            // Writes the colour straight to the table without Save, History or locking, and does
            // not update loaded objects or Cache.
            DbConnection.Current.nonquery(" UPDATE schichtplan" +
                $" SET color = {Color.ToArgb()}" +
                $" WHERE SchichtplanID = {SchichtplanID}");
        }
    }
}
