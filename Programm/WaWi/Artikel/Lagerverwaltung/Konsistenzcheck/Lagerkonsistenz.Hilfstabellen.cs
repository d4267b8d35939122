/*
 * Builds MyISAM helper tables for a stock consistency check: normalized purchase factors, rebuilt
 * planning rows, reserved and in-production quantities, and per variant and storage location
 * totals. Make_TmpReserviert and Make_TmpInProduktion fill their tables, then look up each row in
 * lagerplanung, mark a match with CheckTag and CheckTag2 and store its ID in RefLagerplanungID.
 * Make_TmpLagerplanung and Make_TmpLagervarianten only read tmp_bestellt, tmp_verfuegt,
 * tmp_reserviert and tmp_retoure (the latter also tmp_inproduktion), so those tables must be
 * filled first. State shared through the class includes dbConn, the tmpTable prefix, the debug
 * flag, the ArtikelAnalyse/artikelID filter and the tmpReserviert/tmpInProduktion flags.
 */
using System.Windows.Forms;
using DatabaseLibrary;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    public partial class Lagerkonsistenz
    {
        /// <summary>
        /// tmp_einkauffaktor
        /// </summary>
        private void Make_TmpFaktorTabelle()
        {
            // With the bound of 1 the body runs once with i = 1, so tblName is empty and the table
            // is tmp_einkauffaktor built from einkauffaktor; for any other i the statement would
            // copy all columns of tmp_einkauffaktor into a table with the number appended.
            for (int i = 1; i <= 1; i++)
            {
                string tblName = i == 1 ? "" : i.ToString();


                // Dropping first lets the CREATE ... SELECT below start from a fresh table on
                // every run; tmpTable is put before TABLE in both statements, so the dropped and
                // the created table are of the same kind.
                dbConn.nonquery(string.Format("DROP {0}TABLE IF EXISTS tmp_einkauffaktor{1}", tmpTable, tblName));

                // Rows with bFaktorVkZuEk = 1 get their factor inverted and rounded to 10 places,
                // with a stored 0 treated as 1 to avoid dividing by zero: factor 4 becomes 0.25,
                // factor 0 becomes 1. The flag column itself is copied unchanged.
                string sql = string.Format(@"CREATE {0}TABLE tmp_einkauffaktor{1} (
EKFaktorID INT(11) NOT NULL,
fpEKMenge DECIMAL(14,4) DEFAULT 1,
fpFaktorEkZuVk DECIMAL(20,10) DEFAULT 1,
bFaktorVkZuEk tinyint(4) NOT NULL DEFAULT 0,
EkEinheitID INT(11) NOT NULL DEFAULT 32,
PRIMARY KEY (EKFaktorID)
) ENGINE=MYISAM
SELECT {2} FROM {3}",
                    tmpTable, tblName, i != 1 ? "*" : "EkFaktorID,fpEKMenge,ROUND(IF(bFaktorVkZuEk=1,1/IF(fpFaktorEkZuVk=0,1,fpFaktorEkZuVk),fpFaktorEkZuVk),10) AS fpFaktorEkZuVk,bFaktorVkZuEk,EkEinheitID", i != 1 ? "tmp_einkauffaktor" : "einkauffaktor");
                dbConn.nonquery(sql);
            }
        }

        /// <summary>
        /// tmp_lagerplanung
        /// </summary>
        private void Make_TmpLagerplanung()
        {
            // CREATE IF NOT EXISTS followed by TRUNCATE keeps the table between runs but empties
            // it each time; the LagerplatzID key supports lookups by location.
            dbConn.nonquery("CREATE " + tmpTable + @"TABLE IF NOT EXISTS tmp_lagerplanung (
LagerplanungID INT NOT NULL,
VariantenID INT NOT NULL,
LagerplatzID INT,
BestellungArtikelPositionenID INT NOT NULL,
ePlanungstyp TINYINT NOT NULL,
fpMenge DECIMAL(14,4) NOT NULL,
dateTermin DATE NOT NULL,
ePrioritaet TINYINT NOT NULL,
aGeschaeftspartner VARCHAR(255) NOT NULL,
aBelegnummer VARCHAR(255) NOT NULL,
WaWiBelegID INT DEFAULT NULL,
dateErstellt DATE NOT NULL,
FertigungsAuftragID INT(11) DEFAULT NULL,
MatPosID INT,
StklstPosID INT,
bIsStkLst TINYINT NOT NULL,
KorrTyp TINYINT NOT NULL,
PRIMARY KEY (LagerplanungID),
KEY I_LagerplatzID (LagerplatzID)) ENGINE=MYISAM");
            dbConn.nonquery("TRUNCATE tmp_lagerplanung");

            // The session variable starts at MAX(LagerplanungID)+1, or 1 when lagerplanung is
            // empty and MAX is NULL. Each insert below increments it before use, so with a maximum
            // of 500 the first row gets 502; it is never reset between the inserts, so the IDs
            // stay unique across all of them and lie above the IDs present in lagerplanung when
            // this ran.
            dbConn.nonquery("SET @maxLagerplanungID:=IFNULL((SELECT MAX(LagerplanungID)+1 FROM lagerplanung),1)");

            // Rows from tmp_bestellt with a positive fpBestellt_Soll become ePlanungstyp 1 with
            // priority 0; partner, document number and creation date come from einkaufbeleg, the
            // date from dateLieferfrist. StklstPosID falls back to StklstPosID2, and bIsStkLst is
            // 1 when either is set. The inner joins drop rows without a matching position or
            // document, and only rows with bBestandfuehrung = 1 are taken.
            dbConn.nonquery(@"INSERT INTO tmp_lagerplanung (LagerplanungID,ePlanungstyp,ePrioritaet,
VariantenID,BestellungArtikelPositionenID,fpMenge,LagerplatzID,
aGeschaeftspartner,aBelegnummer,WaWiBelegID,dateErstellt,dateTermin,
FertigungsAuftragID,MatPosID,StklstPosID,bIsStkLst,KorrTyp)
SELECT @maxLagerplanungID:=@maxLagerplanungID+1,1,0,
t.VariantenID,t.BestellungArtikelPositionenID,t.fpBestellt_Soll,t.LagerplatzID,
e.aLieferantenBez,e.BelegNummer,b.BestellungID,e.dateErstellung,b.dateLieferfrist,
NULL,NULL,IFNULL(StklstPosID,StklstPosID2),((StklstPosID IS NOT NULL)OR(StklstPosID2 IS NOT NULL)),0
FROM tmp_bestellt t
JOIN bestellungartikelpositionen b ON b.BestellungArtikelPositionenID=t.BestellungArtikelPositionenID
JOIN einkaufbeleg e ON e.BelegID=b.BestellungID
WHERE t.bBestandfuehrung=1 AND t.fpBestellt_Soll>0");
            // Only with debug set is the current table content queried again; the result is not
            // kept.
            if (debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_lagerplanung");

            // Positive fpLeih_Soll quantities from tmp_verfuegt are also written as ePlanungstyp
            // 1, continuing the same ID sequence.
            dbConn.nonquery(@"INSERT INTO tmp_lagerplanung (LagerplanungID,ePlanungstyp,ePrioritaet,
VariantenID,BestellungArtikelPositionenID,fpMenge,LagerplatzID,
aGeschaeftspartner,aBelegnummer,WaWiBelegID,dateErstellt,dateTermin,
FertigungsAuftragID,MatPosID,StklstPosID,bIsStkLst,KorrTyp)
SELECT @maxLagerplanungID:=@maxLagerplanungID+1,1,0,
t.VariantenID,t.BestellungArtikelPositionenID,t.fpLeih_Soll,t.LagerplatzID,
e.aLieferantenBez,e.BelegNummer,b.BestellungID,e.dateErstellung,b.dateLieferfrist,
NULL,NULL,IFNULL(StklstPosID,StklstPosID2),((StklstPosID IS NOT NULL)OR(StklstPosID2 IS NOT NULL)),0
FROM tmp_verfuegt t
JOIN bestellungartikelpositionen b ON b.BestellungArtikelPositionenID=t.BestellungArtikelPositionenID
JOIN einkaufbeleg e ON e.BelegID=b.BestellungID
WHERE t.bBestandfuehrung=1 AND t.fpLeih_Soll>0");
            if (debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_lagerplanung");

            // Every nonzero fpVerfuegt_Soll, negative values included, becomes ePlanungstyp 2.
            dbConn.nonquery(@"INSERT INTO tmp_lagerplanung (LagerplanungID,ePlanungstyp,ePrioritaet,
VariantenID,BestellungArtikelPositionenID,fpMenge,LagerplatzID,
aGeschaeftspartner,aBelegnummer,WaWiBelegID,dateErstellt,dateTermin,
FertigungsAuftragID,MatPosID,StkLstPosID,bIsStkLst,KorrTyp)
SELECT @maxLagerplanungID:=@maxLagerplanungID+1,2,0,
t.VariantenID,t.BestellungArtikelPositionenID,t.fpVerfuegt_Soll,t.LagerplatzID,
e.aLieferantenBez,e.BelegNummer,b.BestellungID,e.dateErstellung,b.dateLieferfrist,
NULL,NULL,IFNULL(StklstPosID,StklstPosID2),((StklstPosID IS NOT NULL)OR(StklstPosID2 IS NOT NULL)),0
FROM tmp_verfuegt t
JOIN bestellungartikelpositionen b ON b.BestellungArtikelPositionenID=t.BestellungArtikelPositionenID
JOIN einkaufbeleg e ON e.BelegID=b.BestellungID
WHERE t.bBestandfuehrung=1 AND t.fpVerfuegt_Soll<>0");
            if (debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_lagerplanung");

            // tmp_reserviert rows become ePlanungstyp 3 with no quantity filter, so zero
            // quantities pass. Rows inserted there with BestellungArtikelPositionenID 0 only come
            // through if bestellungartikelpositionen holds a row with that ID.
            dbConn.nonquery(@"INSERT INTO tmp_lagerplanung (LagerplanungID,ePlanungstyp,ePrioritaet,
VariantenID,BestellungArtikelPositionenID,fpMenge,LagerplatzID,
aGeschaeftspartner,aBelegnummer,WaWiBelegID,dateErstellt,dateTermin,
FertigungsAuftragID,MatPosID,StklstPosID,bIsStkLst,KorrTyp)
SELECT @maxLagerplanungID:=@maxLagerplanungID+1,3,0,
t.VariantenID,t.BestellungArtikelPositionenID,t.fpVerfuegt_Soll,t.LagerplatzID,
e.aLieferantenBez,e.BelegNummer,b.BestellungID,e.dateErstellung,b.dateLieferfrist,
NULL,NULL,IFNULL(StklstPosID,StklstPosID2),((StklstPosID IS NOT NULL)OR(StklstPosID2 IS NOT NULL)),0
FROM tmp_reserviert t
JOIN bestellungartikelpositionen b ON b.BestellungArtikelPositionenID=t.BestellungArtikelPositionenID
JOIN einkaufbeleg e ON e.BelegID=b.BestellungID
WHERE t.bBestandfuehrung=1");
            if (debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_lagerplanung");

            // Positive fpBestellt_Soll from tmp_retoure is written as ePlanungstyp 7.
            dbConn.nonquery(@"INSERT INTO tmp_lagerplanung (LagerplanungID,ePlanungstyp,ePrioritaet,
VariantenID,BestellungArtikelPositionenID,fpMenge,LagerplatzID,
aGeschaeftspartner,aBelegnummer,WaWiBelegID,dateErstellt,dateTermin,
FertigungsAuftragID,MatPosID,StklstPosID,bIsStkLst,KorrTyp)
SELECT @maxLagerplanungID:=@maxLagerplanungID+1,7,0,
t.VariantenID,t.BestellungArtikelPositionenID,t.fpBestellt_Soll,t.LagerplatzID,
e.aLieferantenBez,e.BelegNummer,b.BestellungID,e.dateErstellung,b.dateLieferfrist,
NULL,NULL,IFNULL(StklstPosID,StklstPosID2),((StklstPosID IS NOT NULL)OR(StklstPosID2 IS NOT NULL)),0
FROM tmp_retoure t
JOIN bestellungartikelpositionen b ON b.BestellungArtikelPositionenID=t.BestellungArtikelPositionenID
JOIN einkaufbeleg e ON e.BelegID=b.BestellungID
WHERE t.bBestandfuehrung=1 AND fpBestellt_Soll>0");
            if (debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_lagerplanung");

            // Positive fpVerfuegt_Soll from tmp_retoure is written as ePlanungstyp 6.
            dbConn.nonquery(@"INSERT INTO tmp_lagerplanung (LagerplanungID,ePlanungstyp,ePrioritaet,
VariantenID,BestellungArtikelPositionenID,fpMenge,LagerplatzID,
aGeschaeftspartner,aBelegnummer,WaWiBelegID,dateErstellt,dateTermin,
FertigungsAuftragID,MatPosID,StklstPosID,bIsStkLst,KorrTyp)
SELECT @maxLagerplanungID:=@maxLagerplanungID+1,6,0,
t.VariantenID,t.BestellungArtikelPositionenID,t.fpVerfuegt_Soll,t.LagerplatzID,
e.aLieferantenBez,e.BelegNummer,b.BestellungID,e.dateErstellung,b.dateLieferfrist,
NULL,NULL,IFNULL(StklstPosID,StklstPosID2),((StklstPosID IS NOT NULL)OR(StklstPosID2 IS NOT NULL)),0
FROM tmp_retoure t
JOIN bestellungartikelpositionen b ON b.BestellungArtikelPositionenID=t.BestellungArtikelPositionenID
JOIN einkaufbeleg e ON e.BelegID=b.BestellungID
WHERE t.bBestandfuehrung=1 AND fpVerfuegt_Soll>0");
            if (debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_lagerplanung");

            // Positive fpLeih_Soll from tmp_bestellt is written as ePlanungstyp 8;
            // tmp_inproduktion is not read by this method.
            dbConn.nonquery(@"INSERT INTO tmp_lagerplanung (LagerplanungID,ePlanungstyp,ePrioritaet,
VariantenID,BestellungArtikelPositionenID,fpMenge,LagerplatzID,
aGeschaeftspartner,aBelegnummer,WaWiBelegID,dateErstellt,dateTermin,
FertigungsAuftragID,MatPosID,StklstPosID,bIsStkLst,KorrTyp)
SELECT @maxLagerplanungID:=@maxLagerplanungID+1,8,0,
t.VariantenID,t.BestellungArtikelPositionenID,t.fpLeih_Soll,t.LagerplatzID,
e.aLieferantenBez,e.BelegNummer,b.BestellungID,e.dateErstellung,b.dateLieferfrist,
NULL,NULL,IFNULL(StklstPosID,StklstPosID2),((StklstPosID IS NOT NULL)OR(StklstPosID2 IS NOT NULL)),0
FROM tmp_bestellt t
JOIN bestellungartikelpositionen b ON b.BestellungArtikelPositionenID=t.BestellungArtikelPositionenID
JOIN einkaufbeleg e ON e.BelegID=b.BestellungID
WHERE t.bBestandfuehrung=1 AND fpLeih_Soll>0");
            if (debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_lagerplanung");
        }

        /// <summary>
        /// tmp_inproduktion
        /// </summary>
        private void Make_TmpInProduktion()
        {
            // The columns used below, including PIdx for the row updates, come from the table
            // Make_TmpTable sets up.
            Make_TmpTable("tmp_inproduktion");

            // The open quantity is (fpSollmenge*f1 + fpZusatzmenge*f2 - fpEingelagert*f3) /
            // (fpFaktorVKzuPPS*f4), with every factor of 0 replaced by 1 and the result rounded to
            // 4 places: Soll 10, Zusatz 2, Eingelagert 4, all factors 1 and fpFaktorVKzuPPS 2 give
            // 4. Only orders with eStatus 3 and top-level positions with eTyp 2 count, the variant
            // is found by matching the technology number to the article number, and HAVING drops
            // results below 0.0001, negative ones included.
            dbConn.nonquery(@"INSERT INTO tmp_inproduktion (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,StklstPosID2,LagerplatzID,ePlanungTyp,FertigungsAuftragID,RefLagerplanungID)
SELECT 0,0,v.VariantenID,b.bBestandfuehrung,0,ROUND((fa.fpSollmenge*IF(e1.fpFaktor=0,1,e1.fpFaktor)+
fa.fpZusatzmenge*IF(e2.fpFaktor=0,1,e2.fpFaktor)-fap.fpEingelagert*IF(e3.fpFaktor=0,1,e3.fpFaktor))
/(IF(b.fpFaktorVKzuPPS=0,1,b.fpFaktorVKzuPPS)*IF(e4.fpFaktor=0,1,e4.fpFaktor)),4) AS fpVerfuegt_Soll,
0,0,0,fap.LagerplatzID,4,fap.AuftragID,0
 FROM fertigungsauftrag fa
 JOIN fertigungsauftragsposition fap ON fa.AuftragID=fap.AuftragID AND fap.eTyp=2 AND fap.OberPositionID IS NULL
 JOIN technologie t ON fa.OriginalTechnologieID=t.TECHNOLOGIEID
 JOIN varianten v ON t.aTechnologieNummer=v.aArtikelNummer
 JOIN basisartikel b ON v.BasisArtikelID=b.BasisArtikelID
 JOIN ppseinheit e1 ON fa.fpSollmengeWE=e1.EinheitID
 JOIN ppseinheit e2 ON fa.fpZusatzmengeWE=e2.EinheitID
 JOIN ppseinheit e3 ON fap.fpEingelagertWE=e3.EinheitID
 JOIN ppseinheit e4 ON b.PPSEinheitID=e4.EinheitID
 WHERE fa.eStatus=3
 " + (ArtikelAnalyse ? ("AND v.VariantenID = " + artikelID.ToString()) : " ") + @" HAVING fpVerfuegt_Soll>=1E-4");

            // Articles without stock keeping lose their location, so the lookup below compares
            // with a NULL location and Make_TmpLagervarianten, which skips NULL locations, leaves
            // them out.
            dbConn.nonquery("UPDATE tmp_inproduktion SET LagerplatzID=NULL WHERE bBestandfuehrung=0");
            object Id;
            // Each row is looked up in lagerplanung as ePlanungsTyp 4 with the same variant, exact
            // quantity, location and production order; rows missing a variant or order are
            // skipped.
            ZephirDataTable data = new ZephirDataTable(dbConn, "SELECT * FROM tmp_inproduktion");
            while (!data.EOF)
            {
                if (!data.IsDBNull("VariantenID") && !data.IsDBNull("FertigungsAuftragID"))
                {
                    Id = dbConn.getScalar("SELECT LagerplanungID FROM lagerplanung WHERE ePlanungsTyp=4 AND VariantenID=" + data.GetInt32("VariantenID").ToString() + " AND fpMenge=" + DbTools.ValueToDBValue(data.GetDecimal("fpVerfuegt_Soll")) + Format_LagerplatzID(data.GetValue("LagerplatzID")) + " AND FertigungsAuftragID=" + data.GetInt32("FertigungsAuftragID").ToString());
                    // Only a non-null result marks the lagerplanung row with CheckTag 4 and stores
                    // its ID on this temporary row, addressed by PIdx.
                    if (Id != null)
                    {
                        dbConn.nonquery("UPDATE lagerplanung SET CheckTag=4 WHERE LagerplanungID=" + Id.ToString());
                        dbConn.nonquery("UPDATE tmp_inproduktion SET RefLagerplanungID=" + Id.ToString() + " WHERE PIdx=" + data.GetInt32("PIdx").ToString());
                    }
                }

                data.Next();
            }
            // CheckTag2 is stricter than CheckTag: it is set only for matched rows with a nonzero
            // quantity and stock keeping, so a row without stock keeping can get CheckTag 4 but
            // never CheckTag2 4.
            dbConn.nonquery(@"UPDATE lagerplanung lp,tmp_inproduktion tr
SET lp.CheckTag2=4
WHERE lp.LagerplanungID=tr.RefLagerplanungID AND tr.fpVerfuegt_Soll<>0 AND tr.bBestandfuehrung=1");

            // The flag is set and the progress step taken only after matching and marking have
            // finished.
            tmpInProduktion = true;
            PerformStep();
        }

        /// <summary>
        /// tmp_lagervariante
        /// </summary>
        private void Make_TmpLagervarianten()
        {
            // The unique key on VariantenID and LagerplatzID holds one totals row per variant and
            // location, which the grouped insert below produces.
            dbConn.nonquery("CREATE " + tmpTable + @"TABLE IF NOT EXISTS tmp_lagervariante (
LagerVarianteID INT(11) NOT NULL AUTO_INCREMENT,
VariantenID INT(11) NOT NULL DEFAULT '0',
LagerplatzID INT(11) NOT NULL DEFAULT '0',
bInventur TINYINT(4) NOT NULL DEFAULT '0',
fpBestellt DECIMAL(14,4) NOT NULL DEFAULT '0.0000',
fpVerfuegt DECIMAL(14,4) NOT NULL DEFAULT '0.0000',
fpInProduktion DECIMAL(14,4) NOT NULL DEFAULT '0.0000',
fpReserviert DECIMAL(14,4) NOT NULL DEFAULT '0.0000',
fpRetoureEK DECIMAL(14,4) NOT NULL DEFAULT '0.0000',
fpRetoureVK DECIMAL(14,4) NOT NULL DEFAULT '0.0000',
PRIMARY KEY  (LagerVarianteID),
UNIQUE KEY Index_Variante_Lagerplatz (VariantenID,LagerplatzID)
) ENGINE=MyISAM");
            dbConn.nonquery("TRUNCATE tmp_lagervariante");

            // Each of the five sources is summed per variant and location into its own column, and
            // the outer query adds the columns up. fpBestellt is ordered minus loan quantity;
            // tmp_retoure supplies fpBestellt_Soll as fpRetoureEK and fpVerfuegt_Soll as
            // fpRetoureVK. With 10 ordered and 2 on loan in tmp_bestellt and 3 in tmp_verfuegt,
            // one row (8, 3, 0, 0, 0, 0) results. Groups whose six totals are all below 0.0001 in
            // absolute value are dropped, as are rows with a NULL location.
            dbConn.nonquery(@"INSERT INTO tmp_lagervariante (VariantenID,LagerPlatzID,fpBestellt,fpVerfuegt,fpInProduktion,fpReserviert,fpRetoureEK,fpRetoureVK)
SELECT VariantenID,LagerPlatzID,SUM(fpBestellt) AS fpBestellt,SUM(fpVerfuegt) AS fpVerfuegt,
SUM(fpInProduktion) AS fpInProduktion,SUM(fpReserviert) AS fpReserviert,SUM(fpRetoureEK) AS fpRetoureEK,SUM(fpRetoureVK) AS fpRetoureVK
FROM (
SELECT VariantenID,LagerPlatzID,SUM(fpBestellt_Soll)-SUM(fpLeih_Soll) AS fpBestellt,
0 AS fpVerfuegt,0 AS fpInProduktion,0 AS fpReserviert,0 AS fpRetoureEK,0 AS fpRetoureVK
FROM tmp_bestellt
WHERE LagerPlatzID IS NOT NULL
GROUP BY VariantenID,LagerPlatzID
UNION ALL
SELECT VariantenID,LagerPlatzID,0 AS fpBestellt,SUM(fpVerfuegt_Soll) AS fpVerfuegt,
0 AS fpInProduktion,0 AS fpReserviert,0 AS fpRetoureEK,0 AS fpRetoureVK
FROM tmp_verfuegt
WHERE LagerPlatzID IS NOT NULL
GROUP BY VariantenID,LagerPlatzID
UNION ALL
SELECT VariantenID,LagerPlatzID,0 AS fpBestellt,0 AS fpVerfuegt,
0 AS fpInProduktion,SUM(fpVerfuegt_Soll) AS fpReserviert,0 AS fpRetoureEK,0 AS fpRetoureVK
FROM tmp_reserviert
WHERE LagerPlatzID IS NOT NULL
GROUP BY VariantenID,LagerPlatzID
UNION ALL
SELECT VariantenID,LagerPlatzID,0 AS fpBestellt,0 AS fpVerfuegt,
0 AS fpInProduktion,0 AS fpReserviert,SUM(fpBestellt_Soll) AS fpRetoureEK,SUM(fpVerfuegt_Soll) AS fpRetoureVK
FROM tmp_retoure
WHERE LagerPlatzID IS NOT NULL
GROUP BY VariantenID,LagerPlatzID
UNION ALL
SELECT VariantenID,LagerPlatzID,0 AS fpBestellt,0 AS fpVerfuegt,
SUM(fpVerfuegt_Soll) AS fpInProduktion,0 AS fpReserviert,0 AS fpRetoureEK,0 AS fpRetoureVK
FROM tmp_inproduktion
WHERE LagerPlatzID IS NOT NULL
GROUP BY VariantenID,LagerPlatzID
) a
GROUP BY VariantenID,LagerPlatzID
HAVING ABS(fpBestellt)>=1E-4 OR ABS(fpVerfuegt)>=1E-4 OR ABS(fpInProduktion)>=1E-4 OR
ABS(fpReserviert)>=1E-4 OR ABS(fpRetoureEK)>=1E-4 OR ABS(fpRetoureVK)>=1E-4");
            // Only with debug set is the result queried again; it is not kept.
            if (debug) new ZephirDataTable(dbConn, "SELECT * FROM tmp_lagervariante");
        }

        /// <summary>
        /// tmp_reserviert
        /// </summary>
        private void Make_TmpReserviert()
        {
            Make_TmpTable("tmp_reserviert");

            // Rows of tmp_verfuegt with eTag = 1 are moved here: copied first, then deleted. The
            // copy must stay before the delete, otherwise those rows are lost; afterwards they
            // count as reserved and no longer as available in the later methods.
            dbConn.nonquery(@"INSERT INTO tmp_reserviert (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,StklstPosID2,LagerplatzID,RefLagerplanungID)
SELECT BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
0 AS fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,StklstPosID2,LagerplatzID,RefLagerplanungID
FROM tmp_verfuegt
WHERE eTag=1");
            dbConn.nonquery("DELETE FROM tmp_verfuegt WHERE eTag=1");

            // Withdrawal proposals of production orders with eStatus 2 or 3 and non-direct
            // articles are added, with variant and location taken from the referenced lagerplanung
            // row and MatPosID stored in BestellungID. Without executed withdrawals (e.fpMenge
            // NULL) the quantity is (fpSollmenge*f5 - fpEntnahme*f4) / (fpFaktorVKzuPPS*f3);
            // otherwise it is (ev.fpMenge*f1 - withdrawn) / (fpFaktorVKzuPPS*f3). The withdrawn
            // amount sums executed withdrawal entries (bDurchgefuehrt 1 or 3) per position and
            // location and drops sums of 0.0001 or less. Example: 10 proposed, 4 withdrawn, all
            // factors 1 and fpFaktorVKzuPPS 0 (treated as 1) give 6.
            string sql =
@"INSERT INTO tmp_reserviert (BestellungID,BestellungArtikelPositionenID,VariantenID,bBestandfuehrung,
fpBestellt_Soll,fpVerfuegt_Soll,fpLeih_Soll,StklstPosID,StklstPosID2,LagerplatzID,ePlanungTyp,FertigungsAuftragID,RefLagerplanungID)
SELECT ev.MatPosID AS BestellungID,0 AS BestellungArtikelPositionenID,
lp.VariantenID,ba.bBestandfuehrung,0 AS fpBestellt_Soll,
ROUND(IF(e.fpMenge IS NULL,
((fap.fpSollmenge*e5.fpFaktor-fap.fpEntnahme*e4.fpFaktor)/(IF(ba.fpFaktorVKzuPPS=0,1,ba.fpFaktorVKzuPPS)*e3.fpFaktor)),
((ev.fpMenge*e1.fpFaktor-e.fpMenge)/(IF(ba.fpFaktorVKzuPPS=0,1,ba.fpFaktorVKzuPPS)*e3.fpFaktor))
),4) AS fpVerfuegt_Soll,0 AS fpLeih_Soll,0,0,lp.LagerplatzID,'3',fap.AuftragID,0 AS RefLagerplanungID
FROM entnahmevorschlag ev
JOIN fertigungsauftragsposition fap ON ev.FAPID=fap.PositionID
JOIN fertigungsauftrag fa ON fap.AuftragID=fa.AuftragID AND fa.eStatus IN (2,3)
JOIN lagerplanung lp ON ev.ReservID=lp.LagerplanungID
JOIN varianten v ON ev.VarID=v.VariantenID
JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID
JOIN ppseinheit e1 ON ev.fpMengeWE=e1.EinheitID
JOIN ppseinheit e3 ON ba.PPSEinheitID=e3.EinheitID
JOIN ppseinheit e4 ON fap.fpEntnahmeWE=e4.EinheitID
JOIN ppseinheit e5 ON fap.fpSollmengeWE=e5.EinheitID
JOIN techposmatzuordnung tpmz ON ev.MatPosID=tpmz.TechposmatzuordnungID AND tpmz.bDirektArtikel=0
LEFT JOIN (SELECT zuo.PositionID,zuo.LagerplatzID,SUM(zuo.fpMenge*e2.fpFaktor) AS fpMenge
FROM entnahmeeinlagerungzuo zuo
JOIN ppseinheit e2 ON e2.EinheitID=zuo.fpMengeWE
JOIN entnahmevorschlag ev ON zuo.EntnahmeVorschlagID=ev.EntnahmeVorschlagID
WHERE zuo.bDurchgefuehrt IN (1,3) AND zuo.bEntnahme=1
 GROUP BY zuo.PositionID,zuo.LagerplatzID
HAVING ABS(fpMenge)>1E-4) e ON e.PositionID=ev.FAPID AND ev.LagerplatzID=e.LagerplatzID " + (ArtikelAnalyse ? "WHERE v.VariantenID = " + artikelID.ToString() : " ");
            dbConn.nonquery(sql);
            // As for production, rows without stock keeping lose their location before matching
            // and summing.
            dbConn.nonquery("UPDATE tmp_reserviert SET LagerplatzID=NULL WHERE bBestandfuehrung=0");

            object Id;
            // Rows without a production order are matched by document and position ID; rows with
            // one are matched by MatPosID, held in BestellungID, and the order ID. Both lookups
            // require ePlanungsTyp 3, the same variant, the exact quantity and the same location.
            ZephirDataTable data = new ZephirDataTable(dbConn, "SELECT * FROM tmp_reserviert");
            while (!data.EOF)
            {
                if (!data.IsDBNull("VariantenID"))
                {
                    if (data.IsDBNull("FertigungsAuftragID"))
                        Id = dbConn.getScalar("SELECT LagerplanungID FROM lagerplanung WHERE ePlanungsTyp=3 AND VariantenID=" +
                            data.GetInt32("VariantenID").ToString() + " AND fpMenge=" + DbTools.ValueToDBValue(data.GetDecimal("fpVerfuegt_Soll")) +
                            Format_LagerplatzID(data.GetValue("LagerplatzID")) + " AND WaWiBelegID=" + data.GetInt32("BestellungID").ToString() +
                             " AND WaWiBelegPosID=" + data.GetInt32("BestellungArtikelPositionenID").ToString());
                    else
                        Id = dbConn.getScalar("SELECT LagerplanungID FROM lagerplanung WHERE ePlanungsTyp=3 AND VariantenID=" + data.GetInt32("VariantenID").ToString() +
                            " AND fpMenge=" + DbTools.ValueToDBValue(data.GetDecimal("fpVerfuegt_Soll")) + Format_LagerplatzID(data.GetValue("LagerplatzID")) +
                            " AND MatPosID=" + data.GetInt32("BestellungID").ToString() + " AND FertigungsAuftragID=" + data.GetInt32("FertigungsAuftragID").ToString());
                    if (Id != null)
                    {
                        // The match is marked with CheckTag 3, and its ID is stored on the
                        // temporary row via PIdx.
                        dbConn.nonquery("UPDATE lagerplanung SET CheckTag=3 WHERE LagerplanungID=" + Id.ToString());
                        dbConn.nonquery("UPDATE tmp_reserviert SET RefLagerplanungID=" + Id.ToString() + " WHERE PIdx=" + data.GetInt32("PIdx").ToString());
                    }
                }

                data.Next();
            }
            // As with production, CheckTag2 3 is set only for matches with a nonzero quantity and
            // stock keeping.
            dbConn.nonquery(@"UPDATE lagerplanung lp,tmp_reserviert tr
SET lp.CheckTag2=3
WHERE lp.LagerplanungID=tr.RefLagerplanungID AND tr.fpVerfuegt_Soll<>0 AND tr.bBestandfuehrung=1");

            tmpReserviert = true;
            PerformStep();
        }

        /// <summary>
        /// tmp_retoure
        /// </summary>
        private void Make_TmpRetoure()
        {
            // tmp_retoure is built in two passes, first Make_TmpRetoureEK with false, then
            // Make_TmpRetoureVK with true; Make_TmpLagerplanung and Make_TmpLagervarianten read
            // both its fpBestellt_Soll and fpVerfuegt_Soll.
            Make_TmpRetoureEK(false);
            Make_TmpRetoureVK(true);
        }

    }
}
