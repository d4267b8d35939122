/*
 * Runs WaWi print jobs after logging in on the shared DatenbankFixture database. The first test
 * stores a compressed report in formulare, exports a ZUGFeRD PDF for a one-row DataSet with
 * ExportZugferdOhneGUI, and reads the PDF back with PdfSharp to find the embedded invoice XML. The
 * second test checks that BarcodeHelper.OnlyBarcodeDataSets counts a form only while it is
 * unlocked and has barcode settings in its Filialdatei XML. That form's ID is encoded from the
 * module, mask and submask.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using DatabaseLibrary;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Tests.Datenbank;
using Tests.Druck;
using WaWi.Belege.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Bzip2;
using Xunit;

namespace Tests.WaWi
{
    // Druckjobs der WaWi (Belegdruck, Etiketten) hinter der Anmeldung, mit dem Crystal-Stand-in
    public class DruckTests : IClassFixture<DatenbankFixture>
    {
        /// <summary>
        /// xUnit creates one DatenbankFixture for the class and passes it to each test instance
        /// through IClassFixture.
        /// </summary>
        private readonly DatenbankFixture db;

        public DruckTests(DatenbankFixture f) => db = f;

        // Export für einen Beleg: das Belegformular aus "formulare" wird mit dem DataSet des Belegs
        // als PDF exportiert, die Rechnungs-XML liegt als factur-x.xml darin (ZUGFeRD).
        [Fact]
        public void ZugferdExportLegtDieRechnungsXmlInsPdfDesBelegformulars()
        {
            Anmeldung.Anmelden(db);
            // A random ID from 100000 up to 999999 keeps this form record apart from others; the
            // same ID names the cache files removed in finally.
            int id = new Random().Next(100000, 1000000);
            var rpt = new byte[4096];
            new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }.CopyTo(rpt, 0);
            db.Db.InsertValues("formulare", new Parameter("FormularID", id), new Parameter("aFilename", "Rechnung.rpt"),
                new Parameter("blobDaten", BzipStream.Compress(rpt, 9)), new Parameter("Timestamp", new DateTime(2026, 12, 13)), new Parameter("Version", 0));
            // The DataSet is named Beleg and holds only a DruckBelegStamm table with one invoice
            // number. That is all the data the export receives.
            var ds = new DataSet("Beleg");
            DataTable stamm = ds.Tables.Add("DruckBelegStamm");
            stamm.Columns.Add("aBelegNummer");
            stamm.Rows.Add("RE-2026-1");
            string pfad = Path.Combine(Path.GetTempPath(), "zugferd_" + Guid.NewGuid().ToString("N") + ".pdf");
            string xml = "<rsm:CrossIndustryInvoice><ram:ID>RE-2026-1</ram:ID></rsm:CrossIndustryInvoice>";
            try
            {
                Belegdruck.ExportZugferdOhneGUI(pfad, xml, id, null, null, ds, null, new ArrayList());

                // Import mode opens the file for reading only. The /Names array under
                // /EmbeddedFiles alternates name and file specification, so index 0 is the file
                // name and index 1 its specification.
                using (PdfDocument pdf = PdfReader.Open(pfad, PdfDocumentOpenMode.Import))
                {
                    PdfArray namen = pdf.Internals.Catalog.Elements.GetDictionary("/Names").Elements.GetDictionary("/EmbeddedFiles").Elements.GetArray("/Names");
                    Assert.Equal("factur-x.xml", namen.Elements.GetString(0));
                    PdfDictionary datei = namen.Elements.GetDictionary(1).Elements.GetDictionary("/EF").Elements.GetDictionary("/F");
                    // The embedded stream may be compressed. After TryUncompress, Value holds the
                    // plain bytes, which must decode as UTF-8 to exactly the XML that went in.
                    datei.Stream.TryUncompress();
                    Assert.Equal(xml, Encoding.UTF8.GetString(datei.Stream.Value));
                }
            }
            finally
            {
                File.Delete(pfad);
                // Cache files are named by the form ID as eight hex digits. For example, 123456
                // gives 0001E240-*.czf, and every such file is deleted along with the PDF.
                foreach (var datei in Directory.GetFiles(User.AppDataPath + "\\Cache\\", id.ToString("X8") + "-*.czf"))
                    File.Delete(datei);
            }
        }

        // Etikettendruck (ArtikelDruck): hat das Formular, das der Druck für die Maske wählt, Barcode-Einstellungen in seiner
        // Filialdatei, zeichnet der Kernel die Barcodes selbst; ein gesperrtes Formular zählt nicht.
        [Fact]
        public void EtikettenformularMitBarcodeEinstellungenZeichnetDieBarcodesSelbst()
        {
            Anmeldung.Anmelden(db);
            var modul = FormularModul.ModulNummer.Benutzerlisten;
            var maske = FormularModul.Formularmasken.Maske.Benutzerlisten_Etiketten;
            var untermaske = FormularModul.Formularmasken.SubMaske.Benutzerlisten_Etiketten2;
            // EncodeID packs module, mask, submask and the number 1 into one form ID, so
            // OnlyBarcodeDataSets, which is given the same three parts, finds this record.
            int id = FormularModul.Tools.EncodeID(modul, maske, untermaske, 1);
            db.Db.InsertValues("formulare", new Parameter("FormularID", id), new Parameter("aFilename", "Etikett.rpt"), new Parameter("bGesperrt", true),
                new Parameter("aFilialdateiXML", "<NewDataSet><Barcode><Typ>Code128</Typ></Barcode></NewDataSet>"), new Parameter("Version", 1));
            // The form is inserted locked, so the helper must return false despite its barcode
            // XML. Unlocking it with UpdateValues must turn the result to true.
            Assert.False(FormularModul.BarcodeHelper.OnlyBarcodeDataSets(modul, maske, untermaske));

            db.Db.UpdateValues("formulare", "FormularID = " + id, new Parameter("bGesperrt", false));
            Assert.True(FormularModul.BarcodeHelper.OnlyBarcodeDataSets(modul, maske, untermaske));
        }
    }
}
