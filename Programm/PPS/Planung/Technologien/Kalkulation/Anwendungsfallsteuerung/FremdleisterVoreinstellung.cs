/*
 * Remembers which supplier was last chosen for each external-service designation, in the
 * fremdleistercache table. Each choice is kept as a row for the current user and a shared row with
 * UserID -1. LadeFremdleisterID prefers the user's own row over the shared one, and Speichern
 * replaces both.
 */
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;

namespace PPS.Planung.Technologien.Kalkulation.Anwendungsfallsteuerung
{
    class FremdleisterVoreinstellung
    {
        public static int LadeFremdleisterID(string flBezeichnung)
        {
            int eklieferantenid = 0;
            // Sorting by UserID descending puts the current user's row ahead of the shared -1 row,
            // so the shared value is only a fallback. If there is no row, the result stays 0.
            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(
               "SELECT LieferantID FROM fremdleistercache " +
               "WHERE (UserID=" + User.Current.UserID + " OR UserID = -1) " +
               "AND aFremdleistungID = '" + DbTools.Escape(flBezeichnung) +
               "' ORDER BY UserID DESC"))
            {
                if (rd.Read())
                {
                    eklieferantenid = rd.GetInt32("LieferantID");
                }
            }
            return eklieferantenid;
        }

        public static void Speichern(string flBezeichnung, int lieferantID)
        {
            // Deleting both rows first keeps the insert from adding duplicates. The shared default
            // is overwritten by whichever user saves last.
            DbConnection.Current.nonquery("DELETE FROM fremdleistercache WHERE (UserID=" + User.Current.UserID + " OR UserID = -1) AND aFremdleistungID = '" + DbTools.Escape(flBezeichnung) + "'");
            DbConnection.Current.nonquery("INSERT fremdleistercache (UserID, LieferantID, aFremdleistungID) " +
                "VALUES (-1, " + lieferantID.ToString() + ", '" + DbTools.Escape(flBezeichnung) + "'), " +
                "(" + User.Current.UserID + ", " + lieferantID.ToString() + ", '" + DbTools.Escape(flBezeichnung) + "')");
        }
    }
}
