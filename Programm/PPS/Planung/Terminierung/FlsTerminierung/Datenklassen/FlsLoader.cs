/*
 * Builds and runs the SQL queries that load FLS scheduling data, kept apart from the classes that
 * hold that data. Query returns one flat row per combination of board, FLS order, allocation and
 * assignment, joined with the production order, technology, operation and resource data. The rows
 * are sorted by those IDs, so the rows of one board, order and allocation come one after another.
 * The GetFlsAuftragIDs overloads build on each other: the date-range overload adds an overlap test
 * and passes it on, the board overload adds the board filter, and the last overload runs a
 * DISTINCT query. In the overlap test, an allocation matches if it starts no later than Ende and
 * ends no earlier than Start, e.g. range 01.03.–07.03. matches 28.02.–02.03.
 */
using DatabaseLibrary;
using System.Collections.Generic;
using System.Linq;
using System;
using WindowsControlLibrary.Interfaces;

namespace PPS.Planung.Terminierung.FlsTerminierung.Datenklassen
{
    /// <summary>
    /// Klasse die die SQL Abfragen abseits der eigentlichen zu ladenden FLS Klassen macht.
    /// </summary>
    public static class FlsLoader
    {
        public static bool UseDbCache { get; set; }

        #region SQL

        /// <summary>
        /// Macht SQL Query mit den zusammengesammelten Joins.
        /// </summary>
        /// <param name="Where">Inhalt des WHERE Statements (ohne "WHERE")</param>
        public static IDataReaderEx Query(string Where, bool LimitToOne = false)
        {
            // LEFT JOINs keep boards and orders that have no allocations or assignments. Columns
            // that occur in several tables get prefixed aliases such as bl_, zo_, tech_ and
            // fapAg_, so they can be told apart in the reader.
            var q = @"SELECT pt.*, at.FlsAuftragID, at.FaID, at.ePlanungModus, at.eMaterialplanungstyp, at.dtSynchronisation, at.FlsPrioritaetId1, at.FlsPrioritaetId2, at.dtWunschStart, at.dtWunschEnde, at.Optionen, bl.FlsBelegungID, bl.FapAgID, bl.TechPosID, bl.eArbeitsschritt, bl.eBelegungQuelle, bl.ePlanungtyp as bl_ePlanungtyp, bl.dtBruttoStart, bl.dtBruttoEnde, bl.fpNettoWert, bl.fpNettoWertWE, bl.UnterauftragFaID, zo.FlsZuordnungID, zo.FapRessourceID, zo.ePlanungtyp as zo_ePlanungtyp, zo.fpBelegungsgrad, zo.ReserviertRessourcenheaderID, zo.BeauftragtRessourcenheaderID, fa.technologieid, fa.aAuftragNummer, fa.bFertigungsauftragTyp, fa.eArt, fa.dateWunschFertig, fa.dtLiefertermin, fa.fpSollmenge, fa.fpSollmengeWE, fa.eStatus, fa.fpZusatzmenge, fa.WerkbereichID, fa.fpZusatzmengeWE, fa.azeichnungsnummer, fa.root, fa.dateFaStart, fa.dateFaEnde, tech.aTechnologieNummer AS tech_aTechnologieNummer,tech.aBezeichnung AS tech_aBezeichnung, tech.WerkbereichID as tech_WerkbereichID, fapAg.aPositionsnummer AS fapAg_aPositionsnummer, fapAg.fpSollmenge AS fapAg_fpSollmenge, fapAg.fpSollmengeWE AS fapAg_fpSollmengeWE,fapAg.eStatus as fapAg_eStatus, ag.arbeitsgangid, ag.aarbeitsgangnummer,ag.abezeichnung AS ag_Bezeichnung, ag.WerkbereichID as ag_WerkbereichID, el.fpTransportzeit, el.fpTransportzeitWE, el.fpLiegezeit, el.fpLiegezeitWE, fapRessource.aPositionsnummer AS fapRessource_aPositionsnummer, fapRessource.eTyp AS fapRessource_eTyp
FROM flsplantafel pt 
 LEFT JOIN flsauftrag at ON at.FlsPlantafelID = pt.FlsPlantafelID 
 LEFT JOIN flsbelegung bl ON bl.FlsAuftragID = at.FlsAuftragID 
 LEFT JOIN flszuordnung zo ON zo.FlsBelegungID = bl.FlsBelegungID 
 LEFT JOIN Fertigungsauftrag fa ON fa.Auftragid = at.FaID 
 LEFT JOIN Technologie tech ON tech.Technologieid = fa.technologieid 
 LEFT JOIN fertigungsauftragsposition fapAg ON fapAg.PositionID = bl.FapAgID 
 LEFT JOIN techposition techpos ON techpos.PositionID = bl.TechPosID 
 LEFT JOIN arbeitsgang ag ON ag.ArbeitsgangId = techpos.KomponentID
LEFT JOIN eigenleistung el ON el.arbeitsgangid = ag.arbeitsgangid 
 LEFT JOIN fertigungsauftragsposition fapRessource ON fapRessource.PositionID = zo.FapRessourceID";

            // The Where text is inserted unchanged after the joins and before ORDER BY.
            if (Where != null)
                q += " " + Where;
            // Sorting by board, order, allocation and assignment ID keeps related rows together.
            q += " ORDER BY pt.FlsPlantafelID, at.FlsAuftragID, bl.FlsBelegungID, zo.FlsZuordnungID";

            // With LimitToOne, only the first row of the sorted result is returned.
            if (LimitToOne)
                q += " LIMIT 1";

            // Returns an open reader; the caller has to read and dispose it.
            return DbConnection.Current.getResultReaderEx(q);
        }


