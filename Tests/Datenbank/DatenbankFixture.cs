/*
 * Builds a separate database for one test class by concatenating the schema scripts and the
 * first-user script. It runs them together with the creation of a same-named account through
 * MandantFixture.Mysql, then opens Db on that account.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DatabaseLibrary;

namespace Tests.Datenbank
{
    // Eigene Mandantendatenbank je Testlauf (aus Datenbank/Mandant/*.sql in Namensfolge und Datenbank/Erster_Benutzer.sql)
    // mit eigenem Konto; danach gelöscht.
    public sealed class DatenbankFixture : IDisposable
    {
        public readonly string Name = "test_db_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly string passwort = Guid.NewGuid().ToString("N");
        public readonly DbConnection Db;

        public DatenbankFixture()
        {
            string wurzel = Path.GetDirectoryName(typeof(DatenbankFixture).Assembly.Location);
            while (!Directory.Exists(Path.Combine(wurzel, "Datenbank", "Mandant"))) wurzel = Path.GetDirectoryName(wurzel);
            string schema = "";
            // Ordinal order compares character codes, so 10_a.sql runs before 2_a.sql; script
            // names must sort in the wanted run order.
            foreach (var f in Directory.GetFiles(Path.Combine(wurzel, "Datenbank", "Mandant"), "*.sql").OrderBy(f => f, StringComparer.Ordinal))
                schema += File.ReadAllText(f) + "\n";
            schema += File.ReadAllText(Path.Combine(wurzel, "Datenbank", "Erster_Benutzer.sql")) + "\n";
            Tests.Fenvito.MandantFixture.Mysql($"CREATE DATABASE `{Name}` CHARACTER SET utf8mb4; USE `{Name}`;\n{schema}\n" +
                  $"CREATE USER '{Name}'@'127.0.0.1' IDENTIFIED BY '{passwort}'; GRANT ALL ON `{Name}`.* TO '{Name}'@'127.0.0.1';");
            Db = new DbConnection(new DbConnectionRaw(Name, "127.0.0.1", 3306, Name, passwort));
        }

        public void Dispose()
        {
            // The connection is closed before its database and account are dropped.
            Db.Close();
            Tests.Fenvito.MandantFixture.Mysql($"DROP DATABASE IF EXISTS `{Name}`; DROP USER IF EXISTS '{Name}'@'127.0.0.1';");
        }
    }
}
