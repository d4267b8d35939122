/*
 * Represents one write-down or write-up entry of an asset, stored as a row of the AbZuschreibung
 * table. An instance is either created new for an Anlagengut or loaded by ID. Save then inserts or
 * updates the row inside a transaction, choosing by IsNew. Edits are guarded by a DataRowLocker:
 * QueryEditmode takes the row lock and reloads the row, and LeaveEditmode releases it. Loaded
 * entries pass their date through DatumsKorrektur, which moves a Sonderabschreibung to 31 December
 * of its year.
 */
using System;
using AnlagenBuchhaltung.AnlagenGüter;
using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Base.Helper;

namespace AnlagenBuchhaltung.AbZuschreibungen
{
    ///<summary>
    ///Diese Klasse bezieht sich auf die Abschreibung von Anlagengütern
    ///</summary>

    public class AbZuschreibung
    {
        /// <summary>
        /// Save reads anlagengut.ID for the AnlagegutID column, so this must be set before Save is
        /// called.
        /// </summary>
        private  Anlagengut anlagengut;

        private readonly User user;
        private DbConnection dbConn;

        /// <summary>
        /// Created lazily by the RowVersionInfo getter or once by Load. It stays null until one of
        /// those runs.
        /// </summary>
        private DataRowLocker rowVersionInfo;
        private bool deleted;

        /// <summary>
        /// Decides whether Save inserts or updates. While it is true, QueryEditmode refuses edit
        /// mode because no stored row exists to lock.
        /// </summary>
        private bool isnew;
        private bool modified;
        
        private AbZuschreibungsArt abZuschrArt;
       
        ///<summary>
        /// Legt eine neue Ab- oder Zuschreibung zu einem Anlagengut an
        ///</summary>
        ///<param name="Gut"> Anlagengut, zu dem die Ab- oder Zuschreibung gehört </param>
        public AbZuschreibung(Anlagengut Gut)
        {
            this.dbConn = DbConnection.Current;
            abZuschreibungID = 0;
            this.anlagengut = Gut;
            this.isnew = true;
            
            // The default booking date comes from the database connection's GetDate rather than
            // the local clock. DatumsKorrektur is not applied here because no AbZuschrArt is set
            // yet.
            ZephirDate dat = new ZephirDate(DatabaseLibrary.DbConnection.Current.GetDate());

            this.dateAbZuschr = dat;

        }
        public AbZuschreibung (int ID)
        {
            user = User.Current;
            this.dbConn = DbConnection.Current;

             
            // With ID 0 nothing is read and no locker is created. All fields keep their defaults
            // and isnew stays false.
            if (ID!= 0)
            {
                Load(ID);
                
            }
        }

        #region Properties

        /// <summary>
        /// Builds the locker on first access. It still returns null when CreateDataRowLocker does,
        /// that is, when there is no current user and the ID is 0.
        /// </summary>
        public DataRowLocker RowVersionInfo
        {
            get
            {
                if (rowVersionInfo == null)
                    rowVersionInfo = CreateDataRowLocker();
                return rowVersionInfo;
            }
        }

        public AbZuschreibungsArt AbZuschrArt
        {
            get { return abZuschrArt; }
            set { abZuschrArt = value; }
        }

        /// <summary>
        /// Read-only here, but the public field dateAbZuschr can be assigned directly, which skips
        /// DatumsKorrektur.
        /// </summary>
        public ZephirDate AbZuschrDate
        {
            get { return dateAbZuschr; }
        }

        public bool Deleted
        {
            get { return this.deleted; }
        }

        /// <summary>
        /// Reports false if no locker exists yet. This property does not create one, unlike
        /// RowVersionInfo.
        /// </summary>
        public bool Editiermodus
        {
            get { return this.rowVersionInfo != null && this.rowVersionInfo.Editiermodus; }
        }

        public bool IsNew
        {
            get { return isnew; }
            set { isnew = value; }
        }

        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }
        
        public decimal AbZuschrBetrag
        {
            get { return abZuschrBetrag; }
            set { abZuschrBetrag = value;}
        }

        public decimal AbZuschrSatz
        {
            get { return abZuschrSatz; }
            set { abZuschrSatz = value;}
        }
        public int ID
        {
            get { return abZuschreibungID; }
        }
        public string AbZuschrGrund
        {
            get { return aAbZuschrGrund; }
            set { aAbZuschrGrund = value;}
        }

