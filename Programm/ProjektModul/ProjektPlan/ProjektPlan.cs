/*
 * Reads and adds steps of a project plan in the projektplan table, where rows are grouped by
 * ProjektplanID. Load turns each row into a ProjektSchritt. NeuerSchritt first asks LaufendeNummer
 * for the next step number and then inserts a bare row carrying only the plan ID and that number.
 */
using DatabaseLibrary;
using System.Collections.Generic;

namespace ProjektModul.ProjektPlan
{
	/// <summary>
    /// Klasse zum Zugriff auf die Tabelle Projektplan
	/// </summary>
	public static class Projektplan
	{
		/// <summary>
		/// Scans the Schrittnummer of every row of the plan and returns the largest one plus 1. An
		/// empty plan, or one with no positive numbers, gives 1. Rows numbered 3, 7 and 5 give 8.
		/// </summary>
		public static int LaufendeNummer(int PPID)
		{   //Methode zum Ermittlen der laufende Nr
            string sql="select Schrittnummer from projektplan where ProjektplanID="+PPID.ToString();
			int nr=0;
			int larg_nr=0;

			using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql))
			{
				while(reader.Read())
				{
					nr=reader.GetInt32(0);

					if(nr>larg_nr) larg_nr=nr;
				}
			}
			return larg_nr+1;
		}

        public static List<ProjektSchritt> Load(int PPID)
        {
            List<ProjektSchritt> Liste = new List<ProjektSchritt>();
            // One ProjektSchritt is built per row. Integer columns that are NULL become 0.
            string sql = "SELECT * FROM projektplan WHERE ProjektplanID="+PPID.ToString();
            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql))
            {
                while (reader.Read())
                {
                    ProjektSchritt ps = new ProjektSchritt(); ;
                    ps.ProjektPlanID = reader.GetNullsafeInt("ProjektplanID", 0);
                    ps.Nummer = reader.GetNullsafeString("Schrittnummer");
                    ps.Bezeichnung = reader.GetNullsafeString("aBezeichnung");
                    ps.BearbeiterTyp = reader.GetNullsafeInt("bBearbeiterTyp", 0);
                    ps.BearbeiterID = reader.GetNullsafeInt("BearbeiterID", 0);
                    ps.ZuarbeiterTyp = reader.GetNullsafeInt("bZuarbeiterTyp", 0);
                    ps.ZuarbeiterID = reader.GetNullsafeInt("ZuarbeiterID", 0);
                    // Start and Ende are read as ZephirDate rather than DateTime.
                    ps.Start = reader.GetZephirDate("Start");
                    ps.Ende = reader.GetZephirDate("Ende");
                    ps.Notizen = reader.GetString("aBemerkung");
                    ps.SchrittID = reader.GetNullsafeInt("SchrittID", 0);
                    ps.StatusInt = reader.GetNullsafeInt("Status", 0);
                    ps.Status = reader.GetNullsafeString("aStatus");
                    Liste.Add(ps);
                }
            }
            return Liste;
        }
        /// <summary>
        /// The new row carries only ProjektplanID and Schrittnummer. The other step fields stay in
        /// the passed object and are not written here. The number is stored as text, although
        /// LaufendeNummer reads it as an integer.
        /// </summary>
        public static void NeuerSchritt(WindowsControlLibrary.Benutzerverwaltung.User User, int PPID, ProjektSchritt Schritt)
        {
            int newnr = LaufendeNummer(PPID);
            // InsertValues_ID returns the key of the inserted row, and that key becomes the step's
            // SchrittID.
            Schritt.SchrittID = User.Datenbankverbindung.InsertValues_ID("ProjektPlan",
                new DatabaseLibrary.Parameter("ProjektplanID", PPID),
                new DatabaseLibrary.Parameter("Schrittnummer", newnr.ToString()));
            Schritt.Nummer = newnr.ToString();
        }
    }
}
