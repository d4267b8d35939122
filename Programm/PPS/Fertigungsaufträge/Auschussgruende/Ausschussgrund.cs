/*
 * Maps one row of the ausschussgrund table to an editable record. The constructors either start a
 * new unsaved record, copy another record and save it at once, or read the columns for a given ID.
 * Save writes the code, description and text, plus the IDs of two multilingual texts, inside a
 * transaction: it inserts on the first save and updates afterwards. Delete removes the row
 * together with the record's own multilingual text. Static helpers check for an ID, load by code,
 * or load by description or code and create a record when none exists.
 */
using System;
using System.Windows.Forms;

using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using DatabaseLibrary.Base;


namespace PPS.Fertigungsaufträge.Auschussgruende
{
    public class Ausschussgrund : IDatensatz, IDatabaseRow
    {
        [ZephirNonSerialisable]
        public DbConnection dbConn;
        [ZephirNonSerialisable]
        public User user;
        /// <summary>
        /// The new-record constructor sets this, Delete deletes it, and SetMehrsprachenText fills
        /// it only while it is null; Save never writes its ID to the row.
        /// </summary>
        MehrsprachenText mehrsprachenText;
        MehrsprachenText ausschussgrundBezSprachvarianten;

        bool deleted;
        bool isnew;
        public bool modified;

        int ausschussgrundID;

        int SpVarTexteID;
        public bool Deleted { get { return deleted; } }
        public bool IsNew { get { return isnew; } set { isnew = value; } }

        public const string defaultSprache = "Deutsch";

        public int sprachID
        {
            get
            {
                return SpVarTexteID;
            }
        }

        public int ID { get { return AusschussgrundID; } }

        string aBezAG = "";
        string code = "";
        /// <summary>
        /// The load constructor reads aText. For a new record Save writes this value unless
        /// ATextAG was set beforehand.
        /// </summary>
        string aTextAG = "first time";

        MehrsprachenText sprachenAG;
        int sprachenAGID;

        MehrsprachenText sprachenAGText;
        int sprachenAGTextID;

        bool bearbEindeutigkeit;


        public bool bearbeitEindeutigkeit
        {
            get
            {
                return bearbEindeutigkeit;
            }
            set
            {
                bearbEindeutigkeit = value;
            }
        }

        public bool Modified { get { return modified; } }

        public int AusschussgrundID { get { return ausschussgrundID; } set { ausschussgrundID = value; } }

