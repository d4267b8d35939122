/*
 * Runs Warenwirtschaft behaviour against one shared test client (WaWiMandant) after a login. The
 * tests cover the post book, commission groups, price files, ABC analysis, report generator
 * queries and temporary tables, packages, the GoBD export and consumption-driven planning. Most
 * tests seed rows with m.Sql, log in with m.Anmelden, run one component, check the result through
 * a database read or a returned value, and log out in a finally block. Each test uses its own
 * range of hard-coded IDs, so rows seeded in the shared database do not collide. Reflection
 * reaches the private members that some checks need.
 */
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
    // Fehler der Warenwirtschaft hinter der Anmeldung
    public class WaWiFehlerTests : IClassFixture<WaWiMandant>
    {
        /// <summary>
        /// The class fixture: xUnit creates one instance and hands it to every test of this class,
        /// so rows seeded by one test stay visible to the others.
        /// </summary>
        private readonly WaWiMandant m;

        /// <summary>
        /// xUnit passes the shared fixture in here for each test instance.
        /// </summary>
        public WaWiFehlerTests(WaWiMandant f) => m = f;

        // 28.3: eine E-Mail mit Anhang geht an den SMTP-Ersatz; danach trägt sie das Postbuch ein, wie das E-Mail-Formular es
        // nach dem Senden tut (das Formular selbst verweigert sich ohne Lizenz): Register 1 trägt jede E-Mail ein, der
        // Eintrag (WaWi.Postbuch.Postbucheintrag, nach Namen geladen) steht als Postausgang in posteintraege, sein Anhang in
        // der Dateiablage des Postbuchs (Ordner des Eintrags, postbuchdokumente).
        [Fact]
        public void GesendeteMailMitAnhangStehtImPostbuch()
        {
            // A fresh GUID gives each run its own storage folder; the finally block deletes it.
            string ablage = Path.Combine(Path.GetTempPath(), "postbuch-" + Guid.NewGuid().ToString("N"));
            string anhang = Path.Combine(Path.GetTempPath(), "Angebot-" + Guid.NewGuid().ToString("N") + ".pdf");
            // This content is read back unchanged at the end to prove that the attachment was
            // copied into the post book storage.
            File.WriteAllText(anhang, "%PDF-1.4 Angebot");
            User u = m.Anmelden();
            var pfade = new DocPfad(u);
            // The current post book path is kept so that the finally block can put it back after
            // the test has redirected it.
            string postbuch = pfade.Postbuch;
            // The sink listens on a local port and records each mail it receives; it is disposed
            // after the finally block has run.
            using (var senke = new SmtpSenke())
            {
                try
                {
                    // die Dateiablage des Postbuchs, wie sie das Fenster der Dokumentenpfade setzt
                    typeof(DocPfad).GetProperty("Postbuch").SetValue(pfade, ablage + "/");
                    // Host and port point at the local sink, so SendMessage delivers there and not
                    // to a real server.
                    Mandant.Current.SMTP_Server = "127.0.0.1";
                    Mandant.Current.SMTP_Port = senke.Port;
                    // Selects SMTP sending, which is the path that goes through the server and
                    // port set above.
                    User.ExternerEMailClient = EmailClients.SMTP;
                    var mail = new ZephirMailMessage { Absender = new EMailAdresse("verkauf@example.org"), Betreff = "Postbuch 28", Nachricht = "<p>Anbei das Angebot.</p>" };
                    mail.Empfänger.Add(new EMailAdresse("einkauf@kunde.example"));
                    // The attachment map goes from file path to a document-system object; null is
                    // passed because the file is a plain temporary file.
                    mail.SetEinzelnenAnhang(new Dictionary<string, IEcoDmsDokument> { { anhang, null } });
                    // The send must report success, and the sink must then hold exactly one mail.
                    Assert.True(mail.SendMessage(true));
                    Assert.Single(senke.Mails);

                    // Precondition: post book 1 must be set to record every mail (Alle); otherwise
                    // the entry created below would not match what the form does after sending.
                    Assert.Equal(FormularModul.PostbuchKontaktOption.Alle, (FormularModul.PostbuchKontaktOption)Convert.ToInt32(
                        u.Datenbankverbindung.getScalar("SELECT Soforteintrag FROM postbuecher WHERE PostBuchID=1")));
                    // The entry type is loaded by name from the Forms_Wawi library and is used
                    // only through the IPostbuchEintrag interface.
                    var pbe = (IPostbuchEintrag)ObjectSupport.ObjectLoader(Dlls.Forms_Wawi, "WaWi.Postbuch.Postbucheintrag");
                    pbe.Bestätigt = true;
                    pbe.Adresstyp = PostAdresstyp.Sonstige;
                    // With address type Sonstige, the recipient address serves as both the company
                    // and the e-mail of the entry.
                    pbe.Firma = pbe.Email = "einkauf@kunde.example";
                    pbe.Betreff = mail.Betreff;
                    pbe.Posttyp = Posttyp.Postausgang;
                    pbe.Sichtbar = true;
                    // Each attachment of the sent mail is attached to the entry, so the file
                    // should end up in the entry's folder.
                    foreach (KeyValuePair<string, IEcoDmsDokument> datei in mail.AnhängeDateinamen)
                        pbe.HinzufügenZumEmpfänger(datei, false);
                    // The save sits inside the edit-mode cycle: enter edit mode, save, then leave.
                    pbe.AktiviereEditiermodus();
                    pbe.SpeichereDatensatz();
                    pbe.VerlasseEditiermodus();

                    // "1 1 1" means post book 1, post type 1 and visible 1; the subject filter
                    // makes sure the row is the one this test wrote.
                    Assert.Equal("1 1 1", u.Datenbankverbindung.gettext($"SELECT CONCAT(PostbuchID, ' ', ePosttyp, ' ', bSichtbar) FROM posteintraege WHERE PosteintragID={pbe.ID} AND aBetreff='Postbuch 28'"));
                    // The stored file name equals the lower-cased name of the temporary
                    // attachment, so the comparison uses that form.
                    string datei1 = Path.GetFileName(anhang).ToLower();
                    Assert.Equal(datei1, u.Datenbankverbindung.gettext($"SELECT aDateiName FROM postbuchdokumente WHERE DokumentenID={pbe.ID}"));
                    // The copy lies at storage folder / entry ID / file name and must hold the
                    // same text that was written at the start.
                    Assert.Equal("%PDF-1.4 Angebot", File.ReadAllText(Path.Combine(ablage, pbe.ID.ToString(), datei1)));
                }
                finally
                {
                    // The path is restored before logout so that later tests see the original post
                    // book storage.
                    typeof(DocPfad).GetProperty("Postbuch").SetValue(pfade, postbuch);
                    u.LogoutEx(true);
                    File.Delete(anhang);
                    // The folder may be missing if the test failed before the entry was saved.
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
                // The first save assigns a number, which the second group then copies.
                var erste = new Provisionsgruppen(u) { Bezeichnung = "Gruppe A" };
                erste.Save();
                var zweite = new Provisionsgruppen(u) { Bezeichnung = "Gruppe B", Nummer = erste.Nummer };
                // Saving a duplicate number must throw ApplicationException.
                Assert.Throws<ApplicationException>(() => zweite.Save());
                var dritte = new Provisionsgruppen(u) { Bezeichnung = "Gruppe C" };
                // This save must succeed and commit; if the rejected save had left its transaction
                // open, this group could be lost.
                dritte.Save();
                // The check reads through the fixture's Prüfung connection, not through the
                // session that saved.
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
            // A temporary file holds the one price line and is deleted in finally.
            string datei = Path.GetTempFileName();
            // Record type A, article number 4728, gross price 1999 cents, discount 10 percent:
            // 19.99 × 0.9 = 17.991.
            File.WriteAllLines(datei, new[] { "A;4728;1999;10" });
            User u = m.Anmelden();
            try
            {
                // Fields are split at semicolons, and record types are used, so the record
                // description below has to match the leading A.
                var norm = new BenutzerdefinierteNorm { Trennzeichen = ';', SatztypenVerwenden = true };
                norm.getKürzelList();
                norm.setAllListen(new[] { false }, new[] { "$$A;&A;&B;&R" }, false, true);
                // FileName must accept the file, and SetCurrentIndex(0) must parse the first
                // record into Daten.
                Assert.True(norm.FileName(datei));
                Assert.True(norm.SetCurrentIndex(0));
                // The expected value keeps three decimals, so the net price must not be rounded to
                // cents.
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
            // Seeds one variant and two documents of the same type, one inside the analysed window
            // and one after it, each with one position of the variant worth 50 and 500.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (2807, 1, 'ABC-28', 'Zeitraumartikel');\n" +
                  "INSERT INTO einkaufbeleg (BelegID, BelegTyp, dateAusgang) VALUES (2807, 536870917, '2026-03-15'), (2808, 536870917, '2026-04-15');\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, ArtikelID, fpMenge) VALUES (2807, 2807, 2807, 1), (2808, 2808, 2807, 1);\n" +
                  "INSERT INTO einkaufartikelpositionen (BelegID, BestellungArtikelPositionenID, fpMenge, fpGesamtpreis, fpRohertrag) VALUES (2807, 2807, 1, 50, 5), (2808, 2808, 1, 500, 50);");
            User u = m.Anmelden();
            try
            {
                // Limits A ≥ 100 and B ≥ 10: the window revenue of 50 falls into B, while counting
                // both documents (550) would give A.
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
                // The analysis table is cleared before AnalyseDurchführen so that rows from an
                // earlier run in the shared database cannot count.
                analyse.DeleteTempTable();
                analyse.AnalyseDurchführen();
                // die erste Spalte der Abfrage je Klasse ist die Artikelnummer
                Assert.Contains("ABC-28", u.Datenbankverbindung.getSingleColumn(analyse.GetQuery('B')).Cast<object>());
                // The variant must be missing from class A; it would be listed there if the later
                // document were included.
                Assert.DoesNotContain("ABC-28", u.Datenbankverbindung.getSingleColumn(analyse.GetQuery('A')).Cast<object>());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Berichtsgenerator, Daten, Disposition

        // 46, BenutzerReport: die Kopie eines Berichts behält "eindeutige Datensätze", "Datensätze einschränken" und
        // "Reportdefinition drucken" (eZugriffsflag 1 + 4 + 8 + 16 = 29).
        [Fact]
        public void BerichtskopieBehaeltIhreSchalter()
        {
            // Seeds report 4601 with access flag 29 so the copy can be compared against it.
            m.Sql("INSERT INTO benutzerreport (BenutzerReportID, aBezeichnung, ModulID, eZugriffsflag) VALUES (4601, 'Original 46', 3, 29);");
            User u = m.Anmelden();
            try
            {
                // Building a report from an existing one creates and saves a copy, which has to
                // get a new ID.
                var kopie = new global::WaWi.Berichtsgenerator.BenutzerReport(new global::WaWi.Berichtsgenerator.BenutzerReport(4601));
                Assert.NotEqual(4601, kopie.ID);
                // Reading the flag back as the text "29" checks that all four flags survived
                // together.
                Assert.Equal("29", m.Prüfung.gettext($"SELECT eZugriffsflag FROM benutzerreport WHERE BenutzerReportID={kopie.ID}"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 46, Querygenerator: zu "Vertreter 1 = 5" kommt die UND-verknüpfte Bedingung "Vertreter 1 = 9" desselben Felds; sie
        // bleibt im Bericht (Position mit Vertreter 9 dabei, die mit Vertreter 7 nicht).
        [Fact]
        public void VertreterbedingungMitUndBedingungBleibtImBericht()
        {
            // Seeds one document with three positions whose representative is 5, 9 and 7. It looks
            // up the table and field IDs of VertreterID1, joins the table under alias "bap", and
            // adds two conditions on that field: type 1 with value 5 and type 65 with value 9.
            m.Sql("INSERT INTO einkaufbeleg (BelegID, BelegTyp) VALUES (4611, -2147483646);\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, VertreterID1) VALUES (4611, 4611, 5), (4612, 4611, 9), (4613, 4611, 7);\n" +
                  "SET @bap = (SELECT TabelleID FROM tabelle WHERE aTabellenName='bestellungartikelpositionen');\n" +
                  "SET @v1 = (SELECT DatenbankfeldID FROM datenbankfelder WHERE TabelleID=@bap AND aFeld='VertreterID1');\n" +
                  "INSERT INTO benutzerreport (BenutzerReportID, aBezeichnung, ModulID) VALUES (4611, 'Vertreter 46', 3);\n" +
                  "INSERT INTO tablejoin (TableJoinID, BenutzerReportID, TabelleID, aAlias, eJoinType, JoinTableID, JoinColumnID) VALUES (4611, 4611, @bap, 'bap', 0, NULL, NULL);\n" +
                  "INSERT INTO filtercondition (BenutzerReportID, TableID, FieldID, eConditionType, aWert1, aAnzeigeWert1, aWert2, aAnzeigeWert2) VALUES " +
                  "(4611, 4611, @v1, 1, '5', '5', '', ''), (4611, 4611, @v1, 65, '9', '9', '', '');");
            User u = m.Anmelden();
            try
            {
                var bericht = new global::WaWi.Berichtsgenerator.BenutzerReport(4611);
                // Only the ID field is bound, so the generated query returns position IDs that can
                // be compared directly.
                var felder = global::WaWi.Berichtsgenerator.BenutzerlistenFeld.ListBoundFields(bericht.TableJoins["bap"]).Cast<global::WaWi.Berichtsgenerator.BoundBenutzerlistenFeld>()
                    .Where(f => f.FriendlyName == "BestellungArtikelPositionenID").ToList();
                // The generated SQL covers the bound field, no extra entries, sort column 1 and
                // ascending order.
                string sql = new global::WaWi.Berichtsgenerator.Querygenerator(bericht, felder, new List<string>(), 1, System.Windows.Forms.SortOrder.Ascending).QueryString;
                // Filtering to 4611–4613 keeps out position IDs that other tests may have left in
                // the shared database.
                var ids = u.Datenbankverbindung.getSingleColumn(sql).Cast<object>().Select(Convert.ToInt32).Where(id => id >= 4611 && id <= 4613).OrderBy(id => id);
                // 4611 carries representative 5 and 4612 carries 9; 4613 with 7 must not appear.
                Assert.Equal(new[] { 4611, 4612 }, ids.ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // legt eine temporäre Tabelle des Berichtsgenerators ohne Bedingungen an (TmpTable.Create, wie Create(FilterConditionCollection)
        // es ruft) und gibt ihren Namen in der Datenbank zurück
        static string TmpTabelleAnlegen(global::WaWi.Berichtsgenerator.TmpTable Tabelle, DbConnection Db)
        {
            // Picks the private instance overload of Create that takes four parameters; Single
            // throws if there is not exactly one such overload.
            var create = typeof(global::WaWi.Berichtsgenerator.TmpTable).GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Single(mi => mi.Name == "Create" && mi.GetParameters().Length == 4);
            // Passes the connection, two empty strings and null, so no filter conditions apply;
            // the call must return true.
            Assert.True((bool)create.Invoke(Tabelle, new object[] { Db, "", "", null }));
            // The private field internalName holds the real table name, which the SQL checks in
            // the tests query.
            return (string)typeof(global::WaWi.Berichtsgenerator.TmpTable).GetField("internalName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Tabelle);
        }

        // 46, TMPKundenLetzterBelegTable: ein Kunde mit Angebot (Januar) und Auftrag (Februar): der letzte Beleg ist der Auftrag,
        // mit dessen Datum und Belegtyp.
        [Fact]
        public void LetzterBelegEinesKundenTraegtSeinenBelegtyp()
        {
            // Seeds customer 4621 with two documents of different types; the second has the later
            // creation date.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (4621, 46210, 'Letzter Beleg KG', 1);\n" +
                  "INSERT INTO einkaufbeleg (BelegID, BelegTyp, GeschaeftspartnerID, dateErstellung) VALUES (4621, -2147483647, 4621, '2026-01-10'), (4622, -2147483646, 4621, '2026-02-10');");
            User u = m.Anmelden();
            try
            {
                // Builds the customer last-document table with a null argument and returns its
                // name for the query below.
                string tabelle = TmpTabelleAnlegen(new global::WaWi.Berichtsgenerator.TMPKundenLetzterBelegTable(null), u.Datenbankverbindung);
                Assert.Equal("-2147483646 2026-02-10", u.Datenbankverbindung.gettext($"SELECT CONCAT(BelegTyp, ' ', DATE(dateErstellung)) FROM {tabelle} WHERE KundenID=4621"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 46, TMPBelege_AN2AUTable: ein Auftrag mit zwei Positionen desselben Artikels aus zwei Angebotspositionen (60 und 40)
        // zählt mit seinem ganzen Wert 100 und Rohertrag 10.
        [Fact]
        public void AuftragAusAngebotZaehltAllePositionenDesArtikels()
        {
            // Seeds a quote with two positions of one article (60/6 and 40/4) and an order whose
            // two positions each point to one quote position through
            // VorgaengerArtikelPositionenID.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (4631, 46310, 'Angebot AG', 1);\n" +
                  "INSERT INTO einkaufbeleg (BelegID, BelegTyp, BelegNummer, GeschaeftspartnerID, dateErstellung) VALUES (4631, -2147483647, 4631, 4631, '2026-03-01'), (4632, -2147483646, 4632, 4631, '2026-03-05');\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, ArtikelID, fpMenge, fpGesamtPreis, fpRohertrag, VorgaengerArtikelPositionenID) VALUES " +
                  "(4631, 4631, 4631, 6, 60, 6, NULL), (4632, 4631, 4631, 4, 40, 4, NULL), (4633, 4632, 4631, 6, 60, 6, 4631), (4634, 4632, 4631, 4, 40, 4, 4632);");
            User u = m.Anmelden();
            try
            {
                string tabelle = TmpTabelleAnlegen(new global::WaWi.Berichtsgenerator.TMPBelege_AN2AUTable(null), u.Datenbankverbindung);
                // 60 + 40 = 100 and 6 + 4 = 10; counting only one of the order positions would
                // give 60 or 40.
                Assert.Equal(100m, Convert.ToDecimal(u.Datenbankverbindung.getScalar($"SELECT fpGesamtPreisAU FROM {tabelle} WHERE KundenID=4631")));
                Assert.Equal(10m, Convert.ToDecimal(u.Datenbankverbindung.getScalar($"SELECT fpRohertragAU FROM {tabelle} WHERE KundenID=4631")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 56, TMPSummenANAUTable: zwei Angebote (100 und 200) und ein Auftrag (100) eines Kunden geben AnzAN 2 mit GesamtwertAN 300
        // und AnzAU 1 mit GesamtwertAU 100.
        [Fact]
        public void AngeboteUndAuftraegeEinesKundenSummiert()
        {
            // Seeds two quotes worth 100 and 200 and one order worth 100 for customer 5631.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (5631, 56310, 'Angebotssumme KG', 1);\n" +
                  "INSERT INTO einkaufbeleg (BelegID, BelegTyp, GeschaeftspartnerID, dateErstellung, fpGesamtwert) VALUES (5631, -2147483647, 5631, '2026-04-01', 100), " +
                  "(5632, -2147483647, 5631, '2026-04-02', 200), (5633, -2147483646, 5631, '2026-04-03', 100);");
            User u = m.Anmelden();
            try
            {
                string tabelle = TmpTabelleAnlegen(new global::WaWi.Berichtsgenerator.TMPSummenANAUTable(null), u.Datenbankverbindung);
                // ROUND drops the decimals of the sums, so the concatenated text can be compared
                // exactly: 2 quotes totalling 300, 1 order totalling 100.
                Assert.Equal("2 300 1 100", u.Datenbankverbindung.gettext($"SELECT CONCAT(AnzAN, ' ', ROUND(GesamtwertAN), ' ', AnzAU, ' ', ROUND(GesamtwertAU)) FROM {tabelle} WHERE KundenID=5631"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 56, Pakete: ein geladenes Paket, das ein anderer inzwischen geändert hat, trägt nach QueryEditmode die gespeicherten Werte.
        [Fact]
        public void PaketImEditiermodusNeuGeladen()
        {
            User u = m.Anmelden();
            try
            {
                // The package row refers to a packer, so a new employee is created for it.
                int packer = Tests.Personal.PersonalFixture.NeuerMitarbeiter("Packer", "Paul");
                m.Sql($"INSERT INTO pakete (PaketID, Nummer, PackerID, BearbeiterID, aBemerkung) VALUES (5651, 56510, {packer}, {u.ID}, 'zwei Kartons');");
                // The package is loaded before the update below, so the object still holds the old
                // remark.
                var paket = global::WaWi.Pakete.Pakete.Load(5651);
                // gespeichert wie von DataRowLocker.Modify: die Version (ab Bit 24) steigt um 1
                m.Sql("UPDATE pakete SET aBemerkung='drei Kartons', VersionHash=VersionHash+(1<<24) WHERE PaketID=5651;");
                // QueryEditmode must succeed despite the higher version and then show the remark
                // as stored.
                Assert.True(paket.QueryEditmode());
                Assert.Equal("drei Kartons", paket.Bemerkung);
                // Leaves edit mode so the package is not left in an edited state.
                paket.LeaveEditmode();
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 46, GDPdU: eine abgewählte Spalte (Menge bzw. Konto) steht in der Spaltenliste wieder, nicht angehakt, und lässt sich dort
        // wieder anwählen.
        [Fact]
        public void GoBDAbgewaehlteSpalteLaesstSichWiederAnwaehlen()
        {
            // Helper: unticks the column, writes the list back through the setter, and expects the
            // write flag to be false. It then reads the list again, expects the column to be
            // listed but unticked, ticks it, writes it back and expects the flag to be true.
            void Pruefe(global::WaWi.Berichtsgenerator.GDPdUTabelle Tabelle, string Spalte, Func<bool> Schreiben)
            {
                // Items carry translated header texts, so the header constant is translated before
                // searching.
                string text = WindowsControlLibrary.Globalization.Sprachtools.TranslateVar(Spalte);
                var liste = Tabelle.ListViewItems.Cast<System.Windows.Forms.ListViewItem>().ToList();
                // Single throws if the column is missing or listed twice, which would also fail
                // the test.
                liste.Single(i => i.Text == text).Checked = false;
                Tabelle.ListViewItems = liste;
                Assert.False(Schreiben());
                liste = Tabelle.ListViewItems.Cast<System.Windows.Forms.ListViewItem>().ToList();
                var eintrag = liste.Single(i => i.Text == text);
                Assert.False(eintrag.Checked);
                eintrag.Checked = true;
                Tabelle.ListViewItems = liste;
                Assert.True(Schreiben());
            }
            User u = m.Anmelden();
            try
            {
                var positionen = new global::WaWi.Berichtsgenerator.GDPdUTabelleBelegpositionen();
                // The write flags are passed as lambdas so that they are read again after each
                // change to the list.
                Pruefe(positionen, global::WaWi.Berichtsgenerator.GDPdUTabelleBelegpositionen.HeaderMenge, () => positionen.WriteMenge);
                var buchungen = new global::WaWi.Berichtsgenerator.GDPdUTabelleBuchungen();
                Pruefe(buchungen, global::WaWi.Berichtsgenerator.GDPdUTabelleBuchungen.HeaderKonto, () => buchungen.WriteKonto);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 46, GDPdUTabelleBuchungen: ein Mandant mit Semikolon im Namen bleibt eine Spalte der Buchungszeile (in Anführungszeichen).
        [Fact]
        public void GoBDBuchungszeileMitSemikolonImMandanten()
        {
            User u = m.Anmelden();
            try
            {
                // Only the ID and the client name are set; Row builds the whole export line from
                // the row values.
                var buchungen = new global::WaWi.Berichtsgenerator.GDPdUTabelleBuchungen { RowID = "1", RowMandant = "Muster; Söhne" };
                // The quoted value shows that the semicolon stays inside one column instead of
                // splitting the line.
                Assert.Contains("\"Muster; Söhne\"", buchungen.Row);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 46, GDPdUXML: ohne Kommentar des Datenlieferanten steht das Pflichtelement Comment (leer) in der index.xml.
        [Fact]
        public void GoBDIndexOhneKommentarHatCommentElement()
        {
            User u = m.Anmelden();
            try
            {
                // Finds the XML builder type by name in the GDPdUTyp assembly and calls its static
                // ErzeugeXml. The arguments are version, supplier name, location, an empty
                // comment, one bookings table, and the period start and end.
                var xml = (System.Xml.XmlDocument)typeof(global::WaWi.Berichtsgenerator.GDPdUTyp).Assembly.GetType("WaWi.Berichtsgenerator.GDPdUXML").GetMethod("ErzeugeXml")
                    .Invoke(null, new object[] { "1.0", "Muster GmbH", "Hauptstr. 1, Berlin", "", new global::WaWi.Berichtsgenerator.GDPdUTabelle[] { new global::WaWi.Berichtsgenerator.GDPdUTabelleBuchungen() },
                        new ZephirDate(new DateTime(2026, 1, 1)), new ZephirDate(new DateTime(2026, 12, 31)) });
                // The Comment element must exist under DataSupplier even though the comment passed
                // in was empty.
                var comment = xml.SelectSingleNode("/DataSet/DataSupplier/Comment");
                Assert.NotNull(comment);
                Assert.Equal("", comment.InnerText);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 46, ProduktionsartikelLagerInfo: eine Abrufbestellung über 2,5 Einheiten zählt als 2,5 bestellt auf Abruf, nicht 2.
        [Fact]
        public void BestelltAufAbrufMitBruchteil()
        {
            // Seeds a call-off order and a planning row of 2.5 for variant 4641.
            m.Sql($"INSERT INTO einkaufbeleg (BelegID, BelegTyp) VALUES (4641, {(int)WindowsControlLibrary.Belege.BelegTyp.AbrufBestellung});\n" +
                  "INSERT INTO lagerplanung (VariantenID, WaWiBelegID, fpMenge) VALUES (4641, 4641, 2.5);");
            User u = m.Anmelden();
            try
            {
                // The non-public constructor takes the variant ID and reads the stock figures for
                // it.
                var info = (global::Daten.Wawi.Artikel.Artikelstamm.ProduktionsartikelLagerInfo)typeof(global::Daten.Wawi.Artikel.Artikelstamm.ProduktionsartikelLagerInfo)
                    .GetConstructor(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { typeof(int) }, null).Invoke(new object[] { 4641 });
                // The exact value 2.5 shows that the quantity is not truncated to a whole number,
                // which would give 2.
                Assert.Equal(2.5m, info.BestelltAbruf);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 46, Preisobjekt: die Preiszeile "12345;" ist 123,45, auch wenn der Rechner den Punkt als Dezimaltrenner nutzt.
        [Fact]
        public void KatalogpreisUnabhaengigVonDerKultur()
        {
            // The thread culture is saved and restored in finally, because later tests on this
            // thread would otherwise run under en-US.
            var kultur = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // en-US uses the point as its decimal separator, so parsing that depends on the
                // thread culture would read prices differently.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                var preis = new global::Daten.Wawi.Artikel.Lieferantenkatalog.Preisobjekt("K;4711;1;x;12345;", 0);
                // An empty Fehler means that the line was parsed without error.
                Assert.Equal("", preis.Fehler);
                // The price field 12345 holds two implied decimals: 12345 / 100 = 123.45.
                Assert.Equal(123.45m, preis.Verkaufspreis);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = kultur;
            }
        }

        // 46, VerbrauchDispo: ein Artikel mit Wareneingang 4 und Materialentnahme 4 am selben Tag verbraucht 8.
        [Fact]
        public void VerbrauchAusEinkaufUndFertigungMitGleicherMenge()
        {
            // Seeds a variant, a goods receipt ten days ago with a position of quantity 4, and a
            // material position of a production order with a withdrawal of 4 on the same day.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, VkEinheitID, eVkEinheitModus) VALUES (4651, 32, 1);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez, eDispositionsTyp) VALUES (4651, 4651, 'VD-46', 'Kabel', 2);\n" +
                  "INSERT INTO einkaufbeleg (BelegID, BelegTyp, dateAusgang) VALUES (4651, 536870917, CURDATE() - INTERVAL 10 DAY);\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, ArtikelID, fpMenge, eAlternativPosition) VALUES (4651, 4651, 4651, 4, 0);\n" +
                  "INSERT INTO einkaufartikelpositionen (BelegID, BestellungArtikelPositionenID) VALUES (4651, 4651);\n" +
                  $"INSERT INTO fertigungsauftragsposition (PositionID, KomponentenID, eTyp) VALUES (4651, 4651, {WindowsControlLibrary.Interfaces.FapTyp.Material.ID});\n" +
                  "INSERT INTO entnahmeeinlagerungzuo (PositionID, fpMenge, dateEintrag) VALUES (4651, 4, CURDATE() - INTERVAL 10 DAY);");
            User u = m.Anmelden();
            try
            {
                // Moving average over 3 periods; ArtikelIdent limits the query to the seeded
                // variant.
                var dispo = new Disposition.Verbrauchsgesteuert.VerbrauchDispo(Disposition.Verbrauchsgesteuert.PrognoseVerfahrenAuswahl.GleitMittelwert, 3, 0, 0) { ArtikelIdent = 4651 };
                // The period quantities of the variant are summed: 4 + 4 = 8, while a result of 4
                // would mean only one of the two movements was counted.
                Assert.Equal(8m, Convert.ToDecimal(u.Datenbankverbindung.getScalar("SELECT SUM(MengePeriode) FROM (" + dispo.GetQueryString() + ") x WHERE VariantenID=4651")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // 46, Berechnungsgrundlage: der gleitende Mittelwert über 10, 20 und 30 ist 20, auch beim zweiten Rechnen.
        [Fact]
        public void GleitenderMittelwertZweimalGerechnet()
        {
            User u = m.Anmelden();
            try
            {
                var artikel = new Disposition.Verbrauchsgesteuert.ArtikelObjekte();
                var grundlage = new Disposition.Verbrauchsgesteuert.Berechnungsgrundlage(artikel, Disposition.Verbrauchsgesteuert.PrognoseVerfahrenAuswahl.GleitMittelwert, 3, 0, 0, null, 0, null);
                // The period quantities are set after the basis has been built, since the basis
                // works on this article object.
                artikel.PeriodenMengenObjekt = new[] { 10m, 20m, 30m };
                grundlage.Berechnung_Formel();
                // A second call must not change the result: (10 + 20 + 30) / 3 = 20, whereas state
                // carried over from the first call would shift it.
                grundlage.Berechnung_Formel();
                Assert.Equal(20m, grundlage.BedarfGleitMittelwert);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
