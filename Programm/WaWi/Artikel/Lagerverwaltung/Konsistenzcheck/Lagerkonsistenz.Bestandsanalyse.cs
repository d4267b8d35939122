/*
 * Compares stock quantities from different sources for an article variant and storage place, and
 * can realign single stock objects with stock per variant. The sources are stock movements
 * (lagerbewegung), single stock objects (lagereinzelobjekte, only rows without fapid), stock per
 * variant and place (lagervariante) and the variant's own fpBestand. Most queries splice the same
 * storage-area exclusion from Format_ZuIgnorierendeLager into a lagerbereich join, so ignored
 * areas drop out of every sum that uses it. X_VID_LPID reads scratch tables, so X_LEOs,
 * X_Lagervarianten and the step that fills x_lagerbewegungen2 must run before it. LEO_LV_Cleaner
 * first checks totals with LEO_LV_MengenChecker and then changes single objects inside a
 * transaction. Nested enums and plain data classes carry search options, repair choices and
 * display values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Daten;
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    public partial class Lagerkonsistenz
    {
        /// <summary>
        /// Where a stock value is searched: per-variant stock, single objects or movements.
        /// </summary>
        public enum SuchOrtImLager
        {
            Lagervariante,
            Lagereinzelobjekt,
            Lagerbewegungen,
        }

        public enum ArtikelSuche
        {
            Variante = 0,
            Artikel = 1,
        }

        public enum StringCaption
        {
            Artikelnummer = 1,
            ArtikelBezeichnung = 2,
        }

        /// <summary>
        /// Bundles one inconsistency display row with the repair kinds chosen for it; both members
        /// start non-null, so callers can add to lr at once.
        /// </summary>
        public class LagerRepairOptions
        {
            public LagerInkonsistenzAnzeigeObjekt liao = new LagerInkonsistenzAnzeigeObjekt();
            public List<Lagerreparaturart> lr = new List<Lagerreparaturart>();
        }

        /// <summary>
        /// Repair kinds for one inconsistency; the numbers are fixed, so stored or compared values
        /// stay stable if members are reordered.
        /// </summary>
        public enum Lagerreparaturart
        {
            LeoAnpassen = 0,
            LvAnpassen = 1,
            Lbwkorrigieren = 2,
            BasisartikelAnpassen = 3,
        }

        /// <summary>
        /// Selects which of the three stock sources an array search runs on, counted from 1 rather
        /// than 0.
        /// </summary>
        public enum ArraySuche
        {
            Leo = 1,
            Lv = 2,
            Lbw = 3,
        }

        public enum Lagerbewegungen
        {
            A,
            E,
        }

        /// <summary>
        /// Rebuilds the scratch table x_lagervarianten with one summed stock row per variant and
        /// place, leaving out pairs whose sum is zero.
        /// </summary>
        private void X_Lagervarianten()
        {
            // tmpTable is placed between the keyword and TABLE, so it must be empty or end in a
            // space for the statement to stay valid.
            DbConnection.Current.nonquery("DROP " + tmpTable + "TABLE IF EXISTS x_lagervarianten");
            DbConnection.Current.nonquery("CREATE " + tmpTable + "TABLE x_lagervarianten" + "\n"
            + " SELECT lv.VariantenID,lv.LagerplatzID,SUM(lv.fpBestand) AS Menge" + "\n"
            + " FROM lagervariante lv" + "\n"
            + " GROUP BY lv.VariantenID,lv.LagerplatzID" + "\n"
            + " HAVING Menge<>0");
        }

        /// <summary>
        /// Rebuilds x_lagereinzelobjekte the same way from single-object quantities. All objects
        /// count here, including those with a fapid, and no storage area is excluded.
        /// </summary>
        private void X_LEOs()
        {
            DbConnection.Current.nonquery("DROP " + tmpTable + "TABLE IF EXISTS x_lagereinzelobjekte");
            DbConnection.Current.nonquery("CREATE " + tmpTable + "TABLE x_lagereinzelobjekte" + "\n"
            + " SELECT leo.VariantenID,leo.LagerplatzID,SUM(leo.fpMenge) AS Menge" + "\n"
            + " FROM lagereinzelobjekte leo" + "\n"
            + " GROUP BY leo.VariantenID,leo.LagerplatzID" + "\n"
            + " HAVING Menge<>0");
        }

        /// <summary>
        /// Builds the full set of variant and place pairs to check: every pair seen in movements,
        /// single objects or per-variant stock, plus place 5 for each variant of a base article
        /// with bBestandfuehrung=1.
        /// </summary>
        private void X_VID_LPID()
        {
            DbConnection.Current.nonquery("DROP " + tmpTable + "TABLE IF EXISTS x_vid_lpid");
            // The composite primary key and UNION both keep each pair only once; the source tables
            // must already exist, or the CREATE fails.
            DbConnection.Current.nonquery("CREATE " + tmpTable + "TABLE x_vid_lpid (VariantenID INT NOT NULL,LagerPlatzID INT NOT NULL,PRIMARY KEY (VariantenID,LagerPlatzID))" + "\n"
            + "SELECT DISTINCT VariantenID,LagerPlatzID FROM" + "\n"
            + "(SELECT VariantenID,LagerPlatzID FROM x_lagerbewegungen2" + "\n"
            + "UNION" + "\n"
            + "SELECT VariantenID,LagerPlatzID FROM x_lagereinzelobjekte" + "\n"
            + "UNION" + "\n"
            + "SELECT VariantenID,LagerPlatzID FROM x_lagervarianten" + "\n"
            + "UNION" + "\n"
            + "SELECT v.VariantenID,5 AS LagerplatzID FROM basisartikel b" + "\n"
            + "JOIN varianten v ON b.BasisArtikelID=v.BasisArtikelID WHERE b.bBestandfuehrung=1) a" + "\n"
            + "ORDER BY 1,2");
        }

        /// <summary>
        /// Lists, per place, the net movement balance minus single-object quantities for one
        /// variant; only places where the difference reaches 1E-4 in size are returned. A null
        /// connection yields null.
        /// </summary>
        public static ZephirDataTable AbweichendeLagerbewegungen(DbConnection DBConn, int VariantenID)
        {
            if (DBConn == null) return null;
            // bBewegungTyp*2-1 signs each movement: type 1 gives +1, type 0 gives -1. Example:
            // inflow 10 and outflow 4 at place 3 give 6; with single objects of 5 there, the row
            // is place 3 with 1.
            return new ZephirDataTable(DBConn,
                "SELECT LagerPlatzID,SUM(fpMenge) AS fpSumMenge FROM" + "\n" +
                " (SELECT b.LagerplatzID,(b.fpMenge * (b.bBewegungTyp * 2 - 1)) AS fpMenge FROM lagerbewegung b" + "\n" +
                " JOIN lagerplatz lp ON lp.LagerplatzID=b.LagerplatzID" + "\n" +
                " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + Format_ZuIgnorierendeLager(" AND lb.eTyp NOT IN{0}\n") +
                " WHERE b.VariantenID=" + VariantenID.ToString() + "\n" +
                " UNION ALL" + "\n" +
                " SELECT leo.LagerplatzID, -leo.fpMenge FROM lagereinzelobjekte leo" + "\n" +
                " JOIN lagerplatz lp ON lp.LagerplatzID=leo.LagerplatzID" + "\n" +
                " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + Format_ZuIgnorierendeLager(" AND lb.eTyp NOT IN{0}\n") +
                " WHERE leo.fapid IS NULL AND leo.VariantenID=" + VariantenID.ToString() + ") a" + "\n" +
                " GROUP BY LagerPlatzID HAVING ABS(fpSumMenge) >= 1E-4");
        }

        /// <summary>
        /// Batch form of the query above for the variant IDs in the dictionary keys; the values are
        /// not read.
        /// </summary>
        [Obsolete( "Prüfen, ob noch irgendwo gebraucht")]
        public static ZephirDataTable AbweichendeLagerbewegungen(DbConnection DBConn, Dictionary<int, int> DictVID)
        {
            if (DBConn == null) return null;

            // The WHERE FALSE query returns no rows and only gives the table its two columns,
            // which the batches then fill.
            ZephirDataTable zephtab = new ZephirDataTable(DBConn,
                "SELECT LagerplatzID,fpBestand AS fpSumMenge FROM lagervariante WHERE FALSE");

            var c = 0;
            var i = DictVID.Count;
            var s = new StringBuilder();

            foreach (int x in DictVID.Keys)
            {
                s.Append(x.ToString());
                s.Append(',');
                c++;
                // Runs one query per ten keys and one more for the rest. Example: 23 keys run
                // three queries with 10, 10 and 3 IDs. Sums are taken per batch and per place
                // across all variants in that batch, so a place can appear in several result rows.
                if (c % 10 == 0 || c == i)
                {
                    if (s.Length > 0)
                    {
                        // Overwrites the trailing comma with the closing bracket of the IN list,
                        // which the SQL opens with "IN (".
                        s[s.Length - 1] = ')';
                        using (DataReaderEx dr = DBConn.getResultReaderEx(
                            "SELECT LagerplatzID,SUM(fpMenge) AS fpSumMenge FROM" + "\n" +
                            " (SELECT b.LagerplatzID,(b.fpMenge * (b.bBewegungTyp * 2 - 1)) AS fpMenge FROM lagerbewegung b JOIN lagerplatz lp ON lp.LagerplatzID=b.LagerplatzID" + "\n" +
                            " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + Format_ZuIgnorierendeLager(" AND lb.eTyp NOT IN{0}\n") +
                            " WHERE b.VariantenID IN (" + s.ToString() + "\n" +
                            " UNION ALL" + "\n" +
                            " SELECT leo.LagerplatzID,0-leo.fpMenge FROM lagereinzelobjekte leo" + "\n" +
                            " JOIN lagerplatz lp ON lp.LagerplatzID=leo.LagerplatzID" + "\n" +
                            " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + Format_ZuIgnorierendeLager(" AND lb.eTyp NOT IN{0}\n") +
                            " WHERE leo.fapid IS NULL AND leo.VariantenID IN (" + s.ToString() + ") a" + "\n" +
                            " GROUP BY LagerPlatzID HAVING ABS(fpSumMenge) >= 1E-4"))
                        {
                            while (dr.Read())
                            {
                                zephtab.AddRow();
                                zephtab[0] = dr.GetInt32(0);
                                zephtab[1] = dr.GetDecimal(1);
                            }
                        }
                        // Clears the ID list so the next batch starts empty; an empty dictionary
                        // skips the loop and returns the empty table.
                        s.Length = 0;
                    }
                }
            }
            return zephtab;
        }

        /// <summary>
        /// Builds four labelled totals for one variant: movement balance (lbw), the variant's
        /// fpBestand (art), per-variant stock (lva) and single objects (leo). It returns them as
        /// "key-value/" pairs and traces whether all four are equal.
        /// </summary>
        public static string Bestandsanalyse(DbConnection DBC, int VID)
        {
            string s = " AND lb.etyp NOT IN{0}";

            // lbw is inflow (type 1) minus outflow (type 0) in two one-row subqueries. IFNULL
            // turns a missing sum into 0, so each part always yields a row. art is not filtered by
            // storage area.
            string dbs =
                "SELECT 'lbw' AS k,(a.s - b.s) AS m FROM\r\n" +
                " (SELECT IFNULL(SUM(b.fpMenge),0) AS s FROM lagerbewegung b" + "\n" +
                " JOIN lagerplatz lp ON lp.LagerplatzID=b.LagerplatzID AND b.VariantenID=" + VID.ToString() + " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + Format_ZuIgnorierendeLager(s) + " WHERE b.bBewegungTyp=1) a," + "\n" +
                " (SELECT IFNULL(SUM(b.fpMenge),0) AS s FROM lagerbewegung b" + "\n" +
                " JOIN lagerplatz lp ON lp.LagerplatzID=b.LagerplatzID AND b.VariantenID=" + VID.ToString() + " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + Format_ZuIgnorierendeLager(s) + " WHERE b.bBewegungTyp=0) b" + "\n" +
                " UNION ALL SELECT 'art' AS k,IFNULL(SUM(v.fpBestand),0) AS m FROM varianten v WHERE v.VariantenID=" + VID.ToString() + "\n" +
                " UNION ALL SELECT 'lva' AS k,IFNULL(SUM(lv.fpbestand),0) AS m FROM lagervariante lv" + "\n" +
                " JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID" + "\n" +
                " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + Format_ZuIgnorierendeLager(s) + " WHERE lv.VariantenID=" + VID.ToString() + "\n" +
                " UNION ALL SELECT 'leo' AS k,IFNULL(SUM(leo.fpMenge),0) AS m FROM lagereinzelobjekte leo" + "\n" +
                " JOIN lagerplatz lp ON lp.LagerplatzID=leo.LagerplatzID AND leo.fapid IS NULL" + "\n" +
                " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + Format_ZuIgnorierendeLager(s) + " WHERE leo.VariantenID=" + VID.ToString();
            var z = 0;
#pragma warning disable IDE0059  // Unnecessary assignment of a value
            decimal e = 0;
#pragma warning restore IDE0059  // Unnecessary assignment of a value
            var ok = true;
            var l = "";
            using (DataReaderEx dr = DBC.getResultReaderEx(dbs))
            {
                while (dr.Read())
                {
                    // The first row's value is the reference; ok stays true only if every later
                    // value equals it. Example: 12, 12, 10, 12 sets ok to false.
                    if (z == 0) e = dr.GetDecimal(1);
                    else ok &= e == dr.GetDecimal(1);
                    l = l + dr.GetString(0) + "-" + dr.GetString(1) + "/";
                    z++;
                }
            }
            // The equality result goes only to the trace output; callers get just the pair string.
            Trace.WriteLine(ok + " ==> " + l, "---ANALYSE---");
            return l;
        }

        /// <summary>
        /// Returns an SQL condition on LagerplatzID, using IS NULL when the value is null or
        /// DBNull. Example: 7 gives " AND LagerplatzID=7".
        /// </summary>
        private static string Format_LagerplatzID(object LagerplatzID)
        {
            return " AND LagerplatzID" + (LagerplatzID == DBNull.Value || LagerplatzID == null ? " IS NULL" : "=" + LagerplatzID);
        }

        /// <summary>
        /// Fills the {0} slot of the given pattern with the excluded storage-area list, or returns
        /// "" so the filter disappears entirely.
        /// </summary>
        public static string Format_ZuIgnorierendeLager(string FormatString)
        {
            // The patterns end in "NOT IN{0}" with no brackets, so the inserted list must bring
            // its own parentheses.
            if (!string.IsNullOrEmpty(ZuIgnorierendeLager))
            {
                return string.Format(FormatString, zuIgnorierendeLager);
            }
            return "";
        }

        /// <summary>
        /// Returns SQL text only and does not run it. The query lists variants whose single-object
        /// total, without fapid, differs from their summed per-variant stock. Variants with no
        /// lagervariante row drop out through the joins, and no storage area is excluded.
        /// </summary>
        public static string LagerVarUndLeoVergleichen()
        {
            string sqlTxt =
                "SELECT leo.VariantenID AS leoVariante,v.AArtikelNummer,v.abez,SUM(leo.fpMenge) AS LEOMenge,lv.fpBestand" +
                " FROM lagereinzelobjekte leo, (SELECT VariantenID,SUM(fpBestand) AS fpBestand FROM lagervariante GROUP BY VariantenID) lv" +
                " JOIN varianten v ON lv.VariantenID = v.VariantenID" +
                " WHERE leo.variantenID = lv.variantenID AND leo.fapid IS NULL" +
                " GROUP BY leo.VariantenID" +
                " HAVING LEOMenge != lv.fpBestand";
            return sqlTxt;
        }

        /// <summary>
        /// Returns, per place, per-variant stock minus single objects for one variant, keeping
        /// places where the difference reaches Toleranz in size. Example: stock 10 and objects 8 at
        /// place 3 give {3: 2} with tolerance 0.5.
        /// </summary>
        public static Dictionary<int, decimal> LEO_LV_Checker(int VariantenID, decimal Toleranz)
        {
            string s = Format_ZuIgnorierendeLager(" AND lb.eTyp NOT IN{0}");
            // The lagerbereich join is added only when there is an exclusion list, because only
            // that filter needs lb.
            if (s != "") s = " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + s + "\n";

            var ldd = new Dictionary<int, decimal>();
            // Each subquery sums per place first, and the outer GROUP BY nets them, so each place
            // occurs once and Add cannot hit a duplicate key.
            var sql = "SELECT LagerplatzID,SUM(Menge) AS DiffMenge FROM (" + "\n" +
                        " SELECT leo.LagerplatzID,SUM(-leo.fpMenge) AS Menge FROM lagereinzelobjekte leo" + "\n" +
                        " JOIN lagerplatz lp ON lp.LagerplatzID=leo.LagerplatzID AND leo.FApID IS NULL" + "\n" +
                        s + " WHERE leo.VariantenID=" + VariantenID.ToString() + " AND fpMenge<>0" + "\n" +
                        " GROUP BY leo.LagerplatzID" + "\n" +
                        " UNION ALL" + "\n" +
                        " SELECT lv.LagerplatzID,SUM(lv.fpBestand) AS Menge FROM lagervariante lv" + "\n" +
                        " JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID" + "\n" +
                        s + " WHERE lv.VariantenID=" + VariantenID.ToString() + " AND fpBestand<>0" + "\n" +
                        " GROUP BY lv.LagerplatzID) a" + "\n" +
                        " GROUP BY LagerplatzID" + "\n" +
                        " HAVING ABS(DiffMenge)>=?";
            using (DataReaderEx dr = DbConnection.Current.getResultReaderEx(sql
                , new Parameter("Toleranz", Toleranz)
                ))
            {
                while (dr.Read())
                {
                    ldd.Add(dr.GetInt32(0), dr.GetDecimal(1));
                }
            }
            return ldd;
        }

        /// <summary>
        /// Tries to move single stock objects of one variant so that their places and quantities
        /// match the per-variant stock rows. All changes run in one transaction, which is committed
        /// only if every quantity could be placed.
        /// </summary>
        public static int LEO_LV_Cleaner(int VariantenID) // Rückgabe: 0=LeereTabellen, 1=Diskrepanz, 2=Unterschreitung, 3=Fehler
        {
            DbConnection DBConn = DbConnection.Current;

            // A difference in the totals cannot be fixed by moving objects between places, so the
            // method stops before touching anything.
            decimal mengenDiff = LEO_LV_MengenChecker(VariantenID);
            if (mengenDiff != 0)
            {
                Trace.WriteLine("Diff=" + mengenDiff.ToString());
                return 1;
            }

            string s = Format_ZuIgnorierendeLager(" AND lb.eTyp NOT IN{0}");
            if (s != "") s = " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + s + "\n";

            // One row per place with the summed object quantity; LagerobjektID is just one object
            // of that group.
            string delSQL = // lagereinzelobjekte
                "SELECT leo.LagerplatzID,SUM(leo.fpMenge),leo.LagerobjektID FROM lagereinzelobjekte leo" + "\n" +
                " JOIN lagerplatz lp ON lp.LagerplatzID=leo.LagerplatzID AND leo.FApID IS NULL" + "\n" +
                s + " WHERE leo.VariantenID=" + VariantenID.ToString() + " AND fpMenge<>0" + "\n" +
                " GROUP by leo.LagerplatzID" + "\n" +
                " ORDER BY leo.LagerplatzID" + "\n";
            string delSQL2 = // lagervariante
                "SELECT lv.LagerplatzID,lv.fpBestand,lv.LagervarianteID FROM lagervariante lv" + "\n" +
                " JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID" + "\n" +
                s + " WHERE lv.VariantenID=" + VariantenID.ToString() + " AND lv.fpBestand<>0" + "\n" +
                " ORDER BY lv.LagerplatzID";

            ColumnDescriptor[] cds = new ColumnDescriptor[2];
            cds[0] = new ColumnDescriptor("OrgLpID", "int32");
            cds[1] = new ColumnDescriptor("Marker", "int32"); // 0 = noch nicht behandelt; -1 = bereits verändert; 1 = zu löschen; 2 = zu duplizieren

            // The two extra columns are filled in memory. OrgLpID keeps the place an amount came
            // from, because later steps rewrite column 0 with its target place.
            ZephirDataTable ztab1 = new ZephirDataTable(DBConn, delSQL, cds); // 1.Tabelle anlegen
            ztab1.First(); // Tabelle holen und Setzen "OrgLpID" behandelte Datensätze
            while (!ztab1.EOF)
            {
                ztab1["Marker"] = 0;
                ztab1["OrgLpID"] = ztab1.GetInt32(0);
                ztab1.Next();
            }

            cds = new ColumnDescriptor[1]; cds[0] = new ColumnDescriptor("Marker", "int32");
            // Per-variant stock rows, bound to table lagervariante by LagervarianteID and given an
            // in-memory Marker.
            ZephirDataTable ztab2 = new ZephirDataTable(DBConn, "lagervariante", delSQL2, cds, "LagervarianteID"); // 2.Tabelle anlegen

            ztab1.First();
            // Drops places where both sides already agree. Locate finds the first stock row for
            // that place, and only on an equal amount are both rows removed; otherwise the object
            // row stays and the loop moves on.
            while (!ztab1.EOF)
            {
                if (ztab2.Locate("LagerplatzID", ztab1.GetString(0)) && ztab2.GetDecimal(1) == ztab1.GetDecimal(1))
                {
                    ztab2.DeleteRow();
                    ztab1.DeleteRow();
                }
                else ztab1.Next();
            }
            // Everything matched, so nothing needs changing and the method ends before any
            // transaction.
            if (ztab1.RowCount == 0 && ztab2.RowCount == 0) return 0; // Fall 1: beide ZephirTables sind komplett leer

            // Totals matched, but only one side has rows left with nonzero amounts on non-matching
            // places; moving objects cannot help, so it returns 2.
            if (ztab1.RowCount == 0 || ztab2.RowCount == 0)
            {
                Trace.WriteLine("LEO=" + ztab1.RowCount.ToString() + " / LV=" + ztab2.RowCount.ToString(), "LEO_LV_Cleaner");
                return 2; // Fall 2: LV / LEO enthalten Datenfehler: Menge = 0
            }

            decimal mengeLV = 0;
            ztab2.First();
            while (!ztab2.EOF)
            {
                mengeLV += ztab2.GetDecimal(1);
                ztab2.Next();
            }

            // Schritt 1: feststellen wo 100% identische Tabelleneinträge vorliegen (LagerplatzID, und Menge once LEO / once LV)
            decimal Diff = 0;
            // Step 1 settles each stock row against the object total at the same place, if one
            // exists.
            ztab2.First();
            while (!ztab2.EOF)
            {
                int LpID = ztab2.GetInt32(0);
                decimal menge = ztab2.GetDecimal(1);
                if (ztab1.Locate("LagerplatzID", LpID.ToString()))
                {
                    decimal menge1 = ztab1.GetDecimal(1);
                    // More objects than stock: the row is cut to the stock amount and fixed (-2).
                    // The row written after DuplicateRow carries the rest, marked 2, for step 2.
                    // Example: objects 10, stock 6 give 6 fixed and 4 open, and the stock row is
                    // used up.
                    if (menge1 > menge)
                    {
                        ztab1[1] = menge; // 1. lege in ztab1[1] die Menge aus LV ab
                        ztab1["Marker"] = -2; // 2. setze marker als Markierung..., dass dieser Eintrag auf jeden Fall responsefrei ist...
                        ztab1.DuplicateRow(); // 3. dupliziere den Eintrag
                        ztab1[1] = menge1 - menge; // 4. setze Restmenge
                        ztab1["Marker"] = 2; // 5. setze Marker, um diesen Eintrag später zu Duplizieren. (Und alle die Werte, die wir noch nicht behandelt haben)
                        menge = 0;
                        // in Schritt 2, muss direkt weitergemacht werden, obwohl die Datensätze bearbeitet wurden...
                    }
                    else if (menge1 <= menge)
                    {
                        // Fewer or equal objects: the object row is consumed and the stock row
                        // keeps the still uncovered amount. Example: objects 4, stock 6 leave 2.
                        ztab1.DeleteRow();
                        menge -= menge1;
                        ztab2["Marker"] = 1;
                    }
                }
                else
                {
                    ztab2.Next();
                    continue;
                    // mengeprüfung, Fazit: diese Paare haben keine naheliegende Ähnlichkeit mehr, und bleiben für später bestehen
                }
                // A fully covered stock row is removed; otherwise its amount is reduced to what is
                // still open.
                if (menge == 0) ztab2.DeleteRow();
                else
                {
                    Diff = ztab2.GetDecimal(1) - menge;
                    if (Diff != 0)
                    {
                        mengeLV = mengeLV - Diff;
                        ztab2[1] = menge;
                    }
                    ztab2.Next(); // Nu ist es durchgelaufen
                }
            }

            // Schritt 2: Finde Einträge in ztab2 die identische Lagerpplätze haben wie ztab1 => nimm ztab2 und korrigiere die Menge auf den Wert von ztab1
            ztab2.First();
            // Step 2 covers each still open stock amount with unassigned object rows (marker 0 or
            // 2) from other places, rewriting their target place to the stock row's place.
            while (!ztab2.EOF)
            {
                if (ztab2.GetInt32("Marker") < 0) ztab2.Next(); // dass sind die Markierungen, die -1,-2 von oben..., ignorieren.
                else
                {
                    int LpID = ztab2.GetInt32(0);
                    decimal menge = ztab2.GetDecimal(1);
                    if (menge == 0) ztab2.Next();
                    else
                    {
                        ztab1.First();
                        while (!ztab1.EOF)
                        {
                            // Rows fixed in step 1 or earlier in this step (-2) are skipped, so no
                            // amount is assigned twice.
                            if (ztab1.GetInt32("Marker") != 0 && ztab1.GetInt32("Marker") != 2) ztab1.Next();
                            else
                            {
                                decimal menge1 = ztab1.GetDecimal(1);
                                // The object row is large enough: it is cut to the open amount,
                                // and any rest is split off as a new open row (2). Example: open 2
                                // and row 4 give 2 assigned and 2 still open.
                                if (menge1 >= menge)
                                {
                                    ztab1[0] = LpID;
                                    ztab1[1] = menge;
                                    ztab1["Marker"] = -2;
                                    if (menge1 > menge)
                                    {
                                        ztab1.DuplicateRow(); // Die eigentliche Duplizierung ist leerstehen angelegt
                                        ztab1[1] = menge1 - menge;
                                        ztab1["Marker"] = 2;
                                    }
                                    menge = 0;
                                    break; // raus aus ztab1 !!! 
                                }
                                else
                                {
                                    // The object row is too small: it moves as a whole and the
                                    // stock row keeps the rest. Marker -1 makes later passes of
                                    // the outer loop skip this stock row.
                                    ztab1[0] = LpID;
                                    ztab1["Marker"] = -2;
                                    menge = menge - menge1;
                                    ztab2[1] = menge;
                                    ztab2["Marker"] = -1;
                                    ztab1.Next();
                                }
                            }
                        }
                        // A stock row left with an open amount here had no further unassigned
                        // objects; it stays and later makes the method fail with 3.
                        if (menge == 0) ztab2.DeleteRow();
                        else ztab2.Next();
                    }
                }
            }

            // Vorbereitung zum Herstellen des neuen Tabellenzustands

            ZephirDataTable ztab3 = new ZephirDataTable(DBConn, "lagereinzelobjekte",
            "SELECT * FROM lagereinzelobjekte WHERE" +
            "\tVariantenID=" + VariantenID.ToString() + " AND fpMenge<>0 AND fapID IS NULL" + // auch nur belastete Einträge zulassen...
            " ORDER BY LagerplatzID,fpMenge",
            null, "LagerobjektID"); // 3.Tabelle anlegen

            // Both dictionaries collect, per target place, the amount of single objects accounted
            // for; the final check compares them.
            Dictionary<int, decimal> LDDUmme = new Dictionary<int, decimal>();
            Dictionary<int, decimal> LDDSumme = new Dictionary<int, decimal>();

            // From here on, rows of lagereinzelobjekte are changed; any exception rolls back and
            // is rethrown.
            var tr = DBConn.BeginTransaction_OBSOLETE(); // Manipulation-Time !!!!
            try
            {

            // Pass A: amounts that stay on their original place need no change, so matching real
            // objects there are only ticked off.
            ztab1.First();
            while (!ztab1.EOF)
            {
                bool next;
                next = true;
                int LpID1 = ztab1.GetInt32(0);
                // Column 0 equal to OrgLpID means step 2 did not move this amount.
                if (LpID1 == ztab1.GetInt32("OrgLpID"))
                {
                    decimal tmpPartMenge = ztab1.GetDecimal(1);
                    // ztab3's cursor is not rewound between planned rows, so this pass depends on
                    // both tables running in ascending place order.
                    while (!ztab3.EOF)
                    {
                        int LpID_Ztab = ztab3.GetNullsafeInt("LagerplatzID", 0);
                        // ztab3 is ordered by place, so a higher place means no more objects for
                        // this row.
                        if (LpID1 < LpID_Ztab)
                        {
                            break; // break Nr.1 Datengrab schon auf neuerem Plätzen
                        }
                        else if (LpID1 == LpID_Ztab)
                        {
                            decimal ztabmenge = ztab3.GetDecimal("fpMenge");
                            tmpPartMenge = ztab1.GetDecimal(1);
                            if (tmpPartMenge >= ztabmenge) // das Lagereinzelobjekt ist ein Subset..
                            {
                                // führe Eintrag als LDD rein...
                                if (LDDUmme.ContainsKey(LpID1)) LDDUmme[LpID1] = LDDUmme[LpID1] + ztabmenge; else LDDUmme.Add(LpID1, ztabmenge);
                                if (LDDSumme.ContainsKey(LpID1)) LDDSumme[LpID1] = LDDSumme[LpID1] + ztabmenge; else LDDSumme.Add(LpID1, ztabmenge);
                                tmpPartMenge = tmpPartMenge - ztabmenge;
                                // Only ticks off the object in memory; its record is left as it is
                                // because it stays where it is.
                                ztab3.RemoveRow();
                                if (tmpPartMenge == 0) // das Datenpaket ist weg. dann...
                                {
                                    ztab1.RemoveRow();
                                    next = false;
                                    break;
                                }
                                else
                                {
                                    // Part of the amount is still open, so the same planned row is
                                    // checked against the next object without advancing ztab1.
                                    ztab1[1] = tmpPartMenge; continue;
                                }
                            }
                        }
                        // der interessante Datenstamm befindet sich an einen Datensatz weiter hinten...
                        ztab3.Next();
                    }
                }
                if (next) ztab1.Next(); // wir sind noch da...
            }

            // Pass B: moves a single object whose amount exactly equals a planned move, so no
            // object has to be split.
            ztab1.First();
            while (!ztab1.EOF)
            {
                // Laufende Variablen:
                bool next = true;
                int lpid = ztab1.GetInt32("OrgLpID"); //2 Spalte
                decimal tmpPartMenge = ztab1.GetDecimal(1); //Spalte 1
                // Jumps to the first object at the amount's original place; the scan then compares
                // the place on every row.
                ztab3.Locate("LagerplatzID", lpid.ToString());
                while (!ztab3.EOF)
                {
                    int LpID_Ztab = ztab3.GetNullsafeInt("LagerplatzID", 0);
                    if (lpid == LpID_Ztab && tmpPartMenge == ztab3.GetDecimal("fpMenge"))
                    {
                        int LpID1 = ztab1.GetInt32(0);
                        if (LDDUmme.ContainsKey(LpID1)) LDDUmme[LpID1] = LDDUmme[LpID1] + tmpPartMenge; else LDDUmme.Add(LpID1, tmpPartMenge);
                        if (LDDSumme.ContainsKey(LpID1)) LDDSumme[LpID1] = LDDSumme[LpID1] + tmpPartMenge; else LDDSumme.Add(LpID1, tmpPartMenge);
                        // Writes the new place to the object record through Update; the matched
                        // rows then leave both in-memory tables.
                        ztab3["LagerplatzID"] = LpID1;
                        ztab3.Update();
                        ztab3.RemoveRow(); ztab1.RemoveRow();
                        next = false;
                        break; // break Nr.2 -> Gehe zum nächsten Datensatz.
                    }
                    ztab3.Next();
                }
                if (next) ztab1.Next();
            }

            // Pass C: covers the remaining planned moves by splitting either the object or the
            // planned amount.
            ztab1.First();
            while (!ztab1.EOF)
            {
                bool next = true;
                int lpid = ztab1.GetInt32("OrgLpID");
                decimal tmpPartMenge = ztab1.GetDecimal(1);
                ztab3.Locate("LagerplatzID", lpid.ToString());
                while (!ztab3.EOF)
                {
                    int LpID_Ztab = ztab3.GetNullsafeInt("LagerplatzID", 0);
                    if (lpid == LpID_Ztab)
                    {
                        int LpID1 = ztab1.GetInt32(0);
                        decimal ztabmenge = ztab3.GetDecimal("fpMenge");
                        // Object larger than the move: it keeps the moved part, and a copy with no
                        // LagerobjektID holds the rest at the old place. Example: object 8 and
                        // move 5 give 5 moved and 3 left behind.
                        if (ztabmenge > tmpPartMenge) // dann aufteilen üb
                        {
                            int cs = ztab3.Cursor;
                            ztab3["fpMenge"] = tmpPartMenge;
                            ztab3.DuplicateRow();
                            ztab3["LagerobjektID"] = null;
                            ztab3["fpMenge"] = ztabmenge - tmpPartMenge;
                            ztab3.MoveTo(cs); // ermögliche einen sicheren Refresh..., Datensatz1 steht jetzt ganz unten, steht da dreifach
                        }
                        else if (ztabmenge < tmpPartMenge) // Lagerbewegung ist größer
                        {
                            // Object smaller than the move: the planned row is cut to the object's
                            // amount, and a copy carries the rest for a later object. Example:
                            // move 5 and object 3 leave 2 still to plan.
                            int cs = ztab1.Cursor;
                            ztab1.DuplicateRow();
                            ztab1[1] = tmpPartMenge - ztabmenge;
                            ztab1.MoveTo(cs);
                            tmpPartMenge = ztabmenge; ztab1[1] = tmpPartMenge;
                        }
                        if (LDDUmme.ContainsKey(LpID1)) LDDUmme[LpID1] = LDDUmme[LpID1] + tmpPartMenge; else LDDUmme.Add(LpID1, tmpPartMenge);
                        if (LDDSumme.ContainsKey(LpID1)) LDDSumme[LpID1] = LDDSumme[LpID1] + tmpPartMenge; else LDDSumme.Add(LpID1, tmpPartMenge);
                        ztab3["LagerplatzID"] = LpID1;
                        ztab3.Update();
                        ztab3.RemoveRow(); ztab1.RemoveRow();
                        next = false;
                        break;
                    }
                    ztab3.Next();
                }
                if (next) ztab1.Next();
            }

            }
            catch
            {
                // Undo every object change made so far before passing the exception on.
                tr.Rollback();
                throw;
            }

            // Leftover rows on either side mean some amount could not be placed, so the whole
            // change is rolled back and 3 is returned.
            bool fehler = ztab1.RowCount != 0 || ztab2.RowCount != 0;
            if (!fehler) foreach (int s1 in LDDUmme.Keys) if (!LDDSumme.TryGetValue(s1, out var s2) || LDDUmme[s1] != s2) { fehler = true; break; }

            if (fehler)
            {
                tr.Rollback();
                return 3;
            }
            // Success returns 0, the same code as the early exit when nothing needed changing.
            tr.Commit();
            return 0;
        }

        /// <summary>
        /// Returns the absolute difference between the single-object total, without fapid, and the
        /// per-variant stock total of one variant over the storage areas that are not excluded.
        /// Example: objects 12 and stock 15 give 3.
        /// </summary>
        public static decimal LEO_LV_MengenChecker(int VariantenID) // Rückgabewert ist die Diskrepanz
        {
            string s = Format_ZuIgnorierendeLager(" AND lb.eTyp NOT IN{0}");
            if (s != "") s = " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + s + "\n";
            // Each subquery yields one row through IFNULL, so the cross join gives exactly one
            // value even with no rows at all.
            object o = DbConnection.Current.getScalar("SELECT ABS(a.SumMenge-b.SumBestand) AS Differenz FROM" + "\n"
            + " (SELECT IFNULL(SUM(leo.fpMenge),0) AS SumMenge" + "\n"
            + " FROM lagereinzelobjekte leo" + "\n"
            + " JOIN lagerplatz lp ON lp.LagerplatzID=leo.LagerplatzID AND leo.FApID IS NULL" + "\n"
            + s + " WHERE leo.VariantenID=" + VariantenID.ToString() + ") a," + "\n"
            + " (SELECT IFNULL(SUM(lv.fpBestand),0) AS SumBestand" + "\n"
            + " FROM lagervariante lv" + "\n"
            + " JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID" + "\n"
            + s + " WHERE lv.VariantenID=" + VariantenID.ToString() + ") b");
            return o == null ? 0 : o.ToNullsafeDecimal();
        }

        /// <summary>
        /// Advances the progress bar only while the wawi form exists and is visible, so batch runs
        /// without the form do not fail.
        /// </summary>
        internal static void PerformStep()
        {
            if (wawi != null && wawi.Visible) wawi.progressBar1.PerformStep();
        }

        /// <summary>
        /// Loads the base article data for one variant; a new instance starts empty and with
        /// negative stock allowed.
        /// </summary>
        public class ArtikelImLager
        {
            ArrayList varianten = new ArrayList();
            int basisArtikelID;

            int übergebeneVariantenID;

            /// <summary>
            /// Stays true if GetArtikel finds no row for the variant.
            /// </summary>
            bool negativbestandZulassen = true;

            string artikelnummer = "";

            public ArtikelImLager()
            {
            }

            public ArrayList VariantenIDs => varianten;

            public bool NegativbestandZulassen => negativbestandZulassen;

            public int BasisArtikelID => basisArtikelID;

            public int VariantenID => übergebeneVariantenID;

            public string Artikelnummer => artikelnummer;

            /// <summary>
            /// Reads the base article ID, the negative-stock flag and the article number through
            /// the variant. Without a matching row, all fields keep their previous values.
            /// </summary>
            public void GetArtikel(int VariantenID)
            {
                var dbString = "SELECT b.BasisartikelID,b.bNegativbestandZulassen,v.aArtikelnummer FROM basisartikel b JOIN varianten v ON v.BasisartikelID=b.BasisartikelID WHERE v.VariantenID=" + VariantenID.ToString();
                using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(dbString))
                    while (dr.Read())
                    {
                        // The ID is added once per row read, and repeated calls on the same
                        // instance append again.
                        varianten.Add(VariantenID);
                        basisArtikelID = dr.GetNullsafeInt("BasisartikelID", 0);
                        übergebeneVariantenID = VariantenID;
                        // Only the byte value 1 counts as allowed; any other value sets false.
                        negativbestandZulassen = dr.GetByte("bNegativbestandZulassen") == 1;
                        artikelnummer = dr.GetNullsafeString("aArtikelnummer");
                    }
            }
        }

        /// <summary>
        /// Holds actual (Ist) and target (Soll) values for ordered, in-production, reserved,
        /// committed and return quantities of one article at one place, all starting at zero.
        /// </summary>
        public class BestelltVerfügtAbweichnung
        {
            public decimal BestelltIst = 0;
            public decimal BestelltSoll = 0;
            public decimal InProduktionIst = 0;
            public decimal InProduktionSoll = 0;
            public decimal LeihSoll1 = 0;
            public decimal LeihSoll2 = 0;
            public decimal ReserviertIst = 0;
            public decimal ReserviertSoll = 0;
            public decimal RetoureEKIst = 0;
            public decimal RetoureEKSoll = 0;
            public decimal RetoureVKIst = 0;
            public decimal RetoureVKSoll = 0;
            public decimal VerfügtIst = 0;
            public decimal VerfügtSoll = 0;
            public int ArtikelID;
            public int LagerplatzID;
            public string Artikelnummer;
            public string Bezeichnung;
            public string Key;

            public BestelltVerfügtAbweichnung()
            {
            }
        }

        /// <summary>
        /// Pairs two values each for stock, ordered, produced and committed quantities of one
        /// article, with its number and description.
        /// </summary>
        public class ArtikelLagerwerteAbweichnung
        {
            public decimal Bestand = 0;
            public decimal Bestand2 = 0;
            public decimal Bestellt = 0;
            public decimal Bestellt2 = 0;
            public decimal Produziert = 0;
            public decimal Produziert2 = 0;
            public decimal Verfügt = 0;
            public decimal Verfügt2 = 0;
            public string ArtikelBezeichnung;
            public string Artikelnummer;

            public ArtikelLagerwerteAbweichnung()
            {
            }
        }
    }

    /// <summary>
    /// Display row for a stock inconsistency; it adds movement outflows, inflows, the article's own
    /// stock and the movement balance to the base fields.
    /// </summary>
    public class LagerInkonsistenzAnzeigeObjekt : BezeichnungObjekt
    {
        public decimal Auslagerungen;
        public decimal Einlagerungen;
        public decimal MengeArtikel;
        public decimal MengeLBW;

        public LagerInkonsistenzAnzeigeObjekt() { }
    }

    /// <summary>
    /// Base display fields for one variant at one place: single-object and per-variant stock
    /// amounts plus article number and description.
    /// </summary>
    public class BezeichnungObjekt
    {
        public int LagerplatzID;
        public int VariantenID;
        public decimal MengeLEO;
        public decimal MengeLV;
        public string ArtikelBezeichnung;
        public string ArtikelNummer;
    }

    /// <summary>
    /// Display row for one per-variant stock entry, with the place name starting as an empty
    /// string.
    /// </summary>
    public class LagerVariantenAnzeigeObjekt
    {
        public int ID;
        public int LagerplatzID;
        public decimal Menge;
        public string Lagerplatzbez = "";
        public Variante Artikel;
    }
}
