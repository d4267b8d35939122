/*
 * Maps one row of the table zuordnunglagerbuchungleo to an object: a selection ID, a stock object
 * ID and a quantity, keyed by ZuordnungID. Laden fills the object from one row, and Listeladen
 * builds one object per row of a selection. Insert and Update write the three fields back, each
 * inside its own transaction that is rolled back on failure. The row key is kept in
 * ZuordnungLagerbuchungselektionID, and Update's WHERE clause depends on it, so an object should
 * first pass through Insert, Laden or Listeladen. Rows are deleted either by key (DeleteZuordnung)
 * or for a whole selection (zuordnungenlöschen).
 */
using System;
using System.Data.Odbc;
using System.Collections.Generic;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace Daten.Wawi.Artikel.Inventur
{
    /// <summary>
    /// One stock object and the quantity of it to move, belonging to one row of
    /// zuordnunglagerbuchungselektion through SelektionsID.
    /// </summary>
    public class ZuordnungLagerbuchungLeo
    {
        private User user;
        /// <summary>
        /// Taken from the user once in the constructor; Insert, Update, Laden and Listeladen all
        /// run on this connection.
        /// </summary>
        private DbConnection dbConn;
        public decimal umlagerungsmenge;
        public int leoID;
        public int selektionsID;
        /// <summary>
        /// Holds the ZuordnungID key of the row, not a selection ID; Insert, Laden and Listeladen
        /// set it, and Update uses it to pick the row.
        /// </summary>
        public int zuordnungLagerbuchungselektionID;

        public ZuordnungLagerbuchungLeo(User User)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
        }

        /// <summary>
        /// Loads the row at once; a missing ID throws ApplicationException.
        /// </summary>
        public ZuordnungLagerbuchungLeo(User User, int ZuordID) : this(User)
        {
            this.Laden(ZuordID);
        }

        public decimal Umlagerungsmenge
        {
            get { return this.umlagerungsmenge; }
            set { umlagerungsmenge = value; }
        }

        public int LeoID
        {
            get { return leoID; }
            set { leoID = value; }
        }
        /// <summary>
        /// Builds a new LagerEinzelobjekt on every access; IDs of 0 or below mean no object and
        /// give null.
        /// </summary>
        public LagerEinzelobjekt Leo
        {
            get
            {
                if (this.leoID <= 0) return null;
                return new LagerEinzelobjekt(leoID);
            }
        }

        public int SelektionsID
        {
            get { return selektionsID; }
            set { selektionsID = value; }
        }

        public int ZuordnungLagerbuchungselektionID
        {
            get { return zuordnungLagerbuchungselektionID; }
            set { zuordnungLagerbuchungselektionID = value; }
        }

        #region Methoden
        /// <summary>
        /// The User argument decides the connection used, not the user given to the constructor.
        /// </summary>
        public void DeleteZuordnung(User User, int ID)
        {
            DbConnection dbCon = User.Datenbankverbindung;
            try
            {
                dbCon.BeginTransaction_OBSOLETE();
                // Removes the rows whose ZuordnungID equals ID; the fields of this instance are
                // left as they are.
                dbCon.nonquery("DELETE FROM zuordnunglagerbuchungleo WHERE ZuordnungID=" + ID.ToString());
                dbCon.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                // Undoes the delete before the exception goes back to the caller.
                dbCon.Rollback_OBSOLETE();
                throw e;
            }
        }

        /// <summary>
        /// Stores the generated row ID in ZuordnungLagerbuchungselektionID; calling Insert twice
        /// creates two rows.
        /// </summary>
        public void Insert()
        {
            try
            {
                // The key is only stored in the object if the insert succeeds; on failure it keeps
                // its old value.
                this.dbConn.BeginTransaction_OBSOLETE();
                this.ZuordnungLagerbuchungselektionID = dbConn.InsertValues_ID("zuordnunglagerbuchungleo",
                    new Parameter[] 
                    { 
                        new Parameter("SelektionsID" ,this.selektionsID),
                        new Parameter("LeoID" ,this.leoID),
                        new Parameter("Umlagerungsmenge" ,umlagerungsmenge),
                    });
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception exc)
            {
                dbConn.Rollback_OBSOLETE();
                throw exc;
            }
        }

        private void Laden(int ZuordID)
        {
            // Every failure, including the not-found case below, is rewrapped as an
            // ApplicationException whose message is the full text of the inner exception.
            try
            {
                using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM zuordnunglagerbuchungleo WHERE ZuordnungID=" + ZuordID.ToString()))
                {
                    // The exception is thrown before any field is assigned, so a missing row
                    // leaves the object unchanged.
                    if (!dr.Read()) throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Zuordnung #{0} aufgetreten.", ZuordID));
                    this.ZuordnungLagerbuchungselektionID = ZuordID;
                    this.umlagerungsmenge = dr.GetDecimal("Umlagerungsmenge");
                    this.selektionsID = dr.GetInt32("SelektionsID");
                    this.leoID = dr.GetInt32("LeoID");            
                }            
            }
            catch (Exception e)
            { throw new ApplicationException(e.ToString()); }
        }
        
        /// <summary>
        /// Returns all stock objects for the current selectionsID; an unset ID of 0 normally yields
        /// an empty list.
        /// </summary>
        public List<ZuordnungLagerbuchungLeo> Listeladen()
        {
            List<ZuordnungLagerbuchungLeo> liste = new List<ZuordnungLagerbuchungLeo>();
            // The query has no ORDER BY, so the list follows whatever order the database returns.
            using (IDataReaderEx dr = dbConn.getResultReaderEx("SELECT * FROM zuordnunglagerbuchungleo WHERE SelektionsID=" + this.selektionsID.ToString()))
            {
                while (dr.Read())
                {
                    // Each element gets this instance's User, so it works on the same connection.
                    ZuordnungLagerbuchungLeo zu = new ZuordnungLagerbuchungLeo(user);
                    zu.ZuordnungLagerbuchungselektionID = dr.GetInt32("ZuordnungID");
                    // Copied rather than read, because the WHERE clause ensures that every row
                    // carries this SelektionsID.
                    zu.selektionsID = selektionsID;
                    zu.leoID = dr.GetInt32("LeoID");
                    zu.umlagerungsmenge = dr.GetDecimal("Umlagerungsmenge");                    
                    liste.Add(zu);
                }
            }
            return liste;
        }

        public void Update()
        {
            try
            {
                this.dbConn.BeginTransaction_OBSOLETE();

                // If ZuordnungLagerbuchungselektionID is still at its default of 0, this writes to
                // the row with ZuordnungID=0 rather than creating one.
                dbConn.UpdateValues("zuordnunglagerbuchungleo","ZuordnungID=" +zuordnungLagerbuchungselektionID.ToString(),
                    new Parameter[] 
                    { 
                        new Parameter("SelektionsID" ,this.selektionsID),
                        new Parameter("LeoID" ,this.leoID),
                        new Parameter("Umlagerungsmenge" ,umlagerungsmenge),
                    });
                dbConn.Commit_OBSOLETE();
            }
            catch (Exception exc)
            {
                dbConn.Rollback_OBSOLETE();
                throw exc;
            }
        }
        /// <summary>
        /// Runs on DbConnection.Current without its own transaction, so it joins whatever
        /// transaction that connection has open.
        /// </summary>
        public static void zuordnungenlöschen(int Selektionsid)
        {
            // Removes all rows of the selection in one statement; objects already loaded by
            // Listeladen keep their values.
            DbConnection.Current.nonquery("DELETE FROM zuordnunglagerbuchungleo WHERE SelektionsID=" + Selektionsid.ToString());
        }

        #endregion
    }
}
