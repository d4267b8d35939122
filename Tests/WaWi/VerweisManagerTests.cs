/*
 * Checks that BelegBuchung gets its DMS client through the WaWi VerweisManager and follows the
 * DmsManager configuration. The DMS is pointed at the local server from DmsFixture, saved and
 * re-initialised, and the booking's client must be the manager's own instance. After the DMS is
 * switched off and InitClient is called, no client is expected. DmsManager.Instanz is shared with
 * other tests, so the finally always switches the DMS off again.
 */
using Daten.Basis.Dms;
using Logik.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;
using Tests.Dms;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Die Oberfläche der WaWi-Verweise (Forms.Wawi.VerweisManager), wie das Programm sie beim Start setzt.
    public class VerweisManagerTests : IClassFixture<WaWiMandant>, IClassFixture<DmsFixture>
    {
        private readonly WaWiMandant m;
        private readonly DmsFixture dms;

        public VerweisManagerTests(WaWiMandant m, DmsFixture dms)
        {
            this.m = m;
            this.dms = dms;
        }

        // Das Verbuchen eines Belegs holt sich den ecoDMS-Client über die WaWi-Verweise: eingestellt ist es der
        // Client des DmsManager (gegen den ecoDMS-Ersatz), ausgeschaltet keiner.
        [Fact]
        public void BelegbuchungErhältDenEingestelltenEcoDmsClient()
        {
            // The instance is set before login, the same way the program does at start, so
            // BelegBuchung resolves its client through it.
            Daten.Wawi.VerweisManager.Instanz = new Forms.Wawi.VerweisManager();
            User u = m.Anmelden();
            DmsManager.Instanz.Init();
            var k = DmsManager.Instanz.DmsKonfig;
            try
            {
                k.DmsSystem = DmsSystem.EcoDMS;
                k.Server = "127.0.0.1";
                k.Port = dms.Server.Port;
                k.Username = DmsFixture.Benutzer;
                k.Passwort = DmsFixture.Passwort;
                k.IstDMSAktiviert = true;
                k.Speichern(true, true);
                // Init runs again after Speichern so that the manager works with the saved
                // settings.
                DmsManager.Instanz.Init();

                var client = new BelegVerbuchen.BelegBuchung(u, null).DmsClient as EcoDmsClient;
                Assert.NotNull(client);
                // The check is for the same instance, not just the same type: the booking holds
                // exactly the manager's client.
                Assert.Same(DmsManager.Instanz.GetClient<EcoDmsClient>(), client);
                client.TesteVerbindung();

                DmsManager.Instanz.DmsKonfig.IstDMSAktiviert = false;
                DmsManager.Instanz.InitClient();
                // A new booking is created because the earlier one already holds its client.
                Assert.Null(new BelegVerbuchen.BelegBuchung(u, null).DmsClient);
            }
            finally
            {
                DmsManager.Instanz.DmsKonfig.IstDMSAktiviert = false;
                DmsManager.Instanz.InitClient();
                u.LogoutEx(true);
            }
        }
    }
}
