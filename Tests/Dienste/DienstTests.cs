using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using DatabaseLibrary;
using Dienst;
using Newtonsoft.Json;
using SyneLin;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using Tests.Fenvito;
using Xunit;
using ZephirEinrichtung = WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung;

namespace Tests.Dienste
{
    // Aufgaben des ZEPHIR-Dienstes (013), hinter der Anmeldung
    public class DienstTests
    {
        private static HttpResponseMessage Anfrage(HttpClient http, string url, string benutzer, string kennwort)
        {
            var anfrage = new HttpRequestMessage(HttpMethod.Get, url);
            anfrage.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(benutzer + ":" + kennwort)));
            return http.SendAsync(anfrage).Result;
        }

        [Fact]
        public void Dienstanmeldung_im_Testmodus_endet_an_der_Lizenz_ohne_angemeldeten_Benutzer()
        {
            try { User.Current?.LogoutEx(false); } catch { }
            ServiceManager.TestModus = (ZephirServiceTyp.WartungsService, "127.0.0.1", "mand1", "dienst", "geheim");
            try
            {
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
            // Ein Server, der noch mit lower_case_table_names=0 läuft: DataRowLocker liest "ZephirEinrichtung" so, wie es der Code schreibt.
            if (Convert.ToInt32(m.Prüfung.getScalar("SELECT @@lower_case_table_names")) == 0)
                m.Prüfung.nonquery("CREATE VIEW ZephirEinrichtung AS SELECT * FROM zephireinrichtung");
            m.Prüfung.nonquery("INSERT INTO waehrung (aKuerzel, fpKurs, bStandard, aWaehrung) VALUES ('EUR', 1, 1, 'Euro')");
            m.Prüfung.nonquery("UPDATE mandant SET WaehrungID=LAST_INSERT_ID()");
            m.Prüfung.nonquery("UPDATE user SET aUsernummer='1' WHERE aUserName='admin'");
            m.Anmelden();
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
            Assert.Equal(HttpStatusCode.Unauthorized, Anfrage(http, prefix + "login", "admin", "falsch").StatusCode);
            var login = Anfrage(http, prefix + "login", "admin", m.Passwort);
            Assert.True(login.StatusCode == HttpStatusCode.OK, login.Content.ReadAsStringAsync().Result);
            string schlüssel = JsonConvert.DeserializeObject<Dictionary<string, string>>(login.Content.ReadAsStringAsync().Result)["SessionKey"];
            Assert.StartsWith("#Key:", schlüssel);
            Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM appsessions WHERE aSessionKey=?", new Parameter("k", schlüssel))));

            var info = Anfrage(http, prefix + "info", "admin", schlüssel);
            Assert.True(info.StatusCode == HttpStatusCode.OK, info.Content.ReadAsStringAsync().Result);
            var daten = JsonConvert.DeserializeObject<Dictionary<string, string>>(info.Content.ReadAsStringAsync().Result);
            Assert.Contains("admin", daten.Values);
            Assert.Contains("Testmandant", daten.Values);
        }
    }
}
