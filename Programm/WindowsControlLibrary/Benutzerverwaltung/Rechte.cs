/*
 * Maps an application user's stored permission flags to MariaDB account privileges and answers
 * permission checks. The constructor reads the user's row and caches a RechteAccess value.
 * HasPermission tests that value, and SavePermission replaces it inside one transaction: it
 * revokes the old privileges, runs the statements from GetGrants, then updates the user table.
 * CreateSqlUser creates the database login for a new user on MariaDB or PostgreSQL, and deletes
 * the application user again if any step fails. Static helpers combine allow and deny nibbles into
 * effective rights, quote SQL text, and inspect the current session's grants.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Daten;
using DatabaseLibrary;
using CallaTia.Basis;
using WindowsControlLibrary.Globalization;


namespace WindowsControlLibrary.Benutzerverwaltung
{
    public class Rechte
    {
        /// <summary>
        /// Reads DbConnection.Current on every access, so each call uses whatever connection is
        /// current at that moment rather than the one present at construction.
        /// </summary>
        protected DbConnection dbConn { get { return DbConnection.Current; } }
        public Rechte(User User)
        {
            this.User = User;
            // Die aktuellen Datenbankberechtigungen ermitteln und zu Anwendungsberechtigung umrechnen
            IList ret = dbConn.getSingleRow_Raw(string.Format("SELECT aUsername, Rechte_UsrGrpMnd FROM user WHERE UserID={0}", User.ID));
            // Stays None when no row exists for the user ID, so an unknown user holds no
            // permissions.
            RechteAccess Rechte = RechteAccess.None;
            if (ret != null)
            {
                string Username = ret[0].ToString();
                // The accounts named 'admin' and 'boss' get Full no matter what the stored column
                // says.
                if (Username == "admin" || Username == "boss")
                {
                    Rechte = RechteAccess.Full;
                }
                else
                {
                    // The boxed column value is unboxed as int, so it must arrive as an int; any
                    // other boxed numeric type throws InvalidCastException here.
                    Rechte = (RechteAccess)(int)ret[1];
                }
            }
            this.RechteAccess = Rechte;
        }
        public User User { get; }
        public RechteAccess RechteAccess { get; private set; }
        /// <summary>
        /// True only if every requested bit is set in the cached flags; passing None always returns
        /// true because HasFlag of zero is true.
        /// </summary>
        public bool HasPermission(RechteAccess RechteAccess)
        {
            return this.RechteAccess.HasFlag(RechteAccess);
        }
        /// <summary>
        /// The caller (User.Current) must hold AllUser_Full, and 'boss' is refused. Unchanged flags
        /// return early, so nothing is written. A NoRights database error rolls back and shows a
        /// dialog instead of throwing; other errors are rethrown after rollback.
        /// </summary>
        public void SavePermission(RechteAccess RechteAccess)
        {
            // Nur der SYSTEM-Administrator darf die Datenbank-Zugriffsrechte ändern
            if (!User.Current.Rechte.HasPermission(Benutzerverwaltung.RechteAccess.AllUser_Full))
                throw new Exception("SavePermission: " + Sprachtools.Translate("Zugriff verweigert.") + " (E-RG-001)");
            // und die 'boss' Berechtigungen bleiben leider auch unantastbar
            if (User.Username == "boss")
                throw new Exception("SavePermission: " + Sprachtools.Translate("Die Zugriffsrechte von 'boss' dürfen nicht geändert werden!"));
            // Sofern die Zugriffsrechte unverändert sind, ohne Protest wieder zurückkehren
            if (this.RechteAccess == RechteAccess)
                return;
            // Applikationsberechtigungen für die Benutzer in der Datenbank aktualisieren
            if (dbConn.DbType == DB_TYPE.MARIADB)
            {
                // Revokes, grants and the user-table update all run inside this transaction, and
                // the cached flags change only after every statement succeeded.
                using (Transaction Trans = Transaction.Wrap(dbConn))
                {
                    try
                    {
                        string Username = User.Username;
                        // Suffix completing the REVOKE statements, with the login escaped by
                        // QuoteLiteral; for example "mysql" + _host gives "mysql.* FROM
                        // '<login>'@'%'".
                        string _host = ".* FROM '" + QuoteLiteral(User.EncryptedLogin) + "'@'%'";
                        // Vorhanden Berechtigungen löschen
                        Revoke("ALL PRIVILEGES ON mysql" + _host);
                        // Revoke catches every exception and returns it instead of throwing, so
                        // none of these three calls can abort the save.
                        Revoke("GRANT OPTION ON mysql" + _host);
                        Revoke("GRANT OPTION ON " + dbConn.Database + _host);
                        // Neue Berechtigungen setzen
                        List<string> grants = GetGrants(RechteAccess, Username, User.EncryptedLogin, dbConn.Database);
                        foreach (string grant in grants)
                        {
                            // Called before each statement, as before every nonquery in this class
                            // whose errors must reach the catch.
                            dbConn.EnableExceptions();
                            dbConn.nonquery(grant);
                        }
                        // Datenbankberechtigungsinfo ändern
                        dbConn.EnableExceptions();
                        // Stores the flags as their integer value, which the constructor reads
                        // back from Rechte_UsrGrpMnd.
                        dbConn.nonquery(string.Format("UPDATE user SET Rechte_UsrGrpMnd={0} WHERE UserID={1}", (int)RechteAccess, User.ID));
                        // Zwischenspeichern
                        this.RechteAccess = RechteAccess;
                    }
                    catch (Exception e)
                    {
                        // Transaction beenden, um den Datenbankfehler ausgeben zu können
                        Trans.Rollback();
                        // Den Datenbankfehler gesondert melden
                        ZephirException ze = e as ZephirException;
                        // Only NoRights becomes a message; the method then returns normally,
                        // leaving the cached flags unchanged.
                        if (ze != null && ze.dbException == DB_EXCEPTIONS.NoRights)
                            VerweisManager.SendeNachricht(Sprachtools.Translate("Zugriff verweigert.") + " (E-RG-002)", null, null, null, null, MessageOutput.MsgDialog);
                        else throw;
                    }
                }
            }
            else
                throw new Exception(Sprachtools.Translate("Der Datenbanktyp wird noch nicht unterstützt."));
        }
        /// <summary>
        /// Builds GRANT statements by account. 'boss' gets a single global grant that includes DDL
        /// and server rights. 'admin' gets server rights globally, plus data rights on the
        /// application database, `mandanten` and `mysql`. Everyone else gets RELOAD and SUPER, data
        /// rights on the application database, SELECT on `mandanten`, and rights on `mysql` only
        /// with AllUser_Full or AllUser_Create. Every branch includes the global grant, and only
        /// that grant carries the password clause.
        /// </summary>
        public static List<string> GetGrants(RechteAccess RechteAccess, string Username, string EncryptedLogin, string Datenbank, string PasswordHash = null)
        {
            List<string> Grants = new List<string>();
            string Login = QuoteLiteral(EncryptedLogin);
            // Datenbank-Zugriffsrechte abhängig von der Anwendungsberechtigung setzen
            string MariaDb_Zugriffsrechte = "SELECT, INSERT, UPDATE, DELETE, CREATE TEMPORARY TABLES, LOCK TABLES, SHOW VIEW";
            // A null PasswordHash concatenates as nothing, so the IDENTIFIED BY PASSWORD clause is
            // left out; a given hash is inserted unquoted.
            string MariaDb_ZugriffsrechteEx = " ON *.* TO '" + Login + "'@'%'" + (PasswordHash == null ? null : " IDENTIFIED BY PASSWORD " + PasswordHash) + " WITH GRANT OPTION;";
            // Backticks in the database name are doubled so that it stays a single quoted
            // identifier; a null name yields ``.*.
            string MariaDb_ZugriffsrechteData = " ON `" + (Datenbank ?? "").Replace("`", "``") + "`.* TO '" + Login + "'@'%';";
            string MariaDb_ZugriffsrechteMnd = " ON `mandanten`.* TO '" + Login + "'@'%';";
            string MariaDb_ZugriffsrechteMysql = " ON `mysql`.* TO '" + Login + "'@'%' WITH GRANT OPTION;";
            if (Username == "boss")
            {
                Grants.Add("GRANT " + MariaDb_Zugriffsrechte + ", RELOAD, PROCESS, SUPER, CREATE, DROP, REFERENCES, INDEX, ALTER, CREATE VIEW" + MariaDb_ZugriffsrechteEx);
            }
            else if (Username == "admin")
            {
                Grants.Add("GRANT RELOAD, PROCESS, SUPER" + MariaDb_ZugriffsrechteEx);
                Grants.Add("GRANT " + MariaDb_Zugriffsrechte + MariaDb_ZugriffsrechteData);
                Grants.Add("GRANT " + MariaDb_Zugriffsrechte + MariaDb_ZugriffsrechteMnd);
                Grants.Add("GRANT " + MariaDb_Zugriffsrechte + MariaDb_ZugriffsrechteMysql);
            }
            else
            {
                Grants.Add("GRANT RELOAD, SUPER" + MariaDb_ZugriffsrechteEx);
                Grants.Add("GRANT " + MariaDb_Zugriffsrechte + MariaDb_ZugriffsrechteData);
                Grants.Add("GRANT SELECT" + MariaDb_ZugriffsrechteMnd);
                // AllUser_Full is tested first, so a value holding both flags gets the wider grant
                // that includes DELETE; with neither flag, no grant on `mysql` is added.
                if (RechteAccess.HasFlag(Benutzerverwaltung.RechteAccess.AllUser_Full))
                    Grants.Add("GRANT SELECT, INSERT, UPDATE, DELETE" + MariaDb_ZugriffsrechteMysql);
                else if (RechteAccess.HasFlag(Benutzerverwaltung.RechteAccess.AllUser_Create))
                    Grants.Add("GRANT SELECT, INSERT, UPDATE" + MariaDb_ZugriffsrechteMysql);
            }
            return Grants;
        }
        private static string QuoteLiteral(string Value)
        {
            // Escapes text for a single-quoted MariaDB string by doubling backslashes and single
            // quotes, for example a'b\c becomes a''b\\c; null becomes an empty string.
            return (Value ?? "").Replace("\\", "\\\\").Replace("'", "''");
        }
        private static string QuoteIdentifier(string Value)
        {
            // Escapes text for a double-quoted PostgreSQL identifier by doubling embedded double
            // quotes; null becomes empty.
            return (Value ?? "").Replace("\"", "\"\"");
        }
        /// <summary>
        /// Fills in the lower allow bits implied by the highest set bit: 8 adds 7, 4 adds 3, and 2
        /// adds 1. For example 4 (0100) becomes 7 (0111) and 8 becomes 15.
        /// </summary>
        private static byte KorrekturAllow(byte Result)
        {
            if ((Result & 8) != 0)
                Result |= 7;
            else if ((Result & 4) != 0)
                Result |= 3;
            else if ((Result & 2) != 0)
                Result |= 1;
            return Result;
        }
        /// <summary>
        /// Runs "REVOKE " + SQL and returns any exception instead of throwing it; an UNKNOWN_GRANT
        /// error counts as success and returns null.
        /// </summary>
        public static Exception Revoke(string SQL)
        {
            try
            {
                DbConnection.Current.nonquery("REVOKE " + SQL);
                return null;
            }
            catch (Exception e) { return e is ZephirException && (e as ZephirException).dbException == DB_EXCEPTIONS.UNKNOWN_GRANT ? null : e; }
        }
        /// <summary>
        /// Spreads deny bits toward the higher bits, checking 4, then 2, then 1: 4 adds 12, 2 adds
        /// 14, and 1 sets all four bits. For example 2 becomes 14 and 1 becomes 15, while 8 alone
        /// stays 8.
        /// </summary>
        private static byte KorrekturDeny(byte Result)
        {
            if ((Result & 4) != 0)
                Result |= 12;
            else if ((Result & 2) != 0)
                Result |= 14;
            else if ((Result & 1) != 0)
                Result = 15;
            return Result;
        }
        /// <summary>
        /// Each byte holds allow bits in its low nibble and deny bits in its high nibble, UB for
        /// the user and GB for the group. Group allows survive unless the group denies them, user
        /// allows are added, and user denies remove bits last. Example: UB=0x20 and GB=0x04 give
        /// A=0, C=7, B=14 and D=0, so (7 &amp; ~0) | 0 = 7, and 7 &amp; ~14 = 1.
        /// </summary>
        public static byte EffektiveRechte(byte UB, byte GB)
        {
            var A = KorrekturAllow((byte)(UB & 0x0F));
            var C = KorrekturAllow((byte)(GB & 0x0F));
            var B = KorrekturDeny((byte)(UB >> 4));
            var D = KorrekturDeny((byte)(GB >> 4));
            byte Result = (byte)((C & ~D) | A);
            return (byte)(Result & ~B);
        }
        /// <summary>
        /// Shows a fixed, translated warning about missing rights, with an OK button.
        /// </summary>
        public static void SecurityMB()
        {
            VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie besitzen nicht die benötigten Rechte."), Sprachtools.S_ZEPHIR_Sicherheit, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
        }
        /// <summary>
        /// Puts MSG into the {0} placeholder of the translated text and shows it with a stop icon.
        /// </summary>
        public static void SecurityMsgBox(string MSG)
        {
            VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Sie besitzen nicht die nötige Berechtigung, um diese Funktion ausführen zu können.\n\n({0})", MSG), Sprachtools.S_ZEPHIR_Sicherheit, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
        }
        /// <summary>
        /// On MariaDB, tries CREATE USER IF NOT EXISTS and falls back to a plain CREATE USER unless
        /// the native error is 1269. It then runs the grants for RechteAccess.None with a hashed
        /// password, followed by FLUSH PRIVILEGES. On PostgreSQL, it creates a login role and adds
        /// it to the group named from User.mandantbez plus "_grp", in one transaction. On any
        /// failure, the application user is deleted (errors from that are ignored) and the original
        /// exception is rethrown.
        /// </summary>
        public static bool CreateSqlUser(string Username, string EncryptedLogin, string EncryptedPassword)
        {
            DbConnection dbConn = DbConnection.Current;
            if (dbConn.DbType == DB_TYPE.MARIADB)
            {
                try
                {
                    try
                    {
                        dbConn.EnableExceptions();
                        dbConn.nonquery("CREATE USER IF NOT EXISTS '" + QuoteLiteral(EncryptedLogin) + "'@'%'");
                    }
                    catch (Exception e)
                    {
                        // When e is not a ZephirException, the null-conditional yields null, which
                        // is not 1269, so the fallback runs as well.
                        if ((e as ZephirException)?.nativeError != 1269)
                        {
                            dbConn.EnableExceptions();
                            dbConn.nonquery("CREATE USER '" + QuoteLiteral(EncryptedLogin) + "'@'%'");
                        }
                    }
                    // create grants
                    List<string> grants = GetGrants(Benutzerverwaltung.RechteAccess.None, Username, EncryptedLogin, dbConn.Database, CryptoClass.MySqlHashPassword(EncryptedPassword));
                    foreach (string grant in grants)
                    {
                        dbConn.EnableExceptions();
                        dbConn.nonquery(grant);
                    }
                    dbConn.EnableExceptions();
                    dbConn.nonquery("FLUSH PRIVILEGES");
                    return true;
                }
                catch (Exception)
                {
                    try { WindowsControlLibrary.Benutzerverwaltung.User.DeleteUser(Username); } catch { }
                    throw;
                }
            }
            else if (dbConn.DbType == DB_TYPE.POSTGRESQL)
            {
                try
                {
                    dbConn.BeginTransaction();
                    // The PostgreSQL password hash is computed from the password followed by the
                    // login, and it is appended unquoted after ENCRYPTED PASSWORD.
                    global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder(1024);
                    // Create user and group
                    sb.Append(@"CREATE ROLE """).Append(QuoteIdentifier(EncryptedLogin)).Append(@""" LOGIN ENCRYPTED PASSWORD ").Append(CryptoClass.PostgreSqlHashPassword(EncryptedPassword + EncryptedLogin)).Append(" NOSUPERUSER INHERIT NOCREATEDB NOCREATEROLE");
                    dbConn.nonquery(sb.ToString());
                    dbConn.nonquery("GRANT " + WindowsControlLibrary.Benutzerverwaltung.User.mandantbez + "_grp TO \"" + QuoteIdentifier(EncryptedLogin) + "\"");
                    dbConn.Commit();
                    return true;
                }
                catch (Exception)
                {
                    dbConn.Rollback();
                    try { WindowsControlLibrary.Benutzerverwaltung.User.DeleteUser(Username); } catch { }
                    throw;
                }
            }
            else throw new Exception(Sprachtools.Translate("Der Datenbanktyp wird noch nicht unterstützt."));
        }
        /// <summary>
        /// Calls RollePermissionEx for System_Benutzer_Admin before querying. The MariaDB login is
        /// CryptoClass.Crypt of "Username@database", and any query error yields null.
        /// </summary>
        internal static IList GetUserPrivileges(string Username)
        {
            WindowsControlLibrary.Benutzerverwaltung.User.Current.RollePermissionEx(Rolle.System_Benutzer_Admin, RolleAccess.None);
            DbConnection dbConn = DbConnection.Current;
            if (dbConn.DbType == DB_TYPE.MARIADB)
            {
                try { dbConn.EnableExceptions(); return dbConn.getSingleColumn_Raw("SHOW GRANTS FOR '" + QuoteLiteral(CryptoClass.Crypt(Username + "@" + dbConn.Database)) + "'@'%'"); }
                catch {; }
                return null;
            }
            else throw new Exception(Sprachtools.Translate("DeleteUser(): Der Datenbanktyp wird noch nicht unterstützt."));
        }
        /// <summary>
        /// Scans the session's SHOW GRANTS rows in upper case and returns true on the first GRANT
        /// line that holds CREATE VIEW, ALL PRIVILEGES or SHOW VIEW on the current database or on
        /// *.*. Any error, including a null row list, gives false.
        /// </summary>
        public static bool GrantsForViews()
        {
            DbConnection db = DbConnection.Current;
            try
            {
                db.EnableExceptions();
                IList ll = db.getSingleColumn_Raw("SHOW GRANTS FOR CURRENT_USER()");
                string mysql_zugriffsrechte_data = "`" + db.Database.ToUpper() + "`.*";
                foreach (object zeile in ll)
                {
                    string z = ((string)zeile).ToUpper();
                    if (z.StartsWith("GRANT"))
                        if (z.Contains("CREATE VIEW") || z.Contains("ALL PRIVILEGES") || z.Contains("SHOW VIEW"))
                            if (z.Contains(mysql_zugriffsrechte_data) || z.Contains("*.*"))
                                return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Works like GrantsForViews, except that the line must contain CREATE TEMPORARY TABLES or
        /// ALL PRIVILEGES.
        /// </summary>
        public static bool GrantsForTempTable()
        {
            DbConnection db = DbConnection.Current;
            try
            {
                db.EnableExceptions();
                IList ll = db.getSingleColumn_Raw("SHOW GRANTS FOR CURRENT_USER()");
                string mysql_zugriffsrechte_data = "`" + db.Database.ToUpper() + "`.*";
                foreach (object zeile in ll)
                {
                    string z = ((string)zeile).ToUpper();
                    if (z.StartsWith("GRANT"))
                        if (z.Contains("CREATE TEMPORARY TABLES") || z.Contains("ALL PRIVILEGES"))
                            if (z.Contains(mysql_zugriffsrechte_data) || z.Contains("*.*"))
                                return true;
                }
            }
            catch { }
            return false;
        }
    }
}
