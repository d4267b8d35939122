/*
 * Represents one row of the Kassenbuchuser table, which assigns a user to a cash book. An instance
 * is either loaded by ID, together with a DataRowLocker for that row, or created new with no ID
 * and no locker until Save inserts it. Editing an existing entry runs QueryEditmode, then the
 * changes, then Save or Discard. Save does the duplicate check, the insert or update and the
 * locker's Modify inside one transaction.
 */
using System;
using System.ComponentModel;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace ReWeModul.Kassenbuch
{
    public class Kassenbuchuser : ILockableDatensatz
    {
        /// <summary>
        /// The acting user, whose Datenbankverbindung serves all queries and who is passed to the
        /// locker and to loaded objects; kbUser is the user stored in the row.
        /// </summary>
        public User user;
        public DbConnection dbConn;
        private User kbUser;
        private Kassenbuch kassenbuch;
        private DataRowLocker rowVersionInfo;
        private Boolean isNew = false;
        private Boolean isModified = false;
        private Boolean isDeleted = false;
        private Int32 id;

        #region CTOR

        /// <summary>
        /// Load throws ApplicationException when no row has this ID, so construction fails instead
        /// of yielding an empty entry.
        /// </summary>
        public Kassenbuchuser(User User, Int32 ID)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            id = ID;
            rowVersionInfo = CreateDataRowLocker();
            this.Load();
        }

        /// <summary>
        /// id stays 0 and rowVersionInfo stays null, so Editiermodus reports false until Save
        /// inserts the row and takes the lock.
        /// </summary>
        public Kassenbuchuser(User User, Kassenbuch Kassenbuch, User KBUser)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            kassenbuch = Kassenbuch;
            this.kbUser = KBUser;
            isNew = true;
            isModified = true;
        }

        #endregion

        #region Eigenschaften

        public Kassenbuch Kassenbuch
        {
            set
            {
                kassenbuch = value;
            }
            get
            {
                return kassenbuch;
            }
        }

        public User KBUser
        {
            set
            {
                this.kbUser = value;
            }
            get
            {
                return this.kbUser;
            }
        }
        [Browsable(false)]
        public Boolean Editiermodus
        {
            get
            {
                return rowVersionInfo != null && rowVersionInfo.Editiermodus;
            }
        }
        [Browsable(false)]
        public Boolean IsDeleted
        {
            get
            {
                return isDeleted;
            }
        }
        [Browsable(false)]
        public Boolean IsNew
        {
            get
            {
                return isNew;
            }
        }
        [Browsable(false)]
        public Boolean Modified
        {
            get
            {
                return isModified;
            }
        }
        [Browsable(false)]
        public Int32 ID
        {
            get
            {
                return id;
            }
        }

        #endregion

        #region Methoden

        private DataRowLocker CreateDataRowLocker()
        {
            return new DataRowLocker(user, "Kassenbuchuser", "KassenbuchuserID", id);
        }

        private DataRowLocker CreateRowVersionInfo()
        {
            return new DataRowLocker(user, "Kassenbuchuser", "KassenbuchuserID", id);
        }

        public void Delete()
        {
            try
            {
                // Any failure is reported with the same "already in use" message, and the flags
                // are set only after the delete returned.
                dbConn.DeleteRow("Kassenbuchuser", "KassenbuchuserID = " + id);
                this.isDeleted = true;
                this.isModified = false;
            }
            catch (Exception)
            {
                throw new ApplicationException(Sprachtools.Translate("Dieser Kassenbuchuser kann nicht gelöscht werden da er bereits verwendet wird."));
            }
        }

        public void LeaveEditmode()
        {
            if (rowVersionInfo != null)
            {
                this.rowVersionInfo.LeaveEditmode();
            }
        }

        private void Load()
        {
            String strSql = "SELECT * FROM Kassenbuchuser WHERE KassenbuchuserID = " + id;

            using (IDataReaderEx getreader = dbConn.getResultReaderEx(strSql))
            {
                if (!getreader.Read())
                {
                    throw new ApplicationException(Sprachtools.Translate("Der gesuchte Eintrag konnte nicht gefunden werden."));
                }
                // Fresh objects are built from the row's userID and KassenbuchID, replacing any
                // unsaved changes to KBUser and Kassenbuch.
                kbUser = new User(getreader.GetInt32("userID"), false);
                kassenbuch = new Kassenbuch(user, getreader.GetInt32("KassenbuchID"));
            }
        }

        public Boolean QueryEditmode()
        {
            try
            {
                // Load runs only after the lock is granted, so editing starts from the stored
                // values. If another user holds the lock, the exception becomes a message naming
                // that user.
                if (this.rowVersionInfo.QueryEditmode())
                {
                    Load();
                    return true;
                }
                else return false;
            }
            catch (EditmodeFailedException edx)
            {
                throw new ApplicationException(Sprachtools.Translate("Dieser Kassenbuchuser kann nicht bearbeitet werden, da er bereits von {0} bearbeitet wird", edx.User.VollName));
            }
        }

        /// <summary>
        /// Clears the flag and releases the lock only; changed Kassenbuch or KBUser values stay in
        /// memory until the next Load.
        /// </summary>
        public void Discard()
        {
            isModified = false;
            LeaveEditmode();
        }

        public void Save()
        {
            try
            {
                // Every step up to Commit shares one transaction. Any exception, including the
                // duplicate error, rolls it back and is rethrown with its message only.
                dbConn.BeginTransaction_OBSOLETE();

                Parameter[] paramKBUser = new Parameter[] 
                    {
                        new Parameter("userID", this.kbUser.ID),
                        new Parameter("KassenbuchID", this.kassenbuch.ID)	
                    };

                // The check runs for updates as well. The entry's own row is not counted, so
                // saving an existing entry without changing user or cash book is allowed.
                if (UserExists())
                {
                    throw new ApplicationException(Sprachtools.Translate("Dieser User existiert schon als Nutzer des Kassenbuchs {0}.", kassenbuch.Bezeichnung));
                }
                else
                {
                    if (isNew)
                    {
                        // The generated ID must be stored before the locker is created, because
                        // the locker is keyed on id. The new locker then takes edit mode at once,
                        // so the creator holds the row after saving.
                        id = dbConn.InsertValues_ID("Kassenbuchuser", paramKBUser);
                        rowVersionInfo = CreateDataRowLocker();
                        rowVersionInfo.QueryEditmode();
                    }
                    else
                    {
                        dbConn.UpdateValues("Kassenbuchuser", "KassenbuchuserID = " + id, paramKBUser);
                    }
                }
                rowVersionInfo.Modify();
                dbConn.Commit_OBSOLETE();

                isNew = false;
                isModified = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Setzt die Markierung für dieses Objekt, dass es Geändert wurde.
        /// </summary>
        public void SetModified()
        {
            isModified = true;
        }

        /// <summary>
        /// Counts other rows with this user and cash book pair; any count above 0 counts as a duplicate.
        /// </summary>
        private Boolean UserExists()
        {
            // Example: user 5 is already assigned to cash book 2 in row 7. Saving a new entry (id
            // 0) for that pair counts row 7 and returns true, while saving row 7 itself excludes
            // it and returns false.
            Int32 c = Int32.Parse(dbConn.gettext(@"SELECT COUNT(DISTINCT UserID) FROM Kassenbuchuser  WHERE userID = " + kbUser.ID + " AND KassenbuchID = " + kassenbuch.ID + " AND KassenbuchuserID <> " + id));
            if (c == 0)
                return false;
            else return true;
        }

        #endregion
    }
}
