/*
 * Checks stock consistency for article variants by comparing booked quantities with values
 * recomputed from documents and from storage records. GetBestelltVerfügtAbweichnungen runs a fixed
 * chain of temp-table builders and then collects deviations from three sources into one list. The
 * other methods read per-variant quantities from lagerbewegung, lagervariante and
 * lagereinzelobjekte, and look them up by VariantenID for comparison and display. Across calls the
 * class shares dbConn, the ArtikelAnalyse flag with the field artikelID that narrows queries to
 * one variant, the stored lager difference table zdtLVDiff and the progress dialog ipd.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Daten.Basis;

using WaWi.Artikel;

using Lager = WaWi.Artikel.Lagerverwaltung.Lager;


using DatabaseLibrary;

using Daten.Basis.Formulare;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    #region Class Lagerkonsistenz
    public partial class Lagerkonsistenz
    {
        #region Konsistenzen mit summierten VariantenIDs

        /// <summary>
        /// Builds the deviation list in three stages: differences read from tmp_diff_lagerplanung,
        /// return deviations computed in SQL, and rows of the lagervariante comparison table. Five
        /// typed passes through Make_BestelltVerfügtAbweichnung then follow. The builder calls
        /// above the readers must keep their order, because each reader queries tables that those
        /// builders produce.
        /// </summary>
        public BestelltVerfügtAbweichnung[] GetBestelltVerfügtAbweichnungen(int ArtikelID)
        {
            
               // Stored on the instance before any of the builder calls below run.
               this.ArtikelID = ArtikelID;
            

            // Einstellung ermitteln, ob Lagerbewegungen schon bei angelegtem Beleg gebucht werden, oder erst wenn der Beleg abgeschlossen wird
            this.sqlNurAbgeschlosseneBelege = dbConn.gettext("SELECT bLagerbewegungBeimAbschliessen FROM wawieinrichtung") == "1" ? " AND eb.bGebucht=1" : "";

            // Planning rows with a negative CheckTag are deleted, then CheckTag is reset to 0.
            // When ArtikelAnalyse is set, the reset covers only the analysed variant. The return
            // query further down reads only rows with CheckTag=0.
            dbConn.nonquery("DELETE FROM lagerplanung WHERE CheckTag<0");
            // The lone space in the false branch leaves the UPDATE without a WHERE clause, so
            // every planning row is reset.
            dbConn.nonquery("UPDATE lagerplanung SET CheckTag=0" + (ArtikelAnalyse == false ? " " : " WHERE VariantenID = " + artikelID.ToString()));
            Make_TmpFaktorTabelle();
            // The ordered and allocated temp tables are built twice: with true before
            // _Bestellt_Verfügt_abgleichen and with false after it. The comparison step therefore
            // runs between the two passes.
            Make_TmpBestellt(true);
            Make_TmpVerfügt(true);
            _Bestellt_Verfügt_abgleichen();
            Make_TmpBestellt(false);
            Make_TmpVerfügt(false);
            Make_TmpReserviert();
            Make_TmpRetoure();
            Make_TmpInProduktion();
            Make_TmpLagerplanung();
            Make_TmpLagervarianten();

            // The result is kept in zdtLVDiff and is read only in the third collection loop below,
            // after its cursor is moved back to the first row.
            zdtLVDiff = LV_Vergleich(true);

            Make_TmpDiffLagerplanung();

            Make_Tmp_BV_ohne_offene_Belege();
            
            List<BestelltVerfügtAbweichnung> bvaL = new List<BestelltVerfügtAbweichnung>();
            
            Make_ZuoTab_LP();
            
            #region debug tool
            // When debug is set, the full contents of tmp_diff_lagerplanung are loaded into a data
            // table.
            if (this.debug == true)
            {
                ZephirDataTable ZDT = new ZephirDataTable(dbConn, "SELECT * FROM tmp_diff_lagerplanung");
            #endregion
            }
            // The inner join with varianten supplies the article number and name. Difference rows
            // whose VariantenID has no variant row are left out.
            string sql = "SELECT v.VariantenID,v.aArtikelnummer,v.aBez,tv.* FROM tmp_diff_lagerplanung tv JOIN varianten v on tv.VariantenID=v.VariantenID";
            using (DataReaderEx rdr1 = dbConn.getResultReaderEx(sql))
            {
                // The progress advances once per query, not once per row read.
                PerformStep();
                while (rdr1.Read() == true)
                {
                    var bva = new BestelltVerfügtAbweichnung();

                    bva.ArtikelID = rdr1.GetInt32("VariantenID");
                    bva.Artikelnummer = rdr1.GetString("aArtikelnummer");
                    bva.Bezeichnung = rdr1.GetString("aBez");
                    bva.BestelltIst = rdr1.GetDecimal("fpBestellt_Ist");
                    bva.BestelltSoll = rdr1.GetDecimal("fpBestellt_Soll");
                    bva.VerfügtIst = rdr1.GetDecimal("fpVerfuegt_Ist");
                    bva.VerfügtSoll = rdr1.GetDecimal("fpVerfuegt_Soll");
                    // Only the first loan target comes from the query; LeihSoll2 is fixed at zero
                    // for these entries.
                    bva.LeihSoll1 = rdr1.GetDecimal("fpLeih_Soll");
                    bva.LeihSoll2 = 0;
                    bva.ReserviertIst = rdr1.GetDecimal("fpReserviert_Ist");
                    bva.ReserviertSoll = rdr1.GetDecimal("fpReserviert_Soll");
                    bva.InProduktionIst = rdr1.GetDecimal("fpInProduktion_Ist");
                    bva.InProduktionSoll = rdr1.GetDecimal("fpInProduktion_Soll");
                    bva.RetoureEKIst = rdr1.GetDecimal("fpRetoureEK_Ist");
                    bva.RetoureVKIst = rdr1.GetDecimal("fpRetoureVK_Ist");
                    bva.RetoureEKSoll = rdr1.GetDecimal("fpRetoureEK_Soll");
                    bva.RetoureVKSoll = rdr1.GetDecimal("fpRetoureVK_Soll");
                    // A NULL storage place is read as 0.
                    bva.LagerplatzID = rdr1.GetNullsafeInt("LagerplatzID", 0);

                    // Every row of this table is added without a further check, tagged with
                    // LK_LP2.
                    bva.Key = LK_LP2;

                    bvaL.Add(bva);

                } // end while rdr1.Read
            }


            // Three sub-selects are joined with UNION ALL. Planning rows of type 7 are summed as
            // the EK return actual, and rows of type 6 as the VK return actual. tmp_retoure rows
            // with RefLagerplanungID=0 give the targets: bestellt as the EK target and verfügt as
            // the VK target. The outer query groups by variant and storage place, so each pair
            // yields one row holding both target and actual. When ArtikelAnalyse is set, every
            // sub-select is limited to artikelID.
            string sql2 =
            "SELECT VariantenID,aArtikelnummer,aBez,LagerplatzID,\n" +
            "SUM(fpRetoureEK_Soll) AS fpRetoureEK_Soll,SUM(fpRetoureEK_Ist) AS fpRetoureEK_Ist,\n" +
            "SUM(fpRetoureVK_Soll) AS fpRetoureVK_Soll,SUM(fpRetoureVK_Ist) AS fpRetoureVK_Ist\n" +
            "FROM\n" +
            "(SELECT v.VariantenID,v.aArtikelnummer,v.aBez,lp.LagerplatzID,\n" +
            "0 AS fpRetoureEK_Soll,0 AS fpRetoureVK_Soll,\n" +
            "SUM(lp.fpMenge) AS fpRetoureEK_Ist,0 AS fpRetoureVK_Ist\n" +
            "FROM lagerplanung lp\n" +
            "JOIN varianten v ON lp.VariantenID=v.VariantenID\n" +
            "WHERE lp.ePlanungstyp=7 AND lp.CheckTag=0\n" + (ArtikelAnalyse == false ? " " : " AND v.VariantenID = " + artikelID.ToString()) + 
            " GROUP BY lp.VariantenID,lp.LagerPlatzID\n" +
            "UNION ALL\n" +
            "SELECT v.VariantenID,v.aArtikelnummer,v.aBez,lp.LagerplatzID,\n" +
            "0 AS fpRetoureEK_Soll,0 AS fpRetoureVK_Soll,\n" +
            "0 AS fpRetoureEK_Ist,SUM(lp.fpMenge) AS fpRetoureVK_Ist\n" +
            "FROM lagerplanung lp\n" +
            "JOIN varianten v ON lp.VariantenID=v.VariantenID\n" +
            "WHERE lp.ePlanungstyp=6 AND lp.CheckTag=0\n" + (ArtikelAnalyse == false ? " " : " AND v.VariantenID = " + artikelID.ToString()) +
            " GROUP BY lp.VariantenID,lp.LagerPlatzID\n" +
            "UNION ALL\n" +
            "SELECT v.VariantenID,v.aArtikelnummer,v.aBez,tr.LagerplatzID,\n" +
            "SUM(tr.fpBestellt_Soll) AS fpRetoureEK_Soll,SUM(tr.fpVerfuegt_Soll) AS fpRetoureVK_Soll,\n" +
            "0 AS fpRetoureEK_Ist,0 AS fpRetoureVK_Ist\n" +
            "FROM tmp_retoure tr\n" +
            "JOIN varianten v ON tr.VariantenID=v.VariantenID\n" +
            "WHERE tr.RefLagerplanungID=0\n" + (ArtikelAnalyse == false ? " " : " AND v.VariantenID = " + artikelID.ToString()) + 
            " GROUP BY tr.VariantenID,tr.LagerPlatzID) a\n" +
            "GROUP BY VariantenID,LagerPlatzID\n"+
            "ORDER BY VariantenID,LagerPlatzID";

            // Only grouped rows where target and actual differ are added. Other
            // fields of these entries keep the defaults of a new object.
            using(DataReaderEx rdr2 = dbConn.getResultReaderEx(sql2))
            {
                PerformStep();
                while (rdr2.Read() == true)
                {
                    BestelltVerfügtAbweichnung bva = new BestelltVerfügtAbweichnung();

                    bva.ArtikelID = rdr2.GetInt32("VariantenID");
                    bva.Artikelnummer = rdr2.GetString("aArtikelnummer");
                    bva.Bezeichnung = rdr2.GetString("aBez");
                    bva.RetoureEKIst = rdr2.GetDecimal("fpRetoureEK_Ist");
                    bva.RetoureVKIst = rdr2.GetDecimal("fpRetoureVK_Ist");
                    bva.RetoureEKSoll = rdr2.GetDecimal("fpRetoureEK_Soll");
                    bva.RetoureVKSoll = rdr2.GetDecimal("fpRetoureVK_Soll");
                    bva.LagerplatzID = rdr2.GetNullsafeInt("LagerplatzID",0);
                    bva.Key = "RT (Retoure)";

                    // Example: variant 5 at place 2 with type-7 planning summing to 3 and a
                    // bestellt target of 4 gives EK actual 3 against EK target 4, so the entry is
                    // added. With 4 against 4 and equal VK values it is dropped.
                    if (bva.RetoureEKIst != bva.RetoureEKSoll || bva.RetoureVKIst != bva.RetoureVKSoll)
                        bvaL.Add(bva);
                    
                }
            }

            // zdtLVDiff was filled earlier in this method, so its cursor is set back to the first
            // row before reading.
            zdtLVDiff.First();
            while (zdtLVDiff.EOF == false)
            {
                var bva = new BestelltVerfügtAbweichnung();

                bva.ArtikelID = zdtLVDiff.GetInt32("VariantenID");
                bva.Artikelnummer = zdtLVDiff.GetString("aArtikelnummer");
                bva.Bezeichnung = zdtLVDiff.GetString("aBez");
                bva.BestelltIst = zdtLVDiff.GetNullsafeDecimal("fpBestellt_Ist");
                bva.BestelltSoll = zdtLVDiff.GetNullsafeDecimal("fpBestellt_Soll");
                bva.VerfügtIst = zdtLVDiff.GetNullsafeDecimal("fpVerfuegt_Ist");
                bva.VerfügtSoll = zdtLVDiff.GetNullsafeDecimal("fpVerfuegt_Soll");
                // Both loan fields are zero for entries from the lagervariante comparison.
                bva.LeihSoll1 = 0m;
                bva.LeihSoll2 = 0m;
                bva.ReserviertIst = zdtLVDiff.GetNullsafeDecimal("fpReserviert_Ist");
                bva.ReserviertSoll = zdtLVDiff.GetNullsafeDecimal("fpReserviert_Soll");
                bva.RetoureEKIst = zdtLVDiff.GetNullsafeDecimal("fpRetoureEK_Ist");
                bva.RetoureVKIst = zdtLVDiff.GetNullsafeDecimal("fpRetoureVK_Ist");
                bva.RetoureEKSoll = zdtLVDiff.GetNullsafeDecimal("fpRetoureEK_Soll");
                bva.RetoureVKSoll = zdtLVDiff.GetNullsafeDecimal("fpRetoureVK_Soll");
                bva.InProduktionIst = zdtLVDiff.GetNullsafeDecimal("fpInProduktion_Ist");
                bva.InProduktionSoll = zdtLVDiff.GetNullsafeDecimal("fpInProduktion_Soll");
                bva.LagerplatzID = zdtLVDiff.GetNullsafeInt("LagerplatzID", 0);
                bva.Key = LK_LV;

                    // Every row is added unconditionally and tagged with LK_LV.
                    bvaL.Add(bva);
                
                zdtLVDiff.Next();
            }

            // Each call gets a name, a target column, an actual column prefix, a number and the
            // list by ref. The numbers 7 and 6 used for the return calls match the planning types
            // summed as EK and VK returns in sql2.
            Make_BestelltVerfügtAbweichnung("bestellt","fpBestellt_Soll","fpBestellt",1,ref bvaL);
            Make_BestelltVerfügtAbweichnung("verfuegt","fpVerfuegt_Soll","fpVerfuegt",2,ref bvaL);
            Make_BestelltVerfügtAbweichnung("retoureek","fpRetoureEK_Soll","fpRetoureEK",7,ref bvaL);
            Make_BestelltVerfügtAbweichnung("retourevk","fpRetoureVK_Soll","fpRetoureVK",6,ref bvaL);
            Make_BestelltVerfügtAbweichnung("reserviert","fpReserviert_Soll","fpReserviert",3,ref bvaL);

            return bvaL.ToArray();
        }
       
        /// <summary>
        /// For each variant ID, quantities in lagerbewegung are summed per movement type. Type 1
        /// goes to Einlagerungen and type 0 to Auslagerungen; any other type is ignored. A variant
        /// with no movements gets no entry. The method returns null if the own-thread progress
        /// dialog is already aborted at the start, and the list built so far if it is aborted
        /// during the loop.
        /// </summary>
        List<LagerInkonsistenzAnzeigeObjekt> GetLagerbewegungen(int[] IDS)
        {
            var liaoL = new List<LagerInkonsistenzAnzeigeObjekt>(IDS.Length);
            // With its own thread, the dialog's single-step range is set to the number of IDs
            // before the loop. Otherwise only pending window messages are processed.
            if (this.PROGRESS_DLG_HAS_OWN_THREAD)
            {
            if(this.ipd.Aborted == false)
            {
                this.ipd.SetEinzelMinimum(0);
                this.ipd.SetEinzelMaximum(IDS.Length);
                this.ipd.ResetEinzelProgress();
                this.ipd.SetEinzelCaption(WindowsControlLibrary.Globalization.Sprachtools.Translate("Analysiere Lagerbewegungen für Artikelvariante"));
                this.ipd.IncrementGesamt(1);
                Application.DoEvents();
                }
            else
            return null;
            }
            else Application.DoEvents();

            int i = 0;
            // When some storage types are to be ignored, a join to lagerbereich is put in front.
            // The "AND lb.etyp NOT IN(...)" condition then extends that join's ON clause, and the
            // inner join drops movements at ignored storage types.
            string sqlNoLagerart = Format_ZuIgnorierendeLager("AND lb.etyp NOT IN{0}");
            if(sqlNoLagerart != "")
                sqlNoLagerart = " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + sqlNoLagerart;
          
          LagerInkonsistenzAnzeigeObjekt liao=null;
            foreach (int VarID in IDS)
            {
               using (DataReaderEx rdr = this.dbConn.getResultReaderEx("SELECT b.bBewegungTyp,SUM(b.fpMenge) AS Menge FROM lagerbewegung b JOIN lagerplatz lp ON lp.LagerplatzID=b.LagerplatzID\n" + 
                   sqlNoLagerart + " WHERE b.VariantenID=" + VarID.ToString() + " GROUP BY b.bBewegungTyp"))
               {
                    // Reset for each variant, so an object from the previous variant is never
                    // reused or added twice.
                    liao=null;
                    while (rdr.Read())
                    {
                        if (liao == null)
                            liao = new LagerInkonsistenzAnzeigeObjekt();

                        Int32 bewegungTyp = rdr.GetInt32("bBewegungTyp");
                        if (bewegungTyp == 1) //Einlagerung
                            liao.Einlagerungen = rdr.GetDecimal("Menge");
                        else if (bewegungTyp == 0) //Auslagerung
                            liao.Auslagerungen = rdr.GetDecimal("Menge");
                    }
                    if (liao != null)
                    {
                        // Net movement quantity; for example, 10 stored in and 4 taken out gives
                        // 6.
                        liao.MengeLBW = liao.Einlagerungen - liao.Auslagerungen;
                        liao.VariantenID = VarID;
                        liaoL.Add(liao);
                    }

                if (this.PROGRESS_DLG_HAS_OWN_THREAD)
                {
                if (this.ipd.Aborted == false)
                {
                    // Progress is reported in blocks of 10. With 25 IDs it advances at the 10th
                    // and 20th variant, so 20 is reported.
                    if (++i % 10 == 0)
                    this.ipd.IncrementEinzel(10);
                }
                else
                return liaoL;
                }

                // Runs on every iteration so the window stays responsive during the loop.
                Application.DoEvents();
                    }//End using
            }
            
         

            // Capacity was reserved for every ID, but variants without movements add nothing, so
            // the excess is released.
            liaoL.TrimExcess();
            return liaoL;
        }

        /// <summary>
        /// Total stock of a variant over all storage places, leaving out ignored storage types. The
        /// inner SUM is NULL when no row matches, and IFNULL turns that into 0.
        /// </summary>
        public decimal GetLagerMengeSummeAusLV(int Varid)
        {
            string sql = "SELECT IFNULL(Bestand,0) AS fpBestand FROM (\n SELECT SUM(lv.fpbestand) as Bestand FROM lagervariante lv\n JOIN lagerplatz pl ON pl.LagerplatzID=lv.LagerplatzID\n JOIN lagerbereich bereich ON bereich.LagerbereichID=pl.LagerbereichID" + Format_ZuIgnorierendeLager("AND bereich.eTyp NOT IN{0}") + " WHERE lv.VariantenID=" + Varid.ToString() + ") AS tab";
            using(DataReaderEx rdr = this.dbConn.getResultReaderEx(sql))
            { 
                if (rdr.Read() == true)
                    return (rdr.GetDecimal("fpBestand"));
                else
                    return 0;
            }
        }

        //synonym: Lagerplätze zu einem Artikel.
        List<LagerVariantenAnzeigeObjekt> GetLagerVarianten(int VariantenID)
        {
            // The list is built in two passes. First come the lagervariante rows, then the
            // single-object sums per storage place. Each place appears only once in the result.
            var my_lvaoL = new List<LagerVariantenAnzeigeObjekt>();

            using (DataReaderEx rdr = this.dbConn.getResultReaderEx(
                "SELECT v.*," +
                    " o.aBez AS LOBez," +
                    " b.aBez AS LBBez," +
                    " b.bDefault AS DefaultLB," +
                    " IF(p.aBez='',p.Nummer,p.aBez) AS LPBez," +
                    " p.bDefault AS DefaultLP" +
                " FROM lagervariante v" +
                " JOIN lagerplatz p ON p.LagerplatzID=v.LagerplatzID" +
                " JOIN lagerbereich b ON b.LagerbereichID=p.LagerbereichID" + Format_ZuIgnorierendeLager(" AND b.eTyp NOT IN{0}\n") +" JOIN lagerort o ON o.LagerortID=b.LagerortID" +
                " WHERE v.VariantenID=" + VariantenID.ToString()))

            {
                // Each label starts with the location name. The area name is appended only when
                // the area is not default, and the place name only when both area and place are
                // not default. With a non-default area A1 and non-default place 12 under location
                // Main, the label is Main, separator, A1, separator, 12. If the area is default,
                // only Main remains, even when the place is not default.
                string separator = Lager.Separator;
                while (rdr.Read() == true)
                {
                    LagerVariantenAnzeigeObjekt lvao1 = new LagerVariantenAnzeigeObjekt();
                    lvao1.ID = rdr.GetNullsafeInt("LagerVarianteID", 0);
                    // The variant is loaded once for every row read.
                    lvao1.Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);

                    string lb = rdr.GetString("LOBez");
                    lvao1.LagerplatzID = rdr.GetInt32("LagerplatzID");
                    /*  wenn Lagerbereich keine Default-Werte hat:
                     *  Lagerbereichbezeichnung anhängen */
                    if (rdr.GetBoolean("DefaultLB") == false)
                    {
                        lb += separator + rdr.GetString("LBBez");

                        /*  wenn Lagerplatz keine Default-Werte hat:
                         *  Lagerplatzbezeichnung anhängen */
                        if (rdr.GetBoolean("DefaultLP") == false)
                        {
                            lb += separator + rdr.GetString("LPBez");
                        }
                    }

                    lvao1.Lagerplatzbez = lb;
                    lvao1.Menge = rdr.GetDecimal("fpBestand");
                    my_lvaoL.Add(lvao1);
                }//End while rdr.Read
            }//End using

            // Single objects are summed per storage place for the same variant. LagerVarianteID is
            // selected as NULL so entries that come only from this query get ID 0.
            using (DataReaderEx rdr = this.dbConn.getResultReaderEx(
            "SELECT NULL AS LagerVarianteID,SUM(fpMenge) AS fpBestand,leo.VariantenID,leo.LagerplatzID,o.aBez AS LOBez,b.aBez AS LBBez,b.bDefault AS DefaultLB,IF(p.aBez='',p.Nummer,p.aBez) AS LPBez,p.bDefault AS DefaultLP\n" +
            " FROM lagereinzelobjekte leo\n" +
            " JOIN lagerplatz p ON p.LagerplatzID=leo.LagerplatzID\n" +
            " JOIN lagerbereich b ON b.LagerbereichID=p.LagerbereichID\n" +
            " JOIN lagerort o ON o.LagerortID=b.LagerortID\n" +
            " WHERE leo.VariantenID=" + VariantenID.ToString() + "\n" +
            " GROUP BY leo.LagerplatzID"))
            {
                string separator = Lager.Separator;
                while (rdr.Read() == true)
                {
                    LagerVariantenAnzeigeObjekt lvao = null;
                    int tmpLagerplatzID = rdr.GetInt32("LagerplatzID");
                    // Linear search for an entry from the first pass at the same storage place;
                    // the first match wins.
                    foreach (LagerVariantenAnzeigeObjekt lvao2 in my_lvaoL)
                    {
                        if (tmpLagerplatzID == lvao2.LagerplatzID)
                        {
                            lvao=lvao2;
                            decimal tmpMenge = rdr.GetDecimal("fpBestand");
                            // The larger of the two quantities is kept. For example, a
                            // lagervariante stock of 5 and a single-object sum of 8 gives 8, and 8
                            // against 5 also gives 8.
                            if (lvao.Menge < tmpMenge)
                            {
                                lvao.Menge = tmpMenge;
                            }
                            break;
                        }
                    }
                    // Storage places that only hold single objects get a new entry, labelled by
                    // the same default rules as above.
                    if (lvao == null)
                    {
                        lvao = new LagerVariantenAnzeigeObjekt();
                        lvao.ID = rdr.GetNullsafeInt("LagerVarianteID", 0);
                        lvao.Artikel = WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
                        lvao.LagerplatzID = tmpLagerplatzID;

                        string lb = rdr.GetString("LOBez");
                        //  wenn Lagerbereich keine Default-Werte hat:
                        //   Lagerbereichbezeichnung anhängen
                        if (rdr.GetBoolean("DefaultLB") == false)
                        {
                            lb += separator + rdr.GetString("LBBez");
                            // wenn Lagerplatz keine Default-Werte hat:
                            //  Lagerplatzbezeichnung anhängen
                            if (rdr.GetBoolean("DefaultLP") == false)
                            {
                                lb += separator + rdr.GetString("LPBez");
                            }
                        }

                        lvao.Lagerplatzbez = lb;
                        lvao.Menge = rdr.GetDecimal("fpBestand");
                        my_lvaoL.Add(lvao);
                    }
                }//End While rdr.Read
            }//End using

            return my_lvaoL;
        }

        /// <summary>
        /// Stock from lagervariante is summed per variant, joined with varianten for number and
        /// name. The ignored storage types become a WHERE clause placed before the GROUP BY.
        /// </summary>
        private List<BezeichnungObjekt> GetListOfLagervarianten()
        {
            string sqlNoLagerart = Format_ZuIgnorierendeLager(" WHERE lb.eTyp NOT IN{0}");

            string cmd = "SELECT lv.VariantenID AS lvVariante,v.aArtikelNummer,v.aBez,SUM(lv.fpBestand) AS lvMenge FROM lagervariante lv JOIN lagerplatz lp ON lp.LagerplatzID=lv.LagerplatzID JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID JOIN varianten v ON lv.VariantenID=v.VariantenID" + sqlNoLagerart + " GROUP BY lv.VariantenID";
            using (DataReaderEx rdr = this.dbConn.getResultReaderEx(cmd))
            {
                // The reader's row count is used only as the initial capacity.
                List<BezeichnungObjekt> boL2 = new List<BezeichnungObjekt>(rdr.Rows);
                while (rdr.Read())
                {
                    var bO = new BezeichnungObjekt();
                    bO.ArtikelBezeichnung = rdr.GetString("aBez");
                    bO.ArtikelNummer = rdr.GetString("aArtikelNummer");
                    bO.VariantenID = rdr.GetInt32("lvVariante");
                    bO.MengeLV = rdr.GetDecimal("lvMenge");
                    boL2.Add(bO);
                }
                return boL2;
            }
        }

        /// <summary>
        /// Quantities of single objects whose fapid is NULL are summed per variant. The fapid
        /// condition sits in the join to lagerplatz, and the optional lagerbereich join filters out
        /// ignored storage types as in GetLagerbewegungen.
        /// </summary>
        private List<BezeichnungObjekt> GetListOfLEO()
        {
            string sqlNoLagerart = Format_ZuIgnorierendeLager(" AND lb.etyp NOT IN{0}");
            if (sqlNoLagerart != "")
                sqlNoLagerart = " JOIN lagerbereich lb ON lb.LagerbereichID=lp.LagerbereichID" + sqlNoLagerart;

            string cmd = "SELECT leo.VariantenID as leoVariante,v.AArtikelNummer,v.abez,SUM(leo.fpMenge) AS LEOMenge FROM lagereinzelobjekte leo JOIN lagerplatz lp ON lp.LagerplatzID=leo.LagerplatzID AND leo.fapid IS NULL" + sqlNoLagerart + " JOIN Varianten v ON leo.VariantenID=v.VariantenID GROUP BY leo.VariantenID";
            using (IDataReaderEx rdr = this.dbConn.getResultReaderEx(cmd))
            {
                List<BezeichnungObjekt> boL2 = new List<BezeichnungObjekt>(rdr.Rows);
                while (rdr.Read() == true)
                {
                    var bO = new BezeichnungObjekt();
                    bO.ArtikelBezeichnung = rdr.GetString("abez");
                    bO.ArtikelNummer = rdr.GetString("AArtikelNummer");
                    bO.MengeLEO = rdr.GetDecimal("LEOMenge");
                    bO.VariantenID = rdr.GetInt32("leoVariante");
                    boL2.Add(bO);
                }
                return boL2;
            }
        }

        /// <summary>
        /// Adds up Menge over every single object in the list; an empty list gives 0.
        /// </summary>
        public static decimal GetRightLeoMenge(LEOList AL)
        {
            decimal dec;
            dec = 0;
            foreach (LagerEinzelobjekt LEO in AL)
            {
                dec += LEO.Menge;
            }
            return dec;
        }

        /// <summary>
        /// Adds up Menge over every entry in the list; an empty list gives 0.
        /// </summary>
        public static decimal GetRightLvMenge(List<LagerVariantenAnzeigeObjekt> AL)
        {
            decimal dec;
            dec = 0;
            foreach (LagerVariantenAnzeigeObjekt LVAO in AL)
            {
                dec += LVAO.Menge;
            }
            return dec;
        }

        /// <summary>
        /// Sums the quantity for all variant IDs of the article from the list that matches the
        /// search place. For movements, only the first entry per ID counts. For single objects and
        /// lagervariante, every matching entry is added. An unlisted search place gives 0. The
        /// elements of AL must be of the type that the search place expects, since foreach casts
        /// each one.
        /// </summary>
        public decimal GetRightMengeToCompare(ArtikelImLager Ail, SuchOrtImLager Soil, IList AL)
        {
            decimal dec;
            dec = 0;

            if (Soil == SuchOrtImLager.Lagerbewegungen)
            {
                foreach (int i in Ail.VariantenIDs)
                {
                    foreach (LagerInkonsistenzAnzeigeObjekt LIAO in AL)
                    {
                        if (LIAO.VariantenID == i)
                        {
                            // Example: IDs {3, 4} with net movements 6 and -2 give 4.
                            dec += LIAO.MengeLBW;
                            break;
                        }
                    }
                }
                return dec;
            }
            if (Soil == SuchOrtImLager.Lagereinzelobjekt)
            {
                foreach (int i in Ail.VariantenIDs)
                {
                    foreach (BezeichnungObjekt BO in AL)
                    {
                        if (BO.VariantenID == i)
                        {
                            dec += BO.MengeLEO;
                        }
                    }
                }
                return dec;
            }

            if (Soil == SuchOrtImLager.Lagervariante)
            {
                foreach (int i in Ail.VariantenIDs)
                {
                    foreach (BezeichnungObjekt BO in AL)
                    {
                        if (BO.VariantenID == i)
                        {
                            dec += BO.MengeLV;
                        }
                    }
                }
                return dec;
            }

            return dec;
        }

        /// <summary>
        /// Returns the quantity of the first entry matching the variant, or 0 if none matches. For
        /// Leo and Lv the list must hold BezeichnungObjekt items, and for Lbw it must hold
        /// LagerInkonsistenzAnzeigeObjekt items. Any other search value finds nothing and returns
        /// 0.
        /// </summary>
        public decimal GetRightMengeToCompare(IList Search, int Variante, ArraySuche Suche)
        {
            if (Suche != ArraySuche.Lbw)
            {
                foreach (BezeichnungObjekt BO in Search)
                {
                    if (BO.VariantenID == Variante)
                    {
                        if (Suche == ArraySuche.Leo)
                            return BO.MengeLEO;
                        else if (Suche == ArraySuche.Lv)
                            return BO.MengeLV;
                    }
                }
            }
            else
            {
                foreach (LagerInkonsistenzAnzeigeObjekt LAIO in Search)
                {
                    if (LAIO.VariantenID == Variante)
                    {
                        return LAIO.MengeLBW;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the name or number of the first entry for the variant. An empty string comes
        /// back when no entry matches or the caption is neither of the two handled values.
        /// </summary>
        public string GetRightString(List<BezeichnungObjekt> Search, int Variante, StringCaption SC)
        {
            foreach (BezeichnungObjekt VObj in Search)
            {
                if (VObj.VariantenID == Variante)
                {
                    if (SC == StringCaption.ArtikelBezeichnung)
                        return VObj.ArtikelBezeichnung;
                    else if (SC == StringCaption.Artikelnummer)
                        return VObj.ArtikelNummer;
                }
            }
            return "";
        }

        /// <summary>
        /// Fills in article number and name from varianten on the object passed in, and returns
        /// that same object. If the variant has no row, both fields stay as they were.
        /// </summary>
        public LagerInkonsistenzAnzeigeObjekt GetStrings(LagerInkonsistenzAnzeigeObjekt Liao)
        {
            using (DataReaderEx rdr = this.dbConn.getResultReaderEx("SELECT aArtikelnummer,aBez FROM varianten WHERE VariantenID=" + Liao.VariantenID.ToString()))
            { 
                
                if(rdr.Read() == true)
                {
                    Liao.ArtikelNummer = rdr.GetNullsafeString("aArtikelnummer");
                    Liao.ArtikelBezeichnung = rdr.GetNullsafeString("aBez");
                }
            }
            return Liao;
        }

        #endregion
    }
    #endregion

}
