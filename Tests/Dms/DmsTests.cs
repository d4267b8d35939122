/*
 * Runs the document management features against a local replacement server started by DmsFixture
 * and a test database from DatenbankFixture; xUnit shares both fixtures across all tests of the
 * partial class DmsTests. Most tests first call Einrichten, which logs in, seeds statuses and a
 * document type, and saves a configuration pointing at the replacement server. It then takes the
 * client from the DmsManager singleton. Tests that build the folder structure wrap the call in
 * MitMandantenServer, which registers the test database in the central tenant database only for
 * that call. Files and rows a test creates are removed in finally blocks, because the database is
 * shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Daten.Dokumentenverwaltung;
using DatabaseLibrary;
using Daten.Basis.Dms;
using Logik.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;
using Logik.Web.REST;
using Stubs.EcoDms;
using Tests.Datenbank;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.Dms
{
    // Startet den ecoDMS-Ersatz auf 127.0.0.1 (freier Port); die Mandanten-Einstellungen zeigen auf ihn.
    public class DmsFixture : IDisposable
    {
        public const string Benutzer = "ecodms", Passwort = "ersatz-geheim";
        public EcoDmsErsatz Server { get; }

        public DmsFixture()
        {
            // Binding to port 0 lets the operating system pick a free port; the listener is
            // stopped right after reading it so the replacement server can bind that port itself.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // Start returns the running server, which the property keeps until Dispose stops it at
            // the end of the test class.
            Server = new EcoDmsErsatz(port, Benutzer, Passwort).Start();
        }

        /// <summary>
        /// Each call builds a new client on the named HTTP client; passing a different password
        /// gives a client whose login is expected to fail.
        /// </summary>
        public EcoDmsClient Client(string passwort = Passwort) =>
            new EcoDmsClient(HttpClientProvider.GetNamedClient("ecoDms", Server.BasisUri), Benutzer, passwort);

        public void Dispose() => Server.Dispose();
    }

    // Dokumentenverwaltung (001/025/026) gegen den ecoDMS-Ersatz; angemeldet wird hinter der Lizenzprüfung.
    public partial class DmsTests : IClassFixture<DmsFixture>, IClassFixture<DatenbankFixture>
    {
        private readonly DmsFixture fx;
        private readonly DatenbankFixture db;

        /// <summary>
        /// Both fixtures are created once per test class and injected into every test instance, so
        /// state written by one test stays visible to later ones.
        /// </summary>
        public DmsTests(DmsFixture fx, DatenbankFixture db)
        {
            this.fx = fx;
            this.db = db;
        }

        // Einstellungen wie die Mandanteneinrichtung sie speichert, dann der Client des DmsManager
        private EcoDmsClient Einrichten()
        {
            // Login comes first; Init is then called once to load the DmsKonfig edited below, and
            // again after Speichern so the manager builds its client from the saved settings.
            Tests.Druck.Anmeldung.Anmelden(db);
            DmsManager.Instanz.Init();
            // der Standard-Status, wie ErzeugeGgfDMSstruktur ihn vom Server übernimmt
            // (Stati und Dokumentarten wie auf dem Server, so fragt der Strukturaufbau nicht nach)
            if (Convert.ToInt32(db.Db.getScalar("SELECT COUNT(*) FROM ecodmsStati")) == 0)
            {
                db.Db.InsertValues("ecodmsStati", new Parameter("dokStatusID", 1), new Parameter("aBezeichnung", "Zu bearbeiten"), new Parameter("bStandard", true));
                db.Db.InsertValues("ecodmsStati", new Parameter("dokStatusID", 2), new Parameter("aBezeichnung", "Erledigt"), new Parameter("bStandard", false));
                db.Db.InsertValues("ecodmsdokumentarten", new Parameter("aBezeichnung", "Rechnung"), new Parameter("bStandard", false));
            }
            // The settings are written on the manager's own configuration object, so the second
            // Init and the fresh DmsConfig in the first test see the same saved values.
            var k = DmsManager.Instanz.DmsKonfig;
            k.DmsSystem = DmsSystem.EcoDMS;
            k.Server = "127.0.0.1";
            k.Port = fx.Server.Port;
            k.Username = DmsFixture.Benutzer;
            k.Passwort = DmsFixture.Passwort;
            k.IstDMSAktiviert = true;
            k.Speichern(true, true);
            DmsManager.Instanz.Init();
            return DmsManager.Instanz.GetClient<EcoDmsClient>();
        }

        [Fact]
        public void EinstellungenVerbindungstestUndFalschesPasswort()
        {
            var client = Einrichten();
            Assert.True(DmsManager.EcoDmsClientAktiv);
            // Loading a fresh DmsConfig for profile 0 proves the port was stored, not just held in
            // memory; Also runs Laden inline and hands back the same object.
            Assert.Equal(fx.Server.Port, new DmsConfig(0).Also(c => c.Laden()).Port);
            client.TesteVerbindung();
            Assert.Equal("24.01.0", client.GetServerVersion().VollVersion);
            Assert.NotEmpty(client.GetLizenzInfos());
            Assert.Equal(10000, client.GetStatistiken().MaxZugriffe);

            // A fixture client with a wrong password must fail the connection test; ThrowsAny
            // accepts any exception type.
            Assert.ThrowsAny<Exception>(() => fx.Client("falsch").TesteVerbindung());
        }

        [Fact]
        public void NeuesProfilÜbernimmtDieAktivierungUndDieAnmeldungLiegtVerschlüsselt()
        {
            Einrichten();
            // ein Profil ohne eigene Zeile: eingeschaltet, weil ein anderes Profil die Schnittstelle schon nutzt
            var neu = new DmsConfig(777);
            // Profile 777 has no row before Laden runs.
            neu.Laden();
            Assert.True(neu.IstDMSAktiviert);
            // Exactly one row for profile 777 with bActivated = 1 shows that loading stored the
            // inherited activation as a new row.
            Assert.Equal(1L, Convert.ToInt64(db.Db.getScalar("SELECT COUNT(*) FROM dmsuserdaten WHERE ProfileID = 777 AND bActivated = 1")));
            Assert.Equal(DmsFixture.Passwort, neu.Passwort);
            // The central password is read as raw bytes; null would mean no binary value was
            // stored.
            var gespeichert = db.Db.getScalar("SELECT ZentralPasswort FROM dmszentraldaten") as byte[];
            Assert.NotNull(gespeichert);
            // Decoding the stored bytes as UTF-8 and not finding the plain password shows it is
            // not kept as readable text.
            Assert.DoesNotContain(DmsFixture.Passwort, System.Text.Encoding.UTF8.GetString(gespeichert));
        }

        [Fact]
        public void DokumentHochladenKlassifizierenSuchenLadenUndLöschen()
        {
            var client = Einrichten();
            string datei = Path.Combine(Path.GetTempPath(), "Rechnung_" + Guid.NewGuid().ToString("N") + ".pdf");
            // These bytes are compared unchanged after download, so any change made during upload
            // or download fails the test.
            byte[] inhalt = { 0x25, 0x50, 0x44, 0x46, 0x2D, 0x00, 0xFF, 0x0D, 0x0A, 0x42 };
            File.WriteAllBytes(datei, inhalt);
            try
            {
                int id = client.UploadDokumentAsync(datei).GetAwaiter().GetResult().ID;
                Assert.True(id > 0);

                // Classification id 0 fetches the info of the freshly uploaded document; its
                // ClassifyDocID is used for the second read and for deletion.
                var info = client.GetDokumentInfo(id, 0);
                info.KlassifizierungsWerte["bemerkung"] = "Rechnung 4711";
                // The classification is sent back with the changed remark, and the next read with
                // the same classification id must return it.
                client.KlassifiziereDokumentAsync(info).GetAwaiter().GetResult();
                Assert.Equal("Rechnung 4711", client.GetDokumentInfo(id, info.ClassifyDocID).KlassifizierungsWerte["bemerkung"].ToString());

                // die Suche nach dem neuesten Dokument im Standard-Status findet das hochgeladene
                Assert.Equal(id, client.SucheDokumentAsync().GetAwaiter().GetResult().ID);

                // The download returns the name stored at upload, which must match the temp file's
                // name.
                var (name, bytes) = client.DownloadDokumentMitDateinamen(id);
                Assert.Equal(Path.GetFileName(datei), name);
                Assert.Equal(inhalt, bytes);

                Assert.True(client.LöscheDokument(id, info.ClassifyDocID));
                // After deletion the info query for the id throws, which is how the test sees that
                // the document left the server.
                Assert.Throws<Exception>(() => client.GetDokumentInfo(id, 0));
            }
            finally
            {
                File.Delete(datei);
            }
        }

        // Der Mandantenordner trägt den Namen aus der zentralen Datenbank: eine Zeile für die Testdatenbank, gelesen mit dem
        // Standardkonto (client, scripts/db-setup.sh) vom Mandanten-Server der Einstellungen (HKCU). Konto und Kennwort der
        // Einstellungen bleiben unberührt und der Server bleibt stehen: parallele Testläufe teilen sich HKCU.
        private void MitMandantenServer(Action Aufruf)
        {
            // Walks up from the test assembly's folder until a folder holding Datenbank/Mandant is
            // found; that folder also holds mandanten.sql.
            string wurzel = Path.GetDirectoryName(typeof(DmsTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(wurzel, "Datenbank", "Mandant"))) wurzel = Path.GetDirectoryName(wurzel);
            Tests.Fenvito.MandantFixture.Mysql("CREATE DATABASE IF NOT EXISTS mandanten; USE mandanten;\n" + File.ReadAllText(Path.Combine(wurzel, "Datenbank", "mandanten.sql")) +
                $"\nINSERT INTO mandanten (aName, aDbName, aHostname_IP, Port, eInterface) VALUES ('{db.Name}', '{db.Name}', '127.0.0.1', 3306, 'MySql');");
            // The server value is written only when it is empty, so a value another run already
            // set stays as it is.
            using (var rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(DbConnectionRaw.RK_BASE))
                if (string.IsNullOrEmpty(rk.GetValue(DbConnectionRaw.RK_SERVER)?.ToString()))
                    rk.SetValue(DbConnectionRaw.RK_SERVER, "127.0.0.1");
            try
            {
                // The action runs while the tenant row exists; any exception still passes through
                // after the finally block.
                Aufruf();
            }
            finally
            {
                // Deleting the row in finally removes the tenant entry even when the action
                // throws.
                Tests.Fenvito.MandantFixture.Mysql($"DELETE FROM mandanten.mandanten WHERE aDbName = '{db.Name}';");
            }
        }

        [Fact]
        public void OrdnerstrukturWirdEinmalAngelegt()
        {
            var client = Einrichten();
            // Task.Run executes ErzeugeGgfDMSstruktur on a pool thread, and GetResult blocks until
            // it ends and rethrows its exception.
            MitMandantenServer(() => Task.Run(client.ErzeugeGgfDMSstruktur).GetAwaiter().GetResult());
            int ordner = fx.Server.Ordner.Count;
            // Only local folders that received a server folder id are counted.
            int lokal = Convert.ToInt32(db.Db.getScalar("SELECT COUNT(*) FROM ecodmsordner WHERE ecoordnerID IS NOT NULL"));
            // Hauptordner, Mandantenordner und ein Unterordner je lokalem Ordner; die Ordner bekommen die mitgelieferte
            // Standard-Dokumentart
            Assert.True(lokal > 0);
            // Example: if 5 local folders carry an ecoordnerID, the server must hold 7 folders,
            // adding the main folder and the tenant folder.
            Assert.Equal(lokal + 2, ordner);
            Assert.True(Convert.ToInt32(db.Db.getScalar("SELECT COUNT(*) FROM ecodmsdokartenzuordnung zuo JOIN ecodmsdokumentarten art ON art.dokArtID = zuo.dokArtID WHERE art.bStandard = 1")) > 0);
            // Exactly one server folder carries the test database name, the tenant folder taken
            // from the central database.
            Assert.Single(fx.Server.Ordner, o => (string)o["foldername"] == db.Name);
            Assert.False(string.IsNullOrEmpty(DmsManager.Instanz.DmsKonfig.DmsMandantOrdnerKey));

            // der zweite Lauf legt nichts mehr an, leert aber den Anzeigeordner heruntergeladener Dokumente
            Directory.CreateDirectory(client.TempVerzeichnispfad);
            string alt = Path.Combine(client.TempVerzeichnispfad, "ZephirDokument_" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(alt, "%PDF");
            MitMandantenServer(() => Task.Run(client.ErzeugeGgfDMSstruktur).GetAwaiter().GetResult());
            // The server folder count must not change, showing the second run created nothing.
            Assert.Equal(ordner, fx.Server.Ordner.Count);
            Assert.False(File.Exists(alt));
        }

        [Fact]
        public void DokumentartEinesOrdnersInDerEinstellungstafelÄndern()
        {
            var client = Einrichten();
            MitMandantenServer(() => Task.Run(client.ErzeugeGgfDMSstruktur).GetAwaiter().GetResult());
            // The id of the seeded document type "Rechnung" is the new value for the first
            // assignment.
            int rechnung = Convert.ToInt32(db.Db.getScalar("SELECT dokArtID FROM ecodmsdokumentarten WHERE aBezeichnung = 'Rechnung'"));

            using (var tafel = new Forms.Basis.Dms.DmsEinstellungstafel())
            {
                // Each combo box in the panel pSonst carries its assignment object in Tag; the
                // test takes the first one.
                var auswahl = tafel.pSonst.Controls.OfType<System.Windows.Forms.ComboBox>().First();
                var zuordnung = (Daten.Basis.Dms.ecoDMS.EcoDMSDokumentArtZuordnung)auswahl.Tag;
                Assert.False(zuordnung.Modified);
                // Setting SelectedValue must mark the assignment as modified, since it reported
                // unmodified just before.
                auswahl.SelectedValue = rechnung;
                Assert.True(zuordnung.Modified);

                // gespeichert wird, wie die Mandanteneinrichtung es nach OK tut: jede geänderte Zuordnung
                foreach (var c in tafel.pSonst.Controls.OfType<System.Windows.Forms.ComboBox>())
                    if (((Daten.Basis.Dms.ecoDMS.EcoDMSDokumentArtZuordnung)c.Tag).Modified)
                        ((Daten.Basis.Dms.ecoDMS.EcoDMSDokumentArtZuordnung)c.Tag).Save();
                // The stored row is read back by the assignment's ID and must hold the new
                // document type id.
                Assert.Equal(rechnung, Convert.ToInt32(db.Db.getScalar("SELECT dokArtID FROM ecodmsdokartenzuordnung WHERE dokZuoID = " + zuordnung.ID)));
            }
        }

        // Ein neuer lokaler Ordnersatz wird gespeichert, bekommt seinen ecoDMS-Ordner und wird noch einmal gespeichert:
        // es bleibt eine Zeile, und sie trägt den Ordner und den Schlüssel.
        [Fact]
        public void NeuerOrdnersatzBekommtSeinenEcoDmsOrdner()
        {
            Tests.Druck.Anmeldung.Anmelden(db);
            // The new set has no database row until the first Save inserts it and assigns the ID
            // read below.
            var satz = new DmsOrdnerDatenbank(DmsOrdner.Notizbuch.DmsOrdnerName, DmsOrdner.Notizbuch.ID);
            satz.Save();
            int id = satz.ID;
            try
            {
                satz.EcoOrdnerID = "F-Notizbuch";
                satz.Schlüssel = db.Name + "_Notizbuch";
                satz.Save();
                // Counting rows with ID greater than or equal to the first id: 1 means the second
                // Save updated the row instead of inserting another.
                Assert.Equal(1L, Convert.ToInt64(db.Db.getScalar("SELECT COUNT(*) FROM ecodmsordner WHERE ID >= ?", new Parameter("id", id))));
                Assert.Equal("F-Notizbuch", db.Db.getScalar("SELECT ecoordnerID FROM ecodmsordner WHERE ID = ?", new Parameter("id", id)));
            }
            finally
            {
                // Removes the row and any later rows this test could have added.
                db.Db.nonquery("DELETE FROM ecodmsordner WHERE ID >= ?", new Parameter("id", id));
            }
        }

        // Ein Ordnersatz wird angelegt, bevor die Ordnerliste im Programm je gelesen wurde: die Liste führt danach auch
        // den schon gespeicherten Satz und den neuen einmal.
        [Fact]
        public void AngelegterOrdnersatzLässtDieGespeichertenInDerListe()
        {
            Tests.Druck.Anmeldung.Anmelden(db);
            // Inserts a stored set straight into the table, without going through the list.
            int vorhanden = db.Db.InsertValues_ID("ecodmsordner", new Parameter("aBezeichnung", DmsOrdner.Artikel.DmsOrdnerName), new Parameter("ezephirordnerID", DmsOrdner.Artikel.ID));
            // Clearing the static list stands for a program that has never read it.
            DmsOrdnerListe.dmsordnerliste.Clear();
            try
            {
                // Creating the Kunde set must also load the stored rows, so the Artikel row
                // appears, and the new row appears once with a higher ID.
                DmsOrdnerListe.DmsordnerlisteAnlegen(DmsOrdner.Kunde.DmsOrdnerName, DmsOrdner.Kunde.ID);
                var liste = DmsOrdnerListe.Dmsordnerliste;
                Assert.Contains(liste, o => o.ID == vorhanden && o.ZephirordnerID == DmsOrdner.Artikel.ID);
                Assert.Single(liste, o => o.ID > vorhanden && o.ZephirordnerID == DmsOrdner.Kunde.ID);
                Assert.True(DmsOrdnerListe.FehltZuordnung);
            }
            finally
            {
                db.Db.nonquery("DELETE FROM ecodmsordner WHERE ID >= ?", new Parameter("id", vorhanden));
                // Clears the static list again so later tests do not see the rows deleted just
                // before.
                DmsOrdnerListe.dmsordnerliste.Clear();
            }
        }

        // Die Belegart einer gespeicherten Zuordnung im Belegordner wird geändert und gespeichert: die Zeile trägt danach die
        // neue Belegart und ihre Bezeichnung.
        [Fact]
        public void GeänderteBelegartEinerZuordnungWirdGespeichert()
        {
            Tests.Druck.Anmeldung.Anmelden(db);
            // The row is inserted straight into the table with type Bestellung, so only the Save
            // below can change it.
            int id = db.Db.InsertValues_ID("ecodmsdokartenzuordnung", new Parameter("dokArtID", 1), new Parameter("dokPfadID", DmsOrdnerEnum.Belege.ID),
                new Parameter("BelegTyp", (int)WindowsControlLibrary.Belege.BelegTyp.Bestellung), new Parameter("aBelegTypBez", "Bestellung"));
            try
            {
                var zuordnung = Daten.Basis.Dms.ecoDMS.EcoDMSDokumentArtZuordnungen.DokumentArtenZuordnungenLaden().Single(z => z.ID == id);
                zuordnung.Belegtyp = WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung;
                zuordnung.Belegtypbez = "Eingangsrechnung";
                // The properties are set directly, so the assignment is flagged as changed by hand
                // before saving.
                zuordnung.SetModified();
                zuordnung.Save();
                Assert.Equal((int)WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung, Convert.ToInt32(db.Db.getScalar("SELECT BelegTyp FROM ecodmsdokartenzuordnung WHERE dokZuoID = ?", new Parameter("id", id))));
                Assert.Equal("Eingangsrechnung", db.Db.getScalar("SELECT aBelegTypBez FROM ecodmsdokartenzuordnung WHERE dokZuoID = ?", new Parameter("id", id)));
            }
            finally
            {
                db.Db.nonquery("DELETE FROM ecodmsdokartenzuordnung WHERE dokZuoID = ?", new Parameter("id", id));
            }
        }

        // Ein vorhandenes Dokument wird im Auswahldialog gewählt, der es mit den Feldern seiner Klassifizierung zeigt, und mit
        // einem Kunden verknüpft: der Kunde bekommt eine eigene Klassifizierung desselben Dokuments und den lokalen Verweis darauf.
        [Fact]
        public void VorhandenesDokumentMitEinemKundenVerknüpfen()
        {
            var client = Einrichten();
            // ??= sets the manager only when none is set yet, keeping one another test may have
            // installed.
            Daten.Basis.Dms.VerweisManager.Instanz ??= new Forms.Basis.Dms.VerweisManager();
            string datei = Path.Combine(Path.GetTempPath(), "Vertrag_" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(datei, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 Vertrag"));
            try
            {
                int id = client.UploadDokumentAsync(datei).GetAwaiter().GetResult().ID;
                // The existing classification of the upload; linking must create a different one
                // for the customer.
                int klassifizierung = client.GetDokumentInfo(id, 0).ClassifyDocID;

                // der Anwender liest im Dialog die Zeile des Dokuments und wählt es mit OK; verknüpft wird wie im Programm auf
                // dem Fenster-Thread (die Antworten des Servers kommen über dessen Nachrichtenschleife)
                string[] zeile = null;
                // A WinForms timer ticks on the thread that pumps messages below, so it can read
                // and close the modal dialog that VerknüpfeDoks shows.
                var anwender = new System.Windows.Forms.Timer { Interval = 100 };
                anwender.Tick += (s, e) =>
                {
                    // While no visible dialog exists the handler returns without stopping, so the
                    // timer polls again every 100 ms.
                    var dialog = System.Windows.Forms.Application.OpenForms.OfType<Forms.Basis.Dms.DmsDokumentAuswahlDialog>().FirstOrDefault(d => d.Visible);
                    if (dialog == null)
                        return;
                    anwender.Stop();
                    // lvDokumente is private, so it is read by reflection; the texts of the first
                    // row are kept for the checks below.
                    var liste = (System.Windows.Forms.ListView)typeof(Forms.Basis.Dms.DmsDokumentAuswahlDialog)
                        .GetField("lvDokumente", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog);
                    zeile = liste.Items[0].SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Select(z => z.Text).ToArray();
                    liste.SelectedIndices.Add(0);
                    // Setting DialogResult closes the modal dialog with OK after the first row has
                    // been selected.
                    dialog.DialogResult = System.Windows.Forms.DialogResult.OK;
                };
                var vorher = System.Threading.SynchronizationContext.Current;
                // A Windows Forms synchronization context lets awaits inside VerknüpfeDoks resume
                // on this thread, which the DoEvents loop keeps pumping; the previous context is
                // restored in finally.
                System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
                System.Collections.Generic.List<DokDokument> neu;
                try
                {
                    anwender.Start();
                    var verknüpfen = client.VerknüpfeDoks(true,
                        new System.Collections.Generic.List<Daten.Basis.Dms.ecoDMS.EcoDmsDocument> { new Daten.Basis.Dms.ecoDMS.EcoDmsDocument(id, klassifizierung) },
                        4712, DmsOrdner.Kunde);
                    // Pumps messages at most 3000 times with 10 ms sleeps, at least about 30
                    // seconds of waiting, until the task completes.
                    for (int i = 0; i < 3000 && !verknüpfen.IsCompleted; i++)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                    neu = verknüpfen.GetAwaiter().GetResult();
                }
                finally
                {
                    anwender.Dispose();
                    System.Threading.SynchronizationContext.SetSynchronizationContext(vorher);
                }
                // Art, Status, Änderungsdatum, Bemerkung; Wiedervorlage und Gültigkeit sind nicht gesetzt
                Assert.Equal(new[] { "Dokument", "Zu bearbeiten" }, zeile.Skip(2).Take(2));
                Assert.Equal("", zeile[5]);
                Assert.NotEqual("", zeile[6]);
                Assert.Equal(Path.GetFileName(datei), zeile[7]);

                var dok = Assert.Single(neu);
                // The link produces a new classification of the same document: the classification
                // id differs, while the info query with it returns the same DMS id.
                Assert.NotEqual(klassifizierung, dok.KlassifizierungsdokumentID);
                Assert.Equal(id, client.GetDokumentInfo(id, dok.KlassifizierungsdokumentID).ID);
                // The local reference for customer 4712 in table Kunde must carry exactly that new
                // classification.
                var lokal = Assert.Single(Daten.Basis.Dms.ecoDMS.EcoDmsDocument.DokumenteLaden($"WHERE dok.DatensatzID = 4712 AND dok.eTabellenname = {DmsOrdner.Kunde.ID}"));
                Assert.Equal(dok.KlassifizierungsdokumentID, lokal.KlassifizierungsdokumentID);
            }
            finally
            {
                File.Delete(datei);
            }
        }

        [Fact]
        public void LöschenBeachtetDieAufbewahrungsfrist()
        {
            var client = Einrichten();
            string datei = Path.Combine(Path.GetTempPath(), "Beleg_" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(datei, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 Beleg"));
            try
            {
                int id = client.UploadDokumentAsync(datei).GetAwaiter().GetResult().ID;
                var info = client.GetDokumentInfo(id, 0);
                // DokDokument wraps the DMS id and classification so LöscheDok can read the
                // document's classification before deleting.
                var dok = new DokDokument(new Daten.Basis.Dms.ecoDMS.EcoDmsDocument(id, info.ClassifyDocID));

                // "Rechnung" ist zehn Jahre ab heute aufzubewahren: das Löschen wird abgelehnt
                info.KlassifizierungsWerte["docart"] = "2";
                client.KlassifiziereDokumentAsync(info).GetAwaiter().GetResult();
                // LöscheDok runs on a pool thread and is waited for synchronously; false means the
                // deletion was refused.
                Assert.False(Task.Run(() => client.LöscheDok(dok)).GetAwaiter().GetResult());
                // ohne Meldung (wie beim Löschen der Dokumente eines gelöschten Belegs) ebenso
                Assert.False(Task.Run(() => client.LöscheDok(dok, false)).GetAwaiter().GetResult());
                // The document is still on the server after both refusals.
                Assert.Equal(id, client.GetDokumentInfo(id, info.ClassifyDocID).ID);

                // "Dokument" hat keine Frist
                info.KlassifizierungsWerte["docart"] = "1";
                client.KlassifiziereDokumentAsync(info).GetAwaiter().GetResult();
                // After reclassifying to docart "1" the same call succeeds and the document is
                // gone.
                Assert.True(Task.Run(() => client.LöscheDok(dok)).GetAwaiter().GetResult());
                Assert.Throws<Exception>(() => client.GetDokumentInfo(id, 0));
            }
            finally
            {
                File.Delete(datei);
            }
        }

        [Fact]
        public void DokumentHerunterladenMitPdfEndung()
        {
            var client = Einrichten();
            string ordner = Path.Combine(Path.GetTempPath(), "dms_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            try
            {
                // ein als Bild benannter Scan, der ein PDF ist
                string datei = Path.Combine(ordner, "Scan.png");
                byte[] inhalt = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 Scan");
                File.WriteAllBytes(datei, inhalt);
                int id = client.UploadDokumentAsync(datei).GetAwaiter().GetResult().ID;

                string ziel = Path.Combine(ordner, "Kopie.png");
                // The target is named .png, but the content is a PDF, so the download writes to
                // the target path with ".pdf" appended.
                new DmsFormularController(client, null).DownloadDokument(new DokDokument(new Daten.Basis.Dms.ecoDMS.EcoDmsDocument(id, 0)), ziel).GetAwaiter().GetResult();

                // Only the file with ".pdf" appended exists, and it holds the uploaded bytes
                // unchanged.
                Assert.False(File.Exists(ziel));
                Assert.Equal(inhalt, File.ReadAllBytes(ziel + ".pdf"));
            }
            finally
            {
                Directory.Delete(ordner, true);
            }
        }

        // Eine gespeicherte Zuordnung, deren Ordner es nicht (mehr) gibt: die Einstellungstafel baut sich auf und zeigt sie nicht.
        [Fact]
        public void EinstellungstafelMitZuordnungOhneOrdner()
        {
            var client = Einrichten();
            MitMandantenServer(() => Task.Run(client.ErzeugeGgfDMSstruktur).GetAwaiter().GetResult());
            // The assignment row is added after the structure has been built and is removed in
            // finally.
            int id = db.Db.InsertValues_ID("ecodmsdokartenzuordnung", new Parameter("dokArtID", 1), new Parameter("dokPfadID", 99));
            try
            {
                using (var tafel = new Forms.Basis.Dms.DmsEinstellungstafel())
                {
                    // Collects the assignment ids of all combo boxes through their Tag objects.
                    var zuordnungen = tafel.pSonst.Controls.OfType<System.Windows.Forms.ComboBox>().Select(c => ((Daten.Basis.Dms.ecoDMS.EcoDMSDokumentArtZuordnung)c.Tag).ID).ToList();
                    Assert.NotEmpty(zuordnungen);
                    // The panel still shows other assignments but not this one.
                    Assert.DoesNotContain(id, zuordnungen);
                }
            }
            finally
            {
                db.Db.nonquery("DELETE FROM ecodmsdokartenzuordnung WHERE dokZuoID = ?", new Parameter("id", id));
            }
        }
    }

    internal static class TestErweiterung
    {
        /// <summary>
        /// Runs the action on the object and returns the same object, so a void call like Laden
        /// fits inside an expression.
        /// </summary>
        public static T Also<T>(this T o, Action<T> a) { a(o); return o; }
    }
}
