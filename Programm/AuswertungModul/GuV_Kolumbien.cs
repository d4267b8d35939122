/*
 * Builds an income statement from bilanzaufbau positions of groups 4 to 7 into the table
 * "Auswertung" of DS, with one column for each of two booking ranges. Each constructor stores its
 * selection and calls GetResultDataSet. Collector totals haben minus soll per position into the
 * temporary tables t1 and t2 and joins them. FillDataRow turns each position into a DataRow kept
 * in dictSK and rolls four-digit positions up into their parents. GetResultDataSet then walks one
 * of two fixed layouts, chosen by the SKR98 flag, to add rows, section subtotals and a final total
 * to the table in layout order, leaving the totals in the public Summe and Gesamtsumme fields.
 */
namespace AuswertungModul
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using DatabaseLibrary;
    using DatabaseLibrary.Base;
    using FiBuModul;
    using FiBuModul.Base;
    using FiBuModul.Buchungsperiode;
    using FiBuModul.FiBuEinrichtung;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Globalization;

    /// <summary>
    /// Holds one evaluation: the selection fields set by a constructor, the working dictionary
    /// dictSK, the fixed layouts and the result table.
    /// </summary>
    public class GuV_Kolumbien
    {
        /// <summary>
        /// Format string that takes the temporary table name as {0}; Collector uses it to drop t1
        /// and t2 both before building them and after the final join.
        /// </summary>
        private string query1 = "DROP TEMPORARY TABLE IF EXISTS {0}";
        /// <summary>
        /// Collector fills these with the CREATE TEMPORARY TABLE statements for t1 (query2) and t2
        /// (query3).
        /// </summary>
        private string query2 = "";
        private string query3 = "";
        /// <summary>
        /// Pairs a position's DataRow with the values it was created with; the roll-ups in
        /// FillDataRow and the sign changes in GetResultDataSet change the row's AktJahr and
        /// VorJahr cells, not WertAktJahr and WertZeitraum.
        /// </summary>
        private class SKValues
        {
            public decimal WertAktJahr;
            public decimal WertZeitraum;
            public System.Data.DataRow Datensatz;

            public SKValues(decimal AktJahr, decimal Zeitraum, System.Data.DataRow DR)
            {
                this.WertAktJahr = AktJahr;
                this.WertZeitraum = Zeitraum;
                this.Datensatz = DR;
            }
        }

        /// <summary>
        /// Key and Nummer of a second class-4 row in the SKR98 layout: key 4 collects groups 42 and
        /// 43, while this entry collects group 48. Its label is looked up under Nummer 4.
        /// </summary>
        private static int negativeVier = -4;

        private BuchungPeriode periode;
        private GeschaeftsJahr jahrausgewählt;
        private AuswertungsBereich bereich;
        private FiBuParameter fibuParam;
        private bool einfacheAuswertung;
        private bool leerPositionen;
        private bool skr98eingestellt;
        /// <summary>
        /// Maps a bilanzaufbau Nummer, or negativeVier, to its row. The rows come from dt.NewRow
        /// but are attached to dt only when the layout adds them, so a position missing from the
        /// layout never shows up in the result.
        /// </summary>
        private Dictionary<int, SKValues> dictSK = new Dictionary<int, SKValues>();
        /// <summary>
        /// Holds the single table Auswertung; its row order is the order in which GetResultDataSet
        /// adds the rows.
        /// </summary>
        public DataSet DS = new DataSet();
        private DataTable dt = new DataTable("Auswertung");
        /// <summary>
        /// Holds Auswertung.PositionsTyp values cast to int: Ergebnis for position rows, Linie for
        /// subtotal and total rows.
        /// </summary>
        private DataColumn dcTyp = new DataColumn("Typ", typeof(int));
        private DataColumn dcNummer = new DataColumn("Nummer", typeof(int));
        private DataColumn dcBezeichnung = new DataColumn("Bezeichnung", typeof(string));
        /// <summary>
        /// The column named AktJahr receives the t1 totals from Collector and the column named
        /// VorJahr receives the t2 totals.
        /// </summary>
        private DataColumn dcVergleich = new DataColumn("AktJahr", typeof(decimal));
        private DataColumn dcZeitraum = new DataColumn("VorJahr", typeof(decimal));

        /// <summary>
        /// Labels for the one-element entries of the SKR97 layout, indexed by that element; index 1
        /// labels the final total row.
        /// </summary>
        private List<string> liBWA_KolumbienSKR97 = new List<string> { "", "Utilidad o pérdida del ejercicio" };
        /// <summary>
        /// Indexed by the single element of a summary entry in liliBWA_KolumbienSKR98: 1 to 3 label
        /// the three section subtotals and 4 labels the final total.
        /// </summary>
        private List<string> liBWA_KolumbienSKR98 = new List<string> { 
                    "",
                    "GANANCIA BRUTA EN VENTA", 
                    "RESULTADO OPERACIONAL", 
                    "GANANCIA ANTES DE IMPUESTOS", 
                    "Ganancia del período" 
        };

        /// <summary>
        /// Read in order. In an entry of several numbers, the first number is a sign flag: 1 keeps
        /// the signs and -1 negates the four-digit rows. A one- or two-digit number adds that group
        /// row, and a four-digit number n adds every stored position from n to n+99. The lone {1}
        /// adds the total row.
        /// </summary>
        private List<List<int>> liliBWA_KolumbienSKR97 = new List<List<int>> { 
                    new List<int>{1, 4, 41, 4100},
                    new List<int>{-1, 6, 61, 6100},
                    new List<int>{-1, 62, 6200},
                    new List<int>{1, 42, 4200},
                    new List<int>{-1,5, 51, 5100},
                    new List<int>{-1, 52, 5200},
                    new List<int>{-1, 53, 5300},
                    new List<int>{-1, 7, 71, 7100},
                    new List<int>{-1, 72, 7200},
                    new List<int>{-1, 73, 7300},
                    new List<int>{-1, 74, 7400},
                    new List<int>{-1, 54, 5400},
                    new List<int>{1}
        };

        /// <summary>
        /// Uses the same encoding as the SKR97 layout. The single entries 1, 2 and 3 each add the
        /// subtotal of the section above them and also add it into the running total, and {4} adds
        /// the final total. The entry that starts {1, negativeVier} shows class 4 a second time,
        /// ahead of group 48.
        /// </summary>
        private List<List<int>> liliBWA_KolumbienSKR98 = new List<List<int>> { 
                    //ganancia bruta en venta
                    new List<int>{1, 4, 42, 4200},
                    new List<int>{-1, 62, 6200},
                    new List<int>{1, 43, 4300},
                    new List<int>{-1, 63, 6300},

                    //resultado operacional
                    new List<int>{1},
                    new List<int>{1, negativeVier, 48, 4800},
                    new List<int>{-1, 5, 51, 5100},
                    new List<int>{-1, 52, 5200},
                    new List<int>{-1, 53, 5300},
                    new List<int>{-1, 54, 5400},
                    new List<int>{-1, 58, 5800},
                    new List<int>{-1, 59, 5900},
                    new List<int>{2},

                    //ganancia antes de impuestos
                    new List<int>{-1, 7, 71, 7100},
                    new List<int>{-1, 74, 7400},
                    new List<int>{-1, 75, 7500},
                    new List<int>{-1, 76, 7600},
                    new List<int>{-1, 79, 7900},
                    new List<int>{3},

                    new List<int> { 4 }
        };

        /// <summary>
        /// Section totals built while the SKR98 layout is walked: Gana from groups 42, 62, 43 and
        /// 63; NettoEinnahmen from 48, 51, 52, 53, 54, 58 and 59; GanaImpuestos from 71, 74, 75, 76
        /// and 79. AJ holds the t1 value and Z the t2 value.
        /// </summary>
        public decimal SummeGanaAJ, SummeGanaZ;
        public decimal SummeNettoEinnahmenAJ, SummeNettoEinnahmenZ;
        public decimal SummeGanaImpuestosAJ, SummeGanaImpuestosZ;
        /// <summary>
        /// In SKR98 this is the sum of the three section totals. In SKR97 it is the sum of every
        /// two-digit group in the layout.
        /// </summary>
        public decimal GesamtsummeAJ, GesamtsummeZ;

        /// <summary>
        /// A value of 0 or more selects the year variant in Collector; the default -1 selects the
        /// range variant used by the second constructor.
        /// </summary>
        public int Aktjahr = -1;

        private int periodeBis;
        private int periodeVon;
        private int periodeBisVergleich;
        private int periodeVonVergleich;

        /// <summary>
        /// Year variant. t1 totals all periods with Jahr equal to AktJahr. t2 totals Periode, the
        /// business year AusgewähltesJahr or the period range, in that order of preference. The
        /// evaluation runs here, so DS and the sums are filled when construction returns.
        /// </summary>
        public GuV_Kolumbien(int AktJahr, BuchungPeriode Periode, GeschaeftsJahr AusgewähltesJahr, int PeriodeVon, int PeriodeBis, bool NullwerteUnterdrücken, bool SKR98Eingestellt)
        {
            Aktjahr = AktJahr;
            periode = Periode;
            jahrausgewählt = AusgewähltesJahr;
            periodeVon = PeriodeVon;
            periodeBis = PeriodeBis;
            // True keeps positions whose values are zero.
            leerPositionen = !NullwerteUnterdrücken;
            skr98eingestellt = SKR98Eingestellt;
            GetResultDataSet();
        }

        /// <summary>
        /// Range variant, with Aktjahr left at -1. t1 totals the year of the financial year end
        /// when EinfacheAuswertung is set, and the comparison period range otherwise. t2 totals
        /// PeriodeVon to PeriodeBis, and Bereich limits both tables to journal or batch bookings.
        /// </summary>
        public GuV_Kolumbien(bool EinfacheAuswertung, int PeriodeVon, int PeriodeBis, int PeriodeVonVergleich, int PeriodeBisVergleich, AuswertungsBereich Bereich, bool NullwerteUnterdrücken, bool SKR98Eingestellt)
        {
            einfacheAuswertung = EinfacheAuswertung;
            bereich = Bereich;
            periodeVon = PeriodeVon;
            periodeBis = PeriodeBis;
            periodeVonVergleich = PeriodeVonVergleich;
            periodeBisVergleich = PeriodeBisVergleich;
            leerPositionen = !NullwerteUnterdrücken;
            skr98eingestellt = SKR98Eingestellt;
            GetResultDataSet();
        }

        /// <summary>
        /// Returns one row per position of groups 4 to 7 in the current chart, holding the t1
        /// total, the t2 total, Nummer and the upper-case label. The totals are haben minus soll,
        /// so credit balances come out positive. Only accounts with bSperre 0 and eKontoArtKonto 0
        /// count. A booking whose account is linked to several positions through Bilanz1 to Bilanz4
        /// counts once in each of them.
        /// </summary>
        private ZephirDataTable Collector()
        {
            DbConnection pDB = DbConnection.Current;
            ZephirDataTable pZDT = null;
            // Dropping first lets the CREATE statements below succeed even when tables of these
            // names are still left on this connection.
            pDB.nonquery(string.Format(query1, "t1"), new Parameter[0]);
            pDB.nonquery(string.Format(query1, "t2"), new Parameter[0]);
            bool jahrVariante = Aktjahr >= 0;

            if (Aktjahr >= 0)
            {
                // In the year variant no eStapelKennzeichen filter is added, so every booking of
                // the year counts.
                query2 = "CREATE TEMPORARY TABLE t1 "
                    + "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer "
                    + "FROM buchungsvorgang bv "
                    + "JOIN buchung b ON bv.BuchungID=b.BuchungID "
                    + "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID "
                    + "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 "
                    + "JOIN bilanzaufbau ba ON ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) "
                    + "WHERE s.SKRNummer=" + fibuParam.SKR.ID + " AND ba.SKRNummer=" + fibuParam.SKR.ID + " AND bp.Jahr=" + Aktjahr + " AND ba.GruppeID0 BETWEEN 4 AND 7 "
                    + "GROUP BY ba.Nummer";
            }
            else
            {
                // The range variant needs a t1 source. EinfacheAuswertung takes a whole year;
                // otherwise both comparison period IDs must be valid, or the evaluation stops with
                // a translated ApplicationException.
                if (einfacheAuswertung)
                {
                    // In the range variant Aktjahr is overwritten here. The later test reads the
                    // variant captured before this, so t2 is still built by the range branch.
                    Aktjahr = fibuParam.DateEndeJahr.Year;
                    query2 = "CREATE TEMPORARY TABLE t1 "
                        + "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer "
                        + "FROM buchungsvorgang bv "
                        + "JOIN buchung b ON bv.BuchungID=b.BuchungID "
                        + "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID "
                        + "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 "
                        + "JOIN bilanzaufbau ba ON ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) "
                        + "WHERE s.SKRNummer=" + fibuParam.SKR.ID + " AND ba.SKRNummer=" + fibuParam.SKR.ID + " AND bp.Jahr=" + Aktjahr + " AND ba.GruppeID0 BETWEEN 4 AND 7";
                }
                else if (DatensatzToolkit.IsValidID(periodeVonVergleich) && DatensatzToolkit.IsValidID(periodeBisVergleich))
                {
                    // PeriodeID bounds are inclusive and compared as numbers, so the range relies
                    // on period IDs rising in time order.
                    query2 = "CREATE TEMPORARY TABLE t1 "
                        + "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer "
                        + "FROM buchungsvorgang bv "
                        + "JOIN buchung b ON bv.BuchungID=b.BuchungID "
                        + "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID "
                        + "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 "
                        + "JOIN bilanzaufbau ba ON ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) "
                        + "WHERE s.SKRNummer=" + fibuParam.SKR.ID + " AND ba.SKRNummer=" + fibuParam.SKR.ID + " AND bp.PeriodeID >=" + periodeVonVergleich + " AND bp.PeriodeID <=" + periodeBisVergleich + " AND ba.GruppeID0 BETWEEN 4 AND 7";
                }
                else
                {
                    throw new ApplicationException(Sprachtools.Translate("Bitte wählen Sie einen gültigen Zeitraum aus"));
                }

                // The filter goes in before the GROUP BY that is appended below, since a condition
                // after GROUP BY would not be valid SQL. Journal keeps eStapelKennzeichen 1,
                // Stapel keeps 0, and any other Bereich adds no filter.
                if (bereich == AuswertungsBereich.Journal)
                {
                    query2 += " AND b.eStapelKennzeichen = 1";
                }

                else if (bereich == AuswertungsBereich.Stapel)
                {
                    query2 += " AND b.eStapelKennzeichen = 0";
                }
                else
                {
                    query2 = query2 ?? "";
                }

                query2 += " GROUP BY ba.Nummer";
            }

            pDB.nonquery(query2, new Parameter[0]);

            // In the year variant t2 prefers a single period, then a business year, then a period
            // range; when none of them is set, the evaluation stops.
            if (jahrVariante)
            {
                if (periode != null)
                {
                    query3 = "CREATE TEMPORARY TABLE t2 "
                        + "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer "
                        + "FROM buchungsvorgang bv "
                        + "JOIN buchung b ON bv.BuchungID=b.BuchungID "
                        + "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID "
                        + "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 "
                        + "JOIN bilanzaufbau ba ON ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) "
                        + "WHERE s.SKRNummer=" + fibuParam.SKR.ID + " AND ba.SKRNummer=" + fibuParam.SKR.ID + " AND bp.PeriodeID=" + periode.ID + " AND ba.GruppeID0 BETWEEN 4 AND 7 "
                        + "GROUP BY ba.Nummer";
                }
                else if (jahrausgewählt != null)
                {
                    // A business year can span two calendar years. The condition therefore takes
                    // the start year from its start month on, or the end year up to its end month.
                    // For example, start year Y month 7 and end year Y+1 month 6 give (Jahr=Y AND
                    // Monat>=7 OR Jahr=Y+1 AND Monat<=6), with AND binding tighter than OR.
                    query3 = "CREATE TEMPORARY TABLE t2 "
                        + "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer "
                        + "FROM buchungsvorgang bv "
                        + "JOIN buchung b ON bv.BuchungID=b.BuchungID "
                        + "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID "
                        + "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 "
                        + "JOIN bilanzaufbau ba ON ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) "
                        + "WHERE s.SKRNummer=" + fibuParam.SKR.ID + " AND ba.SKRNummer=" + fibuParam.SKR.ID + " "
                        + "AND (bp.Jahr=" + jahrausgewählt.DateBeginn.Year + " AND bp.Monat>=" + jahrausgewählt.DateBeginn.Month
                        + " OR bp.Jahr=" + jahrausgewählt.DateEnde.Year + " AND bp.Monat<=" + jahrausgewählt.DateEnde.Month + ") "
                        + " AND ba.GruppeID0 BETWEEN 4 AND 7 "
                        + "GROUP BY ba.Nummer";
                }
                else if (DatensatzToolkit.IsValidID(periodeVon) && DatensatzToolkit.IsValidID(periodeBis))
                {
                    query3 = "CREATE TEMPORARY TABLE t2 "
                        + "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer "
                        + "FROM buchungsvorgang bv "
                        + "JOIN buchung b ON bv.BuchungID=b.BuchungID "
                        + "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID "
                        + "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 "
                        + "JOIN bilanzaufbau ba ON ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) "
                        + "WHERE s.SKRNummer=" + fibuParam.SKR.ID + " AND ba.SKRNummer=" + fibuParam.SKR.ID + " AND bp.PeriodeID >=" + periodeVon + " AND bp.PeriodeID <=" + periodeBis + " AND ba.GruppeID0 BETWEEN 4 AND 7 "
                        + "GROUP BY ba.Nummer";
                }
                else
                {
                    throw new ApplicationException(Sprachtools.Translate("Bitte wählen Sie einen gültigen Zeitraum aus"));
                }

                
            }
            else
            {
                // The range variant t2 uses PeriodeVon to PeriodeBis. The same Bereich filter as
                // t1 is added, so both columns cover the same kind of bookings.
                if (DatensatzToolkit.IsValidID(periodeVon) && DatensatzToolkit.IsValidID(periodeBis))
                {
                    query3 = "CREATE TEMPORARY TABLE t2 "
                    + "SELECT SUM(bv.fpUmsatzhaben-bv.fpUmsatzsoll) AS fpSaldo,ba.Nummer "
                    + "FROM buchungsvorgang bv "
                    + "JOIN buchung b ON bv.BuchungID=b.BuchungID "
                    + "JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID "
                    + "JOIN sachkonto s ON s.SachkontoID=bv.KontoID AND s.bSperre=0 AND bv.eKontoArtKonto=0 "
                    + "JOIN bilanzaufbau ba ON ba.BilanzpositionID IN(s.Bilanz1,s.Bilanz2,s.Bilanz3,s.Bilanz4) "
                    + "WHERE s.SKRNummer=" + fibuParam.SKR.ID + " AND ba.SKRNummer=" + fibuParam.SKR.ID + " AND bp.PeriodeID >=" + periodeVon + " AND bp.PeriodeID <=" + periodeBis + " AND ba.GruppeID0 BETWEEN 4 AND 7";
                }
                else
                {
                    throw new ApplicationException(Sprachtools.Translate("Bitte wählen Sie einen gültigen Zeitraum aus"));
                }

                if (bereich == AuswertungsBereich.Journal)
                {
                    query3 += " AND b.eStapelKennzeichen = 1";
                }

                else if (bereich == AuswertungsBereich.Stapel)
                {
                    query3 += " AND b.eStapelKennzeichen = 0";
                }
                else
                {
                    query3 = query3 ?? "";
                }

                query3 += " GROUP BY ba.Nummer";
            }

            pDB.nonquery(query3, new Parameter[0]);

            // The query starts from bilanzaufbau, so every position of groups 4 to 7 appears, and
            // IFNULL gives 0 where t1 or t2 has no row. Sorting Nummer as text puts each parent
            // before its children, for example 4, 41, 4100, 4105, 42. FillDataRow relies on that
            // order to find the parent rows already stored.
            pZDT = new ZephirDataTable(pDB,
                "SELECT IFNULL(t1.fpSaldo,0) AS fpSaldoJahr1,IFNULL(t2.fpSaldo,0) AS fpSaldoJahr2,ba.Nummer,UPPER(ba.aBezeichnung) "
                + "FROM bilanzaufbau ba "
                + "LEFT JOIN t1 ON t1.Nummer=ba.Nummer "
                + "LEFT JOIN t2 ON t2.Nummer=ba.Nummer "
                + "WHERE ba.SKRNummer=" + fibuParam.SKR.ID + " AND ba.GruppeID0 BETWEEN 4 AND 7 "
                + "ORDER BY CAST(ba.Nummer AS CHAR(10)) ASC");

            // These drops run before FillDataRow reads the returned table, so the code relies on
            // the ZephirDataTable having fetched its rows when it was created.
            pDB.nonquery(string.Format(query1, "t1"), new Parameter[0]);
            pDB.nonquery(string.Format(query1, "t2"), new Parameter[0]);
            return pZDT;
        }

        /// <summary>
        /// Makes a Typ Ergebnis DataRow for each result row and stores it once per Nummer in
        /// dictSK. The values of each four-digit position are then added onto its stored parents.
        /// Nothing is attached to dt here; GetResultDataSet does that.
        /// </summary>
        private void FillDataRow(ZephirDataTable ZDT)
        {
            try
            {
                DataRow pDR;

                SKValues pCV;
                decimal WertAJ = 0;
                decimal WertZR = 0;

                string gruppe;
                int nummer;

                // Every path through the loop body calls Next exactly once, so each row is visited
                // exactly once.
                ZDT.First();
                while (!ZDT.EOF)
                {
                    // Column 0 is the t1 total and column 1 the t2 total. Column 2 is read both as
                    // text, whose length gives the level (1, 2 or 4 digits), and as the integer
                    // key.
                    WertAJ = ZDT.GetDecimal(0);
                    WertZR = ZDT.GetDecimal(1);
                    gruppe = ZDT.GetString(2);
                    nummer = ZDT.GetInt32(2);

                    pDR = dt.NewRow();
                    pDR[dcVergleich] = WertAJ;
                    pDR[dcZeitraum] = WertZR;
                    pDR[dcTyp] = (int)Auswertung.PositionsTyp.Ergebnis;
                    pDR[dcNummer] = nummer;
                    pDR[dcBezeichnung] = NumberCleaner(ZDT.GetString(3));

                    // With zero suppression on, a four-digit position with both values 0 never
                    // enters dictSK, so it is neither rolled up nor shown. One- and two-digit
                    // positions are always kept at this point, because their children may still
                    // add values to them.
                    if ((WertAJ == 0 && WertZR == 0 && gruppe.Length == 4 && !leerPositionen))
                    {
                        ZDT.Next();
                    }
                    else
                    {
                        if (!leerPositionen && (WertAJ != 0 || WertZR != 0 || gruppe.Length < 4) || leerPositionen)
                        {
                            // The first row for a Nummer wins; a repeated Nummer is neither stored
                            // again nor rolled up.
                            if (!dictSK.TryGetValue(nummer, out pCV))
                            {
                                dictSK.Add(nummer, new SKValues(WertAJ, WertZR, pDR));
                                // The dictionary indexers below throw KeyNotFoundException if the
                                // parent Nummer is not a stored position.
                                if (gruppe.Length == 4)
                                {
                                    // gInt is the first two digits. For example, 4135 with values
                                    // 200 and 150 raises the row of 41 by 200 and 150.
                                    int gInt = Convert.ToInt32(gruppe.Substring(0, 2));
                                    string gString = gInt.ToString();
                                    dictSK[gInt].Datensatz[dcVergleich] = Convert.ToDecimal(dictSK[gInt].Datensatz[dcVergleich]) + WertAJ;
                                    dictSK[gInt].Datensatz[dcZeitraum] = Convert.ToDecimal(dictSK[gInt].Datensatz[dcZeitraum]) + WertZR;

                                    // ZweiterTeil is the first digit, the class key: 4135 gives 4.
                                    int ZweiterTeil = Convert.ToInt32(gruppe.Substring(0, 1));

                                    // In SKR98 only the listed groups also raise a class row, and
                                    // group 48 raises the negativeVier row instead of class 4.
                                    // Groups such as 41 or 62 reach only their two-digit parent.
                                    if (skr98eingestellt)
                                    {
                                        if (gString == "42" || gString == "43" || gString == "48" || gString == "51" || gString == "52" || gString == "53" || gString == "54" || gString == "58" || gString == "59" || gString == "71" || gString == "74" || gString == "75" || gString == "76" || gString == "79")
                                        {
                                            if (gString == "48")
                                            {
                                                dictSK[negativeVier].Datensatz[dcVergleich] = Convert.ToDecimal(dictSK[negativeVier].Datensatz[dcVergleich]) + WertAJ;
                                                dictSK[negativeVier].Datensatz[dcZeitraum] = Convert.ToDecimal(dictSK[negativeVier].Datensatz[dcZeitraum]) + WertZR;
                                            }
                                            else
                                            {
                                                dictSK[ZweiterTeil].Datensatz[dcVergleich] = Convert.ToDecimal(dictSK[ZweiterTeil].Datensatz[dcVergleich]) + WertAJ;
                                                dictSK[ZweiterTeil].Datensatz[dcZeitraum] = Convert.ToDecimal(dictSK[ZweiterTeil].Datensatz[dcZeitraum]) + WertZR;
                                            }
                                        }
                                    }
                                    else if (gString == "41" || gString == "61" || gString == "62" || gString == "42" || gString == "51" || gString == "52" || gString == "53" || gString == "71" || gString == "72" || gString == "73" || gString == "74" || gString == "54")
                                    {
                                        // In SKR97 the listed groups raise their class row;
                                        // unlisted groups such as 43 or 75 reach only their
                                        // two-digit parent.
                                        dictSK[ZweiterTeil].Datensatz[dcVergleich] = Convert.ToDecimal(dictSK[ZweiterTeil].Datensatz[dcVergleich]) + WertAJ;
                                        dictSK[ZweiterTeil].Datensatz[dcZeitraum] = Convert.ToDecimal(dictSK[ZweiterTeil].Datensatz[dcZeitraum]) + WertZR;
                                    }

                                }
                            }
                        }

                        // In SKR98 the class 4 position gets a second DataRow under negativeVier,
                        // starting with the same values and label. Because 4 sorts before every
                        // 48xx Nummer, this row already exists when the group 48 positions are
                        // added to it.
                        if (skr98eingestellt && nummer == 4)
                        {
                            pDR = dt.NewRow();
                            pDR[dcVergleich] = WertAJ;
                            pDR[dcZeitraum] = WertZR;
                            pDR[dcTyp] = (int)Auswertung.PositionsTyp.Ergebnis;
                            pDR[dcNummer] = negativeVier;
                            pDR[dcBezeichnung] = NumberCleaner(ZDT.GetString(3));

                            if (!dictSK.TryGetValue(negativeVier, out pCV))
                            {
                                dictSK.Add(negativeVier, new SKValues(WertAJ, WertZR, pDR));
                            }
                        }

                        ZDT.Next();
                    }
                }

                // Keys are collected first and removed after the loop, because removing entries
                // from a Dictionary while enumerating it throws InvalidOperationException.
                List<int> liPositionen = new List<int>();
                foreach (KeyValuePair<int, SKValues> kvp in dictSK)
                {
                    // With zero suppression on, an entry is removed when its Nummer prints as two
                    // characters and both values convert to 0 as Int64. Convert.ToInt64 rounds, so
                    // 0.40 counts as 0 and 0.60 does not. The negativeVier entry prints as -4,
                    // also two characters, so it falls under the same test.
                    if (!leerPositionen && kvp.Value.Datensatz[dcNummer].ToString().Length == 2 && Convert.ToInt64(kvp.Value.Datensatz[dcVergleich]) == 0 && Convert.ToInt64(kvp.Value.Datensatz[dcZeitraum]) == 0)
                    {
                        liPositionen.Add(kvp.Key);
                    }
                }

                for (int i = 0; i < liPositionen.Count; i++)
                {
                    dictSK.Remove(liPositionen[i]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Resets the sums, fills dictSK through Collector and FillDataRow, then appends rows to dt
        /// in the order of the chosen layout.
        /// </summary>
        public void GetResultDataSet()
        {
            // Collector reads the chart ID from fibuParam, and in the simple range variant also
            // DateEndeJahr, so fibuParam has to be loaded before Collector runs.
            fibuParam = FiBuParameter.GetFibuParameter();
            DS.Tables.Add(dt);
            dt.Columns.Add(dcTyp);
            dt.Columns.Add(dcNummer);
            dt.Columns.Add(dcBezeichnung);
            dt.Columns.Add(dcVergleich);
            dt.Columns.Add(dcZeitraum);

            DbConnection pDB = DbConnection.Current;
            dt.Rows.Clear();
            dictSK.Clear();

            SummeGanaAJ = 0;
            SummeGanaZ = 0;
            SummeNettoEinnahmenAJ = 0;
            SummeNettoEinnahmenZ = 0;
            SummeGanaImpuestosAJ = 0;
            SummeGanaImpuestosZ = 0;

            GesamtsummeAJ = 0;
            GesamtsummeZ = 0;

            ZephirDataTable ZDT = Collector();

            FillDataRow(ZDT);

            try
            {
                if (skr98eingestellt)
                {
                    // A subtotal entry reads the Summe fields at the moment it is reached. Each
                    // section's entries must therefore come before its subtotal, and {4} must come
                    // last so that it sees all three subtotals added into the Gesamtsumme.
                    foreach (List<int> subliste in liliBWA_KolumbienSKR98)
                    {
                        bool flagIsFirst = true;
                        bool flagPositiv = false;

                        // A one-element entry adds a summary row with Nummer 0, and entries 1 to 3
                        // also add their section total into the Gesamtsumme. For example, Gana
                        // 400, NettoEinnahmen -150 and GanaImpuestos -50 give the {4} row a value
                        // of 200.
                        if (subliste.Count == 1)
                        {
                            DataRow pDR = dt.NewRow();
                            if (subliste[0] == 4)
                            {
                                pDR[dcVergleich] = GesamtsummeAJ;
                                pDR[dcZeitraum] = GesamtsummeZ;
                            }
                            else if (subliste[0] == 1)
                            {
                                pDR[dcVergleich] = SummeGanaAJ;
                                pDR[dcZeitraum] = SummeGanaZ;
                                GesamtsummeAJ += SummeGanaAJ;
                                GesamtsummeZ += SummeGanaZ;
                            }
                            else if (subliste[0] == 2)
                            {
                                pDR[dcVergleich] = SummeNettoEinnahmenAJ;
                                pDR[dcZeitraum] = SummeNettoEinnahmenZ;
                                GesamtsummeAJ += SummeNettoEinnahmenAJ;
                                GesamtsummeZ += SummeNettoEinnahmenZ;
                            }
                            else if (subliste[0] == 3)
                            {
                                pDR[dcVergleich] = SummeGanaImpuestosAJ;
                                pDR[dcZeitraum] = SummeGanaImpuestosZ;
                                GesamtsummeAJ += SummeGanaImpuestosAJ;
                                GesamtsummeZ += SummeGanaImpuestosZ;
                            }

                            pDR[dcNummer] = 0;
                            pDR[dcBezeichnung] = liBWA_KolumbienSKR98[subliste[0]];
                            // Element 0 gives Typ Trennung; any other element gives Typ Linie.
                            pDR[dcTyp] = (int)(subliste[0] == 0 ? Auswertung.PositionsTyp.Trennung : Auswertung.PositionsTyp.Linie);
                            dt.Rows.Add(pDR);
                        }
                        else
                        {
                            // The first number sets the sign flag. The rest are processed in
                            // order, so a group row is added before its four-digit positions.
                            foreach (int spalte in subliste)
                            {
                                if (flagIsFirst)
                                {
                                    flagPositiv = spalte == 1;
                                    flagIsFirst = false;
                                }
                                else
                                {
                                    SKValues pCV;
                                    // A four-digit number n adds every stored position from n to
                                    // n+99 in ascending order; 4200, for example, covers 4200 to
                                    // 4299. Positions that were suppressed or never stored are
                                    // skipped.
                                    if (spalte >= 1000 && spalte <= 9999)
                                    {
                                        for (int max = spalte + 100, min = spalte; min < max; min++)
                                        {
                                            if (dictSK.TryGetValue(min, out pCV))
                                            {
                                                pCV.Datensatz[dcTyp] = (int)Auswertung.PositionsTyp.Ergebnis;
                                                if (!flagPositiv)
                                                {
                                                    // Under a -1 flag the four-digit rows are negated
                                                    // before they are added, so an expense position with
                                                    // haben minus soll of -600 is shown as 600.
                                                    pCV.Datensatz[dcVergleich] = Convert.ToDecimal(pCV.Datensatz[dcVergleich]) * -1;
                                                    pCV.Datensatz[dcZeitraum] = Convert.ToDecimal(pCV.Datensatz[dcZeitraum]) * -1;
                                                }
                                                dt.Rows.Add(pCV.Datensatz);
                                            }
                                        }
                                    }
                                    else if (dictSK.TryGetValue(spalte, out pCV))
                                    {
                                        // Any number below 1000 is reached here only if a stored
                                        // entry exists for it. A suppressed or missing group adds
                                        // no row and changes no sum.
                                        string tempSpalte = spalte.ToString();

                                        // negativeVier takes the label of Nummer 4 from
                                        // bilanzaufbau but keeps -4 as its Nummer in the table.
                                        if (tempSpalte == (negativeVier).ToString())
                                        {
                                            tempSpalte = "4";
                                        }

                                        // This label is read again from bilanzaufbau and cleaned,
                                        // replacing the one set in FillDataRow.
                                        pCV.Datensatz[dcBezeichnung] = NumberCleaner(pDB.gettext("SELECT UPPER(aBezeichnung) FROM bilanzaufbau WHERE SKRNummer=" + fibuParam.SKR.ID + " AND Nummer=" + tempSpalte));
                                        pCV.Datensatz[dcTyp] = (int)Auswertung.PositionsTyp.Ergebnis;
                                        pCV.Datensatz[dcNummer] = spalte;
                                        dt.Rows.Add(pCV.Datensatz);
                                        // Only two-digit groups feed the section totals; class
                                        // rows and negativeVier do not. The values are added as
                                        // stored, as signed haben minus soll, so a revenue group
                                        // of 1000 and a cost group of -600 give SummeGana 400.
                                        if (spalte >= 10 && spalte <= 99)
                                        {
                                            if (spalte == 42 || spalte == 62 || spalte == 43 || spalte == 63)
                                            {
                                                SummeGanaAJ += Convert.ToDecimal(pCV.Datensatz[dcVergleich]);
                                                SummeGanaZ += Convert.ToDecimal(pCV.Datensatz[dcZeitraum]);
                                            }
                                            else if (spalte == 48 || spalte == 51 || spalte == 52 || spalte == 53 || spalte == 54 || spalte == 58 || spalte == 59)
                                            {
                                                SummeNettoEinnahmenAJ += Convert.ToDecimal(pCV.Datensatz[dcVergleich]);
                                                SummeNettoEinnahmenZ += Convert.ToDecimal(pCV.Datensatz[dcZeitraum]);
                                            }
                                            else if (spalte == 71 || spalte == 74 || spalte == 75 || spalte == 76 || spalte == 79)
                                            {
                                                SummeGanaImpuestosAJ += Convert.ToDecimal(pCV.Datensatz[dcVergleich]);
                                                SummeGanaImpuestosZ += Convert.ToDecimal(pCV.Datensatz[dcZeitraum]);
                                            }

                                            if (!flagPositiv)
                                            {
                                                pCV.Datensatz[dcVergleich] = Convert.ToDecimal(pCV.Datensatz[dcVergleich]);
                                                pCV.Datensatz[dcZeitraum] = Convert.ToDecimal(pCV.Datensatz[dcZeitraum]);
                                            }

                                        }
                                        else if (spalte <= 9)
                                        {
                                            if (!flagPositiv)
                                            {
                                                pCV.Datensatz[dcVergleich] = Convert.ToDecimal(pCV.Datensatz[dcVergleich]);
                                                pCV.Datensatz[dcZeitraum] = Convert.ToDecimal(pCV.Datensatz[dcZeitraum]);
                                            }
                                        }


                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The SKR97 layout has no section subtotals: each two-digit group adds into
                    // the Gesamtsumme, and the final {1} entry shows that total.
                    foreach (List<int> subliste in liliBWA_KolumbienSKR97)
                    {
                        bool flagIsFirst = true;
                        bool flagPositiv = false;

                        if (subliste.Count == 1)
                        {
                            DataRow pDR = dt.NewRow();
                            // The {1} entry is last in the layout, so the Gesamtsumme it shows
                            // includes every group above it.
                            if (subliste[0] == 1)
                            {
                                pDR[dcVergleich] = GesamtsummeAJ;
                                pDR[dcZeitraum] = GesamtsummeZ;
                            }
                            pDR[dcNummer] = 0;
                            pDR[dcBezeichnung] = liBWA_KolumbienSKR97[subliste[0]];
                            pDR[dcTyp] = (int)(subliste[0] == 0 ? Auswertung.PositionsTyp.Trennung : Auswertung.PositionsTyp.Linie);
                            dt.Rows.Add(pDR);
                        }
                        else
                        {
                            foreach (int spalte in subliste)
                            {
                                if (flagIsFirst)
                                {
                                    flagPositiv = spalte == 1;
                                    flagIsFirst = false;
                                }
                                else
                                {
                                    SKValues pCV;
                                    // Uses the same range rule as the SKR98 walk: n to n+99,
                                    // negated under a -1 flag.
                                    if (spalte >= 1000 && spalte <= 9999)
                                    {
                                        for (int max = spalte + 100, min = spalte; min < max; min++)
                                        {
                                            if (dictSK.TryGetValue(min, out pCV))
                                            {
                                                pCV.Datensatz[dcTyp] = (int)Auswertung.PositionsTyp.Ergebnis;
                                                if (!flagPositiv)
                                                {
                                                    pCV.Datensatz[dcVergleich] = Convert.ToDecimal(pCV.Datensatz[dcVergleich]) * -1;
                                                    pCV.Datensatz[dcZeitraum] = Convert.ToDecimal(pCV.Datensatz[dcZeitraum]) * -1;
                                                }
                                                dt.Rows.Add(pCV.Datensatz);
                                            }
                                        }
                                    }
                                    else if (dictSK.TryGetValue(spalte, out pCV))
                                    {
                                        // This layout has no negativeVier entry, so the Nummer
                                        // itself is used to look up the label.
                                        pCV.Datensatz[dcBezeichnung] = NumberCleaner(pDB.gettext("SELECT UPPER(aBezeichnung) FROM bilanzaufbau WHERE SKRNummer=" + fibuParam.SKR.ID + " AND Nummer=" + spalte.ToString()));
                                        pCV.Datensatz[dcTyp] = (int)Auswertung.PositionsTyp.Ergebnis;
                                        pCV.Datensatz[dcNummer] = spalte;
                                        dt.Rows.Add(pCV.Datensatz);
                                        if (spalte >= 10 && spalte <= 99)
                                        {
                                            // The list names every two-digit group in the SKR97
                                            // layout, so the Gesamtsumme ends up as the signed sum
                                            // of all of them.
                                            if (spalte == 41 || spalte == 61 || spalte == 62 || spalte == 42 || spalte == 51 || spalte == 52 || spalte == 53 || spalte == 71 || spalte == 72 || spalte == 73 || spalte == 74 || spalte == 54)
                                            {
                                                GesamtsummeAJ += Convert.ToDecimal(pCV.Datensatz[dcVergleich]);
                                                GesamtsummeZ += Convert.ToDecimal(pCV.Datensatz[dcZeitraum]);
                                            }

                                            if (!flagPositiv)
                                            {
                                                pCV.Datensatz[dcVergleich] = Convert.ToDecimal(pCV.Datensatz[dcVergleich]);
                                                pCV.Datensatz[dcZeitraum] = Convert.ToDecimal(pCV.Datensatz[dcZeitraum]);
                                            }

                                        }
                                        else if (spalte <= 9)
                                        {
                                            if (!flagPositiv)
                                            {
                                                pCV.Datensatz[dcVergleich] = Convert.ToDecimal(pCV.Datensatz[dcVergleich]);
                                                pCV.Datensatz[dcZeitraum] = Convert.ToDecimal(pCV.Datensatz[dcZeitraum]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Removes a short number in parentheses from the start and from the end of a label.
        /// </summary>
        private string NumberCleaner(string Bezeichnung)
        {
            // A leading parenthesis and its content are removed when ')' sits at index 3 or lower,
            // and the space after it stays. For example, "(4) INGRESOS" becomes " INGRESOS".
            if (Bezeichnung.StartsWith("("))
            {
                int close = Bezeichnung.IndexOf(')');
                if (close > -1 && close < 4)
                {
                    Bezeichnung = Bezeichnung.Substring(close + 1);
                }
            }

            if (Bezeichnung.EndsWith(")"))
            {
                int open = Bezeichnung.LastIndexOf('(');
                // A trailing parenthesis is removed when '(' lies within the last four characters,
                // and Substring(0, open - 1) also drops the character just before it. For example,
                // "VENTAS (41)" has length 11 and '(' at index 7; since 7 > 6, the result is
                // "VENTAS".
                if (open > -1 && open > (Bezeichnung.Length - 5))
                {
                    Bezeichnung = Bezeichnung.Substring(0, open - 1);
                }
            }

            return Bezeichnung;
        }
    }
}
