/*
 * Represents one row of the bank table together with its linked address, and handles creating,
 * loading, saving and deleting that row. Every constructor except the one taking an ID inserts a
 * database row at once inside a transaction, so a new bank has a real BankID before anything is
 * saved. Editing is guarded by a DataRowLocker: QueryEditmode must succeed before Delete proceeds,
 * and a successful request reloads the row first. The IsNew and Modified flags let Discard remove
 * a row that was inserted but never saved. The static lookup methods find a bank by BLZ or SWIFT,
 * or create and save one when no row matches.
 */
using System;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Änderungsverfolgung;

namespace WindowsControlLibrary.BankenControls
{
    public class Bank : IDatensatz, IDatenbankZeile, ILockableDatensatz
    {
        private User user;
        private DbConnection dbConn;

        private Anschrift anschrift;

        /// <summary>
        /// Edit lock for this row; it is rebuilt after every Load and after each insert.
        /// </summary>
        private DataRowLocker rowVersionInfo;

        private bool deleted;

        /// <summary>
        /// True from the constructor-side insert until the first successful Save; Discard uses it
        /// to decide whether to delete the row.
        /// </summary>
        private bool isnew;

        private bool modified;

        /// <summary>
        /// Assigned only in the constructors, either from NextAvailableID or from the caller.
        /// </summary>
        public readonly int BankID;

        /// <summary>
        /// Read by Load; Save does not write it back.
        /// </summary>
        private int bbID;

        private string ansprechpartner;

        private string blz;

        private string fax;

        private string homepage;

        private string mail;

        private string name;

        private string notiz;

        private string swift;

        private string telefon;

        private string vorwahl;

