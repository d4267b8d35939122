using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MapiSupport.SmtpMail;
using SmtpErsatz;
using DatabaseLibrary;
using WaWi.Artikel.Auswertung.AbcAnalyse;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.SpecialControls.Dokumentenverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Issue 28: Fehler der Warenwirtschaft hinter der Anmeldung
    public class WaWiFehlerTests : IClassFixture<WaWiMandant>
    {
        private readonly WaWiMandant m;

        public WaWiFehlerTests(WaWiMandant f) => m = f;

        // 28.3: eine E-Mail mit Anhang geht an den SMTP-Ersatz; danach trägt sie das Postbuch ein, wie das E-Mail-Formular es
        // nach dem Senden tut (das Formular selbst verweigert sich ohne Lizenz): Register 1 trägt jede E-Mail ein, der
        // Eintrag (WaWi.Postbuch.Postbucheintrag, nach Namen geladen) steht als Postausgang in posteintraege, sein Anhang in
        // der Dateiablage des Postbuchs (Ordner des Eintrags, postbuchdokumente).
        [Fact]
        public void GesendeteMailMitAnhangStehtImPostbuch()
        {
            string ablage = Path.Combine(Path.GetTempPath(), "postbuch-" + Guid.NewGuid().ToString("N"));
            string anhang = Path.Combine(Path.GetTempPath(), "Angebot-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(anhang, "%PDF-1.4 Angebot");
            User u = m.Anmelden();
            var pfade = new DocPfad(u);
            string postbuch = pfade.Postbuch;
            using (var senke = new SmtpSenke())
            {
                try
                {
                    // die Dateiablage des Postbuchs, wie sie das Fenster der Dokumentenpfade setzt
                    typeof(DocPfad).GetProperty("Postbuch").SetValue(pfade, ablage + "/");
                    Mandant.Current.SMTP_Server = "127.0.0.1";
                    Mandant.Current.SMTP_Port = senke.Port;
                    User.ExternerEMailClient = EmailClients.SMTP;
                    var mail = new ZephirMailMessage { Absender = new EMailAdresse("verkauf@example.org"), Betreff = "Postbuch 28", Nachricht = "<p>Anbei das Angebot.</p>" };
                    mail.Empfänger.Add(new EMailAdresse("einkauf@kunde.example"));
                    mail.SetEinzelnenAnhang(new Dictionary<string, IEcoDmsDokument> { { anhang, null } });
                    Assert.True(mail.SendMessage(true));
                    Assert.Single(senke.Mails);

                    Assert.Equal(FormularModul.PostbuchKontaktOption.Alle, (FormularModul.PostbuchKontaktOption)Convert.ToInt32(
                        u.Datenbankverbindung.getScalar("SELECT Soforteintrag FROM postbuecher WHERE PostBuchID=1")));
                    var pbe = (IPostbuchEintrag)ObjectSupport.ObjectLoader(Dlls.Forms_Wawi, "WaWi.Postbuch.Postbucheintrag");
                    pbe.Bestätigt = true;
                    pbe.Adresstyp = PostAdresstyp.Sonstige;
                    pbe.Firma = pbe.Email = "einkauf@kunde.example";
                    pbe.Betreff = mail.Betreff;
                    pbe.Posttyp = Posttyp.Postausgang;
                    pbe.Sichtbar = true;
                    foreach (KeyValuePair<string, IEcoDmsDokument> datei in mail.AnhängeDateinamen)
                        pbe.HinzufügenZumEmpfänger(datei, false);
                    pbe.AktiviereEditiermodus();
                    pbe.SpeichereDatensatz();
                    pbe.VerlasseEditiermodus();

                    Assert.Equal("1 1 1", u.Datenbankverbindung.gettext($"SELECT CONCAT(PostbuchID, ' ', ePosttyp, ' ', bSichtbar) FROM posteintraege WHERE PosteintragID={pbe.ID} AND aBetreff='Postbuch 28'"));
                    string datei1 = Path.GetFileName(anhang).ToLower();
                    Assert.Equal(datei1, u.Datenbankverbindung.gettext($"SELECT aDateiName FROM postbuchdokumente WHERE DokumentenID={pbe.ID}"));
                    Assert.Equal("%PDF-1.4 Angebot", File.ReadAllText(Path.Combine(ablage, pbe.ID.ToString(), datei1)));
                }
                finally
                {
                    typeof(DocPfad).GetProperty("Postbuch").SetValue(pfade, postbuch);
                    u.LogoutEx(true);
                    File.Delete(anhang);
                    if (Directory.Exists(ablage))
                        Directory.Delete(ablage, true);
                }
            }
        }

        // 28.5: eine Provisionsgruppe mit der Nummer einer anderen wird abgewiesen; was die Anmeldung danach speichert
        // (eine weitere Gruppe), steht in der Datenbank (die Transaktion des abgewiesenen Speicherns ist zurückgesetzt).
        [Fact]
        public void ProvisionsgruppeMitVergebenerNummerLaesstSpaetereSpeicherungen()
        {
            User u = m.Anmelden();
            try
            {
                var erste = new Provisionsgruppen(u) { Bezeichnung = "Gruppe A" };
                erste.Save();
                var zweite = new Provisionsgruppen(u) { Bezeichnung = "Gruppe B", Nummer = erste.Nummer };
                Assert.Throws<ApplicationException>(() => zweite.Save());
                var dritte = new Provisionsgruppen(u) { Bezeichnung = "Gruppe C" };
                dritte.Save();
                Assert.Equal("Gruppe C", m.Prüfung.gettext($"SELECT aBezeichnung FROM provisionsgruppen WHERE ProvisionsgruppenID={dritte.ID}"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 28.6: eine Preisdatei nach benutzerdefinierter Satzbeschreibung (Ursprungssatz mit Artikelnummer, Bruttopreis in Cent
        // und Rabatt in ganzen Prozent, Rabattformat): 19,99 mit 10 % Rabatt ergibt netto 17,991.
        [Fact]
        public void PreisdateiMitRabattInProzent()
        {
            string datei = Path.GetTempFileName();
            File.WriteAllLines(datei, new[] { "A;4728;1999;10" });
            User u = m.Anmelden();
            try
            {
                var norm = new BenutzerdefinierteNorm { Trennzeichen = ';', SatztypenVerwenden = true };
                norm.getKürzelList();
                norm.setAllListen(new[] { false }, new[] { "$$A;&A;&B;&R" }, false, true);
                Assert.True(norm.FileName(datei));
                Assert.True(norm.SetCurrentIndex(0));
                Assert.Equal(17.991m, norm.Daten.Preis_Netto);
            }
            finally
            {
                u.LogoutEx(true);
                File.Delete(datei);
            }
        }

        // 28.7: die Artikel-ABC-Analyse (einfacher Umsatzvergleich, A ab 100, B ab 10) über März 2026 zählt nur die
        // Märzrechnung des Artikels (50, also B), nicht die vom April (500).
        [Fact]
        public void ArtikelAbcAnalyseUeberEinenZeitraum()
        {
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (2807, 1, 'ABC-28', 'Zeitraumartikel');\n" +
                  "INSERT INTO einkaufbeleg (BelegID, BelegTyp, dateAusgang) VALUES (2807, 536870917, '2026-03-15'), (2808, 536870917, '2026-04-15');\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, ArtikelID, fpMenge) VALUES (2807, 2807, 2807, 1), (2808, 2808, 2807, 1);\n" +
                  "INSERT INTO einkaufartikelpositionen (BelegID, BestellungArtikelPositionenID, fpMenge, fpGesamtpreis, fpRohertrag) VALUES (2807, 2807, 1, 50, 5), (2808, 2808, 1, 500, 50);");
            User u = m.Anmelden();
            try
            {
                var analyse = new ArtikelABCAnalyse
                {
                    WaWiBereich = FiBuModul.Base.WaWiBereich.Verkauf,
                    BerechnungsArt = BerechnungsArt.EinfacherUmsatzvergleich,
                    AuswertungsArt = AuswertungsArt.Umsatz,
                    UntergrenzeA = 100m,
                    UntergrenzeB = 10m,
                    DatumVon = new ZephirDate(new DateTime(2026, 3, 1)),
                    DatumBis = new ZephirDate(new DateTime(2026, 3, 31)),
                };
                analyse.DeleteTempTable();
                analyse.AnalyseDurchführen();
                // die erste Spalte der Abfrage je Klasse ist die Artikelnummer
                Assert.Contains("ABC-28", u.Datenbankverbindung.getSingleColumn(analyse.GetQuery('B')).Cast<object>());
                Assert.DoesNotContain("ABC-28", u.Datenbankverbindung.getSingleColumn(analyse.GetQuery('A')).Cast<object>());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
