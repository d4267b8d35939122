/*
 * Tests the application start against a throwaway tenant database. The fixture first ensures an X
 * display. It then builds the tenant from the schema and first-user scripts, creates the database
 * account derived from the first user's encrypted credentials, and drops both again on dispose.
 * The test logs in and opens the main window. It checks the stored menu filter and that closing
 * the window and logging out clear the global state again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CallaTia.Basis;
using DatabaseLibrary;
using Forms;
using Forms._Main;
using SyneLin;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.Start
{
    // Eigener Mandant je Testlauf: Schema (Datenbank/Mandant/*.sql), erster Anwender (Datenbank/Erster_Benutzer.sql)
    // mit seinem Datenbankkonto, dazu gespeicherte Menürechte auf einer eigenen, kürzeren Menüliste 1 (Datei\Beenden und Fenster aus); danach gelöscht.
    public sealed class StartMandant : IDisposable
    {
        /// <summary>
        /// The random suffix keeps tenants of parallel or aborted runs apart. The name is used as
        /// both the database name and the tenant name.
        /// </summary>
        public readonly string Name = "test_start_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        public readonly string Passwort = Guid.NewGuid().ToString("N").Substring(0, 12);

        public StartMandant()
        {
            // Gives SystemRoot a fallback value only when the variable is unset.
            if (Environment.GetEnvironmentVariable("SystemRoot") == null)
                Environment.SetEnvironmentVariable("SystemRoot", @"C:\Windows");
            // Windows Forms braucht einen X-Server: ohne DISPLAY ein eigenes Xvfb, das mit diesem Prozess endet
            // (nicht vorher: Mono beendet den Prozess, wenn der X-Server einer offenen Verbindung wegfällt).
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                int pid = Process.GetCurrentProcess().Id;
                // The display number is derived from the process id. For pid 1234 it is :(500 +
                // 1234 % 400) = :534, and the result always lies in 500..899.
                string anzeige = ":" + (500 + pid % 400);
                // The shell starts Xvfb in the background and polls this process with kill -0 once
                // a second. It kills Xvfb only after the process is gone.
                Process.Start(new ProcessStartInfo("sh", $"-c \"Xvfb {anzeige} -nolisten tcp >/dev/null 2>&1 & x=$!; while kill -0 {pid} 2>/dev/null; do sleep 1; done; kill $x\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                // Gives Xvfb a second to accept connections before DISPLAY points to it.
                System.Threading.Thread.Sleep(1000);
                Environment.SetEnvironmentVariable("DISPLAY", anzeige);
            }
            // Walks up from the test assembly's folder until a folder containing Datenbank/Mandant
            // is found.
            string wurzel = Path.GetDirectoryName(typeof(StartMandant).Assembly.Location);
            while (!Directory.Exists(Path.Combine(wurzel, "Datenbank", "Mandant"))) wurzel = Path.GetDirectoryName(wurzel);
            string sql = "";
            // Ordinal sorting makes the script order fixed and independent of the current culture.
            foreach (var f in Directory.GetFiles(Path.Combine(wurzel, "Datenbank", "Mandant"), "*.sql").OrderBy(f => f, StringComparer.Ordinal))
                sql += File.ReadAllText(f) + "\n";
            sql += File.ReadAllText(Path.Combine(wurzel, "Datenbank", "Erster_Benutzer.sql")) + "\n";
            // Derives, from the tenant name, the user admin and the password, the database account
            // and its password that the first user logs in with. The batch below creates that
            // account.
            User.GetCryptedUser(Name, "admin", Passwort, out _, out string konto, out string kontoPasswort);
            try
            {
                // One batch creates and selects the database and runs the scripts. It then
                // replaces menu list 1, sets admin's stored menu bits to 0x01, and creates and
                // grants the account.
                Tests.Fenvito.MandantFixture.Mysql($"CREATE DATABASE `{Name}` CHARACTER SET utf8mb4; USE `{Name}`;\n{sql}\n" +
                      "REPLACE INTO menuliste (MenuVersID, Liste) VALUES (1, 'Datei>\\nBeenden<\\nFenster');\n" +
                      "UPDATE user SET MenuVersID = 1, MenuBitArray = 0x01 WHERE aUserName = 'admin';\n" +
                      $"CREATE USER '{konto}'@'%' IDENTIFIED BY '{kontoPasswort}';\n" +
                      $"GRANT ALL PRIVILEGES ON *.* TO '{konto}'@'%' WITH GRANT OPTION;");
            }
            catch
            {
                // Cleans up what was already created, because a fixture whose constructor throws
                // is never disposed.
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // Logs out before the database and the account are dropped.
            MainHelper.Abmelden();
            // The account name is recomputed by CryptoClass.Crypt from admin@ plus the tenant
            // name. It must equal the account GetCryptedUser produced for CREATE USER.
            Tests.Fenvito.MandantFixture.Mysql($"DROP DATABASE IF EXISTS `{Name}`; DROP USER IF EXISTS '{CryptoClass.Crypt("admin@" + Name)}'@'%';");
        }
    }

    // Der Start hinter der Lizenzprüfung: Anmeldung des ersten Anwenders, Hauptfenster mit gefiltertem Menü
    public class StartTests : IClassFixture<StartMandant>
    {
        private readonly StartMandant m;

        public StartTests(StartMandant f) => m = f;

        /// <summary>
        /// Single throws when an entry text is missing or appears twice, so every lookup also
        /// checks that the entry is unique.
        /// </summary>
        private static MenuItem Eintrag(Menu Menü, string Text) => Menü.MenuItems.Cast<MenuItem>().Single(i => i.Text == Text);

        [Fact]
        public void AnmeldungOeffnetHauptfensterMitGefiltertemMenue()
        {
            MainHelper.SetzeAnwendung();
            // The tenant lives on the local MySQL server, with the database and the tenant entry
            // both named after it.
            var mandant = new MandantenEintrag("127.0.0.1", 3306, DB_INTERFACE.MySql, m.Name, m.Name, null, null, false, "");
            try { User.Current?.LogoutEx(false); } catch { } // ein Anwender, den ein früherer Test angemeldet ließ
            User admin = MainHelper.Anmelden(mandant, "admin", m.Passwort);
            try
            {
                Assert.Same(admin, User.Current);
                using (Hauptfenster fenster = MainHelper.ÖffneHauptfenster())
                {
                    fenster.Show();
                    // Lets pending window messages run before the window's state is checked.
                    Application.DoEvents();
                    Assert.Same(fenster, MainWindowHelper.MainWindow);
                    Assert.True(fenster.IsMdiContainer);
                    Assert.NotNull(MainWindowHelper.NotificationPopupQueue);
                    // gespeichert: Datei an, Datei\Beenden aus, Fenster aus; nicht gespeicherte Einträge an
                    Assert.True(Eintrag(fenster.Menu, "Datei").Visible);
                    Assert.False(Eintrag(Eintrag(fenster.Menu, "Datei"), "Beenden").Visible);
                    Assert.False(Eintrag(fenster.Menu, "Fenster").Visible);
                    Assert.True(Eintrag(Eintrag(fenster.Menu, "Verwaltung"), "Einstellungen exportieren").Visible);
                    fenster.Close();
                }
                // Closing the window clears both static references that were set when it opened.
                Assert.Null(MainWindowHelper.MainWindow);
                Assert.Null(MainWindowHelper.NotificationPopupQueue);
            }
            finally
            {
                MainHelper.Abmelden();
            }
            // After Abmelden no user is current any more.
            Assert.Null(User.Current);
        }
    }
}
