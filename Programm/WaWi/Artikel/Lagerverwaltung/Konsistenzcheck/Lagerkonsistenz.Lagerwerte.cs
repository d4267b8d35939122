/*
 * Checks and repairs stock figures for article variants as part of the inventory consistency
 * check. _update_TmpVerfügt works on the tmp_verfuegt work table: for each order position it
 * relocates or splits a row so its quantity follows the per-storage-location breakdown from order
 * objects or from bill-of-material positions, then writes the edits back.
 * GetArtikelLagerwerteAbweichnungen finds variants whose stored totals differ from the sums over
 * lagervariante, and ArtikelLagerwerteAbweichnungenReparieren overwrites differing totals with
 * those sums. The loading methods report to the progress dialog ipd when
 * PROGRESS_DLG_HAS_OWN_THREAD is set, stop early on abort and pump Windows messages between rows.
 * DropTmpTables removes the temporary tables and clears their flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using DatabaseLibrary;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary;
using WindowsControlLibrary.Belege;
using Tools;
using System.Text;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck {
    public partial class Lagerkonsistenz {
        /// <summary>
        /// Axz names the quantity column produced by the breakdown queries and Bxz the tmp_verfuegt
        /// column to correct; the split code only fills both columns when Bxz is fpVerfuegt_Soll or
        /// fpBestellt_Soll. The method runs two passes: first over rows without a bill-of-material
        /// component, then over rows with StklstPosID but no StklstPosID2. Each pass saves its
        /// edits with Update before the next one starts.
        /// </summary>
        private void _update_TmpVerfügt(String Axz, String Bxz) {
            // Per storage location, sums the positive object quantities of one order position into
            // the column named by {0} and the negated negative ones into fpObjVerfuegt_Leih. The
            // LEFT JOIN with IS NULL keeps only objects that no purchase object refers to yet. {1}
            // takes the position ID.
            String cmd = "SELECT bao.LagerplatzID,bap.fpMenge,SUM(IF(bao.fpMenge>0,bao.fpMenge,0)) AS {0},-SUM(IF(bao.fpMenge<0,bao.fpMenge,0)) AS fpObjVerfuegt_Leih\n"
          + " FROM bestellungartikelpositionen bap\n"
          + " JOIN einkaufbeleg eb ON bap.BestellungID=eb.BelegID\n"
          + " JOIN bestellungartikelobjekt bao ON bap.BestellungArtikelPositionenID=bao.BestellungArtikelPositionenID\n"
          + " LEFT JOIN einkaufartikelobjekt eao ON bao.BestellungArtikelObjektID=eao.BestellungArtikelObjektID\n"
          + " WHERE bap.BestellungArtikelPositionenID={1} AND eao.EinkaufArtikelObjektID IS NULL "
          + (ArtikelAnalyse ? " AND bap.ArtikelID = " + artikelID.ToString() : " ")
          + " GROUP BY bao.LagerplatzID";

            // PIdx is passed as the key column, and Update at the end uses it to write the changed
            // and deleted rows back to tmp_verfuegt.
            var tmpVerfuegtArtLP = new ZephirDataTable(dbConn,
                "tmp_verfuegt",
                "SELECT * FROM tmp_verfuegt WHERE StklstPosID IS NULL OR StklstPosID2 IS NULL",
                null,
                new String[] { "PIdx" });

            // The rows copied into tmp_verfuegt by InsertSelect go into the database directly, so
            // this cursor, opened earlier, does not visit them.
            while (!tmpVerfuegtArtLP.EOF) {
                // Formatting inserts Axz as the alias of the summed column and this row's position
                // ID as the filter.
                var dtLPhinweis = new ZephirDataTable(dbConn, String.Format(cmd, Axz, tmpVerfuegtArtLP.GetInt32("BestellungArtikelPositionenID")));
                if (dtLPhinweis.RowCount > 0) {
                    dtLPhinweis.First();
                    // AMenge is read but not used later in this pass.
                    var AMenge = dtLPhinweis.GetDecimal(Axz);
                    var BMenge = tmpVerfuegtArtLP.GetDecimal(Bxz);

                    // Rows with no positive quantity to distribute are left as they are.
                    if (BMenge <= 0) {
                        tmpVerfuegtArtLP.Next();
                        continue;
                    }
                    // A null LagerplatzID becomes 0, so it matches only breakdown rows whose
                    // location also reads as 0.
                    var LPIDofinterest = tmpVerfuegtArtLP.GetNullsafeInt("LagerplatzID", 0);
                    Decimal somme;
                    somme = 0;
                    dtLPhinweis.First();
                    // somme collects the quantities of every breakdown row at a location other
                    // than the row's own. The cursor moves on through RemoveRow in the
                    // other-location branch and through Next in the same-location branch.
                    while (!dtLPhinweis.EOF) {
                        var xyz = dtLPhinweis.GetDecimal(Axz);
                        if (dtLPhinweis.GetNullsafeInt("LagerplatzID", 0) != LPIDofinterest) {
                            // If the only remaining breakdown row holds the whole quantity at
                            // another location, the row is moved instead of split. Example: row at
                            // location 5 with 10, single breakdown row at location 3 with 10 gives
                            // location 3 with 10.
                            if (dtLPhinweis.RowCount == 1 && xyz == BMenge)
                                tmpVerfuegtArtLP["LagerplatzID"] = dtLPhinweis.GetNullsafeInt("LagerplatzID", 0);
                            else {
                                // The parameters list the columns of the copy. LagerplatzID takes
                                // the breakdown row's location.
                                ParameterArray parr = new ParameterArray(new Parameter[] {
                                        new Parameter("BestellungID"),
                                        new Parameter("BestellungArtikelPositionenID"),
                                        new Parameter("VariantenID"),
                                        new Parameter("fpLeih_Soll"),
                                        new Parameter("StklstPosID"),
                                        new Parameter("StklstPosID2"),
                                        new Parameter("bBestandfuehrung"),
                                        new Parameter("LagerplatzID",dtLPhinweis.GetValue("LagerplatzID")),
                                        new Parameter("RefLagerplanungID"),
                                        new Parameter("eTag"),

                                    });
                                // The share xyz is written to the column being corrected and the
                                // other of the two Soll columns is set to 0, so the copy carries
                                // only the split-off amount.
                                if (Bxz == "fpVerfuegt_Soll") {
                                    parr.Add(new Parameter(Bxz, xyz));
                                    parr.Add(new Parameter("fpBestellt_Soll", 0));
                                }
                                else if (Bxz == "fpBestellt_Soll") {
                                    parr.Add(new Parameter("fpVerfuegt_Soll", 0));
                                    parr.Add(new Parameter(Bxz, xyz));
                                }
                                // The copy is staged through tmp_verfuegt2, an empty clone of
                                // tmp_verfuegt's structure that is truncated before each use, so
                                // each InsertSelect reads from one table and writes into another.
                                dbConn.nonquery("CREATE TEMPORARY TABLE IF NOT EXISTS tmp_verfuegt2 SELECT * FROM tmp_verfuegt WHERE FALSE");
                                dbConn.nonquery("TRUNCATE tmp_verfuegt2");
                                
                                // Copies this row (selected by PIdx) into the staging table, then
                                // back into tmp_verfuegt as a new row.
                                dbConn.InsertSelect("tmp_verfuegt2", "tmp_verfuegt", "PIdx=" + tmpVerfuegtArtLP.GetString("PIdx"), parr.ToArray());
                                dbConn.InsertSelect("tmp_verfuegt", "tmp_verfuegt2", null, parr.ToArray());
                                // The original keeps what remains. Example: row at location 5 with
                                // 10 and breakdown location 3 with 4, location 5 with 6: a copy at
                                // location 3 with 4 is inserted and the original drops to 6.
                                tmpVerfuegtArtLP[Bxz] = tmpVerfuegtArtLP.GetDecimal(Bxz) - xyz;
                            }
                            somme += xyz;
                            // No Next follows in this branch, so the loop relies on RemoveRow to
                            // leave the cursor on the following breakdown row.
                            dtLPhinweis.RemoveRow();
                        }
                        else {
                            // The row's own location is settled only once it is the last breakdown
                            // row left. Earlier visits just step past it with Next.
                            if (dtLPhinweis.RowCount == 1) {
                                if (somme < BMenge) {
                                    var rest = BMenge - somme;
                                    // rest equals BMenge only when somme is 0, so the column is
                                    // rewritten only if something was split off. In the example
                                    // above, rest is 10 − 4 = 6.
                                    if (rest != BMenge) {
                                        tmpVerfuegtArtLP[Bxz] = rest;
                                    }
                                }
                                else {
                                    // If the other locations already account for the whole
                                    // quantity, the row is removed from tmp_verfuegt.
                                    tmpVerfuegtArtLP.DeleteRow();
                                }
                                dtLPhinweis.RemoveRow();
                            }
                            dtLPhinweis.Next();
                        }
                    }
                    if (dtLPhinweis.RowCount == 0) {
                        tmpVerfuegtArtLP.Next();
                        continue;
                    }
                }
                tmpVerfuegtArtLP.Next();
            }
            // Writes this pass's assignments and deletions to tmp_verfuegt before the
            // bill-of-material pass reads the table again.
            tmpVerfuegtArtLP.Update();
            // Breakdown for one component ({2}) of a position's bill of materials. The open
            // quantity (fpMenge − fpAbgerufeneMenge) is multiplied by each per-location component
            // quantity. The location falls back from the component object to the component
            // position to {3}. Only stock-managed components and positions with an open quantity
            // of at least 1E-4 in absolute value are included.
            cmd = "SELECT COALESCE(so1.LagerplatzID,sp1.LagerplatzID,{3}) AS LagerplatzID,(bap.fpMenge-bap.fpAbgerufeneMenge)*sp1.fpMenge,\n"
              + "SUM(IF(so1.fpMenge*(bap.fpMenge-bap.fpAbgerufeneMenge)>0,so1.fpMenge*(bap.fpMenge-bap.fpAbgerufeneMenge),0)) AS {0},\n"
              + "-SUM(IF(so1.fpMenge*(bap.fpMenge-bap.fpAbgerufeneMenge)<0,so1.fpMenge*(bap.fpMenge-bap.fpAbgerufeneMenge),0)) AS fpObjVerfuegt_Leih\n"
              + " FROM bestellungartikelpositionen bap\n"
              + " JOIN einkaufbeleg eb ON bap.BestellungID=eb.BelegID\n"
              + " JOIN stklst_positionen sp1 ON bap.StuecklisteID=sp1.StuecklistenID AND sp1.Stklst_PosID={2}\n"
              + " LEFT JOIN stklst_posobj so1 ON sp1.Stklst_PosID=so1.StklstPosID\n"
              + " JOIN varianten v ON sp1.ArtikelID=v.VariantenID\n"
              + " JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID\n"
              + " WHERE bap.BestellungArtikelPositionenID={1} AND b.bBestandfuehrung=1 AND StuecklisteID IS NOT NULL AND\n"
              + " ABS(bap.fpMenge-bap.fpAbgerufeneMenge)>=1E-4\n"
              + (ArtikelAnalyse ? $" AND v.VariantenID = {artikelID}" : " ")
              + " GROUP BY sp1.Stklst_PosID,so1.LagerplatzID";
            // The standard warehouse's ID serves both as the query fallback location and as the
            // location of rows without LagerplatzID.
            var tgt = LagerEinrichtung.GetEinrichtung().Standardlager.ID;
            // The second pass covers rows that have StklstPosID but not StklstPosID2.
            tmpVerfuegtArtLP = new ZephirDataTable(dbConn,
                "tmp_verfuegt",
                "SELECT * FROM tmp_verfuegt WHERE StklstPosID IS NOT NULL AND StklstPosID2 IS NULL",
                null,
                new String[] { "PIdx" });

            while (!tmpVerfuegtArtLP.EOF) {
                // Axz, position ID, component position ID and the fallback location fill
                // placeholders {0} to {3} in that order.
                var dtLPhinweis = new ZephirDataTable(dbConn, String.Format(cmd, Axz, tmpVerfuegtArtLP.GetInt32("BestellungArtikelPositionenID"), tmpVerfuegtArtLP.GetString("StklstPosID"), tgt));
                if (dtLPhinweis.RowCount > 0) {
                    dtLPhinweis.First();
                    var AMenge = dtLPhinweis.GetDecimal(Axz);
                    var BMenge = tmpVerfuegtArtLP.GetDecimal(Bxz);

                    // Rows without a location are treated as sitting in the standard warehouse,
                    // which matches the fallback used in the query.
                    var LPIDofinterest = (tmpVerfuegtArtLP.IsDBNull("LagerplatzID")) ? tgt : tmpVerfuegtArtLP.GetInt32("LagerplatzID");
                    decimal somme;
                    somme = 0;
                    dtLPhinweis.First();
                    while (!dtLPhinweis.EOF) {
                        var xyz = dtLPhinweis.GetDecimal(Axz);
                        if (dtLPhinweis.GetNullsafeInt("LagerplatzID", 0) != LPIDofinterest) {
                            // Unlike the first pass, somme is increased before the single-row
                            // test. A lone remaining row therefore moves the whole row only when
                            // it, together with the amounts already split off, equals BMenge.
                            // Example: BMenge 8, single row at location 4 with 8 gives location 4
                            // with 8.
                            somme += xyz;
                            if (dtLPhinweis.RowCount == 1 && BMenge == somme) {
                                // The row keeps only this location's share, and other shares were
                                // already copied out.
                                tmpVerfuegtArtLP[Bxz] = xyz;
                                tmpVerfuegtArtLP["LagerplatzID"] = dtLPhinweis.GetNullsafeInt("LagerplatzID", 0);
                            }
                            else {
                                ParameterArray parr = new ParameterArray(new Parameter[] {
                                        new Parameter("BestellungID"),
                                        new Parameter("BestellungArtikelPositionenID"),
                                        new Parameter("VariantenID"),
                                        new Parameter("fpLeih_Soll"),
                                        new Parameter("StklstPosID"),
                                        new Parameter("StklstPosID2"),
                                        new Parameter("bBestandfuehrung"),
                                        new Parameter("LagerplatzID",dtLPhinweis.GetValue("LagerplatzID")),
                                        new Parameter("RefLagerplanungID"),
                                        new Parameter("eTag"),

                                    });
                                if (Bxz == "fpVerfuegt_Soll") {
                                    parr.Add(new Parameter(Bxz, xyz));
                                    parr.Add(new Parameter("fpBestellt_Soll", 0));
                                }
                                else if (Bxz == "fpBestellt_Soll") {
                                    parr.Add(new Parameter("fpVerfuegt_Soll", 0));
                                    parr.Add(new Parameter(Bxz, xyz));
                                }
                                dbConn.nonquery("CREATE TEMPORARY TABLE IF NOT EXISTS tmp_verfuegt2 SELECT * FROM tmp_verfuegt WHERE FALSE");
                                dbConn.nonquery("TRUNCATE tmp_verfuegt2");
                                
                                dbConn.InsertSelect("tmp_verfuegt2", "tmp_verfuegt", "PIdx=" + tmpVerfuegtArtLP.GetString("PIdx"), parr.ToArray());
                                dbConn.InsertSelect("tmp_verfuegt", "tmp_verfuegt2", null, parr.ToArray());
                                // Same split as in the first pass: the copy takes xyz and the
                                // original is reduced by it.
                                tmpVerfuegtArtLP[Bxz] = tmpVerfuegtArtLP.GetDecimal(Bxz) - xyz;
                            }
                            // Removing the row advances the cursor, as in the first pass.
                            dtLPhinweis.RemoveRow();
                        }
                        else {
                            if (dtLPhinweis.RowCount == 1) {
                                if (somme < BMenge) {
                                    var rest = BMenge - somme;
                                    if (rest != BMenge) {
                                        tmpVerfuegtArtLP[Bxz] = rest;
                                    }
                                }
                                else {
                                    tmpVerfuegtArtLP.DeleteRow();
                                }
                                dtLPhinweis.RemoveRow();
                            }
                            dtLPhinweis.Next();
                        }
                    }

                    if (dtLPhinweis.RowCount == 0) {
                        tmpVerfuegtArtLP.Next();
                        continue;
                    }
                }
                tmpVerfuegtArtLP.Next();
            }
            // Saves the bill-of-material pass's edits to tmp_verfuegt.
            tmpVerfuegtArtLP.Update();
        }

        public void ArtikelLagerwerteAbweichnungenReparieren() {
            // Sets each variant's stock, ordered, committed and in-production totals to the sums
            // of its lagervariante rows, only for variants with an empty aAddon and at least one
            // differing total. A variant without lagervariante rows gets NULL sums, so the
            // comparisons are never true and it is left untouched. Unlike the check, this sums
            // every storage area and also compares fpProduziert.
            dbConn.nonquery("update varianten v set v.fpbestand=(select(sum(lv.fpbestand))from lagervariante lv where lv.variantenID=v.variantenID),\n"
                + "v.fpbestellt=(select(sum(lv.fpbestellt))from lagervariante lv where lv.variantenID=v.variantenID),\n"
                + "v.fpverfuegt=(select(sum(lv.fpverfuegt))from lagervariante lv where lv.variantenID=v.variantenID),\n"
                + "v.fpProduziert=(select(sum(lv.fpInProduktion))from lagervariante lv where lv.variantenID=v.variantenID)\n"
                + "where v.aAddon=''\n"
                + "AND(v.fpbestand!=(select(sum(lv.fpbestand))from lagervariante lv where lv.variantenID=v.variantenID)\n"
                + "or v.fpbestellt!=(select(sum(lv.fpbestellt))from lagervariante lv where lv.variantenID=v.variantenID)\n"
                + "or v.fpverfuegt!=(select(sum(lv.fpverfuegt))from lagervariante lv where lv.variantenID=v.variantenID)\n"
                + "or v.fpProduziert!=(select(sum(lv.fpInProduktion))from lagervariante lv where lv.variantenID=v.variantenID))");
        }

        /// <summary>
        /// Linear search for the variant ID, first in Leo, then in LV. Both lists must be non-null.
        /// </summary>
        public bool CheckIfIncludes(List<BezeichnungObjekt> Leo, List<BezeichnungObjekt> LV, Int32 Variante) {
            foreach (BezeichnungObjekt Leo2 in Leo) {
                if (Leo2.VariantenID == Variante)
                    return true;
            }
            foreach (BezeichnungObjekt LV3 in LV) {
                if (LV3.VariantenID == Variante)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Linear membership test on plain IDs.
        /// </summary>
        public bool CheckIfIncludes(List<Int32> AL, Int32 Variante) {
            foreach (Int32 LV in AL) {
                if (LV == Variante)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Entries match by VariantenID alone, whatever their other fields hold.
        /// </summary>
        public bool CheckIfIncludes(List<LagerInkonsistenzAnzeigeObjekt> AL, LagerInkonsistenzAnzeigeObjekt Liao) {
            foreach (LagerInkonsistenzAnzeigeObjekt Liao2 in AL) {
                if (Liao2.VariantenID == Liao.VariantenID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Items are compared with ==.
        /// </summary>
        public bool CheckIfIncludes(List<Lagerkonsistenz.Lagerreparaturart> AL, Lagerkonsistenz.Lagerreparaturart lra) {
            foreach (Lagerkonsistenz.Lagerreparaturart item in AL) {
                if (item == lra)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// GetArtikelZuVarianten uses this to skip variants already collected. Matching is by
        /// VariantenID.
        /// </summary>
        public bool CheckIfIncludesVariantenID(List<Lagerkonsistenz.ArtikelImLager> AL, Int32 VariantenID) {
            foreach (Lagerkonsistenz.ArtikelImLager Ail in AL) {
                if (Ail.VariantenID == VariantenID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each drop has its own empty catch, so one failing table does not stop the others. The
        /// outer catch only traces errors from outside those blocks, and the flags are cleared only
        /// if that point is reached.
        /// </summary>
        internal void DropTmpTables() {
            try {
                foreach (var Tables in tmpTables) {
                    try {
                        // tmpTable is placed directly before the word TABLE, so it must be empty
                        // or end with a space.
                        dbConn.nonquery($"DROP {tmpTable }TABLE IF EXISTS {Tables}");
                    }
                    catch {
                    }
                }
                // eines is fixed at 1, so Suffix is empty and the table dropped is
                // tmp_einkauffaktor.
                var eines = 1;
                var Suffix = eines == 1 ? "" : eines.ToString();
                try {
                    dbConn.nonquery($"DROP {tmpTable}TABLE IF EXISTS tmp_einkauffaktor{Suffix}");
                }
                catch {
                }
                // The flags are cleared after the drops, so they no longer report these temporary
                // tables as existing.
                tmpVerfügt = false;
                tmpBestellt = false;
                tmpBVwoBeleg = false;
                tmpReserviert = false;
                tmpInProduktion = false;
            }
            catch (Exception exc) {
                Trace.WriteLine(exc.Message, "Lagerkonsistenz::DropTmpTables");
            }
        }

        /// <summary>
        /// Builds the document label as the short code of the document type, a space, then
        /// aBelegnummer.
        /// </summary>
        private String Format_Belegnummer(ZephirDataTable ZDT) {
            var belegnummer = "";
            try {
                // If the type cannot be read or mapped, the exception is swallowed and the label
                // is just the number.
                belegnummer = BelegeToolkit.BelegTypKurzzeichen((BelegTyp)ZDT.GetInt32("BelegTyp")) + " ";//kurznamen des Belegtyps
            }
            catch {
            }

            return belegnummer += ZDT.GetString("aBelegnummer");
        }

        /// <summary>
        /// Returns the first matching entry's storage-in total for E or storage-out total for A. A
        /// match with any other movement value lets the search go on. 0 is returned when nothing
        /// matches.
        /// </summary>
        public Decimal GetAE(List<LagerInkonsistenzAnzeigeObjekt> AL, LagerInkonsistenzAnzeigeObjekt Liao, Lagerbewegungen LB) {
            foreach (LagerInkonsistenzAnzeigeObjekt LIAO in AL) {
                if (LIAO.VariantenID == Liao.VariantenID) {
                    if (LB == Lagerbewegungen.E)
                        return LIAO.Einlagerungen;
                    else if (LB == Lagerbewegungen.A)
                        return LIAO.Auslagerungen;
                }
            }
            return Decimal.Zero;
        }

        /// <summary>
        /// Loads the IDs of stock-managed variants above 1. The array is sized from dr.Rows and
        /// filled in read order.
        /// </summary>
        private Int32[] GetAllVariantenIDs() {
            var dr = dbConn.getResultReaderEx("SELECT v.VariantenID FROM varianten v JOIN basisartikel b ON b.BasisartikelID=v.BasisartikelID WHERE v.VariantenID>1 AND b.bBestandfuehrung=1");
            if (dr != null) {
                // Abort is checked before loading starts; in that case null is returned instead of
                // an array.
                if (PROGRESS_DLG_HAS_OWN_THREAD) {
                    if (ipd.Aborted == false) {
                        ipd.IncrementGesamt(1);
                        ipd.SetEinzelMinimum(0);
                        ipd.SetEinzelMaximum(dr.Rows);
                        ipd.SetEinzelCaption(Sprachtools.Translate("Lade Artikelvariante"));
                        Application.DoEvents();
                    }
                    else
                        return null;
                }
                else
                    Application.DoEvents();
            }
            var doneloading = 0;
            var VariantenIDs = new Int32[dr.Rows];
            while (dr.Read()) {
                VariantenIDs[doneloading] = dr.GetInt32("VariantenID");
                ++doneloading;
                if (PROGRESS_DLG_HAS_OWN_THREAD) {
                    if (ipd.Aborted == false) {
                        // The detail bar moves in steps of 10 after every tenth ID. Example: 25
                        // IDs advance it by 20.
                        if (doneloading % 10 == 0)
                            ipd.IncrementEinzel(10);
                    }
                    else
                        return VariantenIDs;
                }
                Application.DoEvents();
            }

            return VariantenIDs;
        }

        /// <summary>
        /// Reports variants whose stored stock, ordered or committed totals differ from the
        /// lagervariante sums, with both sets of values. fpProduziert is loaded but plays no part
        /// in the selection.
        /// </summary>
        public ArtikelLagerwerteAbweichnung[] GetArtikelLagerwerteAbweichnungen() {
            List<ArtikelLagerwerteAbweichnung> AL = new List<ArtikelLagerwerteAbweichnung>();
            // Format_ZuIgnorierendeLager fills {0} with the storage-area types to leave out. An
            // empty result means no lagerbereich join and no exclusion, so all locations are
            // summed.
            var ZuIgnorieren = Format_ZuIgnorierendeLager(" AND lb.eTyp NOT IN{0}");
            if (ZuIgnorieren != "") {
                ZuIgnorieren = " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + ZuIgnorieren;
            }
            // The derived table x sums lagervariante per stock-managed variant above 1. The outer
            // comparison keeps only variants where at least one of the three totals differs.
            var cmd = "SELECT aArtikelnummer,abez,v.fpbestand,v.fpbestellt,v.fpverfuegt,v.fpProduziert,x.*\n"
                + " FROM varianten v,\n"
                + " (SELECT SUM(lv.fpBestand) AS fpBestand2,SUM(lv.fpBestellt) AS fpBestellt2,SUM(lv.fpVerfuegt) AS fpVerfuegt2,SUM(lv.fpInProduktion) AS fpProduziert2,v.VariantenID AS varid\n"
                + " FROM lagervariante lv\n"
                + " JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID\n"
                + ZuIgnorieren + " JOIN varianten v ON lv.VariantenID=v.VariantenID AND v.VariantenID > 1\n"
                + " JOIN basisartikel b ON v.BasisartikelID=b.BasisartikelID AND b.bBestandfuehrung=1 GROUP BY v.VariantenID) x\n"
                + " WHERE x.varid=v.variantenid AND\n"
                + " (x.fpBestand2<>v.fpBestand OR x.fpBestellt2<>v.fpBestellt OR x.fpVerfuegt2<>v.fpVerfuegt)";
            using (DataReaderEx DR = dbConn.getResultReaderEx(cmd)) {
                if (DR != null) {
                    // An abort before reading returns null. An abort while reading returns the
                    // deviations collected so far.
                    if (PROGRESS_DLG_HAS_OWN_THREAD) {
                        if (ipd.Aborted == false) {
                            ipd.SetEinzelMinimum(0);
                            ipd.SetEinzelMaximum(DR.Rows);
                            ipd.ResetEinzelProgress();
                            ipd.SetEinzelCaption(Sprachtools.Translate("Analysiere Lagerwerte für Artikel"));
                            Application.DoEvents();
                        }
                        else
                            return null;
                    }
                    else
                        Application.DoEvents();
                }
                var ended = 0;
                // Each result row becomes one deviation: the stored totals from varianten and the
                // summed totals ending in 2.
                while (DR.Read()) {
                    var bad = new Lagerkonsistenz.ArtikelLagerwerteAbweichnung();
                    bad.Artikelnummer = DR.GetString("aArtikelnummer");
                    bad.ArtikelBezeichnung = DR.GetString("aBez");
                    bad.Bestand = DR.GetDecimal("fpBestand");
                    bad.Verfügt = DR.GetDecimal("fpVerfuegt");
                    bad.Bestellt = DR.GetDecimal("fpBestellt");
                    bad.Produziert = DR.GetDecimal("fpProduziert");
                    bad.Bestand2 = DR.GetDecimal("fpBestand2");
                    bad.Verfügt2 = DR.GetDecimal("fpVerfuegt2");
                    bad.Bestellt2 = DR.GetDecimal("fpBestellt2");
                    bad.Produziert2 = DR.GetDecimal("fpProduziert2");
                    AL.Add(bad);
                    if (PROGRESS_DLG_HAS_OWN_THREAD) {
                        if (ipd.Aborted == false) {
                            if ((++ended % 10) == 0)
                                ipd.IncrementEinzel(10);
                        }
                        else
                            return AL.ToArray();
                    }
                    Application.DoEvents();
                }
            }

            return AL.ToArray();
        }

        /// <summary>
        /// Loads the article data for each variant ID, keeps one entry per VariantenID and leaves
        /// out variant 1. The duplicate check is a linear scan of the list built so far.
        /// </summary>
        public List<Lagerkonsistenz.ArtikelImLager> GetArtikelZuVarianten(Int32[] Varianten) {
            List<Lagerkonsistenz.ArtikelImLager> Variants = new List<Lagerkonsistenz.ArtikelImLager>();
            // An abort at this point is not acted on; the loop checks it only after the first
            // variant has been handled.
            if (PROGRESS_DLG_HAS_OWN_THREAD) {
                if (ipd.Aborted == false) {
                    ipd.SetEinzelMinimum(0);
                    ipd.SetEinzelMaximum(Varianten.Length);
                    ipd.ResetEinzelProgress();
                    ipd.SetEinzelCaption(Sprachtools.Translate("Lade Artikel zu Artikelvariante"));
                    ipd.IncrementGesamt(1);
                    Application.DoEvents();
                }
            }
            else
                Application.DoEvents();

            foreach (Int32 item in Varianten) {
                var Artikel = new Lagerkonsistenz.ArtikelImLager();
                Artikel.GetArtikel(item);
                // Duplicates are checked by the VariantenID that GetArtikel loaded, not by the
                // input ID.
                if (CheckIfIncludesVariantenID(Variants, Artikel.VariantenID) == false && Artikel.VariantenID != 1)//Variante 1 nicht mit in der Anzeige zulassen
                {
                    Variants.Add(Artikel);
                }
                if (PROGRESS_DLG_HAS_OWN_THREAD) {
                    if (ipd.Aborted == false) {
                        // The step is keyed on the variant ID value, not on a counter. Example:
                        // IDs 10, 15 and 20 advance the bar twice.
                        if ((item % 10) == 0)
                            ipd.IncrementEinzel(10);
                    }
                    else
                        return Variants;
                }
                Application.DoEvents();
            }

            return Variants;
        }

        /// <summary>
        /// Loads a single variant's article data without a duplicate check or progress reporting.
        /// </summary>
        public Lagerkonsistenz.ArtikelImLager GetArtikelZuVariante(Int32 V) {
            var ail = new Lagerkonsistenz.ArtikelImLager();
            ail.GetArtikel(V);
            return ail;
        }

        /// <summary>
        /// ArtikelSuche.Artikel treats ID as a basis article and reads the stock of its variant
        /// with an empty aaddon. Any other value reads the variant's own stock. Only the first
        /// result row is used, and no row gives 0.
        /// </summary>
        public Decimal GetBestandLautArtikel(Int32 ID, Lagerkonsistenz.ArtikelSuche A) {
            String cmd;
            if (A == ArtikelSuche.Artikel)
                cmd = "SELECT v.fpBestand FROM Basisartikel b JOIN varianten v ON v.BasisartikelID=b.BasisartikelID AND v.aaddon='' WHERE b.BasisartikelID=" + ID.ToString();
            else
                cmd = "SELECT fpBestand FROM varianten WHERE VariantenID=" + ID.ToString();

            using (var DR = dbConn.getResultReaderEx(cmd)) {
                if (DR.Read()) {
                    return DR.GetDecimal("fpBestand");
                }
                else
                    return Decimal.Zero;
            }
        }
    }
}
