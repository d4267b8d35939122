/*
 * Recomputes stored stock figures for variants from helper tables and records the run in a log
 * table. The helper tables are built first, only where their flags are false. All later steps
 * share one transaction: rows with VariantenID 0 are purged, korrektur_FirstMatch runs, and the
 * ordered, committed, reserved, in-production and return columns of varianten are overwritten with
 * per-variant sums. The caller gets null on success or the exception message after rollback.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;

namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck {
  public partial class Lagerkonsistenz {
    private string Korrektur_BestelltVerfügtAbweichungen() {
      // Each Make_ call runs only when its flag is false, so helper tables already flagged are not
      // rebuilt here.
      if (!tmpBestellt)
        Make_TmpBestellt(true);
      if (!tmpVerfügt)
        Make_TmpVerfügt(true);
      if (!tmpReserviert)
        Make_TmpReserviert();
      if (!tmpInProduktion)
        Make_TmpInProduktion();
      if (!tmpBVwoBeleg)
        Make_Tmp_BV_ohne_offene_Belege();

      #region Initialisierung

      // The deletes, updates and log row commit together or are rolled back together in the outer
      // catch.
      IDbTransaction transaktion = dbConn.BeginTransaction_OBSOLETE();
      try {
        // Removing VariantenID 0 rows from every helper table keeps them out of all sums below.
        dbConn.nonquery("DELETE FROM tmp_retoure WHERE VariantenID=0", new Parameter[] { });
        dbConn.nonquery("DELETE FROM tmp_bestellt WHERE VariantenID=0", new Parameter[] { });
        dbConn.nonquery("DELETE FROM tmp_verfuegt WHERE VariantenID=0", new Parameter[] { });
        dbConn.nonquery("DELETE FROM tmp_reserviert WHERE VariantenID=0", new Parameter[] { });
        dbConn.nonquery("DELETE FROM tmp_inproduktion WHERE VariantenID=0", new Parameter[] { });
        dbConn.nonquery("DELETE FROM tmp_lagerplanung WHERE VariantenID=0", new Parameter[] { });
        dbConn.nonquery("DELETE FROM tmp_lagervariante WHERE VariantenID=0", new Parameter[] { });

        #endregion

        #region Korrektur

        // A failure here is only logged, and the updates still run in the same transaction.
        try {
          korrektur_FirstMatch();
        } catch (Exception e) {
          VerweisManager.SendException(e, null, null, null, null, null, false, MessageOutput.Log);
        }

        // IFNULL turns a variant with no tmp_bestellt rows into 0. With ArtikelAnalyse, artikelID
        // is used as the VariantenID filter, so only that one variant row is updated.
        dbConn.nonquery(@"UPDATE varianten v
SET v.fpBestellt=IFNULL(
(SELECT SUM(fpBestellt_Soll)
FROM tmp_bestellt tb
WHERE v.VariantenID=tb.VariantenID
GROUP BY v.VariantenID),0)
"+ (ArtikelAnalyse ? " WHERE VariantenID = "+artikelID.ToString() : " "), new Parameter[] { });

        dbConn.nonquery(@"UPDATE varianten v
SET v.fpVerfuegt=IFNULL(
(SELECT SUM(fpVerfuegt_Soll)
FROM tmp_verfuegt tv
WHERE v.VariantenID=tv.VariantenID
GROUP BY v.VariantenID),0)"
+ (ArtikelAnalyse ? " WHERE VariantenID = "+artikelID.ToString() : " "), new Parameter[] { });

        // Without IFNULL, a variant with no rows, or a sum like 0.00005 that fails HAVING, is set
        // to NULL.
        dbConn.nonquery(@"UPDATE varianten v
SET v.fpReserviert=
(SELECT SUM(fpVerfuegt_Soll) AS Summe
FROM tmp_reserviert tr
WHERE v.VariantenID=tr.VariantenID
GROUP BY v.VariantenID
HAVING ABS(Summe)>=0.0001)"+ (ArtikelAnalyse ? " WHERE VariantenID = "+artikelID.ToString() : " "), new Parameter[] { });

        dbConn.nonquery(@"UPDATE varianten v
SET v.fpProduziert=
(SELECT SUM(fpVerfuegt_Soll) AS Summe
FROM tmp_inproduktion tp
WHERE v.VariantenID=tp.VariantenID
GROUP BY v.VariantenID
HAVING ABS(Summe)>=0.0001)" + (ArtikelAnalyse ? " WHERE VariantenID = "+artikelID.ToString() : " "), new Parameter[] { });

        // fpRetoureEK sums fpBestellt_Soll, while fpRetoureVK sums fpVerfuegt_Soll from the same
        // tmp_retoure rows.
        dbConn.nonquery(@"UPDATE varianten v
SET v.fpRetoureEK=
(SELECT SUM(fpBestellt_Soll) AS Summe
FROM tmp_retoure tr
WHERE v.VariantenID=tr.VariantenID
GROUP BY v.VariantenID
HAVING ABS(Summe)>=0.0001)" + (ArtikelAnalyse ? " WHERE VariantenID = "+artikelID.ToString() : " "), new Parameter[] { });

        dbConn.nonquery(@"UPDATE varianten v
SET v.fpRetoureVK=
(SELECT SUM(fpVerfuegt_Soll) AS Summe
FROM tmp_retoure tr
WHERE v.VariantenID=tr.VariantenID
GROUP BY v.VariantenID
HAVING ABS(Summe)>=0.0001)" + (ArtikelAnalyse ? " WHERE VariantenID = "+artikelID.ToString() : " "), new Parameter[] { });

        // eTyp 4 marks this correction, and the remark holds the OS user, application user,
        // machine and connection ID.
        dbConn.InsertValues("dbwartung",
          new Parameter("Zeitpunkt", dbConn.GetDateTime(false)),
          new Parameter("eTyp", 4),
          new Parameter("aVersion", Mandant.Current.ZephirVersion),
          new Parameter("aBemerkung", "Korrektur der Bestellt-Verfügt-Abweichungen / Benutzer: " + System.Environment.UserName + " / User: " + user.Username + " / Station: " + System.Environment.MachineName + " / VerbID: " + user.VerbindungsID.ToString())
          );

        transaktion.Commit();

        #endregion

        return (null);

      } catch (Exception ex) {
        Trace.WriteLine(ex.Message, "Lagerkonsistenz::Korrektur_BestelltVerfügtAbweichungen");
        transaktion?.Rollback();
        return (ex.Message);
      }
    }
  }
}
