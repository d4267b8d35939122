/*
 * Builds MySQL working tables for a stock consistency check and compares stock quantities taken
 * from stock movements, single stock objects, stock variants and the article record. The two
 * helper methods fill tmp_verfuegt with open committed quantities, from open purchase documents or
 * from sales consignment orders, and expand bill-of-materials positions two levels deep through
 * the staging table tmp_verfuegt2. Prepare_BestelltVerfügtAbweichnung can then compare such summed
 * target quantities with the totals stored on each variant. The ZuoTab methods collect the
 * variant/location pairs that have planning entries or open quantities.
 * VergleichLeoUndLagervariante stores the movement, object and variant lists in the shared fields
 * LBW, LEO and LV and returns each variant whose quantities disagree, while the X_ methods build
 * x_ tables that X_Extract_Fehler_1 reads, so Lagerbewegungen1, Lagerbewegungen2 and Artikel must
 * run before it.
 */
using System;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;

using WindowsControlLibrary.SpecialControls.ProgressDialoge;

using System.Collections.Generic;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    public partial class Lagerkonsistenz
    {
        /// <summary>
        /// PosTypen and BelegTypen are pasted verbatim into SQL IN(...) lists, so each must be a
        /// non-empty, comma-separated list of integers; an empty string makes the statement
        /// invalid. Rows are only appended, so tmp_verfuegt must already exist and is not cleared
        /// here.
        /// </summary>
        private void Make_TmpVerfügt_HELPER_BS(string PosTypen, string BelegTypen)
        {
            // Positions are read in ID windows of stepBestellungArtikelPositionenID. With a step
            // of 1000 and a maximum of 2500, the windows are 1–1000, 1001–2000 and 2001–3000, and
            // the loop ends when pos_i reaches 3001.
            int pos_i = 1;
            while (pos_i < this.maxBestellungArtikelPositionenID)
            {
                // Takes each position of a purchase document whose goods are not yet received and
                // stores the quantity still open (fpMenge minus fpAbgerufeneMenge) as the
                // committed target. A variant is only joined for position type 80, and rows that
                // head a parts list get RefLagerplanungID -1 so the next step can expand them.
                // HAVING drops open quantities below 1E-4 and rows with neither a variant nor a
                // list. In single-article analysis, list rows are kept even when their variant
                // does not match, because their components may.
                dbConn.nonquery(String.Format(@"INSERT INTO tmp_verfuegt (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)
SELECT eb.BelegID AS BestellungID,bap.BestellungArtikelPositionenID,v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,
 0 AS fpBestellt_Soll,(bap.fpMenge-bap.fpAbgerufeneMenge) AS fpVerfuegt_Soll,0 AS fpLeih_Soll,bap.StuecklisteID AS StklstPosID,
bap.AusgangslagerplatzID,IF(bap.StuecklisteID IS NULL,0,-1) AS RefLagerplanungID,bap.bPositionReservieren AS eTag
 FROM einkaufbeleg eb
 JOIN bestellungartikelpositionen bap ON eb.BelegID=bap.BestellungID
 LEFT JOIN varianten v ON (v.VariantenID=bap.ArtikelID AND bap.ePositionsTyp=80)
 LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 WHERE bap.ePositionsTyp IN({0}) AND eb.bWareErhalten=0 AND eb.BelegTyp IN({1})" + this.sqlNurAbgeschlosseneBelege + @" AND
 bap.BestellungArtikelPositionenID BETWEEN {2} AND {3}
{4} HAVING ABS(fpVerfuegt_Soll)>=1E-4 AND (VariantenID IS NOT NULL OR StklstPosID IS NOT NULL)",PosTypen,BelegTypen,pos_i,pos_i+this.stepBestellungArtikelPositionenID-1, this.ArtikelAnalyse ? " AND (v.VariantenID = " + this.artikelID.ToString() + " OR bap.StuecklisteID IS NOT NULL)" : " " ));
                pos_i += this.stepBestellungArtikelPositionenID;
                // Advances the progress display once per ID window.
                PerformStep();
            }
            
            if (this.debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_verfuegt");
            
            // WHERE FALSE copies only the column layout of tmp_verfuegt, so the staging table
            // accepts exactly the same rows.
            this.dbConn.nonquery("CREATE TEMPORARY TABLE IF NOT EXISTS tmp_verfuegt2 SELECT * FROM tmp_verfuegt WHERE FALSE");
            // IF NOT EXISTS keeps an existing table with its old rows, so it has to be emptied
            // before use.
            this.dbConn.nonquery("TRUNCATE tmp_verfuegt2");
            // First expansion level: each list row (-1) is joined to its parts-list positions, and
            // the component quantity is the position quantity times the open quantity, so 2 per
            // list and 5 open give 10. A position of Art 20 is itself a list; its ArtikelID
            // becomes StklstPosID and the row is marked -3 for the second level, while all other
            // components are marked -2.
            this.dbConn.nonquery(String.Format(@"INSERT INTO tmp_verfuegt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)
SELECT tv.BestellungID,tv.BestellungArtikelPositionenID,
v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,
0 AS fpBestellt_Soll,(sp1.fpMenge * tv.fpVerfuegt_Soll) AS fpVerfuegt_Soll,0 AS fpLeih_Soll,
IF(sp1.Art=20,sp1.ArtikelID,sp1.Stklst_PosID) AS StklstPosID,
sp1.LagerplatzID,IF(sp1.Art=20,-3,-2) AS RefLagerplanungID,tv.eTag
 FROM tmp_verfuegt tv
 JOIN stklst_positionen sp1 ON tv.StklstPosID=sp1.StuecklistenID AND sp1.fpMenge<>0 AND sp1.ArtikelID<>-1 AND sp1.ArtikelID IS NOT NULL AND sp1.Art IN({0})
 LEFT JOIN varianten v ON (v.VariantenID=sp1.ArtikelID AND sp1.Art=80)
 LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 WHERE tv.RefLagerplanungID=-1
{1} HAVING (StklstPosID IS NOT NULL OR VariantenID IS NOT NULL)",PosTypen, this.ArtikelAnalyse ? " AND (v.VariantenID = " + this.artikelID.ToString() + " OR sp1.Art=20)" : " " ));
            // The new rows are staged and appended afterwards, so the expanding SELECT never reads
            // the table that is being written.
            this.dbConn.nonquery("INSERT INTO tmp_verfuegt SELECT * FROM tmp_verfuegt2");
            this.dbConn.nonquery("TRUNCATE tmp_verfuegt2");
            
            if (this.debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_verfuegt");
            
            // Second expansion level: only rows marked -3 are resolved into their components, all
            // marked -4. No third level is expanded.
            this.dbConn.nonquery(String.Format(@"INSERT INTO tmp_verfuegt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)
SELECT tv.BestellungID,tv.BestellungArtikelPositionenID,
v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,
0 AS fpBestellt_Soll,(sp2.fpMenge * tv.fpVerfuegt_Soll) AS fpVerfuegt_Soll,0 AS fpLeih_Soll,
sp2.Stklst_PosID AS StklstPosID,
sp2.LagerplatzID,-4 AS RefLagerplanungID,tv.eTag
 FROM tmp_verfuegt tv
 JOIN stklst_positionen sp2 ON tv.StklstPosID=sp2.StuecklistenID AND sp2.fpMenge<>0 AND sp2.ArtikelID<>-1 AND sp2.ArtikelID IS NOT NULL AND sp2.Art IN({0})
 LEFT JOIN varianten v ON (v.VariantenID=sp2.ArtikelID AND sp2.Art=80)
 LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 WHERE tv.RefLagerplanungID=-3 AND (sp2.StuecklistenID IS NOT NULL OR v.VariantenID IS NOT NULL)" + (this.ArtikelAnalyse ? " AND v.VariantenID = " + this.artikelID.ToString() : " " ),PosTypen));
            this.dbConn.nonquery("INSERT INTO tmp_verfuegt SELECT * FROM tmp_verfuegt2");
            this.dbConn.nonquery("TRUNCATE tmp_verfuegt2");
            
            if (this.debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_verfuegt");
            
            // List rows are removed once their quantities live on in the component rows, so the
            // same quantity is not counted twice.
            this.dbConn.nonquery("DELETE FROM tmp_verfuegt WHERE RefLagerplanungID IN(-1,-3)");
            // The negative markers only steer the expansion; afterwards every remaining row
            // carries RefLagerplanungID 0.
            this.dbConn.nonquery("UPDATE tmp_verfuegt SET RefLagerplanungID=0 WHERE RefLagerplanungID<>0");
            // Rows whose ordered and committed targets are both exactly zero add nothing to any
            // later sum.
            this.dbConn.nonquery("DELETE FROM tmp_verfuegt WHERE fpBestellt_Soll=0 AND fpVerfuegt_Soll=0");
            
            //Menge Verfuegt Sollmenge groesser als Istmenge, dh eigentlich Bestellt + Verfuegt, richtig, da nicht sicher ist, ob schon wareerhalten gebucht worden ist
            this.dbConn.nonquery("UPDATE tmp_verfuegt SET fpBestellt_Soll=-fpVerfuegt_Soll,fpVerfuegt_Soll=0,eTag=0 WHERE fpVerfuegt_Soll<0");
        }
        
        /// <summary>
        /// Collects committed quantities for sales consignment: positions flagged as sales
        /// consignment but not purchase consignment whose follow-up document is an order. The open
        /// quantity comes from the follow-up position, and BestellungID and the position ID are
        /// written as 0, while FolgeBelegID and FolgePositionsID name the follow-up document and
        /// position. Expansion and cleanup match Make_TmpVerfügt_HELPER_BS, and the same rules for
        /// PosTypen and for the existing tmp_verfuegt apply.
        /// </summary>
        private void Make_TmpVerfügt_HELPER_Verkaufskonsignation(string PosTypen)
        {
            int pos_i = 1;
            // Every row of this method is booked on the default location of the customer
            // consignment stock, not on the position's own outgoing location.
            var kundenkonsigantionslager = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Kundenkonsignationslager);
            while (pos_i < this.maxBestellungArtikelPositionenID)
            {
                // Unlike the purchase helper, the variant is joined for any position type, and the
                // document type is fixed to order instead of a parameter list. The batching by
                // position ID works as in the other helper.
                dbConn.nonquery(String.Format(@"INSERT INTO tmp_verfuegt (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag, FolgeBelegID, FolgePositionsID)
SELECT 0 AS BestellungID,0 AS BestellungArtikelPositionenID,v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,
 0 AS fpBestellt_Soll,(eap.fpMenge-eap.fpAbgerufeneMenge) AS fpVerfuegt_Soll,0 AS fpLeih_Soll,bap.StuecklisteID AS StklstPosID,
""" + kundenkonsigantionslager.ID.ToString() + @""" AS AusgangslagerplatzID,IF(bap.StuecklisteID IS NULL,0,-1) AS RefLagerplanungID,bap.bPositionReservieren AS eTag,
ebk.BelegID AS FolgeBelegID,eap.EinkaufArtikelPositionenID AS FolgePositionsID 
 FROM einkaufbeleg eb
 JOIN bestellungartikelpositionen bap ON eb.BelegID=bap.BestellungID
 JOIN einkaufartikelpositionen eap ON eap.BestellungArtikelPositionenID = bap.BestellungArtikelPositionenID
 JOIN einkaufbeleg ebk ON ebk.BelegID = eap.BelegID
 LEFT JOIN varianten v ON v.VariantenID=bap.ArtikelID 
 LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 WHERE bap.ePositionsTyp IN({0})  AND bap.bVerkaufKonsignation = 1 AND bap.bEinkaufKonsignation = 0  AND ebk.BelegTyp ="+((int)WindowsControlLibrary.Belege.BelegTyp.Auftrag).ToString() + this.sqlNurAbgeschlosseneBelege+ @" AND
 bap.BestellungArtikelPositionenID BETWEEN {1} AND {2}
{3} HAVING ABS(fpVerfuegt_Soll)>=1E-4 AND (VariantenID IS NOT NULL OR StklstPosID IS NOT NULL)",PosTypen,pos_i,pos_i+this.stepBestellungArtikelPositionenID-1, this.ArtikelAnalyse ? " AND (v.VariantenID = " + this.artikelID.ToString() + " OR bap.StuecklisteID IS NOT NULL)" : " " ));
                pos_i += this.stepBestellungArtikelPositionenID;
                PerformStep();
            }
            
            if (this.debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_verfuegt");
            
            this.dbConn.nonquery("CREATE TEMPORARY TABLE IF NOT EXISTS tmp_verfuegt2 SELECT * FROM tmp_verfuegt WHERE FALSE");
            this.dbConn.nonquery("TRUNCATE tmp_verfuegt2");
            // First expansion level, identical to the purchase helper: list rows (-1) become
            // component rows (-2), or nested list rows (-3) for Art 20.
            this.dbConn.nonquery(String.Format(@"INSERT INTO tmp_verfuegt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)
SELECT tv.BestellungID,tv.BestellungArtikelPositionenID,
v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,
0 AS fpBestellt_Soll,(sp1.fpMenge * tv.fpVerfuegt_Soll) AS fpVerfuegt_Soll,0 AS fpLeih_Soll,
IF(sp1.Art=20,sp1.ArtikelID,sp1.Stklst_PosID) AS StklstPosID,
sp1.LagerplatzID,IF(sp1.Art=20,-3,-2) AS RefLagerplanungID,tv.eTag
 FROM tmp_verfuegt tv
 JOIN stklst_positionen sp1 ON tv.StklstPosID=sp1.StuecklistenID AND sp1.fpMenge<>0 AND sp1.ArtikelID<>-1 AND sp1.ArtikelID IS NOT NULL AND sp1.Art IN({0})
 LEFT JOIN varianten v ON (v.VariantenID=sp1.ArtikelID AND sp1.Art=80)
 LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 WHERE tv.RefLagerplanungID=-1
{1} HAVING (StklstPosID IS NOT NULL OR VariantenID IS NOT NULL)",PosTypen, this.ArtikelAnalyse ? " AND (v.VariantenID = " + this.artikelID.ToString() + " OR sp1.Art=20)" : " " ));
            this.dbConn.nonquery("INSERT INTO tmp_verfuegt SELECT * FROM tmp_verfuegt2");
            this.dbConn.nonquery("TRUNCATE tmp_verfuegt2");
            // Second expansion level: nested list rows (-3) are resolved into component rows
            // marked -4.
            this.dbConn.nonquery(String.Format(@"INSERT INTO tmp_verfuegt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)
SELECT tv.BestellungID,tv.BestellungArtikelPositionenID,
v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,
0 AS fpBestellt_Soll,(sp2.fpMenge * tv.fpVerfuegt_Soll) AS fpVerfuegt_Soll,0 AS fpLeih_Soll,
sp2.Stklst_PosID AS StklstPosID,
sp2.LagerplatzID,-4 AS RefLagerplanungID,tv.eTag
 FROM tmp_verfuegt tv
 JOIN stklst_positionen sp2 ON tv.StklstPosID=sp2.StuecklistenID AND sp2.fpMenge<>0 AND sp2.ArtikelID<>-1 AND sp2.ArtikelID IS NOT NULL AND sp2.Art IN({0})
 LEFT JOIN varianten v ON (v.VariantenID=sp2.ArtikelID AND sp2.Art=80)
 LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 WHERE tv.RefLagerplanungID=-3 AND (sp2.StuecklistenID IS NOT NULL OR v.VariantenID IS NOT NULL)" + (this.ArtikelAnalyse ? " AND v.VariantenID = " + this.artikelID.ToString() : " " ),PosTypen));
                if (this.debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_verfuegt2");
            this.dbConn.nonquery("INSERT INTO tmp_verfuegt SELECT * FROM tmp_verfuegt2");
            this.dbConn.nonquery("TRUNCATE tmp_verfuegt2");
            
            if (this.debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_verfuegt");
            
            // Removes list rows, resets markers to 0 and drops rows with no quantity, in the same
            // order as in the purchase helper.
            this.dbConn.nonquery("DELETE FROM tmp_verfuegt WHERE RefLagerplanungID IN(-1,-3)");
            this.dbConn.nonquery("UPDATE tmp_verfuegt SET RefLagerplanungID=0 WHERE RefLagerplanungID<>0");
            this.dbConn.nonquery("DELETE FROM tmp_verfuegt WHERE fpBestellt_Soll=0 AND fpVerfuegt_Soll=0");
            
            //Menge Verfuegt Sollmenge groesser als Istmenge, dh eigentlich Bestellt + Verfuegt, richtig, da nicht sicher ist, ob schon wareerhalten gebucht worden ist
            this.dbConn.nonquery("UPDATE tmp_verfuegt SET fpBestellt_Soll=-fpVerfuegt_Soll,fpVerfuegt_Soll=0,eTag=0 WHERE fpVerfuegt_Soll<0");
        }
        
        
        /// <summary>
        /// Builds tmp_zuo_lp, the set of variant/location/list-position/planning-type keys found in
        /// stock planning, both stored and temporary.
        /// </summary>
        private void Make_ZuoTab_LP()
        {
            // tmpTable is inserted in front of TABLE and decides whether the table is temporary.
            // Because StklstPosID may be NULL, the unique key does not stop several rows that
            // differ only by a NULL list position.
            this.dbConn.nonquery(@"CREATE " + tmpTable + @"TABLE IF NOT EXISTS tmp_zuo_lp (
 VariantenID INT(11) NOT NULL,
 LagerplatzID INT(11) NOT NULL,
 WaWiBelegPosID INT(11) NOT NULL,
 StklstPosID INT(11),
 ePlanungstyp TINYINT(4) NOT NULL,
 UNIQUE KEY Index_Variante_Lagerplatz (VariantenID,LagerplatzID,WaWiBelegPosID,StklstPosID,ePlanungstyp)
) ENGINE=MyISAM");
            
            // IF NOT EXISTS leaves rows from an earlier run in place, so the table is emptied
            // first.
            this.dbConn.nonquery("TRUNCATE tmp_zuo_lp");
            // All stock planning entries from the table and from the temporary table are joined
            // into one set. WaWiBelegPosID is then written as 0, and the grouping folds them down
            // to one row for each variant, location, list position and planning type.
            this.dbConn.nonquery(@"INSERT INTO tmp_zuo_lp (VariantenID,LagerPlatzID,WaWiBelegPosID,StklstPosID,ePlanungstyp)
SELECT VariantenID,LagerPlatzID,0 AS WaWiBelegPosID,StklstPosID,ePlanungstyp
FROM (
SELECT VariantenID,LagerPlatzID,WaWiBelegPosID,StklstPosID,ePlanungstyp
 FROM lagerplanung
UNION
SELECT VariantenID,LagerPlatzID,BestellungArtikelPositionenID AS WaWiBelegPosID,NULL AS StklstPosID,ePlanungstyp
 FROM tmp_lagerplanung
 ) a
 GROUP BY VariantenID,LagerPlatzID,StklstPosID,ePlanungstyp");
        }
        
        /// <summary>
        /// Builds tmp_zuo_lv, the distinct variant/location pairs that either have a nonzero
        /// ordered, committed, in-production, reserved or return quantity in lagervariante, or
        /// appear in tmp_lagervariante.
        /// </summary>
        private void Make_ZuoTab_LV()
        {
            this.dbConn.nonquery(@"CREATE " + tmpTable + @"TABLE IF NOT EXISTS tmp_zuo_lv (
 VariantenID INT(11) NOT NULL,
 LagerplatzID INT(11) NOT NULL,
 UNIQUE KEY Index_Variante_Lagerplatz (VariantenID,LagerplatzID)
) ENGINE=MyISAM");
            
            this.dbConn.nonquery("TRUNCATE tmp_zuo_lv");
            // UNION and GROUP BY both remove duplicates, so the unique key on the pair is never
            // violated. The single-article filter is applied only to lagervariante; every pair
            // from tmp_lagervariante is taken.
            this.dbConn.nonquery(@"INSERT INTO tmp_zuo_lv (VariantenID,LagerPlatzID)
 SELECT VariantenID,LagerPlatzID
 FROM (
SELECT VariantenID,LagerPlatzID
 FROM lagervariante
 WHERE (fpBestellt<>0 OR fpVerfuegt<>0 OR fpInProduktion<>0 OR fpReserviert<>0 OR fpRetoureEK<>0 OR fpRetoureVK<>0)" +(this.ArtikelAnalyse ? " AND VariantenID = " + this.artikelID.ToString() : " " ) + @" UNION
SELECT VariantenID,LagerPlatzID
 FROM tmp_lagervariante
 ) a
 GROUP BY VariantenID,LagerPlatzID");
            
            if (this.debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_zuo_lv");
        }
        
        public List<LagerInkonsistenzAnzeigeObjekt> NägelMitKöpfen(){return null;}
        
        /// <summary>
        /// Creates tmp_{S0}_wo_beleg, listing each variant whose stored total fp{S2} differs by at
        /// least 1E-4 from the sum of fp{S3}_Soll{S4} in tmp_{S1}. S4 is appended directly after
        /// the column name inside SUM. With S0 "bestellt", S1 "verfuegt", S2 and S3 "Bestellt" and
        /// S4 empty, v.fpBestellt is compared with SUM(fpBestellt_Soll) over tmp_verfuegt.
        /// </summary>
        private void Prepare_BestelltVerfügtAbweichnung(string S0, string S1, string S2, string S3, string S4)
        {
            // The template is built before String.Format, so the single-article filter becomes
            // part of the format string. Variants without any rows in the source table get a
            // target of 0 through the LEFT JOIN and IFNULL, so any nonzero stored total counts as
            // a difference.
            string a = "CREATE " + tmpTable + "TABLE tmp_{0}_wo_beleg ENGINE=MYISAM\n(SELECT v.VariantenID,IFNULL(fp{2}_Soll,0) AS fp{2}_Soll,v.fp{2}\nFROM varianten v\nLEFT JOIN\n(SELECT SUM(fp{3}_Soll{4}) AS fp{2}_Soll,VariantenID\nFROM tmp_{1}\nGROUP BY VariantenID) x ON x.VariantenID=v.VariantenID\nWHERE ABS(v.fp{2}-IFNULL(x.fp{2}_Soll,0))>=1E-4\n" + (this.ArtikelAnalyse ? " AND v.VariantenID = " + this.artikelID.ToString() : " " ) +" GROUP BY v.VariantenID) ";
            // The CREATE has no IF NOT EXISTS, so an older table of the same name has to be
            // dropped first.
            this.dbConn.nonquery(String.Format("DROP " + tmpTable + "TABLE IF EXISTS tmp_{0}_wo_beleg",S0));
            this.dbConn.nonquery(String.Format(a,S0,S1,S2,S3,S4));
            PerformStep();
        }
        
        
        
        /// <summary>
        /// Returns the variants whose quantities disagree between stock movements, single stock
        /// objects, stock variants and the article stock. A valid ArtikelID limits the check to
        /// that one variant, and any other value checks all variants. It returns null if the
        /// progress dialog was aborted before the comparison, a partial list on a later abort, and
        /// an empty list if one of the three source lists is null.
        /// </summary>
        public List<LagerInkonsistenzAnzeigeObjekt> VergleichLeoUndLagervariante(int ArtikelID)
        {
            List<LagerInkonsistenzAnzeigeObjekt> list = new List<LagerInkonsistenzAnzeigeObjekt>();

            int[] variantenIDs;
            if (DatensatzToolkit.IsValidID(ArtikelID))
            {
                variantenIDs = new int[] { ArtikelID };
            }
            else
            {
                variantenIDs = this.GetAllVariantenIDs();
            }

            // The three lists are also kept in LBW, LEO and LV, so other members can use them
            // after this call.
            var lagerbewegungenByArtikel = this.GetLagerbewegungen(variantenIDs);
            this.LBW = lagerbewegungenByArtikel;
            var leoListenArtikel = this.GetListOfLEO();
            this.LEO = leoListenArtikel;
            var leoVariante = this.GetListOfLagervarianten();
            this.LV = leoVariante;
            
            var listAllArtikel = this.GetArtikelZuVarianten(variantenIDs);
            
            // With its own progress thread the dialog is prepared for the first phase, with the
            // number of movement entries as its maximum. Otherwise only DoEvents keeps the window
            // responsive.
            if (this.PROGRESS_DLG_HAS_OWN_THREAD)
            {
                if (!this.ipd.Aborted)
                {
                    this.ipd.SetEinzelMinimum(0);
                    this.ipd.SetEinzelMaximum(lagerbewegungenByArtikel.Count);
                    this.ipd.ResetEinzelProgress();
                    this.ipd.SetEinzelCaption(Sprachtools.Translate("Analysiere Lagerbestand für Artikelvariante"));
                    this.ipd.IncrementGesamt(1);
                    System.Windows.Forms.Application.DoEvents();
                }
                else
                {
                    return null;
                }
            }
            else
            {
                System.Windows.Forms.Application.DoEvents();
            }

            int cnt = 0;
            if (lagerbewegungenByArtikel != null && leoListenArtikel != null && leoVariante != null)
            {
                foreach(var i in lagerbewegungenByArtikel)
                {
                    // First phase: only variants present in both the object list and the variant
                    // list are compared, so a variant missing from either one is left to the
                    // article phase.
                    if (CheckIfIncludes(leoListenArtikel, leoVariante, i.VariantenID))
                    {
                        // A movement entry is reported when its quantity differs exactly from
                        // either the object quantity or the variant quantity, with no tolerance.
                        // Only reported entries are filled with the other quantities, the article
                        // stock and the names.
                        if (i.MengeLBW != GetRightMengeToCompare(leoListenArtikel, i.VariantenID, Lagerkonsistenz.ArraySuche.Leo) || i.MengeLBW != GetRightMengeToCompare(leoVariante, i.VariantenID, Lagerkonsistenz.ArraySuche.Lv))
                        {
                            i.MengeLEO = GetRightMengeToCompare(leoListenArtikel, i.VariantenID, Lagerkonsistenz.ArraySuche.Leo);
                            i.MengeLV = GetRightMengeToCompare(leoVariante, i.VariantenID, Lagerkonsistenz.ArraySuche.Lv);
                            i.MengeArtikel = GetBestandLautArtikel(i.VariantenID, Lagerkonsistenz.ArtikelSuche.Variante);
                            i.ArtikelNummer = GetRightString(leoVariante, i.VariantenID, Lagerkonsistenz.StringCaption.Artikelnummer);
                            i.ArtikelBezeichnung = GetRightString(leoVariante, i.VariantenID, Lagerkonsistenz.StringCaption.ArtikelBezeichnung);
                            // If the variant list has no number or name for the variant, both are
                            // looked up with GetStrings.
                            if (i.ArtikelBezeichnung == "" || i.ArtikelNummer == "")
                            {
                                LagerInkonsistenzAnzeigeObjekt o = GetStrings(i);
                                i.ArtikelNummer = o.ArtikelNummer;
                                i.ArtikelBezeichnung = o.ArtikelBezeichnung;
                            }
                            list.Add(i);
                        }
                        if (this.PROGRESS_DLG_HAS_OWN_THREAD)
                        {
                            if (!this.ipd.Aborted)
                            {
                                // The progress bar moves by 10 after every tenth checked entry, so
                                // up to nine entries at the end are not shown.
                                if ((++cnt % 10) == 0)
                                {
                                    this.ipd.IncrementEinzel(10);
                                }
                            }
                            else
                            {
                                return list;
                            }
                        }
                        System.Windows.Forms.Application.DoEvents();
                    }
                }

                if (this.PROGRESS_DLG_HAS_OWN_THREAD)
                {
                    if (!this.ipd.Aborted)
                    {
                        this.ipd.SetEinzelMinimum(0);
                        this.ipd.SetEinzelMaximum(listAllArtikel.Count);
                        this.ipd.ResetEinzelProgress();
                        this.ipd.SetEinzelCaption(Sprachtools.Translate("Analysiere Lagerbestand für Artikel"));
                        this.ipd.IncrementGesamt(1);
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                else
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                cnt = 0;

                decimal bestandLautArtikel;
                // Second phase: each article's stock is compared with its summed movement, object
                // and variant quantities, which covers variants the first phase skipped.
                foreach (var i in listAllArtikel)
                {
                    bestandLautArtikel = GetBestandLautArtikel(i.VariantenID, Lagerkonsistenz.ArtikelSuche.Variante);
                    // Any exact difference between the article stock and one of the three sums
                    // marks the whole article, and then each of its variants is examined.
                    if (bestandLautArtikel != GetRightMengeToCompare(i, Lagerkonsistenz.SuchOrtImLager.Lagerbewegungen, lagerbewegungenByArtikel) || bestandLautArtikel != GetRightMengeToCompare(i, Lagerkonsistenz.SuchOrtImLager.Lagereinzelobjekt, leoListenArtikel) || bestandLautArtikel != GetRightMengeToCompare(i, Lagerkonsistenz.SuchOrtImLager.Lagervariante, leoVariante))
                    {
                        foreach (int variant in i.VariantenIDs)
                        {
                            LagerInkonsistenzAnzeigeObjekt lagerInkonsistenzAnzeigeObjektKeys = new LagerInkonsistenzAnzeigeObjekt();
                            lagerInkonsistenzAnzeigeObjektKeys.VariantenID = variant;
                            // A variant already reported in the first phase is not added a second
                            // time.
                            if (!CheckIfIncludes(list, lagerInkonsistenzAnzeigeObjektKeys))
                            {
                                //Alle AE aus LBW holen
                                lagerInkonsistenzAnzeigeObjektKeys.MengeLV = GetRightMengeToCompare(leoVariante, variant, Lagerkonsistenz.ArraySuche.Lv);
                                lagerInkonsistenzAnzeigeObjektKeys.MengeLEO = GetRightMengeToCompare(leoListenArtikel, variant, Lagerkonsistenz.ArraySuche.Leo);
                                // The incoming and outgoing movements are attached as well, so the
                                // display can show how the movement quantity was built.
                                lagerInkonsistenzAnzeigeObjektKeys.MengeLBW = GetRightMengeToCompare(lagerbewegungenByArtikel, variant, Lagerkonsistenz.ArraySuche.Lbw);
                                lagerInkonsistenzAnzeigeObjektKeys.Einlagerungen = GetAE(lagerbewegungenByArtikel, lagerInkonsistenzAnzeigeObjektKeys, Lagerkonsistenz.Lagerbewegungen.E);
                                lagerInkonsistenzAnzeigeObjektKeys.Auslagerungen = GetAE(lagerbewegungenByArtikel, lagerInkonsistenzAnzeigeObjektKeys, Lagerkonsistenz.Lagerbewegungen.A);
                                lagerInkonsistenzAnzeigeObjektKeys.ArtikelBezeichnung = GetRightString(leoVariante, variant, Lagerkonsistenz.StringCaption.ArtikelBezeichnung);
                                lagerInkonsistenzAnzeigeObjektKeys.ArtikelNummer = GetRightString(leoVariante, variant, Lagerkonsistenz.StringCaption.Artikelnummer);
                                // This is the stock of the whole article entry, computed once per
                                // article, and it is the same for each of its variants.
                                lagerInkonsistenzAnzeigeObjektKeys.MengeArtikel = bestandLautArtikel;
                                if (lagerInkonsistenzAnzeigeObjektKeys.ArtikelBezeichnung == "" || lagerInkonsistenzAnzeigeObjektKeys.ArtikelNummer == "")
                                {
                                    //In nur einer der Tabellen vorhanden
                                    LagerInkonsistenzAnzeigeObjekt o2 = GetStrings(lagerInkonsistenzAnzeigeObjektKeys);
                                    lagerInkonsistenzAnzeigeObjektKeys.ArtikelNummer = o2.ArtikelNummer;
                                    lagerInkonsistenzAnzeigeObjektKeys.ArtikelBezeichnung = o2.ArtikelBezeichnung;
                                }
                                list.Add(lagerInkonsistenzAnzeigeObjektKeys);
                            }
                        }
                    }
                    if (this.PROGRESS_DLG_HAS_OWN_THREAD)
                    {
                        if (!this.ipd.Aborted)
                        {
                            if (((++cnt) % 10) == 0)
                            {
                                this.ipd.IncrementEinzel(10);
                            }
                        }
                        else
                        {
                            return list;
                        }
                    }
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            return list;
        }
        
        /// <summary>
        /// Builds x_artikel with the stock of each variant that has a base article and nonzero
        /// stock, for the article comparison in X_Extract_Fehler_1. The table is dropped and
        /// created again on each call.
        /// </summary>
        private void X_Artikel()
        {
            DbConnection.Current.nonquery("DROP " + tmpTable + "TABLE IF EXISTS x_artikel");
            //VarianteWegenBasisartikelBestand
            DbConnection.Current.nonquery(@"CREATE " + tmpTable + @"TABLE x_artikel
 SELECT v.VariantenID,v.fpBestand
 FROM basisartikel b
 JOIN varianten v ON b.BasisArtikelID=v.BasisArtikelID
 HAVING v.fpBestand<>0");
        }
        
        /// <summary>
        /// Runs two mismatch queries over the x_ tables, which must exist beforehand. The first
        /// lists variant/location pairs from x_vid_lpid where movement, object and variant
        /// quantities differ. The second sums these per variant and also compares the article stock
        /// from x_artikel. Missing entries count as 0, and the comparison is exact, with no 1E-4
        /// tolerance.
        /// </summary>
        private void X_Extract_Fehler_1()
        {
            new ZephirDataTable(DbConnection.Current,@"SELECT vl.*,IFNULL(lb.SumMenge,0) AS LB_Menge,IFNULL(leo.Menge,0) AS LEO_Menge,IFNULL(lv.Menge,0) AS LV_Menge
 FROM x_vid_lpid vl
 LEFT JOIN x_lagerbewegungen2 lb ON vl.VariantenID=lb.VariantenID AND vl.LagerplatzID=lb.LagerplatzID
 LEFT JOIN x_lagereinzelobjekte leo ON vl.VariantenID=leo.VariantenID AND vl.LagerplatzID=leo.LagerplatzID
 LEFT JOIN x_lagervarianten lv ON vl.VariantenID=lv.VariantenID AND vl.LagerplatzID=lv.LagerplatzID
 HAVING LB_Menge<>LEO_Menge OR LB_Menge<>LV_Menge OR LEO_Menge<>LV_Menge");
            //Mit Artikelbestand abgleichen
            
            new ZephirDataTable(DbConnection.Current,@"SELECT x.*,IFNULL(a.fpBestand,0) AS MengeA,IFNULL(lb.Menge,0) AS MengeLB,IFNULL(leo.Menge,0) AS MengeLEO,IFNULL(lv.Menge,0) AS MengeLV
 FROM (SELECT DISTINCT VariantenID FROM x_vid_lpid) X
 LEFT JOIN x_artikel a ON x.VariantenID=a.VariantenID
 LEFT JOIN (SELECT VariantenID,SUM(SumMenge) AS Menge FROM x_lagerbewegungen2 GROUP BY VariantenID) lb ON x.VariantenID=lb.VariantenID
 LEFT JOIN (SELECT VariantenID,SUM(Menge) AS Menge FROM x_lagereinzelobjekte GROUP BY VariantenID) leo ON x.VariantenID=leo.VariantenID
 LEFT JOIN (SELECT VariantenID,SUM(Menge) AS Menge FROM x_lagervarianten GROUP BY VariantenID) lv ON x.VariantenID=lv.VariantenID
 GROUP BY x.VariantenID
 HAVING MengeA<>MengeLB OR MengeLB<>MengeLEO OR MengeLEO<>MengeLV");
        }
        
        /// <summary>
        /// Sums movements per variant, location and movement type; type 0 is counted as negative
        /// and every other type as positive. Incoming 10 and outgoing 4 on one location give the
        /// rows +10 and -4. Groups whose total is below 1E-4 in magnitude are dropped.
        /// </summary>
        private void X_Lagerbewegungen1()
        {
            DbConnection.Current.nonquery("DROP " + tmpTable + "TABLE IF EXISTS x_lagerbewegungen1");
            DbConnection.Current.nonquery(@"CREATE " + tmpTable + @"TABLE x_lagerbewegungen1
SELECT b.VariantenID,b.LagerplatzID,SUM(b.fpMenge)*IF(b.bBewegungTyp=0,-1,1) AS Menge,b.bBewegungTyp
FROM lagerbewegung b
GROUP BY b.VariantenID,b.LagerplatzID,b.bBewegungTyp
HAVING ABS(Menge)>=1E-4");
        }
        
        /// <summary>
        /// Nets the rows of x_lagerbewegungen1 per variant and location, so +10 and -4 become
        /// SumMenge 6. It must run after X_Lagerbewegungen1, and a net total below 1E-4 in
        /// magnitude leaves no row.
        /// </summary>
        private void X_Lagerbewegungen2()
        {
            DbConnection.Current.nonquery("DROP " + tmpTable + "TABLE IF EXISTS x_lagerbewegungen2");
            DbConnection.Current.nonquery(@"CREATE " + tmpTable + @"TABLE x_lagerbewegungen2
SELECT VariantenID,LagerplatzID,SUM(Menge) AS SumMenge
FROM x_lagerbewegungen1
GROUP BY VariantenID,LagerplatzID
HAVING ABS(SumMenge)>=1E-4");
        }
    }
}
