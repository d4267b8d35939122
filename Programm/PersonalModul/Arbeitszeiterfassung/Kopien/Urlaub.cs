/*
 * Models an employee's vacation absence stored in the "urlaub" table through the static
 * Definition. A new record starts with today's creation date, today as end date, a fresh address
 * and the lowest-ID active vacation type. LoadFieldsRaw fills the fields from a data reader and
 * picks the resource the record belongs to. GetSaveParameter supplies the column values, and the
 * SavePrä and DeletePost hooks also save or delete the attached address. GetBetroffeneTage turns
 * planned days marked as vacation into a day count and two account totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary;
using PersonalModul.PersonalEinrichtung.Urlaubsart;
using Mgmt.EinsatzPlanung;
using WindowsControlLibrary.Misc;

namespace PersonalModul.Arbeitszeiterfassung {

    public class Urlaub : Abwesenheit {

        private string vertretungVollname;

        public DateTime Erstellungsdatum { get; private set; } = DateTime.Today;

        public Urlaub(int PersonalID) {
            this.PersonalID = PersonalID;
            this.RessourceTyp = RessourceTyp.Mitarbeiter;
            this.RessourceID = PersonalID;
            Anschrift = new Anschrift(true);
            BisDatum = DateTime.Today;
            Urlaubsart = Urlaubsart.Cache.LoadAll()
                               .Where(w => w.IsAktiv)
                               .OrderBy(o => o.ID)
                               .FirstOrDefault();
            // With no active vacation type, a placeholder named with the translated "Neu" is
            // saved, so Urlaubsart is not left null for GetSaveParameter and ArtBezeichnung, which
            // both dereference it.
            if (Urlaubsart == null) {
                Urlaubsart = new Urlaubsart() { Bezeichnung = Sprachtools.Translate("Neu") };
                Urlaubsart.Save();
            }
        }

        public Urlaub(int ID, bool Load) : base(ID, Load) { }

        public int PersonalID { get; private set; }

        public Nullable<int> VertretungID { get; set; }

        public Urlaubsart Urlaubsart { get; set; }

        /// <summary>
        /// Hides the nullable base end date with a non-nullable one; reading it while the base
        /// value is null throws InvalidOperationException from Nullable.Value.
        /// </summary>
        public DateTime BisDatum {
            get { return base.BisDatum.Value; }
            set { base.BisDatum = value; }
        }

        public bool HalbtagsVon { get; set; }
        public bool HalbtagsBis { get; set; }

        public string Telefon { get; set; }

        public Anschrift Anschrift { get; set; }

        public bool UnabhängigSchichtplan { get; set; }

        public override AbwesenheitTyp AbwesenheitTyp {
            get { return AbwesenheitTyp.Urlaub; }
        }

        public override string ArtBezeichnung {
            get { return Urlaubsart.Bezeichnung; }
        }

        /// <summary>
        /// Cleared whenever VertretungID is null; otherwise the substitute's name is fetched once
        /// as first name, a space and last name, and the cached value is returned afterwards.
        /// </summary>
        public string VertretungVollname {
            get {
                if (VertretungID == null)
                    vertretungVollname = null;
                else if (vertretungVollname == null) {
                    vertretungVollname = dbConn.gettext("" +
                        " SELECT CONCAT(aVName, ' ', aName) FROM personal WHERE PersID = " + VertretungID.Value.ToString());
                }
                return vertretungVollname;
            }
            set { vertretungVollname = value; }
        }

        public override TableDefinition TableDefinition {
            get { return Definition; }
        }

        /// <summary>
        /// The option flag is stored in eOptionen as the integer 1 or 0. Building the array
        /// dereferences both Urlaubsart and Anschrift.
        /// </summary>
        protected override Parameter[] GetSaveParameter() {
            return new Parameter[]
                    { new Parameter("PersonalID", PersonalID)
                    , new Parameter("VertretungID", VertretungID)
                    , new Parameter("UrlaubsartID", Urlaubsart.ID)
                    , new Parameter("aTelefon", Telefon)
                    , new Parameter("bHalbVon", HalbtagsVon)
                    , new Parameter("bHalbBis", HalbtagsBis)
                    , new Parameter("dateVon", VonDatum)
                    , new Parameter("dateBis", BisDatum)
                    , new Parameter("aBemerkungen", Bemerkungen)
                    , new Parameter("AnschriftID", Anschrift.ID)
                    , new Parameter("eOptionen", UnabhängigSchichtplan ? 1 : 0)
                    };
        }

        protected override void LoadFieldsRaw(IDataReaderEx rd) {
            PersonalID = rd.GetInt32("PersonalID");
            VonDatum = rd.GetDateTime("dateVon");
            BisDatum = rd.GetDateTime("dateBis");
            HalbtagsVon = rd.GetBoolean("bHalbVon");
            HalbtagsBis = rd.GetBoolean("bHalbBis");
            Anschrift = new Anschrift(rd.GetInt32("AnschriftID"));
            Telefon = rd.GetString("aTelefon");
            Bemerkungen = rd.GetString("aBemerkungen");
            VertretungID = rd.GetNullableInt("VertretungID");
            Urlaubsart = Urlaubsart.Cache.Get(rd.GetInt32("UrlaubsartID"));
            Erstellungsdatum = rd.GetDateTime("dateErstellt");
            // Only the bit with value 1 of eOptionen is read back into UnabhängigSchichtplan.
            var options = rd.GetInt32("eOptionen");
            UnabhängigSchichtplan = options.HasFlag(1);
            // The column exists only when the query joined it in, as LoadAsArbeitskraft does; the
            // record then belongs to that labor resource instead of the employee.
            if (rd.TryGetOrdinal("RessourcenHeaderID") >= 0) {
                RessourceTyp = RessourceTyp.Arbeitskraft;
                RessourceID = rd.GetInt32("RessourcenHeaderID");
            }
            else {
                RessourceTyp = RessourceTyp.Mitarbeiter;
                RessourceID = PersonalID;
            }
        }

        protected override void SavePrä(bool OnlyIfModified) {
            Anschrift.Save();
        }

        protected override void DeletePost() {
            Anschrift.Delete();
        }

        /// <summary>
        /// Example: VonDatum Monday with HalbtagsVon, BisDatum Wednesday, and three days with
        /// vacation status give 0.5 + 1 + 1 = 2.5. If VonDatum equals BisDatum and both half-day
        /// flags are set, the first check wins and that day counts 0.5.
        /// </summary>
        public IEnumerable<EinsatzplanungTag> GetBetroffeneTage(out decimal AnzahlTage, out int UrlaubKonto, out int SchichtplanKonto, EinsatzplanungRessource Cache = null) {
            var betroffeneTage = GetEinsatzplanungTage(Cache).Where(w => w.Soll.Status == SollStatus.Urlaub);
            
            AnzahlTage = betroffeneTage.Sum(s =>
                  this.HalbtagsVon && s.Datum == VonDatum ? 0.5m
                : this.HalbtagsBis && s.Datum == BisDatum ? 0.5m
                : 1m
                );

            // Both account totals sum the Zeitkonto values of the same filtered days.
            UrlaubKonto = betroffeneTage.Sum(s => s.Zeitkonto.Urlaub);
            SchichtplanKonto= betroffeneTage.Sum(s => s.Zeitkonto.Schichtplan);

            return betroffeneTage;
        }

        /// <summary>
        /// Each half-day flag adds a translated "(halbtags)" to its end of the span, and the
        /// independent-shift-plan option adds one more suffix.
        /// </summary>
        public override string GetZeitspanneString() {
            var tmp = Zeitspanne.GetZeitspanneString(VonDatum, BisDatum, true,
                HalbtagsVon ? " (" + Sprachtools.Translate("halbtags") + ")" : null,
                HalbtagsBis ? " (" + Sprachtools.Translate("halbtags") + ")" : null);
            if (UnabhängigSchichtplan)
                tmp += " (" + Sprachtools.Translate("unabh. Schichtplan") + ")";
            return tmp;
        }

        /// <summary>
        /// Finds vacations that overlap the range: a record matches when its dateBis is not before
        /// VonDatum and its dateVon is not after BisDatum. For example, the range 10th to 12th
        /// matches a record from the 11th to the 20th. A null argument drops its condition, and
        /// "1=1" lets every condition begin with AND.
        /// </summary>
        public static List<Urlaub> Load(int? PersonalID, DateTime? VonDatum, DateTime? BisDatum) {
            return Definition.Load(
                           " WHERE 1=1"
                         + (PersonalID == null ? null : " AND PersonalID=" + PersonalID)
                         + (VonDatum == null ? null : " AND " + DbTools.ValueToDBValue(VonDatum.Value.Date) + "<=dateBis")
                         + (BisDatum == null ? null : " AND " + DbTools.ValueToDBValue(BisDatum.Value.Date) + ">=dateVon")
                         + " ORDER BY dateVon");
        }

        /// <summary>
        /// Same overlap filter, but joined with arbeitskraft by personnel ID so each row carries
        /// RessourcenHeaderID and LoadFieldsRaw assigns the labor resource.
        /// </summary>
        public static List<Urlaub> LoadAsArbeitskraft(int? RessourcenHeaderID, DateTime? VonDatum, DateTime? BisDatum) {
            return Definition.LoadByQuery(
                       " SELECT urlaub.*, arbeitskraft.RessourcenHeaderID FROM urlaub JOIN arbeitskraft ON arbeitskraft.PersID = urlaub.PersonalID "
                     + " WHERE 1=1"
                     + (RessourcenHeaderID == null ? null : " AND RessourcenHeaderID=" + RessourcenHeaderID)
                     + (VonDatum == null ? null : " AND " + DbTools.ValueToDBValue(VonDatum.Value.Date) + "<=dateBis")
                     + (BisDatum == null ? null : " AND " + DbTools.ValueToDBValue(BisDatum.Value.Date) + ">=dateVon")
                     + " ORDER BY dateVon");
        }

        /// <summary>
        /// Maps the "urlaub" table with key column "UrlaubID" and builds instances through the (ID,
        /// Load) constructor.
        /// </summary>
        public static TableDefinition<Urlaub> Definition { get; } =
            new TableDefinition<Urlaub>("urlaub", "UrlaubID",
                ((id, load) => new Urlaub(id, load)),
                Sprachtools.Translate("Urlaub"));

    }

}
