/*
 * Represents one row of the anrede table: a designation stored as a multilingual JSON value, a
 * gender, a letter salutation and a text salutation. The constructors either insert a new row
 * (only the ID, or all text columns) or load an existing one through Laden. Editing goes through
 * the DataRowLocker in rowVersionInfo. QueryEditmode takes the lock and reloads, Save writes every
 * column in one transaction, and LeaveEditmode releases the lock. The isnew and modified flags
 * track pending state, and Discard uses them to delete a row that was inserted but never saved.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal;
using DatabaseLibrary.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using Fenvito.Dal.Schema;

namespace Stammdaten.Anreden
{
    public class Anrede : ILockableDatensatz, IDatensatz, IDatenbankZeile, IAnrede, ICustomizedRecord
    {
        /// <summary>
        /// Enum-like gender values with fixed IDs 0 to 4 and translated labels; the IntGeschlecht
        /// setter resolves an ID through GetByID, so these IDs are the numbers exchanged with
        /// eGeschlecht.
        /// </summary>
        public class Geschlechter : EnumWrapper
        {
            public static readonly Geschlechter Männlich = new Geschlechter(0, Sprachtools.Translate("Männlich"));
            public static readonly Geschlechter Weiblich = new Geschlechter(1, Sprachtools.Translate("Weiblich"));
            public static readonly Geschlechter Divers = new Geschlechter(2, Sprachtools.Translate("Divers"));
            public static readonly Geschlechter Unbekannt = new Geschlechter(3, Sprachtools.Translate("Unbekannt"));
            public static readonly Geschlechter Mehrzahl = new Geschlechter(4, Sprachtools.Translate("Mehrzahl"));

            private Geschlechter(int ID, string Bez) : base(ID, Bez, null)
            {
            }

            public static Geschlechter[] GetValues()
            {
                return (Geschlechter[])EnumWrapper.GetValues(typeof(Geschlechter));
            }

            public static Geschlechter GetByID(int Val)
            {
                return (Geschlechter)EnumWrapper.GetByID(typeof(Geschlechter), Val);
            }
        }

        private DbConnection dbConn;

        private User user;

        private WindowsControlLibrary.Customizing.Datensatz _customizing;

        /// <summary>
        /// Row lock for this record. Every constructor path ends up creating it, because
        /// Editiermodus, Modify and LeaveEditmode dereference it without a null check.
        /// </summary>
        private DataRowLocker rowVersionInfo;

        private ZJson jsonBezeichnung;

        private bool deleted;

        private bool isnew;

        private bool modified;

        public readonly int AnredeID;

        public string briefanrede;

        /// <summary>
        /// Stays Mehrzahl until Laden, the copy constructor or IntGeschlecht assigns it.
        /// </summary>
        public Geschlechter Geschlecht = Geschlechter.Mehrzahl;

        public string textanrede;

        public IDaten Data
        {
            get
            {
                // The customizing wrapper is built on first access and then reused for the
                // lifetime of this instance.
                if (_customizing == null)
                {
                    _customizing = new WindowsControlLibrary.Customizing.Datensatz(this, Tables.Anrede);
                }
                return _customizing;
            }
        }

        public bool Deleted
        {
            get
            {
                return deleted;
            }
        }

        public bool Editiermodus
        {
            get
            {
                return rowVersionInfo.Editiermodus;
            }
        }

        public bool IsNew
        {
            get
            {
                return isnew;
            }
        }

        public bool Modified
        {
            get
            {
                return modified;
            }
        }

        public int ID
        {
            get
            {
                return AnredeID;
            }
        }

        public int IntGeschlecht
        {
            get
            {
                return (int)Geschlecht;
            }
            set
            {
                Geschlecht = Geschlechter.GetByID(value);
            }
        }

        /// <summary>
        /// Alias of Bezeichnung; both read and write the same JSON value.
        /// </summary>
        public string AllgemeineAnrede
        {
            get
            {
                return Bezeichnung;
            }
            set
            {
                Bezeichnung = value;
            }
        }

        public string Bezeichnung
        {
            get
            {
                // Reads and writes go through the ZJson object, which was created with the user's
                // IsoCode, so the text seen depends on that language handling.
                return jsonBezeichnung.ToString();
            }
            set
            {
                jsonBezeichnung.SetString(value);
            }
        }

        public string Briefanrede
        {
            get
            {
                return briefanrede;
            }
            set
            {
                briefanrede = value;
            }
        }

        /// <summary>
        /// Returns the same text as StringGeschlecht.
        /// </summary>
        public string Geschl
        {
            get
            {
                return Geschlecht.ToString();
            }
        }

        public string StringGeschlecht
        {
            get
            {
                return Geschlecht.ToString();
            }
        }

        public string Textanrede
        {
            get
            {
                return textanrede;
            }
            set
            {
                textanrede = value;
            }
        }

        /// <summary>
        /// Creates a new salutation. It reserves the next free AnredeID and inserts a row holding
        /// only that ID, so that Save can later fill it with an UPDATE. The object is marked new
        /// and modified, so Discard deletes the placeholder row if it is never saved. On failure
        /// the connection is rolled back and the exception is thrown again.
        /// </summary>
        public Anrede(User User)
            : base()
        {
            try
            {
                user = User;
                dbConn = User.Datenbankverbindung;
                AnredeID = dbConn.NextAvailableID("anrede", "AnredeID");
                dbConn.nonquery("INSERT INTO anrede (AnredeID) VALUES (" + AnredeID.ToString() + ")");
                jsonBezeichnung = new ZJson(Sprachtools.Translate("Neue Anrede"), user.IsoCode);
                rowVersionInfo = CreateRowVersionInfo();
                isnew = true;
                modified = true;
            }
            catch (Exception ex)
            {
                dbConn.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Creates and stores a salutation from one text, using the current user. The same text
        /// goes into the designation, letter and text salutation. The INSERT parameters carry no
        /// eGeschlecht, so the stored gender is whatever the table supplies, while the object holds
        /// Mehrzahl. The record counts as saved, so isnew and modified are false.
        /// </summary>
        public Anrede(string Anrede)
        {
            try
            {
                user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
                dbConn = WindowsControlLibrary.Benutzerverwaltung.User.Current.Datenbankverbindung;
                AnredeID = dbConn.NextAvailableID("anrede", "AnredeID");
                jsonBezeichnung = new ZJson(Sprachtools.Translate("Neue Anrede"), user.IsoCode);
                Bezeichnung = Anrede;
                Briefanrede = Anrede;
                Textanrede = Anrede;
                AllgemeineAnrede = Anrede;
                Parameter[] par = new Parameter[4]
                {
                    new Parameter("aAnrede", jsonBezeichnung.JSON),
                    new Parameter("aBriefanrede", Briefanrede),
                    new Parameter("aTextanrede", Textanrede),
                    new Parameter("AnredeID", AnredeID)
                };
                dbConn.InsertValues("anrede", par);
                rowVersionInfo = CreateRowVersionInfo();
                isnew = false;
                modified = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Copy: the chained constructor reserves a new ID and a placeholder row with the source's
        /// user, the fields are copied, and Save writes them, so the copy ends neither new nor
        /// modified.
        /// </summary>
        public Anrede(Anrede AktAnrede)
            : this(AktAnrede.user)
        {
            Bezeichnung = AktAnrede.Bezeichnung;
            Geschlecht = AktAnrede.Geschlecht;
            Briefanrede = AktAnrede.Briefanrede;
            Textanrede = AktAnrede.Textanrede;
            Save();
        }

        /// <summary>
        /// Loads an existing row; Laden throws an ApplicationException if the ID is not found and
        /// also creates the row lock.
        /// </summary>
        public Anrede(User User, int AnredeID)
        {
            user = User;
            dbConn = User.Datenbankverbindung;
            this.AnredeID = AnredeID;
            Laden();
        }

        /// <summary>
        /// Returns true only after the lock is granted and the fields are reloaded, so editing
        /// starts from the stored values. Returns false if the locker refuses without throwing. A
        /// lock held by someone else is turned into a translated message that names that user.
        /// </summary>
        public bool QueryEditmode()
        {
            try
            {
                if (rowVersionInfo.QueryEditmode())
                {
                    Laden();
                    return true;
                }
                return false;
            }
            catch (EditmodeFailedException ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Die Anrede kann nicht bearbeitet werden, da sie bereits von {0} bearbeitet wird", ex.User.VollName));
            }
        }

        /// <summary>
        /// The lock is keyed on table, key column and ID, so ID must already be assigned; every
        /// constructor sets AnredeID before calling this.
        /// </summary>
        private DataRowLocker CreateRowVersionInfo()
        {
            return new DataRowLocker(user, "anrede", "anredeID", ID);
        }

        /// <summary>
        /// Untranslated German labels in ID order 0 to 4, unlike the translated labels of
        /// Geschlechter.
        /// </summary>
        public string[] GeschlechterListing()
        {
            return new string[5]
            {
                "Männlich",
                "Weiblich",
                "Divers",
                "Unbekannt",
                "Mehrzahl"
            };
        }

        public void Delete()
        {
            // The boolean result of the edit-mode request is ignored; only its exception stops the
            // delete.
            QueryEditmode();
            try
            {
                dbConn.BeginTransaction();
                dbConn.nonquery("DELETE FROM anrede WHERE AnredeID=" + AnredeID.ToString());
                dbConn.Commit();
                deleted = true;
            }
            catch (Exception)
            {
                dbConn.Rollback();
                throw new ApplicationException(Sprachtools.Translate("Die Anrede kann nicht gelöscht werden, sie wird bereits verwendet!"));
            }
        }

        public void Laden()
        {
            // Columns are read by position: 0 is the designation JSON, 1 is the gender ID, 2 is
            // the letter salutation and 3 is the text salutation.
            IList singleRow_Raw = dbConn.getSingleRow_Raw("SELECT aAnrede,eGeschlecht,aBriefanrede,aTextanrede FROM anrede WHERE AnredeID=" + AnredeID.ToString());
            if (singleRow_Raw == null)
            {
                throw new ApplicationException(Sprachtools.Translate("Der Datensatz \"{0}\" konnte nicht gefunden werden", AnredeID));
            }
            jsonBezeichnung = new ZJson(user.IsoCode, singleRow_Raw[0].ToString());
            Geschlecht = Geschlechter.GetByID(Convert.ToInt32(singleRow_Raw[1]));
            Briefanrede = Convert.ToString(singleRow_Raw[2]);
            Textanrede = Convert.ToString(singleRow_Raw[3]);
            // The lock is created only once, so a reload from QueryEditmode keeps the existing
            // lock.
            if (rowVersionInfo == null)
                rowVersionInfo = CreateRowVersionInfo();
        }

        /// <summary>
        /// Only notifies the locker; the modified flag is set separately by SetModified.
        /// </summary>
        public void Modify()
        {
            rowVersionInfo.Modifiziere();
        }

        public void Save()
        {
            try
            {
                dbConn.BeginTransaction();
                // Updates all four columns at once, so it relies on the row already existing.
                // Texts pass through DbTools.ValueToDBValue, and the gender is written as its ID
                // in quotes.
                dbConn.nonquery("UPDATE anrede SET  aAnrede=" + DbTools.ValueToDBValue(jsonBezeichnung.JSON) + ",eGeschlecht='" + ((int)Geschlecht).ToString() + "',aBriefanrede=" + DbTools.ValueToDBValue(Briefanrede) + ",aTextanrede=" + DbTools.ValueToDBValue(Textanrede) + " where AnredeID=" + AnredeID.ToString());
                dbConn.Commit();
                // The flags are cleared only after a successful commit; on failure they stay as
                // they were.
                isnew = false;
                modified = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback();
                throw ex;
            }
        }

        public void SetModified()
        {
            modified = true;
        }

        public void LeaveEditmode()
        {
            // Only releases the lock; it neither saves nor clears modified.
            rowVersionInfo.LeaveEditmode();
        }

        /// <summary>
        /// For an unsaved new record the placeholder row is deleted, and that delete first requests
        /// edit mode. For an existing record only the flag is cleared; the in-memory values are not
        /// reloaded.
        /// </summary>
        public void Discard()
        {
            if (isnew)
            {
                Delete();
            }
            modified = false;
        }

        /// <summary>
        /// Looks up an ID by exact equality with the stored aAnrede value, which is the JSON text
        /// written for Bezeichnung, on the global connection. Returns null if nothing matches.
        /// </summary>
        public static int? LadeAnredeId(string Anrede)
        {
            object scalar = DbConnection.Current.getScalar("SELECT AnredeID FROM anrede WHERE aAnrede=" + DbTools.ValueToDBValue(Anrede));
            if (scalar != null)
            {
                return Convert.ToInt32(scalar);
            }
            return null;
        }
    }
}
