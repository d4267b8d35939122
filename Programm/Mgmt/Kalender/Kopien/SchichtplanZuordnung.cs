/*
 * Persists the assignment of a Schichtplan to a Schichtplan set for a period that may be
 * open-ended, with an optional workplace, fixed vacation-day minutes and the week number where the
 * plan starts. Load reads assignments joined with the plan's number and label and the workplace's
 * label. It can also join the persons, temporary workers and machines that use the same set.
 * Before a record is saved, SavePrä ends any earlier open-ended assignment of the same set on the
 * day before the new start. CreateCopies duplicates every assignment of one set into another
 * inside a transaction. CreateSchichtplanSet and DeleteSchichtplanSet add and remove the set rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mgmt.EinsatzPlanung;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Mgmt.Kalender
{
    public class SchichtplanZuordnung : Datensatz
    {
        /// <summary>
        /// Besides the table and key column, it holds a factory that builds an instance from an ID
        /// and a load flag.
        /// </summary>
        public static TableDefinition<SchichtplanZuordnung> Definition { get; } = new TableDefinition<SchichtplanZuordnung>("schichtplanZuordnung", "SchichtplanZuordnungID",
                                                                                                                     (id, load) => new SchichtplanZuordnung(id, load),
                                                                                                                     Sprachtools.Translate("Schichtplan-Zuordnung"));

        /// <inheritdoc />
        public SchichtplanZuordnung()
            : base(null) { }
        /// <inheritdoc />
        public SchichtplanZuordnung(int ID, bool Load = false)
            : base(ID, Load) { }

        /// <summary>FK.schichtplan.SchichtplanID</summary>
        public int SchichtplanID { get; set; }
        /// <summary>FK.schichtplanSet.SchichtplanSetID                                    </summary>
        public int SchichtplanSetID { get; set; }
        /// <summary>Gültig ab</summary>
        public DateTime GültigVonDatum { get; set; }
        /// <summary>Gültig Bis. NULL = Unbegrenzt gültig                        </summary>
        public DateTime? GültigBisDatum { get; set; }
        /// <summary>Wenn gesetzt, können Personen auf andere Arbeitsplätze zugeordnet werden</summary>
        public int ArbeitsplatzID { get; set; }
        /// <summary>Datum der letzten Änderung                                          </summary>
        public DateTime Änderungsdatum { get; private set; }
        /// <summary>Legt fest, mit wie vielen Minuten ein Urlaubstag automatisch berechnet wird</summary>
        public int UrlaubstagFixeMinuten { get; set; } = 480;

        /// <summary>
        /// Display fields filled only by Load(string, bool) from the joined tables;
        /// GetSaveParameter does not write them back.
        /// </summary>
        public string SchichtplanNummer { get; set; }
        public string SchichtplanBezeichnung { get; set; }
        public string ArbeitsplatzBezeichnung { get; set; }
        /// <summary>
        /// The Ressource fields are filled only when Load is called with WithRessourceInfos;
        /// otherwise they stay null.
        /// </summary>
        public int? RessourceID { get; set; }
        public string RessourceNummer { get; set; }
        public string RessourceBezeichnung1 { get; set; }
        public string RessourceBezeichnung2 { get; set; }

        /// <summary>Legt den Wochennummer fest, auf die sich die erste Schichtplan-Woche bezieht</summary>
        public byte AnfangsWochennummer { get; set; } = 1;

        /// <inheritdoc />
        public override TableDefinition TableDefinition => Definition;

        /// <inheritdoc />
        protected override Parameter[] GetSaveParameter()
        {
            // ArbeitsplatzID is written through DbConnection.NullsafeInt and read back with
            // GetNullsafeInt. Änderungsdatum is not among the parameters, so its value is only
            // ever read from dateGeaendert.
            return new[]
            {
                new Parameter("SchichtplanSetID", this.SchichtplanSetID),
                new Parameter("SchichtplanID", this.SchichtplanID),
                new Parameter("dateGueltigVon", this.GültigVonDatum),
                new Parameter("dateGueltigBis", this.GültigBisDatum),
                new Parameter("ArbeitsplatzID", DbConnection.NullsafeInt(this.ArbeitsplatzID)),
                new Parameter("UrlaubstagMinuten", this.UrlaubstagFixeMinuten),
                new Parameter("AnfangsWochennummer", this.AnfangsWochennummer),
            };
        }
        /// <inheritdoc />
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            this.SchichtplanSetID = rd.GetInt32("SchichtplanSetID");
            this.SchichtplanID = rd.GetInt32("SchichtplanID");
            this.GültigVonDatum = rd.GetDateTime("dateGueltigVon");
            // A null column becomes a null GültigBisDatum, which means the assignment is valid
            // without limit.
            this.GültigBisDatum = rd.IsDBNull("dateGueltigBis") ? null : (DateTime?)rd.GetDateTime("dateGueltigBis");
            this.AnfangsWochennummer = rd.GetByte("AnfangsWochennummer");
            this.ArbeitsplatzID = rd.GetNullsafeInt("ArbeitsplatzID");
            // Negative stored minutes are raised to zero, so -30 becomes 0 while 480 stays 480.
            this.UrlaubstagFixeMinuten = Math.Max(0, rd.GetInt32("UrlaubstagMinuten"));
            this.Änderungsdatum = rd.GetDateTime("dateGeaendert");
        }

        /// <inheritdoc />
        protected override void SavePrä(bool OnlyIfModified)
        {
            // Ends other open-ended assignments of the same set that start before this one, on the
            // day before this start. Example: an existing open assignment from 1.1. plus a new one
            // from 1.6. gives the existing one an end of 31.5. The record's own row is excluded,
            // as are open rows starting on or after the new start.
            base.dbConn.nonquery(" UPDATE schichtplanZuordnung SET dateGueltigBis = " + DbTools.DateTimeToDBValueApostr(this.GültigVonDatum.AddDays(-1)) +
                                 " WHERE SchichtplanSetID = " + this.SchichtplanSetID.ToString() + " AND SchichtplanZuordnungID != " + this.ID.ToString() + " AND dateGueltigBis IS NULL AND dateGueltigVon < " +
                                 DbTools.ValueToDBValue(this.GültigVonDatum));
        }

        public SchichtplanZuordnung CreateCopy()
        {
            // Creates an unsaved record with no ID and copies the stored fields but not the joined
            // display fields. Änderungsdatum is set to today, which works because the private
            // setter is reachable inside the class.
            return new SchichtplanZuordnung()
            {
                SchichtplanSetID = this.SchichtplanSetID,
                SchichtplanID = this.SchichtplanID,
                GültigVonDatum = this.GültigVonDatum,
                GültigBisDatum = this.GültigBisDatum,
                AnfangsWochennummer = this.AnfangsWochennummer,
                ArbeitsplatzID = this.ArbeitsplatzID,
                UrlaubstagFixeMinuten = this.UrlaubstagFixeMinuten,
                Änderungsdatum = DateTime.Today,
            };
        }
        /// <summary>Gibt den Gültigkeit-Text als Übersetzung zurück</summary>
        /// <returns></returns>
        public string GetGültigkeitString()
        {
            return Zeitspanne.GetZeitspanneString(this.GültigVonDatum, this.GültigBisDatum);
        }


        /// <summary>Liefert alle Zuordnungen des angegebenen Schichtplan-Sets</summary>
        /// <param name="SchichtplanSetID">FK. <b>schichtplanZuordnung.SchichtplanSetID</b></param>
        /// <returns></returns>
        public static List<SchichtplanZuordnung> Load(int SchichtplanSetID)
        {
            // Results are ordered by start date and carry no resource information.
            return Load("schichtplanZuordnung.SchichtplanSetID = " + SchichtplanSetID.ToString());
        }
        /// <summary>Liefert alle Schichtplan-Zuordnungen für die angegebene Zuweisung</summary>
        /// <param name="Where"></param>
        /// <returns></returns>
        public static List<SchichtplanZuordnung> Load(string Where, bool WithRessourceInfos = false)
        {
            // Where is appended to the SQL text unchanged, so callers must pass a complete
            // condition that uses the table-qualified column names. The inner JOIN on schichtplan
            // drops assignments without a matching plan, while the LEFT JOIN keeps those without a
            // workplace.
            var Result = new List<SchichtplanZuordnung>();

            var SQL = " SELECT schichtplanZuordnung.*, schichtplan.aNummer AS SchichtplanNummer, schichtplan.aBezeichnung AS SchichtplanBezeichnung, arbeitsplaetze.aBezeichnung AS ArbeitsplatzBezeichnung" +
                      (WithRessourceInfos ? ", ressource.*" : null) +
                      " FROM schichtplanZuordnung JOIN schichtplan ON schichtplan.SchichtplanID = schichtplanZuordnung.SchichtplanID LEFT JOIN arbeitsplaetze ON arbeitsplaetze.ArbeitsplatzID = schichtplanZuordnung.ArbeitsplatzID";

            if (WithRessourceInfos)
            {
                // Combines persons, temporary workers and machines that use this set. The same
                // assignment comes back once per matching resource, or once with null resource
                // columns when none matches.
                SQL += @" LEFT JOIN(
                            SELECT SchichtModellSetID, PersID AS RessourceID, aName AS RessourceBezeichnung1, aVName AS RessourceBezeichnung2, Nummer AS RessourceNummer FROM personal
                            UNION SELECT SchichtModellSetID, LeihArbID AS RessourceID,aName AS RessourceBezeichnung1, aVName AS RessourceBezeichnung2, Nummer AS RessourceNummer FROM leiharbeiter
                            UNION SELECT SchichtModellSetID, maschine.RessourcenHeaderID AS RessourceID, rh.aBezeichnung AS RessourceBezeichnung1, null AS RessourceBezeichnung2, rh.aNummer AS RessourceNummer FROM maschine JOIN ressourcenheader rh on rh.RessourcenHeaderID = maschine.RessourcenHeaderID
                         ) ressource ON schichtplanZuordnung.SchichtplanSetID = ressource.SchichtModellSetID";
            }
            SQL += " WHERE " + Where;
            SQL += " ORDER BY schichtplanZuordnung.dateGueltigVon";


            using (DataReaderEx rd = DbConnection.Current.getResultReaderEx(SQL))
            {
                while (rd.Read())
                {
                    // Created with Load false and then filled from the current row, so each
                    // assignment costs no extra query.
                    var schicht = new SchichtplanZuordnung(rd.GetInt32("SchichtplanZuordnungID"), false);
                    schicht.LoadFields(rd);
                    schicht.SchichtplanNummer = rd.GetString("SchichtplanNummer");
                    // Plan and workplace labels are parsed by ZJson and resolved to the current
                    // user's language code.
                    schicht.SchichtplanBezeichnung = new ZJson(User.Current.IsoCode, rd.GetString("SchichtplanBezeichnung")).GetString();
                    schicht.ArbeitsplatzBezeichnung = new ZJson(User.Current.IsoCode, rd.GetString("ArbeitsplatzBezeichnung")).GetString();

                    if (WithRessourceInfos)
                    {
                        // RessourceID is null when the LEFT JOIN found no resource for the set.
                        schicht.RessourceID = rd.IsDBNull("RessourceID") ? null : (int?)rd.GetInt32("RessourceID");
                        schicht.RessourceNummer = rd.GetString("RessourceNummer");
                        schicht.RessourceBezeichnung1 = rd.GetString("RessourceBezeichnung1");
                        schicht.RessourceBezeichnung2 = rd.GetString("RessourceBezeichnung2");
                    }

                    Result.Add(schicht);
                }
            }
            return Result;
        }


        /// <summary>Erstellt Kopien aller Schichüberstimmungs-Datensätze an und überträgt diese auf den angegebenen Satz</summary>
        /// <param name="VorlageSchichtplanSetID">ePlanung.schichtplanSet.SchichtplanSetID    </param>
        /// <param name="NewSchichtplanSetID">ePlanung.schichtplanSet.SchichtplanSetID        </param>
        /// <param name="CanResetStartDatum">Legt fest, ob das Startdatum auf Heute gesetzt wird (wenn unbegrenzt gültig(Enddatum = null) und es gibt nur einen Datensatz)</param>
        public static void CreateCopies(int VorlageSchichtplanSetID, int NewSchichtplanSetID, bool CanResetStartDatum = true)
        {
            // Any exception during loading or saving rolls the transaction back and is rethrown to
            // the caller.
            using (var T = Transaction.Wrap(DbConnection.Current))
            {
                try
                {
                    var Datensätze = Load(VorlageSchichtplanSetID);

                    foreach (SchichtplanZuordnung Satz in Datensätze)
                    {
                        var newSatz = Satz.CreateCopy();
                        newSatz.SchichtplanSetID = NewSchichtplanSetID;
                        // The start date is reset only when the source set has exactly one
                        // assignment and that assignment is open-ended. Example: a single
                        // assignment from 1.1. with no end is copied with today as its start,
                        // while two assignments keep their dates.
                        if (CanResetStartDatum && Datensätze.Count == 1)
                        {
                            if (Satz.GültigBisDatum == null)
                            {
                                newSatz.GültigVonDatum = DateTime.Today;
                            }
                        }
                        // Each copy is saved as a new record that belongs to the target set.
                        newSatz.Save();
                    }
                }
                catch
                {
                    T.Rollback();
                    throw;
                }
            }
        }


        /// <summary>Erstellt einen neuen Set und gibt dessen PK zurück                   </summary>
        /// <returns></returns>
        public static int CreateSchichtplanSet()
        {
            // Inserts a row into schichtplanSet and returns its key, which can serve as the target
            // set for CreateCopies.
            return DbConnection.Current.InsertValues_ID("schichtplanSet");
        }


        /// <summary>Löscht den Set und alle verknüpften Datensätze               </summary>
        /// <param name="SchichtplanSetID">ePlanung.schichtplanSet.SchichtplanSetID</param>
        public static void DeleteSchichtplanSet(int SchichtplanSetID)
        {
            // Removes the schichtplanSet row with the given key through DeleteRow, using a
            // condition built from the ID.
            DbConnection.Current.DeleteRow("schichtplanSet", "SchichtplanSetID=" + SchichtplanSetID.ToString());
        }
    }
}