        /// <summary>
        /// Liefert die FlsAuftragID eines Fertigungsauftrags auf einer Plantafel
        /// </summary>
        public static int? GetFlsAuftragID(int FlsPlantafelID, int FaID)
            => GetFlsAuftragIDs(FlsPlantafelID, "at.FaID = " + FaID).Cast<int?>().FirstOrDefault();

        /// <summary>
        /// Liefert die FlsAuftragIDs welche einer Plantafel zugeordnet sind
        /// </summary>
        public static List<int> GetFlsAuftragIDs(int FlsPlantafelID, DateTime Start, DateTime Ende, bool AlleOffenenZuordnungen, string Bedingungen = null)
            => GetFlsAuftragIDs(FlsPlantafelID,
                (string.IsNullOrWhiteSpace(Bedingungen) ? null : "(" + Bedingungen + ") AND ")
                + "(" +
                    "(" + (AlleOffenenZuordnungen ? "zo.FlsZuordnungID IS NOT NULL AND (bl.dtBruttoStart IS NULL OR bl.dtBruttoEnde IS NULL OR zo.ReserviertRessourcenheaderID IS NULL) " : "0 = 1") + ")" +
                    "OR(bl.dtBruttoStart IS NOT NULL AND bl.dtBruttoEnde IS NOT NULL AND (bl.dtBruttoStart <= '" + DbTools.DateTimeToDBValue(Ende) + "' AND bl.dtBruttoEnde >= '" + DbTools.DateTimeToDBValue(Start) + "'))" +
                ")");

        /// <summary>
        /// The extra conditions are put in parentheses, so an OR inside them cannot get around the
        /// board filter.
        /// </summary>
        public static List<int> GetFlsAuftragIDs(int FlsPlantafelID, string Bedingungen = null)
            => GetFlsAuftragIDs(
                $" pt.FlsPlantafelID = {FlsPlantafelID}" +
                (string.IsNullOrWhiteSpace(Bedingungen) ? null : " AND (" + Bedingungen + ")"));

        public static List<int> GetFlsAuftragIDs(string Bedingungen = null)
        {
            // Inner joins return only FLS orders that belong to a board and have an existing
            // production order. DISTINCT is needed because the allocation and assignment joins
            // repeat each order once per row.
            var q = @"SELECT DISTINCT at.FlsAuftragID 
 FROM flsplantafel pt 
 JOIN flsauftrag at ON at.FlsPlantafelID = pt.FlsPlantafelID 
 JOIN fertigungsauftrag fa ON fa.AuftragID = at.FaID
 LEFT JOIN flsbelegung bl ON bl.FlsAuftragID = at.FlsAuftragID 
 LEFT JOIN flszuordnung zo ON zo.FlsBelegungID = bl.FlsBelegungID ";

            // The conditions may use the aliases pt, at, fa, bl and zo of this query; without
            // conditions, IDs from all boards are returned.
            if (!string.IsNullOrWhiteSpace(Bedingungen))
                q += " WHERE " + Bedingungen;

            var l = new List<int>();

            using (var dr = DbConnection.Current.getResultReaderEx(q))
                while (dr.Read())
                    l.Add(dr.GetInt32("FlsAuftragID"));

            // Empty when no order matches.
            return l;
        }

        /// <summary>
        /// Liste aller Ressourcenheader nach Typ
        /// </summary>
        public static List<int> LadeRessourcenHeaderIDs(FapTyp FapTyp)
            => DbConnection.Current.getSingleColumn_Int32(
                    " SELECT DISTINCT rh.RessourcenHeaderID" +
                    "  FROM RessourcenHeader rh" +
                    "  WHERE rh.TypID = " + (int)FapTyp
                );

        #endregion

    }
}
