/*
 * Mails a sales offer and checks what the SMTP sink receives. A form record is inserted into
 * formulare and assigned to the offer, the customer gets a mail address and the sender address is
 * set. With both VerweisManager instances swapped, printing returns null and writes a
 * LicenseException, while Belegdruck's private EmailHeaderBauen still builds the header. The PDF
 * named by ZugferdXMLExport is attached and SMTP is pointed at the sink's port. The received
 * mail's recipient, sender, subject and base64 PDF part are then checked. The finally block
 * restores console and managers, leaves edit mode and deletes the PDF.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DatabaseLibrary;
using MapiSupport.SmtpMail;
using SmtpErsatz;
using WaWi.Belege.Base;
using WaWi.Belege.Verkauf;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using Xunit;

namespace Tests.WaWi
{
    // Beleg per E-Mail, mit dem Mandanten und der Anmeldung der BelegAblaufTests
    public partial class BelegAblaufTests
    {
        // Gemailt wird ein Beleg aus seiner Vorschau (Formularfenster aus 019), die ohne Lizenz verweigert; darunter baut der
        // Belegdruck den Mailkopf (Absender der Anwender, Empfänger die Adresse des Kunden, Betreff der Beleg), der mit dem
        // Beleg-PDF als Anhang beim SMTP-Ersatz ankommt.
        [Fact]
        public void AngebotPerMailMitPdfAnDenKunden()
        {
            // A random ID from 100000 up to 999999 makes a clash with an existing FormularID
            // unlikely.
            int formular = new Random().Next(100000, 1000000);
            // The form blob is a 4096-byte buffer that begins with the given eight bytes and is
            // zero elsewhere. It is stored bzip2-compressed at level 9.
            var rpt = new byte[4096];
            new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }.CopyTo(rpt, 0);
            m.Prüfung.InsertValues("formulare", new Parameter("FormularID", formular), new Parameter("aFilename", "Angebot.rpt"),
                new Parameter("blobDaten", WindowsControlLibrary.Bzip2.BzipStream.Compress(rpt, 9)), new Parameter("Timestamp", new DateTime(2026, 12, 13)), new Parameter("Version", 0));
            m.Prüfung.nonquery("UPDATE kunden SET aEmail='einkauf@beleg.example' WHERE KundenID=?", new Parameter("id", kunde));
            VerkaufsBeleg angebot = Angebot();
            angebot.FormularID = formular;
            u.EMail = "verkauf@example.org";
            // The attachment path is worked out from the temp directory and the file name
            // DateinamenAusgeben gives for this offer, before that directory is deleted below.
            string pdf = Path.Combine(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad, global::WaWi.Belege.Zugferd.ZugferdXMLExport.DateinamenAusgeben(angebot));
            // ohne das Temp-Verzeichnis, das sonst nur die DMS-Einrichtung anlegt: der Druck legt es selbst an
            if (Directory.Exists(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad))
                Directory.Delete(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad, true);
            // Both managers and Console.Out are saved first, so the finally block can put them
            // back on every path.
            var vm = Daten.VerweisManager.Instanz;
            var formulare = Daten.Basis.Formulare.VerweisManager.Instanz;
            var alt = Console.Out;
            var meldungen = new StringWriter();
            using (var senke = new SmtpSenke())
            {
                try
                {
                    Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
                    Daten.Basis.Formulare.VerweisManager.Instanz = new Forms.Basis.Formulare.VerweisManager();
                    // Console output is captured only around Drucken, so the LicenseException text
                    // can be searched for; the original writer is set back right after.
                    Console.SetOut(meldungen);
                    Assert.Null(new Belegdruck().Drucken(angebot, false, null));
                    Console.SetOut(alt);
                    Assert.Contains("LicenseException", meldungen.ToString());

                    // EmailHeaderBauen is not public, so it is invoked by reflection with the
                    // offer and a null second argument. The message it returns already carries
                    // sender, recipient and subject.
                    Belegdruck druck = Belegdruck.Belegdrucken(null, angebot, null);
                    var mail = (ZephirMailMessage)typeof(Belegdruck).GetMethod("EmailHeaderBauen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(druck, new object[] { angebot, null });
                    // den Text schreibt der Anwender im E-Mail-Formular
                    mail.Nachricht = "<p>Anbei unser Angebot.</p>";
                    // The dictionary maps the PDF path to a null IEcoDmsDokument, so the
                    // attachment is given only by its file path.
                    mail.SetEinzelnenAnhang(new Dictionary<string, WindowsControlLibrary.Interfaces.IEcoDmsDokument> { { pdf, null } });
                    // With these settings the message goes over SMTP to the sink's local port
                    // instead of to an external mail client.
                    Mandant.Current.SMTP_Server = "127.0.0.1";
                    Mandant.Current.SMTP_Port = senke.Port;
                    User.ExternerEMailClient = EmailClients.SMTP;
                    Assert.True(mail.SendMessage(true));

                    EmpfangeneMail empfangen = Assert.Single(senke.Mails);
                    Assert.Equal("einkauf@beleg.example", Assert.Single(empfangen.Empfänger));
                    Assert.Contains("verkauf@example.org", empfangen.Kopf("From"));
                    Assert.Contains("Angebot " + angebot.BelegNummer, empfangen.Kopf("Subject"));
                    Assert.Contains("content-type: application/pdf", empfangen.Text, StringComparison.OrdinalIgnoreCase);
                    Assert.Contains("content-disposition: attachment", empfangen.Text, StringComparison.OrdinalIgnoreCase);
                    // 57 bytes encode to exactly 76 base64 characters, one standard MIME line. So
                    // the first line of the PDF's encoding must appear verbatim in the mail text.
                    Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(pdf), 0, 57), empfangen.Text);
                }
                finally
                {
                    Console.SetOut(alt);
                    Daten.VerweisManager.Instanz = vm;
                    Daten.Basis.Formulare.VerweisManager.Instanz = formulare;
                    // Because this sits in finally, the offer leaves edit mode and the PDF is
                    // deleted even when an assertion fails.
                    angebot.LeaveEditmode();
                    File.Delete(pdf);
                }
            }
        }
    }
}
