/*
 * Runs the service tasks end to end against a MandantFixture database. Each test first logs out
 * any leftover user and prepares rows and settings. It then runs a task once, through RunWennNötig
 * or the ServiceHost loop, and checks LetzteAusführungErfolgreich and the rows the task left
 * behind. Login state, ServiceManager.TestModus, the cached settings and the VerweisManager
 * instances are static, so each test resets or restores them in finally blocks to keep later tests
 * independent.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Daten.Services;
using DatabaseLibrary;
using Dienst;
using Mgmt.EinsatzPlanung;
using Newtonsoft.Json;
using PPS.Einrichtung;
using Stubs.Zeitserver;
using SyneLin;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using Tests.Fenvito;
using Xunit;
using ZephirEinrichtung = WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung;

namespace Tests.Dienste
{
    // Aufgaben des ZEPHIR-Dienstes, hinter der Anmeldung
    public class DienstTests
    {
        /// <summary>
        /// Sends a blocking GET with a Basic Authorization header: "user:password", encoded as
        /// UTF-8, then Base64. The app tests put the session key in the password slot.
        /// </summary>
        private static HttpResponseMessage Anfrage(HttpClient http, string url, string benutzer, string kennwort)
        {
            var anfrage = new HttpRequestMessage(HttpMethod.Get, url);
            anfrage.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(benutzer + ":" + kennwort)));
            return http.SendAsync(anfrage).Result;
        }

        [Fact]
        public void Dienstanmeldung_im_Testmodus_endet_an_der_Lizenz_ohne_angemeldeten_Benutzer()
        {
            // Drops any user left logged in by an earlier test; failures there are ignored.
            try { User.Current?.LogoutEx(false); } catch { }
            // The tuple gives the service type, host, database name, user and password for the
            // test-mode login.
            ServiceManager.TestModus = (ZephirServiceTyp.WartungsService, "127.0.0.1", "mand1", "dienst", "geheim");
            try
            {
                // Login must stop with the licence error code and leave nobody logged in.
                var ex = Assert.Throws<ApplicationException>(() => ServiceManager.Login("Wartung"));
                Assert.Contains("(Code: ZP-1-NF)", ex.Message);
                Assert.Null(User.Current);
            }
            finally
            {
                ServiceManager.TestModus = null;
            }
        }

        [Fact]
        public void AppDienst_Anmeldung_ueber_HTTP_gibt_Sitzungsschluessel_und_info_antwortet_damit()
        {
            using var m = new MandantFixture();
            m.Anmelden();
            // Binding to port 0 lets the system pick a free port. The listener is stopped again so
            // the service can take that port for its prefix.
            var frei = new TcpListener(IPAddress.Loopback, 0);
            frei.Start();
            string prefix = $"http://127.0.0.1:{((IPEndPoint)frei.LocalEndpoint).Port}/";
            frei.Stop();
            // wie in der Einrichtung gesetzt (Load liest den Wert unter Mono nicht: HC_Support scheitert vorher)
            ZephirEinrichtung.ResetCache();
            ZephirEinrichtung.GetEinrichtung().AppServicePrefix = prefix;
            using var dienst = new AppServiceTask();
            dienst.RunWennNötig();
            Assert.True(dienst.LetzteAusführungErfolgreich);

            using var http = new HttpClient();
            // A wrong password must be rejected with 401 before the real login is tried.
            Assert.Equal(HttpStatusCode.Unauthorized, Anfrage(http, prefix + "login", "admin", "falsch").StatusCode);
            var login = Anfrage(http, prefix + "login", "admin", m.Passwort);
            Assert.True(login.StatusCode == HttpStatusCode.OK, login.Content.ReadAsStringAsync().Result);
            // The login reply is a JSON object. Its SessionKey must start with #Key: and exist
            // exactly once in appsessions.
            string schlüssel = JsonConvert.DeserializeObject<Dictionary<string, string>>(login.Content.ReadAsStringAsync().Result)["SessionKey"];
            Assert.StartsWith("#Key:", schlüssel);
            Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM appsessions WHERE aSessionKey=?", new Parameter("k", schlüssel))));

            // The session key takes the place of the password for later requests.
            var info = Anfrage(http, prefix + "info", "admin", schlüssel);
            Assert.True(info.StatusCode == HttpStatusCode.OK, info.Content.ReadAsStringAsync().Result);
            var daten = JsonConvert.DeserializeObject<Dictionary<string, string>>(info.Content.ReadAsStringAsync().Result);
            Assert.Contains("admin", daten.Values);
            Assert.Contains("Testmandant", daten.Values);
        }

        // die Schleife des Dienstes (ServiceHost.Start im Testmodus) führt die Wartung einmal aus.
        // Die Dienstanmeldung endet hier an der Lizenz; der Test meldet an und gibt dem Host Profil und Aufgabe, wie Login
        // sie für ein Wartungsprofil wählt. Alte Meldungen (außer Fehlern), abgelaufene Sitzungen und Planungsvarianten über
        // dem Limit werden gelöscht, die einmaligen Korrekturen vermerkt, das Lebenszeichen gestempelt; Stop meldet ab.
        [Fact]
        public void Dienstschleife_fuehrt_die_Wartung_hinter_der_Anmeldung_aus()
        {
            try { User.Current?.LogoutEx(false); } catch { }
            using var m = new MandantFixture();
            var p = m.Prüfung;
            m.Anmelden();
            WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
            ZephirEinrichtung.ResetCache();
            // The service row's name matches the ServiceName given to the host below. The loop
            // waits for this row's dtAliveSuccess.
            p.nonquery("INSERT INTO zephirservice (eZephirAnwendung, aServiceName) VALUES (?, 'TestService')", new Parameter("t", ZephirServiceTyp.WartungsService.ID));
            // Each table gets rows that maintenance should remove next to rows it should keep, so
            // the checks below show exactly what was deleted.
            p.nonquery("INSERT INTO messagelog (eMessageType, aLogMessage, dtLogzeit) VALUES (1, 'alt', '2000-01-01'), (2, 'alter Fehler', '2000-01-01')");
            p.nonquery("INSERT INTO appsessions (UserID, aSessionKey, dateExpiration) VALUES (1, 'abgelaufen', '2000-01-01'), (1, 'gueltig', '2999-01-01')");
            p.nonquery("INSERT INTO flsplantafel (ePlantafelTyp, aNummer, dtErstellung, dtBearbeitung) VALUES (10, 'V1', '2020-01-01', '2020-01-01'), (10, 'V2', '2021-01-01', '2021-01-01')");
            // With a limit of one, only the newer of the two plan variants V1 and V2 may survive.
            PPSEinrichtung.GetEinrichtung().FlsLimitPlanungsvarianten = 1;
            // Saved so they can be restored in finally, since these instances are static.
            var vm = Daten.VerweisManager.Instanz;
            var ppsVm = Daten.Pps.VerweisManager.Instanz;
            ServiceManager.TestModus = (ZephirServiceTyp.WartungsService, "127.0.0.1", m.Name, "admin", m.Passwort);
            try
            {
                var host = new ServiceHost(true);
                // Profile and task are assigned through reflection before Start, so the loop runs
                // WartungsServiceTask under the TestService row.
                typeof(ServiceHost).GetProperty("ZephirService").SetValue(host, new ZephirService(ZephirServiceTyp.WartungsService, false) { ServiceName = "TestService" });
                typeof(ServiceHost).GetProperty("ServiceTask").SetValue(host, new WartungsServiceTask());
                host.Start();
                // Polls at most 300 times 100 ms, about 30 seconds, until the liveness timestamp
                // is set; the asserts fail if it never is.
                for (int i = 0; i < 300 && Convert.ToInt64(p.getScalar("SELECT COUNT(*) FROM zephirservice WHERE dtAliveSuccess IS NOT NULL")) == 0; i++) Thread.Sleep(100);
                host.Stop();

                Assert.True(host.ServiceTask.LetzteAusführungErfolgreich);
                Assert.Null(User.Current);
                // Of the two old messages, only the type 2 row remains, and only the unexpired
                // session is left.
                Assert.Equal("alter Fehler", p.getScalar("SELECT GROUP_CONCAT(aLogMessage) FROM messagelog WHERE dtLogzeit < '2001-01-01'"));
                Assert.Equal("gueltig", p.getScalar("SELECT GROUP_CONCAT(aSessionKey) FROM appsessions"));
                Assert.Equal("Historie,V2", p.getScalar("SELECT GROUP_CONCAT(aNummer ORDER BY aNummer) FROM flsplantafel"));
                Assert.Equal("2.1.02,2.2.12", p.getScalar("SELECT GROUP_CONCAT(aVersion ORDER BY aVersion) FROM dbwartung"));
                Assert.Equal(1L, Convert.ToInt64(p.getScalar("SELECT COUNT(*) FROM laufendenummern WHERE aBez='RüstscheinLB' AND eKategorie=0 AND Nummernindex=14")));
            }
            finally
            {
                ServiceManager.TestModus = null;
                Daten.VerweisManager.Instanz = vm;
                Daten.Pps.VerweisManager.Instanz = ppsVm;
            }
        }

        // die Feinplanungsaufgabe des Dienstes (FlsServiceTask) lädt hinter der Anmeldung die Historie der
        // Feinplanung neu: Werkbereiche, Zeitraum aus der PPS-Einrichtung (Tage zurück und voraus), Einsatzplanung der Maschinen.
        [Fact]
        public void Feinplanungsdienst_laedt_die_Historie_im_eingestellten_Zeitraum()
        {
            try { User.Current?.LogoutEx(false); } catch { }
            using var m = new MandantFixture();
            var p = m.Prüfung;
            // Seeds one machine resource; its header ID is used later to find it in the loaded
            // plan.
            p.nonquery("INSERT INTO ressourcenheader (TypID, aNummer, aBezeichnung, WerkbereichID) VALUES (3, 'MS1', 'Drehbank', 1)");
            int kopf = Convert.ToInt32(p.getScalar("SELECT MAX(RessourcenHeaderID) FROM ressourcenheader"));
            p.nonquery("INSERT INTO maschine (RessourcenHeaderID) VALUES (?)", new Parameter("k", kopf));
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                ZephirEinrichtung.ResetCache();
                var einrichtung = PPSEinrichtung.GetEinrichtung();
                // The history window runs 10 days back and 20 days ahead of the date of
                // IstZeitpunkt, as the two date asserts check.
                einrichtung.FlsServiceIntervallMinuten = 5;
                einrichtung.FlsHistorieAnzahlTage = 10;
                einrichtung.FlsPlanungAnzahlTage = 20;

                using var aufgabe = new FlsServiceTask();
                aufgabe.RunWennNötig();

                Assert.True(aufgabe.LetzteAusführungErfolgreich);
                var historie = aufgabe.Historie;
                Assert.Equal(historie.IstZeitpunkt.Date.AddDays(-10), historie.StartDatum);
                Assert.Equal(historie.IstZeitpunkt.Date.AddDays(20), historie.EndeDatum);
                Assert.Equal(6, historie.AbschnittCount);
                Assert.Equal("Fertigung", historie.Werkbereiche[1].MatchCode);
                Assert.Equal("Drehbank", historie.EinsatzplanungListe.GetRessource(RessourceTyp.Maschine, kopf, false).RessourceBezeichnung);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Zeiterfassungsaufgabe des Dienstes (RalvenorServiceTask) holt hinter der Anmeldung die Buchungen
        // je Person über den RalvenorClient vom Zeitserver (Ersatz auf einer lokalen Pipe) und macht aus Kommen und Gehen eine
        // Anwesenheit; die laufende Nummer der letzten Buchung bleibt an ihr, ein zweiter Lauf legt nichts doppelt an.
        [Fact]
        public void Zeiterfassungsdienst_macht_aus_Kommen_und_Gehen_eine_Anwesenheit()
        {
            try { User.Current?.LogoutEx(false); } catch { }
            // A unique pipe name keeps parallel runs from reaching each other's substitute server.
            string name = "Test" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using var server = new ZeitserverErsatz(name).Start();
            using var m = new MandantFixture();
            var p = m.Prüfung;
            Guid person = Guid.NewGuid();
            // Links the client database to the substitute server's client GUID; the person below
            // carries its own user GUID.
            p.nonquery("UPDATE personaleinrichtung SET RalvenorServer = '', RalvenorMandantGuid = ?, RalvenorServiceIntervallMinuten = 5 WHERE EinrichtungID = 1", new Parameter("g", server.MandantGuid.ToString()));
            p.nonquery("INSERT INTO anschrift (LandID) VALUES (4)");
            p.nonquery("INSERT INTO personal (aName, aVName, Nummer, dateEintritt, bMitarbeiternochaktiv, AnschriftID, RalvenorUserGuid) VALUES ('Früh', 'Fritz', 1, '2020-01-01', 1, LAST_INSERT_ID(), ?)", new Parameter("g", person.ToString()));
            int persID = Convert.ToInt32(p.getScalar("SELECT MAX(PersID) FROM personal"));
            Daten.Basis.RALVENOR.RegistryKonfiguration.Instance.Pipename = name;
            // Arrival and departure are stamped on the substitute server before the task runs.
            server.Stempeln(person, Daten.Basis.RALVENOR.GUID.Kommen, new DateTime(2024, 3, 4, 7, 58, 0));
            server.Stempeln(person, Daten.Basis.RALVENOR.GUID.Gehen, new DateTime(2024, 3, 4, 16, 0, 0));
            User u = m.Anmelden();
            try
            {
                PersonalModul.PersonalEinrichtung.PersonalEinrichtung.ResetCache();
                using var aufgabe = new RalvenorServiceTask();
                // Runs on a pool thread with a 60 second wait, so a stuck pipe session fails the
                // test instead of hanging it.
                var lauf = System.Threading.Tasks.Task.Run(() => aufgabe.RunWennNötig());
                Assert.True(lauf.Wait(60000), "Zeitserver-Sitzung hängt");
                Assert.True(aufgabe.LetzteAusführungErfolgreich);
                // Minutes since midnight: 7:58 gives 7*60+58 = 478 and 16:00 gives 16*60 = 960, in
                // one row for the shift day.
                Assert.Equal("2024-03-04 478-960", p.getScalar("SELECT GROUP_CONCAT(CONCAT(DATE(dateSchichttag), ' ', MinutenVon, '-', MinutenBis)) FROM zefanwesenheit WHERE PersonalID = ?", new Parameter("p", persID)));

                // A second import reads the same bookings again and must still leave a single
                // attendance row.
                Assert.True(aufgabe.ImportRalvenorDaten());
                Assert.Equal(1L, Convert.ToInt64(p.getScalar("SELECT COUNT(*) FROM zefanwesenheit")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
