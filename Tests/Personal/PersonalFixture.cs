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
        public const int MandantBundesland = 9;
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
                  $"UPDATE anschrift SET BundeslandID={MandantBundesland} WHERE AnschriftID IN (SELECT AnschriftID FROM mandant);\n" +
                  "INSERT INTO anschrift (aOrt, LandID) VALUES ('Teststadt', 1);\n" +
                  "INSERT INTO user (aUserName, logins, eTyp, AnschriftID) VALUES ('admin', 0, 1, LAST_INSERT_ID());\n" +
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

        // Mitarbeiter als Zeile in personal (aktiv, kein Bewerber, eingetreten 2020); PersID 1 lässt die
        // Einsatzplanung immer aus, sie bleibt belegt
        public static int NeuerMitarbeiter(string Name, string Vorname)
        {
            var db = DbConnection.Current;
            db.nonquery("INSERT IGNORE INTO personal (PersID, aName) VALUES (1, 'System')");
            db.nonquery("INSERT IGNORE INTO personaleinrichtung (EinrichtungID) VALUES (1)");
            db.nonquery("INSERT INTO personal (aName, aVName, Nummer, dateEintritt, bMitarbeiternochaktiv) VALUES (?, ?, 1, '2020-01-01', 1)", new Parameter("n", Name), new Parameter("v", Vorname));
            return db.getScalar("SELECT LAST_INSERT_ID()").ToNullsafeInt();
        }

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
