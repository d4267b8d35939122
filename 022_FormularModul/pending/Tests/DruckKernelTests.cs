// Draft of the kernel and mail tests (Tests/Druck); move there when KernelBase/KernelNET, ZephirMailMessage and
// Mandant/User build. Jobs: a template from formulare filled with its DataSet and exported to PDF by the
// Crystal stand-in; a mail with an attachment received by the SMTP replacement with To/CC and subject.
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
using Xunit;

namespace Tests.Druck
{
    public class DruckKernelTests : IClassFixture<DatenbankFixture>
    {
        private readonly DatenbankFixture db;

        public DruckKernelTests(DatenbankFixture f) => db = f;

        [Fact]
        public void VorlageAusFormulareWirdMitIhrenZeilenAlsPdfExportiert()
        {
            var alt = DbConnection.Current.ReplaceMainConnection(db.Db.Datenbankverbindung);
            string pdf = Path.Combine(Path.GetTempPath(), "druck_" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                db.Db.InsertValues("formulare", new Parameter("FormularID", 900), new Parameter("aFilename", "Kundenliste.rpt"),
                    new Parameter("blobDaten", BzipStream.Compress(Encoding.ASCII.GetBytes("Kundenliste"), 9)),
                    new Parameter("Timestamp", new DateTime(2026, 12, 1)), new Parameter("Version", 1));
                IKernel kernel = KernelBase.CreateKernel();
                ReportDocumentHolder rdh = kernel.LoadFormular(900, out _);
                var ds = new DataSet();
                DataTable kunden = ds.Tables.Add("Kunde");
                kunden.Columns.Add("Name");
                kunden.Rows.Add("Müller GmbH");

                Assert.True(kernel.PrepareReport(rdh, false, true, null, ds, null, new ArrayList(), "Kundenliste"));
                Assert.True(kernel.ExportToDisk(rdh, ExportFormatType2.PortableDocFormat, pdf));
                Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(pdf), 0, 4));
            }
            finally
            {
                File.Delete(pdf);
                DbConnection.Current.ReplaceMainConnection(alt);
            }
        }

        [Fact]
        public void MailMitAnhangKommtMitAnCcUndBetreffBeimSmtpErsatzAn()
        {
            using (var senke = new SmtpSenke())
            {
                // TODO when Mandant builds: point Mandant.Current's SMTP_Server/SMTP_Port at 127.0.0.1/senke.Port and
                // User.ExternerEMailClient at EmailClients.SMTP.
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
