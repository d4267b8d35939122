/*
 * Represents one recorded absence of a staff member with a selectable absence kind, stored as a
 * row of the fehlzeit table through the static Definition. The static loaders build a SQL filter
 * and return matching rows ordered by start date. LoadAsArbeitskraft also joins arbeitskraft, and
 * LoadFieldsRaw uses the presence of that extra column to decide whether the record belongs to an
 * Arbeitskraft resource or to the employee. Saving also saves the attached address, and deleting
 * also deletes it. GetBetroffeneTage checks the planning days of the absence against the time
 * account that matches the absence kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using Mgmt.EinsatzPlanung;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using PersonalModul.PersonalEinrichtung.Fehlzeitart;
using WindowsControlLibrary.AnschriftControls;
using static PersonalModul.PersonalEinrichtung.Fehlzeitart.Fehlzeitart;

namespace PersonalModul.Arbeitszeiterfassung
{
    public class Fehlzeit : Abwesenheit
    {
        #region Static

        /// <summary>
        /// The lambda is the factory the table definition uses to create an instance for each
        /// loaded row, through the ID constructor.
        /// </summary>
        public static TableDefinition<Fehlzeit> Definition { get; } = new TableDefinition<Fehlzeit>("fehlzeit", "FehlzeitID", (id, load) => new Fehlzeit(id, load),
            Sprachtools.Translate("Fehlzeit"));

        /// <summary>
        /// Returns absences that overlap the given range, not only those inside it: with a range
        /// from day 10 to day 20, an absence from day 5 to day 12 matches because 10 &lt;= 12 and
        /// 20 &gt;= 5. Each null argument adds a null string, so that filter drops out, and "WHERE
        /// 1=1" lets every optional filter start with AND. Times of day are cut off by .Date.
        /// </summary>
        public static List<Fehlzeit> Load(int? PersonalID, DateTime? VonDatum, DateTime? BisDatum)
        {
            return Definition.Load(
                " WHERE 1=1" +
                (PersonalID == null ? null : " AND PersonalID=" + PersonalID) +
                (VonDatum == null ? null : " AND " + DbTools.ValueToDBValue(VonDatum.Value.Date) + "<=dateBis") +
                (BisDatum == null ? null : " AND " + DbTools.ValueToDBValue(BisDatum.Value.Date) + ">=dateVon") +
                " ORDER BY dateVon");
        }

        /// <summary>
        /// Same overlap filter, but selected through the arbeitskraft join, so a person linked to
        /// several arbeitskraft rows yields one object per row. The extra RessourcenHeaderID column
        /// is what LoadFieldsRaw checks for.
        /// </summary>
        public static List<Fehlzeit> LoadAsArbeitskraft(int? RessourcenHeaderID, DateTime? VonDatum, DateTime? BisDatum)
        {
            return Definition.LoadByQuery(
                " SELECT fehlzeit.*, arbeitskraft.RessourcenHeaderID FROM fehlzeit JOIN arbeitskraft ON arbeitskraft.PersID = fehlzeit.PersonalID " +
                " WHERE 1=1" +
                (RessourcenHeaderID == null ? null : " AND RessourcenHeaderID=" + RessourcenHeaderID) +
                (VonDatum == null ? null : " AND " + DbTools.ValueToDBValue(VonDatum.Value.Date) + "<=dateBis") +
                (BisDatum == null ? null : " AND " + DbTools.ValueToDBValue(BisDatum.Value.Date) + ">=dateVon") +
                " ORDER BY dateVon");
        }

        #endregion Static

        #region #ctors

        public Fehlzeit(int ID, bool Load = true) : base(ID, Load) { }

        /// <summary>
        /// Creates an unsaved absence for the employee, ending today, with the employee as the
        /// resource.
        /// </summary>
        public Fehlzeit(int PersonalID)
        {
            this.PersonalID = PersonalID;
            RessourceTyp = RessourceTyp.Mitarbeiter;
            RessourceID = PersonalID;
            Anschrift = new Anschrift(true);
            BisDatum = DateTime.Today;
            // The default kind is the active one with the lowest ID. If none exists, a kind named
            // with the translated "Neu" is created and saved at once so that Fehlzeitart.ID can be
            // written when this record is saved.
            Fehlzeitart = Fehlzeitart.Cache.LoadAll().Where(w => w.IsAktiv).OrderBy(o => o.ID).FirstOrDefault();
            if (Fehlzeitart == null)
            {
                Fehlzeitart = new Fehlzeitart() { Bezeichnung = Sprachtools.Translate("Neu") };
                Fehlzeitart.Save();
            }
        }

        #endregion #ctors

        #region Properties

        /// <summary>
        /// Daily time window in minutes, read from MinutenVon and MinutenBis. It is saved every
        /// time but only shown by GetZeitspanneString when GanzerSchichttag is false.
        /// </summary>
        public Spanne Uhrzeit;

        public int PersonalID { get; private set; }

        /// <summary>
        /// Exposes the base end date as a non-nullable DateTime; the PersonalID constructor and
        /// LoadFieldsRaw both assign it.
        /// </summary>
        public new DateTime BisDatum
        {
            get { return (DateTime)base.BisDatum; }
            set { base.BisDatum = value; }
        }

        public Fehlzeitart Fehlzeitart { get; set; }

        public Anschrift Anschrift { get; set; }

        public string Telefon { get; set; }

        public bool GanzerSchichttag { get; set; } = true;

        /// <summary>
        /// Today for new records, replaced by dateErstellt on load; it is not among the save
        /// parameters.
        /// </summary>
        public DateTime Erstellungsdatum { get; private set; } = DateTime.Today;

        public override AbwesenheitTyp AbwesenheitTyp => AbwesenheitTyp.Fehlzeit;

        public override string ArtBezeichnung
        {
            get { return Fehlzeitart.Bezeichnung; }
        }

        public override TableDefinition TableDefinition => Definition;

        #endregion Properties

        #region Database

        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[]
            {
                new Parameter("PersonalID",PersonalID),
                new Parameter("FehlzeitartID",Fehlzeitart.ID),
                new Parameter("dateVon",VonDatum),
                new Parameter("dateBis",BisDatum),
                new Parameter("bGanzerSchichttag",GanzerSchichttag),
                new Parameter("MinutenVon",Uhrzeit.Von),
                new Parameter("MinutenBis",Uhrzeit.Bis),
                new Parameter("aBemerkungen",Bemerkungen),
                new Parameter("aTelefon",Telefon),
                new Parameter("AnschriftID",Anschrift.ID)
            };
        }

        /// <summary>
        /// Saves the owned address on every save; OnlyIfModified is not consulted.
        /// </summary>
        protected override void SavePrä(bool OnlyIfModified)
        {
            Anschrift.Save();
        }

        protected override void DeletePost()
        {
            Anschrift.Delete();
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // The only null-safe read here: a NULL PersonalID loads as 0.
            PersonalID = rd.GetNullsafeInt("PersonalID", 0);
            VonDatum = rd.GetDateTime("dateVon");
            BisDatum = rd.GetDateTime("dateBis");
            GanzerSchichttag = rd.GetBoolean("bGanzerSchichttag");
            Uhrzeit = new Spanne(rd.GetInt32("MinutenVon"), rd.GetInt32("MinutenBis"));
            Fehlzeitart = Fehlzeitart.Cache.Get(rd.GetInt32("FehlzeitartID"));
            Bemerkungen = rd.GetString("aBemerkungen");
            Telefon = rd.GetString("aTelefon");
            Anschrift = new Anschrift(rd.GetInt32("AnschriftID"), null);
            Erstellungsdatum = rd.GetDateTime("dateErstellt");
            // Only rows from LoadAsArbeitskraft have this column; all other rows fall back to the
            // employee as the resource.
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

        #endregion Database

        #region Zeitkonto

        /// <summary>
        /// The out values are the total minutes on the matching account and the shift-plan total,
        /// counted only over the days that are returned.
        /// </summary>
        public IEnumerable<EinsatzplanungTag> GetBetroffeneTage(out int FehlzeitKonto, out int SchichtplanKonto, EinsatzplanungRessource Cache = null)
        {
            // Stundenabbau and Entschuldigt each map to their own account field. Any other kind
            // yields null, and null > 0 is false, so no day is selected and both sums are 0.
            Func<Zeitkonto, int?> getKonto = zeitkonto =>
            {
                if (Fehlzeitart.Typ == FehlzeitartTyp.Stundenabbau)
                    return zeitkonto.FehlzeitStundenabbau;
                if (Fehlzeitart.Typ == FehlzeitartTyp.Entschuldigt)
                    return zeitkonto.FehlzeitEntschuldigt;
                return null;
            };
            // With Stundenabbau and day values of 480, 0 and 240, two days are kept and
            // FehlzeitKonto is 720. The filter is deferred, so both Sum calls and the caller each
            // enumerate it again.
            var result = GetEinsatzplanungTage(Cache).Where(w => getKonto(w.Zeitkonto) > 0);
            FehlzeitKonto = result.Sum(s => getKonto(s.Zeitkonto) ?? 0);
            SchichtplanKonto = result.Sum(s => s.Zeitkonto.Schichtplan);
            return result;
        }

        #endregion Zeitkonto

        /// <summary>
        /// When GanzerSchichttag is true, the null suffix adds nothing and only the date range is
        /// shown.
        /// </summary>
        public override string GetZeitspanneString()
        {
            return Zeitspanne.GetZeitspanneString(VonDatum, BisDatum)
                + (GanzerSchichttag ? null : " (" + Sprachtools.Translate("täglich") + " " + Uhrzeit.ToMinutenString(Spanne.StringFormat.UhrzeitTag) + ")");
        }
    }
}
