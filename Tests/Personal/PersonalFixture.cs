using System;
using System.Diagnostics;
using System.IO;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Tests.Personal
{
    // Eigener Mandant je Testlauf (Datenbank/Mandant/*.sql) mit dem Datenbankkonto des Anwenders "admin",
    // wie User es anmeldet (die Lizenzprüfung davor lehnt mit dem Dongle-Stand-in immer ab); danach gelöscht.
    public sealed class PersonalFixture : IDisposable
    {
        public readonly string Name = "test_hr_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly string passwort = Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly string konto;

        public PersonalFixture()
        {
            string wurzel = Path.GetDirectoryName(typeof(PersonalFixture).Assembly.Location);
            while (!Directory.Exists(Path.Combine(wurzel, "Datenbank", "Mandant"))) wurzel = Path.GetDirectoryName(wurzel);
            string schema = "";
            foreach (var f in Directory.GetFiles(Path.Combine(wurzel, "Datenbank", "Mandant"), "*.sql"))
                schema += File.ReadAllText(f) + "\n";
            User.GetCryptedUser(Name, "admin", passwort, out _, out konto, out string kontoPasswort);
            Mysql($"CREATE DATABASE `{Name}` CHARACTER SET utf8mb4; USE `{Name}`;\n{schema}\n" +
                  "INSERT INTO mandant (aFirm1) SELECT 'Testmandant' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM mandant);\n" +
                  "INSERT INTO user (aUserName, logins) VALUES ('admin', 0);\n" +
                  $"CREATE USER '{konto}'@'%' IDENTIFIED BY '{kontoPasswort}'; GRANT ALL PRIVILEGES ON `{Name}`.* TO '{konto}'@'%';");
        }

        // Anmeldung wie das Programm nach der Lizenzprüfung: new User(LogonData)
        public User Anmelden()
        {
            if (angemeldet == null || User.Current != angemeldet)
                angemeldet = new User(new LogonData(DB_INTERFACE.MySql, "127.0.0.1", Name, 3306, "admin", passwort));
            return angemeldet;
        }

        private User angemeldet;

        private static void Mysql(string sql)
        {
            var psi = new ProcessStartInfo("mysql", "--protocol=socket -uroot")
            { RedirectStandardInput = true, RedirectStandardError = true, UseShellExecute = false };
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Write(sql);
                p.StandardInput.Close();
                string fehler = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("mysql: " + fehler);
            }
        }

        public void Dispose()
        {
            try { if (User.Current == angemeldet) angemeldet?.LogoutEx(true); } catch { }
            Mysql($"DROP DATABASE IF EXISTS `{Name}`; DROP USER IF EXISTS '{konto}'@'%';");
        }
    }
}