        #endregion

        #region CreateDataRowLocker, CreateRowVersionInfo
        public DataRowLocker CreateDataRowLocker()
        {
            // The condition uses OR, so null comes back only when both the current user and the ID
            // are missing. A new record (ID 0) with a logged-in user gets a locker aimed at row 0.
            if (User.Current != null || this.abZuschreibungID != 0)
                return new DataRowLocker(User.Current, "AbZuschreibung", "AbZuschreibungID", this.abZuschreibungID);
            return null;
        }

        /// <summary>
        /// Builds the same locker as CreateDataRowLocker; Load uses this variant.
        /// </summary>
        public DataRowLocker CreateRowVersionInfo()
        {
            if (User.Current != null || this.abZuschreibungID != 0)
                return new DataRowLocker(User.Current, "AbZuschreibung", "AbZuschreibungID", this.abZuschreibungID);
            return null;
        }
        #endregion

        #region Methoden

        public void Delete()
        {
            // Its return value is ignored. Only a lock held by another user stops the delete,
            // through the ApplicationException that QueryEditmode throws before the try block.
            this.QueryEditmode();
            try
            {
                this.dbConn.nonquery("DELETE FROM AbZuschreibung WHERE AbZuschreibungID = " + this.ID.ToString(), new Parameter[] { });
                this.deleted = true;
            }
            catch (ApplicationException)
            {
                // Only an ApplicationException from nonquery is caught. It is replaced by a
                // translated message and Deleted stays false; other exception types pass through
                // unchanged.
                this.deleted = false;
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Ab- oder Zuschreibung kann nicht gelöscht werden", new object[] { }));
            }
        }

        public void LeaveEditmode()
        {
            // Goes through the property, so calling this before any locker exists first creates
            // one.
            this.RowVersionInfo.LeaveEditmode();
        }

        private void Load(int ID)
        {
            // With no connection the row is not read at all. Execution still falls through to the
            // locker creation below.
            if (this.dbConn != null)
            {
                string sql = string.Format("SELECT * FROM AbZuschreibung WHERE AbZuschreibungID = {0}", ID);
                using (IDataReaderEx reader = this.dbConn.getResultReaderEx(sql, new Parameter[]{}))
                {
                    // A missing row throws before any field is touched, so the object keeps its
                    // previous values.
                    if (!reader.Read())
                        throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Ab- oder Zuschreibung wurde nicht gefunden!", new object[] { }));
                    abZuschreibungID = ID;

                    // A NULL AnlagegutID becomes 0, so a new Anlagengut is built for ID 0.
                    anlagengut = new Anlagengut(reader.GetNullsafeInt("AnlagegutID", 0));
                    AbZuschrArt = AbZuschreibungsArt.GetByID(reader.GetInt32("AbZuschrArtID"));
                    aAbZuschrGrund = reader.GetString("aAbZuschrGrund");
                    abZuschrBetrag = reader.GetDecimal("fpBetrag");
                    abZuschrSatz = reader.GetDecimal("fpProzentsatz");

                    // AbZuschrArt must be assigned before this line because the correction depends
                    // on it. For example, a Sonderabschreibung stored with 15 June loads as 31
                    // December of the same year.
                    dateAbZuschr = DatumsKorrektur(AbZuschrArt, reader.GetZephirDate("dateAbZuschreibung"));

                }
            }

            // The locker is created once, even when dbConn is null and nothing was loaded; a
            // reload after QueryEditmode keeps the locker that holds the lock.
            if (this.rowVersionInfo == null)
                this.rowVersionInfo = CreateRowVersionInfo();
            }

        public bool QueryEditmode()
        {
            try
            {
                // Returns false without locking, because a new entry has no row in the table yet.
                if (IsNew)
                    return false;
                if (this.RowVersionInfo.QueryEditmode())
                {
                    // Reloading after the lock is granted makes edits start from the stored
                    // values. Load keeps the existing locker, which now holds the lock.
                    this.Load(ID);
                    return true;
                }
                else
                    return false;
            }
            catch (EditmodeFailedException eEx)
            {
                // A conflicting lock is turned into an ApplicationException that names the full
                // name of the user holding it.
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Ab- oder Zuschreibung kann nicht bearbeitet werden da sie bereits von {0} bearbeitet wird", new object[] { eEx.User.VollName }));
            }

        }

