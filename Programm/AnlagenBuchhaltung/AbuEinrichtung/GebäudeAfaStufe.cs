/*
 * Represents one step of a SonderGebäudeAfa, stored as a row of the GebaeudeAfaStufe table with a
 * step number, a percentage and a duration. A step is either created new for a parent or loaded by
 * ID, in which case the parent is rebuilt from SonderGebaeudeAfaID on every load.
 * GetGebäudeAfaStufeListe collects all steps of one parent by first reading their IDs and then
 * constructing each one. Save inserts or updates inside a transaction, choosing by IsNew.
 * QueryEditmode locks the row through a DataRowLocker and reloads it with the parameterless Load,
 * which keeps that locker.
 */
using System;
using System.Collections;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base.Helper;

namespace AnlagenBuchhaltung.AbuEinrichtung
{
    public class GebäudeAfaStufe
	{
        #region Felder
        /// <summary>
        /// Save reads sonderGebäudeAfa.ID, so a parent must be set before saving.
        /// </summary>
        private SonderGebäudeAfa sonderGebäudeAfa;
        private DataRowLocker rowVersionInfo;
        private readonly User user;
        private DbConnection dbConn;
        private bool deleted;
        private bool isnew;
        private bool modified;
        private decimal afaProzent;
        private int dauer;
        private int gebäudeAfaStufeID;
        private int gebäudeAfaStufeNr;
        #endregion

        #region Konstruktoren
        ///<summary>
        /// Bezieht sich auf einen bestehenden Datensatz einer Abschreibung im Bestand
        ///</summary>
        ///<param name="ID">ID der Stufe der Gebäudeabschreibung</param>
        public GebäudeAfaStufe(int ID)
        {
            user = User.Current;
            this.dbConn = DbConnection.Current;
            // With ID 0 nothing is loaded and no locker exists, so QueryEditmode returns false and
            // LeaveEditmode does nothing.
            if (ID != 0)
            {
                Load(ID);
            }
        }
        public GebäudeAfaStufe(User User, int GebäudeAfaStufeID)
        {
            this.user = User;
            // Only the database connection comes from User. The loaded parent and both lockers use
            // User.Current instead.
            this.dbConn = this.user.Datenbankverbindung;
            this.gebäudeAfaStufeID = GebäudeAfaStufeID;
            this.Load(gebäudeAfaStufeID);
            // Load(int) has already assigned a locker; this line assigns another one built the
            // same way.
            this.rowVersionInfo = CreateDataRowLocker();
        }
        public GebäudeAfaStufe(SonderGebäudeAfa SGA)
        {
            dbConn = DbConnection.Current;
            gebäudeAfaStufeID = 0;
            sonderGebäudeAfa = SGA;
            // No locker is created here or in Save, so for this instance QueryEditmode returns
            // false and Delete proceeds without a lock.
            isnew = true;
        }
        #endregion

        #region Properties
        public SonderGebäudeAfa SonderGebäudeAfa
        {
            get { return this.sonderGebäudeAfa; }
        }
        public bool Deleted
        {
            get { return this.deleted; }
        }
        public bool Editiermodus
        {
            get { return this.rowVersionInfo != null && this.rowVersionInfo.Editiermodus; }
        }
        public bool IsNew
        {
            get { return isnew; }
        }
        public bool Modified
        {
            get { return modified; }
        }
        public decimal AfaProzent
        {
            get { return this.afaProzent; }
            set { this.afaProzent = value; }
        }
        public int Dauer
        {
            get { return this.dauer; }
            set { this.dauer = value; }
        }
        public int ID
        {
            get { return this.gebäudeAfaStufeID; }
        }
        public int Nr
        {
            get { return this.gebäudeAfaStufeNr; }
            set { this.gebäudeAfaStufeNr = value; }
        }
        #endregion

