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
    // Formular-Kernel und E-Mail (019/020/022), angemeldet hinter der Lizenzprüfung
    public class DruckKernelTests : IClassFixture<DatenbankFixture>
    {
        private readonly DatenbankFixture db;

        public DruckKernelTests(DatenbankFixture f) => db = f;

        // Vorlage (bzip2 in formulare.blobDaten, Kopf einer Berichtsdatei) über den Kernel laden und füllen
        private ReportDocumentHolder Vorlage(IKernel kernel, int id)
        {
            Anmeldung.Anmelden(db);
            var rpt = new byte[4096];
            new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }.CopyTo(rpt, 0);
            db.Db.InsertValues("formulare", new Parameter("FormularID", id), new Parameter("aFilename", "Kundenliste.rpt"),
                new Parameter("blobDaten", BzipStream.Compress(rpt, 9)), new Parameter("Timestamp", new DateTime(2026, 12, 1)), new Parameter("Version", 1));
            ReportDocumentHolder rdh = kernel.LoadFormular(id, out _);
            var ds = new DataSet();
            DataTable kunden = ds.Tables.Add("Kunde");
            kunden.Columns.Add("Name");
            kunden.Rows.Add("Müller GmbH");
            kunden.Rows.Add("Schmidt KG");
            Assert.True(kernel.PrepareReport(rdh, false, true, null, ds, null, new ArrayList(), "Kundenliste"));
            return rdh;
        }

        [Fact]
        public void VorlageAusFormulareZeigtInDerVorschauDieZeilenIhresDataSets()
        {
            IKernel kernel = KernelBase.CreateKernel();
            var rdh = Vorlage(kernel, 900);
            using (var viewer = (NETReportViewer)((KernelNET)kernel).CreateViewer())
            {
                viewer.ReportSource = rdh;
                var zeilen = viewer.rflCrystalReportViewer.Lines;
                Assert.Contains(zeilen, z => z.Contains("Müller GmbH"));
                Assert.Contains(zeilen, z => z.Contains("Schmidt KG"));
                Assert.Equal("Kundenliste", viewer.ReportTitle);
            }
        }

        [Fact]
        public void ExportAlsPdfSchreibtDieDatei()
        {
            IKernel kernel = KernelBase.CreateKernel();
            var rdh = Vorlage(kernel, 901);
            string pdf = Path.Combine(Path.GetTempPath(), "druck_" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                Assert.True(kernel.ExportToDisk(rdh, ExportFormatType2.PortableDocFormat, pdf));
                Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(pdf), 0, 4));
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public void SteuercodesEinesDruckertypsWerdenGeladenUndAngewandt()
        {
            Anmeldung.Anmelden(db);
            db.Db.InsertValues("steuerbefehle", new Parameter("aName", "Nadel"), new Parameter("aBaseCC", "ESC/P2"), new Parameter("Codepage", 850),
                new Parameter("tCodes", Encoding.Default.GetBytes("PR \x1B@\r\nF1 <B>\r\nOX 12\r\n")));
            var cc = new FormularModul.CRXI_PrintLib.CC_Custom("Nadel", true);
            Assert.Equal("\x1B@", cc.Prolog);
            Assert.Equal("<B>", cc.Bold_On);
            Assert.Equal(12, cc.OffsetX);
            Assert.True(cc.CP850);
            // Bewegungen kommen aus dem Grundsatz ESC/P2
            Assert.Equal(new FormularModul.CRXI_PrintLib.CC_ESC_P2().MoveAbs_X(360), cc.MoveAbs_X(360));
        }

        [Fact]
        public void MailMitAnhangKommtMitAnCcUndBetreffBeimSmtpErsatzAn()
        {
            using (var senke = new SmtpSenke())
            {
                Anmeldung.Anmelden(db);
                Mandant.Current.SMTP_Server = "127.0.0.1";
                Mandant.Current.SMTP_Port = senke.Port;
                User.ExternerEMailClient = EmailClients.SMTP;
                string anhang = Path.GetTempFileName();
                File.WriteAllText(anhang, "%PDF-1.4");
                var mail = new ZephirMailMessage("erp@example.org", "ERP")
                {
                    Betreff = "Rechnung 4711",
                    Nachricht = "<p>Anbei die Rechnung.</p>",
                    Empfänger = { new EMailAdresse("Kunde", "kunde@example.org") },
                    CC = { new EMailAdresse("Vertrieb", "vertrieb@example.org") },
                };
                mail.SetEinzelnenAnhang(new System.Collections.Generic.Dictionary<string, WindowsControlLibrary.Interfaces.IEcoDmsDokument> { { anhang, null } });

                Assert.True(mail.SendMessage(true));
                EmpfangeneMail empfangen = Assert.Single(senke.Mails);
                Assert.Equal("Rechnung 4711", empfangen.Kopf("Subject"));
                Assert.Contains("kunde@example.org", empfangen.Kopf("To"));
                Assert.Contains("vertrieb@example.org", empfangen.Kopf("Cc"));
                Assert.Contains(Path.GetFileName(anhang), empfangen.Text);
                File.Delete(anhang);
            }
        }
    }
}
