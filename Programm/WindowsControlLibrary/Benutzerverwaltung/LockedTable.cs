/*
 * Provides a cooperative lock on a named table through its row in lockedtables. The constructor
 * claims the row by writing the current user's ID into UserID; it reads the row with SELECT ...
 * FOR UPDATE inside a transaction, so two clients cannot claim it at once. Unlock, or Dispose in a
 * using block, sets UserID back to 0, and IncVersion increments the row's Version while the lock
 * is held. If no row exists for the name, or the connection is not open, no lock is taken and
 * Locked stays false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using WindowsControlLibrary.Base;

namespace WindowsControlLibrary.Benutzerverwaltung {
    public class LockedTable : IDisposable {

        User user;
        DbConnection dbConn;
        int lockedTableID;
        string name;
        int version;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="Name">Tabellenname</param>
        public LockedTable(string Name) {
            user = User.Current;
            dbConn = user.Datenbankverbindung;
            name = Name;
            // avoid holds the ID of a holder found not logged in; on the next pass a row held by
            // that ID is taken over. Example: the row has UserID 7 and user 7 is logged out, so
            // avoid becomes 7, the loop queries again, and since 7 equals avoid the row is
            // claimed.
            int avoid = 0;
            int uid = 0;

            if (dbConn != null && dbConn.State == ConnectionState.Open) {

                for (; ; ) {
                    try {
                        dbConn.BeginTransaction();
                        System.Collections.IList l = dbConn.getSingleRow_Raw("SELECT LockedTableID,UserID,Version FROM lockedtables WHERE aTabelle=@aTabelle FOR UPDATE", new Parameter("aTabelle", name));
                        if (l != null) {
                            uid = (int)l[1];
                            // UserID 0 means the row is free.
                            if (uid == 0 || uid == avoid) {
                                version = (int)l[2];
                                lockedTableID = (int)l[0];
                                dbConn.UpdateValues("lockedtables", "LockedTableID=" + lockedTableID.ToString(), new Parameter("UserID", user.ID));
                                dbConn.Commit();
                                break;
                            }
                        }
                        // The row is missing or held by someone else, so the commit releases the
                        // row lock before checking the holder. A missing row leaves Locked false.
                        dbConn.Commit();
                        if (l == null) {
                            break;
                        }
                    } catch (Exception) {
                        dbConn.Rollback();
                        throw;
                    }

                    // The holder is looked up, and if not logged in, the loop sets avoid to the
                    // holder's ID and queries again.
                    User lu = new User(uid, false);
                    // If the current user already holds the row, no exception is thrown; avoid
                    // becomes their own ID and the next pass claims the row again.
                    if (uid != user.ID && lu.Eingeloggt) {
                        throw new Base.EditmodeFailedException(lu);
                    }
                    avoid = uid;
                }


            }
        } // CTOR

        public bool Locked {
            get {
                return lockedTableID != 0;
            }
        }

        public int Version {
            get {
                return version;
            }
        }

        public void Dispose() {
            Unlock();
        }

        /// <summary>
        /// Returns the new version, or -1 when no lock is held or the connection is not open. The
        /// counter is incremented in memory before the write.
        /// </summary>
        public int IncVersion() {
            if (lockedTableID != 0 && dbConn != null && dbConn.State == ConnectionState.Open) {
                try {
                    dbConn.BeginTransaction();
                    version++;
                    dbConn.UpdateValues("lockedtables", "LockedTableID=" + lockedTableID.ToString(), new Parameter("Version", version));
                    dbConn.Commit();
                } catch (Exception) {
                    dbConn.Rollback();
                    throw;
                }
                return version;
            }
            return -1;
        }

        /// <summary>
        /// lockedTableID is reset only after the commit succeeds, so after a failed commit Locked
        /// stays true and a later call tries again.
        /// </summary>
        public void Unlock() {
            if (lockedTableID != 0 && dbConn != null && dbConn.State == ConnectionState.Open) {
                try {
                    dbConn.BeginTransaction();
                    dbConn.UpdateValues("lockedtables", "LockedTableID=" + lockedTableID.ToString(), new Parameter("UserID", 0));
                    dbConn.Commit();
                    lockedTableID = 0;
                } catch (Exception) {
                    dbConn.Rollback();
                    throw;
                }
            }
        }

    } // cls
}