        #region CreateDataRowLocker,CreateRowVersionInfo
        public DataRowLocker CreateDataRowLocker()
        {
            // Returns null only when there is no current user and the ID is 0. Otherwise a locker
            // for that ID is built, including row 0.
            if (User.Current != null || this.gebäudeAfaStufeID != 0)
                return new DataRowLocker(User.Current, "GebaeudeAfaStufe", "GebaeudeAfaStufeID", this.gebäudeAfaStufeID);
            return null;
        }
        public DataRowLocker CreateRowVersionInfo()
        {
            // Builds the same locker as CreateDataRowLocker; both Load variants use this one.
            if (User.Current != null || this.gebäudeAfaStufeID != 0)
                return new DataRowLocker(User.Current, "GebaeudeAfaStufe", "GebaeudeAfaStufeID", this.gebäudeAfaStufeID);
            return null;
        }
        #endregion

        #region Methoden

        public void Delete()
        {
            // Its result is ignored. The delete is stopped only when QueryEditmode throws because
            // another user holds the lock.
            this.QueryEditmode();
            try
            {
                this.dbConn.nonquery("delete from GebaeudeAfaStufe where GebaeudeAfaStufeID = " + this.ID.ToString(), new Parameter[] { });
                this.deleted = true;
            }
            catch (ApplicationException)
            {
                // Only an ApplicationException from nonquery is translated here; other exception
                // types pass through with Deleted still false.
                this.deleted = false;
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Stufe der Gebäudeabschreibung kann nicht gelöscht werden", new object[] { }));
            }
        }

        public void LeaveEditmode()
        {
            if (this.rowVersionInfo != null)
                this.rowVersionInfo.LeaveEditmode();
        }

        /// <summary>
        /// Reloads the current ID without changing it or the locker. QueryEditmode relies on this
        /// so the lock it just took stays with the object.
        /// </summary>
        private void Load()
        {
            try
            {
                string sql = String.Format("SELECT * FROM GebaeudeAfaStufe WHERE GebaeudeAfaStufeID ={0}", this.ID);
                using (IDataReaderEx reader = this.dbConn.getResultReaderEx(sql, new Parameter[] { }))
                {
                    if (!reader.Read())
                        throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Stufe der Gebäudeabschreibung konnte nicht gefunden werden", new object[] { }));

                    this.sonderGebäudeAfa = new SonderGebäudeAfa(User.Current, reader.GetNullsafeInt("SonderGebaeudeAfaID", 0));
                    this.afaProzent = reader.GetDecimal("fpAfaProzent");
                    this.dauer = reader.GetInt32("dauer");
                    this.gebäudeAfaStufeNr = reader.GetInt32("GebaeudeAfaStufeNr");
                }
                // Keeps an existing locker, unlike Load(int), which always replaces it.
                if (this.rowVersionInfo == null)
                    this.rowVersionInfo = CreateRowVersionInfo();
            }
            catch (Exception)
            {
                // Every failure, including a missing row, is replaced by one generic load error
                // that shows the ID.
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Laden der Stufe der Gebäudeabschreibung #{0}\" aufgetreten", new object[] { this.ID }));
            }
        }

        private void Load(int ID)
        {
            // With no connection the row is skipped, but a locker is still assigned below.
            if (this.dbConn != null)
            {
                string sql = String.Format("SELECT * FROM GebaeudeAfaStufe WHERE GebaeudeAfaStufeID ={0}", ID);
                using (IDataReaderEx reader = this.dbConn.getResultReaderEx(sql, new Parameter[] { }))
                {
                    if (!reader.Read())
                        throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Stufe der Gebäudeabschreibung konnte nicht gefunden werden", new object[] { }));
                    this.gebäudeAfaStufeID = ID;
                    // A NULL parent ID becomes 0. The parent is rebuilt on each load with
                    // User.Current.
                    this.sonderGebäudeAfa = new SonderGebäudeAfa(User.Current, reader.GetNullsafeInt("SonderGebaeudeAfaID", 0));
                    this.afaProzent = reader.GetDecimal("fpAfaProzent");
                    this.dauer = reader.GetInt32("dauer");
                    this.gebäudeAfaStufeNr = reader.GetInt32("GebaeudeAfaStufeNr");
                }
            }
            // Unconditional, so every call replaces any locker already held.
            this.rowVersionInfo = CreateRowVersionInfo();
        }

