/*
 * Represents one change-history entry for a Sachkontenrahmen update: the user, the date, the
 * changed field and its value. The four-argument constructor prepares an entry for Speichern,
 * which inserts it into the history table under the given record ID. The parameterless constructor
 * is used when entries are read back and filled field by field, which in the shown code is the
 * only way username gets set.
 */
using System;
using System.Data.SqlClient;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using Tools;
using Tools.Basis;
using WindowsControlLibrary.Base;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Änderungsverfolgung;

using Permissions=System.Security.Permissions;
using System.Data.SqlTypes;

namespace FiBuModul.Sachkonto
{
    public class Historyeintrag
    {
        private DbConnection dbConn = null;

        public int id = 0;
        public int userid = 0;
        public string feld;
        public string wert;
        public string username = "";
        public ZephirDate datum = null;

        public Historyeintrag()
        {
            dbConn = DbConnection.Current;
        }

        public Historyeintrag(int Userid, ZephirDate Änderungsdatum,string Feld,string Wert ) 
        {
            this.userid = Userid;
            this.datum = Änderungsdatum;
            this.feld = Feld;
            this.wert = Wert;
            dbConn = DbConnection.Current;
        }

        public void Speichern(int Aktualisierungsid)
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // datum must not be null because its Datum is read here. eStatus is always 0, and
                // eHistoryModul marks the row as Sachkontenrahmen so that
                // SKRAktualisierung.Historylistefüllen finds it.
                Parameter[] parameter = new Parameter[]{
                        new Parameter("UserID",this.userid),
                        new Parameter("dateZeit",this.datum.Datum),
                        new Parameter("eStatus",0),
                        new Parameter("aFeld",this.feld),
                        new Parameter("aWert",this.wert),
                        new Parameter("eHistoryModul",HistoryModul.Sachkontenrahmen.ID),
                        new Parameter("DatensatzID",Aktualisierungsid)
                    };
                this.id = dbConn.InsertValues_ID("history", parameter);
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
