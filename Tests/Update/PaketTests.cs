/*
 * Runs end-to-end tests of the update download path against a local Python update server that
 * serves a temporary folder. StarteServer finds the stubs folder, picks a free loopback port and
 * starts the server process on it. Each test builds the server folder, then points the
 * UpdateServer registry value under HKCU at that port. It retries the first request until the
 * server answers, checks the result, and finally kills the server, restores the registry value and
 * deletes its temporary files. The tests share the registry value and temporary paths, so each one
 * restores what it changed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using SyneLin;
using Tools;
using Daten;
using Xunit;

namespace Tests.Update
{
    // Update-Pakete: der PaketManager findet ein Paket auf dem Update-Server-Ersatz
    // (stubs/UpdateServer), lädt Index und Zip-Paket und entpackt sie in den Zielordner.
    public class PaketTests
    {
        // der Update-Server-Ersatz auf einem freien Port, mit dem Ordner als Inhalt
        static Process StarteServer(string Ordner, out int Port)
        {
            // Walks up from the test assembly's folder until a parent contains stubs/UpdateServer,
            // so the tests work from any build output depth; if no parent has it, GetDirectoryName
            // eventually returns null and Path.Combine throws.
            string wurzel = Path.GetDirectoryName(typeof(PaketTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(wurzel, "stubs", "UpdateServer"))) wurzel = Path.GetDirectoryName(wurzel);
            // Port 0 lets the OS pick a free loopback port. The listener is stopped right after
            // reading it so the Python server can bind that same port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // Both paths are quoted because temp folders can contain spaces. UseShellExecute false
            // starts python3 directly; the returned process is killed by the caller in finally.
            return Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(wurzel, "stubs", "UpdateServer", "update_server.py")}\" \"{Ordner}\" {Port}") { UseShellExecute = false });
        }
        [Fact]
        public void AdminPaketWirdGefundenGeladenUndEntpackt()
        {
            // A fresh GUID-named folder per test keeps runs independent; the target folder sits
            // next to it with the suffix _ziel.
            string server = Path.Combine(Path.GetTempPath(), "upd_" + Guid.NewGuid().ToString("N"));
            string ziel = server + "_ziel";
            string paketOrdner = Path.Combine(server, "Admin", "Admin 1.2.3.4");
            Directory.CreateDirectory(paketOrdner);
            Directory.CreateDirectory(ziel);
            // One tab-separated index line naming the part Basis and its file lies.txt; the zip
            // written next holds that file with the content Hallo.
            File.WriteAllText(Path.Combine(paketOrdner, "index.txt"), "Basis\tabc\t5\tlies.txt\n");
            using (var zip = ZipFile.Open(Path.Combine(paketOrdner, "Basis.zip"), ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry("lies.txt").Open()))
                w.Write("Hallo");

            var proz = StarteServer(server, out int port);
            const string Schlüssel = @"SOFTWARE\Valnefen\DB_Update";
            object alt;
            // The previous UpdateServer value is read before anything is changed, so finally can
            // restore it; null means the value did not exist.
            using (var k = Registry.CurrentUser.CreateSubKey(Schlüssel)) alt = k.GetValue("UpdateServer");
            try
            {
                using (var k = Registry.CurrentUser.CreateSubKey(Schlüssel)) k.SetValue("UpdateServer", $"http://127.0.0.1:{port}/");
                PaketManager pm = null;
                // The PaketManager constructor throws WebException while the server is not yet
                // listening. The exception filter only catches while i < 50, so after about five
                // seconds of 100 ms waits the 51st failure propagates and fails the test.
                for (int i = 0; pm == null; i++) // bis der Server lauscht
                    try { pm = new PaketManager(ProgressDialogNone.Instanz, ZephirPaket.Admin, null, false); }
                    catch (WebException) when (i < 50) { System.Threading.Thread.Sleep(100); }

                var paket = pm.Pakete.Single();
                Assert.Equal(new Version(1, 2, 3, 4), paket.Version);
                // Download unpacks into a folder under ziel and returns that folder; both the
                // unpacked file and the index.txt copy must be in it.
                string ordner = pm.Download(ProgressDialogNone.Instanz, paket, ziel);
                Assert.Equal("Hallo", File.ReadAllText(Path.Combine(ordner, "lies.txt")));
                Assert.True(File.Exists(Path.Combine(ordner, "index.txt")));
            }
            finally
            {
                // Killed first so the server releases its files before the folders are deleted;
                // then the registry value is put back, or removed if there was none before.
                proz.Kill();
                using (var k = Registry.CurrentUser.CreateSubKey(Schlüssel))
                    if (alt == null) k.DeleteValue("UpdateServer", false); else k.SetValue("UpdateServer", alt);
                Directory.Delete(server, true);
                Directory.Delete(ziel, true);
            }
        }

        [Fact]
        public void NeuigkeitenInDerSpracheMitHoechsterVersionGeladen()
        {
            string server = Path.Combine(Path.GetTempPath(), "upd_" + Guid.NewGuid().ToString("N"));
            // The documents live under the documentation package key and the news folder name,
            // both taken from the code constants, so the test follows any change to them.
            string ordner = Path.Combine(server, ZephirPaket.Dokumentation.PaketKey, ZephirDokumentation.News.UpdFolder);
            Directory.CreateDirectory(ordner);
            // The file content is its own name, so reading the downloaded file shows which of the
            // three was picked.
            foreach (var datei in new[] { "News-Avenue_GER_1.0.pdf", "News-Avenue_GER_2.0.pdf", "News-Avenue_FRE_3.0.pdf" })
                File.WriteAllText(Path.Combine(ordner, datei), datei);
            var proz = StarteServer(server, out int port);
            const string Schlüssel = @"SOFTWARE\Valnefen\DB_Update";
            object alt;
            using (var k = Registry.CurrentUser.CreateSubKey(Schlüssel)) alt = k.GetValue("UpdateServer");
            string geladen = null;
            try
            {
                using (var k = Registry.CurrentUser.CreateSubKey(Schlüssel)) k.SetValue("UpdateServer", $"http://127.0.0.1:{port}/");
                DokumentationManager dm = null;
                // Because && binds tighter than ||, the manager is rebuilt while it is null or
                // while AnfrageError is set and i < 50. Once i reaches 50 the last manager is kept
                // even with an error, and the count assertion then fails.
                for (int i = 0; dm == null || dm.AnfrageError != null && i < 50; i++) // bis der Server lauscht
                {
                    if (i > 0) System.Threading.Thread.Sleep(100);
                    dm = new DokumentationManager(ProgressDialogNone.Instanz, ZephirDokumentation.News, false);
                }

                Assert.Equal(3, dm.Dokumente.Count);
                geladen = dm.LadeAktuellesDokument().DownloadWennNötig(ProgressDialogNone.Instanz);
                // The FRE file has the highest version overall, yet GER 2.0 is expected. The
                // choice therefore stays within one language and takes the highest version there,
                // not the highest version of all files.
                Assert.Equal("News-Avenue_GER_2.0.pdf", File.ReadAllText(geladen));
            }
            finally
            {
                proz.Kill();
                using (var k = Registry.CurrentUser.CreateSubKey(Schlüssel))
                    if (alt == null) k.DeleteValue("UpdateServer", false); else k.SetValue("UpdateServer", alt);
                Directory.Delete(server, true);
                // geladen stays null if the test failed before the download, so only an actually
                // downloaded file is deleted.
                if (geladen != null) File.Delete(geladen);
            }
        }

        // Die ecoDMS-Handbücher des Neuigkeiten-Dialogs kommen vom eingestellten Update-Server, auch eine Ebene tief
        // aus den Unterordnern, die LadeecoDMSHandbücher nennt (hier "handbuecher-DE")
        [Fact]
        public void EcoDmsHandbuecherVomUpdateServer()
        {
            string server = Path.Combine(Path.GetTempPath(), "upd_" + Guid.NewGuid().ToString("N"));
            string ordner = Path.Combine(server, ZephirPaket.Dokumentation.PaketKey, ZephirDokumentation.ecoDMS.UpdFolder);
            // One manual lies directly in the folder and one in the subfolder handbuecher-DE, to
            // check that files one level down are listed too.
            Directory.CreateDirectory(Path.Combine(ordner, "handbuecher-DE"));
            File.WriteAllText(Path.Combine(ordner, "2401_ecodms_Handbuch.pdf"), "Handbuch");
            File.WriteAllText(Path.Combine(ordner, "handbuecher-DE", "2402_ecodms_Handbuch.pdf"), "Handbuch DE");
            var proz = StarteServer(server, out int port);
            const string Schlüssel = @"SOFTWARE\Valnefen\DB_Update";
            object alt;
            using (var k = Registry.CurrentUser.CreateSubKey(Schlüssel)) alt = k.GetValue("UpdateServer");
            // GetTempFileName creates an empty file, so Download overwrites an existing target; it
            // is deleted in finally.
            string ziel = Path.GetTempFileName();
            try
            {
                using (var k = Registry.CurrentUser.CreateSubKey(Schlüssel)) k.SetValue("UpdateServer", $"http://127.0.0.1:{port}/");
                var handbücher = DokumentationManager.LadeecoDMSHandbücher(ProgressDialogNone.Instanz, out string fehler, false);
                // LadeecoDMSHandbücher reports connection trouble through the out parameter
                // instead of throwing, so the retry checks fehler. After 50 retries the last
                // result is used as it is.
                for (int i = 0; fehler != null && i < 50; i++) // bis der Server lauscht
                {
                    System.Threading.Thread.Sleep(100);
                    handbücher = DokumentationManager.LadeecoDMSHandbücher(ProgressDialogNone.Instanz, out fehler, false);
                }

                // The expected order lists the top-level file before the subfolder file.
                // handbücher[1] is therefore the one from handbuecher-DE, whose content is checked
                // next.
                Assert.Equal(new[] { "2401_ecodms_Handbuch.pdf", "2402_ecodms_Handbuch.pdf" }, handbücher.Select(h => h.UpdElement.ElementName));
                handbücher[1].Download(ProgressDialogNone.Instanz, ziel);
                Assert.Equal("Handbuch DE", File.ReadAllText(ziel));
            }
            finally
            {
                proz.Kill();
                using (var k = Registry.CurrentUser.CreateSubKey(Schlüssel))
                    if (alt == null) k.DeleteValue("UpdateServer", false); else k.SetValue("UpdateServer", alt);
                Directory.Delete(server, true);
                File.Delete(ziel);
            }
        }
    }
}
