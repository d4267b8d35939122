/*
 * Sets a credit limit for the business-partner rows in a ZephirDataTable and returns how many
 * could not be saved. A first pass handles partners that have no credit record yet by loading,
 * editing and saving each partner object. A second pass collects the existing credit record IDs
 * and updates them in batches through a caller-supplied SQL statement.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Tools;
using System.Collections.Generic;
using System.Linq;
using Fenvito.Dal;

namespace WaWi.Geschäftspartner.KreditlimitAnpassen
{
    public class Kreditlimit
    {
        public Kreditlimit()
        {
        }
        /// <summary>
        /// update_query must carry a {0} placeholder for string.Format; the Kreditlimit argument is
        /// not used in the batch pass, so the new value has to be written into the query text
        /// itself.
        /// </summary>
        public static int updateKreditlimit(ZephirDataTable Zdt, decimal Kreditlimit, string update_query)
        {

           
            int KundenID_columnindex = Zdt.GetOrdinal("KundenID");
            int BoniID_columnindex = Zdt.GetOrdinal("BoniID");
            int i = 0;
            Zdt.First();
            while (!Zdt.EOF)
            {
                if (Zdt.IsDBNull(BoniID_columnindex))
                {
                    Geschäftspartner geschaeftspartner = Geschäftspartner.GeschäftspartnerLaden(Zdt.GetInt32(KundenID_columnindex)); //neuer Datensatz    
                    try
                    {

                        geschaeftspartner.QueryEditmode();
                        geschaeftspartner.Bonitaet.Kreditlimit = Kreditlimit;
                        geschaeftspartner.Save();
                        geschaeftspartner.LeaveEditmode();
                    }
                    catch
                    {
                        // A failure in any of the four steps is counted, including LeaveEditmode
                        // failing after a successful Save.
                        i++;
                        Zdt.Next();
                        continue;
                    }
                }

                Zdt.Next();
               
            }
            List<int> vieleids = new List<int>();
            Zdt.First();
            while (!Zdt.EOF)
            {
                if (!Zdt.IsDBNull(BoniID_columnindex))
                {
                    vieleids.Add(Zdt.GetInt32(BoniID_columnindex));
                }
                Zdt.Next();
            }



            foreach (var tuple in DbTools.Tuple2String<int>(vieleids, 100))
            {
                DbConnection.Current.nonquery(string.Format(update_query, tuple));
            }



            return i;
        }

    }
}
