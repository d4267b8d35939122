/*
 * Tests the shared database fixture in three areas. First, a printer-type record in the
 * steuerbefehle table must be read into a custom code set. Second, a mail with an attachment must
 * reach a local SMTP sink with its headers and encoded attachment. Third, recipient lines must be
 * split and checked. Each database test logs in first through Anmeldung.Anmelden with the fixture.
 * The mail test points the current tenant's SMTP settings at the sink and switches the user to
 * SMTP delivery before sending.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using DatabaseLibrary;
using MapiSupport.SmtpMail;
using SmtpErsatz;
using Tests.Datenbank;
using WindowsControlLibrary.Bzip2;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Mandanten;
using Xunit;

namespace Tests.Druck
{
    // Steuercodes und E-Mail (020/022), angemeldet hinter der Lizenzprüfung
    public class DruckMailTests : IClassFixture<DatenbankFixture>
    {
        /// <summary>
        /// One fixture instance is shared by all tests of the class through IClassFixture, so rows
        /// inserted by one test stay visible to the others.
        /// </summary>
        private readonly DatenbankFixture db;

        public DruckMailTests(DatenbankFixture f) => db = f;

        [Fact]
        public void SteuercodesEinesDruckertypsWerdenGeladenUndAngewandt()
        {
            Anmeldung.Anmelden(db);
            // tCodes holds one code per CRLF-ended line as a two-letter key, a space and the
            // value; the asserts below tie PR, F1 and OX to Prolog, Bold_On and OffsetX, and
            // Codepage 850 to CP850.
            db.Db.InsertValues("steuerbefehle", new Parameter("aName", "Nadel"), new Parameter("aBaseCC", "ESC/P2"), new Parameter("Codepage", 850),
                new Parameter("tCodes", Encoding.Default.GetBytes("PR \x1B@\r\nF1 <B>\r\nOX 12\r\n")));
            // The record is found by its aName, so the name must match the insert above; aBaseCC
            // names the code set that supplies whatever the record leaves out.
            var cc = new FormularModul.CRXI_PrintLib.CC_Custom("Nadel", true);
            Assert.Equal("\x1B@", cc.Prolog);
            Assert.Equal("<B>", cc.Bold_On);
            // The value after OX is stored as text and comes back as the integer 12.
            Assert.Equal(12, cc.OffsetX);
            Assert.True(cc.CP850);
            // Bewegungen kommen aus dem Grundsatz ESC/P2
            Assert.Equal(new FormularModul.CRXI_PrintLib.CC_ESC_P2().MoveAbs_X(360), cc.MoveAbs_X(360));
        }

        [Fact]
        public void MailMitAnhangKommtMitAnCcUndBetreffBeimSmtpErsatzAn()
        {
            // The sink collects every message it receives in Mails; the using block stops it even
            // when an assert fails.
            using (var senke = new SmtpSenke())
            {
                Anmeldung.Anmelden(db);
                // Sending reads server and port from the current tenant, so both must point at the
                // sink before SendMessage.
                Mandant.Current.SMTP_Server = "127.0.0.1";
                Mandant.Current.SMTP_Port = senke.Port;
                // Selects direct SMTP delivery instead of an external mail client.
                User.ExternerEMailClient = EmailClients.SMTP;
                // A temporary file with fixed content, so that its Base64 form can be searched for
                // in the received text.
                string anhang = Path.GetTempFileName();
                File.WriteAllText(anhang, "%PDF-1.4");
                var mail = new ZephirMailMessage("erp@example.org", "ERP")
                {
                    Betreff = "Rechnung 4711",
                    Nachricht = "<p>Anbei die Rechnung.</p>",
                    Empfänger = { new EMailAdresse("Kunde", "kunde@example.org") },
                    CC = { new EMailAdresse("Vertrieb", "vertrieb@example.org") },
                };
                // The dictionary key is the file path; the value is null because no document
                // object goes with the file.
                mail.SetEinzelnenAnhang(new System.Collections.Generic.Dictionary<string, WindowsControlLibrary.Interfaces.IEcoDmsDokument> { { anhang, null } });

                Assert.True(mail.SendMessage(true));
                // Assert.Single fails unless exactly one message arrived, and returns that
                // message.
                EmpfangeneMail empfangen = Assert.Single(senke.Mails);
                Assert.Equal("Rechnung 4711", empfangen.Kopf("Subject"));
                Assert.Contains("kunde@example.org", empfangen.Kopf("To"));
                Assert.Contains("vertrieb@example.org", empfangen.Kopf("Cc"));
                // der Anhang kommt als eigener Teil mit dem Inhalt der Datei
                Assert.Contains("content-disposition: attachment", empfangen.Text, StringComparison.OrdinalIgnoreCase);
                // The 8 content bytes give a 12-character Base64 string, short enough to sit whole
                // on the first line of the encoded part.
                Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4")), empfangen.Text);
                File.Delete(anhang);
            }
        }

        [Fact]
        public void EmpfängerzeileWirdZerlegtUndGeprüft()
        {
            // "Name <Adresse>", "Name Adresse" und ein Eintrag ohne Adresse, getrennt mit ';'
            var liste = WindowsControlLibrary.SmtpMail.EmailHelper.ExtractAddresses("Max Müller <max@firma.de>; Erika Muster erika@firma.de; ohne-at");
            // Entries are split at ';', so the invalid third entry is still returned as an entry.
            Assert.Equal(3, liste.Count);
            Assert.Equal(("Max Müller", "max@firma.de"), (liste[0].Name, liste[0].Adresse));
            // Without angle brackets the address is still separated from the name in front of it.
            Assert.Equal(("Erika Muster", "erika@firma.de"), (liste[1].Name, liste[1].Adresse));
            Assert.True(string.IsNullOrEmpty(liste[2].Adresse));
            // An entry without an address keeps its own text in Error; Trim removes the blank left
            // after the separator.
            Assert.Equal("ohne-at", liste[2].Error.Trim());

            // A null result means every address passed, and a comma separates entries here as
            // well.
            Assert.Null(WindowsControlLibrary.SmtpMail.EmailHelper.CheckValidAddress("max@firma.de, Erika Muster <erika@firma.de>"));
            // A doubled dot or a second '@' makes the result non-null.
            Assert.NotNull(WindowsControlLibrary.SmtpMail.EmailHelper.CheckValidAddress("max@firma..de"));
            Assert.NotNull(WindowsControlLibrary.SmtpMail.EmailHelper.CheckValidAddress("max@firma@de"));
        }

        [Fact]
        public void EintragMitTextHinterDerKlammerWirdGeprüft()
        {
            // Leerzeichen vor dem Trenner: die Adresse gilt; Text hinter der Klammer: der Eintrag ist ein Fehler
            Assert.Null(WindowsControlLibrary.SmtpMail.EmailHelper.CheckValidAddress("Max Müller <max@firma.de> ; erika@firma.de"));
            var liste = WindowsControlLibrary.SmtpMail.EmailHelper.ExtractAddresses("Max Müller <max@firma.de> Büro");
            // The error carries the whole entry, including the text after the bracket.
            Assert.Equal("Max Müller <max@firma.de> Büro", Assert.Single(liste).Error);
        }
    }
}
