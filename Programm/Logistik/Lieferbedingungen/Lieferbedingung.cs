/*
 * Holds one row of the lieferbedingung table: an Incoterm code, a description and an optional link
 * (TexteID) to a multilingual text. An instance is created empty, copied from another one, loaded
 * by ID, or found by code or description through the static helpers. Loading a row that has no
 * TexteID builds a text from the description, saves it and saves the row again to link it. Save
 * inserts while the record is new and updates by ID afterwards. The modified flag is only set
 * through SetModified or the public field, and Save, Delete and Discard clear it.
 */
using WindowsControlLibrary.SpecialControls;

namespace Logistik.Lieferbedingungen
{

    public class Lieferbedingung : DatabaseLibrary.Base.IDatensatz, DatabaseLibrary.IDatabaseRow
    {
        private string beschreibung = "";
        private bool deleted = false;
        private bool isnew;
        private string code = "";

        [DatabaseLibrary.Misc.ZephirNonSerialisableAttribute]
        public DatabaseLibrary.DbConnection dbConn;

        /// <summary>
        /// Public field, so callers can also set it directly and bypass the read-only Modified
        /// property.
        /// </summary>
        public bool modified = false;
        /// <summary>
        /// Can be null, either after a failed text save in the loading constructor or after
        /// LadenOderErstellen. Save then leaves TexteID out of its parameter list.
        /// </summary>
        private WindowsControlLibrary.SpecialControls.MehrsprachenText mehrsprachenText;
        private int lieferbedingungID;
        [DatabaseLibrary.Misc.ZephirNonSerialisableAttribute]
        public WindowsControlLibrary.Benutzerverwaltung.User user;

        public Lieferbedingung(WindowsControlLibrary.Benutzerverwaltung.User User)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            // A new record gets its own fresh text object, and Save writes that object's ID as
            // TexteID.
            mehrsprachenText = new MehrsprachenText(true);
            isnew = true;
        }

        /// <summary>
        /// Only Code and Beschreibung are copied. The multilingual text is a fresh one from the
        /// chained constructor, and because isnew is true, Save inserts a separate new row straight
        /// away.
        /// </summary>
        public Lieferbedingung(Lieferbedingung AktLieferbedingung) : this(AktLieferbedingung.user)
        {
            Code = AktLieferbedingung.Code;
            Beschreibung = AktLieferbedingung.Beschreibung;
            Save();
        }

        public Lieferbedingung(WindowsControlLibrary.Benutzerverwaltung.User User, int LieferbedingungID)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            this.LieferbedingungID = LieferbedingungID;

            // The column order in the SELECT fixes the indexes read below: 0 is aCode, 1 is
            // aBeschreibung and 2 is TexteID.
            System.Collections.IList ary = dbConn.getSingleRow("SELECT aCode,aBeschreibung,TexteID FROM lieferbedingung WHERE LieferbedingungID=" + this.LieferbedingungID.ToString());
            if (ary == null)
            {
                throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Datensatz (ID={0}) konnte nicht gefunden werden.", this.LieferbedingungID));
            }

            Code = ary[0].ToString();
            Beschreibung = ary[1].ToString();