        /// <summary>
        /// The insert, the address creation and the lock setup run in one transaction, so a failure
        /// in any step leaves no orphan row. The other field values exist only in memory until
        /// Save.
        /// </summary>
        public Bank()
        {
            this.user = User.Current;
            this.dbConn = this.user.Datenbankverbindung;
            try
            {
                this.dbConn.BeginTransaction();
                this.anschrift = new Anschrift(true);
                this.BankID = this.dbConn.NextAvailableID("Bank", "BankID");
                this.dbConn.nonquery("INSERT INTO bank (BankId, AnschriftID) VALUES (" + this.BankID + ", " + this.anschrift.ID + ")");
                this.rowVersionInfo = this.CreateRowVersionInfo();
                this.dbConn.Commit();
                this.modified = true;
                this.isnew = true;
            }
            catch (Exception ex)
            {
                this.dbConn.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Loads an existing row and throws ApplicationException if BankID does not exist.
        /// </summary>
        public Bank(int BankID)
        {
            this.user = User.Current;
            this.dbConn = this.user.Datenbankverbindung;
            this.BankID = BankID;
            this.Load();
        }

        /// <summary>
        /// With false, no address is created and the row is inserted without an AnschriftID.
        /// </summary>
        public Bank(bool Anschriftsave)
        {
            this.user = User.Current;
            this.dbConn = this.user.Datenbankverbindung;
            try
            {
                this.dbConn.BeginTransaction();
                if (Anschriftsave)
                {
                    this.Anschrift = new Anschrift(true);
                }
                this.BankID = this.dbConn.NextAvailableID("bank", "BankID");
                // The statement is chosen at run time because AnschriftID is only known when an
                // address was created above.
                this.dbConn.nonquery(this.Anschrift != null ? "INSERT INTO bank (BankID,AnschriftID) VALUES (" + this.BankID + "," + this.Anschrift.ID + ")" : "INSERT INTO bank (BankID) VALUES (" + this.BankID + ")");
                this.rowVersionInfo = this.CreateRowVersionInfo();
                this.dbConn.Commit();
                this.modified = true;
                this.isnew = true;
            }
            catch (Exception ex)
            {
                this.dbConn.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Chaining to this() inserts a fresh row and address first. The values are then copied
        /// over in memory and stay unsaved until Save. The address is replaced with one built from
        /// the source bank's address, and a new lock is created.
        /// </summary>
        public Bank(Bank Bank)
            : this()
        {
            this.name = Bank.Name;
            this.blz = Bank.BLZ;
            this.mail = Bank.Mail;
            this.notiz = Bank.Notiz;
            this.fax = Bank.Fax;
            this.homepage = Bank.Homepage;
            this.Vorwahl = Bank.Vorwahl;
            this.telefon = Bank.Telefon;
            this.ansprechpartner = Bank.Ansprechpartner;
            this.swift = Bank.Swift;
            this.anschrift = new Anschrift(Bank.Anschrift, true);
            this.rowVersionInfo = this.CreateRowVersionInfo();
        }

        public Anschrift Anschrift
        {
            get
            {
                return this.anschrift;
            }
            set
            {
                this.anschrift = value;
            }
        }

        public bool Deleted
        {
            get
            {
                return this.deleted;
            }
        }

        public bool IsNew
        {
            get
            {
                return this.isnew;
            }
        }

        public bool Modified
        {
            get
            {
                return this.modified;
            }
        }

        public int BBID
        {
            get
            {
                return this.bbID;
            }
        }

        public int ID
        {
            get
            {
                return this.BankID;
            }
        }

        public string Ansprechpartner
        {
            get
            {
                return this.ansprechpartner;
            }
            set
            {
                this.ansprechpartner = value;
            }
        }

        public string BLZ
        {
            get
            {
                return this.blz;
            }
            set
            {
                this.blz = value;
            }
        }

        public string Fax
        {
            get
            {
                return this.fax;
            }
            set
            {
                this.fax = value;
            }
        }

        public string Homepage
        {
            get
            {
                return this.homepage;
            }
            set
            {
                this.homepage = value;
            }
        }

        public string Mail
        {
            get
            {
                return this.mail;
            }
            set
            {
                this.mail = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string Notiz
        {
            get
            {
                return this.notiz;
            }
            set
            {
                this.notiz = value;
            }
        }

        public string Swift
        {
            get
            {
                return this.swift;
            }
            set
            {
                this.swift = value;
            }
        }

        public string Telefon
        {
            get
            {
                return this.telefon;
            }
            set
            {
                this.telefon = value;
            }
        }

        public string Vorwahl
        {
            get
            {
                return this.vorwahl;
            }
            set
            {
                this.vorwahl = value;
            }
        }

        /// <summary>
        /// Builds a locker for the same row as CreateRowVersionInfo, using the table name with a
        /// capital B.
        /// </summary>
        private DataRowLocker CreateDataRowLocker()
        {
            return new DataRowLocker(this.user, "Bank", "BankID", this.ID);
        }

        private DataRowLocker CreateRowVersionInfo()
        {
            return new DataRowLocker(this.user, "bank", "BankID", this.ID);
        }

        /// <summary>
        /// QueryEditmode runs first, so deleting a row another user is editing throws before any
        /// SQL runs. The bank row and its address are removed in one transaction, and deleted is
        /// set only after the commit succeeds.
        /// </summary>
        public void Delete()
        {
            this.QueryEditmode();
            try
            {
                this.dbConn.BeginTransaction();
                this.dbConn.DeleteRow("bank", "BankID=" + this.BankID);
                this.Anschrift.Delete();
                this.dbConn.Commit();
                this.deleted = true;
            }
            catch (Exception ex)
            {
                this.dbConn.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// A new bank already has a database row from its constructor, so discarding it deletes
        /// that row. An existing bank only loses its modified flag, and its in-memory edits are not
        /// reverted.
        /// </summary>
        public void Discard()
        {
            if (this.isnew)
            {
                this.Delete();
            }
            this.modified = false;
        }

        public bool Editiermodus
        {
            get
            {
                return this.rowVersionInfo.Editiermodus;
            }
        }

        public void LeaveEditmode()
        {
            this.rowVersionInfo.LeaveEditmode();
        }

        /// <summary>
        /// Values are read by position, so the SELECT column order must match indexes 0 to 11. For
        /// example, index 8 is aSWIFT and index 11 is AnschriftID.
        /// </summary>
        private void Load()
        {
            System.Collections.IList singleRow_Raw = this.dbConn.getSingleRow_Raw("SELECT aBankName,aBLZ,aEmail,aNotizen,aFax,aWeb,aVorwahl,aTelefon,aSWIFT,aAnsprechpartner,BBID,AnschriftID FROM bank WHERE BankID=" + this.BankID);
            if (singleRow_Raw == null)
            {
                throw new ApplicationException(Sprachtools.Translate("Die Bank wurde nicht gefunden."));
            }
            this.name = Convert.ToString(singleRow_Raw[0]);
            this.blz = Convert.ToString(singleRow_Raw[1]);
            this.mail = Convert.ToString(singleRow_Raw[2]);
            this.notiz = Convert.ToString(singleRow_Raw[3]);
            this.fax = Convert.ToString(singleRow_Raw[4]);
            this.homepage = Convert.ToString(singleRow_Raw[5]);
            this.vorwahl = Convert.ToString(singleRow_Raw[6]);
            this.telefon = Convert.ToString(singleRow_Raw[7]);
            this.swift = Convert.ToString(singleRow_Raw[8]);
            this.ansprechpartner = Convert.ToString(singleRow_Raw[9]);
            // A null BBID becomes 0, not an exception.
            this.bbID = ((singleRow_Raw[10] == null) ? 0 : Convert.ToInt32(singleRow_Raw[10]));
            this.anschrift = new Anschrift(Convert.ToInt32(singleRow_Raw[11]), null);
            this.rowVersionInfo = this.CreateRowVersionInfo();
        }

        /// <summary>
        /// When the lock grants edit mode, the row is reloaded so the edits start from the current
        /// database values. The method returns false when edit mode is not granted without an
        /// exception.
        /// </summary>
        public bool QueryEditmode()
        {
            try
            {
                if (this.rowVersionInfo.QueryEditmode())
                {
                    this.Load();
                    return true;
                }
                return false;
            }
            catch (EditmodeFailedException ex)
            {
                // A lock held by someone else is turned into a translated message naming that
                // user's full name.
                throw new ApplicationException(Sprachtools.Translate("Die Bank kann nicht bearbeitet werden, da sie bereits von {0} bearbeitet wird.", new object[1] { ex.User.VollName }));
            }
        }

        /// <summary>
        /// The address is saved first, in the same transaction, so the AnschriftID written below
        /// refers to its stored state. Both flags are cleared only after the commit succeeds.
        /// </summary>
        public void Save()
        {
            try
            {
                this.dbConn.BeginTransaction();
                this.Anschrift.Save();
                this.dbConn.UpdateValues("bank", "BankID=" + this.BankID, new Parameter("AnschriftID", this.Anschrift), new Parameter("aBankName", this.Name), new Parameter("aBLZ", this.blz), new Parameter("aEMail", this.mail), new Parameter("aNotizen", this.notiz), new Parameter("aVorwahl", this.vorwahl), new Parameter("aTelefon", this.telefon), new Parameter("aFax", this.fax), new Parameter("aWeb", this.homepage), new Parameter("aAnsprechpartner", this.ansprechpartner), new Parameter("aSwift", this.swift));
                this.dbConn.Commit();
                this.modified = false;
                this.isnew = false;
            }
            catch (Exception ex)
            {
                this.dbConn.Rollback();
                throw ex;
            }
        }

        public void SetModified()
        {
            this.modified = true;
        }

        /// <summary>
        /// BLZ takes priority over SWIFT. For example, with BLZ "" and Swift "X" the lookup is by
        /// SWIFT, and with both empty the result is null and nothing is created.
        /// </summary>
        public static Bank LadenOderErstellen(string BLZ, string Bankname, string EMail, string Fax, string Web, string Vorwahl, string Telefon, string Ansprechpartner, string Swift)
        {
            if (BLZ != "")
            {
                return LoadByBLZ(DbConnection.Current, BLZ, Bankname, EMail, Fax, Web, Vorwahl, Telefon, Ansprechpartner, Swift);
            }
            if (Swift != "")
            {
                return LoadBySWIFT(DbConnection.Current, BLZ, Bankname, EMail, Fax, Web, Vorwahl, Telefon, Ansprechpartner, Swift);
            }
            return null;
        }

        /// <summary>
        /// Only the first row with a matching BLZ is used. When a row exists, the other arguments
        /// are ignored and the stored values are loaded. When none exists, a new row is inserted,
        /// null arguments become empty strings, and the bank is saved at once.
        /// </summary>
        public static Bank LoadByBLZ(DbConnection DBConn, string BLZ, string Bankname, string Email, string Fax, string Web, string Vorwahl, string Telefon, string Ansprechpartner, string Swift)
        {
            object scalar = DBConn.getScalar("SELECT BankID FROM bank WHERE aBLZ=? LIMIT 1", new Parameter("aBLZ", BLZ));
            if (scalar == null)
            {
                Bank bank = new Bank
                {
                    BLZ = BLZ,
                    Name = Bankname ?? "",
                    Mail = Email ?? "",
                    Fax = Fax ?? "",
                    Homepage = Web ?? "",
                    Vorwahl = Vorwahl ?? "",
                    Telefon = Telefon ?? "",
                    Ansprechpartner = Ansprechpartner ?? "",
                    Swift = Swift ?? ""
                };
                bank.Save();
                return bank;
            }
            return new Bank(Convert.ToInt32(scalar));
        }

        /// <summary>
        /// Works like LoadByBLZ but matches on aSWIFT. A newly created bank still stores the given
        /// BLZ unchanged.
        /// </summary>
        public static Bank LoadBySWIFT(DbConnection DBConn, string BLZ, string Bankname, string Email, string Fax, string Web, string Vorwahl, string Telefon, string Ansprechpartner, string Swift)
        {
            object scalar = DBConn.getScalar("SELECT BankID FROM bank WHERE aSWIFT=? LIMIT 1", new Parameter("aSWIFT", Swift));
            if (scalar == null)
            {
                Bank bank = new Bank
                {
                    BLZ = BLZ,
                    Name = Bankname ?? "",
                    Mail = Email ?? "",
                    Fax = Fax ?? "",
                    Homepage = Web ?? "",
                    Vorwahl = Vorwahl ?? "",
                    Telefon = Telefon ?? "",
                    Ansprechpartner = Ansprechpartner ?? "",
                    Swift = Swift ?? ""
                };
                bank.Save();
                return bank;
            }
            return new Bank(Convert.ToInt32(scalar));
        }
    }
}
