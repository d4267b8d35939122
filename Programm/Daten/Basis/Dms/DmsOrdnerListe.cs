/*
 * Holds a process-wide cache of ecodmsordner rows, loaded on first access through Dmsordnerliste.
 * DmsordnerlisteAnlegen saves new rows and appends them to the cache, and FehltZuordnung reports
 * whether any row lacks an archive folder ID.
 */
using System.Collections.Generic;

using DatabaseLibrary;

namespace Daten.Basis.Dms
{
    public class DmsOrdnerListe
    {
        public DmsOrdnerListe()
        {
        }

        /// <summary>
        /// Public and mutable, so outside code can replace or clear it; an empty list makes the
        /// next Dmsordnerliste access reload from the database.
        /// </summary>
        public static List<DmsOrdnerDatenbank> dmsordnerliste = new List<DmsOrdnerDatenbank>();
        public static List<DmsOrdnerDatenbank> Dmsordnerliste
        {
            get
            {
                // An empty count is the only reload trigger, so while the table has no rows every
                // access queries the database again.
                if (dmsordnerliste.Count == 0)
                {
                    dmsordnerliste = DmsordnerlisteLaden();
                }
                return dmsordnerliste;
            }
        }

        public static bool FehltZuordnung
        {
            get
            {
                // An empty list gives false; the first row with a null or empty EcoOrdnerID ends
                // the loop with true.
                bool fehlt = false;
                foreach (DmsOrdnerDatenbank dmsdatenbank in Dmsordnerliste)
                {
                    if (string.IsNullOrEmpty(dmsdatenbank.EcoOrdnerID))
                    {
                        fehlt = true;
                        break;
                    }
                }

                return fehlt;
            }
            
        }

        /// <summary>
        /// Saves first, so a failed insert throws before the row reaches the cache. The cache is
        /// loaded before the save, so the other stored rows are read and the new row is not doubled.
        /// </summary>
        public static void DmsordnerlisteAnlegen(string Bezeichnung, int ID)
        {
            DmsOrdnerDatenbank dmsdatenbank = new DmsOrdnerDatenbank(Bezeichnung, ID);
            List<DmsOrdnerDatenbank> liste = Dmsordnerliste;
            dmsdatenbank.Save();
            liste.Add(dmsdatenbank);
        }


        public static List<DmsOrdnerDatenbank> DmsordnerlisteLaden()
        {
            List<DmsOrdnerDatenbank> dmsdatenliste = new List<DmsOrdnerDatenbank>();

            using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx("SELECT * FROM ecodmsordner"))

            {
                while (reader.Read())
                {
                    // Rows are built with the parameterless constructor, so they count as stored
                    // and Save updates them rather than inserting.
                    DmsOrdnerDatenbank dmsordner = new DmsOrdnerDatenbank();
                    dmsordner.ID = reader.GetInt32("ID");
                    dmsordner.EcoOrdnerID = reader.GetNullsafeString("ecoordnerID");
                    // A null folder ID is read as 0.
                    dmsordner.ZephirordnerID = reader.GetNullsafeInt("ezephirordnerID", 0);
                    dmsordner.Bezeichnung = reader.GetNullsafeString("aBezeichnung");
                    dmsordner.Schlüssel = reader.GetNullsafeString("aSchluessel");
                    dmsdatenliste.Add(dmsordner);
                }

            }

            return dmsdatenliste;

        }
    }
}
