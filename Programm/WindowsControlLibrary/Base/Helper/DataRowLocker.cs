/*
 * Tracks and claims edit locks on database rows by packing the editing connection's ID and a row
 * version into one 64-bit VersionHash column. DataRowLocker reads that column and claims the row
 * in QueryEditmode by writing its own connection ID into it. Modify raises the version, and
 * LeaveEditmode releases the row by writing connection 0; CheckEditmode and VersionChanged compare
 * the stored column with the cached state. DataRowLocker2 adds a Token, kept in an optional Token
 * column, that must match before the lock can be released or re-entered. MRL_Base locks a set of
 * row IDs at once by inserting a request row into a lock table and polling it until no earlier or
 * locked request overlaps those IDs.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using Daten;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Base.Helper
{
    /// <summary>
    /// Keeps a cached copy of one row's VersionHash (split into verbID and version) plus local
    /// edit-mode flags; every database write of the hash goes through CommitChanges, so the flags
    /// decide which connection ID is written.
    /// </summary>
    public class DataRowLocker
    {
        private User user;
        protected User editUser;
        /// <summary>
        /// The version occupies bits 24 to 54 of VersionHash; the low 24 bits and bits 56 to 62
        /// hold the connection ID.
        /// </summary>
        public static readonly byte VersionMaskShift = 24;
        protected bool editiermodus;
        protected bool tempEditiermodus;
        protected bool tokenSpalte;
        public bool use_with_TryQueryEditmode;
        /// <summary>
        /// Same 31-bit version mask as usVersionMask but already shifted into place, so
        /// ReadVersion_DB can mask the raw column in SQL before shifting down.
        /// </summary>
        public static readonly ulong VersionMask = 2147483647UL << VersionMaskShift;
        public static readonly uint usVersionMask = (uint.MaxValue >> 1);
        /// <summary>
        /// Evaluates to "&gt;&gt;24)&amp;0x7FFFFFFF", the tail of an SQL expression that extracts
        /// the version from VersionHash.
        /// </summary>
        public static readonly string Term1 = ">>" + VersionMaskShift.ToString() + ")&0x" + usVersionMask.ToString("X8");
        /// <summary>
        /// Guards the static counter behind UniqueID so concurrently created lockers get distinct
        /// numbers.
        /// </summary>
        private static object _lock_ = new object();
        /// <summary>
        /// Resolves through the user captured in the constructor, so every query runs on that
        /// user's connection.
        /// </summary>
        protected DbConnection dbConn
        {
            get
            {
                return this.user.Datenbankverbindung;
            }
        }
        public User EditUser
        {
            get
            {
                return this.editUser;
            }
        }
        /// <summary>
        /// True while the row is held for real or only temporarily; methods that must not act twice
        /// check both flags.
        /// </summary>
        public bool Editiermodus
        {
            [DebuggerStepThrough]
            get
            {
                return this.editiermodus || this.tempEditiermodus;
            }
        }

        public bool RealEditiermodus
        {
            [DebuggerStepThrough]
            get
            {
                return this.editiermodus;
            }
            set
            {
                this.editiermodus = value;
            }
        }

        public bool TempEditiermodus
        {
            [DebuggerStepThrough]
            get
            {
                return this.tempEditiermodus;
            }
        }

        /// <summary>
        /// Performs a database read on every access and compares only the version bits, not the
        /// connection ID.
        /// </summary>
        public bool VersionChanged
        {
            get
            {
                return this.version != this.ReadVersion_DB();
            }
        }

        public bool VersionVerändert
        {
            get
            {
                return this.version != this.ReadVersion_DB();
            }
        }

        public int Version
        {
            [DebuggerStepThrough]
            get
            {
                return this.version;
            }
        }

        /// <summary>
        /// Getter packs the hash: while in real edit mode it stamps the current user's connection,
        /// otherwise the cached verbID. Example: connection 0x01000005 and version 3 give
        /// 0x0100000000000000 + 0x5 + (3 &lt;&lt; 24) = 0x0100000003000005. The setter reverses
        /// this, so reading a hash from the row refreshes verbID and version together.
        /// </summary>
        public ulong VersionHash
        {
            get
            {
                ulong result = 0L;
                if (this.editiermodus)
                {
                    int verbindungsID = User.Current.VerbindungsID;
                    result |= (ulong)(((long)(verbindungsID & 2130706432) << 32) + (verbindungsID & 16777215));
                }
                else
                {
                    result |= (ulong)(((long)(this.verbID & 2130706432) << 32) + (this.verbID & 16777215));
                }
                result |= ((ulong)this.version & DataRowLocker.usVersionMask) << DataRowLocker.VersionMaskShift;
                return result;
            }
            set
            {
                // Moves bits 56 to 62 back down to 24 to 30 and keeps the low 24 bits, rebuilding
                // the connection ID that the getter split apart.
                this.verbID = (int)((value >> 32 & 2130706432UL) | (value & 16777215UL));
                this.version = (int)((value >> DataRowLocker.VersionMaskShift & DataRowLocker.usVersionMask));
            }
        }
        /// <summary>
        /// Incremented under _lock_ in the constructor; the first locker gets 1.
        /// </summary>
        private static int _id_;

        protected int ID;

        public readonly int UniqueID;

        protected int verbID, version;

        protected string IDRow, Table;

        /// <summary>
        /// Every public constructor chains here first, so user is set before dbConn is used to read
        /// the row.
        /// </summary>
        private DataRowLocker(string Table, string IDrow, int ID)
        {
            lock (DataRowLocker._lock_)
            {
                this.UniqueID = ++DataRowLocker._id_;
            }
            this.user = User.Current;
            this.Table = Table;
            this.IDRow = IDrow;
            this.ID = ID;
        }

        /// <summary>
        /// Loads the current VersionHash of the row so verbID and version reflect who holds it now;
        /// a missing row throws ZephirRecordNotFoundException.
        /// </summary>
        public DataRowLocker(User a, string Table, string IDrow, int ID) : this(Table, IDrow, ID)
        {
            object scalar = this.dbConn.Datenbankverbindung.getScalar(string.Format("SELECT VersionHash FROM {0} WHERE {1}={2}", Table, IDrow, ID));
            ulong versionHash;
            if (scalar != null)
            {
                versionHash = Convert.ToUInt64(scalar);
            }
            else
            {
                throw new ZephirRecordNotFoundException();
            }
            this.VersionHash = versionHash;
        }

        /// <summary>
        /// Takes the hash from the caller instead of querying, for rows whose VersionHash has
        /// already been read.
        /// </summary>
        public DataRowLocker(User a, string Table, string IDrow, int ID, ulong VersionHash) : this(Table, IDrow, ID)
        {
            this.VersionHash = VersionHash;
        }

        /// <summary>
        /// Releases a held lock when the object is collected; any exception is swallowed because
        /// nothing can handle it at that point.
        /// </summary>
        ~DataRowLocker()
        {
            try
            {
                this.LeaveEditmode();
            }
            catch
            {
            }
        }

        public sbyte CheckEditmode()
        {
            return this.CheckEditmode(this.ID);
        }

        /// <summary>
        /// Resolves the connection stored in the row's hash to its user with the same bit masks as
        /// the VersionHash setter, ignoring connections that have logged out. Returns 1 if that
        /// user is this locker's user, -1 if another user who is still logged in, and 0 if nobody
        /// or only a logged-out user holds it.
        /// </summary>
        public sbyte CheckEditmode(int DatensatzID)
        {
            object scalar = this.dbConn.getScalar("SELECT UserID FROM dbverbindungen\n WHERE ConnID=(SELECT (((VersionHash>>32)&0x7F000000)|(VersionHash&0xFFFFFF)) FROM " + this.Table + " WHERE " + this.IDRow + "=" + DatensatzID.ToString() + ")\n AND dateLogout IS NULL LIMIT 1");
            sbyte result;
            if (scalar != null)
            {
                int tmpUserID = Convert.ToInt32(scalar);
                // Reuses the cached editUser unless the holder changed, avoiding a new User lookup
                // on every check.
                if (this.editUser == null || (this.editUser != null && this.editUser.ID != tmpUserID))
                {
                    this.editUser = new User(tmpUserID, false);
                }
                if (tmpUserID == this.user.ID)
                {
                    result = 1;
                }
                else if (this.editUser.Eingeloggt)
                {
                    result = -1;
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Writes the packed hash back; with editiermodus set this stamps the current connection
        /// (claiming the row), otherwise verbID, which LeaveEditmode sets to 0 before calling.
        /// </summary>
        protected virtual void CommitChanges()
        {
            this.dbConn.nonquery(string.Format("UPDATE {0} SET VersionHash={1} WHERE {2}={3}", new object[]
            {
                this.Table,
                this.VersionHash,
                this.IDRow,
                this.ID
            }));
        }

        /// <summary>
        /// Unlike LeaveEditmode this also runs when only editUser or verbID are set, and always
        /// writes the hash, so the row shows connection 0 even if the local flags were already
        /// cleared.
        /// </summary>
        public void ForceLeaveEditmode_DIRTY_()
        {
            if (this.editiermodus || this.tempEditiermodus || this.editUser != null || this.verbID != 0)
            {
                Trace.WriteLine(string.Format("FORCE_LEAVE_EM {0}", this.ID), "#DRL#");
                this.editUser = null;
                this.verbID = 0;
                this.editiermodus = false;
                this.tempEditiermodus = false;
                this.CommitChanges();
            }
        }

        /// <summary>
        /// Temporary edit mode is cleared only locally; the database is written only when the real
        /// edit mode ends, because only that mode stamped the row.
        /// </summary>
        public virtual void LeaveEditmode()
        {
            if (this.editiermodus || this.tempEditiermodus)
            {
                this.editUser = null;
                this.verbID = 0;
                this.tempEditiermodus = false;
                if (this.editiermodus)
                {
                    this.editiermodus = false;
                    this.CommitChanges();
                }
            }
        }

        public void Modifiziere()
        {
            this.Modify(true);
        }

        /// <summary>
        /// Requires edit mode (real or temporary) and otherwise notifies and throws. Passing false
        /// only raises the cached version, leaving the write to a later CommitChanges or to SQL
        /// built with SetVersionSQL.
        /// </summary>
        public void Modify(bool CommitChanges = true)
        {
            if (!this.editiermodus && !this.tempEditiermodus)
            {
                VerweisManager.SendeNachricht("Der Datensatz war nicht im Editiermodus.");
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Der Datensatz war nicht im Editiermodus."));
            }
            this.version++;
            if (CommitChanges)
            {
                this.CommitChanges();
            }
        }

        /// <summary>
        /// Raises the version and leaves; in temporary edit mode LeaveEditmode writes nothing, so
        /// the raised version stays local.
        /// </summary>
        public void Modify_and_LeaveEditmode()
        {
            if (this.editiermodus || this.tempEditiermodus)
            {
                this.version++;
                this.LeaveEditmode();
            }
        }

        public virtual bool QueryEditmode()
        {
            return this.QueryEditmode(null);
        }

        /// <summary>
        /// Claims the row for this locker and returns true if the row's version is newer than the
        /// cached one, meaning another party changed it since it was loaded. Returns false without
        /// touching the database if already in edit mode, except a DataRowLocker2 whose Token
        /// differs goes on to try again. On any failure the cached hash, token and flags are
        /// restored and the exception is rethrown.
        /// </summary>
        public virtual bool QueryEditmode(Token Token)
        {
            Transaction tx = null;
            bool prevReadonly = false;
            bool oldEM = this.editiermodus, oldTEM = this.tempEditiermodus;
            ulong oldVersionHash = this.VersionHash;
            try
            {
                DataRowLocker2 drl2 = this as DataRowLocker2;
                // Runs at most once: it either breaks out for a foreign Token or returns false.
                while (this.editiermodus || this.tempEditiermodus)
                {
                    if (drl2 != null && !drl2.TokenEqual(Token))
                    {
                        break;
                    }
                    return false;
                }
                // Keeps the cached version so it can be compared with the stored one after the
                // hash is reloaded.
                int tmpVersion = this.version;
                // Inside a nested transaction the row claim is isolated so it can be rolled back
                // on its own in the catch block.
                if (!this.use_with_TryQueryEditmode && this.dbConn.TransactionLevel > 1)
                {
                    tx = Transaction.Isolate(this.dbConn);
                }
                System.Collections.IList results = null;
                // Try mode reads without a row lock under READ UNCOMMITTED and relies on the
                // conditional UPDATE below; prevReadonly makes the finally block restore
                // REPEATABLE READ if the read throws.
                if (this.use_with_TryQueryEditmode)
                {
                    prevReadonly = true;
                    this.dbConn.Datenbankverbindung.nonquery("SET SESSION TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
                    results = this.dbConn.Datenbankverbindung.getSingleRow_Raw("SELECT VersionHash" + (tokenSpalte ? ",Token" : "") + " FROM " + Table + " WHERE " + IDRow + "=" + ID);
                    this.dbConn.nonquery("SET SESSION TRANSACTION ISOLATION LEVEL REPEATABLE READ");
                    prevReadonly = false;
                }
                else
                {
                    // Normal mode locks the row with FOR UPDATE so nobody else can claim it until
                    // the transaction ends.
                    results = this.dbConn.Datenbankverbindung.getSingleRow_Raw(string.Format("SELECT VersionHash{0} FROM {1} WHERE {2}={3} FOR UPDATE", new object[]
                {
            (tokenSpalte) ? ",Token" : "",
                Table,
                IDRow,
                ID
                }));
                }
                if (results == null || results.Count == 0)
                {
                    throw new ZephirRecordNotFoundException();
                }
                Trace.WriteLine("VerHash=" + results[0]?.ToString());
                ulong verh = Convert.ToUInt64(results[0]);
                // Overwrites verbID and version with the stored values; from here on verbID is the
                // connection currently holding the row, or 0 if free.
                this.VersionHash = verh;
                int tok = 0;
                if (tokenSpalte && results.Count > 1)
                {
                    tok = Convert.ToInt32(results[1]);
                }
                if (this.verbID != 0)
                {
                    // The row is already stamped with this very connection: it is refused unless a
                    // DataRowLocker2 presents the same Token and CheckEditmode does not report
                    // this user as holder.
                    if (this.verbID == this.user.VerbindungsID)
                    {
                        if (drl2 == null || !drl2.TokenEqual_NotNull(Token) || this.CheckEditmode() == 1)
                        {
                            throw new EditmodeFailedException(this.user);
                        }
                    }
                    // A holder whose connection has logged out or whose user is not logged in is
                    // treated as stale and the row is taken over.
                    object scalar = this.dbConn.getScalar("SELECT UserID FROM dbverbindungen WHERE dateLogout IS NULL AND ConnID=" + this.verbID.ToString());
                    if (scalar != null)
                    {
                        this.editUser = new User(Convert.ToInt32(scalar), false);
                        if (this.editUser.Eingeloggt)
                        {
                            throw new EditmodeFailedException(this.editUser);
                        }
                    }
                }
                bool versionAltererDatensatz = false;
                // A stored version lower than the cached one cannot come from normal edits, so the
                // claim is aborted.
                if (this.version < tmpVersion)
                {
                    throw new Exception(Sprachtools.Translate(@"Interner Anwendungsfehler: Datarow Versionskonflikt."));
                }
                if (this.version > tmpVersion)
                {
                    versionAltererDatensatz = true;
                }
                this.editUser = this.user;
                // Records the new Token before writing so DataRowLocker2.CommitChanges stores it
                // with the hash, and ResetToken_Internal can undo it.
                this.SetToken_Internal(Token);
                if (this.use_with_TryQueryEditmode)
                {
                    this.editiermodus = true;
                    // Optimistic claim: the update only matches if VersionHash still equals the
                    // value just read, so a concurrent claim makes it affect 0 rows and fail.
                    if (this.dbConn.nonquery(string.Format("UPDATE {0}", Table) + string.Format(" SET VersionHash={0}", VersionHash) + string.Format(" WHERE {0}={1} AND VersionHash={2}", IDRow, ID, verh)) == 0)
                    {
                        this.editiermodus = false;
                        throw new EditmodeFailedException(this.editUser);
                    }
                }
                else
                {
                    this.editiermodus = true;
                    this.CommitChanges();
                }
                return versionAltererDatensatz;
            }
            catch (Exception)
            {
                this.VersionHash = oldVersionHash;
                this.ResetToken_Internal();
                this.editiermodus = oldEM;
                this.tempEditiermodus = oldTEM;
                if (tx != null)
                {
                    tx.Rollback();
                }
                throw;
            }
            finally
            {
                if (tx != null)
                {
                    tx.Dispose();
                }
                if (prevReadonly)
                {
                    this.dbConn.nonquery("SET SESSION TRANSACTION ISOLATION LEVEL REPEATABLE READ");
                }
            }
        }

        /// <summary>
        /// Masks the version bits and shifts them down in SQL, so only the version is compared; a
        /// missing row throws ZephirRecordNotFoundException.
        /// </summary>
        public int ReadVersion_DB()
        {
            return Convert.ToInt32(this.dbConn.Datenbankverbindung.getScalar(string.Format("SELECT (VersionHash & 0x{0:X16})>>{1} AS Version", DataRowLocker.VersionMask, DataRowLocker.VersionMaskShift) + string.Format(" FROM {0} WHERE {1}={2}", this.Table, this.IDRow, this.ID)) ?? throw new ZephirRecordNotFoundException());
        }

        /// <summary>
        /// Hook for subclasses to undo a Token set during a failed QueryEditmode; the base class
        /// keeps no Token.
        /// </summary>
        protected virtual void ResetToken_Internal()
        {
        }

        public void SetTempEditiermodus(bool Value)
        {
            this.SetTempEditiermodus(Value, -1);
        }

        /// <summary>
        /// Version is applied only when the flag actually changes; -1 means keep the cached
        /// version.
        /// </summary>
        public void SetTempEditiermodus(bool Value, int Version)
        {
            if (this.tempEditiermodus != Value)
            {
                this.tempEditiermodus = Value;
                if (Version != -1)
                {
                    this.version = Version;
                }
            }
        }

        /// <summary>
        /// Hook called by QueryEditmode just before the claim is written.
        /// </summary>
        protected virtual void SetToken_Internal(Token Token)
        {
        }

        /// <summary>
        /// Builds a SET clause that clears bits 24 to 54 and adds the version shifted by 24,
        /// leaving the connection bits untouched, so the version can be written inside a caller's
        /// own UPDATE.
        /// </summary>
        public string SetVersionSQL()
        {
            return string.Format("VersionHash=(VersionHash & 0xFF80000000FFFFFF)+({0} << 24)", this.version);
        }

        public static string SetVersionSQL(int Version)
        {
            return string.Format("VersionHash=(VersionHash & 0xFF80000000FFFFFF)+({0} << 24)", Version);
        }
    }
    /// <summary>
    /// Adds a Token that identifies which caller holds the lock; the Token number is written to the
    /// row if its table has a Token column.
    /// </summary>
    public class DataRowLocker2 : DataRowLocker
    {
        /// <summary>
        /// Caches per table name whether a Token column exists, shared by all instances.
        /// </summary>
        private static Dictionary<string, bool> tables = new Dictionary<string, bool>();

        /// <summary>
        /// _token is the current owner, _oldToken the one to restore if QueryEditmode fails,
        /// _savedToken the one last written to the database.
        /// </summary>
        private Token _token, _oldToken, _savedToken;
        public DataRowLocker2(User TmpUser, string Table, string IDrow, int ID) : base(TmpUser, Table, IDrow, ID)
        {
            this.CheckTokenSpalte();
        }

        public DataRowLocker2(User TmpUser, string Table, string IDrow, int ID, Token Token) : base(TmpUser, Table, IDrow, ID)
        {
            this._token = Token;
            this.CheckTokenSpalte();
        }

        public DataRowLocker2(User TmpUser, string Table, string IDrow, int ID, ulong VersionHash, Token Token) : base(TmpUser, Table, IDrow, ID, VersionHash)
        {
            this._token = Token;
            this.CheckTokenSpalte();
        }
        public Token SavedToken
        {
            get
            {
                return this._savedToken;
            }
        }
        public Token Token
        {
            get
            {
                return this._token;
            }
            set
            {
                this._token = value;
            }
        }

        public int DatensatzID
        {
            get
            {
                return this.ID;
            }
        }

        /// <summary>
        /// Probes the table only on the first use of a table name; WHERE FALSE returns no rows but
        /// exposes the column list.
        /// </summary>
        private void CheckTokenSpalte()
        {
            if (!DataRowLocker2.tables.TryGetValue(this.Table, out this.tokenSpalte))
            {
                using (DataReaderEx drx = this.dbConn.getResultReaderEx("SELECT * FROM " + this.Table + " WHERE FALSE"))
                {
                    this.tokenSpalte = (drx.TryGetOrdinal("Token") != -1);
                    try
                    {
                        // Add throws if the name is already cached, for instance by another
                        // instance meanwhile; the value is the same, so the exception is ignored.
                        DataRowLocker2.tables.Add(this.Table, this.tokenSpalte);
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Writes Token number 0 when no Token is set, and remembers which Token is now stored.
        /// </summary>
        protected override void CommitChanges()
        {
            if (this.tokenSpalte)
            {
                this.dbConn.nonquery(string.Format("UPDATE {0} SET VersionHash={1},Token={2} WHERE {3}={4}", new object[]
                {
            this.Table,
            this.VersionHash,
            this._token?.Nr ?? 0,
            this.IDRow,
            this.ID
                }));
                if (!object.Equals(this._savedToken, this._token))
                {
                    this._savedToken = this._token;
                    return;
                }
            }
            else
            {
                base.CommitChanges();
            }
        }

        public override void LeaveEditmode()
        {
            if (this.editiermodus || this.tempEditiermodus)
            {
                this.LeaveEditmode(this._token);
            }
        }

        public bool LeaveEditmode(Token Token)
        {
            return this.LeaveEditmode(Token, false);
        }

        /// <summary>
        /// Only the matching Token releases the lock; a null Token matches only when no Token is
        /// held. Returns true only when real edit mode ended and connection 0 was written through
        /// base.CommitChanges, so the Token column keeps its old value; a cleared temporary mode
        /// returns false.
        /// </summary>
        public bool LeaveEditmode(Token Token, bool IgnoriereFalschenToken)
        {
            if (this.editiermodus || this.tempEditiermodus)
            {
                if (object.Equals(this._token, Token))
                {
                    this.editUser = null;
                    this.verbID = 0;
                    this.tempEditiermodus = false;
                    if (this.editiermodus)
                    {
                        this.editiermodus = false;
                        base.CommitChanges();
                        return true;
                    }
                }
                else if (!IgnoriereFalschenToken)
                {
                    Trace.WriteLine("ERROR LeaveEditMode: t=" + ((this._token == null) ? "null" : this._token.ToString()) + " / T=" + ((Token == null) ? "null" : Token.ToString()), "#DRL#");
                }
            }
            return false;
        }

        public override bool QueryEditmode()
        {
            return base.QueryEditmode(null);
        }

        public override bool QueryEditmode(Token Token)
        {
            return base.QueryEditmode(Token);
        }

        protected override void ResetToken_Internal()
        {
            if (this._oldToken != null)
            {
                this._token = this._oldToken;
            }
        }

        /// <summary>
        /// Ignores a null Token and one already current and saved. The database is updated only in
        /// real edit mode and when a Token column exists; the result is always true.
        /// </summary>
        public bool SetToken(Token Token)
        {
            if (Token != null && (this._token != Token || this._savedToken != Token))
            {
                if (Token.Nr == 0)
                {
                    Trace.WriteLine("Token-Nr. == 0!!!");
                }
                this._token = Token;
                if (this.tokenSpalte)
                {
                    Trace.WriteLine(string.Format("SET TOKEN Nr.{0} (BelegID={1}) {2}", this._token, this.ID, this.editiermodus), "><<°>");
                    if (this.editiermodus)
                    {
                        this.dbConn.nonquery(string.Format("UPDATE {0} SET Token={1} WHERE {2}={3}", new object[]
                        {
                    this.Table,
                    this._token.Nr,
                    this.IDRow,
                    this.ID
                        }));
                        this._savedToken = this._token;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A null Token keeps the current one and clears _oldToken, so a later ResetToken_Internal
        /// leaves _token as it is.
        /// </summary>
        protected override void SetToken_Internal(Token Token)
        {
            if (Token == null)
            {
                this._oldToken = null;
                return;
            }
            if (this._token != Token)
            {
                if (Token.Nr == 0)
                {
                    Trace.WriteLine("Token-Nr. == 0!!!");
                }
                this._oldToken = this._token;
                this._token = Token;
            }
        }

        /// <summary>
        /// Token does not override Equals, so all these comparisons are by reference; two Tokens
        /// with equal numbers are different owners.
        /// </summary>
        public bool TokenEqual(Token Token)
        {
            return object.Equals(this._token, Token);
        }
        /// <summary>
        /// A null locker counts as equal only when this locker holds no Token.
        /// </summary>
        public bool TokenEqual(DataRowLocker2 DRL2)
        {
            return (DRL2 == null) ? (this._token == null) : object.Equals(this._token, DRL2.Token);
        }
        /// <summary>
        /// Unlike TokenEqual, a null Token never matches, even when no Token is held.
        /// </summary>
        public bool TokenEqual_NotNull(Token Token)
        {
            return Token != null && object.Equals(this._token, Token);
        }
        public bool TokenEqual_NotNull(DataRowLocker2 DRL2)
        {
            return DRL2 != null && this._token != null && object.Equals(this._token, DRL2.Token);
        }
    }
    /// <summary>
    /// Locks a group of row IDs by inserting one request row (IDs in columns ID1..IDn, a state,
    /// user, connection and time) into the table named by MrlTableName and polling that table until
    /// no conflicting request remains. Init must be called with the IDs before QueryEditMode;
    /// LeaveEditMode or Destroy deletes the request row.
    /// </summary>
    public abstract class MRL_Base
    {
        /// <summary>
        /// Entries have the form "number;year" and are deleted from buchungsnummern_pool whenever a
        /// lock is destroyed.
        /// </summary>
        public static List<string> mrlBuchungsnummern = new List<string>();
        public static bool MRLVerwenden = true;
        private static List<string> mrlTableNames = new List<string>();
        /// <summary>
        /// A lock older than this is checked for a logged-out holder and can then be freed.
        /// </summary>
        protected TimeSpan tsLockTO = new TimeSpan(0, 0, 30);
        /// <summary>
        /// maxIDs is the number of ID columns scanned; the wait values are milliseconds,
        /// maxWaitTime bounding the total polling time of QueryEditMode.
        /// </summary>
        protected int maxIDs = 9, maxWaitTime = 60000, timerRS = 200, timerW1 = 500, timerW2 = 2000;
        private string mrlTableName = "";
        private User user;
        private DbConnection dbConn;
        private SortedList<int, object> soli;
        private State state;
        private bool editiermodus, initialized;
        private int counter;
        private int pidx;
        private int sumWaitTime;
        public bool Editiermodus
        {
            get
            {
                return this.editiermodus;
            }
        }

        public int ID
        {
            get
            {
                return this.pidx;
            }
        }
        /// <summary>
        /// Read once in the constructor; each distinct name is recorded in the shared list.
        /// </summary>
        public abstract string MrlTableName { get;}

        protected MRL_Base(User Usr)
        {
            this.user = Usr;
            this.dbConn = this.user.Datenbankverbindung;
            this.mrlTableName = this.MrlTableName;
            if (!MRL_Base.mrlTableNames.Contains(this.mrlTableName))
            {
                MRL_Base.mrlTableNames.Add(this.mrlTableName);
            }
        }

        ~MRL_Base()
        {
            this.Destroy();
        }

        /// <summary>
        /// Replaces an existing request row, then inserts a new one in state Wait_Reserved with the
        /// sorted IDs as ID1, ID2 and so on; pidx receives the new row's key, which also orders
        /// competing requests.
        /// </summary>
        private void Create()
        {
            if (this.pidx != 0)
            {
                this.Destroy();
            }
            int x = 1;
            ParameterArray list = new ParameterArray();
            foreach (int i in this.soli.Keys)
            {
                list.Add(new Parameter("ID" + x++.ToString(), i));
            }
            this.state = State.Wait_Reserved;
            list.AddRange(new Parameter[]
            {
                new Parameter("State", (int)this.state),
                new Parameter("UserID", this.user.UserID),
                new Parameter("ConnectionID", this.user.VerbindungsID),
                new Parameter("TsCreated", this.dbConn.Functions.DateAndTime)
            });
            this.pidx = this.dbConn.InsertValues_ID(this.mrlTableName, list);
            this.initialized = true;
            this.counter = 0;
        }

        /// <summary>
        /// Deletes the request row and resets the booking-number pool; errors are swallowed and
        /// pidx is reset to 0 regardless, so a later QueryEditMode starts fresh.
        /// </summary>
        public void Destroy()
        {
            this.editiermodus = false;
            if (this.pidx > 0 && this.dbConn != null)
            {
                this.state = State.Free;
                try
                {
                    this.dbConn.EnableExceptions();
                    this.dbConn.nonquery("DELETE FROM " + this.mrlTableName + " WHERE PIdx=" + this.pidx.ToString());
                    MRL_Base.BuchungsNummernPoolZurücksetzen();
                }
                catch
                {
                }
                this.pidx = 0;
            }
        }

        /// <summary>
        /// Duplicates are dropped and keys are sorted, so the request row lists each ID once in
        /// ascending order.
        /// </summary>
        protected void Init(List<int> RowIDs)
        {
            this.soli = new SortedList<int, object>();
            using (List<int>.Enumerator enu = RowIDs.GetEnumerator())
            {
                while (enu.MoveNext())
                {
                    int rowID = enu.Current;
                    if (!this.soli.ContainsKey(rowID))
                    {
                        this.soli.Add(rowID, null);
                    }
                }
            }
        }

        public virtual void LeaveEditMode()
        {
            this.Destroy();
        }

        /// <summary>
        /// Returns false if already locked; a second call while neither locked nor Free throws
        /// InvalidOperationException. Otherwise it inserts a request and loops, first looking for a
        /// Locked row that shares an ID and then for an earlier Wait_Reserved row that does. A
        /// clear round in Wait_Reserved sets the state to Locked and returns true; after
        /// maxWaitTime the request is destroyed and EditmodeFailedException names the last
        /// conflicting user.
        /// </summary>
        public virtual bool QueryEditMode()
        {
            if (this.initialized)
            {
                if (this.editiermodus)
                {
                    return false;
                }
                if (this.state == State.Free)
                {
                    this.pidx = 0;
                    this.counter = 0;
                    this.editiermodus = false;
                    this.state = State.Init;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            this.Create();
            Thread.Sleep(this.timerRS);
            this.sumWaitTime = this.timerRS;
            // The literals 1 and 3 are the values of State.Wait_Reserved and State.Locked: the
            // query fetches locked requests plus reservations made before this one.
            ZephirDataTable zt = new ZephirDataTable(this.dbConn, this.mrlTableName, "SELECT MRL.*, user.UserID AS UID, db.ConnID AS CID, db.dateLogout FROM " + this.mrlTableName + " AS MRL LEFT JOIN user ON MRL.userID = user.Userid LEFT JOIN dbverbindungen db ON MRL.ConnectionID = db.ConnID WHERE (MRL.State=" + 1.ToString() + " AND MRL.PIdx<" + this.pidx.ToString() + ") OR MRL.State=" + 3.ToString() + " ORDER BY MRL.PIdx", null, new string[]
            {
                "PIdx"
            });
            int uID = this.user.ID;
            int eUID = 0;
            while (this.sumWaitTime < this.maxWaitTime)
            {
                State wst = State.Init;
                bool Found = false;
                int i = 0;
                zt.First();
                while (!zt.EOF)
                {
                    int connID = zt.GetNullsafeInt("CID", 0);
                    int extID = zt.GetNullsafeInt("UID", 0);
                    int pIdx = zt.GetNullsafeInt("PIdx", 0);

                    // Requests whose connection or user no longer exists or whose connection
                    // logged out are deleted; i is not advanced because the current row is removed
                    // from zt.
                    if (!DatensatzToolkit.IsValidID(connID) || !DatensatzToolkit.IsValidID(extID) || zt.GetZephirDate("dateLogout") != null)
                    {
                        this.dbConn.nonquery("DELETE FROM " + this.mrlTableName + " WHERE PIdx =" + pIdx.ToString());
                        zt.RemoveRow(i);
                    }
                    else
                    {
                        i++;
                        if (zt.GetInt32("State") == 3)
                        {
                            for (int i2 = 1; i2 <= this.maxIDs; i2++)
                            {
                                int ordinal = zt.GetOrdinal("ID" + i2.ToString());
                                bool flag = !zt.IsDBNull(ordinal) && this.soli.ContainsKey(zt.GetInt32(ordinal));
                                if (flag)
                                {
                                    eUID = zt.GetInt32("UserID");
                                    bool logout_check = true;
                                    DateTime lckdt = zt.GetDateTime("TsLocked");
                                    if (uID != eUID)
                                    {
                                        // Only another user's lock older than tsLockTO is checked;
                                        // a lock held by the same user always counts as active.
                                        if (this.dbConn.GetDateTime(false).Subtract(lckdt) > this.tsLockTO)
                                        {
                                            logout_check = User.IstEingeloggt(eUID);
                                        }
                                    }
                                    if (logout_check)
                                    {
                                        wst = State.Wait_Locked;
                                        Found = true;
                                        break;
                                    }
                                    // The holder is no longer logged in, so its lock is marked
                                    // Free and the search moves on to the next request row.
                                    zt["State"] = State.Free;
                                    zt["TsLocked"] = null;
                                    zt.Update(false);
                                    break;
                                }
                            }
                        }
                        if (Found)
                        {
                            break;
                        }
                        zt.Next();
                    }
                }
                if (!Found)
                {
                    zt.First();
                    while (!zt.EOF)
                    {
                        if (zt.GetInt32("State") == 1)
                        {
                            for (int i2 = 1; i2 <= this.maxIDs; i2++)
                            {
                                int ordinal = zt.GetOrdinal("ID" + i2.ToString());
                                bool flag = !zt.IsDBNull(ordinal) && this.soli.ContainsKey(zt.GetInt32(ordinal));
                                if (flag)
                                {
                                    eUID = zt.GetInt32("UserID");
                                    bool logout_check = true;
                                    if (uID != eUID)
                                    {
                                        logout_check = User.IstEingeloggt(eUID);
                                    }
                                    if (logout_check)
                                    {
                                        wst = State.Wait_Reserved;
                                        Found = true;
                                        break;
                                    }
                                    zt["State"] = State.Free;
                                    zt["TsLocked"] = null;
                                    zt.Update(false);
                                    break;
                                }
                            }
                        }
                        if (Found)
                        {
                            break;
                        }
                        zt.Next();
                    }
                }
                if (Found)
                {
                    this.state = wst;
                }
                else if (this.state == State.Wait_Locked)
                {
                    this.state = State.Wait_Reserved;
                }
                else if (this.state == State.Wait_Reserved)
                {
                    this.state = State.Locked;
                    this.dbConn.UpdateValues(this.mrlTableName, "PIdx=" + this.pidx.ToString(), new Parameter[]
                    {
                        new Parameter("State", (int)this.state),
                        new Parameter("TsLocked", this.dbConn.Functions.DateAndTime)
                    });
                    this.editiermodus = true;
                    return true;
                }
                // Stores the state and round count in the request row on every round.
                this.counter++;
                this.dbConn.UpdateValues(this.mrlTableName, "PIdx=" + this.pidx.ToString(), new Parameter[]
                {
                    new Parameter("State", (int)this.state),
                    new Parameter("Counter", this.counter)
                });
                // A conflict waits a random time from timerW1 up to but excluding timerW2 (500 to
                // 1999 ms by default) so competing requests retry at different moments; a clear
                // round waits timerRS.
                if (Found)
                {
                    Random RND = new Random();
                    int Wartezeit = RND.Next(this.timerW1, this.timerW2);
                    this.sumWaitTime += Wartezeit;
                    Thread.Sleep(Wartezeit);
                }
                else
                {
                    this.sumWaitTime += this.timerRS;
                    Thread.Sleep(this.timerRS);
                }
                zt.Resync();
            }
            this.Destroy();
            throw new EditmodeFailedException(new User(eUID, false));
        }

        /// <summary>
        /// Each entry must contain a semicolon; entries whose parts do not parse as numbers are
        /// skipped but still cleared with the list.
        /// </summary>
        public static void BuchungsNummernPoolZurücksetzen()
        {
            if (MRL_Base.mrlBuchungsnummern.Count > 0)
            {
                using (List<string>.Enumerator enumerator = MRL_Base.mrlBuchungsnummern.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        string key = enumerator.Current;
                        string buchungsnr = key.Substring(0, key.IndexOf(";"));
                        string jahr = key.Substring(key.IndexOf(";") + 1, key.Length - key.IndexOf(";") - 1);
                        long buchungsnrWert, jahrWert;
                        if (long.TryParse(buchungsnr, out buchungsnrWert) && long.TryParse(jahr, out jahrWert))
                        {
                            DbConnection.Current.nonquery("DELETE FROM buchungsnummern_pool WHERE Buchungsnummer=" + buchungsnrWert.ToString() + " AND Jahr =" + jahrWert.ToString());
                        }
                    }
                }
                MRL_Base.mrlBuchungsnummern.Clear();
            }
        }

        private enum State
        {
            Init,
            Wait_Reserved,
            Wait_Locked,
            Locked,
            Free
        }
    }
    /// <summary>
    /// Numbers come from a process-wide counter under a lock, starting at 1, so each new Token gets
    /// a distinct Nr within the process.
    /// </summary>
    public class Token
    {
        private static object thisLock = new object();

        private static int globaleNr = 0;

        private int _nr;

        public Token()
        {
            lock (Token.thisLock)
            {
                this._nr = ++Token.globaleNr;
            }
        }

        public int Nr
        {
            get
            {
                return this._nr;
            }
        }

        public override string ToString()
        {
            return this._nr.ToString();
        }
    }
}
