/*
 * Computes totals per position code, the number stored in Sachkonto.guv, by summing Haben minus
 * Soll of booking lines, so credit surpluses come out positive. The constructor picks one time
 * filter (a single period, a fiscal year or a period ID range), builds the SQL texts and then
 * calls GuVVariablenZuweisen. That method fills the Z fields from bookings within the filter and
 * the J fields from the year totals kept on each Sachkonto row. The two static GuV_Rechnung
 * overloads work apart from any instance: inside a transaction they empty the kontenauswertung
 * table and refill it with one row per account, so each call replaces the previous result.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul.Base;
using FiBuModul.Sachkonto;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Buchungsperiode;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace AuswertungModul.GuV
{
    /// <summary>
    /// Instance fields carry one computed result; the static methods touch only the
    /// kontenauswertung table through DbConnection.Current, never dbConn or the fields.
    /// </summary>
    public class GuVRechnung
    {
        /// <summary>
        /// Taken from the user in the constructor; every query in GuVVariablenZuweisen runs on it.
        /// </summary>
        private DbConnection dbConn;

        public User user;

        /// <summary>
        /// Totals from the Sachkonto columns fpVortrag, fpUmsatzHabenJahr and fpUmsatzSollJahr, so
        /// they ignore the period chosen in the constructor. Past 4 the number in a field name is
        /// not its position code; see GuVVariablenZuweisen for the mapping.
        /// </summary>
        public decimal J1, J2, J3, J4, J5, J5a, J5b, J6, J6a, J6b, J6davon, J7, J7a, J7b,
            J8, J9, J9davon, J10, J10davon, J11, J11davon, J12, J13, J13davon, J14, J15, J16, J17, J18, J19, J20;

        /// <summary>
        /// Totals from booking lines inside the constructor's time filter, with the same sign and
        /// the same field-to-code mapping as the J fields.
        /// </summary>
        public decimal Z1, Z2, Z3, Z4, Z5, Z5a, Z5b, Z6, Z6a, Z6b, Z6davon, Z7, Z7a, Z7b,
            Z8, Z9, Z9davon, Z10, Z10davon, Z11, Z11davon, Z12, Z13, Z13davon, Z14, Z15, Z16, Z17, Z18, Z19, Z20;

        /// <summary>
        /// Per-account listing (number, id, description, Haben minus Soll, position code) for the
        /// same time filter, grouped by account number; built here but not run by this class.
        /// </summary>
        public string Query;
        /// <summary>
        /// Prefix of the single-value total query; it ends in "s.guv = " so that a position code
        /// and " group by s.guv" can be appended. GuVVariablenZuweisen replaces it partway through
        /// with the Sachkonto version.
        /// </summary>
        private string query;

        /// <summary>
        /// Branches are tried in order: a non-null Periode wins over Jahr, and
        /// PeriodeVon/PeriodeBis count only when both objects are null and both IDs pass IsValidID.
        /// A failed consistency check or a missing time filter ends in an ApplicationException
        /// before any field is filled.
        /// </summary>
        public GuVRechnung(User User, BuchungPeriode Periode, GeschaeftsJahr Jahr, int PeriodeVon, int PeriodeBis)
        {

            try
            {
                user = User;
                dbConn = user.Datenbankverbindung;

                // A non-empty status text from the account consistency check aborts the
                // calculation, with that text as the message.
                string KStatus = SachKonto.AuswertungKonsistenzprüfung();
                if (KStatus != "")
                {
                    throw new ApplicationException(KStatus);
                }

                // All three branches share the same joins and exclusions; only the period
                // condition differs.
                if (Periode != null)
                {



                    // Lines whose kontoart is not Sachkonto get no account from the left join and
                    // are then dropped by the SKRNummer condition, as are bookings with eHerkunft
                    // 4; only the one period Periode.ID counts.
                    query = @"select sum(bv.fpUmsatzHaben - bv.fpUmsatzSoll) from Buchungsvorgang bv " +
                        " left join buchung b on b.buchungID = bv.buchungID " +
                        "left join buchungsperiode bp on b.PeriodeID = bp.PeriodeID " +
                        " left join Sachkonto s on bv.KontoID = s.SachkontoID " +
                        "AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID +
                        " where s.SKRNummer = " + FiBuParameter.GetFibuParameter().SKR.ID +
                        " and b.eHerkunft <>" + 4 + " and bp.PeriodeID=" + Periode.ID +
                        " and s.guv = ";

                    Query = @"select s.nummer, s.SachkontoID, s.abezeichnung, sum(bv.fpUmsatzHaben - bv.fpUmsatzSoll),s.guv " +
                        " from Buchungsvorgang bv " +
                        " left join buchung b on b.buchungID = bv.buchungID" +
                        " left join buchungsperiode bp on b.PeriodeID = bp.PeriodeID " +
                        " left join Sachkonto s on bv.KontoID = s.SachkontoID " +
                        "AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID +
                        " where s.SKRNummer = " + FiBuParameter.GetFibuParameter().SKR.ID +
                        " and b.eHerkunft <>" + 4 + " and bp.PeriodeID=" + Periode.ID +
                        " group by s.nummer";

                }

                else if (Jahr != null)
                {

                    // The year is matched by year and month, not by period ID: (begin year with
                    // month at or after the begin month) or (end year with month at or before the
                    // end month). Example: a year from month 7 of year Y to month 6 of Y+1 gives
                    // bp.Jahr=Y and bp.Monat>=7 or bp.Jahr=Y+1 and bp.Monat<=6; SQL binds AND
                    // before OR, so each half pairs its year with its month.
                    query = "select sum(bv.fpumsatzhaben - bv.fpumsatzsoll) from Buchungsvorgang bv " +
                        " left join buchung b on bv.BuchungID = b.BuchungID " +
                        " left join buchungsperiode bp on bp.PeriodeID = b.PeriodeID " +
                        " left join sachkonto s on s.SachkontoID = bv.KontoID " +
                        "AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID +
                        " where s.SKRNummer = " + FiBuParameter.GetFibuParameter().SKR.ID +
                        " and b.eHerkunft <>" + 4 + " and (bp.Jahr=" + Jahr.DateBeginn.Year + " and bp.Monat>=" + Jahr.DateBeginn.Month + " or bp.Jahr=" + Jahr.DateEnde.Year + " and bp.Monat<=" + Jahr.DateEnde.Month + ") and s.guv = ";

                    Query = "select s.nummer, s.SachkontoID,s.abezeichnung, sum(bv.fpUmsatzHaben - bv.fpUmsatzSoll),s.guv " +
                        " from Buchungsvorgang bv " +
                        " left join buchung b on bv.BuchungID = b.BuchungID " +
                        " left join buchungsperiode bp on bp.PeriodeID = b.PeriodeID " +
                        " left join sachkonto s on s.SachkontoID = bv.KontoID " +
                        "AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID +
                        " where s.SKRNummer = " + FiBuParameter.GetFibuParameter().SKR.ID +
                        " and b.eHerkunft <>" + 4 + " and (bp.Jahr=" + Jahr.DateBeginn.Year + " and bp.Monat>=" + Jahr.DateBeginn.Month + " or bp.Jahr=" + Jahr.DateEnde.Year + " and bp.Monat<=" + Jahr.DateEnde.Month + ")" +
                        " group by s.nummer";

                }
                else if (DatensatzToolkit.IsValidID(PeriodeVon) && DatensatzToolkit.IsValidID(PeriodeBis))
                {

                    // Compares period IDs, not dates, so it covers every period whose ID lies from
                    // PeriodeVon to PeriodeBis inclusive.
                    query = @"select sum(bv.fpUmsatzHaben - bv.fpUmsatzSoll) from Buchungsvorgang bv " +
                        " left join buchung b on b.buchungID = bv.buchungID " +
                        "left join buchungsperiode bp on b.PeriodeID = bp.PeriodeID " +
                        " left join Sachkonto s on bv.KontoID = s.SachkontoID " +
                        "AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID +
                        " where s.SKRNummer = " + FiBuParameter.GetFibuParameter().SKR.ID +
                        " and b.eHerkunft <>" + 4 + " and bp.PeriodeID >=" + PeriodeVon + " and bp.PeriodeID <=" + PeriodeBis +
                        " and s.guv = ";

                    Query = @"select s.nummer, s.SachkontoID,s.abezeichnung, sum(bv.fpUmsatzHaben - bv.fpUmsatzSoll),s.guv " +
                        " from Buchungsvorgang bv " +
                        " left join buchung b on bv.BuchungID = b.BuchungID " +
                        " left join buchungsperiode bp on bp.PeriodeID = b.PeriodeID " +
                        " left join sachkonto s on s.SachkontoID = bv.KontoID " +
                        "AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID +
                        " where s.SKRNummer = " + FiBuParameter.GetFibuParameter().SKR.ID +
                        " and b.eHerkunft <>" + 4 + " and bp.PeriodeID >=" + PeriodeVon + " and bp.PeriodeID <=" + PeriodeBis +
                        " group by s.nummer";

                }
                else
                {
                    // Reached when Periode and Jahr are both null and at least one of the two IDs
                    // fails IsValidID.
                    throw new ApplicationException(Sprachtools.Translate("Bitte wählen Sie einen gültigen Zeitraum aus"));
                }

                // Runs only after query has been set by one of the branches; the constructor
                // returns a fully computed object.
                GuVVariablenZuweisen();

            }
            catch (ApplicationException ex)
            {

                throw ex;
            }

        }

        /// <summary>
        /// Runs one scalar query per position code and combines the results into subtotals.
        /// Filtering on one code and grouping by s.guv yields at most one row; a null result is
        /// stored as 0, any other text goes through decimal.Parse, which reads it in the current
        /// culture. Z is filled first with the constructor's query, then query is replaced and the
        /// same steps fill J, so a second call would compute Z from the Sachkonto query as well.
        /// </summary>
        public void GuVVariablenZuweisen()
        {
            Z1 = dbConn.gettext(query + 1 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 1 + " group by s.guv")) : 0;

            Z2 = dbConn.gettext(query + 2 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 2 + " group by s.guv")) : 0;

            Z3 = dbConn.gettext(query + 3 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 3 + " group by s.guv")) : 0;

            Z4 = dbConn.gettext(query + 4 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 4 + " group by s.guv")) : 0;

            // From here field names and codes diverge: each a and b part takes its own code, so
            // Z5a reads code 5, Z5b code 6, Z6a code 7, and so on up to Z13davon with code 21.
            Z5a = dbConn.gettext(query + 5 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 5 + " group by s.guv")) : 0;

            Z5b = dbConn.gettext(query + 6 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 6 + " group by s.guv")) : 0;

            Z5 = Z5a + Z5b;

            Z6a = dbConn.gettext(query + 7 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 7 + " group by s.guv")) : 0;

            Z6b = dbConn.gettext(query + 8 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 8 + " group by s.guv")) : 0;

            // A davon value is read on its own code and then added into its parent, so the parent
            // includes it while the davon field keeps only its own part. Example: code 8 = 100 and
            // code 9 = 20 give Z6b = 120, Z6davon = 20 and Z6 = Z6a + 120.
            Z6davon = dbConn.gettext(query + 9 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 9 + " group by s.guv")) : 0;

            Z6b += Z6davon;

            Z6 = Z6a + Z6b;

            Z7a = dbConn.gettext(query + 10 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 10 + " group by s.guv")) : 0;

            Z7b = dbConn.gettext(query + 11 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 11 + " group by s.guv")) : 0;

            Z7 = Z7a + Z7b;

            Z8 = dbConn.gettext(query + 12 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 12 + " group by s.guv")) : 0;

            Z9 = dbConn.gettext(query + 13 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 13 + " group by s.guv")) : 0;

            Z9davon = dbConn.gettext(query + 14 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 14 + " group by s.guv")) : 0;

            Z9 += Z9davon;

            Z10 = dbConn.gettext(query + 15 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 15 + " group by s.guv")) : 0;

            Z10davon = dbConn.gettext(query + 16 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 16 + " group by s.guv")) : 0;

            Z10 += Z10davon;

            Z11 = dbConn.gettext(query + 17 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 17 + " group by s.guv")) : 0;

            Z11davon = dbConn.gettext(query + 18 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 18 + " group by s.guv")) : 0;

            Z11 += Z11davon;

            Z12 = dbConn.gettext(query + 19 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 19 + " group by s.guv")) : 0;

            Z13 = dbConn.gettext(query + 20 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 20 + " group by s.guv")) : 0;

            Z13davon = dbConn.gettext(query + 21 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 21 + " group by s.guv")) : 0;

            Z13 += Z13davon;

            // Subtotal of positions 1 to 13 using Z5, Z6 and Z7 rather than their parts, so no
            // amount is counted twice. Codes 22 and 25 are never queried; those rows are computed
            // instead.
            Z14 = Z1 + Z2 + Z3 + Z4 + Z5 + Z6 + Z7 + Z8 + Z9 + Z10 + Z11 + Z12 + Z13;

            Z15 = dbConn.gettext(query + 23 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 23 + " group by s.guv")) : 0;

            Z16 = dbConn.gettext(query + 24 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 24 + " group by s.guv")) : 0;

            Z17 = Z15 + Z16;

            Z18 = dbConn.gettext(query + 26 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 26 + " group by s.guv")) : 0;

            Z19 = dbConn.gettext(query + 27 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 27 + " group by s.guv")) : 0;

            // Final result: subtotal Z14 plus Z17 (codes 23 and 24) plus codes 26 and 27. Example:
            // Z14 = 500, Z15 = -50, Z16 = 10, Z18 = -100 and Z19 = 0 give Z17 = -40 and Z20 = 360.
            Z20 = Z14 + Z17 + Z18 + Z19;

            // Overwrites the period query; from here on the values come from the running totals on
            // each Sachkonto row of the active SKR, with no booking, period or eHerkunft
            // condition.
            query = @"select sum(s.fpVortrag + s.fpUmsatzHabenJahr - s.fpUmsatzSollJahr) from Sachkonto s where s.SKRNummer = " + FiBuParameter.GetFibuParameter().SKR.ID + " and s.guv = ";


            // Same code mapping, davon additions and subtotal steps as the Z block above.
            J1 = dbConn.gettext(query + 1 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 1 + " group by s.guv")) : 0;

            J2 = dbConn.gettext(query + 2 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 2 + " group by s.guv")) : 0;

            J3 = dbConn.gettext(query + 3 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 3 + " group by s.guv")) : 0;

            J4 = dbConn.gettext(query + 4 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 4 + " group by s.guv")) : 0;

            J5a = dbConn.gettext(query + 5 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 5 + " group by s.guv")) : 0;

            J5b = dbConn.gettext(query + 6 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 6 + " group by s.guv")) : 0;

            J5 = J5a + J5b;

            J6a = dbConn.gettext(query + 7 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 7 + " group by s.guv")) : 0;

            J6b = dbConn.gettext(query + 8 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 8 + " group by s.guv")) : 0;

            J6davon = dbConn.gettext(query + 9 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 9 + " group by s.guv")) : 0;

            J6b += J6davon;

            J6 = J6a + J6b;

            J7a = dbConn.gettext(query + 10 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 10 + " group by s.guv")) : 0;

            J7b = dbConn.gettext(query + 11 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 11 + " group by s.guv")) : 0;

            J7 = J7a + J7b;

            J8 = dbConn.gettext(query + 12 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 12 + " group by s.guv")) : 0;

            J9 = dbConn.gettext(query + 13 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 13 + " group by s.guv")) : 0;

            J9davon = dbConn.gettext(query + 14 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 14 + " group by s.guv")) : 0;

            J9 += J9davon;

            J10 = dbConn.gettext(query + 15 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 15 + " group by s.guv")) : 0;

            J10davon = dbConn.gettext(query + 16 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 16 + " group by s.guv")) : 0;

            J10 += J10davon;

            J11 = dbConn.gettext(query + 17 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 17 + " group by s.guv")) : 0;

            J11davon = dbConn.gettext(query + 18 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 18 + " group by s.guv")) : 0;

            J11 += J11davon;

            J12 = dbConn.gettext(query + 19 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 19 + " group by s.guv")) : 0;

            J13 = dbConn.gettext(query + 20 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 20 + " group by s.guv")) : 0;

            J13davon = dbConn.gettext(query + 21 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 21 + " group by s.guv")) : 0;

            J13 += J13davon;


            J14 = J1 + J2 + J3 + J4 + J5 + J6 + J7 + J8 + J9 + J10 + J11 + J12 + J13;

            J15 = dbConn.gettext(query + 23 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 23 + " group by s.guv")) : 0;

            J16 = dbConn.gettext(query + 24 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 24 + " group by s.guv")) : 0;

            J17 = J15 + J16;

            J18 = dbConn.gettext(query + 26 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 26 + " group by s.guv")) : 0;

            J19 = dbConn.gettext(query + 27 + " group by s.guv") != null ? decimal.Parse(dbConn.gettext(query + 27 + " group by s.guv")) : 0;

            J20 = J14 + J17 + J18 + J19;
        }

        /// <summary>
        /// Fills kontenauswertung with one row per account of the active SKR that has a position
        /// code above 0, storing that code as PositionID and the Haben minus Soll for period IDs
        /// VonID through BisID in fpwert1. The range compares IDs, not dates. Unlike the
        /// constructor's queries, no eHerkunft condition is applied.
        /// </summary>
        public static void GuV_Rechnung(int VonID, int BisID, AuswertungsBereich Bereich)
        {
            try
            {
                // The delete and the insert share one transaction, which the catch rolls back if
                // either fails.
                DbConnection.Current.BeginTransaction_OBSOLETE();

                // Removes all rows of the table, so it holds only the result of the latest run.
                DbConnection.Current.nonquery("DELETE from kontenauswertung");

                string stm = @"INSERT INTO kontenauswertung (PositionID, Nummer, SachkontoID ,aBezeichnung, fpwert1) 
				select s.GuV, s.Nummer, s.SachkontoID,s.aBezeichnung,  sum(bv.fpUmsatzHaben-bv.fpUmsatzSoll)
				from Buchungsvorgang bv 
				left join buchung b on b.buchungID = bv.buchungID
				left join buchungsperiode bp on b.PeriodeID = bp.PeriodeID 
				left join Sachkonto s on bv.KontoID= s.SachkontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID +
"" + " where s.SKRNummer= " + FiBuParameter.GetFibuParameter().SKR.ID +
"" + " and bp.PeriodeID>=" + VonID + " and bp.PeriodeID<=" + BisID;

                // Journal keeps bookings with eStapelKennzeichen 1 and Stapel keeps 0; any other
                // Bereich value adds no such condition and counts both.
                if (Bereich == AuswertungsBereich.Journal)
                    stm += " and b.eStapelKennzeichen = 1";
                else if (Bereich == AuswertungsBereich.Stapel)
                    stm += " and b.eStapelKennzeichen = 0";
                stm = stm ?? "";

                // s.GuV >0 drops accounts without a position code; grouping by account number
                // yields one row per account.
                stm += " and s.GuV >0 group by s.Nummer";

                DbConnection.Current.nonquery(stm);

                DbConnection.Current.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                // Rolls back and then rethrows with a plain throw, so the caller gets the original
                // exception and stack trace.
                DbConnection.Current.Rollback_OBSOLETE();
                throw;
            }
        }

        /// <summary>
        /// Comparison variant: rows are created for accounts booked in either range (VonID to BisID
        /// or VvonID to VbisID), then fpwert1 receives the first range's total and fpwert2 the
        /// second's. The Bereich filter works as in the other overload and is applied to the insert
        /// and to both updates.
        /// </summary>
        public static void GuV_Rechnung(int VonID, int BisID, int VvonID, int VbisID, AuswertungsBereich Bereich)
        {
            try
            {
                DbConnection.Current.BeginTransaction_OBSOLETE();

                DbConnection.Current.nonquery("DELETE from kontenauswertung");

                // Creates only the account rows and writes no amounts, so the two updates below
                // must run after it.
                string stm = @"INSERT INTO kontenauswertung (PositionID, Nummer, SachkontoID ,aBezeichnung) 
				select s.GuV, s.Nummer, s.SachkontoID,s.aBezeichnung
				from Buchungsvorgang bv 
				left join buchung b on b.buchungID = bv.buchungID
				left join buchungsperiode bp on b.PeriodeID = bp.PeriodeID 
				left join Sachkonto s on bv.KontoID= s.SachkontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID +
"" + " where s.SKRNummer= " + FiBuParameter.GetFibuParameter().SKR.ID +
"" + " and (bp.PeriodeID>=" + VonID + " and bp.PeriodeID<=" + BisID + " or bp.PeriodeID>=" + VvonID + " and bp.PeriodeID<=" + VbisID + ")";

                if (Bereich == AuswertungsBereich.Journal)
                    stm += " and b.eStapelKennzeichen = 1";
                else if (Bereich == AuswertungsBereich.Stapel)
                    stm += " and b.eStapelKennzeichen = 0";
                stm = stm ?? "";
                stm += " and s.GuV >0 group by s.Nummer";

                DbConnection.Current.nonquery(stm);



                // Correlated subquery: for each row k it sums the lines of the matching account
                // and position code within the first range. An account booked only in the second
                // range finds no lines here, so the subquery yields NULL and fpwert1 becomes NULL
                // rather than 0.
                string wert1 = @"UPDATE kontenauswertung k
				set fpwert1=
				(select sum(bv.fpUmsatzHaben-bv.fpUmsatzSoll)
				from Buchungsvorgang bv 
				left join buchung b on b.buchungID = bv.buchungID
				left join buchungsperiode bp on b.PeriodeID = bp.PeriodeID 
				left join Sachkonto s on bv.KontoID= s.SachkontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID +
"" + " where s.SKRNummer= " + FiBuParameter.GetFibuParameter().SKR.ID +
"" + " and bp.PeriodeID>=" + VonID + " and bp.PeriodeID<=" + BisID;

                if (Bereich == AuswertungsBereich.Journal)
                    wert1 += " and b.eStapelKennzeichen = 1";
                else if (Bereich == AuswertungsBereich.Stapel)
                    wert1 += " and b.eStapelKennzeichen = 0";
                wert1 = wert1 ?? "";

                wert1 += " and s.GuV = k.positionid and s.SachkontoID = k.SachkontoID and s.GuV >0 group by s.Nummer)";


                // Same subquery for the second range, writing fpwert2; an account booked only in
                // the first range gets NULL here.
                string wert2 = @"UPDATE kontenauswertung k
				set fpwert2 = 
				(select sum(bv.fpUmsatzHaben-bv.fpUmsatzSoll)
				from Buchungsvorgang bv 
				left join buchung b on b.buchungID = bv.buchungID
				left join buchungsperiode bp on b.PeriodeID = bp.PeriodeID 
				left join Sachkonto s on bv.KontoID= s.SachkontoID AND bv.eKontoArtKonto=" + KontoArt.Sachkonto.ID +
"" + " where s.SKRNummer= " + FiBuParameter.GetFibuParameter().SKR.ID +
"" + " and bp.PeriodeID>=" + VvonID + " and bp.PeriodeID<=" + VbisID;

                if (Bereich == AuswertungsBereich.Journal)
                    wert2 += " and b.eStapelKennzeichen = 1";
                else if (Bereich == AuswertungsBereich.Stapel)
                    wert2 += " and b.eStapelKennzeichen = 0";
                wert2 = wert2 ?? "";


                wert2 += " and s.GuV = k.positionid and s.SachkontoID = k.SachkontoID and s.GuV >0 group by s.Nummer)";


                // Neither update reads the other's column, so their order does not matter, but
                // both must follow the insert and precede the commit.
                DbConnection.Current.nonquery(wert1);
                DbConnection.Current.nonquery(wert2);

                DbConnection.Current.Commit_OBSOLETE();
            }
            catch (Exception)
            {
                DbConnection.Current.Rollback_OBSOLETE();
                throw;
            }
        }
    }

}
