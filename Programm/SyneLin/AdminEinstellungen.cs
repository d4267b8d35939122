/*
 * Holds the program's admin settings. It reads them from two keys under the current user's
 * registry hive, writes them back there, and checks and prepares the folders they name. Laden is
 * the entry point: it reuses one static instance, refills it from the registry through
 * Aktualisiere and, when asked, runs Validiere. The folder properties are worked out afresh on
 * each read from AppOrdner and DatenOrdner, so they only give usable paths once those two have
 * been loaded or set. Speichere writes the same value names that Aktualisiere reads, so a save
 * followed by a reload brings the settings back.
 */
using System;
using System.IO;
using System.Windows;
using CallaTia.Basis;
using Microsoft.Win32;
using Daten;
using Tools;
using static Tools.ZephirPaket;

namespace SyneLin
{
    public class AdminEinstellungen
    {
        #region KONSTRUKTOREN

        /// <summary>
        /// Private so that instances come only from Laden, which keeps LetzteInstanz as the one
        /// shared object.
        /// </summary>
        private AdminEinstellungen() { }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Letzte Instanz. Sollte bei Neulanden der Einstellungen nach Nutzung der geladenen Einstellungen null gesetzt werden.
        /// </summary>
        public static AdminEinstellungen LetzteInstanz { get; set; } = null;

        public bool NichtGezeigteGesendeteProtokolldaten { get; set; } = false;
        /// <summary>
        /// Falls back to 5 when the registry value is missing or is not an integer.
        /// </summary>
        public int AnzahlLokalerPakete { get; set; }

        /// <summary>
        /// Appdaten-Ordner.
        /// </summary>
        public string AppdatenOrdner { get { return Path.Combine(DatenOrdner, $"AppData"); } }

        /// <summary>
        /// Programm-Verzeichnis.
        /// </summary>
        public string AppOrdner { get; set; } = null;

        /// <summary>
        /// Binär-Ordner
        /// </summary>
        public string BinaryOrdner { get { return Path.Combine(AppdatenOrdner, $"Binary"); } }

        /// <summary>
        /// Datenbank-Order
        /// </summary>
        public string DatenbankOrdner{ get { return Path.Combine(AppdatenOrdner, Datenbank.UniqueKey); } }

        /// <summary>
        /// Daten-Verzeichnis.
        /// </summary>
        public string DatenOrdner { get; set; } = null;

        /// <summary>
        /// Hosts-Ordner
        /// </summary>
        public string HostsOrdner { get { return Path.Combine(AppdatenOrdner, $"Hosts"); } }

        /// <summary>
        /// Sicherungs-Ordner.
        /// </summary>
        public string SicherungsOrdner { get { return Path.Combine(DatenOrdner, "Backup"); } }

        /// <summary>
        /// Service-Ordner.
        /// </summary>
        public string ServiceOrdner { get { return Path.Combine(AppOrdner, Services.UniqueKey); } }

        /// <summary>
        /// Adresse Mandanten-Server.
        /// </summary>
        public string Server { get; set; } = null;

        /// <summary>
        /// Port Mandanten-Server.
        /// </summary>
        public uint Port { get; set; }

        public bool SMTPEigenerServer { get; set; } = false;

        public string SMTPServer { get; set; } = null;

        public uint SMTPPort { get; set; } = 0;

        public string SMTPAbsender { get; set; } = null;

        public bool SMTPSSL { get; set; } = false;

        public string SMTPBenutzername { get; set; } = null;

        public string SMTPPasswort { get; set; } = null;

        #endregion

        #region METHODEN

