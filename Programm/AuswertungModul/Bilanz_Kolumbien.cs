/*
 * Builds a Colombian-style balance sheet (ACTIVOS, PASIVOS, PATRIMONIO) as rows of the table
 * "Auswertung" in the public DataSet DS. The figures are credit-minus-debit balances per
 * balance-sheet position for two period ranges. The constructor stores the options and runs
 * GetResultDataSet. That method loads the FiBu parameters and calls Collector, which sums bookings
 * into two temporary tables and left-joins them onto every position. FillDataRow then sorts each
 * position into one of five section dictionaries and rolls four-digit positions into their one-
 * and two-digit parents, and LöscheLeerePositionen drops empty two-digit groups. Finally the
 * dictionary rows, section totals and spacer rows are appended to the table. The dictionaries and
 * the running sum fields are shared state that these steps fill in that order.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using FiBuModul;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace AuswertungModul
{
    /// <summary>
    /// One instance produces one report. All the work happens in the constructor, and callers read
    /// the finished table through DS.
    /// </summary>
    public class Bilanz_Kolumbien
    {
        /// <summary>
        /// Chooses which bookings are counted: Journal keeps only bookings with eStapelKennzeichen
        /// 1, Stapel only those with 0, and any other value applies no filter.
        /// </summary>
        AuswertungsBereich bereich;
        /// <summary>
        /// Loaded at the start of GetResultDataSet and read by Collector for the chart number
        /// (SKR.ID) and the fiscal-year end date.
        /// </summary>
        FiBuParameter fibuParam;
        /// <summary>
        /// Created only in SKR98 mode. Its GesamtsummeAJ and GesamtsummeZ are added to equity at
        /// the end of FillDataRow.
        /// </summary>
        GuV_Kolumbien GuV_Kolu;

        /// <summary>
        /// When true, the first balance column covers every period of the fiscal-year end's year
        /// instead of the comparison range.
        /// </summary>
        bool einfacheAuswertung;
        /// <summary>
        /// When true, the queries keep only GruppeID0 3, and only the equity section and its rows
        /// are produced.
        /// </summary>
        bool finanzlage;
        /// <summary>
        /// The inverse of the constructor's NullwerteUnterdrücken: true keeps positions with zero
        /// balances, false suppresses them.
        /// </summary>
        bool leerPositionen;
        /// <summary>
        /// Switches the prefix lists that assign two-digit groups to sections. It also enables the
        /// GuV roll-in and turns off the special handling of positions 1295 and 19.
        /// </summary>
        bool skr98eingestellt;

        /// <summary>
        /// Running totals of the raw balances of every asset row read, not of the rolled-up header
        /// rows. AJ pairs with the first result column and Z with the second.
        /// </summary>
        decimal summeActivoAJ;
        decimal summeActivoZ;
        /// <summary>
        /// Liability-only totals, written to the TOTAL PASIVOS row.
        /// </summary>
        decimal summePasivoAJ;
        decimal summePasivoZ;
        /// <summary>
        /// Totals of liabilities plus equity, and in SKR98 mode plus the GuV result. Equity and GuV
        /// are only added here when finanzlage is false.
        /// </summary>
        decimal summePasivoUndPatriAJ;
        decimal summePasivoUndPatriZ;

        int periodeBis;
        int periodeVon;
        int periodeBisVergleich;
        int periodeVonVergleich;

        /// <summary>
        /// The single output. It holds dt, which GetResultDataSet attaches once it has run.
        /// </summary>
        public DataSet DS = new DataSet();
        DataTable dt = new DataTable("Auswertung");
        DataColumn dcTyp = new DataColumn("Typ", typeof(int));
        DataColumn dcNummer = new DataColumn("Nummer", typeof(int));
        DataColumn dcBezeichnung = new DataColumn("Bezeichnung", typeof(string));
        /// <summary>
        /// The column named "AktJahr" receives the first query column, the balance from t1 (whole
        /// year or comparison range).
        /// </summary>
        DataColumn dcVergleich = new DataColumn("AktJahr", typeof(decimal));
        /// <summary>
        /// The column named "VorJahr" receives the second query column, the balance from t2
        /// (periodeVon to periodeBis).
        /// </summary>
        DataColumn dcZeitraum = new DataColumn("VorJahr", typeof(decimal));

        /// <summary>
        /// Each section dictionary maps a position number to its row. Entries are added in the
        /// order Collector's query returns positions, and GetResultDataSet appends the rows by
        /// enumerating these dictionaries.
        /// </summary>
        Dictionary<int, SKValues> dictActivoCoriente = new Dictionary<int, SKValues>();
        Dictionary<int, SKValues> dictActivoNoCoriente = new Dictionary<int, SKValues>();
        Dictionary<int, SKValues> dictPasivoCoriente = new Dictionary<int, SKValues>();
        Dictionary<int, SKValues> dictPasivoNoCoriente = new Dictionary<int, SKValues>();
        Dictionary<int, SKValues> dictPatrimonio = new Dictionary<int, SKValues>();

        /// <summary>
        /// Formatted with "t1" or "t2" to drop a temporary table. Collector runs it before creating
        /// the tables and again after building its result.
        /// </summary>
        string query1 = "DROP TEMPORARY TABLE IF EXISTS {0}";
        string query2 = "";
        string query3 = "";

        /// <summary>
        /// Every value is stored before GetResultDataSet runs, because Collector and FillDataRow
        /// read these fields.
        /// </summary>
        public Bilanz_Kolumbien(bool EinfacheAuswertung, int PeriodeVon, int PeriodeBis, int PeriodeVonVergleich, int PeriodeBisVergleich,
                    AuswertungsBereich Bereich, bool Finanzlage, bool NullwerteUnterdrücken, bool SKR98Eingestellt)
        {
            this.einfacheAuswertung = EinfacheAuswertung;
            this.bereich = Bereich;
            this.periodeVon = PeriodeVon;
            this.periodeBis = PeriodeBis;
            this.periodeVonVergleich = PeriodeVonVergleich;
            this.periodeBisVergleich = PeriodeBisVergleich;
            this.finanzlage = Finanzlage;
            // Stored inverted, so the checks in FillDataRow and LöscheLeerePositionen test for
            // false to suppress zero rows.
            this.leerPositionen = !NullwerteUnterdrücken;
            this.skr98eingestellt = SKR98Eingestellt;

            // The GuV object must exist before GetResultDataSet, since FillDataRow reads its
            // totals when SKR98 is set.
            if (skr98eingestellt)
            {
                GuV_Kolu = new GuV_Kolumbien(einfacheAuswertung, periodeVon, periodeBis, periodeVonVergleich, 
                periodeBisVergleich, bereich, NullwerteUnterdrücken, skr98eingestellt);
            }

            GetResultDataSet();
        }

        /// <summary>
        /// Returns one row per balance-sheet position of the current chart. The row holds two
        /// balances, the number and the uppercased description. The balances are aggregated through
        /// the temporary tables t1 and t2.
        /// </summary>
        ZephirDataTable Collector()
        {
            var database = DbConnection.Current;

            // delete temporary tables

            database.nonquery(string.Format(query1, "t1"));
            // Dropping both tables first lets the CREATE statements succeed even if an earlier run
            // left them in place.
            database.nonquery(string.Format(query1, "t2"));
            
            // temporary table 1 for einfach bzw. Converted vergleich

            if(einfacheAuswertung)
            {
                // Each account joins every bilanzaufbau position named in its Bilanz1 to Bilanz4
                // columns, so its bookings count toward each of those positions. Only accounts
                // with bSperre 0 and bookings with eKontoArtKonto 0 are summed, and the balance is
                // Umsatzhaben minus Umsatzsoll.
                query2 = "CREATE TEMPORARY TABLE t1 " +
                            "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer " +
                            "FROM buchungsvorgang bv " +
                            "JOIN buchung b ON bv.BuchungID=b.BuchungID " +
                            "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID " +
                            "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 " +
                            "JOIN bilanzaufbau ba ON ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) " +
                            "WHERE s.SKRNummer=" + fibuParam.SKR.ID.ToString() +" AND ba.SKRNummer=" + fibuParam.SKR.ID.ToString() +
                                " AND bp.Jahr=" + fibuParam.DateEndeJahr.Year.ToString() + 
                                " AND ba.GruppeID0 IN" + (finanzlage ? "(3)" : "(1,2,3)");
            }
            else if(DatensatzToolkit.IsValidID(periodeVonVergleich) && DatensatzToolkit.IsValidID(periodeBisVergleich))
            {
                // Both comparison bounds are inclusive PeriodeID limits; for example, Vergleich 13
                // to 24 sums periods 13 through 24.
                query2 = "CREATE TEMPORARY TABLE t1 " +
                            "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer " +
                            "FROM buchungsvorgang bv " +
                            "JOIN buchung b ON bv.BuchungID=b.BuchungID " +
                            "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID " +
                            "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 " +
                            "JOIN bilanzaufbau ba ON ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) " +
                            "WHERE s.SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND ba.SKRNummer=" + fibuParam.SKR.ID.ToString() +
                                " AND bp.PeriodeID >=" + periodeVonVergleich.ToString() + " AND bp.PeriodeID <=" + periodeBisVergleich.ToString() + 
                                " AND ba.GruppeID0 IN" + (finanzlage ? "(3)" : "(1,2,3)");
            }
            else
            {
                // Reached when the simple mode is off and either comparison ID is invalid. Both
                // temporary tables have already been dropped at this point.
                throw new ApplicationException(Sprachtools.Translate("Bitte wählen Sie einen gültigen Zeitraum aus"));
            }

            // The booking filter must be appended before GROUP BY, because it extends the WHERE
            // clause.
            if (bereich == AuswertungsBereich.Journal)
            {
                query2 = query2 + " AND b.eStapelKennzeichen = 1";
            }
            else if (bereich == AuswertungsBereich.Stapel)
            {
                query2 = query2 + " AND b.eStapelKennzeichen = 0";
            }
            else
                query2 = query2 ?? "";

            // One t1 row per position number. Positions without bookings are absent here and
            // become 0 through the LEFT JOIN below.
            query2 = query2 + " GROUP BY ba.Nummer";

            database.nonquery(query2);

            // temporary table 2 (aktuelles Jahr)

            if (DatensatzToolkit.IsValidID(periodeVon) && DatensatzToolkit.IsValidID(periodeBis))
            {
                // The main range is always required, in both simple and comparison mode. The
                // statement has the same shape as t1.
                query3 = "CREATE TEMPORARY TABLE t2 " +
                         "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer " +
                         "FROM buchungsvorgang bv " +
                         "JOIN buchung b ON bv.BuchungID=b.BuchungID " +
                         "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID " +
                         "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 " +
                         "JOIN bilanzaufbau ba ON ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) " +
                         "WHERE s.SKRNummer=" + fibuParam.SKR.ID.ToString() + " AND ba.SKRNummer=" + fibuParam.SKR.ID.ToString() +
                                " AND bp.PeriodeID >=" + periodeVon.ToString() + " AND bp.PeriodeID <=" + periodeBis.ToString() +
                                " AND ba.GruppeID0 IN" + (finanzlage ? "(3)" : "(1,2,3)");
            }
            else
            {
                throw new ApplicationException(Sprachtools.Translate("Bitte wählen Sie einen gültigen Zeitraum aus"));
            }

            if (bereich == AuswertungsBereich.Journal)
            {
                query3 = query3 + " AND b.eStapelKennzeichen = 1";
            }
            else if (bereich == AuswertungsBereich.Stapel)
            {
                query3 = query3 + " AND b.eStapelKennzeichen = 0";
            }
            else
                query3 = query3 ?? "";

            query3 = query3 + " GROUP BY ba.Nummer";

            database.nonquery(query3);

            // Starting from bilanzaufbau lists every position of the chart and group filter, with
            // IFNULL turning missing sums into 0. The column order is read by index in
            // FillDataRow: t1 balance, t2 balance, number, description. Sorting numbers as text
            // puts parents first, for example 1, 11, 1105, 12, 1295, 19, 1905. FillDataRow relies
            // on this order both for the roll-up and for 1295 preceding 19.
            ZephirDataTable ergebnis = new ZephirDataTable(database,
                "SELECT IFNULL(t1.fpSaldo,0) AS fpSaldoJahr1,IFNULL(t2.fpSaldo,0) AS fpSaldoJahr2,ba.Nummer,UPPER(ba.aBezeichnung) " + 
                "FROM bilanzaufbau ba "+
                "LEFT JOIN t1 ON t1.Nummer=ba.Nummer "+
                "LEFT JOIN t2 ON t2.Nummer=ba.Nummer " +
                "WHERE ba.SKRNummer=" + fibuParam.SKR.ID.ToString() +
                " AND ba.GruppeID0 IN" + (finanzlage ? "(3)" : "(1,2,3)") +
                " ORDER BY CAST(ba.Nummer AS CHAR(10)) ASC"); // 10 chars should be enough, because the longest string is 4 characters long 

            // The temporary tables are dropped after the result table is constructed, so each call
            // starts and ends without t1 and t2.
            database.nonquery(string.Format(query1, "t1"));
            database.nonquery(string.Format(query1, "t2"));

            return ergebnis;
        }

        /// <summary>
        /// Walks the query result once and builds one DataRow per position in the matching section
        /// dictionaries. Four-digit balances are added into their parents' rows as it goes, and the
        /// section sums accumulate. Afterwards it adds the GuV result to equity in SKR98 mode and
        /// prunes empty groups.
        /// </summary>
        void FillDataRow(ZephirDataTable ZDT)
        {
            DataRow dtr;
            // Used only outside SKR98 mode, for position 1295. The row is filled when 1295 is read
            // and is only placed in a dictionary when 19 is read.
            DataRow newDataRowPatrimonio = dt.NewRow(); //reserve datarow for Patrimonio

            SKValues tempSKV;

            string stringValue;
            int intValueNumber;
            decimal aktJahr = 0;
            decimal zeitraum = 0;
            // Carry the balances of 1295 forward so they are added to position 19 instead of group
            // 12.
            decimal subPatrimonioAJ = 0; // helper variables for subtraction

            decimal subPatrimonioZ = 0;

            // The cursor loop moves on only through Next, so every branch inside must call it
            // exactly once.
            ZDT.First();

            while (!ZDT.EOF)
            {

                // Column 0 (t1) goes to "AktJahr" and column 1 (t2) to "VorJahr" in every row
                // built below.
                aktJahr = ZDT.GetDecimal(0);
                zeitraum = ZDT.GetDecimal(1);
                // Assets (class 1) are shown as debit minus credit, liabilities and equity as
                // credit minus debit. A balance against its section's side, such as accumulated
                // depreciation under assets, is negative and reduces the sums.
                if (ZDT.GetInt32(2).ToString().StartsWith("1"))
                {
                    aktJahr = -aktJahr;
                    zeitraum = -zeitraum;
                }
                // The digit count of the number gives its level: 1 for a class, 2 for a group, 4
                // for a position. The first two digits select the section.
                intValueNumber = ZDT.GetInt32(2);
                stringValue = intValueNumber.ToString();

                // With zero suppression, a four-digit position whose balances are both zero is
                // skipped entirely and contributes to no sum.
                if (aktJahr == 0 && zeitraum == 0 && stringValue.Length == 4 && leerPositionen == false)
                {
                    ZDT.Next();
                }

                else
                {
                    // Without suppression, the row passes if a balance is non-zero or the number
                    // has fewer than four digits. Class and group headers are therefore always
                    // created, which the roll-up below needs as targets.
                    if ((leerPositionen == false && (aktJahr != 0 || zeitraum != 0 || stringValue.Length < 4)) || leerPositionen == true)
                    {
                        // Asset and liability sections are built only for the full balance sheet;
                        // the equity block further down runs in both modes.
                        if (finanzlage == false)
                        {
                            // Class 1 and the listed groups go to current assets. Some numbers,
                            // such as 1 and 12 in SKR98 mode, also match the non-current list and
                            // then get a separate row in each dictionary.
                            if ((skr98eingestellt && ((stringValue.Length == 1 && stringValue == "1")
                            || ((stringValue.Length == 2 || stringValue.Length == 4) && (stringValue.Substring(0, 2) == "11"
                            || stringValue.Substring(0, 2) == "12" || stringValue.Substring(0, 2) == "13" || stringValue.Substring(0, 2) == "14"
                            || stringValue.Substring(0, 2) == "15"))))
                            || (!skr98eingestellt && ((stringValue.Length == 1 && stringValue == "1")
                                || ((stringValue.Length == 2 || stringValue.Length == 4) && (stringValue.Substring(0, 2) == "11"
                                                                                            || stringValue.Substring(0, 2) == "13"
                                                                                            || stringValue.Substring(0, 2) == "14"
                                                                                            || stringValue.Substring(0, 2) == "17")))))
                            {
                                // First occurrence of a number creates its row. A repeated number
                                // adds its balances into the existing row and does not touch the
                                // sum.
                                if (dictActivoCoriente.TryGetValue(intValueNumber, out tempSKV) == false)
                                {
                                    dtr = dt.NewRow();
                                    dtr[dcVergleich] = aktJahr;
                                    dtr[dcZeitraum] = zeitraum;
                                    // Only the row's own raw balance is summed, so the header
                                    // totals built by the roll-up are not counted a second time.
                                    summeActivoAJ = summeActivoAJ + aktJahr;
                                    summeActivoZ = summeActivoZ + zeitraum;
                                    // A placeholder; GetResultDataSet overwrites Typ with the
                                    // digit count of the number.
                                    dtr[this.dcTyp] = 2;
                                    dtr[this.dcNummer] = ZDT.GetInt32(2);
                                    string tempString = NumberCleaner(ZDT.GetString(3));

                                    // The class header is renamed per section, so the same class 1
                                    // description reads "ACTIVOS CORRIENTES" here.
                                    if (tempString == "ACTIVOS")
                                    {
                                        tempString = "ACTIVOS CORRIENTES";
                                    }
                                    dtr[this.dcBezeichnung] = tempString;
                                    dictActivoCoriente.Add(intValueNumber, new SKValues(aktJahr, zeitraum, dtr));

                                    // Example: 1105 with t1 balance −500 is negated to 500. The
                                    // 1105 row gets 500, rows 11 and 1 each gain 500, and
                                    // summeActivoAJ gains 500. Both parents must already be in
                                    // this dictionary or the indexer throws; the text sort
                                    // guarantees they come first.
                                    if (stringValue.Length == 4)
                                    {
                                        int tempInt = Convert.ToInt32(stringValue.Substring(0, 1));

                                        dictActivoCoriente[tempInt].Datensatz[dcVergleich] =
                                        Convert.ToDecimal(dictActivoCoriente[tempInt].Datensatz[dcVergleich]) + aktJahr;

                                        dictActivoCoriente[tempInt].Datensatz[dcZeitraum] =
                                        Convert.ToDecimal(dictActivoCoriente[tempInt].Datensatz[dcZeitraum]) + zeitraum;

                                        tempInt = Convert.ToInt32(stringValue.Substring(0, 2));

                                        dictActivoCoriente[tempInt].Datensatz[dcVergleich] =
                                        Convert.ToDecimal(dictActivoCoriente[tempInt].Datensatz[dcVergleich]) + aktJahr;

                                        dictActivoCoriente[tempInt].Datensatz[dcZeitraum] =
                                        Convert.ToDecimal(dictActivoCoriente[tempInt].Datensatz[dcZeitraum]) + zeitraum;
                                    }
                                }

                                else
                                {
                                    // A duplicate number only adds to its own row; its parents are
                                    // not updated again.
                                    dictActivoCoriente[intValueNumber].Datensatz[dcVergleich] =
                                    Convert.ToDecimal(dictActivoCoriente[intValueNumber].Datensatz[dcVergleich]) + aktJahr;

                                    dictActivoCoriente[intValueNumber].Datensatz[dcZeitraum] =
                                    Convert.ToDecimal(dictActivoCoriente[intValueNumber].Datensatz[dcZeitraum]) + zeitraum;
                                }
                            }

                            // Non-current assets. Outside SKR98, group 12 includes position 1295,
                            // which is treated separately below.
                            if ((skr98eingestellt && ((stringValue.Length == 1 && stringValue == "1")
                            || ((stringValue.Length == 2 || stringValue.Length == 4) && (stringValue.Substring(0, 2) == "12"
                            || stringValue.Substring(0, 2) == "16" || stringValue.Substring(0, 2) == "19"))))
                            || (!skr98eingestellt && ((stringValue.Length == 1 && stringValue == "1")
                                || ((stringValue.Length == 2 || stringValue.Length == 4) && (stringValue.Substring(0, 2) == "12"
                                                                                            || stringValue.Substring(0, 2) == "18" 
                                                                                            || stringValue.Substring(0, 2) == "19"
                                                                                            || stringValue.Substring(0, 2) == "15" 
                                                                                            || stringValue.Substring(0, 2) == "16")))))
                            {
                                if (dictActivoNoCoriente.TryGetValue(intValueNumber, out tempSKV) == false)
                                {
                                    string tempString = NumberCleaner(ZDT.GetString(3));

                                    if (tempString == "ACTIVOS")
                                    {
                                        tempString = "ACTIVOS NO CORRIENTES";
                                    }

                                    // Outside SKR98, 1295 is not given a fresh row or dictionary
                                    // entry. Its values go into the reserved row, which is
                                    // attached once 19 is read.
                                    if (!skr98eingestellt && stringValue == "1295")
                                    {
                                        newDataRowPatrimonio[dcVergleich] = aktJahr;
                                        newDataRowPatrimonio[dcZeitraum] = zeitraum;
                                        newDataRowPatrimonio[this.dcTyp] = 2;
                                        newDataRowPatrimonio[this.dcNummer] = ZDT.GetInt32(2);
                                        newDataRowPatrimonio[this.dcBezeichnung] = tempString; 
                                    }
                                    else
                                    {
                                        dtr = dt.NewRow();
                                        // Position 19's row gets its own balance plus the carried
                                        // 1295 amounts. Example: 19 at 0 and 1295 at 300 gives row
                                        // 19 a value of 300.
                                        if (!skr98eingestellt && stringValue == "19")
                                        {
                                            aktJahr = aktJahr + subPatrimonioAJ;
                                            zeitraum = zeitraum + subPatrimonioZ;
                                        }
                                        dtr[dcVergleich] = aktJahr;
                                        dtr[dcZeitraum] = zeitraum;
                                        dtr[this.dcTyp] = 2;
                                        dtr[this.dcNummer] = ZDT.GetInt32(2);
                                        dtr[this.dcBezeichnung] = tempString;

                                        if (!skr98eingestellt && stringValue == "19")
                                        {
                                            // Key 1295 is inserted straight after 19, so its row
                                            // is listed under group 19 instead of under 12.
                                            dictActivoNoCoriente.Add(intValueNumber, new SKValues(aktJahr, zeitraum, dtr));
                                            dictActivoNoCoriente.Add(1295, new SKValues(aktJahr, zeitraum, newDataRowPatrimonio));
                                        }
                                        else dictActivoNoCoriente.Add(intValueNumber, new SKValues(aktJahr, zeitraum, dtr));
                                    }

                                    // Outside SKR98, 19's values now include 1295, which already
                                    // entered the sum when 1295 was read. Position 19 is therefore
                                    // left out of summeActivo, along with its own raw balance.
                                    if (skr98eingestellt || stringValue != "19")
                                    {
                                        summeActivoAJ = summeActivoAJ + aktJahr;
                                        summeActivoZ = summeActivoZ + zeitraum;
                                    }


                                    // Four-digit positions roll into class 1 and their two-digit
                                    // group. For 1295 outside SKR98, the group share goes to 19
                                    // through subPatrimonio instead of to 12.
                                    if (stringValue.Length == 4)
                                    {
                                        int tempInt = Convert.ToInt32(stringValue.Substring(0, 1));

                                        dictActivoNoCoriente[tempInt].Datensatz[dcVergleich] =
                                        Convert.ToDecimal(dictActivoNoCoriente[tempInt].Datensatz[dcVergleich]) + aktJahr;

                                        dictActivoNoCoriente[tempInt].Datensatz[dcZeitraum] =
                                        Convert.ToDecimal(dictActivoNoCoriente[tempInt].Datensatz[dcZeitraum]) + zeitraum;

                                        if (!skr98eingestellt && stringValue == "1295")
                                        {
                                            subPatrimonioAJ = aktJahr;
                                            subPatrimonioZ = zeitraum;
                                        }
                                        else
                                        {
                                            tempInt = Convert.ToInt32(stringValue.Substring(0, 2));

                                            dictActivoNoCoriente[tempInt].Datensatz[dcVergleich] =
                                            Convert.ToDecimal(dictActivoNoCoriente[tempInt].Datensatz[dcVergleich]) + aktJahr;

                                            dictActivoNoCoriente[tempInt].Datensatz[dcZeitraum] =
                                            Convert.ToDecimal(dictActivoNoCoriente[tempInt].Datensatz[dcZeitraum]) + zeitraum;
                                        }
                                    }
                                }

                                else
                                {
                                    dictActivoNoCoriente[intValueNumber].Datensatz[dcVergleich] =
                                    Convert.ToDecimal(dictActivoNoCoriente[intValueNumber].Datensatz[dcVergleich]) + aktJahr;

                                    dictActivoNoCoriente[intValueNumber].Datensatz[dcZeitraum] =
                                    Convert.ToDecimal(dictActivoNoCoriente[intValueNumber].Datensatz[dcZeitraum]) + zeitraum;
                                }
                            }

                            // Class 2 and the listed groups go to current liabilities. As
                            // credit-minus-debit balances they are not negated.
                            if ((skr98eingestellt && ((stringValue.Length == 1 && stringValue == "2")
                            || ((stringValue.Length == 2 || stringValue.Length == 4) && (stringValue.Substring(0, 2) == "23"
                            || stringValue.Substring(0, 2) == "24" || stringValue.Substring(0, 2) == "25" || stringValue.Substring(0, 2) == "29"))))
                            || (!skr98eingestellt && ((stringValue.Length == 1 && stringValue == "2")
                                || ((stringValue.Length == 2 || stringValue.Length == 4) && (stringValue.Substring(0, 2) == "21"
                                                                                            || stringValue.Substring(0, 2) == "22"
                                                                                            || stringValue.Substring(0, 2) == "23"
                                                                                            || stringValue.Substring(0, 2) == "24"
                                                                                            || stringValue.Substring(0, 2) == "25"
                                                                                            || stringValue.Substring(0, 2) == "26" 
                                                                                            || stringValue.Substring(0, 2) == "28")))))
                            {
                                if (dictPasivoCoriente.TryGetValue(intValueNumber, out tempSKV) == false)
                                {
                                    dtr = dt.NewRow();
                                    dtr[dcVergleich] = aktJahr;
                                    dtr[dcZeitraum] = zeitraum;
                                    // Liability rows feed both the liability total and the
                                    // combined liabilities-and-equity total.
                                    summePasivoUndPatriAJ = summePasivoUndPatriAJ + aktJahr;
                                    summePasivoUndPatriZ = summePasivoUndPatriZ + zeitraum;
                                    summePasivoAJ = summePasivoAJ + aktJahr;
                                    summePasivoZ = summePasivoZ + zeitraum;
                                    dtr[this.dcTyp] = 2;
                                    dtr[this.dcNummer] = ZDT.GetInt32(2);
                                    string tempString = NumberCleaner(ZDT.GetString(3));

                                    if (tempString == "PASIVOS")
                                    {
                                        tempString = "PASIVOS CORRIENTES";
                                    }
                                    dtr[this.dcBezeichnung] = tempString;
                                    dictPasivoCoriente.Add(intValueNumber, new SKValues(aktJahr, zeitraum, dtr));

                                    if (stringValue.Length == 4)
                                    {
                                        int tempInt = Convert.ToInt32(stringValue.Substring(0, 1));

                                        dictPasivoCoriente[tempInt].Datensatz[dcVergleich] =
                                        Convert.ToDecimal(dictPasivoCoriente[tempInt].Datensatz[dcVergleich]) + aktJahr;

                                        dictPasivoCoriente[tempInt].Datensatz[dcZeitraum] =
                                        Convert.ToDecimal(dictPasivoCoriente[tempInt].Datensatz[dcZeitraum]) + zeitraum;

                                        tempInt = Convert.ToInt32(stringValue.Substring(0, 2));

                                        dictPasivoCoriente[tempInt].Datensatz[dcVergleich] =
                                        Convert.ToDecimal(dictPasivoCoriente[tempInt].Datensatz[dcVergleich]) + aktJahr;

                                        dictPasivoCoriente[tempInt].Datensatz[dcZeitraum] =
                                        Convert.ToDecimal(dictPasivoCoriente[tempInt].Datensatz[dcZeitraum]) + zeitraum;
                                    }
                                }

                                else
                                {
                                    dictPasivoCoriente[intValueNumber].Datensatz[dcVergleich] =
                                    Convert.ToDecimal(dictPasivoCoriente[intValueNumber].Datensatz[dcVergleich]) + aktJahr;

                                    dictPasivoCoriente[intValueNumber].Datensatz[dcZeitraum] =
                                    Convert.ToDecimal(dictPasivoCoriente[intValueNumber].Datensatz[dcZeitraum]) + zeitraum;
                                }
                            }

                            // Outside SKR98, only group 21 and class 2 are non-current. Both also
                            // appear in the current list, so they get a row in each section.
                            if ((skr98eingestellt && ((stringValue.Length == 1 && stringValue == "2")
                            || ((stringValue.Length == 2 || stringValue.Length == 4) && (stringValue.Substring(0, 2) == "23"
                            || stringValue.Substring(0, 2) == "25" || stringValue.Substring(0, 2) == "27" || stringValue.Substring(0, 2) == "29"))))
                            || (!skr98eingestellt && ((stringValue.Length == 1 && stringValue == "2")
                                || ((stringValue.Length == 2 || stringValue.Length == 4) && (stringValue.Substring(0, 2) == "21")))))
                            {
                                if (dictPasivoNoCoriente.TryGetValue(intValueNumber, out tempSKV) == false)
                                {
                                    dtr = dt.NewRow();
                                    dtr[dcVergleich] = aktJahr;
                                    dtr[dcZeitraum] = zeitraum;
                                    summePasivoUndPatriAJ = summePasivoUndPatriAJ + aktJahr;
                                    summePasivoUndPatriZ = summePasivoUndPatriZ + zeitraum;
                                    summePasivoAJ = summePasivoAJ + aktJahr;
                                    summePasivoZ = summePasivoZ + zeitraum;
                                    dtr[this.dcTyp] = 2;
                                    dtr[this.dcNummer] = ZDT.GetInt32(2);
                                    string tempString = NumberCleaner(ZDT.GetString(3));

                                    if (tempString == "PASIVOS")
                                    {
                                        tempString = "PASIVOS NO CORRIENTES";
                                    }
                                    dtr[this.dcBezeichnung] = tempString;
                                    dictPasivoNoCoriente.Add(intValueNumber, new SKValues(aktJahr, zeitraum, dtr));

                                    if (stringValue.Length == 4)
                                    {
                                        int tempInt = Convert.ToInt32(stringValue.Substring(0, 1));

                                        dictPasivoNoCoriente[tempInt].Datensatz[dcVergleich] =
                                        Convert.ToDecimal(dictPasivoNoCoriente[tempInt].Datensatz[dcVergleich]) + aktJahr;

                                        dictPasivoNoCoriente[tempInt].Datensatz[dcZeitraum] =
                                        Convert.ToDecimal(dictPasivoNoCoriente[tempInt].Datensatz[dcZeitraum]) + zeitraum;

                                        tempInt = Convert.ToInt32(stringValue.Substring(0, 2));

                                        dictPasivoNoCoriente[tempInt].Datensatz[dcVergleich] =
                                        Convert.ToDecimal(dictPasivoNoCoriente[tempInt].Datensatz[dcVergleich]) + aktJahr;

                                        dictPasivoNoCoriente[tempInt].Datensatz[dcZeitraum] =
                                        Convert.ToDecimal(dictPasivoNoCoriente[tempInt].Datensatz[dcZeitraum]) + zeitraum;
                                    }
                                }

                                else
                                {
                                    dictPasivoNoCoriente[intValueNumber].Datensatz[dcVergleich] =
                                    Convert.ToDecimal(dictPasivoNoCoriente[intValueNumber].Datensatz[dcVergleich]) + aktJahr;

                                    dictPasivoNoCoriente[intValueNumber].Datensatz[dcZeitraum] =
                                    Convert.ToDecimal(dictPasivoNoCoriente[intValueNumber].Datensatz[dcZeitraum]) + zeitraum;
                                }
                            }

                        }

                        // Equity is collected in both modes. With finanzlage set, the query
                        // returns only GruppeID0 3 rows, so this is the only block that fills
                        // anything.
                        if ((skr98eingestellt && ((stringValue.Length == 1 && stringValue == "3")
                            || ((stringValue.Length == 2 || stringValue.Length == 4) && stringValue.Substring(0, 2) == "32"))) 
                            || (!skr98eingestellt && ((stringValue.Length == 1 && stringValue == "3")
                                || ((stringValue.Length == 2 || stringValue.Length == 4) && (stringValue.Substring(0, 2) == "31"
                                                                                            || stringValue.Substring(0, 2) == "33"
                                                                                            || stringValue.Substring(0, 2) == "35"
                                                                                            || stringValue.Substring(0, 2) == "36"
                                                                                            || stringValue.Substring(0, 2) == "37"
                                                                                            || stringValue.Substring(0, 2) == "39")))))
                        {
                            if (dictPatrimonio.TryGetValue(intValueNumber, out tempSKV) == false)
                            {
                                dtr = dt.NewRow();
                                dtr[dcVergleich] = aktJahr;
                                dtr[dcZeitraum] = zeitraum;
                                // In the equity-only report there is no combined total, so the sum
                                // is left untouched.
                                if (finanzlage == false)
                                {
                                    summePasivoUndPatriAJ = summePasivoUndPatriAJ + aktJahr;
                                    summePasivoUndPatriZ = summePasivoUndPatriZ + zeitraum;
                                }
                                dtr[this.dcTyp] = 2;
                                dtr[this.dcNummer] = ZDT.GetInt32(2);
                                string tempString = NumberCleaner(ZDT.GetString(3));
                                dtr[this.dcBezeichnung] = tempString;
                                dictPatrimonio.Add(intValueNumber, new SKValues(aktJahr, zeitraum, dtr));

                                if (stringValue.Length == 4)
                                {
                                    int tempInt = Convert.ToInt32(stringValue.Substring(0, 1));

                                    dictPatrimonio[tempInt].Datensatz[dcVergleich] =
                                    Convert.ToDecimal(dictPatrimonio[tempInt].Datensatz[dcVergleich]) + aktJahr;

                                    dictPatrimonio[tempInt].Datensatz[dcZeitraum] =
                                    Convert.ToDecimal(dictPatrimonio[tempInt].Datensatz[dcZeitraum]) + zeitraum;

                                    tempInt = Convert.ToInt32(stringValue.Substring(0, 2));

                                    dictPatrimonio[tempInt].Datensatz[dcVergleich] =
                                    Convert.ToDecimal(dictPatrimonio[tempInt].Datensatz[dcVergleich]) + aktJahr;

                                    dictPatrimonio[tempInt].Datensatz[dcZeitraum] =
                                    Convert.ToDecimal(dictPatrimonio[tempInt].Datensatz[dcZeitraum]) + zeitraum;
                                }

                            }

                            else
                            {
                                dictPatrimonio[intValueNumber].Datensatz[dcVergleich] =
                                Convert.ToDecimal(dictPatrimonio[intValueNumber].Datensatz[dcVergleich]) + aktJahr;

                                dictPatrimonio[intValueNumber].Datensatz[dcZeitraum] =
                                Convert.ToDecimal(dictPatrimonio[intValueNumber].Datensatz[dcZeitraum]) + zeitraum;
                            }
                        }
                    }

                    ZDT.Next();
                }
            }

            // add GuV to Patrimonio
            if (skr98eingestellt)
            {
                // Adds the GuV totals to class 3's row. This needs position 3 to have been read,
                // which the header rule in the loop ensures whenever the chart contains it.
                dictPatrimonio[3].Datensatz[dcVergleich] =
                                Convert.ToDecimal(dictPatrimonio[3].Datensatz[dcVergleich]) + GuV_Kolu.GesamtsummeAJ;

                dictPatrimonio[3].Datensatz[dcZeitraum] =
                Convert.ToDecimal(dictPatrimonio[3].Datensatz[dcZeitraum]) + GuV_Kolu.GesamtsummeZ;

                // An extra equity row with the fixed number 4444 shows the GuV result on its own
                // line. Its Typ becomes 4 from the digit count later.
                dtr = dt.NewRow();
                dtr[dcVergleich] = GuV_Kolu.GesamtsummeAJ;
                dtr[dcZeitraum] = GuV_Kolu.GesamtsummeZ;

                if (finanzlage == false)
                {
                    summePasivoUndPatriAJ = summePasivoUndPatriAJ + GuV_Kolu.GesamtsummeAJ;
                    summePasivoUndPatriZ = summePasivoUndPatriZ + GuV_Kolu.GesamtsummeZ;
                }

                if (skr98eingestellt)
                {
                    dtr[this.dcTyp] = 4;
                    dtr[this.dcNummer] = 4444;
                    dtr[this.dcBezeichnung] = "Ganancias acumuladas";
                    dictPatrimonio.Add(4444, new SKValues(GuV_Kolu.GesamtsummeAJ, GuV_Kolu.GesamtsummeZ, dtr));
                }

            }

            // Pruning runs after the roll-up and the GuV step, so a group counts as empty only
            // when its accumulated totals are zero.
            LöscheLeerePositionen();

        }

        /// <summary>
        /// Runs once per instance, from the constructor. Adding dt and its columns a second time
        /// would throw, because both already belong to their collections. It writes the sections in
        /// order: current assets, non-current assets, TOTAL ACTIVOS, spacer, current liabilities,
        /// non-current liabilities, TOTAL PASIVOS, spacer, equity, and the combined total.
        /// </summary>
        public void GetResultDataSet()
        {
            // Must come before Collector, whose SQL reads the chart ID and fiscal year from
            // fibuParam.
            fibuParam = FiBuParameter.GetFibuParameter();

            this.DS.Tables.Add(dt);
            this.dt.Columns.Add(this.dcTyp);
            this.dt.Columns.Add(this.dcNummer);
            this.dt.Columns.Add(this.dcBezeichnung);
            this.dt.Columns.Add(this.dcVergleich);
            this.dt.Columns.Add(this.dcZeitraum);

            var database = DbConnection.Current;

            dt.Rows.Clear();

            dictActivoCoriente.Clear();
            dictActivoNoCoriente.Clear();
            dictPasivoCoriente.Clear();
            dictPasivoNoCoriente.Clear();
            dictPatrimonio.Clear();



            // The query result feeds FillDataRow, which fills the dictionaries and sum fields read
            // below.
            ZephirDataTable ZDT = Collector();

            FillDataRow(ZDT);

            DataRow newDataRow;
            string intString;
            string stringValue = "";
            SKValues tempSKV;

            // Asset and liability rows, their totals and the spacers are written only for the full
            // balance sheet.
            if (!finanzlage)
            {
                foreach (int key in dictActivoCoriente.Keys)
                {
                    tempSKV = dictActivoCoriente[key];
                    intString = tempSKV.Datensatz[dcNummer].ToString();
                    // Typ becomes the digit count of Nummer, 1, 2 or 4, so a report can indent by
                    // level. Totals use 1 and spacers use 10.
                    tempSKV.Datensatz[dcTyp] = intString.Length;
                    // The rows were created with NewRow but not yet attached; adding them here
                    // places them in enumeration order. Each row object is added once, since a
                    // number in two sections has two distinct rows.
                    dt.Rows.Add(tempSKV.Datensatz);
                }

                foreach (int key in dictActivoNoCoriente.Keys)
                {
                    tempSKV = dictActivoNoCoriente[key];
                    intString = tempSKV.Datensatz[dcNummer].ToString();
                    tempSKV.Datensatz[dcTyp] = intString.Length;
                    dt.Rows.Add(tempSKV.Datensatz);
                }

                // Total rows carry Nummer 0 and Typ 1, so they are not mistaken for positions.
                newDataRow = dt.NewRow();
                newDataRow[dcVergleich] = summeActivoAJ;
                newDataRow[dcZeitraum] = summeActivoZ;
                newDataRow[dcTyp] = 1;
                newDataRow[dcNummer] = 0;
                stringValue = "TOTAL ACTIVOS";
                newDataRow[dcBezeichnung] = stringValue;
                tempSKV = new SKValues(summeActivoAJ, summeActivoZ, newDataRow);
                dt.Rows.Add(tempSKV.Datensatz);

                // An empty spacer row with Typ 10 and zero values separates assets from
                // liabilities.
                newDataRow = dt.NewRow();
                newDataRow[dcVergleich] = 0;
                newDataRow[dcZeitraum] = 0;
                newDataRow[dcTyp] = 10;
                newDataRow[dcNummer] = 0;
                newDataRow[dcBezeichnung] = "";
                tempSKV = new SKValues(0, 0, newDataRow);
                dt.Rows.Add(tempSKV.Datensatz);

                foreach (int key in dictPasivoCoriente.Keys)
                {
                    tempSKV = dictPasivoCoriente[key];
                    intString = tempSKV.Datensatz[dcNummer].ToString();
                    tempSKV.Datensatz[dcTyp] = intString.Length;
                    dt.Rows.Add(tempSKV.Datensatz);
                }

                foreach (int key in dictPasivoNoCoriente.Keys)
                {
                    tempSKV = dictPasivoNoCoriente[key];
                    intString = tempSKV.Datensatz[dcNummer].ToString();
                    tempSKV.Datensatz[dcTyp] = intString.Length;
                    dt.Rows.Add(tempSKV.Datensatz);
                }

                newDataRow = dt.NewRow();
                newDataRow[dcVergleich] = summePasivoAJ;
                newDataRow[dcZeitraum] = summePasivoZ;
                newDataRow[dcTyp] = 1;
                newDataRow[dcNummer] = 0;
                stringValue = "TOTAL PASIVOS";
                newDataRow[dcBezeichnung] = stringValue;
                tempSKV = new SKValues(summePasivoAJ, summePasivoZ, newDataRow);
                dt.Rows.Add(tempSKV.Datensatz);

                newDataRow = dt.NewRow();
                newDataRow[dcVergleich] = 0;
                newDataRow[dcZeitraum] = 0;
                newDataRow[dcTyp] = 10;
                newDataRow[dcNummer] = 0;
                newDataRow[dcBezeichnung] = "";
                tempSKV = new SKValues(0, 0, newDataRow);
                dt.Rows.Add(tempSKV.Datensatz);

            }


            // Equity rows are written in both modes, including 1295 and 4444 where present.
            foreach (int key in dictPatrimonio.Keys)
            {
                tempSKV = dictPatrimonio[key];
                intString = tempSKV.Datensatz[dcNummer].ToString();
                tempSKV.Datensatz[dcTyp] = intString.Length;
                dt.Rows.Add(tempSKV.Datensatz);
            }

            // The combined total appears only in the full balance sheet, matching the guarded sums
            // in FillDataRow.
            if (!finanzlage)
            {
                newDataRow = dt.NewRow();
                newDataRow[dcVergleich] = summePasivoUndPatriAJ;
                newDataRow[dcZeitraum] = summePasivoUndPatriZ;
                newDataRow[dcTyp] = 1;
                newDataRow[dcNummer] = 0;
                stringValue = "TOTAL PASIVOS  Y PATRIMONIO";
                newDataRow[dcBezeichnung] = stringValue;
                tempSKV = new SKValues(summePasivoUndPatriAJ, summePasivoUndPatriZ, newDataRow);
                dt.Rows.Add(tempSKV.Datensatz);
            }

        }

        /// <summary>
        /// With zero suppression, removes two-digit group entries whose accumulated values are zero
        /// in both columns. Class entries with one digit and position entries with four digits are
        /// kept.
        /// </summary>
        private void LöscheLeerePositionen()
        {
            // Keys are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws InvalidOperationException.
            List<int> liste = new List<int>();

            if (!finanzlage)
            {
                foreach (KeyValuePair<int, SKValues> kvp in dictActivoCoriente)
                {
                    // The values are compared after conversion to Int64, which rounds, so
                    // magnitudes up to one half count as zero.
                    if (leerPositionen == false && kvp.Value.Datensatz[dcNummer].ToString().Length == 2 && Convert.ToInt64(kvp.Value.Datensatz[dcVergleich]) == 0 && Convert.ToInt64(kvp.Value.Datensatz[dcZeitraum]) == 0)
                    {
                        liste.Add(kvp.Key);
                    }
                }

                for (int i = 0; i < liste.Count; i++)
                {
                    dictActivoCoriente.Remove(liste[i]);
                }

                // The list is cleared and reused for the next dictionary.
                liste.Clear();

                foreach (KeyValuePair<int, SKValues> kvp in dictActivoNoCoriente)
                {
                    if (leerPositionen == false && kvp.Value.Datensatz[dcNummer].ToString().Length == 2 && Convert.ToInt64(kvp.Value.Datensatz[dcVergleich]) == 0 && Convert.ToInt64(kvp.Value.Datensatz[dcZeitraum]) == 0)
                    {
                        liste.Add(kvp.Key);
                    }
                }

                for (int i = 0; i < liste.Count; i++)
                {
                    dictActivoNoCoriente.Remove(liste[i]);
                }

                liste.Clear();

                foreach (KeyValuePair<int, SKValues> kvp in dictPasivoCoriente)
                {
                    if (leerPositionen == false && kvp.Value.Datensatz[dcNummer].ToString().Length == 2 && Convert.ToInt64(kvp.Value.Datensatz[dcVergleich]) == 0 && Convert.ToInt64(kvp.Value.Datensatz[dcZeitraum]) == 0)
                    {
                        liste.Add(kvp.Key);
                    }
                }

                for (int i = 0; i < liste.Count; i++)
                {
                    dictPasivoCoriente.Remove(liste[i]);
                }

                liste.Clear();

                foreach (KeyValuePair<int, SKValues> kvp in dictPasivoNoCoriente)
                {
                    if (leerPositionen == false && kvp.Value.Datensatz[dcNummer].ToString().Length == 2 && Convert.ToInt64(kvp.Value.Datensatz[dcVergleich]) == 0 && Convert.ToInt64(kvp.Value.Datensatz[dcZeitraum]) == 0)
                    {
                        liste.Add(kvp.Key);
                    }
                }

                for (int i = 0; i < liste.Count; i++)
                {
                    dictPasivoNoCoriente.Remove(liste[i]);
                }

                liste.Clear();
            }

            // Equity is pruned in both modes, matching its presence in both reports.
            foreach (KeyValuePair<int, SKValues> kvp in dictPatrimonio)
            {
                if (leerPositionen == false && kvp.Value.Datensatz[dcNummer].ToString().Length == 2 && Convert.ToInt64(kvp.Value.Datensatz[dcVergleich]) == 0 && Convert.ToInt64(kvp.Value.Datensatz[dcZeitraum]) == 0)
                {
                    liste.Add(kvp.Key);
                }
            }

            for (int i = 0; i < liste.Count; i++)
            {
                dictPatrimonio.Remove(liste[i]);

            }

        }

        /// <summary>
        /// Removes a short parenthesised tag at either end of a description. Example: "(A) CAJA"
        /// becomes " CAJA", keeping the space.
        /// </summary>
        private string NumberCleaner(string Bezeichnung)
        {
            if (Bezeichnung.StartsWith("("))
            {
                // The leading tag is removed only if its closing parenthesis sits at index 1 to 3,
                // so at most four characters such as "(12)".
                int d = Bezeichnung.IndexOf(')');

                if (d > -1 && d < 4)
                {
                    Bezeichnung = Bezeichnung.Substring(d + 1);
                }
            }

            if (Bezeichnung.EndsWith(")"))
            {
                int d = Bezeichnung.LastIndexOf('(');

                // The trailing tag is removed only if its "(" is among the last four characters.
                // The cut at d − 1 also drops the character before it; for example, "CAJA (12)"
                // becomes "CAJA".
                if (d > -1 && d > (Bezeichnung.Length - 5))
                {
                    Bezeichnung = Bezeichnung.Substring(0, d - 1);
                }
            }

            return Bezeichnung;
        }

        /// <summary>
        /// Pairs a position's initial balances with its DataRow. All later additions and all output
        /// go through the DataRow.
        /// </summary>
        private class SKValues
        {
            public decimal WertAktJahr, WertZeitraum;
            /// <summary>
            /// The row that FillDataRow accumulates into and GetResultDataSet appends to dt.
            /// </summary>
            public DataRow Datensatz;

            public SKValues(decimal AktJahr, decimal Zeitraum, DataRow DR)
            {
                this.WertAktJahr = AktJahr;
                this.WertZeitraum = Zeitraum;
                this.Datensatz = DR;
            }
        }


    }
}
