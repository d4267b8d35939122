/*
 * Stores which users may see a given contract or recurring booking, with one row of table
 * usersichtbarkeiten per user and reference. An instance holds a user ID plus either a contract ID
 * or a recurring-booking ID, and Art and ReferenzID infer the kind from whichever of the two holds
 * a valid ID. Rows are read by ID through Laden or in bulk by reference through
 * SichtbarkeitenLaden. They are written through Save, which inserts while the istneu flag is set
 * and updates afterwards. The static list helpers change the passed list in place and write to the
 * database at once, deleting, repointing or creating rows.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.Base;

namespace Daten.Benutzer
{
    public class UserSichtbarkeiten : IDatensatz
    {
        /// <summary>
        /// Every constructor sets this from DbConnection.Current, and Save, Delete and Laden all
        /// run on it.
        /// </summary>
        private DbConnection dbConn;
        /// <summary>
        /// Cached User object; the User getter creates it from userID on first read, and the User
        /// setter replaces it.
        /// </summary>
        private User user;
        /// <summary>
        /// This is true only between the three-argument constructor setting it and a successful
        /// Save. Loaded instances keep false, so Save issues an UPDATE for them.
        /// </summary>
        private bool istneu;
        private bool modifiziert;

        private int id;
        private int userID;
        /// <summary>
        /// Art treats the entry as a contract visibility whenever this holds a valid ID, whatever
        /// wiederkehrendeBuchungID holds.
        /// </summary>
        private int vertragID;
        private int wiederkehrendeBuchungID;

        public UserSichtbarkeiten()
        {
            this.ID = ID;
            this.dbConn = DbConnection.Current;
        }

        /// <summary>
        /// Reads the row with this ID at once; if no row exists, the reference fields stay zero.
        /// </summary>
        public UserSichtbarkeiten(int ID)
        {
            this.ID = ID;
            this.dbConn = DbConnection.Current;
            Laden();
        }

        /// <summary>
        /// Creates and immediately inserts a new row. The reference goes into the field chosen by
        /// Art, any other Art leaves both reference fields zero, and Save puts the generated key
        /// into ID.
        /// </summary>
        public UserSichtbarkeiten(int UserID, int ReferenzID, Sichtbarkeitsart Art)
        {
            this.userID = UserID;

            switch (Art)
            {
                case Sichtbarkeitsart.Verträge:
                    this.vertragID = ReferenzID;
                    break;

                case Sichtbarkeitsart.WiederkehrendeBuchung:
                    this.wiederkehrendeBuchungID = ReferenzID;
                    break;
                default:
                    break;
            }
            istneu = true;
            SetModified();
            // This must come before Save, which opens its transaction on dbConn.
            this.dbConn = DbConnection.Current;
            Save();
        }

        /// <summary>
        /// Derived, not stored: a valid vertragID means Verträge and anything else falls back to
        /// WiederkehrendeBuchung, so an entry with neither reference still reports
        /// WiederkehrendeBuchung.
        /// </summary>
        public Sichtbarkeitsart Art
        {
            get
            {
                if (DatensatzToolkit.IsValidID(vertragID))
                {
                    return Sichtbarkeitsart.Verträge;
                }
                else
                {
                    return Sichtbarkeitsart.WiederkehrendeBuchung;
                }
            }
        }

        public User User
        {
            get
            {
                // Loads the user only once and only for a valid userID; otherwise it returns
                // whatever is cached, possibly null.
                if (user == null && DatensatzToolkit.IsValidID(userID))
                {
                    user = new User(userID, false);
                }

                return user;
            }
            set
            {
                this.user = value;
                // Keeps userID in step with the assigned object so that Save writes the new user.
                this.userID = value.GetNullSafeID();
            }
        }
        public bool IsNew => istneu;
        public bool Modified => modifiziert;
        public int ID { get => id; set => id = value; }

        /// <summary>
        /// Returns the ID that matches Art; for example, vertragID 0 and wiederkehrendeBuchungID 42
        /// give 42.
        /// </summary>
        public int ReferenzID
        {
            get
            {
                if (Art == Sichtbarkeitsart.Verträge)
                    return vertragID;
                else
                    return wiederkehrendeBuchungID;
            }
        }
        public int VertragID { get => vertragID; set => vertragID = value; }
        public int WiederkehrendeBuchungID { get => wiederkehrendeBuchungID; set => wiederkehrendeBuchungID = value; }
        public int UserID { get => userID; set => userID = value; }

        /// <summary>
        /// Removes the row in its own transaction and resets id to 0. On ZephirConstraintException
        /// the transaction is rolled back and the exception rethrown.
        /// </summary>
        public void Delete()
        {
            try
            {
                dbConn.BeginTransaction();
                dbConn.nonquery("DELETE FROM usersichtbarkeiten WHERE usersichtbarkeitenID=" + this.ID.ToString());
                id = 0;
                dbConn.Commit();
            }
            catch (ZephirConstraintException ex)
            {
                dbConn.Rollback();
                throw ex;
            }
        }

        public void Laden()
        {
            // If no row matches, Read returns false and all fields keep their previous values.
            using (IDataReaderEx reader = dbConn.getResultReaderEx("SELECT * FROM usersichtbarkeiten WHERE usersichtbarkeitenID=" + ID.ToString()))
            {
                if (reader.Read())
                {
                    vertragID = reader.GetNullsafeInt("VertragID");
                    wiederkehrendeBuchungID = reader.GetNullsafeInt("WiederkehrendeBuchungID");
                    userID = reader.GetNullsafeInt("UserID");
                }
            }
        }

        public void SetModified()
        {
            modifiziert = true;
        }

        public void Save()
        {
            try
            {
                dbConn.BeginTransaction();
                if (istneu == true)
                {
                    // InsertValues_ID returns the generated key, which becomes ID so that later
                    // Saves update this row.
                    ID = dbConn.InsertValues_ID("usersichtbarkeiten"
                       , new Parameter("UserID", DbConnection.NullsafeInt(userID))
                       , new Parameter("VertragID", DbConnection.NullsafeInt(vertragID))
                       , new Parameter("WiederkehrendeBuchungID", DbConnection.NullsafeInt(wiederkehrendeBuchungID)));
                }
                else
                {
                    dbConn.UpdateValues("usersichtbarkeiten", "usersichtbarkeitenID=" + ID.ToString()
                        , new Parameter("UserID", DbConnection.NullsafeInt(userID))
                        , new Parameter("VertragID", DbConnection.NullsafeInt(vertragID))
                        , new Parameter("WiederkehrendeBuchungID", DbConnection.NullsafeInt(wiederkehrendeBuchungID)));
                }
                // The flags are reset only after Commit succeeds. On any exception the transaction
                // is rolled back, the flags stay set and the exception is rethrown.
                dbConn.Commit();
                modifiziert = false;
                istneu = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Empty, so pending field changes and the flags are left as they are.
        /// </summary>
        public void Discard()
        { }

        /// <summary>
        /// Finds the position of the first entry whose ID equals Sichbarkeit.ID, deletes the row
        /// through Sichbarkeit, then removes that position from the list. The passed list itself is
        /// modified and returned.
        /// </summary>
        public static List<Daten.Benutzer.UserSichtbarkeiten> Eintraglöschen(List<Daten.Benutzer.UserSichtbarkeiten> Liste, Daten.Benutzer.UserSichtbarkeiten Sichbarkeit)
        {
            List<Daten.Benutzer.UserSichtbarkeiten> _list = Liste;
            int index = 0;
            foreach (Daten.Benutzer.UserSichtbarkeiten item in Liste)
            {
                if (item.ID == Sichbarkeit.ID)
                    break;
                index++;
            }
            // The row is deleted before the list is touched, so an exception from Delete leaves
            // the list unchanged.
            Sichbarkeit.Delete();
            _list.RemoveAt(index);
            return _list;
        }

        /// <summary>
        /// Compares the stored UserID values with User.ID, so no User objects are loaded, and stops
        /// at the first match.
        /// </summary>
        public static bool ExistiertUser(List<Daten.Benutzer.UserSichtbarkeiten> Liste, WindowsControlLibrary.Benutzerverwaltung.User User)
        {
            bool TF = false;
            foreach (Daten.Benutzer.UserSichtbarkeiten item in Liste)
            {
                if (item.UserID == User.ID)
                {
                    TF = true;
                    break;
                }
            }
            return TF;
        }

        /// <summary>
        /// Replaces UserAlt by UserNeu among the visibilities of one reference. If neither user is
        /// present, a row for UserNeu is created and added. If both are present, the old row is
        /// deleted and dropped from the list. If only UserAlt is present, its row is repointed to
        /// UserNeu and saved. If only UserNeu is present, nothing changes.
        /// </summary>
        public static List<Daten.Benutzer.UserSichtbarkeiten> UserÄndern(List<Daten.Benutzer.UserSichtbarkeiten> Liste, WindowsControlLibrary.Benutzerverwaltung.User UserAlt, WindowsControlLibrary.Benutzerverwaltung.User UserNeu)
        {
            List<Daten.Benutzer.UserSichtbarkeiten> _list = Liste;
            Daten.Benutzer.UserSichtbarkeiten alt = null;
            Daten.Benutzer.UserSichtbarkeiten neu = null;

            int i = 0;
            int indexAlt = 0;
            // The first entry supplies the reference and kind for a newly created entry, so the
            // list must not be empty.
            Daten.Benutzer.UserSichtbarkeiten chck = Liste[0];

            foreach (Daten.Benutzer.UserSichtbarkeiten item in Liste)
            {
                // Reading item.User loads each user from the database on first access.
                if (item.User.ID == UserAlt.ID)
                {
                    alt = item;
                    indexAlt = i;
                }
                if (item.User.ID == UserNeu.ID)
                {
                    neu = item;
                }
                i++;
            }
            if (alt == null && neu == null)
            {
                // The three-argument constructor saves this row to the database at once.
                Daten.Benutzer.UserSichtbarkeiten anzulegen = new UserSichtbarkeiten(UserNeu.ID, chck.ReferenzID, chck.Art);
                _list.Add(anzulegen);
            }
            else if (alt != null && neu != null)
            {
                alt.Delete();
                _list.RemoveAt(indexAlt);
            }
            else if (alt != null)
            {
                alt.SetModified();
                alt.User = UserNeu;
                alt.Save();
            }
            return _list;
        }


        /// <summary>
        /// Selects all rows for one reference, filtering on the column that matches Art, and builds
        /// the entries straight from the reader without a query per row.
        /// </summary>
        public static List<Daten.Benutzer.UserSichtbarkeiten> SichtbarkeitenLaden(
            int ReferenzID
            , Sichtbarkeitsart Art)
        {
            List<Daten.Benutzer.UserSichtbarkeiten> _list = new List<Daten.Benutzer.UserSichtbarkeiten>();

            string sql = "SELECT * FROM usersichtbarkeiten WHERE ";
            switch (Art)
            {
                case Sichtbarkeitsart.Verträge:
                    sql += "VertragID = ";
                    break;

                case Sichtbarkeitsart.WiederkehrendeBuchung:
                    sql += "WiederkehrendeBuchungID = ";
                    break;
                default:
                    break;
            }

            sql += ReferenzID.ToString();

            using (IDataReaderEx temp = DbConnection.Current.getResultReaderEx(sql))
            {
                while (temp.Read())
                {
                    // The fields are filled directly and istneu stays false, so a later Save
                    // updates the existing row.
                    Daten.Benutzer.UserSichtbarkeiten _new = new UserSichtbarkeiten();
                    _new.vertragID = temp.GetNullsafeInt("VertragID");
                    _new.wiederkehrendeBuchungID = temp.GetNullsafeInt("WiederkehrendeBuchungID");
                    _new.userID = temp.GetNullsafeInt("UserID");
                    _new.ID = temp.GetNullsafeInt("usersichtbarkeitenID");

                    _list.Add(_new);
                }
            }
            return _list;
        }
    }
}
