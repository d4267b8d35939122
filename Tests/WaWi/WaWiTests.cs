/*
 * Integration tests that drive the program's business classes against the tenant database of a
 * shared WaWiMandant fixture. Each test seeds rows with raw SQL through m.Sql or
 * m.Prüfung.InsertValues_ID, then logs in with m.Anmelden(). It then calls the program classes and
 * checks the outcome with SQL on the logged-in user's Datenbankverbindung or on m.Prüfung. Every
 * test logs out in a finally block with LogoutEx(true), so a failed assertion still ends the
 * session. The fixture's database is shared by all tests in the class, so the seeded explicit IDs
 * in each table are chosen not to overlap between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DatabaseLibrary;
using Disposition.Verbrauchsgesteuert;
using Logistik.Reisen;
using Logistik.Transportdienste;
using WaWi.Geschäftspartner.Geschäftspartnersuche;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WaWi.Geschäftspartner.VerkaufsgebieteModul;
using WaWi.ImportExport;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Der Mandant von Tests.Fenvito.MandantFixture; die Tests melden "admin" an wie das Programm (new User(LogonData))
    // und rufen dahinter die Klassen des Programms auf.
    public sealed class WaWiMandant : Tests.Fenvito.MandantFixture
    {
        /// <summary>
        /// Prefixes the batch with a USE of the fixture's Name, quoted in backticks, so every
        /// statement runs in this tenant's schema rather than in whatever database the inherited
        /// Mysql connection points at.
        /// </summary>
        public void Sql(string sql) => Mysql($"USE `{Name}`;\n{sql}");
    }

    // Abläufe der Warenwirtschaft hinter der Anmeldung
    public class WaWiTests : IClassFixture<WaWiMandant>
    {
        /// <summary>
        /// Single fixture instance that xUnit creates once for the class and passes to each test's
        /// constructor, so rows seeded by one test remain visible to later tests.
        /// </summary>
        private readonly WaWiMandant m;

        public WaWiTests(WaWiMandant f) => m = f;

        // verbrauchsgesteuerte Disposition zählt nur Wareneingänge (BelegTyp 536870917) im Zeitraum,
        // ohne Alternativpositionen, und nur für Artikel mit Dispositionstyp 2.
        [Fact]
        public void VerbrauchsDispositionSummiertWareneingaengeImZeitraum()
        {
            // Seed trace: variant 51 has eDispositionsTyp 2 and variant 52 has 1. Receipt 1 is ten
            // days old and receipt 2 is 200 days old. Position 1 (5, receipt 1) counts. Position 2
            // (100) is an alternative position, position 3 (7) belongs to the old receipt, and
            // position 4 (9) belongs to variant 52. Only 5 for variant 51 should remain.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, VkEinheitID, eVkEinheitModus) VALUES (51, 32, 1);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez, eDispositionsTyp) VALUES (51, 51, 'V-1', 'Schraube', 2), (52, 51, 'V-2', 'Mutter', 1);\n" +
                  "INSERT INTO einkaufbeleg (BelegID, BelegTyp, dateAusgang) VALUES (1, 536870917, NOW() - INTERVAL 10 DAY), (2, 536870917, NOW() - INTERVAL 200 DAY);\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, ArtikelID, fpMenge, eAlternativPosition) VALUES (1, 1, 51, 5, 0), (2, 1, 51, 100, 1), (3, 2, 51, 7, 0), (4, 1, 52, 9, 0);\n" +
                  "INSERT INTO einkaufartikelpositionen (BelegID, BestellungArtikelPositionenID) VALUES (1, 1), (1, 2), (2, 3), (1, 4);");
            User u = m.Anmelden();
            try
            {
                // GetQueryString only builds the SQL, without running it, so the test can wrap it
                // as a derived table and select its VariantenID and MengePeriode columns.
                string sql = new VerbrauchDispo(PrognoseVerfahrenAuswahl.GleitMittelwert, 3, 0, 0).GetQueryString();
                // Each result row becomes one string of the form "id:quantity", so one array
                // comparison checks both which variants appear and their summed quantity.
                var zeilen = u.Datenbankverbindung.getSingleColumn("SELECT CONCAT(VariantenID, ':', MengePeriode + 0) FROM (" + sql + ") x");
                // Cast<object> lets the column values be turned into strings whatever element type
                // getSingleColumn yields; the expected array has exactly one element, so any extra
                // variant row fails the test.
                Assert.Equal(new[] { "51:5.000000" }, zeilen.Cast<object>().Select(z => z.ToString()).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // CSV-Export der Ansprechpartner (Vorlagen als DataSet-XML, Abfrage, CSV mit WAHR/FALSCH).
        [Fact]
        public void CsvExportDerAnsprechpartner()
        {
            // The contact has bPost set to 1, which is the boolean expected later as "WAHR" in the
            // exported line.
            m.Sql("INSERT INTO kunden (KundenID, Nummer) VALUES (51, 10001);\n" +
                  "INSERT INTO ansprechpartner (KundenID, Nummer, aVName, aName, bPost) VALUES (51, 1, 'Erika', 'Muster', 1);");
            // One temp file receives the template DataSet XML and the other the written CSV; both
            // are deleted in the finally block.
            string vorlagen = Path.GetTempFileName(), datei = Path.GetTempFileName();
            User u = m.Anmelden();
            try
            {
                var exporter = new CSV_Exporter(u.Datenbankverbindung);
                // InitDataSet has to run before LoadDataSet because GetTempFileName leaves an
                // empty file; the templates written here are then read back, and the next
                // assertion expects exactly the tables Kunden and Ansprechpartner in that order.
                exporter.InitDataSet(vorlagen);
                exporter.LoadDataSet(vorlagen);
                Assert.Equal(new[] { "Kunden", "Ansprechpartner" }, exporter.GetTableNames().ToArray());
                // GetSQL supplies the template query for the Ansprechpartner table; LoadDataFromDB
                // runs it and reports the number of rows through the out parameter.
                var zdt = exporter.LoadDataFromDB(exporter.GetSQL("Ansprechpartner"), out int ergebnis);
                Assert.Equal(1, ergebnis);
                // Per the assertions below, Process yields a header line of double-quoted column
                // names followed by one double-quoted, semicolon-separated data line per row.
                string csv = exporter.Process(zdt, true, ';');
                // TrimEnd drops the trailing line break so that splitting on Environment.NewLine
                // gives exactly header plus one data line rather than an extra empty entry.
                string[] zeilen = csv.TrimEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                Assert.Equal(2, zeilen.Length);
                Assert.StartsWith("\"AnsprechpartnerID\";\"KundenID\";\"KdNr\";\"ApNr\"", zeilen[0]);
                Assert.Contains(";\"Erika\";\"Muster\";", zeilen[1]);
                Assert.Contains("\"WAHR\"", zeilen[1]);
                // SaveCSVdata reports success as a bool; reading the file back with the same UTF-8
                // encoding and comparing the whole text proves nothing was altered on write, since
                // File.ReadAllText skips a byte order mark.
                Assert.True(exporter.SaveCSVdata(datei, csv, Encoding.UTF8));
                Assert.Equal(csv, File.ReadAllText(datei, Encoding.UTF8));
            }
            finally
            {
                u.LogoutEx(true);
                // Temp files are removed after logout and even when an assertion above failed.
                File.Delete(vorlagen);
                File.Delete(datei);
            }
        }

        // ein Transportdienst mit zwei Transportarten gespeichert und über den Matchcode wieder geladen.
        [Fact]
        public void TransportdienstMitTransportartenGespeichertUndGeladen()
        {
            User u = m.Anmelden();
            try
            {
                // The service is created without the user; a new instance already has one
                // Transportart at index 0, which the next line renames instead of adding one.
                var dienst = new Transportdienst { Bezeichnung = "Paketdienst Nord", MatchCode = "PNORD", Tel = "1234" }; 
                dienst.Transportarten[0].Bezeichnung = "Express";
                // The constructed Transportart is not kept in a variable, yet the loaded service
                // lists both kinds, so passing the service to the constructor attaches the new
                // kind to it.
                new Transportart(dienst).Bezeichnung = "Standard";
                // Save writes the service together with its kinds; LeaveEditmode then ends editing
                // before the same data is loaded back as a separate object.
                dienst.Save(); 
                dienst.LeaveEditmode();

                // Lookup by matchcode returns a fresh instance; comparing IDs proves it is the
                // saved row, and an unknown code returns null, as checked at the end.
                Transportdienst geladen = Transportdienst.LadenFromMatchcode(u, "PNORD"); 
                Assert.Equal(dienst.ID, geladen.ID);
                Assert.Equal("Paketdienst Nord", geladen.Bezeichnung);
                // Sorting makes the check independent of the order in which Transportarten are
                // loaded; "Express" sorts before "Standard".
                Assert.Equal(new[] { "Express", "Standard" }, geladen.Transportarten.Select(t => t.Bezeichnung).OrderBy(b => b).ToArray());
                // Loading the kind on its own by ID must still resolve its back-reference to the
                // owning service's ID.
                Transportart art = Transportart.GetByID(geladen.Transportarten[0].ID);
                Assert.Equal(dienst.ID, art.Transportdienst.ID);
                Assert.Null(Transportdienst.LadenFromMatchcode(u, "GIBTESNICHT"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Reise des Fahrtenbuchs wird mit Nummer, Name und Aufschlag gespeichert und über ihre ID
        // wieder geladen; ohne Namen nimmt sie keinen an.
        [Fact]
        public void ReiseGespeichertUndGeladen()
        {
            User u = m.Anmelden();
            try
            {
                // Aufschlag wraps a DateTime that includes a time of day, so the round trip checks
                // that hours and minutes survive, not just the date.
                var reise = new Reise(u) { Nummer = "R-1", ReiseName = "Messe Hannover", Aufschlag = new ZephirDate(new DateTime(2026, 4, 20, 8, 30, 0)) };
                // The setter rejects an empty name with ArgumentException; because it throws
                // before storing, the name stays "Messe Hannover", as the loaded copy confirms.
                Assert.Throws<ArgumentException>(() => reise.ReiseName = "");
                reise.Save();
                reise.LeaveEditmode();

                // The (user, id) constructor loads the saved journey from the database rather than
                // reusing the in-memory object.
                var geladen = new Reise(u, reise.ID);
                Assert.Equal("R-1", geladen.Nummer);
                Assert.Equal("Messe Hannover", geladen.ReiseName);
                Assert.Equal(new DateTime(2026, 4, 20, 8, 30, 0), geladen.Aufschlag.Datum);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Provisionsgruppe richtet sich nach ihrem ersten gespeicherten Eintrag (Marge -> NurMarge),
        // und neue Einträge der wieder geladenen Gruppe übernehmen diese Basis.
        [Fact]
        public void ProvisionsgruppeFolgtDerBasisIhresErstenEintrags()
        {
            User u = m.Anmelden();
            try
            {
                // A new group without entries reports Gruppenart.Komplett.
                var gruppe = new Provisionsgruppen(u) { Bezeichnung = "Margengruppe" };
                Assert.Equal(Gruppenart.Komplett, gruppe.Gruppenart);
                var eintrag = new ProvisionsgruppenEintrag(gruppe) { ProvisionBasis = ProvisionBasis.Marge, BetragBis = 1000, ProvisionSatz = 5 };
                gruppe.Provisionsgruppeneinträge.Add(eintrag);
                Assert.Equal(Gruppenart.Komplett, gruppe.Gruppenart); // ungespeicherte Einträge zählen nicht
                // The entry is saved before the group; only after that does it count towards the
                // group's Gruppenart.
                eintrag.Save();
                gruppe.Save();

                // Loading by Nummer recomputes Gruppenart from the stored entries: the first
                // entry's basis Marge turns the group into NurMarge.
                var geladen = new Provisionsgruppen(u, gruppe.Nummer);
                Assert.Equal("Margengruppe", geladen.Bezeichnung);
                Assert.Equal(Gruppenart.NurMarge, geladen.Gruppenart);
                // A new entry of the reloaded group takes its ProvisionBasis from the group's
                // first entry instead of a default.
                var zweiter = new ProvisionsgruppenEintrag(geladen);
                Assert.Equal(ProvisionBasis.Marge, zweiter.ProvisionBasis);
                // Reject discards the unsaved second entry, so exactly one row exists in the table
                // afterwards; the count runs through the fixture's own connection m.Prüfung.
                zweiter.Reject();
                Assert.Equal(1, Convert.ToInt32(m.Prüfung.getScalar("SELECT COUNT(*) FROM provisionsgruppeneintrag")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein Verkaufsgebiet zieht seine Nummer, wird mit Bild gespeichert und über die Nummer wieder geladen.
        [Fact]
        public void VerkaufsgebietMitBildUeberNummerGeladen()
        {
            User u = m.Anmelden();
            try
            {
                // Constructing a Verkaufsgebiete draws its Nummer right away; the image is stored
                // as a byte array with the record.
                var gebiet = new Verkaufsgebiete(u) { Bezeichnung = "Nord", Beschreibung = "PLZ 2" };
                gebiet.ImageData = new byte[] { 1, 2, 3 };
                gebiet.Save();
                // Once the first area is saved, a second new instance must draw a different
                // number; Discard drops it without writing a row.
                var zweites = new Verkaufsgebiete(u);
                Assert.NotEqual(gebiet.Nummer, zweites.Nummer);
                zweites.Discard();

                var geladen = new Verkaufsgebiete(u, gebiet.Nummer);
                Assert.Equal(gebiet.ID, geladen.ID);
                Assert.Equal("Nord", geladen.Bezeichnung);
                // Assert.Equal compares the two byte arrays element by element, so the image bytes
                // must come back unchanged.
                Assert.Equal(new byte[] { 1, 2, 3 }, geladen.ImageData);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Importsperre einer anderen Arbeitsstation gilt für jeden Pfad mit demselben Dateinamen,
        // bis deren Verbindung abgemeldet ist; dann räumt die nächste Prüfung sie weg.
        [Fact]
        public void ImportsperreEinerAnderenVerbindungBisZuDerenAbmeldung()
        {
            // Seeds another user with an open connection (no dateLogout) holding a lock. Each
            // quadrupled backslash in the C# literal becomes a doubled one in the SQL text, which
            // MySQL stores as a single backslash, so the stored path reads C:\Import\preise.csv.
            m.Sql("INSERT INTO user (UserID, aUserName) VALUES (900, 'lager2');\n" +
                  "INSERT INTO dbverbindungen (ConnID, UserID, aUserName, dateLogin) VALUES (900, 900, 'lager2', NOW());\n" +
                  "INSERT INTO importsperre (aDateiPfad, MandConnID) VALUES ('C:\\\\Import\\\\preise.csv', 900);");
            User u = m.Anmelden();
            try
            {
                // The lock matches on file name alone: a path in another drive and folder with the
                // same name counts as locked, and the out parameter names the user holding it.
                Assert.True(ImportSperreHandler.Instance.IstSperreAktiv(@"D:\Andere\preise.csv", out string benutzer));
                Assert.Equal("lager2", benutzer);
                // Setting a lock on the locked file throws ApplicationException, and its message
                // names the blocking user.
                var fehler = Assert.Throws<ApplicationException>(() => ImportSperreHandler.Instance.SetzteSperre(@"C:\Import\preise.csv"));
                Assert.Contains("lager2", fehler.Message);
                // A different file name in the same folder is not locked.
                Assert.False(ImportSperreHandler.Instance.IstSperreAktiv(@"C:\Import\kunden.csv", out _));

                // Stamping dateLogout marks the other connection as ended; the next check must
                // treat the lock as stale, report false and delete the lock row, leaving the table
                // empty.
                m.Sql("UPDATE dbverbindungen SET dateLogout=NOW() WHERE ConnID=900;");
                Assert.False(ImportSperreHandler.Instance.IstSperreAktiv(@"C:\Import\preise.csv", out _));
                Assert.Equal(0, Convert.ToInt32(m.Prüfung.getScalar("SELECT COUNT(*) FROM importsperre")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Partnersuche findet den Kunden über den Namen seines Ansprechpartners (nur Kunden, ohne Archiv).
        [Fact]
        public void PartnersucheFindetKundenUeberAnsprechpartner()
        {
            // Customers 501 and 503 share eTyp 1 and 502 has eTyp 2, and 503 is archived. All
            // three contacts carry the same surname, so only 501 passes both the Kunden filter and
            // the archive filter.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (501, 20001, 'Muster GmbH', 1), (502, 20002, 'Lager AG', 2), (503, 20003, 'Alt KG', 1);\n" +
                  "UPDATE kunden SET bArchiv=1 WHERE KundenID=503;\n" +
                  "INSERT INTO ansprechpartner (KundenID, Nummer, aVName, aName) VALUES (501, 1, 'Erika', 'Wunderlich'), (502, 1, 'Hans', 'Wunderlich'), (503, 1, 'Otto', 'Wunderlich');");
            User u = m.Anmelden();
            try
            {
                // The KundenTable alias "k" supplies the KundenID column that the search selects,
                // so the generated query returns one column of customer IDs.
                var k = new global::Fenvito.Dal.Schema.KundenTable("k");
                var suche = new GeschäftspartnerSuche(k.KundenID)
                {
                    GeschäftspartnerSuchfelder = GeschäftspartnerSuchfelder.Ansprechpartner,
                    Suchtext = "Wunderlich",
                    Kunden = true
                };
                // Suchfelder restricted to Ansprechpartner makes the surname match through the
                // contact rather than the company name.
                var gefunden = u.Datenbankverbindung.getSingleColumn(suche.GetQueryString());
                Assert.Equal(new[] { "501" }, gefunden.Cast<object>().Select(z => z.ToString()).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
        // ArtikelOptionsWert2: ein nur über seine ID geladener Optionswert lässt sich löschen, solange seine
        // Option noch einen weiteren Wert hat.
        [Fact]
        public void OptionswertNurUeberIdGeladenLaesstSichLoeschen()
        {
            // Option 61 of base article 61 has two values, 611 and 612, so deleting one still
            // leaves the option with another value.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID, eVkEinheitModus, fpVKMenge) VALUES (61, 1, 32, 32, 1, 1);\n" +
                  "INSERT INTO globaleoptionen (OptionenID, aBez, aNummer) VALUES (61, 'Farbe', '61');\n" +
                  "INSERT INTO globalewerte (WerteID, OptionenID, aWert, aBeschreibung, aKuerzel, aNummer) VALUES (611, 61, 'rot', '', 'R', '1'), (612, 61, 'blau', '', 'B', '2');\n" +
                  "INSERT INTO artikeloption (ArtikelOptionID, BasisArtikelID, OptionenID, aBezeichnung) VALUES (61, 61, 61, 'Farbe');\n" +
                  "INSERT INTO artikeloptionswerte (ArtikelOptionsWerteID, ArtikelOptionID, WerteID) VALUES (611, 61, 611), (612, 61, 612);");
            User u = m.Anmelden();
            try
            {
                // The value is loaded by its ID alone, without its option or article loaded first,
                // and deleted straight away.
                new global::WaWi.Artikel.Optionen.ArtikelOptionsWert2(u, 611).Delete();
                // GROUP_CONCAT over the remaining rows must yield just "612", proving that only
                // row 611 was removed.
                Assert.Equal("612", u.Datenbankverbindung.gettext("SELECT GROUP_CONCAT(ArtikelOptionsWerteID) FROM artikeloptionswerte WHERE ArtikelOptionID=61"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
        // RabattCollection: ein Lieferant des Katalogs ohne Staffel bekommt beim Übernehmen auf eine
        // Materialposition seine Staffel, auch wenn der Artikel eine Staffel ohne Lieferanten (Verkauf) hat.
        [Fact]
        public void MaterialpositionErhaeltStaffelDesKatalogLieferanten()
        {
            // Variant 62 has one discount row with LieferantID NULL, and supplier 620 lists the
            // variant in its article list but has no discount row of its own.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (62, 1, 'V-62', 'Blech');\n" +
                  "INSERT INTO rabatte (VariantenID, LieferantID, fpAbMenge, fpPL1, eWaWiBereich, eRabattTyp) VALUES (62, NULL, 1, 9, 2, 1);\n" +
                  "INSERT INTO lieferantenartikelstamm (LieferantID, VariantenID, fpPreis) VALUES (620, 62, 7.5);");
            User u = m.Anmelden();
            try
            {
                // Copies the article's discounts onto material position 621 for variant 62.
                global::WaWi.Artikel.Rabatte.RabattCollection.ArtikelRabatteZuMaterialPositionKopieren(62, "Blech", 621, 0);
                // Exactly one discount row must exist for supplier 620 on material position 621,
                // so a tier is created for that supplier even though the article's only existing
                // tier has no supplier.
                Assert.Equal("1", u.Datenbankverbindung.gettext("SELECT COUNT(*) FROM rabatte WHERE VariantenID=62 AND LieferantID=620 AND MatEigenleistungID=621"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
        // Lieferantenkatalog: ein geladener Katalogartikel ohne Stammartikel schreibt beim Speichern in seine
        // Rabatte keine Variante (NULL, nicht -1).
        [Fact]
        public void KatalogartikelOhneStammartikelSpeichertRabatteOhneVariante()
        {
            // Supplier 630's catalog article has no VariantenID, and its discount row also stores
            // VariantenID NULL.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (630, 70630, 'Lief GmbH', 2);\n" +
                  "INSERT INTO lieferantenartikelstamm (LieferantenArtikelstammID, LieferantID, VariantenID, fpPreis, EKFaktorID, WaehrungID, aBestellnummer, fpLieferzeitWE) VALUES (630, 630, NULL, 5, 1, 1, 'B-630', 14);\n" +
                  "INSERT INTO rabatte (LieferantenartikelID, LieferantID, VariantenID, fpAbMenge, fpPL1, eWaWiBereich, eRabattTyp) VALUES (630, 630, NULL, 1, 4, 1, 1);");
            User u = m.Anmelden();
            try
            {
                // Loads the catalog article by ID; QueryEditmode followed by Save without changes
                // rewrites the record and its discounts.
                var katalogartikel = new global::WaWi.Artikel.Lieferantenkatalog.Lieferantenkatalog(630);
                katalogartikel.QueryEditmode();
                katalogartikel.Save();
                // After saving, no discount row of the catalog article may carry a non-NULL
                // VariantenID.
                Assert.Equal("0", u.Datenbankverbindung.gettext("SELECT COUNT(*) FROM rabatte WHERE LieferantenartikelID=630 AND VariantenID IS NOT NULL"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // St_ckliste.cs: ändert man an einer geladenen Stückliste die Menge einer Position mit 2,5 % Rabatt, bleibt der
        // Rabatt 2,5 % (nicht auf ganze Prozent abgeschnitten) und wird so wieder gespeichert.
        [Fact]
        public void StuecklistenpositionBehaeltIhrenRabattBeimAendernDerMenge()
        {
            // InsertValues_ID inserts a row and its return value is used as the new row's ID, here
            // chaining the base article into the variant.
            int basis = m.Prüfung.InsertValues_ID("basisartikel", new Parameter("EKFaktorID", 1), new Parameter("VkEinheitID", 32), new Parameter("PPSEinheitID", 32));
            int artikel = m.Prüfung.InsertValues_ID("varianten", new Parameter("BasisArtikelID", basis), new Parameter("aAddon", ""), new Parameter("aArtikelNummer", "RB-48"), new Parameter("aBez", "Winkel"));
            User u = m.Anmelden();
            try
            {
                // The parts list gets one direct-article position for the freshly inserted
                // variant.
                var liste = new global::WaWi.Stückliste.Stückliste(u.Datenbankverbindung) { SL_Bezeichnung = "Rahmen" };
                var pos = new global::WaWi.Stückliste.StücklistenPosition(liste) { Art = WindowsControlLibrary.Belege.PositionsTyp.Direktartikel, Position = 1, ArtikelID = artikel };
                // Fills these price and quantity columns in the list's DataTable with zero, and
                // fpEPMenge with one, before saving.
                foreach (string spalte in new[] { "fpEinzelpreis", "fpEinzelpreisRabattiert", "fpGesamtpreis", "fpEK" })
                    liste.DataTable[spalte] = 0m;
                liste.DataTable["fpEPMenge"] = 1m;
                pos.Menge = 4m;
                // A fractional discount of 2.5 is used, so any rounding or truncation to whole
                // percent would show up as 2.
                pos.Rabatt = 2.5m;
                liste.Save();
                liste.LeaveEditmode();

                var geladen = new global::WaWi.Stückliste.Stückliste(u.Datenbankverbindung, liste.SL_ID);
                geladen.Edit();
                // First() moves to the first position so that Current refers to it before its
                // quantity changes.
                geladen.DataTable.First();
                geladen.Current.Menge = 5m;
                geladen.Save();
                geladen.LeaveEditmode();
                // The stored row must show the new quantity 5 alongside the unchanged discount
                // 2.500000.
                Assert.Equal("5.000000 2.500000", u.Datenbankverbindung.gettext("SELECT CONCAT(fpMenge, ' ', fpRabatt) FROM stklst_positionen WHERE StuecklistenID=?", new Parameter("id", liste.SL_ID)));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // FBToolkit.cs: eine Fahrt, die eine gespeicherte Fahrt desselben Fahrzeugs ganz umschließt, wird nicht
        // gespeichert; die gespeicherte Fahrt selbst lässt sich mit unveränderten Zeiten wieder speichern.
        [Fact]
        public void UmschliessendeFahrtWirdAbgewiesenDieEigeneFahrtNicht()
        {
            User u = m.Anmelden();
            try
            {
                // The vehicle and its holder address are saved first, so the trips below can
                // reference its ID.
                var fahrzeug = new Logistik.Fuhrpark.Fahrzeug(u) { Fahrzeugnr = "48", Marke = "VW", Typ = "Caddy", Kennzeichen = "K-FB 48", HalterName = "Fuhrpark GmbH" };
                fahrzeug.AnschriftHalter.Straße = "Ring 1";
                fahrzeug.AnschriftHalter.Plz = "50667";
                fahrzeug.AnschriftHalter.Ort = "Köln";
                fahrzeug.Save();
                // Local helper that creates and saves a trip of this vehicle on a single day from
                // hour von to hour bis, over a fixed route of 40.
                Logistik.Fahrtenbücher.Fahrtenbuch Fahrt(int von, int bis)
                {
                    var f = new Logistik.Fahrtenbücher.Fahrtenbuch(u) { Fahrzeugid = fahrzeug.ID, Abfahrt = new DateTime(2026, 6, 3, von, 0, 0), Ankunft = new DateTime(2026, 6, 3, bis, 0, 0), Entfernung = 40m };
                    f.AnschriftVon.Plz = "50667";
                    f.AnschriftVon.Ort = "Köln";
                    f.AnschriftNach.Plz = "53111";
                    f.AnschriftNach.Ort = "Bonn";
                    f.Save();
                    return f;
                }
                var erste = Fahrt(9, 10);
                Assert.True(erste.ID > 0);
                // The 8-to-11 trip fully encloses the saved 9-to-10 trip; its Save does not throw,
                // yet the count below stays at one, so the trip was not stored.
                Fahrt(8, 11);
                Assert.Equal("1", u.Datenbankverbindung.gettext("SELECT COUNT(*) FROM fahrtenbuch WHERE FahrzeugID=?", new Parameter("id", fahrzeug.ID)));

                // Reloading the stored trip and saving it with unchanged times must not be
                // rejected as overlapping itself; the changed remark proves the save went through.
                var geladen = new Logistik.Fahrtenbücher.Fahrtenbuch(u, erste.ID);
                geladen.QueryEditmode();
                geladen.Bemerkungen = "Kunde besucht";
                geladen.Save();
                geladen.LeaveEditmode();
                Assert.Equal("Kunde besucht", u.Datenbankverbindung.gettext("SELECT aBemerkungen FROM fahrtenbuch WHERE FahrtenbuchID=?", new Parameter("id", erste.ID)));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // IntraMeldPos.cs, IntraXML.cs: liegt der Lieferant einer schon übernommenen Belegzeile inzwischen in Österreich,
        // übernimmt das erneute Aktualisieren der Meldung das neue Land in die gespeicherte Position; die INSTAT/XML-Datei mit der
        // Warenbezeichnung "Schrauben & Muttern" ist wohlgeformt und nennt Bezeichnung und Land.
        [Fact]
        public void IntrastatAktualisierenUebernimmtNeuesLandUndSchreibtGueltigesXml()
        {
            // Fills a tax number into the tenant record only where none is set yet.
            m.Sql("UPDATE mandant SET aSteuerNr='123/456/78901' WHERE IFNULL(aSteuerNr, '')='';");
            // The supplier address starts in the country whose Intrastat code is BE; it is
            // switched to AT later.
            int anschrift = m.Prüfung.InsertValues_ID("anschrift", new Parameter("LandID", Convert.ToInt32(m.Prüfung.getScalar("SELECT LandID FROM land WHERE aIntrastatKrzZeichen='BE'"))));
            int beleg = m.Prüfung.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)WindowsControlLibrary.Belege.BelegTyp.Wareneingang),
                new Parameter("dateAusgang", new DateTime(2026, 6, 10)), new Parameter("AnschriftID", anschrift));
            // The description contains an ampersand, which the XML output must escape.
            int bestellpos = m.Prüfung.InsertValues_ID("bestellungartikelpositionen", new Parameter("BestellungID", beleg), new Parameter("aBez1", "Schrauben & Muttern"), new Parameter("fpMenge", 30m));
            int position = m.Prüfung.InsertValues_ID("einkaufartikelpositionen", new Parameter("BelegID", beleg), new Parameter("BestellungArtikelPositionenID", bestellpos),
                new Parameter("fpMenge", 30m), new Parameter("fpEinzelpreis", 2m));
            User u = m.Anmelden();
            try
            {
                var meldung = new Logistik.Intrastat.Intrastat("Meldung Juni", new ZephirDate(new DateTime(2026, 6, 1)), new ZephirDate(new DateTime(2026, 6, 30)));
                // Aktualisieren gathers receipt lines within the reporting period; Assert.Single
                // checks that exactly one position results and that its key is the inserted
                // einkaufartikelpositionen ID.
                meldung.Aktualisieren();
                Assert.Equal(position, Assert.Single(meldung.MeldungPositionsListe).Positionsschlüssel);
                meldung.GetSavedPositions(true);

                // Moves the supplier's address to AT after the line was already taken over.
                m.Sql($"UPDATE anschrift SET LandID=(SELECT LandID FROM land WHERE aIntrastatKrzZeichen='AT') WHERE AnschriftID={anschrift};");
                meldung.Aktualisieren();
                // Refreshing again must still yield a single position, now carrying the new
                // country; GeschaeftsArt is set on it before saving.
                Assert.Single(meldung.MeldungPositionsListe).GeschaeftsArt = 11;
                meldung.GetSavedPositions(true);
                meldung.Save();
                meldung.LeaveEditmode();
                // The stored position's country has to resolve to AT.
                Assert.Equal("AT", u.Datenbankverbindung.gettext("SELECT l.aIntrastatKrzZeichen FROM intrastatmeldungspositionen i JOIN land l ON l.LandID=i.VersendungsBestimmungsLandID WHERE i.IntraMeldungsID=?", new Parameter("id", meldung.ID)));

                // Reloads the report by ID and sets an empty position list and both direction
                // flags before GetSavedPositions reads the stored positions.
                var geladen = new Logistik.Intrastat.Intrastat(meldung.ID) { MeldungPositionsListe = new System.Collections.Generic.List<Logistik.Intrastat.IntraMeldPos>(), EnthältEingänge = true, EnthältVersendungen = true };
                geladen.GetSavedPositions(false);
                var doc = new System.Xml.XmlDocument();
                // LoadXml throws on malformed XML, so this line fails if the ampersand is not
                // escaped; InnerText below unescapes it back to the original description.
                doc.LoadXml(new Logistik.Intrastat.IntraXML(geladen, "XGTEST0048", true).xml);
                Assert.Equal("Schrauben & Muttern", doc.SelectSingleNode("//Item/goodsDescription").InnerText);
                // The destination country element must carry the updated country code.
                Assert.Equal("AT", doc.SelectSingleNode("//Item/MSConsDestCode").InnerText);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