        /// <summary>
        /// Overwrites the properties from the registry. CreateSubKey opens the key or creates it
        /// empty, so on a first run each value takes its default instead of failing.
        /// </summary>
        public void Aktualisiere()
        {
            using (var K = Registry.CurrentUser.CreateSubKey($@"SOFTWARE\Valnefen\DB_Update"))
            {
                // Trailing backslashes are cut so that a stored path and the default have the same
                // shape; for example, a stored C:\Prog\ becomes C:\Prog.
                this.AppOrdner = K.GetValue($@"AppDirectory", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), Admin.UniqueKey)).ToString().TrimEnd('\\');
                // The default data folder sits at the root of the drive that holds the program
                // files folder, beside the program rather than under it (the full path, so that an
                // empty program files folder, as under Mono, gives the root of the current drive).
                this.DatenOrdner = K.GetValue($@"DataDirectory", Path.Combine(Path.GetPathRoot(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + Path.DirectorySeparatorChar)), Admin.UniqueKey + " Data")).ToString().TrimEnd('\\');
                // Values go through ToString and TryParse, so both numeric and text registry
                // entries are accepted; a stored value such as "abc" gives the fallback 5.
                this.AnzahlLokalerPakete = int.TryParse(K.GetValue("Anzahl_Lokale_Pakete", 5).ToString(), out int x) ? x : 5;
                // Only 1 maps to true; 0, 2 or unparsable text all give false. The two SMTP flags
                // below use the same pattern.
                this.NichtGezeigteGesendeteProtokolldaten = (int.TryParse(K.GetValue("NotShowSendProtokolldaten", 0).ToString(), out int y) ? y : 0) == 1;
                this.SMTPEigenerServer = (int.TryParse(K.GetValue("SMTP_Eigener_Server", 0).ToString(), out int a) ? a : 0) == 1;
                this.SMTPServer = K.GetValue("SMTP_Server", "").ToString();
                // A negative or non-numeric port fails uint.TryParse and becomes 0.
                this.SMTPPort = uint.TryParse(K.GetValue("SMTP_Port", 0).ToString(), out uint b) ? b : 0;
                this.SMTPAbsender = K.GetValue("SMTP_Absender", "").ToString();
                this.SMTPSSL = (int.TryParse(K.GetValue("SMTP_SSL", 0).ToString(), out int c) ? c : 0) == 1;
                this.SMTPBenutzername = K.GetValue("SMTP_Benutzername", "").ToString();
                // When no password has been stored, the empty default is also passed to
                // DecryptStringBase64.
                this.SMTPPasswort = PublicCryptoClass.DecryptStringBase64(K.GetValue("SMTP_Passwort", "").ToString());
            }

            using (var K = Registry.CurrentUser.CreateSubKey($@"SOFTWARE\Valnefen\ZEPHIR"))
            {
                // Surrounding spaces are trimmed, so a server made only of spaces ends up empty
                // and is later rejected by Validiere.
                this.Server = K.GetValue("Server", "").ToString().Trim();

                try
                {
                    // Convert.ToUInt32 accepts the stored value whether it is a number or a
                    // string. Anything it cannot convert, such as "-1" or "abc", throws and lands
                    // in the fallback below.
                    this.Port = Convert.ToUInt32(K.GetValue("Port", 3306u));
                }
                catch
                {
                    this.Port = 3306;
                }
            }
        }

        /// <summary>
        /// Writes the properties under the same names Aktualisiere reads. Flags are stored as 1 or
        /// 0, so the == 1 check on load restores them.
        /// </summary>
        public void Speichere()
        {
            using (var K = Registry.CurrentUser.CreateSubKey($@"SOFTWARE\Valnefen\DB_Update"))
            {
                K.SetValue($@"DataDirectory", this.DatenOrdner);
                K.SetValue($@"AppDirectory", this.AppOrdner);
                K.SetValue("Anzahl_Lokale_Pakete", this.AnzahlLokalerPakete);
                K.SetValue("NotShowSendProtokolldaten", (this.NichtGezeigteGesendeteProtokolldaten ? 1 :0));
                K.SetValue("SMTP_Eigener_Server", (this.SMTPEigenerServer ? 1 : 0));
                K.SetValue("SMTP_Server", this.SMTPServer);
                K.SetValue("SMTP_Port", this.SMTPPort);
                K.SetValue("SMTP_Absender", this.SMTPAbsender);
                K.SetValue("SMTP_SSL", (this.SMTPSSL ? 1 : 0));
                K.SetValue("SMTP_Benutzername", this.SMTPBenutzername);
                // Stored in the form returned by EncryptStringBase64, which Aktualisiere turns
                // back with DecryptStringBase64.
                K.SetValue("SMTP_Passwort", PublicCryptoClass.EncryptStringBase64(this.SMTPPasswort));
            }

            using (var K = Registry.CurrentUser.CreateSubKey($@"SOFTWARE\Valnefen\ZEPHIR"))
            {
                K.SetValue("Server", this.Server);
                K.SetValue("Port", this.Port);
            }
        }

        /// <summary>
        /// Validiert alle Einstellungen
        /// </summary>
        public void Validiere()
        {
            // The two base folders must already exist. They are checked before anything is
            // created, so a wrong path fails here without leaving new subfolders behind.
            if (!Directory.Exists(this.AppOrdner))
                throw new Exception($@"Das Programm-Verzeichnis '{this.AppOrdner}' existiert nicht.");
            if (!Directory.Exists(this.DatenOrdner))
                throw new Exception($@"Das Daten-Verzeichnis '{this.DatenOrdner}' existiert nicht.");

            if (string.IsNullOrWhiteSpace(this.Server))
                throw new Exception("Kein Mandanten-Server hinterlegt.");

            // Subfolders are created only when missing. DatenbankOrdner, BinaryOrdner and
            // HostsOrdner lie under AppdatenOrdner; AppdatenOrdner and SicherungsOrdner lie under
            // DatenOrdner.
            if (!Directory.Exists(this.AppdatenOrdner))
                Directory.CreateDirectory(this.AppdatenOrdner);
            if (!Directory.Exists(this.DatenbankOrdner))
                Directory.CreateDirectory(this.DatenbankOrdner);
            if (!Directory.Exists(this.BinaryOrdner))
                Directory.CreateDirectory(this.BinaryOrdner);
            if (!Directory.Exists(this.SicherungsOrdner))
                Directory.CreateDirectory(this.SicherungsOrdner);
            if (!Directory.Exists(this.HostsOrdner))
                Directory.CreateDirectory(this.HostsOrdner);
            try
            {
                // Each of the two executables is copied from the running assembly's folder only
                // when absent, so an existing copy in BinaryOrdner is never overwritten.
                if (!File.Exists(Path.Combine(this.BinaryOrdner, "mysql.exe")))
                    File.Copy(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "mysql.exe"), Path.Combine(this.BinaryOrdner, "mysql.exe"));
                if (!File.Exists(Path.Combine(this.BinaryOrdner, "mysqldump.exe")))
                    File.Copy(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "mysqldump.exe"), Path.Combine(this.BinaryOrdner, "mysqldump.exe"));
            }
            catch (Exception ex)
            {
                // A failed copy is reported through VerweisManager instead of being thrown, so
                // Validiere still completes and Laden returns the settings.
                VerweisManager.SendeAusnahme(ex, $@"Übertragung der Binärdateien nach '{this.BinaryOrdner}' fehlgeschlagen. {ex.Message}");
            }
        }

        /// <summary>
        /// Erstellt oder lädt die Admin-Einstellungen.
        /// </summary>
        /// <param name="Validiere">Wahrheitswert, ob die Einstellungen validiert werden sollen.</param>
        /// <returns>Admin-Einstellungen.</returns>
        public static AdminEinstellungen Laden(bool Validiere)
        {
            try
            {
                // The instance is created once and then reused; setting LetzteInstanz to null
                // forces a fresh object on the next call.
                if (LetzteInstanz == null)
                    LetzteInstanz = new AdminEinstellungen();
                // Registry values are reread on every call, so values saved since the last call
                // are picked up.
                LetzteInstanz.Aktualisiere();

                if (Validiere)
                    LetzteInstanz.Validiere();

                return LetzteInstanz;
            }
            catch (Exception ex)
            {
                // Any failure from reading or validation is rethrown as a plain Exception whose
                // message adds the request to configure the application first.
                throw new Exception($"{ex.Message} Bitte konfigurieren Sie zuerst die Anwendung.");
            }
        }

        #endregion
    }
}
