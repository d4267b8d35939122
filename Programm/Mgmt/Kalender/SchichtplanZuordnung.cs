/*
 * Stores which shift plan a shift plan set uses over a validity date range, with an optional
 * workplace, a starting week number and fixed minutes per vacation day. Load reads rows joined
 * with shift plan and workplace labels, and optionally the resources tied to the set. SavePrä
 * closes older open-ended rows of the same set before a new start date, and CreateCopies clones a
 * whole set inside one transaction. ValidierungZuordnung compares a proposed range with the set's
 * other rows and throws on a collision.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using Mgmt.EinsatzPlanung;
using System;
using System.Linq;
using Tools;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;

namespace Mgmt.Kalender
{
    public class SchichtplanZuordnung : DatabaseLibrary.Base.Datensatz
    {
        public SchichtplanZuordnung() : base()
        {
        }

        public SchichtplanZuordnung(int ID, bool Load = false) : base(ID, Load)
        {
        }

        public int SchichtplanID { get; set; }

        public int SchichtplanSetID { get; set; }

        public DateTime GültigVonDatum { get; set; }
        public DateTime? GültigBisDatum { get; set; }
        public int ArbeitsplatzID { get; set; }
        /// <summary>
        /// Defaults to 1 for new records; loaded rows overwrite it from AnfangsWochennummer.
        /// </summary>
        public byte AnfangsWochennummer { get; set; } = 1;
        /// <summary>
        /// Defaults to 480 minutes; on load, negative stored values become 0.
        /// </summary>
        public int UrlaubstagFixeMinuten { get; set; } = 8 * 60;
        /// <summary>
        /// Read from dateGeaendert on load and set to today by CreateCopy; GetSaveParameter does
        /// not write it.
        /// </summary>
        public DateTime Änderungsdatum { get; private set; }

        /// <summary>
        /// Display fields filled only by Load(string, bool) from joined columns; they are not
        /// saved.
        /// </summary>
        public string SchichtplanNummer { get; set; }
        public string SchichtplanBezeichnung { get; set; }
        public string ArbeitsplatzBezeichnung { get; set; }

        /// <summary>
        /// Filled only when Load runs with WithRessourceInfos; null when the row has no matching
        /// resource.
        /// </summary>
        public int? RessourceID { get; set; }
        public string RessourceNummer { get; set; }
        public string RessourceBezeichnung1 { get; set; }
        public string RessourceBezeichnung2 { get; set; }

        public override TableDefinition TableDefinition => SchichtplanZuordnung.Definition;

        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[]
            {
                    new Parameter("SchichtplanSetID", SchichtplanSetID) ,
                    new Parameter("SchichtplanID", SchichtplanID) ,
                    new Parameter("dateGueltigVon", GültigVonDatum),
                    new Parameter("dateGueltigBis", GültigBisDatum),
                    new Parameter("ArbeitsplatzID", DatabaseLibrary.DbConnection.NullsafeInt( ArbeitsplatzID)),
                    new Parameter("UrlaubstagMinuten", UrlaubstagFixeMinuten),
                    new Parameter("AnfangsWochennummer", AnfangsWochennummer)
            };
        }
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            SchichtplanSetID = rd.GetInt32("SchichtplanSetID");
            SchichtplanID = rd.GetInt32("SchichtplanID");
            GültigVonDatum = rd.GetDateTime("dateGueltigVon");
            // A database null means the assignment is open-ended.
            GültigBisDatum = rd.IsDBNull("dateGueltigBis") ? null : rd.GetDateTime("dateGueltigBis");
            AnfangsWochennummer = rd.GetByte("AnfangsWochennummer");
            ArbeitsplatzID = rd.GetNullsafeInt("ArbeitsplatzID");
            UrlaubstagFixeMinuten = Math.Max(0, rd.GetInt32("UrlaubstagMinuten"));

            Änderungsdatum = rd.GetDateTime("dateGeaendert");
        }

        /// <summary>
        /// Binds the table name, key column, a factory building records from ID and load flag, and
        /// the translated display name.
        /// </summary>
        public static TableDefinition<SchichtplanZuordnung> Definition { get; } = new TableDefinition<SchichtplanZuordnung>("schichtplanZuordnung", "SchichtplanZuordnungID", (id, load) => new SchichtplanZuordnung(id, load), Sprachtools.Translate("Schichtplan-Zuordnung"));

        protected override void SavePrä(bool OnlyIfModified)
        {
            // Ends every other open-ended row of the same set that starts before this one on the
            // day before this start. For example, a new row starting on day 10 gives an open row
            // starting on day 3 the end date day 9. Rows starting on or after day 10, and rows
            // that already have an end, are left unchanged.
            dbConn.nonquery(" UPDATE schichtplanZuordnung SET dateGueltigBis = " + DbTools.DateTimeToDBValueApostr(GültigVonDatum.AddDays(-1)) +
                " WHERE SchichtplanSetID = " + SchichtplanSetID.ToString() + " AND SchichtplanZuordnungID != " + ID.ToString() +
                " AND dateGueltigBis IS NULL AND dateGueltigVon < " + DbTools.ValueToDBValue(GültigVonDatum));
        }
        public SchichtplanZuordnung CreateCopy()
        {
            // Copies only the stored columns; the display and resource fields stay empty and
            // Änderungsdatum is set to today.
            return new SchichtplanZuordnung()
            {
                SchichtplanSetID = SchichtplanSetID,
                SchichtplanID = SchichtplanID,
                GültigVonDatum = GültigVonDatum,
                GültigBisDatum = GültigBisDatum,
                AnfangsWochennummer = AnfangsWochennummer,
                ArbeitsplatzID = ArbeitsplatzID,
                UrlaubstagFixeMinuten = UrlaubstagFixeMinuten,
                Änderungsdatum = DateTime.Today
            };
        }
        public string GetGültigkeitString()
        {
            return Zeitspanne.GetZeitspanneString(GültigVonDatum, GültigBisDatum);
        }

        /// <summary>
        /// Loads every assignment of one set, ordered by start date.
        /// </summary>
        public static System.Collections.Generic.List<SchichtplanZuordnung> Load(int SchichtplanSetID)
        {
            return Load("schichtplanZuordnung.SchichtplanSetID = " + SchichtplanSetID);
        }
        /// <summary>
        /// Where is inserted after WHERE as raw SQL. Columns should be table-qualified, because the
        /// joins bring in same-named columns.
        /// </summary>
        public static System.Collections.Generic.List<SchichtplanZuordnung> Load(string Where, bool WithRessourceInfos = false)
        {
            var liste = new System.Collections.Generic.List<SchichtplanZuordnung>();

            string sql = " SELECT schichtplanZuordnung.*, schichtplan.aNummer AS SchichtplanNummer, schichtplan.aBezeichnung AS SchichtplanBezeichnung" +
                ", arbeitsplaetze.aBezeichnung AS ArbeitsplatzBezeichnung" +
                (WithRessourceInfos ? ", ressource.*" : null) +
                " FROM schichtplanZuordnung" +
                " JOIN schichtplan ON schichtplan.SchichtplanID = schichtplanZuordnung.SchichtplanID" +
                " LEFT JOIN arbeitsplaetze ON arbeitsplaetze.ArbeitsplatzID = schichtplanZuordnung.ArbeitsplatzID";
            if (WithRessourceInfos)
            {
                // Joins people, temporary workers and machines through SchichtModellSetID. If
                // several resources share one set, the same assignment comes back once per
                // resource.
                sql += " LEFT JOIN(" +
                    " SELECT SchichtModellSetID, PersID AS RessourceID, aName AS RessourceBezeichnung1, aVName AS RessourceBezeichnung2, Nummer AS RessourceNummer FROM personal" +
                    " UNION SELECT SchichtModellSetID, LeihArbID AS RessourceID,aName AS RessourceBezeichnung1, aVName AS RessourceBezeichnung2, Nummer AS RessourceNummer FROM leiharbeiter" +
                    " UNION SELECT SchichtModellSetID, maschine.RessourcenHeaderID AS RessourceID, rh.aBezeichnung AS RessourceBezeichnung1, null AS RessourceBezeichnung2, rh.aNummer AS RessourceNummer FROM maschine JOIN ressourcenheader rh on rh.RessourcenHeaderID = maschine.RessourcenHeaderID" +
                    ") ressource ON schichtplanZuordnung.SchichtplanSetID = ressource.SchichtModellSetID";
            }
            sql += " WHERE " + Where;
            sql += " ORDER BY schichtplanZuordnung.dateGueltigVon";

            using (DataReaderEx rd = DatabaseLibrary.DbConnection.Current.getResultReaderEx(sql))
            {
                while (rd.Read())
                {
                    // The record gets only its ID here; LoadFields then fills it from the current
                    // reader row.
                    SchichtplanZuordnung SchichtplanZuordnung = new SchichtplanZuordnung(rd.GetInt32("SchichtplanZuordnungID"));
                    SchichtplanZuordnung.LoadFields(rd);

                    SchichtplanZuordnung.SchichtplanNummer = rd.GetString("SchichtplanNummer");
                    // The label is stored as multilingual JSON and resolved with the current
                    // user's language code.
                    SchichtplanZuordnung.SchichtplanBezeichnung = new DatabaseLibrary.JSON.ZJson(WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode, rd.GetString("SchichtplanBezeichnung")).GetString();
                    SchichtplanZuordnung.ArbeitsplatzBezeichnung = new DatabaseLibrary.JSON.ZJson(WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode, rd.GetString("ArbeitsplatzBezeichnung")).GetString();
                    if (WithRessourceInfos)
                    {
                        SchichtplanZuordnung.RessourceID = rd.IsDBNull("RessourceID") ? null : rd.GetInt32("RessourceID");
                        SchichtplanZuordnung.RessourceNummer = rd.GetString("RessourceNummer");
                        SchichtplanZuordnung.RessourceBezeichnung1 = rd.GetString("RessourceBezeichnung1");
                        SchichtplanZuordnung.RessourceBezeichnung2 = rd.GetString("RessourceBezeichnung2");
                    }
                    liste.Add(SchichtplanZuordnung);
                }
            }

            return liste;
        }
        public static void CreateCopies(int VorlageSchichtplanSetID, int NewSchichtplanSetID, DateTime? eintrittsDatum, bool CanResetStartDatum = true)
        {
            using (DatabaseLibrary.Transaction wrap = DatabaseLibrary.Transaction.Wrap(DbConnection.Current))
            {
                try
                {
                    // The template rows come back ordered by start date.
                    var items = SchichtplanZuordnung.Load(VorlageSchichtplanSetID);

                    foreach (var schichtplan in items)
                    {
                        SchichtplanZuordnung copy = schichtplan.CreateCopy();
                        copy.SchichtplanSetID = NewSchichtplanSetID;

                        // Only a template with exactly one open-ended row gets a new start, the
                        // entry date or else today. Longer histories keep their original dates.
                        if (CanResetStartDatum && items.Count == 1 && schichtplan.GültigBisDatum == null)
                        {
                            copy.GültigVonDatum = eintrittsDatum ?? DateTime.Today;
                        }

                        // Each Save runs inside the wrapping transaction, so the whole copy
                        // commits or fails as one.
                        copy.Save();
                    }
                }
                catch
                {
                    // Rolls back every copy saved so far, then rethrows so the caller sees the
                    // original exception.
                    wrap.Rollback();
                    throw;
                }

            }
        }
        /// <summary>
        /// Inserts an empty schichtplanSet row and returns its generated ID.
        /// </summary>
        public static int CreateSchichtplanSet()
        {
            return DbConnection.Current.InsertValues_ID("schichtplanSet");
        }
        public static void DeleteSchichtplanSet(int SchichtplanSetID)
        {
            DbConnection.Current.DeleteRow("schichtplanSet", "SchichtplanSetID=" + SchichtplanSetID);
        }

        /// <summary>
        /// Compares a proposed range for the record's set with the set's other rows and throws
        /// ApplicationException on a collision. vonDialog picks the fuller four-way overlap test;
        /// otherwise only the new end is checked.
        /// </summary>
        public static void ValidierungZuordnung(DateTime dateGültigVon, DateTime? dateGültigBis, SchichtplanZuordnung SchichtplanZuordnung, bool vonDialog)
        {
            // A missing end counts as open-ended, so DateTime.MaxValue is used.
            var dateEnd = dateGültigBis ?? DateTime.MaxValue;

            if (!vonDialog)
            {
                // Outside the dialog, an end on or before the record's stored start is rejected.
                if (dateEnd <= SchichtplanZuordnung.GültigVonDatum)
                    throw new ApplicationException(Sprachtools.Translate("Diese Eingabe würde zu einer Kollision der Schichtpläne führen."));
            }

            // The record itself is excluded by ID, so its old range never collides with its new
            // one.
            foreach (var zuordung in SchichtplanZuordnung.Load(SchichtplanZuordnung.SchichtplanSetID).Where(w => w.ID != SchichtplanZuordnung.ID).OrderBy(o => o.GültigVonDatum).ToList())
            {
                var endeDate = zuordung.GültigBisDatum ?? DateTime.MaxValue;

                if (vonDialog)
                {
                    // Comparisons with a null GültigBisDatum are false, so the first two tests
                    // apply only to closed ranges. The last two use endeDate, where open means
                    // MaxValue. Example: a proposal from day 5 to day 15 against an existing row
                    // from day 10 to day 20 matches the third test, because 15 lies between 10 and
                    // 20, and the method throws.
                    if ((dateGültigVon >= zuordung.GültigVonDatum && dateEnd <= zuordung.GültigBisDatum)
                    || (dateGültigVon <= zuordung.GültigVonDatum && dateEnd >= zuordung.GültigBisDatum)
                    || (dateEnd >= zuordung.GültigVonDatum && dateEnd <= endeDate)
                    || (dateGültigVon >= zuordung.GültigVonDatum && dateGültigVon <= endeDate))
                        throw new ApplicationException(Sprachtools.Translate("Diese Eingabe würde zu einer Kollision der Schichtpläne führen."));
                }
                else
                {
                    // Throws only when the proposed end falls inside a closed existing range. An
                    // open-ended row makes the comparison false, so it never triggers here.
                    if (dateEnd >= zuordung.GültigVonDatum && dateEnd <= zuordung.GültigBisDatum)
                        throw new ApplicationException(Sprachtools.Translate("Diese Eingabe würde zu einer Kollision der Schichtpläne führen."));
                }
            }

        }
    }
}
