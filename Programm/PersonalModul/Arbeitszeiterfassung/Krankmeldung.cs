/*
 * Represents one sick note of a staff member, with its kind and the doctor's contact details,
 * stored as a row of the krankmeldungen table through the static Definition. The static loaders
 * build a SQL filter and return matching rows ordered by start date. LoadAsArbeitskraft also joins
 * arbeitskraft, and LoadFieldsRaw uses the extra column to tie the record to that resource instead
 * of the employee. Saving and deleting also save and delete the doctor's address.
 * GetBetroffeneTage sums the sick-note minutes and the shift-plan minutes over the affected
 * planning days.
 */
using DatabaseLibrary;
using Mgmt.EinsatzPlanung;
using PersonalModul.PersonalEinrichtung.Urlaubsart;
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using static PersonalModul.PersonalEinrichtung.Urlaubsart.Krankmeldungsart;

namespace PersonalModul.Arbeitszeiterfassung
{
    public class Krankmeldung : Abwesenheit
    {
        #region Static

        /// <summary>
        /// The lambda creates instances for loaded rows through the ID constructor.
        /// </summary>
        public static TableDefinition<Krankmeldung> Definition { get; } = new TableDefinition<Krankmeldung>("krankmeldungen", "KrankmeldungID", (id, load) => new Krankmeldung(id, load),
            Sprachtools.Translate("Krankmeldung"));

        /// <summary>
        /// Overlap filter: a range from day 10 to day 20 matches a sick note from day 18 to day 25,
        /// because 10 &lt;= 25 and 20 &gt;= 18. A null argument contributes nothing, and "WHERE
        /// 1=1" lets each present filter begin with AND.
        /// </summary>
        public static List<Krankmeldung> Load(int? PersonalID, DateTime? VonDatum, DateTime? BisDatum)
        {
            return Definition.Load(
                " WHERE 1=1" +
                (PersonalID == null ? null : " AND PersonalID=" + PersonalID) +
                (VonDatum == null ? null : " AND " + DbTools.ValueToDBValue(VonDatum.Value.Date) + "<=dateBis") +
                (BisDatum == null ? null : " AND " + DbTools.ValueToDBValue(BisDatum.Value.Date) + ">=dateVon") +
                " ORDER BY dateVon");
        }

        /// <summary>
        /// The join returns one object per matching arbeitskraft row. The extra RessourcenHeaderID
        /// column makes LoadFieldsRaw set the Arbeitskraft resource.
        /// </summary>
        public static List<Krankmeldung> LoadAsArbeitskraft(int? RessourcenHeaderID, DateTime? VonDatum, DateTime? BisDatum)
        {
            return Definition.LoadByQuery(
                " SELECT krankmeldungen.*, arbeitskraft.RessourcenHeaderID FROM krankmeldungen JOIN arbeitskraft ON arbeitskraft.PersID = krankmeldungen.PersonalID " +
                " WHERE 1=1" +
                (RessourcenHeaderID == null ? null : " AND RessourcenHeaderID=" + RessourcenHeaderID) +
                (VonDatum == null ? null : " AND " + DbTools.ValueToDBValue(VonDatum.Value.Date) + "<=dateBis") +
                (BisDatum == null ? null : " AND " + DbTools.ValueToDBValue(BisDatum.Value.Date) + ">=dateVon") +
                " ORDER BY dateVon");
        }

        #endregion Static

        #region #ctors

        public Krankmeldung(int ID, bool Load = true) : base(ID, Load) { }

        /// <summary>
        /// Creates an unsaved sick note ending today, with an empty new doctor address and the
        /// employee as the resource.
        /// </summary>
        public Krankmeldung(int PersonalID)
        {
            this.PersonalID = PersonalID;
            RessourceTyp = RessourceTyp.Mitarbeiter;
            RessourceID = PersonalID;
            ArztAnschrift = new Anschrift(true);
            BisDatum = DateTime.Today;
            // Uses the active kind with the lowest ID as the default. If there is none, a
            // translated "Neu" kind is created and saved so that its ID can be stored, and it is
            // passed to Cache.Update so the cache reflects it.
            Krankmeldungsart = Krankmeldungsart.Cache.LoadAll().Where(w => w.IsAktiv).OrderBy(o => o.ID).FirstOrDefault();
            if (Krankmeldungsart == null)
            {
                Krankmeldungsart = new Krankmeldungsart() { Bezeichnung = Sprachtools.Translate("Neu") };
                Krankmeldungsart.Save();
                Krankmeldungsart.Cache.Update(Krankmeldungsart);
            }
        }

