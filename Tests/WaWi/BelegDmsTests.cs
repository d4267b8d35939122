/*
 * Checks that a document uploaded to the EcoDmsErsatz server on a free local port, then linked to
 * a sales offer, appears in the offer's DMS document list. It also checks that deleting the offer
 * removes the document's local ecodmsdokumente row and moves the server-side classification to the
 * recycle bin. The logged-in profile's DMS settings are switched to that server, saved and re-read
 * by Init before a client is taken. The finally block switches DMS off again and re-inits, so
 * later tests see it disabled.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Daten.Basis.Dms;
using Forms.Basis.Dms;
using Logik.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;
using Stubs.EcoDms;
using WaWi.Belege.Verkauf;
using Xunit;

namespace Tests.WaWi
{
    // DMS-Dokumente eines Belegs, mit dem Mandanten und der Anmeldung der BelegAblaufTests und dem ecoDMS-Ersatz
    public partial class BelegAblaufTests
    {
        // Ein vorhandenes DMS-Dokument, mit dem Beleg verknüpft, steht in der Dokumentliste des Belegs; das Löschen des Belegs
        // löscht es lokal und legt es auf dem Server in den Papierkorb.
        [Fact]
        public void VerknuepftesDmsDokumentStehtBeimBelegUndGehtMitIhm()
        {
            // Port 0 lets the operating system pick a free loopback port. The listener is stopped
            // at once so that EcoDmsErsatz can bind that same port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string datei = Path.Combine(Path.GetTempPath(), "Anfrage_" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(datei, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 Anfrage"));
            using (var server = new EcoDmsErsatz(port, "ecodms", "geheim").Start())
            {
                // Init before reading DmsKonfig fills it with the profile's settings. The second
                // Init after Speichern re-reads them, so GetClient below works against the
                // configured server.
                DmsManager.Instanz.Init(); // die Einstellungen des angemeldeten Profils
                var k = DmsManager.Instanz.DmsKonfig;
                k.DmsSystem = DmsSystem.EcoDMS;
                k.Server = "127.0.0.1";
                k.Port = port;
                k.Username = "ecodms";
                k.Passwort = "geheim";
                k.IstDMSAktiviert = true;
                k.Speichern(true, true);
                DmsManager.Instanz.Init();
                try
                {
                    var client = DmsManager.Instanz.GetClient<EcoDmsClient>();
                    // Task.Run with GetAwaiter().GetResult() waits for the async upload on a pool
                    // thread instead of the test thread. Only the ID of the uploaded document is
                    // kept.
                    int id = Task.Run(() => client.UploadDokumentAsync(datei)).GetAwaiter().GetResult().ID;
                    VerkaufsBeleg angebot = Angebot();
                    // Assert.Single demands exactly one linked result. Its
                    // KlassifizierungsdokumentID is the key used at the end to find the
                    // classification on the server.
                    var dok = Assert.Single(Task.Run(() => client.VerknüpfeDoks(false,
                        new System.Collections.Generic.List<Daten.Basis.Dms.ecoDMS.EcoDmsDocument> { new Daten.Basis.Dms.ecoDMS.EcoDmsDocument(id, client.GetDokumentInfo(id, 0).ClassifyDocID) },
                        angebot.ID, DmsOrdner.Belege)).GetAwaiter().GetResult());

                    var panel = new Panel();
                    var alt = new Label();
                    panel.Controls.Add(alt);
                    // The label, placed inside a panel, is the control handed to
                    // SwapDokumentControl. The returned list is loaded for the offer's ID and must
                    // hold exactly the uploaded document.
                    var liste = DocControlDms.SwapDokumentControl(alt, DmsOrdner.Belege, false);
                    liste.LadeDokumente(angebot.ID);
                    Assert.Equal(id, Assert.Single(liste.Dokumente).DmsID);

                    angebot.Delete(false, false);
                    // das Löschen läuft nach den Anfragen an den Server weiter (in der Nachrichtenschleife)
                    for (int i = 0; i < 100 && m.Prüfung.getScalar("SELECT COUNT(*) FROM ecodmsdokumente WHERE DmsID=" + id).ToString() != "0"; i++)
                    {
                        // The loop polls at most 100 times with 50 ms pauses, about five seconds
                        // in all, and pumps the message loop so the deletion can go on. It stops
                        // as soon as the count reads 0.
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(50);
                    }
                    Assert.Equal("0", m.Prüfung.getScalar("SELECT COUNT(*) FROM ecodmsdokumente WHERE DmsID=" + id).ToString());
                    Assert.True(server.Klassifizierungen[dok.KlassifizierungsdokumentID].ImPapierkorb);
                }
                finally
                {
                    // This runs even when an assertion fails, so DMS is disabled again and the
                    // temporary PDF removed.
                    k.IstDMSAktiviert = false;
                    k.Speichern(true, true);
                    DmsManager.Instanz.Init();
                    File.Delete(datei);
                }
            }
        }
    }
}
