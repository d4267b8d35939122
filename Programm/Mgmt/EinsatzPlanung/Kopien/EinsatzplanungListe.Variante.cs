/*
 * Loads, for a date range, every resource of the selected types together with the shift-plan
 * assignments that overlap the range, plus holidays and absences, and turns the rows into
 * EinsatzplanungRessource objects. The filter properties (RessourceTypen, WerkbereichID, Search,
 * NurAktivesPersonal, LoadRessourceBereich, MaschineStrukturID) must be set before Init, because
 * AddRessourcen reads them while it builds its query. Init stores the normalized range, which
 * AddRessourcen and ReloadRessource later depend on, and then calls AddRessourcen once per type.
 * AddRessourcen builds a type-specific SQL query sorted by resource ID and assignment start. It
 * reads the result in one pass that groups consecutive rows into one resource, then lets each
 * resource build its planning days.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Tools;
using Mgmt.Kalender;
using PersonalModul;
using PersonalModul.PersonalEinrichtung;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using DbConnection = DatabaseLibrary.DbConnection;

namespace Mgmt.EinsatzPlanung
{
    public class EinsatzplanungListe
    {
        /// <summary>
        /// Taken from User.Current at construction and never changed; it stays null when no user is
        /// logged in, which leaves dbConn null as well.
        /// </summary>
        private readonly User user;
        /// <summary>
        /// Read through the user on every access, so each query uses the connection that user holds
        /// at that moment.
        /// </summary>
        private DbConnection dbConn => user?.Datenbankverbindung;
        /// <summary>
        /// The types Init loads, one query per entry; an empty set loads nothing, and the set
        /// ignores duplicate entries.
        /// </summary>
        public HashSet<RessourceTyp> RessourceTypen { get; } = new HashSet<RessourceTyp>();

        /// <summary>
        /// Without a current user the constructor returns early, so PersonalEinrichtung also stays
        /// null.
        /// </summary>
        public EinsatzplanungListe()
        {
            if (User.Current == null) return;
            user = User.Current;
            this.PersonalEinrichtung = PersonalEinrichtung.GetPersonalEinrichtung();
        }

        public DateTime StartDatum { get; set; }
        public DateTime EndeDatum { get; set; }
        /// <summary>
        /// Holidays in the planning range keyed by date, filled by Init.
        /// </summary>
        public Dictionary<DateTime, string> Feiertage { get; set; }

        /// <summary>
        /// Created empty by Init; Inited reports whether that has happened.
        /// </summary>
        public List<EinsatzplanungRessource> EinsatzplanungRessourcen { get; set; }

        /// <summary>
        /// Wurde Planungsdaten initialisiert.
        /// </summary>
        public bool Inited => EinsatzplanungRessourcen != null;

        public PersonalEinrichtung PersonalEinrichtung { get; }

        /// <summary>
        /// Bereich der Ressource soll auch geladen werden. 
        /// Eine Ressource kann in mehreren Bereichen einem Schichtplan zugeordnet werden.
        /// </summary>
        public bool LoadRessourceBereich { get; set; }

        /// <summary>
        /// The Search Begriff fuer die Anzeige der Ressourcen
        /// </summary>
        public string Search { get; set; }
        
        /// <summary>
        /// Die Masch.Struktur ID für die Maschinenanzeige
        /// </summary>
        public int MaschineStrukturID { get; set; }

        /// <summary>
        /// WerkbereichID
        /// </summary>
        public int WerkbereichID { get; set; }

        /// <summary>
        /// Es sollen nur das (aktive) Personal in den Aufruf enthalten sein
        /// </summary>
        public bool NurAktivesPersonal { get; set; }
        /// <summary>
        /// Both dates are cut to midnight, so a start of 14:30 still includes that whole day; a
        /// RessourceID restricts every type's query to that one ID.
        /// </summary>
        public void Init(DateTime StartDatum, DateTime EndeDatum, int? RessourceID = null)
        {
            using (Measure.UsingSpan(nameof(EinsatzplanungListe) + '.' + nameof(Init), () =>
            {
                return "RessourceID: " + RessourceID;
            }))
            {
                // Both caches are checked before any rows are read, because AddRessourcen resolves
                // each assignment's shift plan through Schichtplan.Cache.Get.
                Schicht.Cache.ResetCacheIfRequired();
                Schichtplan.Cache.ResetCacheIfRequired();

                this.StartDatum = StartDatum.Date;
                this.EndeDatum = EndeDatum.Date;
                this.Feiertage = FeiertagTools.GetGültigeFeiertage(this.StartDatum, this.EndeDatum);

                // A fresh list replaces any earlier one, so a second call to Init starts over with
                // the new range.
                EinsatzplanungRessourcen = new List<EinsatzplanungRessource>();
                foreach (var o in RessourceTypen)
                {
                    AddRessourcen(o, RessourceID);
                }
            }
        }

        /// <summary>
        /// Builds one SQL query for the given type whose SELECT list has the column names the
        /// shared reader loop reads, then returns the resources in query order; a RessourceID
        /// narrows the query to one resource, which ReloadRessource relies on.
        /// </summary>
        private List<EinsatzplanungRessource> AddRessourcen(RessourceTyp RessourceTyp, int? RessourceID = null)
        {
            Measure.UsingSpan(nameof(EinsatzplanungListe) + '.' + nameof(AddRessourcen), () =>
           {
               return "RessourceTyp: " + RessourceTyp?.ToString() + ", RessourceID: " + RessourceID;
           });
            // Example: WerkbereichID 5 with sub-areas 7 and 8 gives "(5,7,8)"; with WerkbereichID
            // 0 the string stays empty, and every use of it below is guarded by WerkbereichID !=
            // 0.
            var unterWB = WerkbereichID == 0 ? string.Empty : this.GetUnterwerkbereichIDs(WerkbereichID);

            // The derived table keeps only assignments that overlap the range: those with no end
            // or ending on or after the start, and starting on or before the end. For 1 to 31
            // March, an assignment from 15 February to 10 March is kept, and one starting 1 April
            // is not.
            string tabelSchichtplanZuordnung = @"( SELECT * FROM schichtplanZuordnung WHERE " +
                                            "(schichtplanZuordnung.dateGueltigBis IS NULL OR schichtplanZuordnung.dateGueltigBis >= " + DbTools.DateToDBValue(this.StartDatum.Date) + ") AND " +
                                            "schichtplanZuordnung.dateGueltigVon <= " + DbTools.DateToDBValue(this.EndeDatum.Date) + ") schichtplanZuordnung";

            string sql;
            // Types are compared by reference against the static instances of RessourceTyp.
            if (RessourceTyp == RessourceTyp.Arbeitsplatz)
            {
                var SolldatenArbeitsplaetze = new StringBuilder();
                // Workplaces have no personnel data, so these columns are selected as NULL, and
                // the reader loop passes null for PersonalArt, PersonalID and both dates.
                SolldatenArbeitsplaetze
                  .Append("SELECT ")
                  .Append("Arbeitsplaetze.ArbeitsplatzID as ID, ")
                  .Append("Arbeitsplaetze.Nummer, ")
                  .Append("Arbeitsplaetze.aBezeichnung as Bezeichnung, ")
                  .Append("NULL as ePersonalArt, ") //Werkbank
                  .Append("NULL as PersonalID, ") //Werkbank
                  .Append("NULL as Eintrittsdatum, ") //Werkbank
                  .Append("NULL as Austrittsdatum, ") //Werkbank
                  .Append("schichtplanZuordnung.dateGueltigVon, ")
                  .Append("schichtplanZuordnung.dateGueltigBis, ")
                  .Append("schichtplanZuordnung.SchichtplanID, ")
                  .Append("schichtplanZuordnung.SchichtplanSetID, ")
                  .Append("schichtplanZuordnung.UrlaubstagMinuten, ")
                  .Append("schichtplanZuordnung.SchichtplanZuordnungID, ")
                  .Append("schichtplanZuordnung.AnfangsWochennummer ");

                if (LoadRessourceBereich) SolldatenArbeitsplaetze.Append(",bereiche.aBez AS BereichBezeichnung");

                SolldatenArbeitsplaetze
                  .Append(" FROM Arbeitsplaetze ")
                  .Append(" LEFT JOIN " + tabelSchichtplanZuordnung + " ON Arbeitsplaetze.ArbeitsplatzID = schichtplanZuordnung.ArbeitsplatzID ");

                // Bereiche is joined only when the area filter or the area label needs it.
                if (WerkbereichID != 0 || LoadRessourceBereich) SolldatenArbeitsplaetze.Append(" LEFT JOIN bereiche ON arbeitsplaetze.BereicheID = bereiche.BereicheID ");
                
                // Each optional condition ends with AND, so the condition from
                // SucheToolkit.GetSuchString completes the WHERE clause.
                SolldatenArbeitsplaetze.Append(" WHERE 1=1 AND ");

                if (WerkbereichID != 0) SolldatenArbeitsplaetze.Append(" bereiche.werkbereichid IN ").Append(unterWB).Append(" AND ");
                if (RessourceID.HasValue) SolldatenArbeitsplaetze.Append(" Arbeitsplaetze.ArbeitsplatzID = " + RessourceID.Value + " AND ");

                sql =
                $"{SolldatenArbeitsplaetze.ToString()}{SucheToolkit.GetSuchString(new[] { "Arbeitsplaetze.aBezeichnung" }, this.Search)}{GetOrderBy()}";
            }
            else if (RessourceTyp == RessourceTyp.Mitarbeiter)
            {
                // Employees reach their assignments by matching SchichtModellSetID to
                // SchichtplanSetID, whereas workplaces match on ArbeitsplatzID.
                var SolldatenMitarbeiter = new StringBuilder();
                SolldatenMitarbeiter
                    .Append("SELECT ")
                    .Append("Personal.PersID as ID, ")
                    .Append("CONCAT(Personal.avname,' ',Personal.aname) as Bezeichnung, ")
                    .Append($"{PersonalArt.Mitarbeiter.ID} as ePersonalArt, ")
                    .Append("Personal.PersID as PersonalID, ")
                    .Append("dateEintritt as Eintrittsdatum, ")
                    .Append("dateAustritt as Austrittsdatum, ")
                    .Append("schichtplanZuordnung.SchichtplanID, ")
                    .Append("schichtplanZuordnung.SchichtplanSetID, ")
                    .Append("schichtplanZuordnung.UrlaubstagMinuten, ")
                    .Append("schichtplanZuordnung.SchichtplanZuordnungID, ")
                    .Append("schichtplanZuordnung.dateGueltigVon, ")
                    .Append("schichtplanZuordnung.dateGueltigBis, ")
                    .Append("schichtplanZuordnung.AnfangsWochennummer ");

                if (LoadRessourceBereich) SolldatenMitarbeiter.Append(",bereiche.aBez AS BereichBezeichnung");

                SolldatenMitarbeiter
                  .Append(" FROM Personal ")
                  .Append(" LEFT JOIN " + tabelSchichtplanZuordnung + " ON Personal.SchichtModellSetID = schichtplanZuordnung.SchichtplanSetID ");

                if (WerkbereichID != 0 || LoadRessourceBereich) SolldatenMitarbeiter.Append(" LEFT JOIN bereiche ON Personal.BereichID = bereiche.BereicheID ");

                // Rows flagged as applicants are excluded whether active or not.
                SolldatenMitarbeiter.Append(" WHERE ").Append($" Personal.PersID > {1} AND")
                    .Append(" Personal.bBewerber = 0 AND ");
                // With NurAktivesPersonal only employees still flagged active are kept; the
                // temp-worker and Arbeitskraft queries apply their own active flags in the same
                // way.
                if (NurAktivesPersonal) SolldatenMitarbeiter.Append(" Personal.bMitarbeiternochaktiv = 1 AND ");
                if (WerkbereichID != 0) SolldatenMitarbeiter.Append(" bereiche.werkbereichid IN ").Append(unterWB).Append(" AND ");
                if (RessourceID.HasValue) SolldatenMitarbeiter.Append(" Personal.PersID = " + RessourceID.Value + " AND ");

                sql =
                $"{SolldatenMitarbeiter.ToString()}{SucheToolkit.GetSuchString(new[] { "aVName", "aName" }, this.Search)}{GetOrderBy()}";
            }
            else if (RessourceTyp == RessourceTyp.Leiharbeiter)
            {
                // Same shape as the employee query, run on the leiharbeiter table and without an
                // applicant filter.
                var SolldatenLeiharbeiter = new StringBuilder();
                SolldatenLeiharbeiter
                  .Append("SELECT ")
                  .Append("leiharbeiter.LeihArbID as ID, ")
                  .Append("CONCAT(leiharbeiter.aVName,' ',leiharbeiter.aName) as Bezeichnung, ")
                  .Append($"{PersonalArt.Leiharbeiter.ID} as ePersonalArt, ")
                  .Append("leiharbeiter.LeihArbID as PersonalID, ")
                  .Append("dateEintritt as Eintrittsdatum, ")
                  .Append("dateAustritt as Austrittsdatum, ")
                  .Append("schichtplanZuordnung.SchichtplanID, ")
                  .Append("schichtplanZuordnung.SchichtplanSetID, ")
                  .Append("schichtplanZuordnung.UrlaubstagMinuten, ")
                  .Append("schichtplanZuordnung.SchichtplanZuordnungID, ")
                  .Append("schichtplanZuordnung.dateGueltigVon, ")
                  .Append("schichtplanZuordnung.dateGueltigBis, ")
                  .Append("schichtplanZuordnung.AnfangsWochennummer ");

                if (LoadRessourceBereich) SolldatenLeiharbeiter.Append(",bereiche.aBez AS BereichBezeichnung");

                SolldatenLeiharbeiter
                  .Append(" FROM leiharbeiter ")
                  .Append(" LEFT JOIN " + tabelSchichtplanZuordnung + " ON leiharbeiter.SchichtModellSetID = schichtplanZuordnung.SchichtplanSetID ");

                if (WerkbereichID != 0 || LoadRessourceBereich) SolldatenLeiharbeiter.Append(" LEFT JOIN bereiche ON leiharbeiter.BereichID = bereiche.BereicheID ");

                SolldatenLeiharbeiter.Append(" WHERE ").Append($" leiharbeiter.LeihArbID > {1} AND");
                if (NurAktivesPersonal) SolldatenLeiharbeiter.Append(" leiharbeiter.bNochaktiv = 1 AND ");
                if (WerkbereichID != 0) SolldatenLeiharbeiter.Append(" bereiche.werkbereichid IN ").Append(unterWB).Append(" AND ");
                if (RessourceID.HasValue) SolldatenLeiharbeiter.Append(" leiharbeiter.LeihArbID = " + RessourceID.Value + " AND ");

                sql =
                $"{SolldatenLeiharbeiter.ToString()}{SucheToolkit.GetSuchString(new[] { "aVName", "aName" }, this.Search)}{GetOrderBy()}";
            }
            else if (RessourceTyp == RessourceTyp.Arbeitskraft)
            {
                // Arbeitskraft resources are employees and temp workers that have an arbeitskraft
                // row. They are keyed by RessourcenHeaderID, while PersonalID and ePersonalArt
                // keep the person's own ID and which table it came from.
                sql = " SELECT pl.RessourcenHeaderID as ID, pl.Bezeichnung, pl.ePersonalArt, pl.PersonalID, pl.dateEintritt as Eintrittsdatum, pl.dateAustritt as Austrittsdatum, " +
                      "schichtplanZuordnung.SchichtplanID, schichtplanZuordnung.SchichtplanSetID, schichtplanZuordnung.UrlaubstagMinuten, schichtplanZuordnung.SchichtplanZuordnungID, " +
                      "schichtplanZuordnung.dateGueltigVon, schichtplanZuordnung.dateGueltigBis, schichtplanZuordnung.AnfangsWochennummer " +
                    (LoadRessourceBereich ? ",bereiche.aBez AS BereichBezeichnung" : "") + (LoadRessourceBereich ? ",werkbereich.Werkbereichid" : "");

                // When NurAktivesPersonal is off, "True" fills the condition so each WHERE stays
                // valid; UNION merges both person sets into the derived table pl.
                sql += " FROM (" +
                    $" SELECT personal.PersID as PersonalID, {PersonalArt.Mitarbeiter.ID} as ePersonalArt, CONCAT(avname,' ',aname) AS Bezeichnung, SchichtModellSetID, RessourcenHeaderID, dateEintritt, dateAustritt" +
                    " FROM personal JOIN arbeitskraft ON arbeitskraft.PersID = personal.PersID " +
                    " WHERE " + (NurAktivesPersonal ? "Personal.bMitarbeiternochaktiv = 1" : "True") + " AND Personal.bBewerber = 0 UNION" +
                    $" SELECT leiharbeiter.LeihArbID as PersonalID, {PersonalArt.Leiharbeiter.ID} as ePersonalArt, CONCAT(avname,' ',aname) AS Bezeichnung, SchichtModellSetID, RessourcenHeaderID, dateEintritt, dateAustritt" +
                    " FROM leiharbeiter " +
                    " JOIN arbeitskraft ON arbeitskraft.LeiharbeiterID = leiharbeiter.LeihArbID" +
                    " WHERE " + (NurAktivesPersonal ? "leiharbeiter.bNochaktiv = 1" : "True") + " ) pl";

                sql += " LEFT JOIN " + tabelSchichtplanZuordnung + " ON pl.SchichtModellSetID = schichtplanZuordnung.SchichtplanSetID ";

                // The area is found through the resource header and its werkbereich. Bereiche is
                // joined on the werkbereich, so one resource can produce several rows; the
                // ordering keeps them together and the reader loop merges them.
                if (WerkbereichID != 0 || LoadRessourceBereich)
                {
                    sql += "LEFT JOIN Ressourcenheader ON pl.RessourcenHeaderID = Ressourcenheader.RessourcenHeaderID ";
                    sql += "LEFT JOIN werkbereich ON Ressourcenheader.WerkbereichID = werkbereich.werkbereichid ";
                    sql += "LEFT JOIN bereiche ON bereiche.WerkbereichID = werkbereich.werkbereichid ";
                }
                // From here on, filters are prefixed with AND instead of ending with it.
                sql += " WHERE 1=1 ";

                if (WerkbereichID != 0) sql += " AND werkbereich.werkbereichid IN " + unterWB;
                if (RessourceID.HasValue) sql += " AND pl.RessourcenHeaderID = " + RessourceID.Value;

                // The search matches the merged name column of pl.
                sql += " AND " + SucheToolkit.GetSuchString(new[] { "Bezeichnung" }, this.Search);

                sql += this.GetOrderBy();
            }
            else if (RessourceTyp == RessourceTyp.Maschine)
            {
                // Machines are keyed and named by their resource header; a MaschineStrukturID
                // other than 0 limits them to one UnterTypID.
                var SolldatenMaschine = new StringBuilder();
                SolldatenMaschine
                  .Append("SELECT ")
                  .Append("maschine.RessourcenHeaderID as ID, ")
                  .Append("Ressourcenheader.aBezeichnung as Bezeichnung, ")
                  .Append("NULL as ePersonalArt, ") //Maschine
                  .Append("NULL as PersonalID, ") //Maschine
                  .Append("NULL as Eintrittsdatum, ") //Maschine
                  .Append("NULL as Austrittsdatum, ") //Maschine
                  .Append("schichtplanZuordnung.SchichtplanID, ")
                  .Append("schichtplanZuordnung.SchichtplanSetID, ")
                  .Append("schichtplanZuordnung.UrlaubstagMinuten, ")
                  .Append("schichtplanZuordnung.SchichtplanZuordnungID, ")
                  .Append("schichtplanZuordnung.dateGueltigVon, ")
                  .Append("schichtplanZuordnung.dateGueltigBis, ")
                  .Append("schichtplanZuordnung.AnfangsWochennummer ");

                if (LoadRessourceBereich) SolldatenMaschine.Append(",bereiche.aBez AS BereichBezeichnung ");

                SolldatenMaschine
                  .Append(" FROM Maschine ")
                  .Append(" LEFT JOIN " + tabelSchichtplanZuordnung + " ON Maschine.SchichtModellSetID =  schichtplanZuordnung.SchichtplanSetID ")
                  .Append(" LEFT JOIN Ressourcenheader ON Maschine.Ressourcenheaderid = Ressourcenheader.Ressourcenheaderid ");

                // The chained Append belongs to the same if, so werkbereich and bereiche are
                // joined together or not at all.
                if (WerkbereichID != 0 || LoadRessourceBereich) SolldatenMaschine.Append("LEFT JOIN werkbereich ON Ressourcenheader.WerkbereichID = werkbereich.werkbereichid ")
                        .Append("LEFT JOIN bereiche ON bereiche.WerkbereichID = werkbereich.werkbereichid ");

                SolldatenMaschine.Append(" WHERE 1=1 AND ");

                if (WerkbereichID != 0) SolldatenMaschine.Append("werkbereich.werkbereichid IN ").Append(unterWB).Append(" AND ");
                if (RessourceID.HasValue) SolldatenMaschine.Append(" Ressourcenheader.RessourcenHeaderID = " + RessourceID.Value + " AND ");
                if (MaschineStrukturID != 0) SolldatenMaschine.Append($" Maschine.UnterTypID = {MaschineStrukturID} AND ");

                sql =
                $"{SolldatenMaschine.ToString()}{SucheToolkit.GetSuchString(new[] { "Ressourcenheader.aBezeichnung" }, this.Search)}{this.GetOrderBy()}";
            }
            else
                throw new InvalidOperationException("Not handled RessourcenTyp '" + RessourceTyp?.ToString() + "'.");

            // Absences for the whole type and range are loaded in one call and later split per
            // resource by RessourceID.
            var Abwesenheiten = Measure.MeasureSpan(() => Abwesenheit.LoadAbwesenheiten(RessourceTyp, RessourceID, this.StartDatum, this.EndeDatum), "Abwesenheiten");

            List<EinsatzplanungRessource> ls = new List<EinsatzplanungRessource>();
            using (Measure.UsingSpan("Load"))
            {
                using (var reader = dbConn.getResultReaderEx(sql))
                {
                    EinsatzplanungRessource currentEinsatzplanungRessource = null;
                    SollSchichtplanZuordnung currentSollSchichtplanZuordnung = null;
                    while (reader.Read())
                    {
                        // Rows arrive ordered by ID, dateGueltigVon and SchichtplanZuordnungID, so
                        // a new resource starts exactly when the ID changes. Example: the rows (ID
                        // 7, assignment 10), (7, 11) and (8, no assignment) give two resources, 7
                        // and 8, and two assignment objects for 7.
                        if (currentEinsatzplanungRessource == null || currentEinsatzplanungRessource.RessourceID != reader.GetInt32("ID"))
                        {
                            var ressourceID = reader.GetInt32("ID");
                            currentEinsatzplanungRessource = new EinsatzplanungRessource(this, RessourceTyp, ressourceID,
                              Abwesenheiten.Where(w => w.RessourceID == ressourceID).ToList(),
                              reader.IsDBNull("ePersonalArt") ? null : EnumWrapper.GetByID<PersonalArt>(reader.GetInt32("ePersonalArt")),
                              reader.GetNullableInt("PersonalID"), reader.GetNullableDateTime("Eintrittsdatum"), reader.GetNullableDateTime("Austrittsdatum"))
                            {
                                // The stored name is passed through ZJson with the current user's
                                // IsoCode and then trimmed; the area label is read only when its
                                // column was selected.
                                RessourceBezeichnung = new ZJson(User.Current.IsoCode, reader.GetNullsafeString("Bezeichnung")).GetString().Trim(),
                                RessourceBereichBezeichnung = LoadRessourceBereich ? new ZJson(User.Current.IsoCode, reader.GetNullsafeString("BereichBezeichnung")).GetString().Trim() : null
                            };
                            // Cleared so the first assignment of the new resource is never
                            // compared with the last assignment of the previous one.
                            currentSollSchichtplanZuordnung = null;
                            ls.Add(currentEinsatzplanungRessource);
                        }

                        // A NULL assignment ID comes from the LEFT JOIN finding no assignment in
                        // the range; the resource is kept without one.
                        if (!(reader.IsDBNull("SchichtplanZuordnungID")))
                        {
                            // Repeated rows with the same assignment ID, such as those multiplied
                            // by the bereiche join, create only one assignment object.
                            if (currentSollSchichtplanZuordnung == null || currentSollSchichtplanZuordnung.ID !=
                                reader.GetInt32("SchichtplanZuordnungID"))
                            {
                                currentSollSchichtplanZuordnung =
                                    new SollSchichtplanZuordnung(currentEinsatzplanungRessource,
                                        reader.GetInt32("SchichtplanZuordnungID"),
                                        Schichtplan.Cache.Get(reader.GetInt32("SchichtplanID")))
                                    {
                                        // A NULL end date stays null, meaning the assignment has
                                        // no end.
                                        GültigVonDatum = reader.GetDateTime("dateGueltigVon"),
                                        GültigBisDatum = reader.IsDBNull("dateGueltigBis")
                                            ? null
                                            : (DateTime?)reader.GetDateTime("dateGueltigBis"),
                                        AnfangsWochennummer = reader.GetByte("AnfangsWochennummer"),
                                        SchichtplanSetID = reader.GetInt32("SchichtplanSetID"),
                                        UrlaubstagFixeMinuten = reader.GetInt32("UrlaubstagMinuten"),
                                    };
                            }
                        }
                    }
                }
            }

            // Planning days are built only after the reader is closed and every row has been
            // processed.
            foreach (var l in ls)
            {
                l.InitEinsatzplanungTage();
            }
            return ls;
        }

        /// <summary>
        /// The grouping in AddRessourcen relies on this ordering; IdColumn names the resource key
        /// column.
        /// </summary>
        private string GetOrderBy(string IdColumn = "ID")
        {
            return $" ORDER BY {IdColumn}, dateGueltigVon, SchichtplanZuordnungID";
        }

        /// <summary>
        /// Uses the nested-set columns lft and rgt: an area whose lft and rgt both lie strictly
        /// inside the given area's pair is a descendant. Example: area 5 with lft 2 and rgt 9, and
        /// rows with werkbereichID 7 (lft 3, rgt 4) and 8 (lft 5, rgt 8), give "(5,7,8)". Rows
        /// without a werkbereichID are skipped.
        /// </summary>
        private string GetUnterwerkbereichIDs(int WerkbereichID)
        {
            var unterWB = $"({WerkbereichID.ToString()}";

            // blubb holds lft and rgt in that order, and they serve as the bounds of the query
            // below.
            var blubb = this.dbConn.getSingleRow_Raw($"SELECT lft, rgt FROM Bereiche WHERE werkbereichid ={WerkbereichID.ToString()}");

            using (var reader = this.dbConn.getResultReaderEx("SELECT werkbereichID FROM Bereiche WHERE lft > " + blubb[0] + " AND rgt < " + blubb[1] + " AND Werkbereichid IS NOT NULL"))
            {
                while (reader.Read())
                {
                    unterWB += "," + reader.GetString("werkbereichID");
                }
            }
            unterWB += ")";

            return unterWB;
        }

        /// <summary>
        /// Reloads one resource by its type and ID with the current range and filters, and puts the
        /// new object at the same position. It does nothing if the resource is not in the list or
        /// no row comes back, and SingleOrDefault throws if the query yields more than one
        /// resource.
        /// </summary>
        public void ReloadRessource(EinsatzplanungRessource EinsatzplanungRessource)
        {
            var index = EinsatzplanungRessourcen.IndexOf(EinsatzplanungRessource);
            if (index >= 0)
            {
                var blb = AddRessourcen(EinsatzplanungRessource.RessourceTyp, EinsatzplanungRessource.RessourceID).SingleOrDefault();
                if (blb != null)
                {
                    EinsatzplanungRessourcen.Remove(blb);
                    EinsatzplanungRessourcen[index] = blb;
                }
            }
        }
    }
}
