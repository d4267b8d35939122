/*
 * Holds one hint row from skraktualisierung_hinweise in public fields and loads it by ID, together
 * with the SKRAktualisierung it refers to. It can also insert itself as a new row or delete a row
 * by ID. Database errors are rethrown as ApplicationException carrying only the original message
 * text.
 */
using System;
using System.Data;
using DatabaseLibrary.Base;
using DatabaseLibrary;

namespace FiBuModul.Sachkonto
{
    public class Hinweise
    {
        private DbConnection dbConn = null;
        public SKRAktualisierung aktualisierung = null;

        public int id = 0;
        public int skraktualisierungid = 0;
        public string erklärung;
        public string name;

        public Hinweise()
        {
            dbConn = DbConnection.Current;
        }

        public Hinweise(int ID)
        {
            dbConn = DbConnection.Current;
            id = ID;
            Laden(id);
        }

        public void Laden(int ID)
        {
            try
            {
                using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM skraktualisierung_hinweise WHERE id =" + ID.ToString()))
                {
                    // If several rows match, the last one's values remain; with no match the
                    // fields keep their previous values.
                    while (reader.Read())
                    {
                        name = reader.GetString("name");
                        erklärung = reader.GetString("erklaerung");
                        skraktualisierungid = reader.GetInt32("skraktualisierungid");
                    }
                }
                // A zero or negative reference leaves aktualisierung null.
                if (skraktualisierungid > 0)
                {
                    aktualisierung = new SKRAktualisierung(skraktualisierungid);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes by the given ID, not by the id field.
        /// </summary>
        public void löschen(int ID)
        {
            try
            {
                dbConn.nonquery("DELETE FROM skraktualisierung_hinweise WHERE id= " + ID.ToString());
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
        }

        public void Speichern()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                Parameter[] parameter = new Parameter[]{
                        new Parameter("name",name),
                        new Parameter("erklaerung",erklärung),
                        new Parameter("skraktualisierungid",skraktualisierungid)
                    };
                // Always inserts a new row and takes its generated key as id, so saving a loaded
                // hint creates another row rather than updating it.
                id = dbConn.InsertValues_ID("skraktualisierung_hinweise", parameter);
                dbConn.Commit_OBSOLETE();
 
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(ex.Message);
            }
        }
    }
}
