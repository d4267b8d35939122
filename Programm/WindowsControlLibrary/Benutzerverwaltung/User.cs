/*
 * Represents an application user that is backed by a row in the user table and by a matching
 * database server login, and it runs the whole login session. The logon constructor works out the
 * encrypted server login from the name, the password and the mandant name, and swaps the shared
 * DbConnection.Current over to it. It then rejects replica servers, locked mandants and locked
 * users, records the session in dbverbindungen and becomes the static Current user. Rights come
 * from group blobs, walked through a group tree, and from the user's own blob; they are merged
 * into dictRollenRechteEff and checked through a GenericPrincipal and the RollePermission methods.
 * Save, RenameUser, KopiereBenutzer and DeleteUser keep the table row and the server login in step
 * inside transactions. The Get…Value and Set…Value methods store per-profile settings for each
 * module.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Misc;
using Daten;
using Daten.Properties;
using Microsoft.Win32;
using PersonalModul;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.ZephirEinrichtung;
using CallaTia.Basis;

namespace WindowsControlLibrary.Benutzerverwaltung
{
    /// <summary>
    /// An instance is either a plain record, built by the parameterless or the ID constructor, or a
    /// session, built by the LogonData constructor. Only a session instance sets Current, registers
    /// a dbverbindungen row and builds the principal.
    /// </summary>
    public class User : IDatensatz, IDatenbankZeile
    {
        /// <summary>
        /// Every instance SQL statement interpolates this table name. The parameterless and ID
        /// constructors copy it from Current, so they need an active session. The logon constructor
        /// switches it to benutzer on PostgreSQL.
        /// </summary>
        public readonly string table = "user";

        public static ICodeScanner_1D_2D BCD_Scanner = null;
        /// <summary>
        /// Created on first access to Konfig, or at the end of the logon constructor. LogoutEx
        /// saves it first when it reports Modified.
        /// </summary>
        private Konfiguration konfig;
        private GenericIdentity identity;
        /// <summary>
        /// Only GeneratePricipal builds this principal, and IsInRolle reads it. Role checks through
        /// IsInRolle therefore need this instance to be the one that opened the session, or to have
        /// been refreshed while it was Current.
        /// </summary>
        private GenericPrincipal principal;

        private MenuVerwaltung menuVerwaltung;
        private Rechte rechte;

        /// <summary> Adresse </summary>
        private Anschrift anschrift;

        /// <summary>
        /// Number generator for aUsernummer, set by the parameterless constructor and by
        /// KopiereBenutzer. Save persists its number only when it is non-null, so users loaded by
        /// ID never touch the numbering.
        /// </summary>
        private LaufnummerAlpha laufNummer;
        /// <summary>
        /// Rows of user_gruppen for this user, loaded by Laden2. RolleByte and RollePermission
        /// treat null here as the sign that the group data still has to be loaded.
        /// </summary>
        internal ZephirDataTable zdtUsrGrpRef = null;
        /// <summary>
        /// Role and access pairs unrolled from every group blob the user reaches, directly or
        /// through the group tree. A role can appear several times, and Read_User_Gruppen ORs such
        /// duplicates together.
        /// </summary>
        internal List<KeyValuePair<Rolle, RolleAccess>> listRollenRechteGruppen = new List<KeyValuePair<Rolle, RolleAccess>>();
        /// <summary>
        /// Rights taken from the user's own blob by Rolle.BlobToUserRollen. They are merged on top
        /// of the group rights in Read_User_Gruppen.
        /// </summary>
        internal ZDictionary<Rolle, RolleAccess> dictRollenRechteUser = new ZDictionary<Rolle, RolleAccess>();
        /// <summary>
        /// Effective rights after groups and user rights are merged. The principal's role list and
        /// every permission check read only this dictionary.
        /// </summary>
        internal ZDictionary<Rolle, RolleAccess> dictRollenRechteEff = new ZDictionary<Rolle, RolleAccess>();

        /// <summary>
        /// Every group's rights blob keyed by GruppenID, refilled by Laden2. NextLeaf and
        /// LadeBerechtigungen_Gruppe take blobs from here; a group ID missing from it is skipped.
        /// </summary>
        private readonly Dictionary<int, byte[]> dictGroups = new Dictionary<int, byte[]>();

        /// <summary> Profil </summary>
        private Profile profile;

        /// <summary>
        /// Cached by the address getters on first access and never reset afterwards.
        /// </summary>
        private Anschrift hauptniederlassungAnschrift, niederlassungAnschrift;

        /// <summary> Zeitstempel vom letzte Ticken des Lastwatch </summary>
        private DateTime lastTimestamp = DateTime.MinValue;

        private ZephirDataTable zdtGroups = null;
        /// <summary>
        /// Save treats everything from offset 3 on as plain rights data and encrypts it together
        /// with the user ID behind a 3-byte header. KopiereBenutzer therefore decrypts a loaded
        /// blob into that form before it saves the copy.
        /// </summary>
        internal byte[] blobRollenRechte = new byte[0];
        /// <summary>
        /// Filled by the IsoCode getter or by ReloadSprache. The constructor's culture mapping
        /// reads it when it is already set.
        /// </summary>
        private Globalization.IsoCode isoCode;

        public static string Konditionsartikel = "Konditionsartikel ";
        /// <summary>
        /// Set by the EncryptedPassword setter. It makes Save push crypt_pass to the server login
        /// and is cleared only when that succeeded or the login was just created.
        /// </summary>
        private bool bNewPassword;
        /// <summary>
        /// Set by the instance GetLastTimestamp when the station of the newest open connection row
        /// has booted since that row was written. The Eingeloggt getter then ignores a recent alive
        /// timestamp.
        /// </summary>
        private bool bRestarted;
        /// <summary>
        /// Backing flag for Eingeloggt. Load copies it from bEingeloggt, and the Eingeloggt setter
        /// writes it after its duplicate-login check.
        /// </summary>
        private bool eingeloggt;

        public bool MeldungDruckbeleganzeige;

        /// <summary>
        /// Group hierarchy built by Gruppe.Load_gb1 from benutzergruppenref ordered by RootID and
        /// NodeID. NextLeaf compares column 0 with a parent group ID and follows column 1 as its
        /// child.
        /// </summary>
        internal int[,] gb1 = null;

        /// <summary>
        /// Read from the row by Load. The Anschrift getter builds the address from it only on first
        /// access.
        /// </summary>
        private int anschriftID;

        /// <summary>
        /// The four branch fields use -1 to mean "not resolved yet". The ID getters fill an ID and
        /// its address ID together from a two-element list.
        /// </summary>
        private int hauptniederlassungAnschriftID = -1;

        private int hauptniederlassungID = -1;
        private int niederlassungAnschriftID = -1;
        private int niederlassungID = -1;

        public int BildTag;
        /// <summary>
        /// Starts as SMTP and is replaced by the static constructor from the registry value.
        /// </summary>
        private static EmailClients externerEMailClient = EmailClients.SMTP;
        /// <summary>
        /// Cached folder path; once set, the AppDataPath getter returns it without checking the
        /// folder again.
        /// </summary>
        private static string appDataPath;

        /// <summary>
        /// The actual encrypted database credentials of this user. Conv_Confidential_Msg hides both
        /// of them in error texts.
        /// </summary>
        private string crypt_pass;
        private string crypt_user;
        private string email;
        private string funktion;
        private string nachname;
        private string smtpPassword;
        private string smtpUsername;
        private string username;
        private string vorname;

        /// <summary>
        /// Culture tags chosen by the ISO-code mapping in the logon constructor and in
        /// ReloadSprache.
        /// </summary>
        public static string KulturDEDE = "de-DE";
        public static string KulturENGUS = "en-US";
        public static string KulturENGEU = "en-150";
        public static string KulturENGGB = "en-GB";
        public static string KulturFRFR = "fr-FR";
        public static string KulturSPAKOL = "es-CO";
        /// <summary>
        /// The mandant name is shared by all instances and overwritten by every logon constructor.
        /// Every login name and password this class derives appends it after '@'.
        /// </summary>
        public static string mandantbez;

        /// <summary>
        /// The setter clamps negative values to 0, so -2 is stored as enum value 0. It writes the
        /// value to the current user's registry as "MAPI Client". A registry failure is only
        /// traced, and the static value has already changed by then.
        /// </summary>
        public static EmailClients ExternerEMailClient
        {
            get { return externerEMailClient; }
            set
            {
                try
                {
                    externerEMailClient = (EmailClients)Math.Max((int)value, 0);
                    using (RegistryKey AutorunKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR"))
                    {
                        AutorunKey?.SetValue("MAPI Client", (int)externerEMailClient);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "ZEPHIR MAPI Client");
                }
            }
        }

        /// <summary>
        /// Read once by the static constructor, true only when "MAPI 64Bit" is the string "1". The
        /// setter changes only memory.
        /// </summary>
        public static bool ExternerEMailClient_64Bit { get; set; }

        /// <summary>
        /// Raised with a null sender and null arguments twice: by the logon constructor right after
        /// Current is set, and by LogoutEx right after Current is cleared.
        /// </summary>
        public static event System.EventHandler CurrentUserChanged;

        /// <summary>
        /// Raised only by OnSpracheChanged, with the instance as sender.
        /// </summary>
        public static event System.EventHandler SpracheChanged;

        /// <summary> CryptoPassword für X64-Kompatibilität </summary>
        public string CryptoPassX64 { get; }

        /// <summary>
        /// Assembly version text built by the static constructor and written into the aComment
        /// column of each dbverbindungen row. It stays empty if parsing fails, because that catch
        /// is empty.
        /// </summary>
        private static readonly string asyVers = "";
        /// <summary>
        /// Runs once before first use. It loads the mail client settings, falling back to SMTP and
        /// 32-bit with a dialog when the registry cannot be read, and then builds asyVers.
        /// </summary>
        static User()
        {
            try
            {
                using (RegistryKey AutorunKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR"))
                {
                    // CreateSubKey opens the key or creates it. On a machine without the key, the
                    // defaults 0 and "0" therefore apply.
                    externerEMailClient = (EmailClients)Convert.ToInt32(AutorunKey.GetValue("MAPI Client", 0));
                    ExternerEMailClient_64Bit = AutorunKey.GetValue("MAPI 64Bit", "0").ToString() == "1";
                }
            }
            catch (Exception ex)
            {
                externerEMailClient = EmailClients.SMTP;
                ExternerEMailClient_64Bit = false;
                // Da dies so grundlegend für die Kommunikation ist, soll der Fehler auf jeden Fall erst mal angezeigt werden.
                VerweisManager.SendeAusnahme(ex, @"ZEPHIR MAPI Client aus Registry abrufen", null, null, null, null, false, MessageOutput.Dialog | MessageOutput.Debugger | MessageOutput.Tracer);

            }
            try
            {
                Assembly tAsy = Assembly.GetExecutingAssembly();
                string FullN = tAsy.FullName;
                // Example: for a FullName of "Name, Version=a.b.c.d, Culture=neutral,
                // PublicKeyToken=null", the start index lands just after "Version=" (+8 is its
                // length). Split with count 2 cuts at the next comma, and the result is "a.b.c.d
                // (.NET " plus ImageRuntimeVersion plus ")".
                int l = FullN.IndexOf("Version=") + 8;
                asyVers = FullN.Substring(l, FullN.Length - l).Split(",".ToCharArray(), 2)[0] + " (.NET " + tAsy.ImageRuntimeVersion + ")";
            }
            catch
            {
            }
        }
        public Hashtable DataGridViews_HT = new Hashtable(64);
        public Hashtable ListViews_HT = new Hashtable(64);

        /// <summary>
        /// Manuell until Load replaces it with the eTyp of the row. An unknown eTyp also falls back
        /// to Manuell.
        /// </summary>
        public Benutzertyp Benutzertyp { get; set; } = Benutzertyp.Manuell;

        /// <summary>
        /// Set from Lizenzen after login. The instance GetLastTimestamp overwrites it with the UID
        /// of this user's newest open connection row.
        /// </summary>
        public string StationKey { get; private set; } = "";

        /// <summary>
        /// Builds an unsaved user with a generated number and creation dates from server time. It
        /// needs Current for the table name. Laden2 loads the group tree so that rights can be
        /// edited before the first Save.
        /// </summary>
        public User()
        {
            table = Current.table;
            rechte = new Rechte(this);

            username = Sprachtools.Translate("Neuer User");
            DateTime Now = Datenbankverbindung.GetDateTime(false);
            AngelegtAm = new ZephirDate(Now);
            GeändertAm = new ZephirDate(Now);
            ID = 0;
            anschrift = new Anschrift(true);
            IsNew = true;
            laufNummer = new LaufnummerAlpha(NummerTyp.User, Current.table, "aUsernummer", null);
            UserNummer = laufNummer.Nummer;
            Benutzertyp = Benutzertyp.Manuell;
            Laden2();
        }

        /// <summary>
        /// Loads an existing row without logging in. Without Rechteladen the group data stays
        /// unloaded until RolleByte or RollePermission asks for it. ID 0 leaves every field at its
        /// default, because Load returns early.
        /// </summary>
        public User(int UserID, bool Rechteladen = false)
        {
            ID = UserID;
            table = Current.table;
            Load();
            if (Rechteladen)
                Laden2();
        }

        /// <summary>
        /// Packs the separate connection values into a LogonData and runs the logon constructor.
        /// </summary>
        public User(string Database, string Server, uint Port, DB_INTERFACE Interface, string Username, string Password, bool SetProfileUser = false, bool MandOverride = false)
            : this(new LogonData(Interface, Server, Database, Port, Username, Password), SetProfileUser, MandOverride)
        {
        }

        /// <summary>
        /// Opens a session in a fixed order. The connection is replaced first, then replica servers
        /// and locked mandants are rejected, the ID is resolved before the locked-user check, the
        /// login is counted, Eingeloggt runs the duplicate check, and rights are loaded before the
        /// principal is built. Every rejection closes the connection, sets ID to 0 and throws.
        /// </summary>
        public User(LogonData LogonData, bool SetProfileUser = false, bool MandOverride = false)
        {
            // Logging in with MandOverride needs an already active session user holding
            // System_Mandant_Admin. The role test goes through Current's principal.
            if (MandOverride)
            {
                if (Current == null)
                    throw new SecurityException(Sprachtools.Translate("Anforderung für Hauptberechtigung fehlgeschlagen.\r\n(Keine Rollen verfügbar, da 'User.Current' == null)"));
                if (!Current.IsInRolle(Rolle.System_Mandant_Admin))
                    throw new SecurityException(Sprachtools.Translate("Anforderung für Hauptberechtigung fehlgeschlagen."));
            }

            username = LogonData.Username;

            // With SkipLoginChecks and an already open connection, the credentials are read from
            // that connection. Otherwise GetCryptedUser derives the mandant name and the encrypted
            // login and password from the database string, the user name and the plain password.
            if (LogonData.SkipLoginChecks && LogonData.DbConn?.State == ConnectionState.Open)
            {
                mandantbez = LogonData.DbConn.Database;
                crypt_user = LogonData.DbConn.User;
                crypt_pass = LogonData.DbConn.Password;
            }
            else
                GetCryptedUser(LogonData.Database, username, LogonData.Password, out mandantbez, out crypt_user, out crypt_pass);
            // Derived from the plain password, which the instance keeps in no other form.
            CryptoPassX64 = PublicCryptoClass.EncryptStringX64(LogonData.Password, DateTime.MinValue, 0);
            try
            {
                // Reuses an open LogonData connection, or opens a raw one with the encrypted
                // credentials. From here on Datenbankverbindung, which is DbConnection.Current,
                // points to it.
                DatabaseLibrary.DbConnection.Current.ReplaceMainConnection(LogonData.DbConn?.State == System.Data.ConnectionState.Open ? LogonData.DbConn : new DbConnectionRaw(LogonData.Interface, LogonData.Database, LogonData.Host, LogonData.Port, crypt_user, crypt_pass));
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Fehler bei Anmeldung: " + ex.Message + " Helplink:" + ex.HelpLink + " Typ:" + ex.GetType()?.ToString() + " InnerException:" + ex.InnerException?.Message);
                // The trace keeps the raw text. The rethrown exception passes through
                // Conv_Confidential_Msg, so crypt_user shows as the plain name and crypt_pass as
                // asterisks, and HelpLink is carried over.
                Exception exNEW = new Exception(Conv_Confidential_Msg(ex.Message));
                exNEW.HelpLink = ex.HelpLink;
                throw exNEW;
            }

            if (Datenbankverbindung.DbType == DB_TYPE.MySql)
            {
                object UUID = null, Slave_Status = null;
                try
                {
                    Datenbankverbindung.EnableExceptions();
                    // A non-empty first column from SHOW SLAVE STATUS marks a replica. If that
                    // statement fails, the Slave_running status variable is read instead.
                    UUID = Datenbankverbindung.getScalar("SHOW SLAVE STATUS");
                }
                catch
                {
                    Slave_Status = Datenbankverbindung.getScalar("SHOW STATUS LIKE 'Slave_running'");
                }

                // Wenn die Datenbank Slave ist, kann mit ihr nicht gearbeitet werden.
                bool bSLAVE = false;
                // Example: a Slave_Status of "on " becomes "ON" after Trim and ToUpper and counts
                // as a replica. When the fallback was not needed, any non-blank UUID counts as a
                // replica.
                if (Slave_Status != null)
                {
                    string Slave_running = Slave_Status.ToString().Trim().ToUpper();
                    if (Slave_running == "ON" || Slave_running == "1")
                        bSLAVE = true;
                }
                else if (UUID != null && UUID.ToString().Trim() != "")
                    bSLAVE = true;

                if (bSLAVE)
                {
                    Datenbankverbindung.Close();
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Datenbank läuft im SLAVE-Modus.\nZEPHIR Avenue kann nicht mit dieser Datenbank arbeiten.\n\nBitte wenden sie sich an ihren Datenbankadministrator."), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ID = 0;
                    throw new Exception();
                }
            }
            else if (Datenbankverbindung.DbType == DB_TYPE.PostgreSql)
                table = "benutzer";

            // Mandant.Current is created from this instance only after the connection swap and the
            // table choice, and its lock flag is read right below.
            Mandant.Current = new Mandant(this);

            // A locked mandant blocks the login unless MandOverride or SkipLoginChecks is set. The
            // names boss and admin (DefaultAdminUser) only get a warning and carry on.
            if (!MandOverride && !LogonData.SkipLoginChecks && Mandant.Current.Sperre)
            {
                if (DefaultAdminUser)
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Der Mandant '{0}' wurde gesperrt.\n\nAufgrund ihrer administrativen Berechtigung wird ihnen trotzdem der Zugriff gewährt.\n\nBitte prüfen Sie ob gerade ein Update bzw. eine Wartung der Datenbank durchgeführt wird .", Mandant.Current.Datenbank), Sprachtools.S_Hinweis, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                {
                    Datenbankverbindung.Close();
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Der Mandant '{0}' wurde gesperrt.\nBitte wenden sie sich an ihren Datenbankadministrator.", Mandant.Current.Datenbank), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ID = 0;
                    throw new Exception();
                }
            }
            // With SkipLoginChecks, or when LogonData.UserID and the current ID are both non-zero,
            // the ID comes from LogonData. Otherwise it is looked up by name in the chosen table,
            // and GetUserID throws if there is no row.
            if (LogonData.SkipLoginChecks || (LogonData.UserID != 0 && UserID != 0))
                ID = LogonData.UserID;
            else
            {
                ID = 0;
                ID = GetUserID(Datenbankverbindung, username, table);
            }

            if(!LogonData.SkipLoginChecks)
            {
                // Only the exact text "1" counts as locked. The check is skipped entirely with
                // SkipLoginChecks.
                if (Datenbankverbindung.gettext($"SELECT bGesperrt FROM {table} WHERE UserID={ID}") == "1")
                {
                    Datenbankverbindung.Close();
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Der User '{0}' wurde gesperrt.\nBitte wenden sie sich an ihren Datenbankadministrator.", username), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ID = 0;
                    throw new Exception();
                }
            }

            // Makes this instance Current for a moment when no logged-in Current exists, so that
            // the profile and Current.IsoCode can be resolved. It is reset right after the culture
            // update, and Current is assigned for real further below.
            bool bXXX = false;
            if (Current == null || !Current.eingeloggt)
            {
                Current = this;
                bXXX = true;
            }
            // The profile is bound to this instance only when SetProfileUser was passed.
            profile = Profile.Laden(ID, SetProfileUser ? this : null);

            // When the profile gives no culture name, the ISO code decides. Example: "spa" maps to
            // es-CO, and "eng" maps to en-150 when AnalyzeOS returns 1 and to en-GB otherwise.
            // Unknown codes fall back to de-DE.
            string UICultName = CultureName;
            if (string.IsNullOrEmpty(UICultName))
            {
                UICultName = (isoCode == null ? Current.IsoCode : isoCode).ToString() switch
                {
                    "deu" => KulturDEDE,
                    "esp" or "spa" => KulturSPAKOL,
                    "eng" or "eng-eu" or "eng-150" => DbTools.AnalyzeOS() switch
                    {
                        1 => KulturENGEU,
                        _ => KulturENGGB
                    },
                    "fre" => KulturFRFR,
                    _ => KulturDEDE
                };
            }
            DbTools.Update_CurrentCulture(UICultName);
            if (bXXX) Current = null;

            // Finds this connection's client address. On PostgreSQL the query returns a single row
            // with the connection ID and "addr:port"; on MySQL the process list is scanned until
            // the Id equals ConnectionID. Any failure leaves IP and Host unset.
            try // Security stuff
            {
                string strLoginStatement = (Datenbankverbindung.DbType == DB_TYPE.PostgreSql) ?
                    $"SELECT {Datenbankverbindung.ConnectionID} AS id,(rtrim(inet_client_addr()::text,'/32') || ':' || inet_client_port()::text) AS host" :
                    "SHOW FULL PROCESSLIST";
                using (DataReaderEx sdr = Datenbankverbindung.getResultReaderEx(strLoginStatement))
                {
                    while (sdr.Read())
                    {
                        if (sdr.GetInt32("Id") == Datenbankverbindung.ConnectionID)
                        {
                            Host = sdr.GetString("Host");
                            // Example: a Host of "somehost:50312" gives "somehost", which Resolver
                            // turns into a dotted address. If that yields nothing, a parameterless
                            // Resolver supplies the address instead.
                            string[] str = Host.Split(':');

                            IP = new Resolver(str[0]).DottetAddress(0);
                            if (string.IsNullOrEmpty(IP))
                                IP = new Resolver().DottetAddress(0);
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            // Both values are replaced by empty strings when unset, because they are written into
            // dbverbindungen below.
            if (IP == null)
                IP = "";
            if (Host == null)
                Host = "";
            // Marks the row as logged in, adds one to Logins and stores the server connection ID
            // in CurrentPort. LogoutEx resets bEingeloggt and CurrentPort. The counter is then
            // read back into the Logins property.
            Datenbankverbindung.nonquery($@"UPDATE {table} SET Logins=Logins+1,bEingeloggt=1," +
                $"dateEingeloggt={Datenbankverbindung.Functions.DateAndTime.ExpressionString},CurrentPort={Datenbankverbindung.ConnectionID} " +
                $"WHERE UserID={ID}");
            Logins = (int)Datenbankverbindung.getSingleRow_Raw($@"SELECT Logins FROM {table} WHERE UserID={ID}")[0];

            // Noch keine Sitzung geöffnet
            bool bOpenSession = false;
            // Only the first logon in the process, or the first one after the previous Current
            // logged out, becomes Current. Any later logon instance leaves Current alone and gets
            // no principal.
            if (Current == null || !Current.eingeloggt)
            {
                Current = this;
                CurrentUserChanged?.Invoke(null, null); //bei Aufruf dann darf aktueller User nicht null sein!
                bOpenSession = true;
                string DB;
                try
                {
                    // Logs the connection string only up to "UID", so the credentials that follow
                    // stay out of the log; "server=h;database=d;UID=x;PWD=y" logs
                    // "server=h;database=d;". Without "UID", IndexOf gives -1, Substring throws
                    // and the mandant name is logged instead.
                    DB = Current.Datenbankverbindung.ConnectionString;
                    DB = DB.Substring(0, DB.IndexOf("UID"));
                }
                catch
                {
                    DB = mandantbez;
                }
                DatabaseLibrary.Misc.Log.Logger($"{DateTime.Now:yyyy-MM-ddTHH:mm:ss.fff} 000000 V {DB}", true);
            }

            CallaTia.Lizenzen.InitConnection(Datenbankverbindung.Interface, Datenbankverbindung.Server, Datenbankverbindung.Port);
            // Setting Eingeloggt to true runs the getter's duplicate-login check. If the user is
            // already active, it calls LogoutEx(false) and throws ApplicationException with
            // HelpLink "#1000"; otherwise it records LoginTime.
            Eingeloggt = true;
            rechte = new Rechte(this);

            // Load can run only now that ID is resolved, and Laden2 loads the group data that
            // Read_User_Gruppen needs further down.
            Load();
            Laden2();
            menuVerwaltung = new MenuVerwaltung(this);
            StationKey = CallaTia.Lizenzen.StationKey;

            // lösche alle Dbverbindungeneinträge, die diesem User gehören
            // und nicht schon mit einem Logout versehen sind
            List<int> registrierteVerbindungen = Datenbankverbindung.getSingleColumn_Int32($"SELECT ConnID FROM dbverbindungen WHERE UserID={ID} AND dateLogout IS NULL ");
            string s = "";
            foreach (int i in registrierteVerbindungen)
                s += "," + i.ToString();
            if (!string.IsNullOrEmpty(s))
            {
                s = s.Substring(1);
                Datenbankverbindung.nonquery($"UPDATE dbverbindungen SET dateLogout=dateLogin WHERE ConnID in ({s})");
            }

            // For these two login names only, unfinished rows in mydatabestandsabgleichlog are
            // closed with their start time and status 2.
            switch (username)
            {
                case "Lagerbenutzer":
                case "Kardex":
                    Datenbankverbindung.nonquery($"UPDATE mydatabestandsabgleichlog SET ZeitpunktEnde=ZeitpunktStart, estatus = {2} WHERE UserID={ID} AND ZeitpunktEnde IS NULL");
                    break;
            }

            // Registers this session. Ticks holds the machine uptime in milliseconds, which
            // GetLastTimestamp later compares to detect a reboot of the same station. The returned
            // ConnID is kept so LogoutEx can stamp the logout.
            VerbindungsID = Datenbankverbindung.InsertValues_ID("dbverbindungen",
                new("aIP", IP),
                new("UID", StationKey),
                new("aHost", Host),
                new("aComment", asyVers), // u.a. AssemblyVersion anstatt Application.ProductVersion.ToString()
                new("aUserName", username),
                new("dateLogout", DBNull.Value),
                new("MandantenspracheID", Profile.MandSprachID),
                new("dateLogin", Datenbankverbindung.Functions.DateAndTime.ExpressionValue),
                new("ThreadID", Datenbankverbindung.ConnectionID),
                new("Ticks", UpTime_Ticks()),
                new("UserID", ID));

            // Must follow Load, which supplies blobRollenRechte, and Laden2, which supplies the
            // groups and the tree. GeneratePricipal below reads the result.
            Read_User_Gruppen();

            konfig = new Konfiguration(this);
            konfig.Laden2();
            if (bOpenSession)
                GeneratePricipal();
        }

        /// <summary>
        /// The finalizer only clears the login flag through Logout. It does no database work.
        /// </summary>
        ~User()
        {
            Logout();
        }

        /// <summary>
        /// False when no Current exists, because a null ID never equals UserID.
        /// </summary>
        public bool PrimaryUser => Current?.ID == UserID;

        public Konfiguration Konfig
        {
            get
            {
                if (konfig == null)
                {
                    konfig = new Konfiguration(this);
                    konfig.Laden2();
                }
                return konfig;
            }
        }

        /// <summary>
        /// Loads the profile with this instance as owner on first access. The logon constructor
        /// passes an owner only when SetProfileUser was given.
        /// </summary>
        public Profile Profile
        {
            get
            {
                if (profile == null) profile = Profile.Laden(ID, this);
                return profile;
            }
        }

        public bool ProfileLoaded => profile != null;

        public ZephirColorSet ZephirColorSet => Profile.ZephirColorSet;

        /// <summary>
        /// The session user, set only by the logon constructor and cleared by LogoutEx. Many
        /// instance and static members dereference it, so they need an active session.
        /// </summary>
        public static User Current { get; private set; }

        /// <summary>
        /// Returns a fixed 240 x 320 rectangle when the registry value "Mini Scanner" is "1", and
        /// the primary screen bounds otherwise. Registry errors count as "not set".
        /// </summary>
        public static Rectangle Screen_PrimaryScreen_Bounds
        {
            get
            {
                bool miniScanner = false;
                try
                {
                    using (RegistryKey AutorunKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR"))
                    {
                        if (AutorunKey != null)
                        {
                            try
                            {
                                miniScanner = AutorunKey.GetValue("Mini Scanner", "0").ToString() == "1";
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }
                if (!miniScanner)
                    return Screen.PrimaryScreen.Bounds;
                return new Rectangle(0, 0, 240, 320);
            }
        }

        /// <summary>
        /// If reading the profile language fails, a new Sprache(1) is stored in the profile and
        /// returned.
        /// </summary>
        public Sprache Sprache
        {
            get
            {
                try { return Profile.Sprache; }
                catch { return Profile.Sprache = new Sprache(1); }
            }
        }

        /// <summary>
        /// Resolved once and cached. A later change of the override or the profile needs
        /// ReloadSprache to update it.
        /// </summary>
        public Globalization.IsoCode IsoCode
        {
            get
            {
                if (isoCode == null)
                {
                    string sp639_2b = null, culturename = null;
                    // Rows for the user's profiles, with the default profile sorted first, so Read
                    // takes the default profile's language.
                    string defaultQuery =
                        "SELECT sp.ISO639_2B,ms.aCultureName,IFNULL(pf.bDefault,0) AS pfDefault " +
                        $"FROM profiles pf JOIN mandantensprache ms ON ms.MandantenspracheID=pf.MandSprachID " +
                        $"JOIN sprache sp ON ms.SprachID=sp.glSprachID" +
                        $" WHERE pf.UserID={ID}" +
                        " ORDER BY pfDefault DESC";
                    string cachedQuery = "SELECT * FROM mandantensprache WHERE MandantenspracheID=" + Sprache.overrideMandSprachID;

                    // When Sprache.overrideMandSprachID is set (not -1), the mandantensprache row
                    // with that ID is read instead of the profile languages.
                    using (DataReaderEx reader = Datenbankverbindung.getResultReaderEx(Sprache.overrideMandSprachID == -1 ? defaultQuery : cachedQuery))
                    {
                        if (reader.Read())
                        {
                            sp639_2b = reader.GetString("ISO639_2B");
                            culturename = reader.GetString("aCultureName");
                        }
                    }

                    // Falls back to the language of the mandant when neither query delivered
                    // anything.
                    if (sp639_2b == null && culturename == null)
                    {
                        using (DataReaderEx reader = Datenbankverbindung.getResultReaderEx("SELECT s.ISO639_2B,ms.aCultureName FROM mandant m JOIN sprache s ON m.SprachID=s.glSprachID LEFT JOIN mandantensprache ms ON s.glSprachID=ms.SprachID"))
                        {
                            if (reader.Read())
                            {
                                sp639_2b = reader.GetNullsafeString(0).Trim();
                                culturename = reader.GetNullsafeString(1).Trim();
                            }
                        }
                    }
                    // A code that is empty or not three characters long is passed as null; "de"
                    // becomes null while "deu" is used as is.
                    isoCode = Globalization.IsoCode.GetByCode(string.IsNullOrEmpty(sp639_2b) || (sp639_2b.Length != 3) ? null : sp639_2b, true);
                    // CultureName is set only when a culture name was found. Otherwise the
                    // callers' ISO-code mapping chooses the culture.
                    if (!string.IsNullOrEmpty(culturename))
                        CultureName = culturename;
                }
                return isoCode;
            }
        }

        public MenuVerwaltung MenuVerwaltung
        {
            get
            {
                if (menuVerwaltung == null) menuVerwaltung = new MenuVerwaltung(this);
                return menuVerwaltung;
            }
        }

        /// <summary> Rechteverwaltung </summary>
        [ZephirNonSerialisable]
        public Rechte Rechte
        {
            get
            {
                // Created on first access. The logon constructor replaces it twice while it logs
                // in.
                if (rechte == null) rechte = new Rechte(this);
                return rechte;
            }
        }

        /// <summary> Zeitpunkt des Login </summary>
        [ZephirNonSerialisable]
        public DateTime LoginTime { get; private set; }

        /// <summary> Anschrift </summary>
        public Anschrift Anschrift
        {
            get
            {
                // Load resets anschrift to null, so the next access rebuilds the address from the
                // freshly read anschriftID.
                if (anschrift == null) anschrift = new Anschrift(anschriftID);
                return anschrift;
            }
        }

        /// <summary> Adresse der Firmenzentrale </summary>
        public Anschrift Hauptniederlassunganschrift
        {
            get
            {
                // Reading HauptniederlassungID first also fills hauptniederlassungAnschriftID.
                // Without a resolved main branch the mandant's address is used, and either result
                // stays cached for the life of the instance.
                if (DatensatzToolkit.IsValidID(HauptniederlassungID) && hauptniederlassungAnschrift == null && DatensatzToolkit.IsValidID(hauptniederlassungAnschriftID))
                    hauptniederlassungAnschrift = new Anschrift(hauptniederlassungAnschriftID);
                else if (hauptniederlassungAnschrift == null)
                    hauptniederlassungAnschrift = Mandant.Current.Anschrift;
                return hauptniederlassungAnschrift;
            }
        }

        /// <summary> Adresse der Niederlassung </summary>
        public Anschrift Niederlassunganschrift
        {
            get
            {
                // Works like the main-branch address: NiederlassungID resolves both IDs, the
                // mandant's address is the fallback, and the first result is kept.
                if (DatensatzToolkit.IsValidID(NiederlassungID) && niederlassungAnschrift == null && DatensatzToolkit.IsValidID(niederlassungAnschriftID))
                    niederlassungAnschrift = new Anschrift(niederlassungAnschriftID);
                else if (niederlassungAnschrift == null)
                    niederlassungAnschrift = Mandant.Current.Anschrift;
                return niederlassungAnschrift;
            }
        }

        /// <summary>
        /// Example: main branch OrtID 12 and branch OrtID 12 give [12]; 12 and 30 give [12, 30]. An
        /// OrtID of 0 is never added.
        /// </summary>
        public List<int> Orte
        {
            get
            {
                List<int> vollerOrtsliste = new List<int>();
                int orid = Hauptniederlassunganschrift.OrtID;
                if ((orid) != 0)
                    vollerOrtsliste.Add(orid);
                int orid2 = Niederlassunganschrift.OrtID;
                if (orid2 != 0 && orid != orid2)
                    vollerOrtsliste.Add(orid2);
                return vollerOrtsliste;
            }
        }

        [ZephirNonSerialisable] public ZephirDate AngelegtAm { get; set; }
        [ZephirNonSerialisable] public ZephirDate GeändertAm { get; set; }

        /// <summary> Verbindung zur Datenbank </summary>
        [ZephirNonSerialisable]
        public DbConnection Datenbankverbindung => DbConnection.Current;

        /// <summary>
        /// Exactly the names boss and admin. Such users get every role in Read_User_Gruppen and may
        /// log into a locked mandant.
        /// </summary>
        public bool DefaultAdminUser => username is "boss" or "admin";

        public bool Deleted { get; private set; }

        /// <summary> Zeigt an, ob User editieren darf </summary>
        public bool Editiermodus => true;

        /// <summary> Der User hat sich am System angemeldet </summary>
        public bool Eingeloggt
        {
            // Decides whether this user is already active elsewhere. On MySQL it inspects the
            // server's process list and the last alive timestamp. PostgreSQL always answers false,
            // and other database types throw.
            get
            {
                switch (Datenbankverbindung.DbType)
                {
                    case DB_TYPE.MySql:
                        bool LoginZweimal = false;
                        // With the same encrypted login as Current, the process list shows whether
                        // another connection of that login is alive. With a different login, the
                        // process list cannot tell, and only the timestamp test below decides.
                        if (EncryptedLogin == Current.EncryptedLogin)
                        {
                            string currentConnectionID = Current.Datenbankverbindung.ConnectionID.ToString();
                            // Age limit in seconds for the process list rows: 660 when the running
                            // application package is Services, 330 otherwise.
                            List<string[]> TheList = GetProcessList(EncryptedLogin, (Tools.CurrentAnwendung.ZephirPaket == Tools.ZephirPaket.Services) ? 660 : 330);
                            // Host of this process's own connection, or empty when it is not in
                            // the list.
                            string tVarHost = TheList.Where(w => w[1] == currentConnectionID).FirstOrDefault()?[3] ?? string.Empty;
                            // Any other connection of the same login from a different host means
                            // the user is logged in elsewhere. One from the same host only marks a
                            // possible second login on this machine.
                            foreach (var SL in TheList)
                            {
                                if (SL[1] != currentConnectionID)
                                {
                                    if (SL[3] != tVarHost)
                                        return true;
                                    else
                                        LoginZweimal = true;
                                }

                            }
                        }
                        else
                            LoginZweimal = true;

                        // Example: with a second login on the same host, an alive stamp 200 s old
                        // counts as logged in and one 400 s old does not. A detected restart also
                        // cancels it. GetLastTimestamp runs before !bRestarted is read, so the
                        // flag is always fresh.
                        if (LoginZweimal)
                        {
                            if ((Datenbankverbindung.GetDateTime(false).Subtract(this.GetLastTimestamp()) <= new TimeSpan(0, 0, 330)) && !bRestarted)
                                return true;
                        }
                        return false;
                    case DB_TYPE.PostgreSql:
                        return false;
                    default:
                        throw new Exception(Sprachtools.Translate("Eingeloggt: Der Datenbanktyp wird noch nicht unterstützt."));
                }
            }
            // Setting true throws when the getter already sees an active login, after closing this
            // connection's session without touching the database. Setting false only clears the
            // flag.
            set
            {
                if (value)
                {
                    if (Eingeloggt)
                    {
                        LogoutEx(false);
                        throw new ApplicationException(Current?.Datenbankverbindung == null ? strings.SiesindbereitsandieserDatenbankangemeldet : Sprachtools.Translate("Sie sind bereits an dieser Datenbank angemeldet."))
                        { HelpLink = "#1000" };
                    }
                    try
                    {
                        // Server time is preferred, and local time is used when the server cannot
                        // be asked.
                        LoginTime = Datenbankverbindung.GetDateTime(false);
                    }
                    catch
                    {
                        LoginTime = DateTime.Now;
                    }
                }
                eingeloggt = value;
            }
        }

        [ZephirNonSerialisable]
        public bool Gesperrt { get; set; }

        public string IP { get; }
        public string Host { get; }
        public bool IsNew { get; private set; }
        public bool Modified { get; private set; }
        public int PersonID { get; set; }

        /// <summary>
        /// Null for every type other than Mitarbeiter and Leiharbeiter.
        /// </summary>
        public PersonalTable PersonalTable =>
            Benutzertyp == Benutzertyp.Mitarbeiter ? PersonalTable.Mitarbeiter :
            Benutzertyp == Benutzertyp.Leiharbeiter ? PersonalTable.Leiharbeiter :
            null;

        public int BereichsID { get; set; }    // ist die BezirksiD des Benutzers

        /// <summary>
        /// Resolved once through HauptNiederlassungidAusgabe, which also fills the address ID used
        /// by Hauptniederlassunganschrift.
        /// </summary>
        public int HauptniederlassungID
        {
            get
            {
                if (hauptniederlassungID == -1)
                {
                    List<int> l = HauptNiederlassungidAusgabe();
                    // With fewer than two values, meaning there is no main branch row, the ID
                    // stays -1 and the lookup repeats on the next read.
                    if (l.Count >= 2)
                    {
                        hauptniederlassungID = l[0];
                        hauptniederlassungAnschriftID = l[1];
                    }
                }
                return hauptniederlassungID;
            }
        }
        public int ID { get; private set; }
        public int Logins { get; }
        public int MenuVersID { get => MenuVerwaltung.ID; set => MenuVerwaltung.ID = value; }
        /// <summary>
        /// Resolves the nearest branch above the user's area. Employees and temporary workers use
        /// the area stored on their personnel row, while everyone else uses BereichsID or falls
        /// back to the main branch.
        /// </summary>
        public int NiederlassungID
        {
            get
            {
                if (niederlassungID == -1)
                {
                    List<int> l;
                    if (Benutzertyp == Benutzertyp.Mitarbeiter || Benutzertyp == Benutzertyp.Leiharbeiter)
                    {
                        string table;
                        // The local table string carries the WHERE clause and hides the field of
                        // the same name. Example: "personal WHERE PersID=42" makes the query
                        // "SELECT BereichID FROM personal WHERE PersID=42".
                        if (Benutzertyp == Benutzertyp.Mitarbeiter)
                            table = "personal WHERE PersID=" + PersonID;
                        else if (Benutzertyp == Benutzertyp.Leiharbeiter)
                            table = "leiharbeiter WHERE LeihArbID=" + PersonID;
                        else
                        {
                            l = HauptNiederlassungidAusgabe();
                            if (l.Count >= 2)
                            {
                                niederlassungID = l[0];
                                niederlassungAnschriftID = l[1];
                            }
                            return niederlassungID;
                        }
                        niederlassungID = -1;
                        // Runs on Current's connection. A missing area, or a lookup that throws,
                        // falls through to the main branch below.
                        object bezID = Current.Datenbankverbindung.getScalar($"SELECT BereichID FROM {table}");
                        if (bezID != null)
                        {
                            int BereicheID = Convert.ToInt32(bezID);
                            try
                            {
                                l = NiederlassungidAusgabe(BereicheID);
                                if (l.Count >= 2)
                                {
                                    niederlassungID = l[0];
                                    niederlassungAnschriftID = l[1];
                                }
                            }
                            catch (Exception)
                            {
                                niederlassungID = -1;
                            }
                        }
                        if (niederlassungID == -1)
                        {
                            l = HauptNiederlassungidAusgabe();
                            if (l.Count >= 2)
                            {
                                niederlassungID = l[0];
                                niederlassungAnschriftID = l[1];
                            }
                        }
                    }
                    else
                    {
                        // An invalid BereichsID goes straight to the main branch.
                        l = DatensatzToolkit.IsValidID(BereichsID) ?
                            NiederlassungidAusgabe(BereichsID) :
                            HauptNiederlassungidAusgabe();
                        if (l.Count >= 2)
                        {
                            niederlassungID = l[0];
                            niederlassungAnschriftID = l[1];
                        }
                    }
                }
                return niederlassungID;
            }
        }

        /// <summary>
        /// Reading it loads the profile if it is not loaded yet. Every settings query in this class
        /// depends on it.
        /// </summary>
        public int ProfileID => Profile.ID;

        [ZephirNonSerialisable]
        public int UserID => ID;

        [ZephirNonSerialisable]
        public int VerbindungsID { get; }

        public string Abteilung { get; set; }

        /// <summary> Gibt das Verzeichnis im Application-Data-Verzeichnis des Users zurück,
        ///     in dem die Einstellungsdatei etc. abgelegt werden kann, </summary>
        [ZephirNonSerialisable]
        public static string AppDataPath
        {
            // Creates a fixed subfolder under LocalApplicationData on first use. Any error falls
            // back to the application's startup folder.
            get
            {
                if (!string.IsNullOrEmpty(appDataPath))
                    return appDataPath;
                try
                {
                    appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZEPHIR Avenue";
                    new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, appDataPath);
                    if (!Directory.Exists(appDataPath))
                        Directory.CreateDirectory(appDataPath);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "AppDataPath");
                    appDataPath = Application.StartupPath;
                }
                // The trailing backslash is added only once, because every later call returns the
                // cached value before reaching this line.
                appDataPath += @"\";
                return appDataPath;
            }
        }
        /// <summary>
        /// Set only by the IsoCode getter, when a culture name is stored for the language.
        /// </summary>
        public string CultureName { get; private set; }

        public string EMail
        {
            get
            {
                return email;
            }
            set
            {
                // Null is stored as an empty string, so the getter never returns null after a set.
                email = value ?? "";
            }
        }

        /// <summary> Benutzer-Logindaten </summary>
        [ZephirNonSerialisable]
        internal string EncryptedLogin
        {
            get { return crypt_user; }
            // Encrypts the given plain name with the lowercased mandant name, and PostgreSQL role
            // names are lowercased again afterwards. Example: name "anna" with mandant "Firma"
            // encrypts "anna@firma".
            set
            {
                crypt_user = CryptoClass.Crypt(value + "@" + mandantbez.ToLower());
                if (Datenbankverbindung.DbType == DB_TYPE.PostgreSql)
                    crypt_user = crypt_user.ToLower();
            }
        }

        /// <summary> Benutzer-Passwort </summary>
        [ZephirNonSerialisable]
        internal string EncryptedPassword
        {
            get { return crypt_pass; }
            // Encrypts "username:password@mandant" with the mandant lowercased, so username must
            // already hold the final name. PostgreSQL uses Crypt2 instead of Crypt. Setting
            // bNewPassword makes the next Save apply the password.
            set
            {
                crypt_pass = Datenbankverbindung.DbType == DB_TYPE.PostgreSql ?
                    CryptoClass.Crypt2(username + ":" + value + "@" + mandantbez.ToLower()) :
                    CryptoClass.Crypt(username + ":" + value + "@" + mandantbez.ToLower());
                bNewPassword = true;
            }
        }

        public string Fax { get; set; }
        public string Funktion { get => funktion; set => funktion = value ?? ""; }
        public string Mobil { get; set; }
        public string Nachname { get => nachname; set => nachname = value ?? ""; }
        /// <summary>
        /// Both SMTP getters return an empty string for null. Save stores an empty user name as
        /// NULL.
        /// </summary>
        public string SMTP_Password { get => smtpPassword ?? ""; set => smtpPassword = value; }
        public string SMTP_Username { get => smtpUsername ?? ""; set => smtpUsername = value; }
        public string Telefon { get; set; }

        public string Username
        {
            // The name is converted by Unicode2Ansi_String before it is stored, so the value read
            // back may differ from the value set.
            set => username = PublicCryptoClass.Unicode2Ansi_String(value);
            get => username;
        }

        public string UserNummer { get; set; }
        /// <summary>
        /// Example: Vorname "Anna" with an empty Nachname gives "Anna". When both are empty,
        /// Username is returned, or an empty string if that is null.
        /// </summary>
        public string VollName
        {
            get
            {
                string vol = (vorname + " " + nachname).Trim();
                if (!string.IsNullOrWhiteSpace(vol))
                    return vol;
                return username ?? string.Empty;
            }
        }

        public string Vorname { get => vorname; set => vorname = value ?? ""; }
        public string VorwahlFestnetz { get; set; }
        public string VorwahlMobil { get; set; }
        /// <summary>
        /// Returns true when the name is taken or when the check fails in any way. Callers treat
        /// true as "do not create or rename". With MsgBox the reason is shown to the user.
        /// </summary>
        internal bool CheckUser(string New_name, bool MsgBox)
        {
            // Encrypted server login for the candidate name, looked up in mysql.user or pg_roles.
            // PostgreSQL role names are compared in lower case.
            string cNew_name = CryptoClass.Crypt(New_name + "@" + mandantbez);
            try
            {
                string sql;
                if (Datenbankverbindung.DbType == DB_TYPE.MySql)
                    sql = $"SELECT COUNT(*) FROM mysql.user WHERE User='{cNew_name}'";
                else if (Datenbankverbindung.DbType == DB_TYPE.PostgreSql)
                    sql = $"SELECT COUNT(*) FROM pg_roles WHERE rolname='{cNew_name.ToLower()}'";
                else
                    throw new NotSupportedException(Datenbankverbindung.DbType.ToString());
                string userTableQuery = $"SELECT COUNT(*) FROM {table} WHERE aUserName={DbTools.ValueToDBValue(New_name)}";
                // A matching row in the application table alone already reports the name as taken.
                if (Convert.ToInt32(Datenbankverbindung.getScalar(userTableQuery)) != 0)
                {
                    if (MsgBox)
                        VerweisManager.SendeNachricht(Sprachtools.Translate("Es existiert bereits ein Datensatz mit dem Benutzernamen '{0}'\nbitte wählen Sie einen anderen Benutzernamen.", New_name));
                    return true;
                }
                Convert.ToInt32(Datenbankverbindung.getScalar(sql));
                if (Datenbankverbindung.DbType == DB_TYPE.MySql)
                    Convert.ToInt32(Datenbankverbindung.getScalar($"SELECT COUNT(*) FROM mysql.db WHERE User='{cNew_name}' AND db='{Datenbankverbindung.Database}'"));
                // The second test compares the counts as text. Anything but "0" in the user table
                // or in the server's login list counts as taken.
                if (Datenbankverbindung.gettext(userTableQuery) != "0" || Datenbankverbindung.gettext(sql) != "0")
                {
                    if (MsgBox)
                        VerweisManager.SendeNachricht(Sprachtools.Translate("Es existiert bereits ein Datensatz mit dem Benutzernamen '{0}'\nbitte wählen Sie einen anderen Benutzernamen.", New_name));
                    return true;
                }
                else
                    return false;
            }
            catch (ZephirException ex)
            {
                // An ACCESS_DENIED error additionally explains that a privileged table could not
                // be read. The result is still "taken".
                if (ex.dbException == DB_EXCEPTIONS.ACCESS_DENIED)
                    VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Der Zugriff auf eine privilegierte {0}-Tabelle wurde verweigert.\n\nBitte wenden Sie sich an ihren Datenbank-Administrator.", Datenbankverbindung.DbType.ToString()), Sprachtools.Translate("Benutzer überprüfen"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return true;
            }
            catch
            {
                // Any other failure also counts as taken.
                return true;
            }
        }

        /// <summary> Errechnet einen eindeutigen Hash für ein Modul-Objekt </summary>
        /// <param name="Module"></param>
        /// <returns></returns>
        private int CodeFromType(Type Module)
        {
            // Builds a hash of the assembly-qualified name concatenated with the full name through
            // string.GetHashCode. UserSettingsWhereCond uses it as the module code.
            return (Module.AssemblyQualifiedName + Module.FullName).GetHashCode();
        }

        /// <summary> Ersetzt in einer Fehlermeldung niemals angezeigte Logindaten durch ersetzende Werte. </summary>
        /// <param name="MSG"> Fehlermeldungstext </param>
        /// <returns> Fehlermeldungstext ohne Logindaten </returns>
        public string Conv_Confidential_Msg(string MSG)
        {
            // Example: "Access denied for user 'X'" with X equal to crypt_user becomes the plain
            // user name, and any occurrence of crypt_pass becomes "*****".
            if (MSG.IndexOf(crypt_user) != -1)
                MSG = MSG.Replace(crypt_user, username);

            if (MSG.IndexOf(crypt_pass) != -1)
                MSG = MSG.Replace(crypt_pass, "*****");
            return MSG;
        }

        /// <summary> Entfernt einen Nutzerwert aus der aktuellen Einstellungsgruppe des Moduls </summary>
        /// <param name="Wert"> Wert </param>
        public void DeleteNutzereinstellung(string Wert)
        {
            // The delete filters only on aKey, so it removes the key row whatever profile or
            // module uses it. It runs in its own transaction, which is rolled back before the
            // exception is rethrown.
            try
            {
                Datenbankverbindung.BeginTransaction();

                Datenbankverbindung.nonquery("DELETE FROM settingskey WHERE aKey=" + DbTools.ValueToDBValue(Wert));

                Datenbankverbindung.Commit();
            }
            catch (System.Exception)
            {
                Datenbankverbindung.Rollback();
                throw;
            }
        }

        /// <summary> </summary>
        /// <param name="Username"> </param>
        /// <param name="Nummer"></param>
        /// <returns></returns>
        internal int KopiereBenutzer(ref string Username, out string Nummer)
        {
            // Copies this user under an unused name and returns the new UserID, or 0 if the insert
            // gave none. Username comes back holding the name actually used and Nummer the new
            // user number.
            int x_UserID = ID;
            int iRetval_NeueUserID = 0;
            int suffix = 0;
            try
            {
                // Read locks hold the user table and the number table while the free name is
                // searched.
                Datenbankverbindung.Datenbankverbindung.LockTables(table, "READ, LaufendeNummern READ");

                // Benutzernamen generieren, der noch nicht existiert
                string cand = Username;
                // Example: if "meier" and "meier1" exist, the loop tries "meier", "meier1" and
                // "meier2". It stops at "meier2" and writes that back to Username; suffixes are
                // always appended to the original name.
                while (true)
                {
                    if (Datenbankverbindung.gettext($"SELECT COUNT(*) FROM {table} WHERE aUserName=" + DbTools.ValueToDBValue(cand)) == "0")
                    {
                        Username = cand;
                        break;
                    }
                    suffix++;
                    cand = Username + suffix.ToString();
                }
                laufNummer = new LaufnummerAlpha(NummerTyp.User, table, "aUsernummer", null);
                Datenbankverbindung.BeginTransaction();
                // The copy gets its own address record with the same content, so the two users
                // never share an address row.
                Anschrift neueAnschr = new Anschrift(false);
                neueAnschr.Übernehmen(Anschrift);
                neueAnschr.Save();
                DateTime tss = Datenbankverbindung.GetDateTime(false);
                // Copies the source row and overrides what must not be shared: names, contact
                // data, person link, rights blob, menus, login state and counter. Terminal user
                // types keep their type, and every other type becomes Manuell.
                iRetval_NeueUserID = Datenbankverbindung.InsertSelect_ID(
                    table, table, "UserID=" + x_UserID.ToString(),
                    new("aUserName", Username),
                    new("aUserNummer", Nummer = laufNummer.Nummer),
                    new("aName", null),
                    new("aVName", null),
                    new("persID", null),
                    new("eTyp", Benutzertyp.IsTerminalUser ? Benutzertyp.ID : Benutzertyp.Manuell.ID),
                    new("aFunktion", null),
                    new("aAbteilung", null),
                    new("aVorTel", null),
                    new("aTel", null),
                    new("aFax", null),
                    new("aVorHandy", null),
                    new("aHandy", null),
                    new("aEmail", null),
                    new("AnschriftID", neueAnschr.ID),
                    new("dateAngelegt", tss),
                    new("dateLtzAenderung", tss),
                    new("bGesperrt", null),
                    new("CurrentIP", ""),
                    new("CurrentPort", 0),
                    new("bEingeloggt", 0),
                    new("Rechte_UsrGrpMnd", null),
                    new("MenuVersID", null),
                    new("MenuBitArray", null),
                    new("blobRollenRechte", null),
                    new("Logins", 0)
                );
                if (iRetval_NeueUserID > 0)
                {
                    // The copied blob is still encrypted with the source user's ID. It is
                    // decrypted, the key part is dropped, and the copy is saved so that Save
                    // encrypts it again with the new ID.
                    User u = new User(iRetval_NeueUserID, true);
                    MemoryStreamEx ms = new MemoryStreamEx(u.blobRollenRechte);
                    ms.Seek(3, SeekOrigin.Begin);
                    try
                    {
                        // Decrypten
                        int small;
                        // The decrypted bytes at offsets 3 to 6 are dropped: the first three bytes
                        // are kept and everything from offset 7 follows. A 20-byte result
                        // therefore gives a 16-byte blob.
                        byte[] abDecrypted = Rolle.Decrypt_V3(ms, out small).ToArray();
                        u.blobRollenRechte = new byte[abDecrypted.Length - 4];
                        // Key entfernen
                        Array.Copy(abDecrypted, 0, u.blobRollenRechte, 0, 3);
                        Array.Copy(abDecrypted, 7, u.blobRollenRechte, 3, abDecrypted.Length - 7);
                    }
                    catch
                    {
                        // If decryption fails, the copy gets a 3-byte blob, which Save turns into
                        // encrypted data holding only the new ID.
                        u.blobRollenRechte = new byte[3];
                    }
                    u.QueryEditmode();
                    u.Save();
                    u.LeaveEditmode();
                }
                // Copies the picture with VersionHash reset to 0, and the group memberships, to
                // the new UserID.
                Datenbankverbindung.InsertSelect("UserBild", "UserBild", "UserID=" + x_UserID.ToString(),
                                                    new("UserID", iRetval_NeueUserID), new("blobBild", null), new("VersionHash", 0));
                Datenbankverbindung.InsertSelect("User_Gruppen", "User_Gruppen", "UserID=" + x_UserID.ToString(),
                                                    new("UserID", iRetval_NeueUserID), new("GruppenID", null));
                // und jetzt noch den User im relationalem System anlegen
                Rechte.CreateSqlUser(Username, CryptoClass.Crypt(Username + "@" + mandantbez),
                                                CryptoClass.Crypt(Username + ":@" + mandantbez.ToLower()));
                // Commits only after CreateSqlUser created the server login with a password
                // derived from an empty plain password, the "name:@mandant" form.
                Datenbankverbindung.Commit();
            }
            catch (Exception)
            {
                Datenbankverbindung.Rollback();
                throw;
            }
            finally
            {
                // Runs on success and on failure, after Commit or Rollback.
                Datenbankverbindung.UnlockTables();
            }
            return iRetval_NeueUserID;
        }

        /// <summary> Löscht das aktuelle Benutzerverwaltungsobjekt und alle Verweise auf dieses Objekt (z.B. auch die
        ///         Anschrift)  </summary>
        public void Delete()
        {
            // A user that was never saved has no row and no server login, so only IsNew is
            // cleared. Saved users go through DeleteUser, which requires Current to hold the
            // delete right on System_Benutzer_Admin.
            try
            {
                Datenbankverbindung.BeginTransaction();
                if (!IsNew)
                    DeleteUser(Username);
                else IsNew = false;

                // The address is deleted in the same transaction, after the user.
                Anschrift.Delete();
                Datenbankverbindung.Commit();
                Deleted = true;
            }
            catch (System.Exception)
            {
                Datenbankverbindung.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Builds the principal from the Windows identity, or from the user name when that identity
        /// cannot be read. Each effective role becomes a role string, and the result is installed
        /// for the current thread and as the domain's thread default.
        /// </summary>
        private void GeneratePricipal()
        {
            try
            {
                var idWI = WindowsIdentity.GetCurrent();
                identity = new GenericIdentity(idWI.Name, idWI.AuthenticationType);
            }
            catch
            {
                identity = new GenericIdentity(username);
            }
            // Rolle.Null always comes first in the role list, so even a user without any rights
            // has one role. The capacity of Count + 1 fits exactly.
            List<string> ToLogIn = new List<string>(dictRollenRechteEff.Count + 1) { Rolle.Null.ValueHex };
            foreach (var item in dictRollenRechteEff.Keys)
            {
                ToLogIn.Add(item.ValueHex);
            }
            ToLogIn.TrimExcess();
            principal = new GenericPrincipal(identity, ToLogIn.ToArray());
            Thread.CurrentPrincipal = principal;
            try
            {
                // AppDomain.SetThreadPrincipal succeeds only once per domain. Later calls throw
                // and are ignored here, so new threads keep the first principal.
                AppDomain.CurrentDomain.SetThreadPrincipal(principal);
            }
            catch
            {
            }
        }

        /// <summary> Liest einen bool-Nutzerwert für ein Modul </summary>
        /// <param name="Module"> Type des Modules </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Defval"> Standardwert </param>
        /// <returns> Wert aus den Nutzerparametern des Moduls </returns>
        public bool GetBoolValue(Type Module, string Keyname, bool Defval)
        {
            // The key is Module.ToString(), while SetBoolValue(Type) stores under Module.FullName.
            return GetBoolValue(Module.ToString(), Keyname, Defval);
        }

        /// <summary> Liest einen bool-Nutzerwert für ein Modul </summary>
        /// <param name="Module"> Type des Modules </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Defval"> Standardwert </param>
        /// <returns> Wert aus den Nutzerparametern des Moduls </returns>
        public bool GetBoolValue(string Module, string Keyname, bool Defval)
        {
            object o = GetValue(Module, Keyname);
            // A missing setting yields the default. An existing one goes through
            // Convert.ToBoolean, so a stored 1 reads as true.
            if (o != null)
                return Convert.ToBoolean(o);
            return Defval;
        }

        public CheckState GetCheckStateValue(Type Module, string Keyname, CheckState Defval)
        {
            // Stored as a long under Module.FullName, and converted back through int to
            // CheckState.
            return (CheckState)(int)GetLongValue(Module, Keyname, (int)Defval);
        }

        /// <summary> Liest einen DateTime-Nutzerwert für ein Modul </summary>
        /// <param name="Module"> Type des Modules </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Defval"> Standardwert </param>
        /// <returns> Wert aus den Nutzerparametern des Moduls </returns>
        public DateTime GetDateValue(Type Module, string Keyname, DateTime Defval)
        {
            // Only the date's ticks are stored, and the default is truncated too; a default of
            // 14:30 comes back as midnight of the same day.
            return new DateTime(GetLongValue(Module, Keyname, Defval.Date.Ticks));
        }

        /// <summary> Liest einen ganzzahligen Nutzerwert für ein Modul </summary>
        /// <param name="Module"> Type des Modules </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Defval"> Standardwert </param>
        /// <returns> Wert aus den Nutzerparametern des Moduls </returns>
        public int GetIntValue(Type Module, string Keyname, int Defval)
        {
            // Looks up the value under Module.ToString(). Convert.ToInt32 throws if the stored
            // long does not fit into an int.
            object o = GetValue(Module.ToString(), Keyname);
            if (o != null)
                return Convert.ToInt32(o);
            return Defval;
        }

        /// <summary> Liest einen ganzzahligen Nutzerwert für ein Modul </summary>
        /// <param name="Module_Fullname"> Voller Name des Modulobject </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Defval"> Standardwert </param>
        /// <returns> Wert aus den Nutzerparametern des Moduls </returns>
        public int GetIntValue(string Module_Fullname, string Keyname, int Defval)
        {
            object o = GetValue(Module_Fullname, Keyname);
            if (o != null)
                return Convert.ToInt32(o);
            return Defval;
        }

        /// <summary>
        /// Returns the last alive time of this user's newest open connection, or MinValue if there
        /// is none. As a side effect it updates StationKey and bRestarted, which the Eingeloggt
        /// getter relies on.
        /// </summary>
        public DateTime GetLastTimestamp()
        {
            string sql = $"SELECT ConnID,dateLogout,dateLogin,Ticks,UID FROM dbverbindungen" +
                            $" WHERE UserID={ID}" +
                            " AND dateLogout IS NULL" +
                            " AND dateLogin<=NOW()" +
                            " ORDER BY dateLogin DESC LIMIT 1";
            using (DataReaderEx reader = Datenbankverbindung.getResultReaderEx(sql))
            {
                if (reader.Read())
                {
                    StationKey = reader.GetString("UID");
                    // Restart detection runs only when the row comes from this station. Example: a
                    // row with dateLogin 10:00 and 3,600,000 stored ms puts the station start at
                    // 09:00; a current uptime of 600,000 ms at 10:30 puts the boot at 10:20. The
                    // 80 minutes exceed 20 s, so the station has restarted.
                    if (StationKey == Current.StationKey)
                    {
                        TimeSpan tsThisDbverbindungenLogin = new TimeSpan(reader.GetInt64("Ticks") * 10000);
                        DateTime tsThisDbverbindungenStart = reader.GetDateTime("dateLogin").Subtract(tsThisDbverbindungenLogin);
                        TimeSpan tsUpTime = new TimeSpan(UpTime_Ticks() * 10000);
                        DateTime tsUserSystemStart = DateTime.Now.Subtract(tsUpTime);
                        TimeSpan diff = tsThisDbverbindungenStart.Subtract(tsUserSystemStart);
                        bRestarted = Math.Abs(diff.TotalSeconds) > 20;
                    }
                    DateTime? DatLogoutDT = reader.IsDBNull("dateLogout") ? null : reader.GetDateTime("dateLogout");
                    // The alive stamp comes from Lizenzen for that connection ID, and MinValue is
                    // used when it has none. Without any open row, Lizenzen is asked by database
                    // name instead.
                    lastTimestamp = DatLogoutDT.HasValue && DatLogoutDT != DateTime.MinValue ?
                        DateTime.MinValue :
                        CallaTia.Lizenzen.GetConnAliveTS(reader.GetInt32("ConnID"), ID) ?? DateTime.MinValue;
                }
                else
                    lastTimestamp = CallaTia.Lizenzen.GetConnAliveTS(Datenbankverbindung.Database, ID) ?? DateTime.MinValue;
            }
            return lastTimestamp;
        }

        /// <summary> Liest einen Nutzerwert für ein Modul </summary>
        /// <param name="Module"> Type des Modules </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Defval"> Standardwert </param>
        /// <returns> Wert aus den Nutzerparametern des Moduls </returns>
        public long GetLongValue(Type Module, string Keyname, long Defval)
        {
            // Reads the setting under Module.FullName, the same key the Set…Value(Type) overloads
            // write.
            object o = GetValue(Module.FullName, Keyname);
            if (o != null)
                return Convert.ToInt64(o);
            return Defval;
        }

        /// <summary>
        /// Lists the live MySQL connections to the current database. Each entry holds login,
        /// connection Id, age in seconds and host without port. Killed connections and those older
        /// than TimeLimit are skipped, and a null UserName keeps every login.
        /// </summary>
        public List<string[]> GetProcessList(string UserName = null, int TimeLimit = int.MaxValue)
        {
            if (Datenbankverbindung.DbType == DB_TYPE.MySql)
            {
                char[] splitter = { ':' };

                List<string[]> l = new List<string[]>();
                using (DataReaderEx sdr = Datenbankverbindung.getResultReaderEx("SHOW FULL PROCESSLIST"))
                {
                    while (sdr.Read())
                        if (sdr.GetString("db") == Datenbankverbindung.Database &&
                            sdr.GetString("Command") != "Killed" &&
                            sdr.GetInt32("Time") <= TimeLimit)
                            if (UserName == null || sdr.GetString("User") == UserName)
                                l.Add(new string[4] { sdr.GetString("User"), sdr.GetString("Id"), sdr.GetString("Time"), sdr.GetString("Host").Split(splitter, 2)[0] });
                }
                return l;
            }
            else
                throw new Exception(Sprachtools.Translate("GetProcessList(): Der Datenbanktyp wird noch nicht unterstützt."));
        }

        /// <summary> Liest einen Nutzerwert für ein Modul </summary>
        /// <param name="Module_Fullname"> Voller Name des Modulobject </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <returns> Wert aus den Nutzerparametern des Moduls oder null </returns>
        public object GetValue(string Module_Fullname, string Keyname)
        {
            // Always queries through Current's connection, joined by key name and module name, for
            // this instance's ProfileID. It returns whatever getScalar gives when no setting
            // exists.
            return Current.Datenbankverbindung.getScalar("SELECT ue.Value" +
                " FROM usereinstellungen ue JOIN settingskey sk ON ue.settingskeyID=sk.SettingsKeyID AND " +
                "sk.aKey=" + DbTools.ValueToDBValue(Keyname) +
                " JOIN programmmodul pm ON ue.ProgrammModulID=pm.ProgrammModulID AND " +
                "pm.aModul=" + DbTools.ValueToDBValue(Module_Fullname) +
                " WHERE ue.ProfileID=" + ProfileID);
        }

        /// <summary> Prüft, ob einer Rolle dieser Benutzer zugeordnet ist </summary>
        /// <param name="Rolle"> Rollenkonstante </param>
        /// <returns> Gibt <c>true</c> zurück, wenn der Benutzer Mitglied dieser Rolle ist. </returns>
        public bool IsInRolle(Rolle Rolle)
        {
            // Needs a principal, so it works only for the session user or a user refreshed while
            // it was Current.
            if (Rolle == null)
                throw new ArgumentNullException(Sprachtools.Translate("Rolle"));
            return principal.IsInRole(Rolle.ValueHex);
        }

        /// <summary>
        /// True only when every bit of DeleteX is present for the role.
        /// </summary>
        public bool IsInRolle_FullAccess(Rolle Rolle) => RollePermission(Rolle, RolleAccess.DeleteX);

        /// <summary>
        /// Collects the rights blob of every group the user belongs to, plus every group below
        /// those in the tree, each only once. The blobs are then unrolled into role and access
        /// pairs.
        /// </summary>
        private void LadeBerechtigungen_Gruppe()
        {
            listRollenRechteGruppen.Clear();
            SortedList<int, byte[]> SL = new SortedList<int, byte[]>();

            // Gruppen von User laden
            int GrpOrd = zdtUsrGrpRef.GetOrdinal("GruppenID");
            zdtUsrGrpRef.First();
            while (!zdtUsrGrpRef.EOF)
            {
                int iGID = zdtUsrGrpRef.GetInt32(GrpOrd);
                // The SortedList keyed by group ID removes duplicates between memberships and
                // subtrees, and it makes the unroll order follow the group ID.
                if (dictGroups.TryGetValue(iGID, out byte[] bBlob) && !SL.ContainsKey(iGID))
                    SL.Add(iGID, bBlob);
                // The depth counter starts from 0 for every membership, so the depth limit in
                // NextLeaf applies per starting group.
                int level = 0;
                NextLeaf(ref SL, iGID, ref level);
                zdtUsrGrpRef.Next();
            }
            foreach (var item in SL)
            {
                // Each blob is unrolled together with its group ID.
                listRollenRechteGruppen.AddRange(Rolle.Unroll(item.Value, item.Key));
            }
        }

        private void Load()
        {
            // ID 0 means an unsaved user, so nothing is read.
            if (UserID == 0)
                return;

            using (DataReaderEx sdr = Datenbankverbindung.getResultReaderEx("SELECT * FROM " + table + " WHERE UserID=" + UserID))
            {
                // A missing row throws ApplicationException with HelpLink "User::Laden".
                if (!sdr.Read())
                    throw new ApplicationException(Sprachtools.Translate("Der Benutzer wurde nicht gefunden"))
                    { HelpLink = "User::Laden" };
                username = sdr.GetString("aUsername");
                UserNummer = sdr.GetString("aUsernummer");
                vorname = sdr.GetString("aVName");
                nachname = sdr.GetString("aName");
                funktion = sdr.GetString("aFunktion");
                Abteilung = sdr.GetString("aAbteilung");
                VorwahlFestnetz = sdr.GetString("aVorTel");
                Telefon = sdr.GetString("aTel");
                Fax = sdr.GetString("aFax");
                VorwahlMobil = sdr.GetString("aVorHandy");
                Mobil = sdr.GetString("aHandy");
                email = sdr.GetString("aEmail");
                eingeloggt = sdr.GetBoolean("bEingeloggt");
                AngelegtAm = sdr.GetZephirDate("dateAngelegt");
                GeändertAm = sdr.GetZephirDate("dateLtzAenderung");
                Gesperrt = sdr.GetBoolean("bGesperrt");
                BereichsID = sdr.GetNullsafeInt("BereicheID", 0);

                // Rebuilt from the loaded name and the shared mandantbez, so it matches the server
                // login only when mandantbez belongs to this user's mandant.
                crypt_user = CryptoClass.Crypt(username + "@" + mandantbez);
                if (Datenbankverbindung.DbType == DB_TYPE.PostgreSql)
                    crypt_user = crypt_user.ToLower();

                smtpUsername = sdr.GetNullsafeString("aSMTP_User");
                // The stored SMTP password is decrypted here, and Save encrypts it again with
                // CryptPass.
                smtpPassword = CryptoClass.DecryptPass(sdr.GetArray("blobSMTP_Password"));
                blobRollenRechte = sdr.GetArray("blobRollenRechte");
                // An eTyp unknown to GetByID falls back to Manuell.
                Benutzertyp = Benutzertyp.GetByID(sdr.GetInt32("eTyp")) ?? Benutzertyp.Manuell;
                // Dropping the cached address makes the next Anschrift access rebuild it from the
                // new anschriftID.
                anschrift = null;
                anschriftID = sdr.GetInt32("AnschriftID");
                PersonID = 0;
                // For users linked to a person, the name, e-mail and address are taken over from
                // the linked personnel, temporary-worker or supplier row.
                if (Benutzertyp.HasPersonID)
                {
                    PersonID = sdr.GetNullsafeInt("persID", 0);

                    try
                    {
                        // The chosen fragment is completed with "={PersonID}"; for an employee
                        // with PersonID 42 the query reads "SELECT aVName,aName,aEMail,AnschriftID
                        // FROM personal WHERE PersID=42". For suppliers the two company name
                        // fields land in vorname and nachname. An unknown type throws inside the
                        // try and is only reported.
                        string sql =
                                Benutzertyp == Benutzertyp.Mitarbeiter ? "aVName,aName,aEMail,AnschriftID FROM personal WHERE PersID" :
                                Benutzertyp == Benutzertyp.Leiharbeiter ? "aVName,aName,aEMail,AnschriftID FROM leiharbeiter WHERE LeihArbID" :
                                Benutzertyp == Benutzertyp.Lieferant ? "aFirm1,aFirm2,aEmail,AnschriftID FROM kunden WHERE KundenID" :
                                throw new ZephirException("Benutzerverwaltung.User.Laden(): Unbekannter Benutzertyp");
                        using (DataReaderEx reader = Datenbankverbindung.getResultReaderEx($"SELECT {sql}={PersonID}"))
                        {
                            if (reader.Read())
                            {
                                vorname = reader.GetNullsafeString(0);
                                nachname = reader.GetNullsafeString(1);
                                email = reader.GetNullsafeString(2);
                                int anschriftIDNEW = reader.GetInt32(3);
                                // When the user and the person point at the same address row, the
                                // user's reference is cleared. The copy then goes into an
                                // Anschrift built from ID 0 instead of into the shared record.
                                if (anschriftID == anschriftIDNEW)
                                {
                                    anschrift = null;
                                    anschriftID = 0;
                                }
                                Anschrift.Übernehmen(new Anschrift(anschriftIDNEW));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors in the person lookup are reported. The user is still loaded, with
                        // the values read from its own row.
                        VerweisManager.SendeAusnahme(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Loads all group blobs, this user's memberships and the group tree under read locks. It
        /// must run before LadeBerechtigungen_Gruppe, which reads all three.
        /// </summary>
        private void Laden2()
        {
            try
            {
                // Read locks keep the group tables consistent across the three reads. UnlockTables
                // in finally releases them on success and on failure.
                Datenbankverbindung.Datenbankverbindung.LockTables("benutzergruppen", "READ, benutzergruppenref READ, user READ, user_gruppen READ");

                zdtGroups = new ZephirDataTable(Datenbankverbindung, "SELECT GruppenID,blobRollenRechte FROM benutzergruppen");
                zdtGroups.First();
                dictGroups.Clear();
                while (!zdtGroups.EOF)
                {
                    dictGroups.Add(zdtGroups.GetInt32(0), zdtGroups.GetArray(1));
                    zdtGroups.Next();
                }
                // Referenz Groups laden;
                zdtUsrGrpRef = new ZephirDataTable(Datenbankverbindung, $"SELECT * FROM user_gruppen WHERE UserID={UserID}");
                ZephirDataTable zdtGrpRef = new ZephirDataTable(Datenbankverbindung, $"SELECT RootID,NodeID FROM benutzergruppenref ORDER BY RootID,NodeID");
                // The tree rows are ordered by RootID and NodeID. NextLeaf relies on rows with the
                // same parent being adjacent.
                gb1 = Gruppe.Load_gb1(zdtGrpRef);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Datenbankverbindung.UnlockTables();
            }
        }

        /// <summary>
        /// Part of the edit protocol called by KopiereBenutzer. It does nothing, and QueryEditmode
        /// always grants.
        /// </summary>
        public void LeaveEditmode()
        {
        }

        public void Logout()
        {
            // Only clears the flag; no database row or connection is touched.
            Eingeloggt = false;
        }

        /// <summary>
        /// Ends the session. It clears the flag, saves a modified configuration, resets bEingeloggt
        /// and CurrentPort on the user row, stamps the logout on the session's dbverbindungen row,
        /// closes the connection and releases Current. With UpdateDB false the database is left
        /// unchanged.
        /// </summary>
        public void LogoutEx(bool UpdateDB = true)
        {
            if (eingeloggt)
                Logout();
            if (Datenbankverbindung.State == ConnectionState.Open)
            {
                if (UpdateDB)
                {
                    try
                    {
                        // The configuration is saved before the logout flags are written, while
                        // the connection is still open.
                        if (konfig?.Modified == true)
                            konfig.Save();
                        Datenbankverbindung.EnableExceptions();
                        Datenbankverbindung.nonquery($"UPDATE {table} SET bEingeloggt=0,CurrentPort=0 WHERE UserID={ID}");
                        if (VerbindungsID != 0)
                        {
                            Datenbankverbindung.EnableExceptions();
                            // VerbindungsID is 0 for instances that never registered a session,
                            // and then no dbverbindungen row is touched.
                            Datenbankverbindung.UpdateValues("dbverbindungen", $"ConnID={VerbindungsID}",
                                new Parameter("DateLogout", Datenbankverbindung.Functions.DateAndTime));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Database errors are shown in a dialog, and the logout still goes on to
                        // close the connection.
                        VerweisManager.SendeNachricht_OBSOLETE(ex.Message.ToString(), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                Datenbankverbindung.Close();
            }
            // Only the session user clears Current and raises CurrentUserChanged.
            if (Current == this)
            {
                Current = null;
                CurrentUserChanged?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Adds the blob of every group below IDX to SL, recursing depth-first. Level counts the
        /// current depth and is restored after each child.
        /// </summary>
        private void NextLeaf(ref SortedList<int, byte[]> SL, int IDX, ref int Level)
        {
            // Recursion stops beyond depth 32, which also ends cycles in the group tree.
            if (gb1 == null || Level > 32)
                return;

            bool bFirst = false;
            for (int i = 0; i < gb1.GetLength(0); i++)
                if (gb1[i, 0] != IDX)
                {
                    // The rows are sorted by parent, so a row that does not match after matching
                    // ones ends IDX's block and the scan stops early.
                    if (bFirst) return;
                    continue;
                }
                else
                {
                    bFirst = true;
                    int idx = gb1[i, 1];
                    // A group that is already in SL is not added again, but its subtree is still
                    // walked.
                    if (dictGroups.TryGetValue(idx, out byte[] bBlob) && !SL.ContainsKey(idx))
                        SL.Add(idx, bBlob);
                    Level++;
                    NextLeaf(ref SL, idx, ref Level);
                    Level--;
                }
        }

        /// <summary> Gibt zurück, ob die Aktion durchgeführt werden darf, wenn
        ///     zusätzlich andere Benutzer aktiv sind. </summary>
        /// <param name="NachrichtBeginn"></param>
        /// <param name="IgnorieServiceUser">Bei TRUE, wird ein Anwendungsserver, welcher im Hintergrund angemeldet ist, ignoriert.</param>
        /// <returns></returns>
        public bool PrüfungAndereNutzerAngmeldet(string NachrichtBeginn = null, bool IgnorieServiceUser = true)
        {
            // Other active users of this database, as reported by Lizenzen, excluding this user's
            // own ID.
            List<CallaTia.Lizenzen.AktiverUser> TheList = CallaTia.Lizenzen.GetAktiveUsers(Datenbankverbindung.Database).Where(w => w.UserID != ID).ToList();
            if (IgnorieServiceUser)
                foreach (var SL in TheList.ToList())
                {
                    // When IgnorieServiceUser is set, users of type Service are removed, so a
                    // background application server alone does not block the action.
                    using (DataReaderEx sdr = Datenbankverbindung.getResultReaderEx($"SELECT * FROM user WHERE UserID = {SL.UserID}"))
                        if (sdr.Read())
                        {
                            Benutzertyp tType = Benutzertyp.GetByID(sdr.GetInt32("eTyp"));
                            if (IgnorieServiceUser && tType == Benutzertyp.Service)
                            {
                                TheList.Remove(SL);
                            }
                        }
                }
            // Example: two other users and a message text show a Yes/No dialog naming both, and
            // Yes returns true. Without a message text, any other user returns false at once.
            if (TheList.Count > 0)
            {
                if (NachrichtBeginn != null)
                    if (VerweisManager.SendeNachricht_OBSOLETE((TheList.Count == 1 ?
                        NachrichtBeginn + Sprachtools.Translate(", da folgender Nutzer noch eingeloggt ist:\n\n") :
                        NachrichtBeginn + Sprachtools.Translate(", da folgende Nutzer noch eingeloggt sind:\n\n")) + string.Join("\n", TheList.Select(s => s.UserName)) + Sprachtools.Translate("\n\nSoll die Aktion trotzdem durchgeführt werden?"), Sprachtools.S_Information, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        return true;
                return false;
            }
            return true;
        }

        public bool QueryEditmode()
        {
            return true;
        }

        /// <summary>
        /// Computes dictRollenRechteEff. The default admin names get full access to every role.
        /// Everyone else gets the OR of all group rights, masked, then merged with the user's own
        /// blob, and Rolle.Null is always set to full access.
        /// </summary>
        internal void Read_User_Gruppen()
        {
            if (DefaultAdminUser)
            {
                dictRollenRechteEff.Clear();
                // Every role that Rolle.Null enumerates gets RolleAccess.All, without reading any
                // group or user blob.
                foreach (Rolle item in Rolle.Null)
                {
                    dictRollenRechteEff.Add(item, RolleAccess.All);
                }
                return;
            }
            LadeBerechtigungen_Gruppe();

            Dictionary<Rolle, RolleAccess> ToCalc = new Dictionary<Rolle, RolleAccess>();
            foreach (var item in listRollenRechteGruppen)
            {
                Rolle Role = item.Key;
                RolleAccess AC = item.Value;
                // Several groups granting the same role are ORed together, including their upper
                // four bits.
                if (ToCalc.TryGetValue(Role, out RolleAccess temp)) ToCalc[Role] = AC | temp;
                else ToCalc.Add(Role, AC);
            }
            dictRollenRechteEff.Clear();
            foreach (Rolle item in ToCalc.Keys)
            {
                RolleAccess AC = ToCalc[item];
                // The upper four bits clear the matching lower four, and only the lower four are
                // kept. Example: 0x23 gives 0x3 & ~0x2 = 0x1, and 0x31 gives 0x1 & ~0x3 = 0.
                dictRollenRechteEff.Add(item, (RolleAccess)((byte)AC & 0xf & ~((byte)AC >> 4)));
            }
            // Decodes this user's own blob into dictRollenRechteUser.
            Rolle.BlobToUserRollen(this, blobRollenRechte, ref dictRollenRechteUser);
            foreach (Rolle item in dictRollenRechteUser.Keys)
            {
                RolleAccess AC = dictRollenRechteUser[item];
                // A role present in both is ORed with the already masked group value, so only the
                // user's upper bits can clear group rights. A role found only in the user blob
                // keeps its lower four bits.
                if (dictRollenRechteEff.TryGetValue(item, out RolleAccess temp))
                {
                    AC |= temp;
                    dictRollenRechteEff[item] = (RolleAccess)((byte)AC & 0xf & ~((byte)AC >> 4));
                }
                else
                    dictRollenRechteEff.Add(item, (RolleAccess)((byte)AC & 0xf));
            }
            // Rolle.Null always ends up with full access, overwriting any computed value.
            dictRollenRechteEff.Add_Update(Rolle.Null, RolleAccess.All);
        }

        /// <summary>
        /// Reloads the row, the group data and the effective rights in that order. The principal is
        /// rebuilt only when this instance equals Current.
        /// </summary>
        public void Refresh()
        {
            Load();
            Laden2();
            Read_User_Gruppen();
            if (Equals(Current))
                GeneratePricipal();
        }

        public void Discard()
        {
            Modified = false;
        }

        /// <summary>
        /// Uses the language ID stored in the profile.
        /// </summary>
        public void ReloadSprache() => ReloadSprache(Profile.MandSprachID);
        public void ReloadSprache(int SpracheID)
        {
            // IDs of 0 or below are ignored, and every failure inside is swallowed, which leaves
            // the previous language in place.
            if (SpracheID > 0)
            {
                try
                {
                    Profile.Sprache = new Sprache(SpracheID);
                    Profile.Sprache.GetSprachString("ZEPHIR");
                    // The cached ISO code changes only when the new language has a code. The
                    // culture mapping below then uses the old code.
                    if (profile.Sprache.IsoCode.Code != null)
                        isoCode = profile.Sprache.IsoCode;
                    // Same mapping as in the logon constructor: deu gives de-DE, esp or spa gives
                    // es-CO, and the eng variants give en-150 or en-GB depending on AnalyzeOS.
                    // Anything else gives de-DE.
                    string langTag = isoCode.ToString() switch
                    {
                        "deu" => KulturDEDE,
                        "esp" or "spa" => KulturSPAKOL,
                        "eng" or "eng-eu" or "eng-150" => DbTools.AnalyzeOS() switch
                        {
                            1 => KulturENGEU,
                            _ => KulturENGGB
                        },
                        "fre" => KulturFRFR,
                        _ => KulturDEDE
                    };
                    DatabaseLibrary.DbTools.Update_CurrentCulture(langTag);
                }
                catch { }
            }
        }

        /// <summary>
        /// Raises SpracheChanged with this instance as sender.
        /// </summary>
        public void OnSpracheChanged()
        {
            SpracheChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary> Benennt den Benutzer um und setzt dabei sein Passwort neu. </summary>
        /// <param name="New_name"> New user name to change to </param>
        /// <param name="Password"> Password </param>
        /// <returns> <c>true</c>, wenn erfolgreich - <c>false</c>, wenn fehlgeschlagen</returns>
        internal bool RenameUser(string New_name, string Password)
        {
            // Renames the application row and the server login and sets a new password derived
            // from the new name. It returns false when CheckUser reports the name as taken. The
            // fields change only after a successful commit.
            if (Datenbankverbindung.DbType == DB_TYPE.MySql)
            {
                try
                {
                    string cNew_name = CryptoClass.Crypt(New_name + "@" + mandantbez),
                        cNew_pass = CryptoClass.Crypt(New_name + ":" + Password + "@" + mandantbez);
                    // CheckUser runs before the transaction opens, so a taken name never starts
                    // one.
                    if (CheckUser(New_name, true))
                        return false;
                    Datenbankverbindung.BeginTransaction();
                    // The row is found by the old plain name, so username must still hold it.
                    Datenbankverbindung.nonquery($"UPDATE {table} SET aUserName={DbTools.ValueToDBValue(New_name)} WHERE aUserName={DbTools.ValueToDBValue(username)}");
                    string where = $" WHERE User='{crypt_user}' AND Host='%'";
                    string userFilter = $" SET User='{cNew_name}'{where}";
                    // mysql.user ist ab MariaDB 10.4 eine Sicht: umbenennen und Kennwort setzen über RENAME USER/SET PASSWORD
                    Datenbankverbindung.nonquery($"RENAME USER '{crypt_user}'@'%' TO '{cNew_name}'@'%'");
                    // The password is set on the renamed login in the server's hash form.
                    Datenbankverbindung.nonquery($"SET PASSWORD FOR '{cNew_name}'@'%' = " + CryptoClass.MySqlHashPassword(cNew_pass));
                    // Only when the server has a user_info table in mysql is its login column
                    // renamed too.
                    if (Datenbankverbindung.gettext("SHOW TABLES FROM mysql LIKE 'user_info'") != null)
                        Datenbankverbindung.nonquery($"UPDATE mysql.user_info SET User='{cNew_name}' WHERE User='{crypt_user}'");
                    // Privilege rows for the old login in the db, table and column privilege
                    // tables are moved to the new name.
                    Datenbankverbindung.nonquery("UPDATE mysql.db" + userFilter);
                    Datenbankverbindung.nonquery("UPDATE mysql.tables_priv" + userFilter);
                    Datenbankverbindung.nonquery("UPDATE mysql.columns_priv" + userFilter);
                    // Routine privileges are renamed only when ServerVers is at least 5000000000.
                    if (Datenbankverbindung.ServerVers >= 5000000000L)
                        Datenbankverbindung.nonquery("UPDATE mysql.procs_priv" + userFilter);
                    // FLUSH PRIVILEGES makes the server reload the directly edited privilege
                    // tables.
                    Datenbankverbindung.nonquery("FLUSH PRIVILEGES");
                    Datenbankverbindung.Commit();
                    // The cached credentials change only after the commit. On failure they keep
                    // the old login.
                    username = New_name;
                    crypt_user = cNew_name;
                    crypt_pass = cNew_pass;
                }
                catch (ZephirException ex)
                {
                    // On ACCESS_DENIED a dialog explains the privilege problem, and the
                    // transaction is rolled back and the error rethrown.
                    if (ex.dbException == DB_EXCEPTIONS.ACCESS_DENIED)
                        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Der Zugriff auf eine privilegierte {0}-Tabelle wurde verweigert.\n\nBitte wenden Sie sich an ihren Datenbank-Administrator.", Datenbankverbindung.DbType.ToString()), Sprachtools.Translate("Benutzer umbenennen"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Datenbankverbindung.Rollback();
                    throw;
                }
                catch (Exception)
                {
                    Datenbankverbindung.Rollback();
                    throw;
                }
                return true;
            }
            else if (Datenbankverbindung.DbType == DB_TYPE.PostgreSql)
            {
                try
                {
                    // PostgreSQL lowercases the role name and uses Crypt2 for the password, the
                    // same scheme as the PostgreSQL branches of EncryptedLogin and
                    // EncryptedPassword.
                    string cNew_name = CryptoClass.Crypt(New_name + "@" + mandantbez).ToLower(),
                        cNew_pass = CryptoClass.Crypt2(New_name + ":" + Password + "@" + mandantbez);
                    if (CheckUser(New_name, true))
                        return false;
                    Datenbankverbindung.BeginTransaction();
                    Datenbankverbindung.nonquery($"UPDATE {table} SET aUserName={DbTools.ValueToDBValue(New_name)} WHERE aUserName={DbTools.ValueToDBValue(username)}");
                    StringBuilder sb = new StringBuilder(1024);
                    sb.Append("ALTER ROLE \"" + crypt_user);
                    sb.Append("\" RENAME TO \"" + cNew_name + "\"");
                    Datenbankverbindung.nonquery(sb.ToString());
                    sb.Length = 0;
                    sb.Append("ALTER ROLE \"" + cNew_name + "\" ENCRYPTED PASSWORD 'md5");
                    // The password is stored in PostgreSQL's md5 form: the text "md5" followed by
                    // the hex MD5 of the password concatenated with the role name, with each byte
                    // written as two lowercase hex digits.
                    foreach (byte b in new MD5CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(cNew_pass + cNew_name)))
                        sb.Append(b.ToString("x2"));
                    sb.Append("'");
                    Datenbankverbindung.nonquery(sb.ToString());
                    Datenbankverbindung.Commit();

                    username = New_name;
                    crypt_user = cNew_name;
                    crypt_pass = cNew_pass;
                }
                catch (Exception)
                {
                    Datenbankverbindung.Rollback();
                    throw;
                }
                return true;
            }
            // Any other database type throws without changing anything.
            throw new Exception(Sprachtools.Translate("RenameUser(): Der Datenbanktyp wird noch nicht unterstützt."));
        }

        /// <summary> Gibt das Byte-Flag(!) für das gewünschte Recht zurück </summary>
        /// <param name="Rolle"></param>
        public RolleAccess RolleByte(Rolle Rolle)
        {
            // Loads the group data first if needed, and returns the default value (no bits) for a
            // role the user does not have.
            if (zdtUsrGrpRef == null)
                Laden2();
            if (dictRollenRechteEff == null)
                Read_User_Gruppen();

            dictRollenRechteEff.TryGetValue(Rolle, out RolleAccess temp);
            return temp;
        }

        /// <summary>
        /// True only when every requested bit is present. Example: stored 0x3 with request 0x1 is
        /// true, while a request of 0x5 masks to 0x1 and is false. A null role or an unknown role
        /// gives false.
        /// </summary>
        public bool RollePermission(Rolle Rolle, RolleAccess AC)
        {
            if (Rolle == null)
                return false;
            if (zdtUsrGrpRef == null)
                Laden2();
            if (dictRollenRechteEff == null)
                Read_User_Gruppen();

            if (dictRollenRechteEff.TryGetValue(Rolle, out RolleAccess AC2))
            {
                byte enumbyte = (byte)AC;
                return ((((byte)AC2) & enumbyte) == enumbyte);
            }
            return false;
        }

        /// <summary>
        /// Returns silently when access is granted and throws SecurityException otherwise. A role
        /// that is present passes any request of 0, while a missing role always throws.
        /// </summary>
        public void RollePermissionEx(Rolle Rolle, RolleAccess AC = RolleAccess.Read)
        {
            if (dictRollenRechteEff == null)
                Read_User_Gruppen();
            byte enu = (byte)AC;
            if (dictRollenRechteEff.TryGetValue(Rolle, out RolleAccess AC2))
                if ((((byte)AC2) & enu) == enu || AC == 0)
                    return;
                else
                {
                    // Lists each requested right by name, joined with " + ". With more than one
                    // right the plural message text is used.
                    int i = 0;
                    StringBuilder sb = new StringBuilder();
                    if ((AC & RolleAccess.Read) == RolleAccess.Read) { sb.Append(Sprachtools.Translate("Lesen")); i++; }
                    if ((AC & RolleAccess.Write) == RolleAccess.Write) { if (i > 0) sb.Append(" + "); sb.Append(Sprachtools.Translate("Schreiben")); i++; }
                    if ((AC & RolleAccess.Create) == RolleAccess.Create) { if (i > 0) sb.Append(" + "); sb.Append(Sprachtools.Translate("Erstellen")); i++; }
                    if ((AC & RolleAccess.Delete) == RolleAccess.Delete) { if (i > 0) sb.Append(" + "); sb.Append(Sprachtools.Translate("Löschen")); i++; }
                    throw new SecurityException((i <= 1 ?
                        Sprachtools.Translate("Rolle: {0} / Recht: {1}", Rolle.Name, sb.ToString())
                    :
                        Sprachtools.Translate("Rolle: {0} / Rechte: {1}", Rolle.Name, sb.ToString())));
                }
            else
                // In der Datenbank existiert diese Rolle nicht
                throw new SecurityException(Sprachtools.Translate("Anforderung für Hauptberechtigung (Rolle: {0}) fehlgeschlagen.", Rolle.Name));
        }

        /// <summary>
        /// Calls through the IDatensatz interface do nothing; only the public Save writes.
        /// </summary>
        void IDatensatz.Save()
        {
        }

        /// <summary>
        /// Saves address, row, rights blob and a pending password change in one transaction. A new
        /// user is inserted first and gets a server login. It returns true on success, false when
        /// the name is taken or access is denied, and it rethrows other errors after restoring
        /// IsNew and ID.
        /// </summary>
        public bool Save()
        {
            // Bit 1 marks that a server login was created in this call, so the catch block can
            // drop it again.
            BitArray saveFlags = new BitArray(8);
            saveFlags.SetAll(false);
            bool IstNeu_BAK = IsNew;
            int ID_BAK = ID;
            try
            {
                Datenbankverbindung.BeginTransaction();
                // The address is saved first so its ID is available for the AnschriftID columns
                // below.
                Anschrift.Save();
                //Neuer Benutzer
                if (IsNew)
                {
                    // A taken name rolls back and returns false before anything is inserted.
                    if (CheckUser(username, true))
                    {
                        Datenbankverbindung.Rollback();
                        return false;
                    }
                    int neueID = Datenbankverbindung.InsertValues_ID(table,
                            new("aUserName", username),
                            new("dateAngelegt", AngelegtAm),
                            new("aUsernummer", UserNummer),
                            new("AnschriftID", Anschrift),
                            new("MenuBitArray", new byte[0]) // Std.: Alle Menüeinträge ausblenden
                        );
                    // Only when the server login was created does the instance switch to the new
                    // ID. bNewPassword is cleared because CreateSqlUser already received the
                    // encrypted password.
                    if (Rechte.CreateSqlUser(Username, EncryptedLogin, EncryptedPassword))
                    {
                        bNewPassword = false;
                        saveFlags.Set(1, true);
                        IsNew = false;
                        ID = neueID;
                    }
                }
                // The plain data is the 4-byte user ID followed by the blob from offset 3.
                // Example: a 10-byte blobRollenRechte gives 11 plain bytes. The encrypted result
                // is written behind the magic header and version byte, so the stored blob is tied
                // to this user's ID.
                byte[] blobPlain = new byte[blobRollenRechte.Length - 3 + 4];
                Array.Copy(BitConverter.GetBytes(ID), 0, blobPlain, 0, 4);
                Array.Copy(blobRollenRechte, 3, blobPlain, 4, blobPlain.Length - 4);
                byte[] blob2Crypt = PublicCryptoClass.Encrypt(blobPlain, null, 2);
                byte[] myBlob;
                using (MemoryStreamEx ms = new MemoryStreamEx(blob2Crypt.Length + 3))
                {
                    ms.WriteUInt16(Rolle.magicHeader);
                    ms.WriteByte(Rolle.RechteBlobVersion3);
                    ms.Write(blob2Crypt, 0, blob2Crypt.Length);
                    myBlob = ms.ToArray();
                }

                // Writes every editable field. Zero IDs pass through NullsafeInt, and an empty
                // SMTP user name is stored as NULL.
                Datenbankverbindung.UpdateValues(table, "UserID=" + UserID,
                    new("AnschriftID", Anschrift),
                    new("dateLtzAenderung", GeändertAm),
                    new("blobRollenRechte", myBlob),
                    new("bGesperrt", Gesperrt),
                    new("aVName", vorname),
                    new("aName", nachname),
                    new("aUsernummer", UserNummer),
                    new("aFunktion", funktion),
                    new("aAbteilung", Abteilung ?? ""), // Abteilung darf keinen NULL-Wert erhalten
                    new("aVorTel", VorwahlFestnetz),
                    new("aTel", Telefon),
                    new("aFax", Fax),
                    new("aVorHandy", VorwahlMobil),
                    new("aHandy", Mobil),
                    new("aEmail", email),
                    new("PersID", DbConnection.NullsafeInt(PersonID)),
                    new("eTyp", Benutzertyp.ID),
                    new("BereicheID", DbConnection.NullsafeInt(BereichsID)),
                    new("aSMTP_User", smtpUsername == "" ? null : smtpUsername),
                    new("blobSMTP_Password", CryptoClass.CryptPass(smtpPassword))
                    );
                // Only users created here or copied through KopiereBenutzer carry a number
                // generator.
                laufNummer?.Save(UserNummer);
                bool DoSaveException = false;
                // A pending password change is pushed to the server login now.
                if (bNewPassword)
                {
                    string Exp = Sprachtools.Translate("Das neue Kennwort konnte nicht übernommen werden,\nda kein passender Benutzer gefunden wurde.");
                    if (Datenbankverbindung.DbType == DB_TYPE.MySql)
                    {
                        // On MySQL the password is set only when exactly one login with that name
                        // and host '%' exists. If that check itself fails, the caller's own
                        // change-password right decides.
                        bool TypeQueryValid = false;
                        try
                        {
                            Datenbankverbindung.EnableExceptions();
                            TypeQueryValid = Datenbankverbindung.gettext($"SELECT COUNT(*) FROM mysql.user WHERE User={DbTools.ValueToDBValue(crypt_user)} AND Host='%'") == "1";
                        }
                        catch
                        {
                            TypeQueryValid = Current.Rechte.HasPermission(RechteAccess.CurrentUser_ChangePassword);
                        }
                        if (TypeQueryValid)
                        {
                            // Either the own change-password right or the right to change every
                            // user's password is enough.
                            if (Current.Rechte.HasPermission(RechteAccess.CurrentUser_ChangePassword) || Current.Rechte.HasPermission(RechteAccess.AllUser_ChangePassword))
                            {
                                try
                                {
                                    Datenbankverbindung.EnableExceptions();
                                    Datenbankverbindung.nonquery("SET PASSWORD FOR " + DbTools.ValueToDBValue(crypt_user) + "@'%'=" + CryptoClass.MySqlHashPassword(crypt_pass));
                                    Datenbankverbindung.EnableExceptions();
                                    Datenbankverbindung.nonquery("FLUSH PRIVILEGES");
                                }
                                catch (ZephirException ex) when (ex.dbException == DB_EXCEPTIONS.ACCESS_DENIED)
                                {
                                    // Access denied only changes the message text and traces it.
                                    // The change is treated as done and bNewPassword is cleared.
                                    Exp = Sprachtools.Translate("Der Zugriff auf eine privilegierte {0}-Tabelle wurde verweigert.", "mysql.user");
                                    Trace.WriteLine(Exp, "User::Save");
                                }
                                catch (Exception ex)
                                {
                                    // Any other error is rethrown with the credentials hidden by
                                    // Conv_Confidential_Msg, and the outer catch rolls back.
                                    throw new Exception(Conv_Confidential_Msg(ex.Message)) { HelpLink = ex.HelpLink };
                                }
                            }
                            else
                                DoSaveException = true;
                        }
                        else
                            DoSaveException = true;
                    }
                    else if (Datenbankverbindung.DbType == DB_TYPE.PostgreSql)
                    {
                        // On PostgreSQL the hash input is the password concatenated with the role
                        // name.
                        Datenbankverbindung.nonquery($"ALTER ROLE \"{crypt_user}\" ENCRYPTED PASSWORD {CryptoClass.PostgreSqlHashPassword(crypt_pass + crypt_user)}");
                    }
                    else
                        throw new Exception(Sprachtools.Translate("Save(): Der Datenbanktyp wird noch nicht unterstützt."));
                    // A skipped password change only shows a warning. bNewPassword stays set, so
                    // the next Save tries again, and Modified also stays set.
                    if (DoSaveException)
                        VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("{0}\n\nBitte wenden Sie sich an ihren Datenbank-Administrator.", Exp), Sprachtools.Translate("Benutzer speichern"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    else
                        bNewPassword = false;
                }
                Datenbankverbindung.Commit();
                if (!DoSaveException)
                    Modified = false;
                return true;
            }
            catch (Exception ex)
            {
                // IsNew and ID go back to their values from before the call, so a failed first
                // Save can be retried as a new user.
                Datenbankverbindung.Rollback();
                IsNew = IstNeu_BAK;
                ID = ID_BAK;
                // If the server login was already created, DeleteUser removes it again.
                if (saveFlags.Get(1))
                    DeleteUser(username);
                // A ZephirException with ACCESS_DENIED shows a message and returns false. Other
                // ZephirExceptions reach the final return false without a message, and every other
                // exception is rethrown.
                if (ex is ZephirException zex)
                {
                    if (zex.dbException == DB_EXCEPTIONS.ACCESS_DENIED)
                    {
                        VerweisManager.SendeNachricht(Sprachtools.Translate("Zugriff verweigert.") + " (E-UR-001)");
                        return false;
                    }
                }
                else throw;
            }
            return false;
        }

        /// <summary>
        /// For a new user it only prepares the credentials for the first Save. For an existing user
        /// it renames immediately, and false then means the name is taken.
        /// </summary>
        public bool Set_User_Password(string Username, string Password)
        {
            if (IsNew)
            {
                // The order matters: username must be set before EncryptedPassword, because the
                // password hash includes it.
                username = PublicCryptoClass.Unicode2Ansi_String(Username);
                EncryptedLogin = username;
                EncryptedPassword = Password;
                return true;
            }
            else
                return RenameUser(Username, Password);
        }

        /// <summary> Schreibt einen bool-Nutzerwert für ein Modul </summary>
        /// <param name="Module"> Type des Modules </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Val"> Wert </param>
        public void SetBoolValue(Type Module, string Keyname, bool Val)
        {
            SetBoolValue(Module.FullName, Keyname, Val);
        }

        /// <summary> Schreibt einen bool-Nutzerwert für ein Modul </summary>
        /// <param name="Module"> Type des Modules </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Val"> Wert </param>
        public void SetBoolValue(string Module, string Keyname, bool Val)
        {
            // Booleans are stored as 1 or 0 through SetLongValue.
            SetLongValue(Module, Keyname, Val ? 1 : 0);
        }

        public void SetCheckStateValue(Type Module, string Keyname, CheckState Val)
        {
            SetLongValue(Module.FullName, Keyname, (int)Val);
        }

        /// <summary> Schreibt einen DateTime-Nutzerwert für ein Modul </summary>
        /// <param name="Module"> Type des Modules </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Val"> Wert </param>
        public void SetDateValue(Type Module, string Keyname, DateTime Val)
        {
            // Only the date part is kept, and the time of day is lost.
            SetLongValue(Module, Keyname, Val.Date.Ticks);
        }

        /// <summary> Schreibt einen ganzzahligen Nutzerwert für ein Modul </summary>
        /// <param name="Module"> Type des Modules </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Val"> Wert </param>
        public void SetIntValue(Type Module, string Keyname, int Val)
        {
            SetLongValue(Module.FullName, Keyname, Val);
        }

        /// <summary> Schreibt einen ganzzahligen Nutzerwert für ein Modul </summary>
        /// <param name="Module_Fullname"> Voller Name des Modulobject </param>
        /// <param name="Keyname"> Name des Parameters </param>
        /// <param name="Val"> Wert </param>
        public void SetIntValue(string Module_Fullname, string Keyname, int Val)
        {
            SetLongValue(Module_Fullname, Keyname, Val);
        }

        public void SetLongValue(Type Module, string Keyname, long Val)
        {
            SetLongValue(Module.FullName, Keyname, Val);
        }

        /// <summary>
        /// Writes a setting for this profile. If no row exists, the key and module rows are looked
        /// up or created and the value is inserted; otherwise the existing value is updated.
        /// </summary>
        public void SetLongValue(string Module_Fullname, string Keyname, long Val)
        {
            DbConnection conn = Current.Datenbankverbindung;
            // With no open connection the value is dropped without notice.
            if (conn == null || conn.State != ConnectionState.Open) return;
            // Only NotImplementedException leaves this method. Any other failure is swallowed, and
            // the value is then simply not stored.
            try
            {
                if (Convert.ToInt32(conn.getScalar("SELECT COUNT(*) FROM usereinstellungen ue JOIN settingskey sk ON ue.settingskeyID=sk.SettingsKeyID AND sk.aKey=" + DbTools.ValueToDBValue(Keyname) + " JOIN programmmodul pm ON ue.ProgrammModulID=pm.ProgrammModulID AND pm.aModul=" + DbTools.ValueToDBValue(Module_Fullname) + " WHERE ue.ProfileID=" + ProfileID)) == 0)
                {
                    object schl = conn.getScalar("SELECT SettingsKeyID FROM settingskey WHERE aKey=" + DbTools.ValueToDBValue(Keyname));
                    // A key name that is not yet known gets its settingskey row created first, and
                    // a new module name is handled the same way below.
                    int iSchl = schl == null ? conn.InsertValues_ID("settingskey", new Parameter("aKey", Keyname)) : Convert.ToInt32(schl);
                    object mod = conn.getScalar("SELECT ProgrammModulID FROM programmmodul WHERE aModul=" + DbTools.ValueToDBValue(Module_Fullname));
                    int iMod = mod == null ? conn.InsertValues_ID("ProgrammModul", new Parameter("aModul", Module_Fullname)) : Convert.ToInt32(mod);
                    conn.InsertValues("usereinstellungen", new("ProfileID", ProfileID), new("ProgrammModulID", iMod), new("SettingsKeyID", iSchl), new("Value", Val));
                }
                else if (conn.DbType == DB_TYPE.MySql)
                {
                    // The three ? placeholders take value, key and module in the order of the
                    // parameters.
                    conn.nonquery("UPDATE usereinstellungen ue,settingskey sk,programmmodul pm SET value=? WHERE ue.settingskeyID=sk.SettingsKeyID AND ue.ProgrammModulID=pm.ProgrammModulID AND ue.ProfileID=" + ProfileID + " AND sk.aKey=? AND pm.aModul=?", new("value", Val), new("aKey", Keyname), new("aModul", Module_Fullname));
                }
                else if (conn.DbType == DB_TYPE.PostgreSql)
                {
                    // On PostgreSQL the value is inlined into the statement, while key and module
                    // go through ValueToDBValue.
                    conn.nonquery("UPDATE usereinstellungen" +
                        $" SET value={Val}" +
                        " FROM usereinstellungen ue, settingskey sk, programmmodul pm" +
                        " WHERE ue.settingskeyID=sk.SettingsKeyID AND ue.ProgrammModulID=pm.ProgrammModulID AND" +
                        $" ue.ProfileID={ProfileID}" +
                        " AND sk.aKey=" + DbTools.ValueToDBValue(Keyname) +
                        " AND pm.aModul=" + DbTools.ValueToDBValue(Module_Fullname));
                }
                else throw new NotImplementedException(Sprachtools.Translate("User.SetLongValue"));
            }
            catch (NotImplementedException) { throw; }
            catch { }
        }

        public void SetModified()
        {
            Modified = true;
        }

        /// <summary>
        /// Lists and dialogs show the full name, or the user name when the full name is empty.
        /// </summary>
        public override string ToString()
        {
            return VollName;
        }

        private string UserSettingsWhereCond(Type Module, string Keyname)
        {
            // Builds a condition from ProfileID, the CodeFromType hash of the module and the
            // escaped key name.
            return $"ProfileID={ProfileID} AND ModuleCode={CodeFromType(Module)} AND aKeyname='{DbTools.Escape(Keyname)}'";
        }

        /// <summary> Errechnet den Hashcode aus Benutzername und Mandant </summary>
        /// <param name="Database">  </param>
        /// <param name="User"></param>
        /// <param name="Password"></param>
        /// <param name="MandantBez"></param>
        /// <param name="CryptUser"></param>
        /// <param name="CryptPassword"></param>
        public static void GetCryptedUser(string Database, string User, string Password, out string MandantBez, out string CryptUser, out string CryptPassword)
        {
            // With a slash in Database, the part after the first slash is the mandant, and the
            // same lowercase login and Crypt2 password are produced as in the PostgreSQL branches
            // elsewhere; "host/mand/x" gives "mand". Without a slash the whole string is the
            // mandant, and Crypt is used for both values.
            if (Database.IndexOf("/") > -1)
            {
                MandantBez = Database.Split('/')[1];
                CryptUser = CryptoClass.Crypt(User + "@" + MandantBez).ToLower();
                CryptPassword = CryptoClass.Crypt2(User + ":" + Password + "@" + MandantBez);
            }
            else
            {
                MandantBez = Database;
                CryptUser = CryptoClass.Crypt(User + "@" + MandantBez);
                CryptPassword = CryptoClass.Crypt(User + ":" + Password + "@" + MandantBez);
            }
        }

        /// <summary> Liest die UserID mit dem angegebenen Usernamen </summary>
        /// <param name="DbConn"> Datenbankverbindung </param>
        /// <param name="User"> gesuchter Username </param>
        /// <param name="UserTable"> Benutzertabelle </param>
        /// <returns></returns>
        public static int GetUserID(DbConnection DbConn, string User, string UserTable)
        {
            // Returns the first matching row's ID and throws when getSingleColumn_Raw gives null.
            IList IDList = DbConn.getSingleColumn_Raw($"SELECT UserID FROM {UserTable} WHERE aUserName={DbTools.ValueToDBValue(User)}");
            if (IDList != null)
                return Convert.ToInt32(IDList[0]);
            throw new Exception(Sprachtools.Translate("Der User '{0}' konnte im Mandant '{1}' nicht gefunden werden.\nBitte wenden sie sich an ihren Datenbankadministrator.", User, DbConn.Database));
        }

        /// <summary>   Löscht einen bereits bekannten Nutzer in der Datenbank samt Datenbankbenutzer und Berechtigungen.
        ///             Bei einem Fehler werden die zuvor gelesenen Berechtigungen wiederhergestellt.
        /// </summary>
        /// <param name="Username"></param>
        internal static void DeleteUser(string Username)
        {
            // Only a Current user with the delete right on System_Benutzer_Admin may delete a
            // user, and anyone else gets a SecurityException.
            Current.RollePermissionEx(Rolle.System_Benutzer_Admin, RolleAccess.DeleteX);

            DbConnection dbc = DbConnection.Current;
            if (dbc.DbType == DB_TYPE.MySql)
            {
                // Progress marker for the rollback: 1 after the privileges were revoked, 2 after
                // the login was dropped.
                int mysqlDropUserFlag = 0;
                IList privList = null;
                // The login is derived from the name and the connection's database name, for any
                // host.
                string myHost = "'" + CryptoClass.Crypt(Username + "@" + dbc.Database) + "'@'%'";
                try
                {
                    // The privileges are read before any change, so the catch block can grant them
                    // again.
                    privList = Rechte.GetUserPrivileges(Username);
                    dbc.BeginTransaction();
                    dbc.EnableExceptions();
                    dbc.nonquery("DELETE FROM user WHERE aUserName=" + DbTools.ValueToDBValue(Username));
                    try
                    {
                        dbc.EnableExceptions();
                        // The revoke error excluded in the catch below leaves the deletion going
                        // on.
                        dbc.nonquery("REVOKE ALL PRIVILEGES, GRANT OPTION FROM " + myHost);
                    }
                    catch (Exception ex) when ((ex as ZephirException)?.nativeError == 1269) // schon alle Berechtigungen entfernt
                    { }
                    mysqlDropUserFlag = 1;
                    try
                    {
                        dbc.EnableExceptions();
                        // The drop error excluded in the catch below also leaves the deletion
                        // going on.
                        dbc.nonquery("DROP USER " + myHost);
                    }
                    catch (Exception ex) when ((ex as ZephirException)?.nativeError == 1396) // has not been granted
                    { }
                    mysqlDropUserFlag = 2;
                    dbc.EnableExceptions();
                    dbc.nonquery("FLUSH PRIVILEGES");
                    dbc.Commit();
                }
                catch (Exception)
                {
                    // Rolls back the row deletion. A dropped login is created again only when
                    // ServerVers is at least 5000002000, and the saved grant statements are
                    // replayed one by one, ignoring individual failures.
                    dbc.Rollback();
                    if (mysqlDropUserFlag == 2 && dbc.ServerVers >= 5000002000L)
                    { dbc.EnableExceptions(); try { dbc.nonquery("CREATE USER " + myHost); } catch { } }
                    if (mysqlDropUserFlag >= 1)
                    {
                        foreach (string privcmd in privList)
                        {
                            dbc.EnableExceptions();
                            try { dbc.nonquery(privcmd); } catch { }
                        }
                        dbc.EnableExceptions();
                        dbc.nonquery("FLUSH PRIVILEGES");
                    }
                    throw;
                }
            }
            else
                throw new Exception(Sprachtools.Translate("DeleteUser(): Der Datenbanktyp wird noch nicht unterstützt."));
        }

        /// <summary> Crypten des Login auch ohne eigenes Datenbankobjekt </summary>
        /// <param name="DBConn">    Datenbankverbindung </param>
        /// <param name="UserID">    Benutzer-ID </param>
        /// <param name="MandantName"> Datenbankname des Mandanten </param>
        /// <returns> Crypteter Benutzername </returns>
        internal static string EncryptedLogin2(DbConnection DBConn, int UserID, string MandantName)
        {
            // Works without an instance: it reads the plain name for UserID and encrypts it with
            // the lowercased mandant name. PostgreSQL lowercases the result again.
            string dbcrypt = CryptoClass.Crypt(DBConn.gettext(@"SELECT aUserName FROM user WHERE UserID=" + UserID) + "@" + MandantName.ToLower());
            if (DBConn.DbType == DB_TYPE.PostgreSql)
                return dbcrypt.ToLower();
            else
                return dbcrypt;
        }

        /// <summary> Prüft, ob eine Benutzernummer existiert und gibt die ID des Benutzers zurück</summary>
        /// <param name="Usernummer"></param>
        /// <returns></returns>
        public static int Exists(string Usernummer)
        {
            // Returns the UserID for a user number and throws ApplicationException when none
            // exists.
            object o = Current.Datenbankverbindung.getScalar($"SELECT UserID FROM {Current.table} WHERE aUserNummer={DbTools.ValueToDBValue(Usernummer)}");
            if (o != null)
                return Convert.ToInt32(o);
            throw new ApplicationException(Sprachtools.Translate("Der Benutzer konnte nicht gefunden werden."));
        }

        /// <summary>   Sucht letzten PING von einem Nutzer in der Benutzerliste
        ///             (Überprüft über den Zeitstempel des letzten Pings
        ///             über die dbVerbindungen-Tabelle) </summary>
        /// <param name="DBConn">Verbindung zur Datenbank </param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static DateTime GetLastTimestamp(DbConnection DBConn, int UserID)
        {
            // Same query as the instance overload, but it changes no state and does no restart
            // check; MinValue means no open connection or no alive stamp.
            using (DataReaderEx sdr = DBConn.getResultReaderEx($"SELECT ConnID,dateLogout,dateLogin,Ticks,UID FROM dbverbindungen" +
                            $" WHERE UserID={UserID}" +
                            " AND dateLogout IS NULL" +
                            " AND dateLogin<=NOW()" +
                            " ORDER BY dateLogin DESC LIMIT 1"))
            {
                if (sdr.Read())
                {
                    DateTime? DatLogoutDT = sdr.IsDBNull("dateLogout") ? null : sdr.GetDateTime("dateLogout");
                    return DatLogoutDT.HasValue && DatLogoutDT != DateTime.MinValue ? DateTime.MinValue : (CallaTia.Lizenzen.GetConnAliveTS(sdr.GetInt32("ConnID"), UserID) ?? DateTime.MinValue);
                }
                else
                    return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Static form of GetProcessList. It always uses Current's connection, and both arguments
        /// must be given.
        /// </summary>
        public static List<string[]> GetProcessList2(string UserName, int TimeLimit)
        {
            DbConnection tDbConn = Current.Datenbankverbindung;
            if (tDbConn.DbType == DB_TYPE.MySql)
            {
                char[] splitter = { ':' };

                List<string[]> l = new List<string[]>();
                using (DataReaderEx sdr = tDbConn.getResultReaderEx("SHOW FULL PROCESSLIST"))
                {
                    while (sdr.Read())
                        if (sdr.GetString("db") == tDbConn.Database &&
                            sdr.GetString("Command") != "Killed" &&
                            sdr.GetInt32("Time") <= TimeLimit)
                            if (UserName == null || sdr.GetString("User") == UserName)
                                l.Add(new string[4] { sdr.GetString("User"), sdr.GetString("Id"), sdr.GetString("Time"), sdr.GetString("Host").Split(splitter, 2)[0] });
                }
                return l;
            }
            else
                throw new Exception(Sprachtools.Translate("GetProcessList(): Der Datenbanktyp wird noch nicht unterstützt."));
        }

        /// <summary>
        /// Any error, for example a missing row, gives an empty string.
        /// </summary>
        public static string GetVollname(int UserID)
        {
            try
            {
                return Current.Datenbankverbindung.gettext($"SELECT TRIM(CONCAT(aVName,' ',aName)) FROM {Current.table} WHERE UserID={UserID}").Trim();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns [BereicheID, AnschriftID] of a main branch row, or an empty list when none
        /// exists. Callers check Count &gt;= 2.
        /// </summary>
        public static List<int> HauptNiederlassungidAusgabe()
        {
            List<int> l = new List<int>();
            IList ID = Current.Datenbankverbindung.getSingleRow_Raw($@"SELECT BereicheID,AnschriftID FROM bereiche" +
                $" WHERE eNiederlassungsTyp={NiederlassungsTyp.Hauptniederlassung.ID}");
            if (ID != null && ID.Count == 2)
            {
                l.Add(Convert.ToInt32(ID[0]));
                l.Add(Convert.ToInt32(ID[1]));
            }
            return l;
        }

        /// <summary>
        /// Tells whether the given user is active. The session user is always active. On MySQL a
        /// login of the same database user from another host counts at once, and otherwise an alive
        /// stamp newer than 330 s decides.
        /// </summary>
        public static bool IstEingeloggt(int UserID)
        {
            if (Current.ID == UserID)
                return true;
            DbConnection conn = Current.Datenbankverbindung;
            if (conn.DbType == DB_TYPE.MySql)
            {
                // Starts as true so that another user's login is decided by the timestamp alone.
                bool LoginZweimal = true;
                string currentConnectionID = Current.Datenbankverbindung.ConnectionID.ToString();
                string thisUserName = EncryptedLogin2(conn, UserID, conn.Database);
                if (thisUserName == Current.EncryptedLogin)
                {

                    // Only connections younger than 330 s are considered.
                    List<string[]> tList = GetProcessList2(thisUserName, 330);
                    string tVarHost = "";
                    foreach (var SL in tList)
                    {
                        if (SL[1] == currentConnectionID)
                        {
                            tVarHost = SL[3];
                            break;
                        }
                    }


                    int l = 0;
                    foreach (var SL in tList)
                    {
                        if (SL[1] != currentConnectionID)
                        {
                            if (SL[3] != tVarHost)
                                return true;
                            else
                                l++;
                        }
                    }
                    // Example: two other connections from this host give l = 2, so the timestamp
                    // test runs. No other connection leaves the user counted as not logged in.
                    LoginZweimal = l > 0;
                }

                if (LoginZweimal)
                {
                    // 3,300,000,000 ticks of 100 ns are 330 seconds, the same limit the Eingeloggt
                    // getter uses.
                    if ((conn.GetDateTime(false).Subtract(GetLastTimestamp(conn, UserID)) <= new TimeSpan(3300000000)))
                        return true;
                }
                return false;

            }
            else if (conn.DbType == DB_TYPE.PostgreSql)
                return false;
            else
                throw new Exception(Sprachtools.Translate("Eingeloggt: Der Datenbanktyp wird noch nicht unterstützt."));
        }

        /// <summary>
        /// Finds the nearest main or sub branch enclosing an area in the nested-set tree of
        /// bereiche. Example: main 1–10, sub 2–5 and area 3–4; both enclose the area, and ordering
        /// by lft descending picks the sub branch. An empty list means no branch was found.
        /// </summary>
        public static List<int> NiederlassungidAusgabe(int BereichID)
        {
            List<int> l = new List<int>();
            IList ID = Current.Datenbankverbindung.getSingleRow_Raw($@"SELECT node1.BereicheID,node1.AnschriftID FROM bereiche node1 " +
                $" JOIN bereiche node2 ON node1.lft<=node2.lft AND node1.rgt>=node2.rgt AND node2.bereicheID={BereichID}" +
                $" WHERE node1.eNiederlassungsTyp={NiederlassungsTyp.Unterniederlassung.ID}" +
                $" OR node1.eNiederlassungsTyp={NiederlassungsTyp.Hauptniederlassung.ID} ORDER BY node1.lft DESC LIMIT 1");
            if (ID != null && ID.Count == 2)
            {
                l.Add(Convert.ToInt32(ID[0]));
                l.Add(Convert.ToInt32(ID[1]));
            }
            return l;
        }

        /// <summary>
        /// Finds the nearest enclosing branch the same way and takes the place name from its
        /// address. That name is then matched against ort, and the first OrtID is used; 0 means no
        /// branch, no place name or no match.
        /// </summary>
        public static int NiederlassungortsidAusgabe(int BereichID)
        {
            int OrtID = 0;
            IList lstOrt = Current.Datenbankverbindung.getSingleColumn("SELECT a.aOrt FROM bereiche node1 " +
                " JOIN bereiche node2 ON node1.lft<=node2.lft AND node1.rgt>=node2.rgt AND node2.bereicheID= " + BereichID +
                " LEFT JOIN Anschrift a ON node1.AnschriftID = a.AnschriftID WHERE node1.eNiederlassungsTyp=" + NiederlassungsTyp.Unterniederlassung.ID +
                " OR node1.eNiederlassungsTyp=" + NiederlassungsTyp.Hauptniederlassung.ID + " ORDER BY node1.lft DESC LIMIT 1");
            if (lstOrt != null && lstOrt.Count != 0)
            {
                string lstOrtValue = lstOrt[0].ToString();
                if (!string.IsNullOrEmpty(lstOrtValue))
                {
                    IList lstOrtID = Current.Datenbankverbindung.getSingleColumn("SELECT OrtID FROM ort WHERE aOrt=" + DbTools.ValueToDBValue(lstOrtValue) + " LIMIT 1");
                    if (lstOrtID != null && lstOrtID.Count != 0)
                    {
                        OrtID = Convert.ToInt32(lstOrtID[0]);
                    }
                }
            }
            return OrtID;
        }

        /// <summary> Gibt die Zeit seit dem Systemstart in ms zurück </summary>
        /// <returns> Millisekunden seit Systemstart </returns>
        public static long UpTime_Ticks()
        {
            // Returns the system uptime in milliseconds. GetTickCount64 comes first, then the
            // start time reported by "NET STATISTICS WORKSTATION", then GetTickCount, and finally
            // Environment.TickCount.
            try
            {
                return Convert.ToInt64(DbConnectionRaw.GetTickCount64());
            }
            catch { }
            try
            {
                // Runs the command without a window and reads its output. The second non-empty
                // line, after its second space, is parsed as a date once every '?' is removed.
                Process p = new Process();
                p.StartInfo.FileName = "NET";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.Arguments = " STATISTICS WORKSTATION";
                p.Start();
                p.WaitForExit();
                string res = p.StandardOutput.ReadToEnd();
                string hhh = res.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[1].Split(new char[] { ' ' }, 3)[2];
                DateTime dd = DateTime.Parse(hhh.Replace("?", ""));
                // TimeSpan ticks are 100 ns, so dividing by 10000 gives milliseconds.
                return (DateTime.Now.Subtract(dd).Ticks / 10000);
            }
            catch
            {
                try
                {
                    return Convert.ToInt64(DbConnectionRaw.GetTickCount());
                }
                catch
                {
                    return Convert.ToInt64(Environment.TickCount);
                }
            }
        }

        /// <summary> Lädt den Benutzer mit der angegebenen Benutzernummer </summary>
        /// <param name="Usernummer"> Benutzernummer </param>
        /// <returns> Benutzer </returns>
        public static User UserLaden(string Usernummer)
        {
            // Loads the user with that number without logging in, and throws ApplicationException
            // when the number is unknown.
            string UID = Current.Datenbankverbindung.gettext($"SELECT UserID FROM {Current.table} WHERE aUserNummer={DbTools.ValueToDBValue(Usernummer)}");
            if (UID != null)
                return new User(int.Parse(UID));
            throw new ApplicationException(Sprachtools.Translate("Der Benutzer konnte nicht gefunden werden."));
        }
    }
}