        public bool QueryEditmode()
        {
            try
            {
                // Steps without a locker (new ones or ID 0) never enter edit mode.
                if (this.rowVersionInfo == null)
                    return false;
                if (this.rowVersionInfo.QueryEditmode())
                {
                    // Calls the parameterless Load; Load(int) would replace the locker that now
                    // holds the lock.
                    this.Load();
                    return true;
                }
                else
                    return false;
            }
            catch (EditmodeFailedException eEx)
            {
                // A lock held by another user becomes an ApplicationException that names that
                // user's full name.
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Stufe der Gebäudeabschreibung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", new object[] { eEx.User.VollName }));
            }

        }

        public void Reject()
        {
            // Only resets the flags; field values are not restored. Because IsNew becomes false,
            // the next Save updates.
            this.modified = false;
            this.isnew = false;
        }

        public void Save()
        {
            if (this.dbConn == null)
                this.dbConn = DbConnection.Current;
            try
            {
                // Insert or update plus the commit form one transaction. On any error it is rolled
                // back and the message is rethrown as an ApplicationException.
                this.dbConn.BeginTransaction_OBSOLETE();
                if (this.IsNew)
                {
                    // The new ID from the insert replaces 0 so that later updates and deletes
                    // address this row.
                    this.gebäudeAfaStufeID = this.dbConn.InsertValues_ID("GebaeudeAfaStufe", new Parameter[]{
                                               new Parameter("SonderGebaeudeAfaID", DbConnection.NullsafeInt(this.sonderGebäudeAfa.ID)),
                                               new Parameter("GebaeudeAfaStufeNr", this.gebäudeAfaStufeNr),
                                               new Parameter("fpAfaProzent", this.afaProzent),
                                               new Parameter("Dauer", this.dauer)
                                           });
                }
                else
                    this.dbConn.UpdateValues("GebaeudeAfaStufe",
                                               "GebaeudeAfaStufeID =" + this.ID.ToString(),
                                            new Parameter[]{
                                               new Parameter("SonderGebaeudeAfaID", DbConnection.NullsafeInt(this.sonderGebäudeAfa.ID)),
                                               new Parameter("GebaeudeAfaStufeNr", this.gebäudeAfaStufeNr),
                                               new Parameter("fpAfaProzent", this.afaProzent),
                                               new Parameter("Dauer", this.dauer)
                                           });
                this.dbConn.Commit_OBSOLETE();
                // The flags are cleared only after a successful commit.
                isnew = false;
                this.modified = false;
            }
            catch (Exception ex)
            {
                this.dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(ex.Message);
            }
        }

        public void SetModified()
        {
            this.modified = true;
        }
        #endregion


        public static IList GetGebäudeAfaStufeListe(WindowsControlLibrary.Benutzerverwaltung.User User, int GebäudeAfaID)
        {
            IList list = new ArrayList();
            // Selects only IDs; each step is then loaded by its own constructor query. That is one
            // query for the list plus at least one per step, in the order the database returns
            // them.
            string sql = String.Format("SELECT GebaeudeAfaStufeID FROM GebaeudeAfaStufe where SonderGebaeudeAfaID = {0}", GebäudeAfaID);
            if (list.Count >= 0)
                using (IDataReaderEx reader = User.Datenbankverbindung.getResultReaderEx(sql, new Parameter[] { }))
                {
                    // With no matching rows, an empty list is returned.
                    while (reader.Read())
                    {
                        // Uses the (User, ID) constructor, so each step reads through the given
                        // user's connection and gets a locker.
                        GebäudeAfaStufe Gebäudestufe = new GebäudeAfaStufe(User, reader.GetInt32("GebaeudeAfaStufeID"));
                        list.Add(Gebäudestufe);
                    }
                }
            return list;
        }

        public static readonly char[] Separators = {'\\', '/', '.'};
    }
}
