/*
 * Remembers which supplier was last chosen for each material variant, in the materialcache table.
 * Each choice is kept as a row for the current user and a shared row with UserID -1.
 * LadeLieferantID reads the user's row first and falls back to the shared one, or to 0; Speichern
 * replaces both rows.
 */
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;

namespace PPS.Planung.Technologien.Kalkulation.Anwendungsfallsteuerung
{
    class MaterialVoreinstellung
    {
        public static int LadeLieferantID(int variantenID)
        {
            int eklieferantenid = 0;
            // UserID DESC puts the user's own entry before the -1 default, and only the first row
            // is read.
            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(
               "SELECT LieferantID FROM materialcache " +
               "WHERE (UserID=" + User.Current.UserID + " OR UserID = -1) " +
               "AND VariantenID=" + variantenID.ToString() + " " +
               "ORDER BY UserID DESC"))
            {
                if (rd.Read())
                {
                    eklieferantenid = rd.GetInt32("LieferantID");
                }
            }
            return eklieferantenid;
        }

        public static void Speichern (int variantenID, int lieferantID)
        {
            // Removes the user's row and the shared row before the insert, so each variant keeps
            // at most this pair. The shared default always takes the latest saved supplier.
            DbConnection.Current.nonquery("DELETE FROM materialcache WHERE (UserID=" + User.Current.UserID + " OR UserID = -1) AND VariantenID=" + variantenID.ToString());
            DbConnection.Current.nonquery("INSERT materialcache (UserID, LieferantID, VariantenID) " +
                "VALUES (-1, " + lieferantID.ToString() + ", " + variantenID.ToString() + "), " +
                "(" + User.Current.UserID + ", " + lieferantID.ToString() + ", " + variantenID.ToString() + ")");
        }
    }
}
