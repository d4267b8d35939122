/*
 * Tests the form kernel against the test database. Templates are stored compressed in formulare,
 * loaded through KernelBase.CreateKernel and filled with a small data set. They are then shown,
 * exported or given printer settings, through the shared setup Vorlage with its own FormularID per
 * test (900, 901, 902). Other tests cover the template cache keyed by version, the named mutex
 * guarding the PDF printer, and rejection of data that is not a report file.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using DatabaseLibrary;
using FormularModul.CRXI_R2;
using MapiSupport.SmtpMail;
using SmtpErsatz;
using Tests.Datenbank;
using WindowsControlLibrary.Bzip2;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using Xunit;

namespace Tests.Druck
{
    // Formular-Kernel (019/022): Vorschau und Export, angemeldet hinter der Lizenzprüfung
    public class DruckKernelTests : IClassFixture<DatenbankFixture>
    {
        private readonly DatenbankFixture db;

        public DruckKernelTests(DatenbankFixture f) => db = f;

        // Vorlage (bzip2 in formulare.blobDaten, Kopf einer Berichtsdatei) über den Kernel laden und füllen
        private ReportDocumentHolder Vorlage(IKernel kernel, int id)
        {
            Anmeldung.Anmelden(db);
            // A 4096-byte buffer with a fixed header at offset 0 and zeros after it, compressed at
            // level 9 before it is stored in blobDaten.
            var rpt = new byte[4096];
            new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }.CopyTo(rpt, 0);
            db.Db.InsertValues("formulare", new Parameter("FormularID", id), new Parameter("aFilename", "Kundenliste.rpt"),
                new Parameter("blobDaten", BzipStream.Compress(rpt, 9)), new Parameter("Timestamp", new DateTime(2026, 12, 1)), new Parameter("Version", 1));
            // The out value is not needed here.
            ReportDocumentHolder rdh = kernel.LoadFormular(id, out _);
            var ds = new DataSet();
            DataTable kunden = ds.Tables.Add("Kunde");
            kunden.Columns.Add("Name");
            kunden.Rows.Add("Müller GmbH");
            kunden.Rows.Add("Schmidt KG");
            // One table named Kunde with a Name column and two rows is passed, along with the
            // title "Kundenliste"; preparation must succeed.
            Assert.True(kernel.PrepareReport(rdh, false, true, null, ds, null, new ArrayList(), "Kundenliste"));
            return rdh;
        }

        [Fact]
        public void VorlageAusFormulareWirdGefülltUndInDerVorschauGezeigt()
        {
            Anmeldung.Anmelden(db);
            IKernel kernel = KernelBase.CreateKernel();
            var rdh = Vorlage(kernel, 900);
            // CreateViewer is reached through a cast to KernelNET, and the viewer is disposed at
            // the end of the block.
            using (var viewer = (NETReportViewer)((KernelNET)kernel).CreateViewer())
            {
                viewer.ReportSource = rdh;
                // die Vorschau des Stand-ins zeigt, was der Kernel dem Bericht übergeben hat: Titel und Vorlage
                // (die Datentabellen einer Vorlage kann der Stand-in nicht aus der .rpt lesen)
                var zeilen = viewer.rflCrystalReportViewer.Lines;
                Assert.Equal("Formular: Kundenliste", zeilen[0]);
                Assert.StartsWith("Vorlage: ", zeilen[1]);
                Assert.Equal("Kundenliste", viewer.ReportTitle);
                // Two data rows fit on a single page.
                Assert.Equal(1, viewer.GetLastPageNumber());
            }
        }

        // Druckereinstellung eines Formulars (FormularEinrichtung2, "Seite einrichten" der Vorschau) als Schnelldruck des
        // Benutzers gespeichert: Ränder in Zehntelmillimetern (die Druckerwahl bietet die Drucker des Rechners)
        [Fact]
        public void SchnelldruckEinstellungEinesFormularsWirdGespeichert()
        {
            Anmeldung.Anmelden(db);
            IKernel kernel = KernelBase.CreateKernel();
            var rdh = Vorlage(kernel, 902);
            // wie ToolbarBase.SeiteEinrichten
            rdh.PP = new PRINTER_PARAMS2();
            kernel.InitPrinterSettings(rdh);
            using (var dlg = new FormularEinrichtung2(rdh))
            {
                // ckbQuick, dtbOben and btSave_Click are private, so reflection sets the fields
                // and invokes the save handler as a click would.
                var felder = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                ((System.Windows.Forms.CheckBox)typeof(FormularEinrichtung2).GetField("ckbQuick", felder).GetValue(dlg)).Checked = true;
                ((WindowsControlLibrary.SpecialControls.DecimalTextBox)typeof(FormularEinrichtung2).GetField("dtbOben", felder).GetValue(dlg)).Value = 12.5m;
                typeof(FormularEinrichtung2).GetMethod("btSave_Click", felder).Invoke(dlg, new object[] { null, EventArgs.Empty });
            }
            // Example: a 12.5 mm top margin is stored as 125 tenths of a millimetre, in the row
            // for user 1 with bQuick = 1.
            Assert.Equal(125, Convert.ToInt32(db.Db.getScalar("SELECT RandOben FROM druckerparam WHERE FormularID = 902 AND UserID = 1 AND bQuick = 1")));
        }

        [Fact]
        public void ExportAlsPdfSchreibtDieDatei()
        {
            Anmeldung.Anmelden(db);
            IKernel kernel = KernelBase.CreateKernel();
            var rdh = Vorlage(kernel, 901);
            string pdf = Path.Combine(Path.GetTempPath(), "druck_" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                Assert.True(kernel.ExportToDisk(rdh, ExportFormatType2.PortableDocFormat, pdf));
                // The first four bytes of the exported file must be the PDF signature.
                Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(pdf), 0, 4));
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public void VorlageKommtAusDemCacheBisSichIhreVersionÄndert()
        {
            Anmeldung.Anmelden(db);
            IKernel kernel = KernelBase.CreateKernel();
            // A random id from 100000 to 999999 keeps cache files and rows of different runs
            // apart.
            int id = new Random().Next(100000, 1000000);
            db.Db.InsertValues("formulare", new Parameter("FormularID", id), new Parameter("aFilename", "Lieferschein.rpt"),
                new Parameter("blobDaten", new byte[] { 1, 2, 3 }), new Parameter("Timestamp", new DateTime(2026, 12, 13, 8, 0, 0)), new Parameter("Version", 1));
            try
            {
                // The first load reads the row from the database and must return its bytes.
                Assert.Equal(new byte[] { 1, 2, 3 }, kernel.LoadDataFromCacheEx(id));

                // gleiche Version und Zeit: die Kopie im Cache gilt, auch wenn die Zeile sich ändert
                db.Db.UpdateValues("formulare", "FormularID = " + id, new Parameter("blobDaten", new byte[] { 4, 5, 6 }));
                Assert.Equal(new byte[] { 1, 2, 3 }, kernel.LoadDataFromCacheEx(id));

                // eine neue Version wird aus der Datenbank geladen
                db.Db.UpdateValues("formulare", "FormularID = " + id, new Parameter("Version", 2));
                Assert.Equal(new byte[] { 4, 5, 6 }, kernel.LoadDataFromCacheEx(id));
            }
            finally
            {
                // Cache files are named after the id in eight hex digits; for example 123456 gives
                // the pattern 0001E240-*.czf.
                foreach (var datei in Directory.GetFiles(User.AppDataPath + "\\Cache\\", id.ToString("X8") + "-*.czf"))
                    File.Delete(datei);
            }
        }

        // PDF über den PDF-Drucker (KernelNET.ExportToDisk): solange ein anderer Druck den Mutex hält, gibt es ihn nicht;
        // ist er wieder frei, bekommt ihn der nächste Versuch
        [Fact]
        public void PdfDruckerMutexWirdNachDerFreigabeErhalten()
        {
            // Two events order the threads: gehalten reports that the other thread owns the mutex,
            // and freigeben lets it release it.
            var gehalten = new System.Threading.ManualResetEvent(false);
            var freigeben = new System.Threading.ManualResetEvent(false);
            var andererDruck = new System.Threading.Thread(() =>
            {
                // A named mutex is shared across threads and processes, so the test thread's
                // GetMutex sees this thread's ownership.
                using (var mutex = new System.Threading.Mutex(false, "zephir_syncpdf"))
                {
                    mutex.WaitOne();
                    gehalten.Set();
                    freigeben.WaitOne();
                    mutex.ReleaseMutex();
                }
            });
            andererDruck.Start();
            gehalten.WaitOne();
            try
            {
                // GetMutex returns false while the other thread holds the mutex; after the release
                // and Join it returns true.
                Assert.False(FormularModul.SyncPDF.SyncPDF.GetMutex());
                freigeben.Set();
                andererDruck.Join();
                Assert.True(FormularModul.SyncPDF.SyncPDF.GetMutex());
            }
            finally
            {
                // Set and Join run again so the thread ends even when an assertion fails; Join on
                // a finished thread returns at once, and FreeMutex releases what the second
                // GetMutex took.
                freigeben.Set();
                andererDruck.Join();
                FormularModul.SyncPDF.SyncPDF.FreeMutex();
            }
        }

        // Vorlage als .rpt speichern (ToolbarBase, Export RPT): Daten, die keine Berichtsdatei sind, gibt der Kernel nach
        // der Fehlermeldung nicht als Vorlage heraus
        [Fact]
        public void DatenOhneBerichtsdateiWerdenNichtAlsVorlageHerausgegeben()
        {
            Anmeldung.Anmelden(db);
            IKernel kernel = KernelBase.CreateKernel();
            // The VerweisManager and console output are process-wide, so both are saved here and
            // restored in finally.
            var vm = Daten.VerweisManager.Instanz;
            var alt = Console.Out;
            try
            {
                Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
                // Console output goes to a discarded StringWriter while the LogVerweisManager is
                // installed.
                Console.SetOut(new StringWriter());
                // Three bytes that are no report file must make the kernel return null.
                Assert.Null(kernel.LoadFormularDataFromArray(new byte[] { 1, 2, 3 }));
            }
            finally
            {
                Console.SetOut(alt);
                Daten.VerweisManager.Instanz = vm;
            }
        }
    }
}