        public void Reject()
        {
            // Clears both flags without restoring field values. IsNew becomes false, so a later
            // Save updates instead of inserting.
            this.modified = false;
            this.isnew = false;
        }

        public void Save()
        {
            if (this.dbConn == null)
                this.dbConn = DbConnection.Current;
            try
            {
                // The insert or update and the commit form one transaction. Any failure rolls back
                // before the error is rethrown.
                this.dbConn.BeginTransaction_OBSOLETE();
                if (this.IsNew)
                {
                    // The ID returned by the insert replaces 0, so later Delete, Load and update
                    // calls target the new row.
                    this.abZuschreibungID = this.dbConn.InsertValues_ID("AbZuschreibung", new Parameter[]{
                                               new Parameter("AnlagegutID", DbConnection.NullsafeInt(this.anlagengut.ID)),
                                               new Parameter("AbZuschrArtID", this.AbZuschrArt),
                                               new Parameter("fpBetrag", this.abZuschrBetrag),
                                               new Parameter("fpProzentsatz", this.abZuschrSatz),
                                               new Parameter("dateAbZuschreibung", this.dateAbZuschr),
                                               new Parameter("aAbZuschrGrund", this.aAbZuschrGrund)
                                           });

                }
                else
                    this.dbConn.UpdateValues("AbZuschreibung",
                                               "AbZuschreibungID ="+ this.ID.ToString(),
                                            new Parameter[]{
                                               new Parameter("AnlagegutID", DbConnection.NullsafeInt(this.anlagengut.ID)),
                                               new Parameter("AbZuschrArtID", this.AbZuschrArt),
                                               new Parameter("fpBetrag", this.abZuschrBetrag),
                                               new Parameter("fpProzentsatz", this.abZuschrSatz),
                                               new Parameter("dateAbZuschreibung", this.dateAbZuschr),
                                               new Parameter("aAbZuschrGrund", this.aAbZuschrGrund)
                                           });
                
                this.dbConn.Commit_OBSOLETE();
                // The flags are cleared only after the commit succeeds, so a failed save leaves
                // IsNew and Modified as they were.
                this.isnew = false;
                this.modified = false;
                
            }
            catch(Exception ex)
            {
                this.dbConn.Rollback_OBSOLETE();
                // The original exception is replaced by an ApplicationException that carries only
                // its message.
                throw new ApplicationException(ex.Message);
            }
        }

        public void SetModified()
        {
            this.modified = true;
        }

        #endregion
        
        /// <summary>
        /// falls es sich bei der Art der Abschreibung, um eine Sonderabschreibung handelt, wird geprüft, ob
        /// das Abschreibungsdatum das letzte des Jahres ist. falls dem so ist, wird nichts verändert. Sollte es nicht
        /// der Fall sein wird das Datum auf das letzte des Jahres geändert
        ///</summary>
        ///<param name="Art">Abschreibungsart</param>
        ///<param name="ZpDate">Datum der Abschreibung</param>
        ///<returns>ZephirDate: Datum der Abschreibung</returns>
        public static ZephirDate DatumsKorrektur(AbZuschreibungsArt Art, ZephirDate ZpDate)
        {
           // A null date and every type other than Sonderabschreibung pass through unchanged. Art
           // is compared with == against the static Sonderabschreibung field.
           if (Art == AbZuschreibungsArt.Sonderabschreibung && ZpDate != null)
           {
               // Only 31 December keeps the original value. For example, 30 December or 31 March
               // both become 31 December of the same year.
               if (ZpDate.Datum.Month != 12 || ZpDate.Datum.Day != 31)
               {
                   // The replacement is built from year, month and day only, so any time of day on
                   // the original is dropped.
                   ZpDate = new ZephirDate(new DateTime(ZpDate.Datum.Year, 12, 31));
               }
           }
           return ZpDate;
        }

        public static readonly char[] Separators = {'\\', '/', '.'};

        private decimal abZuschrBetrag;
        private decimal abZuschrSatz;
        private int abZuschreibungID;
        private string aAbZuschrGrund = "";

       
        /// <summary>
        /// Public and writable, so callers can set the date without going through DatumsKorrektur.
        /// </summary>
        public ZephirDate dateAbZuschr;
       
    }

   
    }