        public string Bezeichnung { get { return aBezAG; } set { aBezAG = value; } }
        public string ATextAG
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return aTextAG;
            }
            set
            {
                aTextAG = value;
            }
        }
        public string Code { get { return code; } set { code = value; } }

        public MehrsprachenText MehrsprachenText
        {
            get
            {
                return mehrsprachenText;
            }
        }

        public MehrsprachenText ASCGrundBezeichnungSprachvarianten
        {
            get
            {
                // Creates the text from SpVarTexteID on first read and caches it; while that ID is
                // 0 it returns whatever was assigned, possibly null.
                if (ausschussgrundBezSprachvarianten == null && SpVarTexteID != 0)
                    return ausschussgrundBezSprachvarianten = new MehrsprachenText(SpVarTexteID);
                else
                    return ausschussgrundBezSprachvarianten;
            }
            set { ausschussgrundBezSprachvarianten = value; }
        }
        public MehrsprachenText SprachenAG
        {
            get
            {
                // Loads the text on first access only when sprachenAGID passes
                // DatensatzToolkit.IsValidID; Save goes through this getter, so with no text and
                // no valid ID no TexteID column is written.
                if (sprachenAG == null && DatensatzToolkit.IsValidID(sprachenAGID))
                    sprachenAG = new MehrsprachenText(sprachenAGID);
                return sprachenAG;
            }
            set
            {
                sprachenAG = value;
            }
        }

        public int SprachenAGID
        {
            get
            {
                return sprachenAGID;
            }
            set
            {
                sprachenAGID = value;
            }
        }

        public MehrsprachenText SprachenAGText
        {
            get
            {
                if (sprachenAGText == null && DatensatzToolkit.IsValidID(sprachenAGTextID))
                    sprachenAGText = new MehrsprachenText(sprachenAGTextID);
                return sprachenAGText;
            }
            set
            {
                sprachenAGText = value;
            }
        }


        /// <summary>
        /// Konstruktor zum Anlegen eines neuen Ausschussgrunds.
        /// </summary>
        /// <param name="User">Der Benutzer.</param>
        public Ausschussgrund(User User)
        {
            user = User;
            dbConn = user.Datenbankverbindung;

            // Every new record starts with its own multilingual text, which Delete later removes;
            // LadenOderErstellen detaches it again before saving.
            mehrsprachenText = new MehrsprachenText(true);
            isnew = true;
        }

        /// <summary>
        /// Copies only Code and Bezeichnung, not aText or the text IDs, then saves immediately, so
        /// the copy is inserted as a new row straight away.
        /// </summary>
        public Ausschussgrund(Ausschussgrund AktAG)
            : this(AktAG.user)
        {
            Code = AktAG.Code;
            Bezeichnung = AktAG.aBezAG;

            Save();
        }

        public Ausschussgrund(User User, int AktAGID)
        {
            user = User;
            dbConn = user.Datenbankverbindung;
            AusschussgrundID = AktAGID;
            string query = "SELECT * FROM ausschussgrund WHERE AusschussgrundID=" + AusschussgrundID;
            using (DataReaderEx reader = dbConn.getResultReaderEx(query))
            {
                // If no row matches, all fields keep their defaults and isnew stays false, so a
                // later Save sends an UPDATE for the requested ID.
                if (reader.Read())
                {
                    Code = reader.GetNullsafeString("aCode");
                    Bezeichnung = reader.GetNullsafeString("aBez");
                    ATextAG = reader.GetNullsafeString("aText");

                    // A NULL column yields 0, which the branches below treat as having no stored
                    // text.
                    sprachenAGID = reader.GetNullsafeInt("TexteID", 0);
                    sprachenAGTextID = reader.GetNullsafeInt("spAGTexteID", 0);

                    // In both branches sprachenAG is saved right here during loading, while the
                    // text for spAGTexteID is only created and waits for Save.
                    sprachenAG = (sprachenAGID == 0 ? new MehrsprachenText(true) : SprachenAG);
                    sprachenAG.Save();

                    sprachenAGText = (sprachenAGTextID == 0 ? new MehrsprachenText(true) : SprachenAGText);

                    reader.Close();
                }
                else
                {
                    reader.Close();
                }
            }
        }


        /// <summary>
        /// Speichert den Datensatz in der Datenbank.
        /// </summary>
        public void Save()
        {
            try
            {
                // All writes, including the two text saves, run in one transaction that both catch
                // blocks roll back.
                dbConn.BeginTransaction_OBSOLETE();
                ParameterArray parameters = new ParameterArray
                {
                    new Parameter("aCode", Code),
                    new Parameter("aBez", Bezeichnung),
                    new Parameter("aText", aTextAG)
                };

                // The TexteID value is read from the field before SprachenAG.Save runs, whereas
                // below the text is saved first and its ID read afterwards.
                if (SprachenAG != null)
                {
                    parameters.Add(new Parameter("TexteID", DbConnection.NullsafeInt(sprachenAG.ID)));


                    SprachenAG.Save();
                }
                if (SprachenAGText != null)
                {
                    SprachenAGText.Save();
                    parameters.Add(new Parameter("spAGTexteID", DbConnection.NullsafeInt(sprachenAGText.ID)));

                }
                // The first save inserts the row and stores the generated key, so every later save
                // updates the row by AusschussgrundID instead.
                if (isnew)
                {
                    AusschussgrundID = dbConn.InsertValues_ID("ausschussgrund", parameters);
                    isnew = false;
                }
                else
                {
                    dbConn.UpdateValues("ausschussgrund", "AusschussgrundID=" + AusschussgrundID, parameters);
                }

                dbConn.Commit_OBSOLETE();

                // Cleared only after a successful commit, so a failed save leaves the record
                // marked as modified.
                modified = false;
            }
            catch (ZephirDuplicateEntryException ex)
            {
                // A duplicate entry is reported, rolled back and shown to the user with the
                // current code, but not rethrown; isnew and modified keep their values, so the
                // caller can correct the code and save again.
                ex.SendException();

                // Rollback
                dbConn.Rollback_OBSOLETE();

                VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Beim Speichern ist ein Fehler aufgetreten:\r\n\r\n") + Sprachtools.Translate("Der Incoterm-Code '{0}' ist bereits vorhanden.", new object[] { code }), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                // Rollback
                dbConn.Rollback_OBSOLETE();

                // Any other failure is rethrown to the caller after the rollback.
                throw ex;
            }
        }


        /// <summary>
        /// Löscht den Datensatz in der Datenbank. Dabei werden andere Tabellen ebenfalls gesäubert.
        /// </summary>
        public void Delete()
        {
            try
            {
                dbConn.BeginTransaction_OBSOLETE();
                // Only this record's own mehrsprachenText is deleted with the row; SprachenAG and
                // SprachenAGText are left in place.
                dbConn.nonquery("DELETE FROM ausschussgrund WHERE AusschussgrundID=" + AusschussgrundID);
                MehrsprachenText?.Delete();

                dbConn.Commit_OBSOLETE();

                // Both flags change only once the commit has succeeded.
                deleted = true;
                modified = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                throw ex;
            }
        }


        public void SetModified()
        {
            modified = true;
        }

        public override string ToString()
        {
            return Code;
        }


        public void Discard()
        {
            // A record still marked new goes through Delete, including its own text; a saved
            // record only loses the modified flag and keeps its edited field values.
            if (isnew)
            {
                Delete();
            }
            modified = false;
        }

        public void SetMehrsprachenText(MehrsprachenText MSPT)
        {
            // Assigns only when no text is attached, as after the load constructor, which never
            // sets one; later calls are ignored.
            if (mehrsprachenText == null)
            {
                mehrsprachenText = MSPT;
            }
        }

        public static bool ConfirmInDB(int ID)
        {
            // Uses DbConnection.Current rather than a user's connection; returns true exactly when
            // the lookup yields a non-null value.
            object gefundeneID = DbConnection.Current.getScalar("SELECT AusschussgrundID FROM ausschussgrund WHERE AusschussgrundID=" + ID);

            if (gefundeneID != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Lädt einen Ausschussgrund anhand des Matchcodes aus der Datenbank
        /// </summary>
        /// <param name="User">Der Benutzer.</param>
        /// <param name="Matchcode">Der Matchcode, nach dem gesucht wird.</param>
        public static Ausschussgrund LadenFromMatchcode(User User, string Matchcode)
        {
            string check = User.Datenbankverbindung.gettext("SELECT AusschussgrundID FROM ausschussgrund WHERE aCode=" + DbTools.ValueToDBValue(Matchcode));

            // A null result means no row has that code, which is turned into an
            // ApplicationException with a translated message.
            if (check == null)
            {
                throw new ApplicationException(Sprachtools.Translate("Die Auschussgrund mit dem Incoterm-Code '{0}' konnte nicht gefunden werden.", new object[] { Matchcode }));
            }

            return new Ausschussgrund(User, Convert.ToInt32(check));
        }

        public static Ausschussgrund LadenOderErstellen(User User, string aBezAG)
        {
            // Matches either the description as given or the code against the upper-cased quoted
            // value, e.g. input "cpt" finds aBez='cpt' or aCode='CPT'.
            object check = User.Datenbankverbindung.getScalar("SELECT AusschussgrundID FROM ausschussgrund WHERE aBez=" + DbTools.ValueToDBValue(aBezAG)
                + " OR aCode=" + DbTools.ValueToDBValue(aBezAG).ToUpper());

            if (check == null)
            {
                // Erstellen
                Ausschussgrund AktAG = new Ausschussgrund(User);
                // For "CPT" the code is set to "CPT", but the translated description is
                // overwritten on the next line, so Bezeichnung also ends up as "CPT"; any other
                // input leaves the code empty.
                if (aBezAG == "CPT")
                {
                    AktAG.Bezeichnung = Sprachtools.Translate("Fracht bezahlt bis");
                    AktAG.code = aBezAG;
                }
                AktAG.Bezeichnung = aBezAG;

                // Detaching the text means Delete later finds no multilingual text of this record
                // to remove.
                AktAG.mehrsprachenText = null;

                AktAG.Save();
                return AktAG;
            }
            else
            {
                return new Ausschussgrund(User, Convert.ToInt32(check));
            }
        }
    }
}