            // isnew is never set in this constructor and so keeps its default of false. The Save
            // below therefore updates the existing row with the new TexteID instead of inserting a
            // new one.
            if (ary[2] == null)
            {
                mehrsprachenText = new MehrsprachenText(true);
                mehrsprachenText.Texte[0].Text = ary[1].ToString();

                try
                {
                    mehrsprachenText.Save();
                    Save();
                }
                catch
                {
                    // A duplicate-entry error is already handled inside Save. Any other failure
                    // from either save lands here, drops the text reference and lets loading
                    // finish without a text link.
                    mehrsprachenText = null;
                }
            }
            else
            {
                mehrsprachenText = new MehrsprachenText(System.Convert.ToInt32(ary[2]));
            }
        }

        public WindowsControlLibrary.SpecialControls.MehrsprachenText MehrsprachenText => mehrsprachenText;

        public bool Deleted => deleted;

        public bool IsNew => isnew;

        public bool Modified => modified;

        public int ID => LieferbedingungID;

        public int LieferbedingungID
        {
            get
            {
                return lieferbedingungID;
            }
            set
            {
                lieferbedingungID = value;
            }
        }

        public string Beschreibung
        {
            get
            {
                return beschreibung;
            }
            set
            {
                beschreibung = value;
            }
        }

        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        /// <summary>
        /// The row and its multilingual text, if any, are removed in one transaction.
        /// </summary>
        public void Delete()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                dbConn.nonquery("DELETE FROM lieferbedingung WHERE LieferbedingungID=" + LieferbedingungID.ToString());

                // The null check skips the text when none is linked, so only the row is removed.
                MehrsprachenText?.Delete();

                dbConn.Commit_OBSOLETE();

                deleted = true;
                modified = false;
            }
            catch (System.Exception Ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw Ex;
            }
        }

        public void Discard()
        {
            // An unsaved record still has ID 0, so this runs the DELETE with that ID and then
            // marks the object deleted.
            if (isnew)
                Delete();
            modified = false;
        }

        public void Save()
        {
            try
            {
                var para = new DatabaseLibrary.ParameterArray() { new DatabaseLibrary.Parameter("aCode", Code), new DatabaseLibrary.Parameter("aBeschreibung", Beschreibung) };

                // With no text object, the TexteID column is not passed at all.
                if (!(mehrsprachenText is null))
                    para.Add(new DatabaseLibrary.Parameter("TexteID", MehrsprachenText.ID));

                if (isnew)
                {
                    // The key returned by the insert is kept and isnew is cleared, so every later
                    // Save updates this row instead.
                    LieferbedingungID = dbConn.InsertValues_ID("lieferbedingung", (DatabaseLibrary.Parameter[])para);
                    isnew = false;
                }
                else
                {
                    dbConn.UpdateValues("lieferbedingung", "LieferbedingungID=" + LieferbedingungID.ToString(), (DatabaseLibrary.Parameter[])para);
                }

                modified = false;
            }
            catch (DatabaseLibrary.ZephirDuplicateEntryException)
            {
                // A duplicate code is reported to the user and not rethrown. modified and isnew
                // keep their values, so a new record stays new.
                Daten.VerweisManager.SendMessage_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Beim Speichern ist ein Fehler aufgetreten:\r\n\r\n") + WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Incoterm-Code '{0}' ist bereits vorhanden.", code), WindowsControlLibrary.Globalization.Sprachtools.S_Fehler, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            catch (System.Exception E)
            {
                // Every other error is rolled back and passed on to the caller.
                dbConn.Rollback_OBSOLETE();
                throw E;
            }
        }

        public void SetMehrsprachenText(WindowsControlLibrary.SpecialControls.MehrsprachenText MSPT)
        {
            // A text that is already linked is never replaced; MSPT is only taken when the field
            // is null.
            if (mehrsprachenText is null)
                mehrsprachenText = MSPT;
        }

        public void SetModified()
        {
            modified = true;
        }

        public override string ToString()
        {
            return Code;
        }

        public static bool ConfirmInDB(int ID)
        {
            // Uses the current global connection, not a user's, and is true as soon as any row
            // with this ID exists.
            return DatabaseLibrary.DbConnection.Current.getScalar("SELECT LieferbedingungID FROM lieferbedingung WHERE LieferbedingungID=" + ID.ToString()) is not null;
        }

        public static Lieferbedingung LadenFromMatchcode(WindowsControlLibrary.Benutzerverwaltung.User User, string Matchcode)
        {
            // gettext yields null when no row has this code, which leads to the exception below.
            string dbret = User.Datenbankverbindung.gettext("SELECT LieferbedingungID FROM lieferbedingung WHERE aCode=" + DatabaseLibrary.DbTools.ValueToDBValue(Matchcode));
            if (dbret is null)
            {
                throw new System.ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Lieferbedingung mit dem Incoterm-Code '{0}' konnte nicht gefunden werden.", Matchcode));
            }
            else
            {
                return new Lieferbedingung(User, System.Convert.ToInt32(dbret));
            }
        }

        public static Lieferbedingung LadenOderErstellen(WindowsControlLibrary.Benutzerverwaltung.User User, string Beschreibung)
        {
            // Matches the exact description or a code equal to the upper-cased literal. For
            // example, the input "cpt" finds a row whose code is 'CPT'.
            object ret = User.Datenbankverbindung.getScalar("SELECT LieferbedingungID FROM lieferbedingung WHERE aBeschreibung=" + DatabaseLibrary.DbTools.ValueToDBValue(Beschreibung) + " OR aCode=" + DatabaseLibrary.DbTools.ValueToDBValue(Beschreibung).ToUpper());
            if (ret is null)
            {
                var LB = new Lieferbedingung(User);
                // Only for "CPT" does the input also become the code; for any other input the code
                // stays empty.
                if (Beschreibung == "CPT")
                {
                    LB.Beschreibung = WindowsControlLibrary.Globalization.Sprachtools.Translate("Fracht bezahlt bis"); ;
                    LB.code = Beschreibung;
                }
                LB.Beschreibung = Beschreibung;
                // The new row is saved without a TexteID. The loading constructor will create and
                // link a text the next time it is loaded by ID.
                LB.mehrsprachenText = null;

                LB.Save();
                return LB;
            }
            else
            {
                return new Lieferbedingung(User, System.Convert.ToInt32(ret));
            }
        }
    }
}
