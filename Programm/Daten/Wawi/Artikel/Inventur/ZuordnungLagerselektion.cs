/*
 * Stores one warehouse, area and bin choice with their display names as a row of
 * zuordnunglagerselektion under a parent assignment ID. The three-argument constructor loads an
 * existing row at once, while the one-argument constructor leaves an empty object to fill through
 * the properties and then Insert. Insert writes a new row and takes its generated key as
 * LagerSelektionsID, and the static Delete removes a row by that key. Each write runs in its own
 * transaction on the user's database connection and rolls back before rethrowing when it fails.
 */
using System;
using System.Text;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace Daten.Wawi.Artikel.Inventur
{
    /// <summary>
    /// One warehouse, area and bin chosen for a selection preset; 0 for area or bin is stored as
    /// NULL through NullsafeInt.
    /// </summary>
    public class ZuordnungLagerselektion
    {
        private User user;
        private DbConnection dbConn;
        private int lagerBereichID;
        private int lagerID;
        private int lagerplatzid;
        private int lagerSelektionsID;
        private int zuordnungid;
        /// <summary>
        /// Display names are stored next to the IDs in the same row, so Load can restore them
        /// without looking up the warehouse tables.
        /// </summary>
        private string lagerBereichBezeichnung;
        private string lagerBezeichnung;
        private string lagerplatzBezeichnung;

        public ZuordnungLagerselektion(User User)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
        }

        /// <summary>
        /// The second ID is the primary key used by Load; the first is the parent assignment ID,
        /// kept as given.
        /// </summary>
        public ZuordnungLagerselektion(User User, int ZuordID,int Zuordnunglagerid) : this(User)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            zuordnungid = ZuordID;
            this.lagerSelektionsID = Zuordnunglagerid;
            // Loading happens inside the constructor, so a missing or unreadable row makes
            // construction itself throw an ApplicationException.
            Load();
        }

        public int LagerBereichID
        {
            get { return lagerBereichID; }
            set { lagerBereichID = value; }
        }

        public int LagerID
        {
            get { return lagerID; }
            set { lagerID = value; }
        }

        public int lagerplatzID
        {
            get { return lagerplatzid; }
            set { lagerplatzid = value; }
        }

        public int LagerSelektionsID
        {
            get { return lagerSelektionsID; }
            set { lagerSelektionsID = value; }
        }

        public int ZuordnungID
        {
            get { return zuordnungid; }
            set { zuordnungid = value; }
        }

        public string LagerBereichBezeichnung
        {
            get { return lagerBereichBezeichnung; }
            // Null becomes an empty string; LagerplatzBezeichnung has no such guard, so Insert
            // handles it there.
            set { lagerBereichBezeichnung = value!=null?value:""; }
        }

        public string LagerBezeichnung
        {
            get { return lagerBezeichnung; }
            set { lagerBezeichnung = value!=null?value:""; }
        }

        public string LagerplatzBezeichnung
        {
            get { return lagerplatzBezeichnung; }
            set { lagerplatzBezeichnung = value; }
        }

        #region Methoden
        public void Insert()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // The generated key replaces whatever LagerSelektionsID held before, so an object
                // inserted twice yields two rows and keeps only the second key. zuordnungid must
                // already hold the parent ID, since it is written as ZuordnungID.
                LagerSelektionsID = dbConn.InsertValues_ID("zuordnunglagerselektion",
                    new Parameter[] 
                    { 
                        new Parameter("ZuordnungID",zuordnungid),    
                        new Parameter("LagerID" ,lagerID),                       
                        new Parameter("aLagerBez" ,lagerBezeichnung),
                        new Parameter("LagerbereichID" ,DbConnection.NullsafeInt(lagerBereichID)),
                        new Parameter("aLagerBereichBez" ,lagerBereichBezeichnung!=null?lagerBereichBezeichnung:""),
                        new Parameter("aLagerBereichLagerplatzBez" ,lagerplatzBezeichnung!=null?lagerplatzBezeichnung:""),
                        new Parameter("LagerPlatzID" ,DbConnection.NullsafeInt(this.lagerplatzid)),
                    });
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception exc)
            {
                dbConn.Rollback_OBSOLETE();
                throw exc;
            }
        }

        private void Load()
        {
            try
            {
                // Only LagerSelektionsID identifies the row, so it must be set before Load runs.
                using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM zuordnunglagerselektion WHERE LagerselektionsID=" + LagerSelektionsID.ToString()))
                {
                    // The catch below rethrows with the same text, so a missing row and a failed
                    // read give callers the same message.
                    if (!dr.Read()) throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Zuordnungselektionsvorgabe #{0} aufgetreten.",LagerSelektionsID));
                    this.lagerID = dr.GetInt32("LagerID");
                    this.lagerBezeichnung = dr.GetString("aLagerBez");
                    // Area and bin go through GetNullsafeInt because Insert may have stored them
                    // as NULL.
                    this.lagerBereichID = dr.GetNullsafeInt("LagerBereichID");
                    this.lagerBereichBezeichnung = dr.GetString("aLagerBereichBez");
                    // This goes through the property rather than the field, but that setter adds
                    // no null guard, so the stored value is kept either way.
                    this.LagerplatzBezeichnung = dr.GetString("aLagerBereichLagerplatzBez");
                    this.lagerplatzID = dr.GetNullsafeInt("LagerPlatzID");
                }
            }
            catch (Exception)
            { throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Zuordnungselektionsvorgabe #{0} aufgetreten.",LagerSelektionsID)); }
        }

        /// <summary>
        /// Deletes by the row's own LagerSelektionsID, not by the parent ZuordnungID.
        /// </summary>
        public static void Delete(User User, int ID)
        {
            DbConnection dbCon = User.Datenbankverbindung;
            try
            {
                // Runs in its own transaction, so a caller cannot bundle this delete with other
                // writes through this method.
                dbCon.BeginTransaction_OBSOLETE();
                dbCon.nonquery("DELETE FROM zuordnunglagerselektion WHERE LagerSelektionsID=" + ID.ToString());
                dbCon.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                dbCon.Rollback_OBSOLETE();
                throw e;
            }
        }
        #endregion
    }
}
