/*
 * Builds scratch tables of expected quantities from document positions and matches them against
 * existing lagerplanung rows for a consistency check. The EK and VK builders fill tmp_retoure with
 * ordered or committed amounts, and the verfügt builder fills tmp_verfuegt, expanding
 * bill-of-materials positions into their components. Each matching pass reads the scratch rows and
 * looks for a lagerplanung row with the same planning type, variant, quantity, location, document
 * and position. A hit gets CheckTag and has its id stored in RefLagerplanungID; CheckTag2 is set
 * afterwards on hits with non-zero quantity and stock management. All steps share dbConn,
 * ArtikelAnalyse, artikelID and sqlNurAbgeschlosseneBelege, and report progress through
 * PerformStep.
 */
using System;
using System.Data;
using DatabaseLibrary;
using WaWi.Artikel;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    public partial class Lagerkonsistenz
    {
        /// <summary>
        /// Fills tmp_retoure with expected ordered quantities (fpBestellt_Soll) from EK documents,
        /// then matches each row against lagerplanung rows of planning type 7. With NurInserts true
        /// the table is neither created nor emptied, so rows are appended to what is already there.
        /// </summary>
        private void Make_TmpRetoureEK(bool NurInserts)
        {
            if (!NurInserts) Make_TmpTable("tmp_retoure");

            // The position-type list is spliced into IN({0}), so it must stay a comma-separated
            // list of integers.
            String PosTypen = bestelltPosTypen + "," + ((int)ePositionsTypen.Material).ToString();

            // Quantity example: fpMenge 10, fpAbgerufeneMenge 4, first-level BOM quantity 2 and no
            // second level gives (10-4)*2*1 = 12. The condition (v.VariantenID<>sp1.ArtikelID OR
            // sp2.ArtikelID IS NULL) passes rows without a BOM, because the comparison with NULL
            // is unknown but sp2 is NULL. It drops the row for a sub-BOM header when that header
            // has components. HAVING drops rows whose amount is below 1E-4 in absolute value.
            String Quelle = @"INSERT INTO tmp_retoure (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,StklstPosID2,LagerplatzID,ePlanungTyp,RefLagerplanungID)
SELECT eb.BelegID,bap.BestellungArtikelPositionenID,
IF(bap.ePositionsTyp=50,lk.VariantenID,v.VariantenID) AS VariantenID,ba.bBestandfuehrung,
((bap.fpMenge - bap.fpAbgerufeneMenge)*IFNULL(sp1.fpMenge,1)*IFNULL(sp2.fpMenge,1)) AS fpBestellt_Soll,0,0,
sp1.Stklst_PosID,sp2.Stklst_PosID,COALESCE(sp2.LagerplatzID,sp1.LagerplatzID,bap.LagerplatzID),7,IF(bap.StuecklisteID IS NULL,0,-1) AS RefLagerplanungID
 FROM bestellungartikelpositionen bap
 JOIN einkaufbeleg eb ON bap.BestellungID=eb.BelegID
 LEFT JOIN stklst_positionen sp1 ON sp1.StuecklistenID=bap.StuecklisteID AND sp1.StuecklistenID=99999999
 LEFT JOIN stklst_positionen sp2 ON sp2.StuecklistenID=sp1.ArtikelID AND sp1.Art=" + ((int)eStklstPositionsarten.Stuecklisten).ToString() + @"
 LEFT JOIN lieferantenartikelstamm lk ON bap.LieferantenArtikelstammID=lk.LieferantenArtikelstammID
 JOIN varianten v ON v.VariantenID=bap.ArtikelID OR v.VariantenID=sp1.ArtikelID OR v.VariantenID=sp2.ArtikelID
 JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 WHERE bap.ePositionsTyp IN({0}) AND bap.fpMenge>0 AND
 eb.BelegTyp IN({1},{2})" + sqlNurAbgeschlosseneBelege + @" AND
 (v.VariantenID<>sp1.ArtikelID OR sp2.ArtikelID IS NULL) " + (ArtikelAnalyse ? "AND v.VariantenID = " + artikelID.ToString() : " ") + " HAVING ABS(fpBestellt_Soll)>=1E-4";
            // The SQL goes through String.Format, so the concatenated fragments must not contain
            // braces other than the three placeholders.
            @dbConn.nonquery(String.Format(Quelle, PosTypen, ((int)eTextTypes.EinkaufWareEK).ToString(), ((int)eTextTypes.EinkaufRechnungEK).ToString()));

            // This second insert reads quantities from einkaufartikelpositionen linked to the
            // order position and uses the document of that linked row. It marks its rows with
            // ePlanungTyp -7, which keeps them apart from the direct rows (7).
            Quelle = @"INSERT INTO tmp_retoure (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,StklstPosID2,LagerplatzID,ePlanungTyp,RefLagerplanungID)
SELECT eb.BelegID,bap.BestellungArtikelPositionenID,v.VariantenID,ba.bBestandfuehrung,
((eap.fpMenge-eap.fpAbgerufeneMenge)*IFNULL(sp1.fpMenge,1)*IFNULL(sp2.fpMenge,1)) AS fpBestellt_Soll,0,0,
sp1.Stklst_PosID,sp2.Stklst_PosID,COALESCE(sp2.LagerplatzID,sp1.LagerplatzID,bap.LagerplatzID),-7,IF(bap.StuecklisteID IS NULL,0,-1) AS RefLagerplanungID
 FROM bestellungartikelpositionen bap
 JOIN einkaufartikelpositionen eap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID
 JOIN einkaufbeleg eb ON eap.BelegID=eb.BelegID
 LEFT JOIN stklst_positionen sp1 ON sp1.StuecklistenID=bap.StuecklisteID AND sp1.StuecklistenID=99999999
 LEFT JOIN stklst_positionen sp2 ON sp2.StuecklistenID=sp1.ArtikelID AND sp1.Art=" + ((int)eStklstPositionsarten.Stuecklisten).ToString() + @"
 JOIN varianten v ON v.VariantenID=bap.ArtikelID OR v.VariantenID=sp1.ArtikelID OR v.VariantenID=sp2.ArtikelID
 JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 WHERE bap.ePositionsTyp IN({0}) AND bap.fpMenge>0 AND
 eb.BelegTyp IN({1},{2})" + sqlNurAbgeschlosseneBelege + @" AND
 (v.VariantenID<>sp1.ArtikelID OR sp2.ArtikelID IS NULL) " + (ArtikelAnalyse ? " AND v.VariantenID = " + artikelID.ToString() : " ") + " HAVING ABS(fpBestellt_Soll)>=1E-4";
            @dbConn.nonquery(String.Format(Quelle, PosTypen, ((int)eTextTypes.EinkaufWareEK).ToString(), ((int)eTextTypes.EinkaufRechnungEK).ToString()));

            // Both inserts have to run before this call, which works on the whole fpBestellt_Soll
            // column of tmp_retoure.
            _update_TmpRetoure("fpObjBestellt_Soll", "fpBestellt_Soll");

            // Rows without stock management lose their location, so the lookup below compares them
            // with a NULL location.
            @dbConn.nonquery("UPDATE tmp_retoure SET LagerplatzID=NULL WHERE bBestandfuehrung=0");

            Object oRes;
            ZephirDataTable ztTmp = new ZephirDataTable(@dbConn, "SELECT * FROM tmp_retoure");

            while (!ztTmp.EOF)
            {
                if (!ztTmp.IsDBNull("VariantenID"))
                {
                    // Every compared value must match the lagerplanung row exactly, including the
                    // decimal quantity. The location condition is the SQL fragment that
                    // Format_LagerplatzID builds from the row's possibly NULL LagerplatzID.
                    oRes = @dbConn.getScalar("SELECT LagerplanungID FROM lagerplanung WHERE ePlanungsTyp=7"
                        + " AND VariantenID=" + ztTmp.GetInt32("VariantenID").ToString()
                        + " AND fpMenge=" + DbTools.ValueToDBValue(ztTmp.GetDecimal("fpBestellt_Soll"))
                        + Format_LagerplatzID(ztTmp.GetValue("LagerplatzID"))
                        + " AND WaWiBelegID=" + ztTmp.GetInt32("BestellungID").ToString()
                        + " AND WaWiBelegPosID=" + ztTmp.GetInt32("BestellungArtikelPositionenID").ToString());

                    // A null result means no planning row matches, so RefLagerplanungID keeps its
                    // insert value of 0 or -1.
                    if (oRes != null)
                    {
                        @dbConn.nonquery("UPDATE lagerplanung SET CheckTag=7 WHERE LagerplanungID=" + oRes.ToString());
                        @dbConn.nonquery("UPDATE tmp_retoure SET RefLagerplanungID=" + oRes.ToString() + " WHERE PIdx=" + ztTmp.GetInt32("PIdx").ToString());
                    }
                }

                ztTmp.Next();
            }

            // Only rows that found a match carry a real lagerplanung id. Among those, only rows
            // with a non-zero amount and stock management set CheckTag2.
            @dbConn.nonquery(@"UPDATE lagerplanung lp,tmp_retoure tr
SET lp.CheckTag2=7
WHERE lp.LagerplanungID=tr.RefLagerplanungID AND tr.fpBestellt_Soll<>0 AND tr.bBestandfuehrung=1");
            PerformStep();
        }

        /// <summary>
        /// Sales-side counterpart of Make_TmpRetoureEK: it fills fpVerfuegt_Soll from VK documents
        /// and matches against planning type 6.
        /// </summary>
        private void Make_TmpRetoureVK(bool NurInserts)
        {
            if (!NurInserts) Make_TmpTable("tmp_retoure");

            // Service positions are added to verfügtPosTypen here, while the EK variant adds
            // material instead.
            String PosTypen = verfügtPosTypen + "," + ((int)ePositionsTypen.Dienstleistung).ToString();

            #region "Ware VK"
            // The einkaufsfaktorabfrage fragment sits between the open quantity and the ROUND
            // precision argument, and it can refer to the joined aliases la and ek. The result is
            // rounded to MengenangabenNKS decimals. For example, with 3 decimals an open amount of
            // 2.5 and a factor that gives 2.50004 stores 2.5000.
            String Quelle = @"INSERT INTO tmp_retoure (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,StklstPosID2,LagerplatzID,ePlanungTyp,RefLagerplanungID)
SELECT eb.BelegID,bap.BestellungArtikelPositionenID,v.VariantenID,ba.bBestandfuehrung,0,
ROUND((bap.fpMenge-bap.fpAbgerufeneMenge) 
" + einkaufsfaktorabfrage + "," + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenangabenNKS.ToString() + @") AS fpVerfuegt_Soll,
0,sp1.Stklst_PosID,sp2.Stklst_PosID,COALESCE(sp2.LagerplatzID,sp1.LagerplatzID,bap.LagerplatzID),6,IF(bap.StuecklisteID IS NULL,0,-1) AS RefLagerplanungID
 FROM bestellungartikelpositionen bap
 JOIN einkaufbeleg eb ON bap.BestellungID=eb.BelegID
 LEFT JOIN stklst_positionen sp1 ON sp1.StuecklistenID=bap.StuecklisteID AND sp1.StuecklistenID=99999999
 LEFT JOIN stklst_positionen sp2 ON sp2.StuecklistenID=sp1.ArtikelID AND sp1.Art=" + ((int)eStklstPositionsarten.Stuecklisten).ToString() + @"
 JOIN varianten v ON v.VariantenID=bap.ArtikelID OR v.VariantenID=sp1.ArtikelID OR v.VariantenID=sp2.ArtikelID
 JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 LEFT JOIN lieferantenartikelstamm la ON la.LieferantenArtikelstammID=bap.LieferantenArtikelstammID
 LEFT JOIN tmp_einkauffaktor ek ON bap.EKFaktorID=ek.EKFaktorID
 WHERE bap.ePositionsTyp IN({0}) AND bap.fpMenge>0 AND
 eb.BelegTyp IN({1},{2})" + sqlNurAbgeschlosseneBelege + @" AND
 (v.VariantenID<>sp1.ArtikelID OR sp2.ArtikelID IS NULL) " + (ArtikelAnalyse ? " AND v.VariantenID = " + artikelID.ToString() : " ") + " HAVING ABS(fpVerfuegt_Soll)>=1E-4";
            @dbConn.nonquery(String.Format(Quelle, PosTypen, ((int)eTextTypes.EinkaufWareVK).ToString(), ((int)eTextTypes.EinkaufRechnungVK).ToString()));
            #endregion

            #region "Ware VK"
            // Same as the insert above, but the quantities come from the linked
            // einkaufartikelpositionen and the rows are marked with ePlanungTyp -6.
            Quelle = @"INSERT INTO tmp_retoure (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,StklstPosID2,LagerplatzID,ePlanungTyp,RefLagerplanungID)
SELECT eb.BelegID,bap.BestellungArtikelPositionenID,v.VariantenID,ba.bBestandfuehrung,0,
ROUND((eap.fpMenge-eap.fpAbgerufeneMenge) 
 " + einkaufsfaktorabfrage + "," + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenangabenNKS.ToString() + @") AS fpVerfuegt_Soll,
0,sp1.Stklst_PosID,sp2.Stklst_PosID,COALESCE(sp2.LagerplatzID,sp1.LagerplatzID,bap.LagerplatzID),-6,IF(bap.StuecklisteID IS NULL,0,-1) AS RefLagerplanungID
FROM bestellungartikelpositionen bap
JOIN einkaufartikelpositionen eap ON eap.BestellungArtikelPositionenID=bap.BestellungArtikelPositionenID
JOIN einkaufbeleg eb ON eap.BelegID=eb.BelegID
LEFT JOIN stklst_positionen sp1 ON sp1.StuecklistenID=bap.StuecklisteID AND sp1.StuecklistenID=99999999
LEFT JOIN stklst_positionen sp2 ON sp2.StuecklistenID=sp1.ArtikelID AND sp1.Art=" + ((int)eStklstPositionsarten.Stuecklisten).ToString() + @"
JOIN varianten v ON v.VariantenID=bap.ArtikelID OR v.VariantenID=sp1.ArtikelID OR v.VariantenID=sp2.ArtikelID
JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
LEFT JOIN lieferantenartikelstamm la ON la.LieferantenArtikelstammID=bap.LieferantenArtikelstammID
LEFT JOIN tmp_einkauffaktor ek ON bap.EKFaktorID=ek.EKFaktorID
WHERE bap.ePositionsTyp IN({0}) AND bap.fpMenge>0 AND
eb.BelegTyp IN({1},{2})" + sqlNurAbgeschlosseneBelege + @" AND
(v.VariantenID<>sp1.ArtikelID OR sp2.ArtikelID IS NULL) " + (ArtikelAnalyse ? " AND v.VariantenID = " + artikelID.ToString() : " ") + " HAVING ABS(fpVerfuegt_Soll)>=1E-4";
            @dbConn.nonquery(String.Format(Quelle, PosTypen, ((int)eTextTypes.EinkaufWareVK).ToString(), ((int)eTextTypes.EinkaufRechnungVK).ToString()));
            #endregion

            _update_TmpRetoure("fpObjVerfuegt_Soll", "fpVerfuegt_Soll");

            @dbConn.nonquery("UPDATE tmp_retoure SET LagerplatzID=NULL WHERE bBestandfuehrung=0");

            Object oRes;
            ZephirDataTable ztTmp = new ZephirDataTable(@dbConn, "SELECT * FROM tmp_retoure");

            while (!ztTmp.EOF)
            {
                if (!ztTmp.IsDBNull("VariantenID"))
                {
                    // Matches on planning type 6 and on the rounded fpVerfuegt_Soll, so the
                    // rounding above must agree with how the planning amounts were stored.
                    oRes = @dbConn.getScalar("SELECT LagerplanungID FROM lagerplanung WHERE ePlanungsTyp=6"
                        + " AND VariantenID=" + ztTmp.GetInt32("VariantenID").ToString()
                        + " AND fpMenge=" + DbTools.ValueToDBValue(ztTmp.GetDecimal("fpVerfuegt_Soll"))
                        + Format_LagerplatzID(ztTmp.GetValue("LagerplatzID"))
                        + " AND WaWiBelegID=" + ztTmp.GetInt32("BestellungID").ToString()
                        + " AND WaWiBelegPosID=" + ztTmp.GetInt32("BestellungArtikelPositionenID").ToString());

                    if (oRes != null)
                    {
                        @dbConn.nonquery("UPDATE lagerplanung SET CheckTag=6 WHERE LagerplanungID=" + oRes.ToString());
                        @dbConn.nonquery("UPDATE tmp_retoure SET RefLagerplanungID=" + oRes.ToString() + " WHERE PIdx=" + ztTmp.GetInt32("PIdx").ToString());
                    }
                }

                ztTmp.Next();
            }

            // Sets CheckTag2=6 only on matched rows that have a non-zero committed amount and
            // stock management.
            @dbConn.nonquery(@"UPDATE lagerplanung lp,tmp_retoure tr
 SET lp.CheckTag2=6
 WHERE lp.LagerplanungID=tr.RefLagerplanungID AND tr.fpVerfuegt_Soll<>0 AND tr.bBestandfuehrung=1");
            PerformStep();
        }

        /// <summary>
        /// Creates the scratch table if needed and always empties it, so every builder starts from
        /// zero rows. tmpTable is put right before TABLE and can therefore make the table
        /// temporary.
        /// </summary>
        private void Make_TmpTable(String TableName)
        {
            // PIdx is the per-row key that the matching loops use to write RefLagerplanungID back.
            // RefLagerplanungID is NOT NULL, so every insert has to supply 0 or a negative marker.
            @dbConn.nonquery("CREATE " + tmpTable + @"TABLE IF NOT EXISTS " + TableName + @"(
PIdx INT NOT NULL AUTO_INCREMENT,
BestellungID INT NOT NULL,
BestellungArtikelPositionenID INT NOT NULL,
VariantenID INT,
bBestandfuehrung TINYINT NOT NULL DEFAULT 0,
fpBestellt_Soll DECIMAL(14,4) NOT NULL,
fpVerfuegt_Soll DECIMAL(14,4) NOT NULL,
fpLeih_Soll DECIMAL(14,4) NOT NULL,
StklstPosID INT,
StklstPosID2 INT,
LagerplatzID INT,
RefLagerplanungID INT NOT NULL,
ePlanungTyp TINYINT NOT NULL DEFAULT 0,
eTag TINYINT NOT NULL DEFAULT 0,
FertigungsAuftragID INT,
FolgeBelegID INT DEFAULT NULL,
FolgePositionsID INT DEFAULT NULL,
PRIMARY KEY (PIdx),
KEY I_VariantenID (VariantenID),
KEY I_bBestandfuehrung (bBestandfuehrung),
KEY I_RefLagerplanungID (RefLagerplanungID)) ENGINE=MYISAM");
            @dbConn.nonquery("TRUNCATE " + TableName);
        }

        /// <summary>
        /// With FirstRun true this fills tmp_verfuegt. With FirstRun false it only matches the rows
        /// that an earlier call already left there, against planning type 2. Both paths set
        /// tmpVerfügt.
        /// </summary>
        private void Make_TmpVerfügt(bool FirstRun)
        {
            if (FirstRun)
            {
                // The positive group of position types counts positions with fpMenge >= 0, and the
                // negative group counts positions with fpMenge < 0.
                String BelegPosTypenPositiv = String.Format("{0},{1}", ((int)eBestellungartikelpositionenTypen.Text).ToString(), ((int)eBestellungartikelpositionenTypen.Lager).ToString());
                String BelegPosTypenNegativ = String.Format("{0},{1}", ((int)eBestellungartikelpositionenTypen.BestellungArtikelPositionenStokTexte).ToString(), ((int)eBestellungartikelpositionenTypen.LagerBestellscheinArtikelTexte).ToString());
                this.Make_TmpVerfügt_HELPER(verfügtPosTypen, BelegPosTypenPositiv, BelegPosTypenNegativ);

                BelegPosTypenNegativ = String.Format("{0},{1}", ((int)eBestellungartikelpositionenTypen.BestellungArtikelPositionenStokTexte).ToString(), ((int)eBestellungartikelpositionenTypen.LagerBestellscheinArtikelTexte).ToString());
                // This helper receives only the material type, not verfügtPosTypen.
                this.Make_TmpVerfügt_HELPER_BS(((int)ePositionsTypen.Material).ToString(), BelegPosTypenNegativ);

                this.Make_TmpVerfügt_HELPER_Verkaufskonsignation(verfügtPosTypen);

                // Runs after all three fill helpers, so it sees every row they inserted.
                this._Bestellt_Verfügt_abgleichen();

                this._update_TmpVerfügt("fpObjVerfuegt_Soll", "fpVerfuegt_Soll");
            }
            else
            {
                // Clears the location of rows without stock management before matching, as in the
                // EK and VK passes.
                @dbConn.nonquery("UPDATE tmp_verfuegt SET LagerplatzID=NULL WHERE bBestandfuehrung=0");

                Object oRes;
                // COALESCE prefers StklstPosID2. The helper below never fills that column, so for
                // its rows the value comes from StklstPosID.
                ZephirDataTable ztTmp = new ZephirDataTable(@dbConn, "SELECT PIdx,VariantenID,LagerplatzID,BestellungID,BestellungArtikelPositionenID,COALESCE(StklstPosID2,StklstPosID) AS StklstPosID,fpVerfuegt_Soll FROM tmp_verfuegt");

                while (!ztTmp.EOF)
                {
                    // Rows with zero or negative committed amounts are skipped. These include rows
                    // whose negative amount was moved to fpBestellt_Soll.
                    if (!ztTmp.IsDBNull("VariantenID") && ztTmp.GetDecimal("fpVerfuegt_Soll") > 0)
                    {
                        // Unlike the EK and VK passes, this lookup also matches the BOM position,
                        // and a NULL one is compared with IS NULL.
                        oRes = @dbConn.getScalar("SELECT LagerplanungID FROM lagerplanung WHERE ePlanungsTyp=2"
                            + " AND VariantenID=" + ztTmp.GetInt32("VariantenID").ToString()
                            + " AND fpMenge=" + DbTools.ValueToDBValue(ztTmp.GetDecimal("fpVerfuegt_Soll"))
                            + Format_LagerplatzID(ztTmp.GetValue("LagerplatzID"))
                            + " AND WaWiBelegID=" + ztTmp.GetInt32("BestellungID").ToString()
                            + " AND StklstPosID" + (ztTmp.IsDBNull("StklstPosID") ? " IS NULL" : ("=" + ztTmp.GetString("StklstPosID")))
                            + " AND WaWiBelegPosID=" + ztTmp.GetInt32("BestellungArtikelPositionenID").ToString());

                        if (oRes != null)
                        {
                            @dbConn.nonquery("UPDATE lagerplanung SET CheckTag=2 WHERE LagerplanungID=" + oRes.ToString());
                            @dbConn.nonquery("UPDATE tmp_verfuegt SET RefLagerplanungID=" + oRes.ToString() + " WHERE PIdx=" + ztTmp.GetInt32("PIdx").ToString());
                        }
                    }

                    ztTmp.Next();
                }

                // Besides a non-zero amount and stock management, only rows with eTag=0 set
                // CheckTag2. eTag takes bPositionReservieren when the row is inserted and is reset
                // for moved negative amounts.
                @dbConn.nonquery(@"UPDATE lagerplanung lp,tmp_verfuegt tv
 SET lp.CheckTag2=2
 WHERE lp.LagerplanungID=tv.RefLagerplanungID AND tv.fpVerfuegt_Soll<>0 AND tv.bBestandfuehrung=1 and tv.eTag=0");
            }

            tmpVerfügt = true;

            PerformStep();
        }

        /// <summary>
        /// Inserts open positions of documents with bWareErhalten=0 into tmp_verfuegt, then expands
        /// BOM rows over two levels and finally moves negative amounts to the ordered side.
        /// </summary>
        private void Make_TmpVerfügt_HELPER(String PosTypen, String BelegTypen, String BelegTypenNegativ)
        {
            // Positions are processed in id ranges of stepBestellungArtikelPositionenID. With step
            // 1000 and max 2500 the ranges are 1–1000, 1001–2000 and 2001–3000, and the loop ends
            // at PosStart 3001.
            int PosStart = 1;
            int PosDelta = stepBestellungArtikelPositionenID;
            string sql;

            while (PosStart < maxBestellungArtikelPositionenID)
            {
                // The absolute open amount is used, so a negative position on a negative document
                // type still yields a positive commitment. BOM parents keep their BOM id in
                // StklstPosID and RefLagerplanungID -1 as a marker for expansion. In article
                // analysis, BOM rows pass the filter regardless of variant so that their
                // components can be filtered later.
                sql = (@"INSERT INTO tmp_verfuegt (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
 fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)
 SELECT eb.BelegID AS BestellungID,bap.BestellungArtikelPositionenID,v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,0 AS fpBestellt_Soll,
 ROUND(IF((bap.fpMenge-bap.fpAbgerufeneMenge) <0, (bap.fpMenge-bap.fpAbgerufeneMenge) * -1, (bap.fpMenge-bap.fpAbgerufeneMenge)) 
" + einkaufsfaktorabfrage + "," + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenangabenNKS.ToString() + @") AS fpVerfuegt_Soll,
 0 AS fpLeih_Soll,bap.StuecklisteID AS StklstPosID,
 bap.LagerplatzID,IF(bap.StuecklisteID IS NULL,0,-1) AS RefLagerplanungID,bap.bPositionReservieren AS eTag
 FROM einkaufbeleg eb
 JOIN bestellungartikelpositionen bap ON eb.BelegID=bap.BestellungID
 LEFT JOIN varianten v ON v.VariantenID=bap.ArtikelID
 LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 LEFT JOIN lieferantenartikelstamm la ON la.LieferantenArtikelstammID=bap.LieferantenArtikelstammID
 LEFT JOIN tmp_einkauffaktor ek ON bap.EKFaktorID=ek.EKFaktorID
 WHERE bap.ePositionsTyp IN({0}) AND eb.bWareErhalten=0 AND  ((eb.BelegTyp IN({1}) AND bap.fpMenge >=0) OR (eb.BelegTyp IN({2}) AND bap.fpMenge <0)) " + sqlNurAbgeschlosseneBelege + @" AND
 bap.BestellungArtikelPositionenID BETWEEN {3} AND {4}
" + (ArtikelAnalyse ? " AND (v.VariantenID = " + artikelID.ToString() + " OR bap.StuecklisteID IS NOT NULL)" : " ") + " HAVING ABS(fpVerfuegt_Soll)>=1E-4 AND (VariantenID IS NOT NULL OR StklstPosID IS NOT NULL)");
                // {3} and {4} are the inclusive bounds of the current range, and each range
                // reports one progress step.
                @dbConn.nonquery(String.Format(sql, PosTypen, BelegTypen, BelegTypenNegativ, PosStart, PosStart + PosDelta - 1));

                PosStart += PosDelta;
                PerformStep();
            }

            // Only loads the current contents when debug is set, and the result is not kept.
            if (debug) new ZephirDataTable(@dbConn, "SELECT * FROM tmp_verfuegt");

            #region Stücklisten
            // Creates an empty table with the same columns as tmp_verfuegt, so later inserts read
            // from tmp_verfuegt and write into a separate table.
            @dbConn.nonquery("CREATE TEMPORARY TABLE IF NOT EXISTS tmp_verfuegt2 SELECT * FROM tmp_verfuegt WHERE FALSE");
            @dbConn.nonquery("TRUNCATE tmp_verfuegt2");

            // First expansion level: each component's amount is its BOM quantity times the
            // parent's amount, so 2 per unit and a parent amount of 3 give 6. A component that is
            // itself a BOM keeps that BOM's id and the marker -3, and other components get -2.
            // Supplier-article components are resolved to their variant through
            // lieferantenartikelstamm.
            sql = @"INSERT INTO tmp_verfuegt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)
SELECT tv.BestellungID,tv.BestellungArtikelPositionenID,
v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,
0 AS fpBestellt_Soll,(sp1.fpMenge * tv.fpVerfuegt_Soll) AS fpVerfuegt_Soll,0 AS fpLeih_Soll,
IF(sp1.Art=" + ((int)eStklstPositionsarten.Stuecklisten).ToString() + ",sp1.ArtikelID,sp1.Stklst_PosID) AS StklstPosID,\n" +
@"sp1.LagerplatzID,IF(sp1.Art=" + ((int)eStklstPositionsarten.Stuecklisten).ToString() + ",-3,-2) AS RefLagerplanungID,tv.eTag\n" +
@" FROM tmp_verfuegt tv
 JOIN stklst_positionen sp1 ON tv.StklstPosID=sp1.StuecklistenID AND sp1.fpMenge<>0 AND sp1.ArtikelID<>-1 AND sp1.ArtikelID IS NOT NULL AND sp1.Art IN({0})
 LEFT JOIN lieferantenartikelstamm lk ON sp1.ArtikelID=lk.LieferantenArtikelstammID AND sp1.Art=" + ((int)eStklstPositionsarten.LieferantenArtikel).ToString() + @"
 LEFT JOIN varianten v ON (v.VariantenID=sp1.ArtikelID AND sp1.Art=" + ((int)eStklstPositionsarten.Artikel).ToString() + @")OR(lk.VariantenID=v.VariantenID AND sp1.Art=" + ((int)eStklstPositionsarten.LieferantenArtikel).ToString() + @")
 LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 WHERE tv.RefLagerplanungID=-1
" + (ArtikelAnalyse ? " AND (v.VariantenID = " + artikelID.ToString() + " OR sp1.Art=" + ((int)eStklstPositionsarten.Stuecklisten).ToString() + ")" : " ") + " HAVING (StklstPosID IS NOT NULL OR VariantenID IS NOT NULL)";
            @dbConn.nonquery(String.Format(sql, PosTypen));

            // The copy has to finish before the second level runs, because that level reads the -3
            // rows from tmp_verfuegt.
            @dbConn.nonquery("INSERT INTO tmp_verfuegt SELECT * FROM tmp_verfuegt2");
            @dbConn.nonquery("TRUNCATE tmp_verfuegt2");

            // Second expansion level for the -3 rows. Components get the marker -4 and an amount
            // of sp2.fpMenge times the sub-BOM's amount.
            sql = @"INSERT INTO tmp_verfuegt2 (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,LagerplatzID,RefLagerplanungID,eTag)
SELECT tv.BestellungID,tv.BestellungArtikelPositionenID,
v.VariantenID,IFNULL(ba.bBestandfuehrung,0) AS bBestandfuehrung,
0 AS fpBestellt_Soll,(sp2.fpMenge * tv.fpVerfuegt_Soll) AS fpVerfuegt_Soll,0 AS fpLeih_Soll,
sp2.Stklst_PosID AS StklstPosID,
sp2.LagerplatzID,-4 AS RefLagerplanungID,tv.eTag" + "\n" +
@" FROM tmp_verfuegt tv
 JOIN stklst_positionen sp2 ON tv.StklstPosID=sp2.StuecklistenID AND sp2.fpMenge<>0 AND sp2.ArtikelID<>-1 AND sp2.ArtikelID IS NOT NULL AND sp2.Art IN({0})
 LEFT JOIN lieferantenartikelstamm lk ON sp2.ArtikelID=lk.LieferantenArtikelstammID AND sp2.Art=" + ((int)eStklstPositionsarten.LieferantenArtikel).ToString() + @"
 LEFT JOIN varianten v ON (v.VariantenID=sp2.ArtikelID AND sp2.Art=" + ((int)eStklstPositionsarten.Artikel).ToString() + @")OR(lk.VariantenID=v.VariantenID AND sp2.Art=" + ((int)eStklstPositionsarten.LieferantenArtikel).ToString() + @")
 LEFT JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
 WHERE tv.RefLagerplanungID=-3 AND (sp2.StuecklistenID IS NOT NULL OR v.VariantenID IS NOT NULL)" + (ArtikelAnalyse ? " AND v.VariantenID = " + artikelID.ToString() : " ");
            @dbConn.nonquery(String.Format(sql, PosTypen));

            @dbConn.nonquery("INSERT INTO tmp_verfuegt SELECT * FROM tmp_verfuegt2");
            @dbConn.nonquery("TRUNCATE tmp_verfuegt2");

            // Drops the BOM header rows, which are now replaced by their components.
            @dbConn.nonquery("DELETE FROM tmp_verfuegt WHERE RefLagerplanungID IN(-1,-3)");
            // At this point only the markers -2 and -4 remain, so every expanded row goes back to
            // 0, the value that means not matched.
            @dbConn.nonquery("UPDATE tmp_verfuegt SET RefLagerplanungID=0 WHERE RefLagerplanungID<>0");
            #endregion
            #region MinusMengen auf die andere Seite schieben
            // Rows without any amount are removed before the sign handling.
            @dbConn.nonquery(@"DELETE FROM tmp_verfuegt WHERE fpBestellt_Soll=0 AND fpVerfuegt_Soll=0");
            // A negative component quantity makes fpVerfuegt_Soll negative. Such a row becomes an
            // ordered amount: -2 turns into fpBestellt_Soll 2 with fpVerfuegt_Soll 0 and eTag 0.
            @dbConn.nonquery(@"UPDATE tmp_verfuegt SET fpBestellt_Soll=-fpVerfuegt_Soll,fpVerfuegt_Soll=0,eTag=0 WHERE fpVerfuegt_Soll<0");
            #endregion
            if (debug) new ZephirDataTable(@dbConn, "SELECT * FROM tmp_verfuegt");
        }
    }
}