        #endregion #ctors

        #region Properties

        public int PersonalID { get; private set; }

        public Krankmeldungsart Krankmeldungsart { get; set; }

        /// <summary>
        /// Non-nullable view of the base end date; the PersonalID constructor and LoadFieldsRaw
        /// both assign it.
        /// </summary>
        public new DateTime BisDatum
        {
            get { return (DateTime)base.BisDatum; }
            set { base.BisDatum = value; }
        }

        public Anschrift ArztAnschrift { get; set; }

        public string ArztFax { get; set; }

        public string ArztName { get; set; }

        public string ArztTel { get; set; }

        public string ArztVorw { get; set; }

        public string ArztVorwFax { get; set; }

        /// <summary>
        /// Defaults to today for new records and is overwritten from dateErstellt on load; it is
        /// never written back by GetSaveParameter.
        /// </summary>
        public DateTime Erstellungsdatum { get; private set; } = DateTime.Today;

        public override AbwesenheitTyp AbwesenheitTyp => AbwesenheitTyp.Krankmeldung;

        public override string ArtBezeichnung
        {
            get { return Krankmeldungsart.Bezeichnung; }
        }

        public override TableDefinition TableDefinition => Definition;

        #endregion Properties

        #region Database

        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[]
            {
                new Parameter("PersonalID",PersonalID),
                new Parameter("KrankmeldungsartID",Krankmeldungsart.ID),
                new Parameter("dateVon",VonDatum),
                new Parameter("dateBis",BisDatum),
                new Parameter("aArztName",ArztName),
                new Parameter("aArztVorw",ArztVorw),
                new Parameter("aArztTel",ArztTel),
                new Parameter("aArztVorwFax",ArztVorwFax),
                new Parameter("aArztFax",ArztFax),
                new Parameter("ArztAnschriftID",ArztAnschrift.ID),
                new Parameter("aBemerkungen",Bemerkungen)
            };
        }

        /// <summary>
        /// The doctor's address is saved on every save, whatever OnlyIfModified says.
        /// </summary>
        protected override void SavePrä(bool OnlyIfModified)
        {
            ArztAnschrift.Save();
        }

        /// <summary>
        /// The doctor's address belongs to this record and is deleted with it.
        /// </summary>
        protected override void DeletePost()
        {
            ArztAnschrift.Delete();
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            // Unlike the doctor fields below, this uses GetInt32 and not a null-tolerant read.
            PersonalID = rd.GetInt32("PersonalID");
            Krankmeldungsart = Krankmeldungsart.Cache.Get(rd.GetInt32("KrankmeldungsartID"));
            VonDatum = rd.GetDateTime("dateVon");
            BisDatum = rd.GetDateTime("dateBis");
            // These are null-safe reads, so a database NULL in these columns loads as null.
            ArztName = rd["aArztName"] as string;
            ArztVorw = rd["aArztVorw"] as string;
            ArztTel = rd["aArztTel"] as string;
            ArztVorwFax = rd["aArztVorwFax"] as string;
            ArztFax = rd["aArztFax"] as string;
            ArztAnschrift = new Anschrift(rd.GetInt32("ArztAnschriftID"), null);
            Bemerkungen = rd["aBemerkungen"] as string;
            Erstellungsdatum = rd.GetDateTime("dateErstellt");
            // Only rows from LoadAsArbeitskraft have this column; otherwise the employee is the
            // resource.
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
        /// Keeps only days with sick-note minutes above zero; with day values of 480, 0 and 480,
        /// two days are returned and KrankmeldungKonto is 960. The Where is deferred, so the sums
        /// and the caller enumerate it separately.
        /// </summary>
        public IEnumerable<EinsatzplanungTag> GetBetroffeneTage(out int KrankmeldungKonto, out int SchichtplanKonto, EinsatzplanungRessource Cache = null)
        {
            var result = GetEinsatzplanungTage(Cache).Where(w => w.Zeitkonto.Krankmeldung > 0);
            KrankmeldungKonto = result.Sum(s => s.Zeitkonto.Krankmeldung);
            SchichtplanKonto = result.Sum(s => s.Zeitkonto.Schichtplan);
            return result;
        }

        #endregion Zeitkonto
    }
}
