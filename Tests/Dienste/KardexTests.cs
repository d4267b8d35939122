/*
 * Tests the stock-sync setup and service behind a logged-in user on the shared MandantFixture.
 * Each test logs on with m.Anmelden and logs out in finally. MsSQLEinrichtung is switched to edit
 * mode with QueryEditmode, filled and saved, and a fresh instance reads the values back. The sync
 * test builds a throw-away external database from a script, seeds local articles and stock on
 * place 801, runs KardexServiceTask once, and checks stock, movements and the run log through
 * m.Prüfung.
 */
using System;
using System.IO;
using DatabaseLibrary;
using Dienst;
using Tests.Fenvito;
using WaWi.ImportExport.Kardex;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.Dienste
{
    // Kardex-Anbindung: Einrichtung und Abgleichsdienst, hinter der Anmeldung.
    // Die Kardex-Datenbank ist der Stand-in aus stubs/Kardex: eine eigene Datenbank auf dem MariaDB-Server.
    public class KardexTests : IClassFixture<MandantFixture>
    {
        /// <summary>
        /// Shared by all tests of this class; xUnit passes the same fixture to every constructor
        /// call.
        /// </summary>
        private readonly MandantFixture m;

        public KardexTests(MandantFixture f)
        {
            m = f;
            // der Lift als Bereich und Platz im ausgelieferten Hauptlager (die Standardplätze der Sonderlager bringt das Schema mit)
            m.Prüfung.nonquery("INSERT IGNORE INTO lagerbereich (LagerBereichID, LagerOrtID, aBez) VALUES (801, 1, 'Kardex')");
            // INSERT IGNORE keeps this repeatable. xUnit builds a new instance per test, so the
            // constructor runs before each test and must not fail on the existing 801 rows.
            m.Prüfung.nonquery("INSERT IGNORE INTO lagerplatz (LagerplatzID, LagerbereichID, LagerortID, Nummer, aBez) VALUES (801, 801, 1, '1', 'Lift 1')");
        }

        // Die Einrichtung legt ihre Zeile beim ersten Laden an; gespeicherte Werte kommen beim nächsten Laden zurück.
        [Fact]
        public void Einrichtung_wird_gespeichert_und_geladen()
        {
            User u = m.Anmelden();
            try
            {
                // Nothing is configured yet, so Vollständig is false.
                var einrichtung = new MsSQLEinrichtung(u);
                Assert.False(einrichtung.Vollständig);
                // Edit mode is switched on before the values are set and saved.
                einrichtung.QueryEditmode();
                einrichtung.ServerIP = "127.0.0.1";
                einrichtung.Datenbank = "kardex";
                einrichtung.Benutzer = "lift";
                einrichtung.Passwort = "geheim";
                einrichtung.LagerplatzID = 801;
                einrichtung.AbgleichZeit = TimeSpan.FromMinutes(15);
                einrichtung.AutomatischerAbgleich = true;
                einrichtung.Save();

                var geladen = new MsSQLEinrichtung(u);
                // Joining the fields checks them all at once. 15 minutes prints as 00:15:00, the
                // bools as True or False, and WindowsAnmeldung, never set, stays False.
                Assert.Equal("127.0.0.1|kardex|lift|geheim|00:15:00|True|False",
                    string.Join("|", geladen.ServerIP, geladen.Datenbank, geladen.Benutzer, geladen.Passwort, geladen.AbgleichZeit, geladen.AutomatischerAbgleich, geladen.WindowsAnmeldung));
                // LagerplatzID 801 resolves to the place row inserted in the constructor.
                Assert.Equal("Lift 1", geladen.Lagerplatz.Bezeichnung);
                Assert.True(geladen.Vollständig);
            }
            finally
            {
                // Logging out in finally frees the user even when an assertion fails.
                u.LogoutEx(true);
            }
        }

        // Ein Lauf des Dienstes: der Bestand aus Kardex wird auf dem Kardex-Platz eingebucht (K-1: 0 -> 7) bzw. ausgebucht
        // (K-2 meldet Kardex nicht mehr: 4 -> 0); ein unbekannter Artikel wird gemeldet; der Lauf steht im Protokoll, und
        // der erste Lauf nach dem Start vermerkt einen dort noch offenen, unterbrochenen Lauf als abgebrochen.
        [Fact]
        public void Abgleichsdienst_bucht_den_Kardex_Bestand_auf_dem_Kardex_Platz()
        {
            // A fresh database name per run, also used as the login name for that database.
            string kardex = "kardex_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // Walks up from the folder of the test assembly until one contains the stubs script
            // folder.
            string wurzel = Path.GetDirectoryName(typeof(KardexTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(wurzel, "stubs", "Kardex"))) wurzel = Path.GetDirectoryName(wurzel);
            // Builds the external database from the script, seeds stock for K-1 (7) and X-9 (1),
            // and creates a user with only SELECT rights for the service to sign in with.
            MandantFixture.Mysql($"CREATE DATABASE `{kardex}`; USE `{kardex}`;\n{File.ReadAllText(Path.Combine(wurzel, "stubs", "Kardex", "Kardex.sql"))}\n" +
                $"INSERT INTO Artikelbestand VALUES ('K-1', 7), ('X-9', 1);\n" +
                $"CREATE USER '{kardex}'@'127.0.0.1' IDENTIFIED BY 'lift'; GRANT SELECT ON `{kardex}`.* TO '{kardex}'@'127.0.0.1';");
            var p = m.Prüfung;
            p.nonquery("INSERT INTO basisartikel (BasisArtikelID, VkEinheitID, eVkEinheitModus, bBestandfuehrung, EKFaktorID) VALUES (811, 32, 1, 1, 1), (812, 32, 1, 1, 1)");
            // K-1 exists on both sides, K-2 only locally and X-9 only externally. This gives one
            // booking in, one booking out and one unknown article.
            p.nonquery("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (811, 811, 'K-1', 'Welle'), (812, 812, 'K-2', 'Lager')");
            // 812 starts with 4 on place 801 in both tables, the amount the run must book down to
            // 0.
            p.nonquery("INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge, EKFaktorID) VALUES (812, 801, 4, 1)");
            p.nonquery("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (812, 801, 4)");
            // The current VerweisManager is kept so finally can restore it after the swap below.
            var vm = Daten.VerweisManager.Instanz;
            User u = m.Anmelden();
            try
            {
                Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                var einrichtung = new MsSQLEinrichtung(u);
                einrichtung.QueryEditmode();
                einrichtung.ServerIP = "127.0.0.1"; einrichtung.Datenbank = kardex; einrichtung.Benutzer = kardex; einrichtung.Passwort = "lift";
                einrichtung.LagerplatzID = 801; einrichtung.AbgleichZeit = TimeSpan.FromMinutes(5);
                einrichtung.Save();
                // An open log row (eStatus 0, no end time) is the unfinished earlier run the
                // service must close. The parameter binds to the positional ? placeholder.
                p.nonquery("INSERT INTO mydatabestandsabgleichlog (ZeitpunktStart, UserID, eStatus) VALUES (NOW(), ?, 0)", new Parameter("u", u.ID));

                using var aufgabe = new KardexServiceTask();
                aufgabe.RunWennNötig();

                Assert.True(aufgabe.LetzteAusführungErfolgreich);
                // GROUP_CONCAT yields one text for the place: K-1 now at 7, K-2 down to 0, each
                // with the column's six decimals.
                Assert.Equal("811:7.000000,812:0.000000", p.getScalar("SELECT GROUP_CONCAT(VariantenID, ':', fpBestand ORDER BY VariantenID) FROM lagervariante WHERE LagerplatzID=801"));
                // Two movements, one in for K-1 and one out for K-2; X-9 books nothing.
                Assert.Equal(2L, Convert.ToInt64(p.getScalar("SELECT COUNT(*) FROM lagerbewegung WHERE aBelegTyp='Kardex'")));
                // Ordered by LoggingID, the pre-inserted open row is closed first with status 2,
                // and the new run ends with status 1.
                Assert.Equal("2,1", p.getScalar("SELECT GROUP_CONCAT(eStatus ORDER BY LoggingID) FROM mydatabestandsabgleichlog WHERE ZeitpunktEnde IS NOT NULL"));
                string lauf = (string)p.getScalar("SELECT CONCAT(AnzahlDatensaetze, '|', AMeldung) FROM mydatabestandsabgleichlog ORDER BY LoggingID DESC LIMIT 1");
                // The record count comes first, then the message, which must name the unknown
                // article X-9.
                Assert.StartsWith("2|", lauf);
                Assert.Contains("'X-9'", lauf);
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
                u.LogoutEx(true);
                // Dropping the database and the user in finally leaves no per-run objects on the
                // server.
                MandantFixture.Mysql($"DROP DATABASE IF EXISTS `{kardex}`; DROP USER IF EXISTS '{kardex}'@'127.0.0.1';");
            }
        }
    }
}
