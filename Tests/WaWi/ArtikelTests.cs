/*
 * Integration tests for the article side of the merchandise-management code, run against a real
 * tenant database that all tests of this class share. Each test follows the same pattern. It
 * inserts rows with fixed IDs through raw SQL, logs in, drives the domain classes, and checks the
 * result through the reloaded objects or by querying the tables through the fixture's Prüfung
 * object. The domain classes covered are articles and variants, price rules, calculation schemes,
 * bills of materials, XML import and export, follow-up articles, containers and catalogs. Every
 * test logs out in a finally block, so a failed assertion still ends the session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DatabaseLibrary;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Artikelsuche;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Artikel.Artikelstamm.ImportExportXML;
using WaWi.Artikel.Gebindeverwaltung;
using WaWi.Artikel.GlobaleOptionen;
using WaWi.Artikel.Kalkulation;
using WaWi.Artikel.Kundenkatalog;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Artikel.Optionen;
using WaWi.Artikel.Rabatte;
using WaWi.Artikel.Staffeldefinitionen;
using WaWi.Berichtsgenerator;
using WaWi.Geschäftspartner;
using WaWi.Stückliste;
using FiBuModul.Base;
using Stammdaten.Rohstoffpreise;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Artikel der Warenwirtschaft hinter der Anmeldung; eigener Mandant je Testklasse.
    public class ArtikelTests : IClassFixture<WaWiMandant>
    {
        /// <summary>
        /// The shared fixture. xUnit hands the same WaWiMandant to every instance of this class, so
        /// rows inserted by one test stay in the database for the tests that run after it.
        /// </summary>
        private readonly WaWiMandant m;

        /// <summary>
        /// xUnit builds a new instance of this class for every test, so this constructor and its
        /// ALTER TABLE statements run again before each test method.
        /// </summary>
        public ArtikelTests(WaWiMandant f)
        {
            // The counters are raised on basisartikel, varianten and einkauffaktor because those
            // are the tables whose rows the tests insert with explicit small IDs and that the code
            // under test also fills.
            m = f;
            // Artikel, die der Code anlegt, bekommen IDs oberhalb der festen IDs der Testdaten
            m.Sql("ALTER TABLE basisartikel AUTO_INCREMENT=100000; ALTER TABLE varianten AUTO_INCREMENT=100000; ALTER TABLE einkauffaktor AUTO_INCREMENT=100000;");
        }

        // ein neuer Artikel entsteht aus den Artikel-Voreinstellungen (Satz 1) und erhält über die Option "Farbe"
        // zwei Varianten (Nummer des Artikels mit dem Kürzel des Optionswerts); er wird gespeichert, geladen, gesperrt,
        // kopiert und gelöscht.
        [Fact]
        public void ArtikelMitVariantenAnlegenSperrenKopierenLoeschen()
        {
            // Anmelden returns the logged-in user whose session the domain objects below work
            // with. The matching LogoutEx(true) in the finally block runs even when an assertion
            // throws.
            User u = m.Anmelden();
            try
            {
                // The option and both values are saved first so they have IDs before the article
                // refers to them. The AddOn texts RT and BL are what later appear as suffixes of
                // the variant numbers.
                var farbe = new GlobaleOption(u) { Bezeichnung = "Farbe" };
                farbe.Save();
                var rot = new GlobalerWert(u, farbe) { Bezeichnung = "rot", AddOn = "RT" };
                rot.Save();
                var blau = new GlobalerWert(u, farbe) { Bezeichnung = "blau", AddOn = "BL" };
                blau.Save();

                // A new Basisartikel already has an ID at construction. The assertion makes sure
                // it is not ID 1, the presets record it is built from.
                var ba = new Basisartikel(u);
                Assert.NotEqual(1, ba.ID);
                ba.DefaultVariante.Bezeichnung = "Schraube";
                ba.Matchcode = "SCHR";
                // This links the global option to the article by the two IDs. OptionenLaden then
                // re-reads the article's options so the new link is part of ba before values and
                // variants are attached.
                var option = new ArtikelOption2(u, farbe.ID, ba.ID);
                ba.OptionenLaden();
                // The two value objects are not kept in variables. They are reached through
                // option.OptionsWerte in creation order: index 0 is rot, index 1 is blau.
                new ArtikelOptionsWert2(u, option, rot);
                new ArtikelOptionsWert2(u, option, blau);
                // Each new Variante(ba, false) adds one variant to the article, and SetOption(0,
                // …) assigns the value for the article's only option slot. Creating rot before
                // blau is what puts the RT variant before the BL one in VariantenID order.
                new Variante(ba, false).SetOption(0, (ArtikelOptionsWert2)option.OptionsWerte[0]);
                new Variante(ba, false).SetOption(0, (ArtikelOptionsWert2)option.OptionsWerte[1]);
                ba.Save();
                ba.LeaveEditmode();
                // The number is assigned during Save. For a number such as N, the query below must
                // return N, N-RT and N-BL: the default variant first, then the two option variants
                // in creation order.
                string nr = ba.DefaultVariante.Artikelnummer;
                Assert.False(string.IsNullOrEmpty(nr));
                // The variant numbers are read from the table rather than from the object, so the
                // check covers what Save wrote.
                var nummern = m.Prüfung.getSingleColumn("SELECT aArtikelNummer FROM varianten WHERE BasisArtikelID=? ORDER BY VariantenID", new Parameter("id", ba.ID));
                Assert.Equal(new[] { nr, nr + "-RT", nr + "-BL" }, nummern.Cast<object>().Select(o => o.ToString()).ToArray());

                // The ID constructor reloads the article from the database. Bezeichnung, Matchcode
                // and the option's GlobaleOptionID are compared with what was saved above.
                var geladen = new Basisartikel(u, ba.ID);
                Assert.Equal("Schraube", geladen.DefaultVariante.Bezeichnung);
                Assert.Equal("SCHR", geladen.Matchcode);
                Assert.Equal(farbe.ID, geladen.Optionen.Values[0].GlobaleOptionID);
                // A loaded article must go through QueryEditmode before it is changed; Save
                // followed by LeaveEditmode completes the edit, as for the new article.
                geladen.QueryEditmode();
                geladen.ArtikelSperreVK = true;
                geladen.Save();
                geladen.LeaveEditmode();
                // The lock flag is checked on a third, freshly loaded instance, so it is known to
                // have reached the database.
                Assert.True(new Basisartikel(u, ba.ID).ArtikelSperreVK);

                // The copy constructor takes the loaded article with two false flags. After Save
                // the copy keeps the description and its single option but gets a number of its
                // own.
                var kopie = new Basisartikel(geladen, false, false);
                kopie.Save();
                kopie.LeaveEditmode();
                var kopieGeladen = new Basisartikel(u, kopie.ID);
                Assert.Equal("Schraube", kopieGeladen.DefaultVariante.Bezeichnung);
                Assert.NotEqual(nr, kopieGeladen.DefaultVariante.Artikelnummer);
                Assert.Single(kopieGeladen.Optionen);
                // Delete is static and works by ID. The three COUNT queries then confirm that the
                // copy's rows are gone from basisartikel, varianten and artikeloption.
                Basisartikel.Delete(kopie.ID);
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM basisartikel WHERE BasisArtikelID=?", new Parameter("id", kopie.ID))));
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM varianten WHERE BasisArtikelID=?", new Parameter("id", kopie.ID))));
                // die Optionseinträge der Kopie gehen mit ihr
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM artikeloption WHERE BasisArtikelID=?", new Parameter("id", kopie.ID))));
                // Article 1 holds the article presets, and deleting it is rejected with an
                // ApplicationException.
                Assert.Throws<ApplicationException>(() => Basisartikel.Delete(1));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein Artikel mit Bestand (5 Stück auf dem Standardplatz) lässt sich nicht löschen; Artikel und Bestand bleiben.
        [Fact]
        public void ArtikelMitBestandWirdNichtGeloescht()
        {
            // Article 35 is inserted directly, with one default variant and one storage object of
            // 5 units on storage place 1.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID) VALUES (35, 1, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer) VALUES (35, 35, '', 'LB-35');\n" +
                  "INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge) VALUES (35, 1, 5);");
            User u = m.Anmelden();
            try
            {
                // Deleting an article that still has stock throws.
                Assert.Throws<ApplicationException>(() => Basisartikel.Delete(35));
                // The CONCAT packs three facts into one string: 1 basisartikel row left, 1 joined
                // storage row, and a quantity sum of 5, printed with the column's six decimal
                // places as 5.000000.
                Assert.Equal("1 1 5.000000", m.Prüfung.gettext("SELECT CONCAT((SELECT COUNT(*) FROM basisartikel WHERE BasisArtikelID=35), ' ', COUNT(*), ' ', SUM(l.fpMenge)) FROM varianten v JOIN lagereinzelobjekte l USING (VariantenID) WHERE v.VariantenID=35"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Artikelsuche findet nach Bezeichnung je Basisartikel die Standardvariante (ohne Varianten-Lizenz
        // nur deren Felder), ohne archivierte Artikel; Artikel 1 erscheint als "Artikel Voreinstellungen".
        [Fact]
        public void ArtikelsucheFindetStandardvarianteOhneArchiv()
        {
            // Article 20 has a default variant M-20 and a second variant 23 (addon VA) with the
            // same text. Article 21 is archived (bArchiv 1), and article 22 is an unrelated active
            // article.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, bArchiv) VALUES (20, 1, 32, 0), (21, 1, 32, 1), (22, 1, 32, 0);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES " +
                  "(20, 20, '', 'M-20', 'Mutter M6'), (23, 20, 'VA', 'M-20-VA', 'Mutter M6'), (21, 21, '', 'M-21', 'Mutter M8'), (22, 22, '', 'S-22', 'Scheibe');");
            User u = m.Anmelden();
            try
            {
                // ArtikelSuche only builds SQL. The requested result columns decide which columns
                // the query returns, and the test wraps it as the derived table x so it can pick
                // and concatenate columns itself.
                var suche = new ArtikelSuche(ResultColumns.BasisArtikelID, ResultColumns.Artikelnummer, ResultColumns.Bezeichnung1)
                { Suchtext = "Mutter*", ArtikelSuchfelder = ArtikelSuchfelder.Bezeichnung };
                var treffer = u.Datenbankverbindung.getSingleColumn("SELECT CONCAT(aArtikelnummer, ':', aBez) FROM (" + suche.GetQueryString(false, false, false) + ") x");
                // Only M-20 is found. Variant 23 is not the default variant of article 20, and
                // M-21 belongs to the archived article 21, so neither is listed.
                Assert.Equal(new[] { "M-20:Mutter M6" }, treffer.Cast<object>().Select(o => o.ToString()).ToArray());

                // With * every non-archived article matches. Ordering by BasisArtikelID puts the
                // presets article 1 first, and its description reads "Artikel Voreinstellungen".
                suche.Suchtext = "*";
                var alle = u.Datenbankverbindung.getSingleColumn("SELECT aBez FROM (" + suche.GetQueryString(false, false, false) + ") x ORDER BY BasisArtikelID");
                Assert.Equal("Artikel Voreinstellungen", alle[0].ToString());
                Assert.Contains("Scheibe", alle.Cast<object>().Select(o => o.ToString()));
                Assert.DoesNotContain("Mutter M8", alle.Cast<object>().Select(o => o.ToString()));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Regel Staffelpreis: der Einkaufspreis für eine Menge ist der günstigste gültige Festpreis der Staffeln,
        // deren Ab-Menge erreicht ist; abgelaufene Staffeln zählen nicht, unter Menge 1 gilt keine Staffel ab 1 (EKP).
        [Fact]
        public void EinkaufspreisWaehltDieErreichteStaffel()
        {
            // Variant 30 has fpEKPManuell 12 and four tier rows of the same kind. From quantity 1
            // the price is 10, from 10 it is 8, from 100 it is 6, and from 20 it is 5 but that row
            // expired on its dateBis.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID) VALUES (30, 1, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, fpEKPManuell) VALUES (30, 30, '', 'ST-30', 12);\n" +
                  "INSERT INTO rabatte (VariantenID, eWaWiBereich, eRabattTyp, fpAbMenge, fpPL1, dateBis) VALUES " +
                  "(30, 1, 4, 1, 10, NULL), (30, 1, 4, 10, 8, NULL), (30, 1, 4, 100, 6, NULL), (30, 1, 4, 20, 5, '2020-01-01');");
            User u = m.Anmelden();
            try
            {
                Variante v = Variante.Load(30);
                // Quantity 5 reaches only the tier from 1, so the price is 10.
                Assert.Equal(10m, v.GetEinkaufspreisFürMenge(5).Wert);
                // Quantity 50 reaches the tiers from 1 and 10; the row from 20 at 5 would be
                // cheaper but has expired, so the lowest valid price is 8.
                Assert.Equal(8m, v.GetEinkaufspreisFürMenge(50).Wert);
                Assert.Equal(6m, v.GetEinkaufspreisFürMenge(100).Wert);
                // Quantity 0.5 reaches no tier, so the method falls back to the variant's EKP.
                Assert.Equal(v.EKP, v.GetEinkaufspreisFürMenge(0.5m).Wert);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Mehrfachkalkulation: über einen Benutzerbericht auf Varianten und Basisartikel rechnet die Vorschau den
        // Einkaufspreis je Artikel nach dessen EKP-Schema (hier manuell bzw. letzter EKP) um 10 % auf.
        [Fact]
        public void MehrfachkalkulationSchlaegtDenEinkaufspreisAuf()
        {
            // Article 95 has manual EKP 20 and last EKP 99, while article 96 has manual EKP 99 and
            // last EKP 5. The decoy 99s show which field each article's eEKPSchema picks.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, eEKPSchema) VALUES (95, 1, 32, 3), (96, 1, 32, 0);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez, fpEKPManuell, fpLetzterEKP) VALUES (95, 95, '', 'MK-95', 'Draht', 20, 99), (96, 96, '', 'MK-96', 'Blech', 99, 5);\n" +
                  // Tabellen und Felder aus dem Katalog des Berichtsgenerators (024_Berichtsgenerator.sql)
                  "SET @var = (SELECT TabelleID FROM tabelle WHERE aTabellenName='varianten'), @ba = (SELECT TabelleID FROM tabelle WHERE aTabellenName='basisartikel');\n" +
                  "SET @basisartikel = (SELECT DatenbankfeldID FROM datenbankfelder WHERE TabelleID=@var AND aFeld='BasisArtikelID');\n" +
                  "INSERT INTO benutzerreport (BenutzerReportID, aBezeichnung, ModulID) VALUES (9, 'Kalkulation', 10);\n" +
                  "INSERT INTO tablejoin (TableJoinID, BenutzerReportID, TabelleID, aAlias, eJoinType, JoinTableID, JoinColumnID) VALUES (91, 9, @var, 'var', 0, NULL, NULL), (92, 9, @ba, 'ba', 1, 91, @basisartikel);");
            User u = m.Anmelden();
            try
            {
                // die Kalkulationsarten lesen beim ersten Zugriff die Mandantenwährung: erst nach der Anmeldung berühren
                Mehrfachkalkulation Aufschlag() => new Mehrfachkalkulation(new BenutzerReport(9)) { EkpKalkulationsArt = EkpKalkulationsArt.ProzentAufschlagen, EkpKalkulationsWert = 10 };
                // Only IDs 95 and 96 are kept, because the report covers every variant in the
                // shared database, including those from other tests.
                var vorschau = Aufschlag().GetVorschauListeVK(new BenutzerReport(9)).Where(e => e.ArtikelID == 95 || e.ArtikelID == 96).OrderBy(e => e.ArtikelID);
                // With 10 percent: article 95 uses its manual EKP, 20 becomes 22; article 96 uses
                // its last EKP, 5 becomes 5.5. The format 0.## with the invariant culture drops
                // trailing zeros and uses a dot.
                Assert.Equal(new[] { "95:20:22", "96:5:5.5" }, vorschau.Select(e => e.ArtikelID + ":" + (e.OldEkp + 0m).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)
                    + ":" + (e.NewEkp + 0m).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Kundenkonditionen: ein Kundenpreis ab Menge 10 wird gespeichert, derselbe noch einmal abgewiesen; geladen
        // gilt er erst ab seiner Menge und nimmt den Preis der Preisliste des Kunden (hier Preisliste 2).
        [Fact]
        public void KundenpreisNachPreislisteDesKunden()
        {
            // Customer 81 is stored with Preisliste 1. Article 82 starts with no price rules at
            // all.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp, Preisliste) VALUES (81, 10081, 'Kunde Lang', 1, 1);\n" +
                  "INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID) VALUES (82, 1, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (82, 82, '', 'RO-82', 'Rohr');");
            User u = m.Anmelden();
            try
            {
                Variante rohr = Variante.Load(82);
                // This collection holds the sales prices of article 82 for customer 81. A new
                // Rabatt built on it belongs to that article and customer.
                var kundenpreise = RabattCollection.VerkaufArtikelKundenpreise(rohr, new Kunde(81));
                var preis = new Rabatt(kundenpreise) { RabattTyp = RabattTyp.FestpreisAbMenge, Menge = 10 };
                // Index 0 gets 9 and index 1 gets 8. The customer's Preisliste value of 1 selects
                // index 1, so the expected price below is 8.
                preis.Preisliste[0] = 9;
                preis.Preisliste[1] = 8;
                preis.Save();
                // A second rule of the same type from the same quantity 10 is refused on Save with
                // ZephirIllegalOperationException.
                Assert.Throws<DatabaseLibrary.Base.ZephirIllegalOperationException>(() => new Rabatt(kundenpreise) { RabattTyp = RabattTyp.FestpreisAbMenge, Menge = 10 }.Save());

                // The overload with a quantity returns the rules that apply to that quantity. At
                // 10 the saved rule applies and yields 8.
                Assert.Equal(8m, RabattCollection.VerkaufArtikelKundenpreise(rohr, 10m).Rabatte.Single().Wert);
                // At quantity 5 the from-quantity of 10 is not reached, so no rule is returned.
                Assert.Empty(RabattCollection.VerkaufArtikelKundenpreise(rohr, 5m).Rabatte);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Staffeldefinitionen: eine neue Staffeldefinition erhält eine laufende Nummer und wird mit zwei Staffeln
        // gespeichert und nach ihrer Nummer geladen.
        [Fact]
        public void StaffeldefinitionMitStaffelnGespeichertUndGeladen()
        {
            User u = m.Anmelden();
            try
            {
                // The running number is assigned when the object is constructed, before any Save,
                // and a new definition has no entries.
                var definition = new Staffeldefinition { Bezeichnung = "Mengenstaffel" };
                Assert.False(string.IsNullOrEmpty(definition.Nummer));
                Assert.Empty(definition.Cast<StaffeldefinitionenEintrag>());
                foreach (var (menge, preis) in new[] { (10m, 9m), (100m, 7.5m) })
                {
                    // Creating an entry with the definition adds it to that definition, which is
                    // why the object is not kept. Every price list of the entry gets the same
                    // price, 9 at quantity 10 and 7.5 at quantity 100.
                    var staffel = new StaffeldefinitionenEintrag(definition) { Menge = menge };
                    for (int i = 0; i < staffel.Preislisten.Length; i++)
                        staffel.Preislisten[i] = preis;
                }
                // The definition is saved together with its two entries, then leaves edit mode.
                definition.Save();
                definition.LeaveEditmode();

                // The definition is loaded back by its number. Its entries are sorted by quantity
                // because load order is not asserted, and each is formatted as quantity:first
                // price list.
                Staffeldefinition geladen = Staffeldefinition.LadenFromMatchcode(u, definition.Nummer);
                Assert.Equal("Mengenstaffel", geladen.Bezeichnung);
                Assert.Equal(new[] { "10:9", "100:7.5" }, geladen.Cast<StaffeldefinitionenEintrag>().OrderBy(e => e.Menge)
                    .Select(e => (e.Menge + 0m).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + ":" + e.Preislisten[0].ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Regel Einheitenumrechnung: ein gespeichertes Kalkulationsschema (Aufschlag auf den Selbstkostenpreis
        // je Preisliste) rechnet den Einkaufspreis einer Einkaufseinheit von 10 Stück erst auf ein Stück um.
        [Fact]
        public void KalkulationsschemaRechnetAufschlagAufDieLagereinheit()
        {
            // Purchase factor 40 maps 1 purchase unit to 10 stock units (bFaktorVkZuEk 0). Factor
            // 41 has the factor 4 with bFaktorVkZuEk 1, so the relation goes the other way.
            m.Sql("INSERT INTO einkauffaktor (EKFaktorID, fpEKMenge, fpFaktorEkZuVk, bFaktorVkZuEk, EkEinheitID) VALUES (40, 1, 10, 0, 32), (41, 1, 4, 1, 32);\n" +
                  "INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID) VALUES (40, 40, 32), (41, 41, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer) VALUES (40, 40, '', 'K-40'), (41, 41, '', 'K-41');");
            User u = m.Anmelden();
            try
            {
                // A new Kalkulationsschema built on the collection belongs to it, and saving the
                // collection writes the scheme. Werte[0] and Werte[1] are the mark-ups in percent
                // for price lists 1 and 2.
                var schemen = new KalkulationsschemenCollection();
                var neu = new Kalkulationsschema(schemen) { Bezeichnung = "Handel", KalkulationsArt = KalkulationsArt.AufschlagAufEP };
                neu.Werte[0] = 50;
                neu.Werte[1] = 20;
                schemen.Save();

                // A fresh collection reads the saved schemes from the database. Assert.Same
                // compares by identity, so the loaded KalkulationsArt must be the same shared
                // instance as the static one.
                Kalkulationsschema schema = new KalkulationsschemenCollection().GetByName("Handel");
                Assert.Same(KalkulationsArt.AufschlagAufEP, schema.KalkulationsArt);
                Basisartikel ba = Variante.Load(40).BasisArtikel;
                // Article 40 gives 3 purchase units × 10 = 30 stock units.
                Assert.Equal(30m, ba.EkEinheitZuVkEinheit(3));
                // The arguments are the two mark-ups, a purchase price of 10 for one purchase
                // unit, and a six-element array. Per stock unit that is 10 / 10 = 1, which the
                // scheme then marks up.
                decimal[] vk = schema.KalkulationsArt.Anwenden(ba, new[] { schema.Werte[0], schema.Werte[1] }, 10m, new decimal[6], SelbstkostenpreisQuelle.Einkaufspreis);
                // 50 und 20 % Aufschlag auf 1 je Lagereinheit, mit den 19 % der Steuerschlüssel der FiBu-Einrichtung
                Assert.Equal(new[] { 1.79m, 1.43m }, vk);
                // umgekehrter Bezug: 4 Lagereinheiten ergeben eine Einkaufseinheit
                Assert.Equal(0.75m, Variante.Load(41).BasisArtikel.EkEinheitZuVkEinheit(3));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // zwei Stücklisten werden gespeichert und geladen; die Auflösung in Stammartikel multipliziert die Mengen
        // einer enthaltenen Stückliste mit ihrer Positionsmenge und nennt den Positionspfad.
        [Fact]
        public void StuecklisteGespeichertGeladenUndAufgeloest()
        {
            // Articles 50 and 51 get a production unit (PPSEinheitID) as well, set to the same
            // unit ID as their sales unit.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (50, 1, 32, 32), (51, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (50, 50, '', 'SR-50', 'Schraube'), (51, 51, '', 'MU-51', 'Mutter');");
            User u = m.Anmelden();
            try
            {
                // Halter has one position: 3 of article 50 at position 1. It is saved first so it
                // has an SL_ID that Gestell can refer to.
                var halter = new Stückliste(u.Datenbankverbindung) { SL_Bezeichnung = "Halter" };
                Position(halter, PositionsTyp.Direktartikel, 1, 50, 3);
                halter.Save();
                halter.LeaveEditmode();

                var gestell = new Stückliste(u.Datenbankverbindung) { SL_Bezeichnung = "Gestell" };
                // A new list's number is assigned at construction and follows the last saved one,
                // so Gestell's is Halter's number plus 1.
                Assert.Equal((long.Parse(halter.SL_Nummer) + 1).ToString(), gestell.SL_Nummer);
                // A position of type Stückliste refers to the contained list by its SL_ID, which
                // is stored in ArtikelID. This one holds 2 Halter at position 1 and 1 of article
                // 51 at position 2.
                Position(gestell, PositionsTyp.Stückliste, 1, halter.SL_ID, 2);
                Position(gestell, PositionsTyp.Direktartikel, 2, 51, 1);
                gestell.Save();
                gestell.LeaveEditmode();

                // The reload by SL_ID must give back the description and exactly the two position
                // rows.
                var geladen = new Stückliste(u.Datenbankverbindung, gestell.SL_ID);
                Assert.Equal("Gestell", geladen.SL_Bezeichnung);
                Assert.Equal(2, geladen.DataTable.RowCount);
                // The resolution expands the contained list. Halter's 3 × article 50 times its
                // quantity 2 in Gestell gives 6, at path "1 / 1" (Gestell position 1, then Halter
                // position 1); article 51 stays at "2" with 1.
                var liste = geladen.ZuStammartikelliste(1, 0, false, true);
                Assert.Equal(new[] { "1 / 1:50:6", "2:51:1" }, liste.Select(a => a.Position + ":" + a.Artikel.ID + ":" + (a.MengeVarVKE + 0m).ToString("0")).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein Artikel wird als DataSet-XML mit Schema und Bild (Base64) exportiert und daraus (seine Nummer trägt
        // inzwischen kein Artikel mehr) als neuer Artikel mit Bezeichnung, Matchcode, VK-Preis und Bild wieder angelegt.
        [Fact]
        public void ArtikelXmlExportUndImport()
        {
            // Article 60 has price list 1 at 12.5, matchcode WINK and one standard image whose
            // blob is the ASCII text used as image data.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID, aMatchCode) VALUES (60, 1, 32, 32, 'WINK');\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aArtikelNummer2, aBez, aBeschr, aBarcode, fpPL1) VALUES (60, 60, '', 'EX-60', '', 'Winkel', '', '', 12.5);\n" +
                  "INSERT INTO basisartikel_bilder (BasisArtikelID, aName, bStandard, BLOBBILD) VALUES (60, 'winkel.png', 1, 'PNG-Bilddaten');");
            // The temporary file takes the export and is deleted in the finally block after
            // logout.
            string datei = Path.GetTempFileName();
            User u = m.Anmelden();
            try
            {
                // The export takes its articles as a SortedList keyed by BasisArtikelID.
                var liste = new SortedList<int, Basisartikel> { { 60, Variante.Load(60).BasisArtikel } };
                new ArtikelExport(liste, false, false, false, true, false, true, false, false).SpeichereXML(datei);
                // The original is renamed after the export, so no article carries EX-60 any more.
                // The import then creates a new article instead of matching the existing one.
                m.Sql("UPDATE varianten SET aArtikelNummer='EX-60-alt' WHERE VariantenID=60;");

                // The file is read back into a plain DataSet, and LadeXML must accept its tables
                // before Importieren runs without a progress dialog and with the NeuVKP price
                // option.
                var ds = new DataSet();
                ds.ReadXml(datei);
                var import = new ArtikelImport(ds);
                Assert.True(import.LadeXML());
                import.Importieren(Daten.ProgressDialogNone.Instanz, 0, (int)ArtikelPreiseImportOptionen.NeuVKP);

                // The imported article is looked up by the exported number. Description, price,
                // matchcode and a BasisArtikelID other than 60 show it is a new record.
                var neu = m.Prüfung.getSingleRow("SELECT v.aBez, v.fpPL1 + 0, b.aMatchCode, b.BasisArtikelID FROM varianten v JOIN basisartikel b ON b.BasisArtikelID=v.BasisArtikelID WHERE v.aArtikelNummer='EX-60'");
                Assert.Equal("Winkel", neu[0].ToString());
                Assert.Equal(12.5m, Convert.ToDecimal(neu[1]));
                Assert.Equal("WINK", neu[2].ToString());
                Assert.NotEqual(60, Convert.ToInt32(neu[3]));
                // The image blob of the new article must equal the original bytes after its trip
                // through Base64 in the XML.
                Assert.Equal("PNG-Bilddaten", Encoding.ASCII.GetString((byte[])m.Prüfung.getScalar("SELECT BLOBBILD FROM basisartikel_bilder WHERE BasisArtikelID=?", new Parameter("id", neu[3]))));
            }
            finally
            {
                u.LogoutEx(true);
                File.Delete(datei);
            }
        }

        // Rabatte.cs: die Währung einer Staffel geht über die Tabelle des XML-Exports als Kürzel und kommt beim
        // Lesen als dieselbe Währung zurück.
        [Fact]
        public void StaffelpreisBehaeltImXmlSeineWaehrung()
        {
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (4702, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (4702, 4702, '', 'ST-4702', 'Dübel');\n" +
                  "INSERT INTO rabatte (VariantenID, eWaWiBereich, eRabattTyp, fpAbMenge, fpPL1, WaehrungID) SELECT 4702, 0, 4, 10, 2, WaehrungID FROM mandant;");
            User u = m.Anmelden();
            try
            {
                int währung = Convert.ToInt32(m.Prüfung.getScalar("SELECT WaehrungID FROM mandant"));
                var ds = new DataSet();
                // AddRabatt writes the single tier rule into a table of the DataSet. Reading row 0
                // of that table back must give the same currency. Because of ?. a missing currency
                // gives null, which fails the comparison.
                RabattXML.AddRabatt(ds, RabattCollection.VerkaufArtikelStaffelpreise(Variante.Load(4702)).Rabatte.Single());
                Assert.Equal(währung, new RabattXML(ds.Tables[RabattXML.TableName], 0).Waehrung?.ID);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Folge-, Alternativartikel und Kupferzuschlag eines Artikels werden gespeichert (ein zweiter Zuschlag desselben
        // Rohstoffs wird abgewiesen) und als Folgeverarbeitung geladen: erst die Zuschläge, dann Folgeartikel (mit deren eigenen Zuschlägen), dann
        // Alternativen; KBS und LBS stehen als Bits im Vorschlagsfeld.
        [Fact]
        public void FolgeverarbeitungGespeichertUndGeladen()
        {
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (70, 1, 32, 32), (71, 1, 32, 32), (72, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (70, 70, '', 'KA-70', 'Kabel'), (71, 71, '', 'TR-71', 'Trommel'), (72, 72, '', 'KA-72', 'Kabel blau');\n" +
                  "INSERT INTO rohstoffpreise (RohstoffpreisID, aBezeichnung, fpWert, fpProKilogramm) VALUES (1, 'Kupfer', 850, 100);");
            User u = m.Anmelden();
            try
            {
                Variante kabel = Variante.Load(70);
                // Both the cable and the drum get a copper surcharge. The drum's is there so it
                // can show up under the drum when the drum appears as a follow-up article.
                new RohstoffZuschlag(kabel) { Rohstoffpreis = Rohstoffpreis.GetByID(1), Gewichtsanteil = 5, Gewichtsmerker = 100 }.Save();
                new RohstoffZuschlag(Variante.Load(71)) { Rohstoffpreis = Rohstoffpreis.GetByID(1), Gewichtsanteil = 1, Gewichtsmerker = 1 }.Save();
                // A second surcharge for the same raw material on the same article is rejected
                // with ApplicationException.
                Assert.Throws<ApplicationException>(() => new RohstoffZuschlag(kabel) { Rohstoffpreis = Rohstoffpreis.GetByID(1), Gewichtsanteil = 2, Gewichtsmerker = 100 }.Save());
                new Alternativartikel(kabel) { FolgeArtikel = Variante.Load(72), Menge = 1, GültigkeitsBereich = WaWiBereich.Verkauf }.Save();
                // The follow-up article has a fixed quantity, the KBS and LBS flags and the
                // always-suggest application. All of these are stored together in the eVorschlagen
                // column.
                new Folgeartikel(kabel) { FolgeArtikel = Variante.Load(71), Menge = 1, GültigkeitsBereich = WaWiBereich.Verkauf, MengeFixiert = true, KBS = true, LBS = true,
                    FolgeartikelAnwendung = FolgeartikelAnwendung.ImmerVorschlagen }.Save();
                // The row is selected by the follow-up type's ID. 13 is the value this combination
                // of application and the two flags is stored as.
                Assert.Equal(13, Convert.ToInt32(m.Prüfung.getScalar("SELECT eVorschlagen FROM folgeartikel WHERE ArtikelID=70 AND eTyp=?", new Parameter("t", FolgeverarbeitungsTyp.FolgeArtikel.ID))));

                // The loaded list is the article's own surcharge first, then the follow-up article
                // 71 with its own surcharge right after it, then the alternative 72.
                var objekte = FolgeverarbeitungsObjekt.GetFolgeverarbeitungsObjekte(Variante.Load(70));
                Assert.Equal(new[] { "RohstoffZuschlag:70", "Folgeartikel:71", "RohstoffZuschlag:71", "Alternativartikel:72" },
                    objekte.Select(o => o.GetType().Name + ":" + (o is RohstoffZuschlag z ? z.ElterArtikel.ID : o is Folgeartikel f ? f.FolgeArtikel.ID : ((Alternativartikel)o).FolgeArtikel.ID)).ToArray());
                var folge = (Folgeartikel)objekte[1];
                Assert.True(folge.KBS && folge.LBS && folge.MengeFixiert);
                Assert.Equal(FolgeartikelAnwendung.ImmerVorschlagen, folge.FolgeartikelAnwendung);
                // The single weight comes from weight share over weight marker: 5 / 100 = 0.05.
                Assert.Equal(0.05m, ((RohstoffZuschlag)objekte[0]).GetEinzelgewicht());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine benutzerdefinierte Satzbeschreibung (Ursprungssatz "$$A" mit Artikelnummer, Kurztext und Einheit,
        // Preissatz "$P" mit Artikelnummer und Bruttopreis in Cent) wird gespeichert, geladen und liest eine Preisdatei:
        // je Artikel ein Datensatz aus beiden Sätzen; Zeilen eines unbekannten Satztyps werden gemeldet.
        [Fact]
        public void BenutzerdefinierteSatzbeschreibungLiestPreisdatei()
        {
            string datei = Path.GetTempFileName();
            // The file has two article/price pairs and a line of type X that no record description
            // knows, written in code page 850.
            File.WriteAllLines(datei, new[] { "A;4711;Schraube M6;Stk", "P;4711;1999", "A;4712;Mutter M6;Stk", "P;4712;250", "X;9999" }, Encoding.GetEncoding(850));
            User u = m.Anmelden();
            try
            {
                var daten = new BenutzerdefinierteDaten(u);
                // Insert_Datei creates the format named Lieferant Meier and returns its ID.
                // Lade_Datei makes it the current format, and the following Insert_Satz calls add
                // their record descriptions to it.
                daten.Lade_Datei(daten.Insert_Datei("Lieferant Meier", ';', false, false, true));
                daten.Insert_Satz("$$A;&A;&K1;&E", false);
                daten.Insert_Satz("$P;&A;&B", false);

                // A second instance reads the format back from the database by name, so the parse
                // below uses only stored data.
                var geladen = new BenutzerdefinierteDaten(u);
                Dateiname format = geladen.Dateinamen.Cast<Dateiname>().Single(d => d.Name == "Lieferant Meier");
                geladen.Lade_Datei(format.ID);
                var sätze = geladen.Sätze.Cast<DatenSatz>().ToList();

                // The norm object is set up from the stored separator and record-type setting.
                // getKürzelList is called before setAllListen, which receives the occurrences and
                // definitions of the stored records plus the price and discount formats.
                var norm = new BenutzerdefinierteNorm { Trennzeichen = format.Trennzeichen, SatztypenVerwenden = format.Satztypen };
                norm.getKürzelList();
                norm.setAllListen(sätze.Select(z => z.Vorkommen).ToArray(), sätze.Select(z => z.Satzdefinition).ToArray(), format.Preisformat, format.Rabattformat);
                // FileName reads and parses the file and must return true.
                Assert.True(norm.FileName(datei));

                // Each A line and the following P line form one article, so 2 articles result. The
                // X line does not count.
                Assert.Equal(2u, norm.AnzahlArtikel);
                Assert.True(norm.SetCurrentIndex(0));
                // The price field 1999 is read in cents, giving 19.99. With only a gross price in
                // the file, the net price comes out the same.
                Assert.Equal(new object[] { "4711", "Schraube M6", "Stk", 19.99m, 19.99m },
                    new object[] { norm.Daten.Artikelnummer, norm.Daten.Kurztext1, norm.Daten.Einheit, norm.Daten.Preis_Brutto, norm.Daten.Preis_Netto });
                Assert.True(norm.SetCurrentIndex(1));
                // The second article's 250 cents become 2.5.
                Assert.Equal(2.5m, norm.Daten.Preis_Brutto);
                // The one X line is the only reported error.
                Assert.Single(norm.Error);
            }
            finally
            {
                u.LogoutEx(true);
                File.Delete(datei);
            }
        }

        // Lieferantenkatalog: ein Katalogartikel eines Lieferanten mit Einkaufspreis wird für einen Stammartikel
        // gespeichert und über den Stammartikel wieder geladen; ein archivierter zählt beim Filter nach aktiven nicht.
        [Fact]
        public void KatalogartikelFuerStammartikelGespeichertUndGeladen()
        {
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (85, 70085, 'Lieferant Meier', 2);\n" +
                  "INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (84, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (84, 84, '', 'SC-84', 'Schelle');");
            User u = m.Anmelden();
            try
            {
                // The active catalog entry has order number M-4711 and a purchase price of 0.35. A
                // second, archived entry for the same supplier and article follows.
                var katalog = new Lieferantenkatalog { Lieferant = new Lieferant(85), Artikel = Variante.Load(84), Bestellnummer = "M-4711", Bezeichnung1 = "Schelle 20 mm", Einkaufspreis = 0.35m };
                katalog.Save();
                katalog.LeaveEditmode();
                var archiviert = new Lieferantenkatalog { Lieferant = new Lieferant(85), Artikel = Variante.Load(84), Bestellnummer = "M-4710", Bezeichnung1 = "Schelle alt", Archiviert = true };
                archiviert.Save();
                archiviert.LeaveEditmode();

                // With CheckState.Unchecked the archived entry is filtered out and exactly one
                // entry remains; without a filter argument both are returned.
                Lieferantenkatalog geladen = Lieferantenkatalog.KatalogartikelFürArtikelLaden(84, System.Windows.Forms.CheckState.Unchecked).Single();
                Assert.Equal(new object[] { "M-4711", "Schelle 20 mm", 0.35m, 85 }, new object[] { geladen.Bestellnummer, geladen.Bezeichnung1, geladen.Einkaufspreis, geladen.LieferantenID });
                Assert.Equal(2, Lieferantenkatalog.KatalogartikelFürArtikelLaden(84).Length);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Kundenkatalog: die Artikelnummer eines Kunden für einen Artikel wird gespeichert, nach Nummer geladen und
        // von der Artikelsuche im Feld Kundenartikel-Nr. gefunden.
        [Fact]
        public void KundenkatalogNummerGespeichertUndGesucht()
        {
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1) VALUES (80, 10080, 'Kunde Huber');\n" +
                  "INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID) VALUES (80, 1, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (80, 80, '', 'BO-80', 'Bolzen');");
            User u = m.Anmelden();
            try
            {
                // The customer number HU-BOLZ-1 is saved for customer 80 and variant 80.
                new Kundenkatalog { KundenID = 80, VariantenID = 80, Nummer = "HU-BOLZ-1", Bezeichnung1 = "Bolzen (Huber)" }.Save();

                // The loader is called with null for the first two arguments and the number, and
                // must find exactly this entry.
                Kundenkatalog geladen = Kundenkatalog.LoadKundenkatalogartikel(null, null, "HU-BOLZ-1", true).Single();
                Assert.Equal(new object[] { 80, 80, "Bolzen (Huber)" }, new object[] { geladen.KundenID, geladen.VariantenID, geladen.Bezeichnung1 });

                // With the search field KundenartikelNr the pattern matches customer numbers and
                // returns the article's own number, BO-80.
                var suche = new ArtikelSuche(ResultColumns.BasisArtikelID, ResultColumns.Artikelnummer) { Suchtext = "HU-BOLZ*", ArtikelSuchfelder = ArtikelSuchfelder.KundenartikelNr };
                var treffer = u.Datenbankverbindung.getSingleColumn("SELECT aArtikelnummer FROM (" + suche.GetQueryString(false, false, false) + ") x");
                Assert.Equal(new[] { "BO-80" }, treffer.Cast<object>().Select(o => o.ToString()).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Gebindedefinition (Palette mit Kapazität) wird gespeichert und geladen; neue Gebinde eines Artikels
        // sind fortlaufend nach seiner Artikelnummer nummeriert und werden mit ihrer Definition und Menge (12,5) gespeichert
        // und geladen; die zugeordnete Definition lässt sich nicht löschen.
        [Fact]
        public void GebindeMitDefinitionNummeriertGespeichertGeladen()
        {
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (90, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (90, 90, '', 'GR-90', 'Granulat');");
            User u = m.Anmelden();
            try
            {
                // Speichern takes the connection explicitly and assigns palette.ID. The definition
                // is then reloaded by that ID through the static loader.
                var palette = new Gebindedefinition { VariantenID = 90, Bezeichnung = "Palette", Kapazität = 40 };
                palette.Speichern(u.Datenbankverbindung);
                var definition = Gebindedefinition.GetGebindedefinition(palette.ID, u.Datenbankverbindung);
                Assert.Equal(new object[] { "Palette", 40m, 90 }, new object[] { definition.Bezeichnung, definition.Kapazität, definition.VariantenID });

                Variante granulat = Variante.Load(90);
                // The container number is assigned at construction, from the article number plus a
                // running counter: the first container of GR-90 is GR-90-1.
                var erstes = new Gebinde(granulat) { Bezeichnung = "Sack 1" };
                Assert.Equal("GR-90-1", erstes.Gebindenummer);
                erstes.Save();
                // The second container is created after the first was saved and so gets -2. It
                // refers to the palette definition and holds 12.5.
                var zweites = new Gebinde(granulat) { Bezeichnung = "Sack 2", Gebindedefinition = definition, Menge = 12.5m };
                Assert.Equal("GR-90-2", zweites.Gebindenummer);
                zweites.Save();

                // The reload by ID brings the definition back as an object, so its capacity 40 can
                // be read through it.
                Gebinde geladen = Gebinde.LadenMitGebindeID(zweites.ID);
                Assert.Equal(new object[] { "GR-90-2", "Sack 2", 90, 40m, 12.5m }, new object[] { geladen.Gebindenummer, geladen.Bezeichnung, geladen.Artikel.ID, geladen.Gebindedefinition.Kapazität, geladen.Menge });
                // The definition is still used by the second container, so deleting it throws
                // ApplicationException.
                Assert.Throws<ApplicationException>(() => definition.Löschen(u.Datenbankverbindung));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Gebinde.cs: ein geladenes Gebinde mit Lagereinzelobjekt, Lagerplatz und Fertigungsauftragsposition behält
        // beim Speichern diese Verweise.
        [Fact]
        public void GebindeBehaeltBeimSpeichernSeinLagereinzelobjekt()
        {
            // Container 4701 refers to storage object 4701, storage place 1 and production order
            // position 4701. These are the three references that must survive a save.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (4701, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (4701, 4701, '', 'GB-4701', 'Kies');\n" +
                  "INSERT INTO lagereinzelobjekte (LagerObjektID, VariantenID, LagerplatzID, fpMenge, aBezeichnung, EKFaktorID) VALUES (4701, 4701, 1, 3, 'Kies', 1);\n" +
                  "INSERT INTO gebinde (GebindeID, VariantenID, LagerEinzelObjektID, LagerPlatzID, FapID, aGebindenummer, aBezeichnung, aBeschreibung) VALUES (4701, 4701, 4701, 1, 4701, 'GB-4701-1', 'Big Bag', '');");
            User u = m.Anmelden();
            try
            {
                // The container is loaded and saved at once without changes.
                Gebinde.LadenMitGebindeID(4701).Save();
                // CONCAT_WS with a space prints the three references, and they must read 4701, 1
                // and 4701 as inserted.
                Assert.Equal("4701 1 4701", u.Datenbankverbindung.gettext("SELECT CONCAT_WS(' ', LagerEinzelObjektID, LagerPlatzID, FapID) FROM gebinde WHERE GebindeID=4701"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Gebinde.cs: zwei Varianten eines Artikels mit derselben Nummer; nach GV-6099-1 dieser Variante hat die andere
        // GV-6099-2 und GV-6099-3 bekommen, ein neues Gebinde dieser Variante bekommt GV-6099-4.
        [Fact]
        public void GebindenummerUeberspringtSpaeterVergebeneNummernEinerAnderenVariante()
        {
            // Variants 6098 and 6099 share the article number GV-6099. Variant 6098 owns container
            // -1, and variant 6099 owns -2 and -3.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (6099, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (6098, 6099, 'rot', 'GV-6099', 'Kiste'), (6099, 6099, 'blau', 'GV-6099', 'Kiste');\n" +
                  "INSERT INTO gebinde (GebindeID, VariantenID, aGebindenummer, aBezeichnung, aBeschreibung) VALUES (6097, 6098, 'GV-6099-1', 'Kiste', ''), (6098, 6099, 'GV-6099-2', 'Kiste', ''), (6099, 6099, 'GV-6099-3', 'Kiste', '');");
            User u = m.Anmelden();
            try
            {
                // The new container for variant 6098 continues after -3, the highest number
                // already given under this article number, not after its own -1.
                Assert.Equal("GV-6099-4", new Gebinde(Variante.Load(6098)).Gebindenummer);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Stücklistenposition, wie das Stücklistenfenster sie anlegt (Preise 0, je 1 Einheit)
        private static void Position(Stückliste liste, PositionsTyp art, int position, int artikelID, decimal menge)
        {
            // Creating the position adds it to the list. The four price columns are set to 0 and
            // fpEPMenge to 1 through the list's DataTable before the quantity is set on the
            // position.
            var pos = new StücklistenPosition(liste) { Art = art, Position = position, ArtikelID = artikelID };
            foreach (string spalte in new[] { "fpEinzelpreis", "fpEinzelpreisRabattiert", "fpGesamtpreis", "fpEK" })
                liste.DataTable[spalte] = 0m;
            liste.DataTable["fpEPMenge"] = 1m;
            pos.Menge = menge;
        }

        // Alternativartikel.cs: ein geladener Alternativartikel, dessen FolgeArtikel nie gelesen wurde, behält
        // beim Speichern seinen Verweis auf den Alternativartikel.
        [Fact]
        public void GeladenerAlternativartikelBehaeltBeimSpeichernSeinenVerweis()
        {
            // One row of type 2 links 4601 to 4602 with quantity 1. It is inserted directly so the
            // object is only ever loaded, never created in code.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (4601, 1, 32, 32), (4602, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (4601, 4601, '', 'AL-4601', 'Lampe'), (4602, 4602, '', 'AL-4602', 'Lampe LED');\n" +
                  "INSERT INTO folgeartikel (ArtikelID, FolgeArtikelID, eTyp, eWaWiBereich, fpMenge) VALUES (4601, 4602, 2, 2, 1);");
            User u = m.Anmelden();
            try
            {
                // The only object is the alternative. Only its quantity changes, and its
                // FolgeArtikel property is never read before Save.
                var alternative = (Alternativartikel)FolgeverarbeitungsObjekt.GetFolgeverarbeitungsObjekte(Variante.Load(4601)).Single();
                alternative.Menge = 2;
                alternative.Save();
                // IFNULL prints NULL if Save cleared the reference, so the expected text 4602:2
                // shows both the reference and the new quantity.
                Assert.Equal("4602:2", m.Prüfung.gettext("SELECT CONCAT(IFNULL(FolgeArtikelID, 'NULL'), ':', CAST(fpMenge AS DOUBLE)) FROM folgeartikel WHERE ArtikelID=4601"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Alternativartikel.cs: unter einem Folgeartikel erscheinen nur dessen eigene Folgeartikel, nicht seine
        // Gebindeträger.
        [Fact]
        public void VerschachtelteFolgeartikelOhneGebindetraeger()
        {
            // 4611 has follow-up article 4612 (type 1), and 4612 has a row of type 7 pointing to
            // 4613.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (4611, 1, 32, 32), (4612, 1, 32, 32), (4613, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (4611, 4611, '', 'FA-4611', 'Farbe'), (4612, 4612, '', 'FA-4612', 'Pinsel'), (4613, 4613, '', 'FA-4613', 'Palette');\n" +
                  "INSERT INTO folgeartikel (ArtikelID, FolgeArtikelID, eTyp, eWaWiBereich, fpMenge) VALUES (4611, 4612, 1, 2, 1), (4612, 4613, 7, 2, 1);");
            User u = m.Anmelden();
            try
            {
                var objekte = FolgeverarbeitungsObjekt.GetFolgeverarbeitungsObjekte(Variante.Load(4611));
                // Only 4612 is listed. The type-7 row below it does not appear, and each object is
                // cast to Folgeartikel, so any other type would fail the test.
                Assert.Equal(new[] { "Folgeartikel:4612" }, objekte.Select(o => o.GetType().Name + ":" + ((Folgeartikel)o).FolgeArtikel.ID).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Alternativartikel.cs: zwei Folgeartikel, die einander nennen, werden aufgelistet, ohne dass die
        // Auflösung endlos weiterläuft.
        [Fact]
        public void FolgeartikelImKreisEnden()
        {
            // 4621 and 4622 name each other as follow-up articles, which forms a cycle.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (4621, 1, 32, 32), (4622, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (4621, 4621, '', 'KR-4621', 'Dübel'), (4622, 4622, '', 'KR-4622', 'Schraube');\n" +
                  "INSERT INTO folgeartikel (ArtikelID, FolgeArtikelID, eTyp, eWaWiBereich, fpMenge) VALUES (4621, 4622, 1, 2, 1), (4622, 4621, 1, 2, 1);");
            User u = m.Anmelden();
            try
            {
                var objekte = FolgeverarbeitungsObjekt.GetFolgeverarbeitungsObjekte(Variante.Load(4621));
                // The first two entries are 4622 and then 4621 nested under it. A list of fewer
                // than 5 entries shows the resolution stopped instead of repeating the cycle.
                Assert.Equal(new[] { 4622, 4621 }, objekte.Take(2).Select(o => ((Folgeartikel)o).FolgeArtikel.ID).ToArray());
                Assert.True(objekte.Length < 5);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Folgeartikel.cs: Schwellenwerte mit Nachkommastellen werden gespeichert und unverändert geladen.
        [Fact]
        public void FolgeartikelSchwellenwerteMitNachkommastellen()
        {
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (4631, 1, 32, 32), (4632, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (4631, 4631, '', 'SW-4631', 'Rohr'), (4632, 4632, '', 'SW-4632', 'Muffe');");
            User u = m.Anmelden();
            try
            {
                // The thresholds 2.5 and 7.25 have fractional parts.
                new Folgeartikel(Variante.Load(4631)) { FolgeArtikel = Variante.Load(4632), UnterSchwellenwert = 2.5m, OberSchwellenwert = 7.25m }.Save();
                var folge = (Folgeartikel)FolgeverarbeitungsObjekt.GetFolgeverarbeitungsObjekte(Variante.Load(4631)).Single();
                // The loaded values are compared as a tuple, so both must come back exactly.
                Assert.Equal((2.5m, 7.25m), (folge.UnterSchwellenwert, folge.OberSchwellenwert));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ArtikelImport.cs: der Import ändert die Lagereinheitenmenge eines vorhandenen Artikels ohne Bestand,
        // Bestellungen und Technologien und meldet keinen Bestand.
        [Fact]
        public void ImportAendertLagereinheitEinesArtikelsOhneBestand()
        {
            // Article 4641 starts with fpVKMenge 1, and it has no stock, orders or technologies.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID, aMatchCode, fpVKMenge) VALUES (4641, 1, 32, 32, 'LEIS', 1);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aArtikelNummer2, aBez, aBeschr, aBarcode) VALUES (4641, 4641, '', 'IM-4641', '', 'Leiste', '', '');");
            string datei = Path.GetTempFileName();
            User u = m.Anmelden();
            try
            {
                // All export flags are false, so only the basic article data goes into the file.
                new ArtikelExport(new SortedList<int, Basisartikel> { { 4641, Variante.Load(4641).BasisArtikel } }, false, false, false, false, false, false, false, false).SpeichereXML(datei);
                var ds = new DataSet();
                ds.ReadXml(datei);
                // The table that has the fpVKMenge column is the exported base-article table. Its
                // first row is changed to 4 before the import.
                ds.Tables.Cast<DataTable>().Single(t => t.Columns.Contains(BasisArtikelXML.ColName_fpVKMenge)).Rows[0][BasisArtikelXML.ColName_fpVKMenge] = 4m;
                var import = new ArtikelImport(ds);
                Assert.True(import.LadeXML());
                // Importieren returns its messages as a string. The options 64 and 0 are passed as
                // they stand.
                string meldungen = import.Importieren(Daten.ProgressDialogNone.Instanz, 64, 0);

                // The messages must not mention stock, and the stored fpVKMenge must now be 4.
                Assert.DoesNotContain("Bestand", meldungen);
                Assert.Equal(4m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpVKMenge FROM basisartikel WHERE BasisArtikelID=4641")));
            }
            finally
            {
                u.LogoutEx(true);
                File.Delete(datei);
            }
        }

        // Variante.cs: wird die Lagerführung der Standardvariante gelöscht, bleibt der Bestand der anderen
        // Varianten desselben Artikels.
        [Fact]
        public void LagerfuehrungLoeschenLaesstAndereVariantenStehen()
        {
            // Both variants of article 4651 have a stock of 5.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (4651, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez, fpBestand) VALUES (4651, 4651, '', 'LF-4651', 'Kette', 5), (4652, 4651, 'VA', 'LF-4651-VA', 'Kette', 5);");
            User u = m.Anmelden();
            try
            {
                // The storage keeping is removed only through the default variant 4651.
                Variante.Load(4651).LagerführungLöschen();
                // GROUP_CONCAT ordered by VariantenID gives 4651:0 4652:5, so only the variant
                // that was called is reset.
                Assert.Equal("4651:0 4652:5", m.Prüfung.gettext("SELECT GROUP_CONCAT(VariantenID, ':', CAST(fpBestand AS DOUBLE) ORDER BY VariantenID SEPARATOR ' ') FROM varianten WHERE BasisArtikelID=4651"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Variante.cs: beim Speichern stehen letzter EKP und letzter EKP des Hauptlieferanten je mit ihrem
        // eigenen Wert (hier keine Eingangsrechnung, aber ein Katalogpreis des Hauptlieferanten).
        [Fact]
        public void LetzterEkpUndEkpDesHauptlieferantenGetrenntGespeichert()
        {
            // Supplier 4661 is the article's default supplier (DefaultLieferantID), and the
            // article has no purchase invoice.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (4661, 74661, 'Lieferant Krause', 2);\n" +
                  "INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID, DefaultLieferantID) VALUES (4661, 1, 32, 32, 4661);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (4661, 4661, '', 'HL-4661', 'Klemme');");
            User u = m.Anmelden();
            try
            {
                // The catalog entry of that supplier carries a list price of 2.5.
                var katalog = new Lieferantenkatalog { Lieferant = new Lieferant(4661), Artikel = Variante.Load(4661), Bestellnummer = "K-1", Bezeichnung1 = "Klemme", Listenpreis = 2.5m };
                katalog.Save();
                katalog.LeaveEditmode();

                Basisartikel ba = Variante.Load(4661).BasisArtikel;
                // Changing only the description and saving is enough to make Save write both
                // last-price fields.
                ba.QueryEditmode();
                ba.DefaultVariante.Bezeichnung = "Klemme 4 mm";
                ba.Save();
                ba.LeaveEditmode();
                // The last EKP stays 0 because there is no invoice, while the main supplier's last
                // EKP takes the catalog's 2.5.
                Assert.Equal("0:2.5", m.Prüfung.gettext("SELECT CONCAT(CAST(fpLetzterEKP AS DOUBLE), ':', CAST(fpLetzterEKPHauptlief AS DOUBLE)) FROM varianten WHERE VariantenID=4661"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Gebindedefinition.cs: Einkaufs- und Verkaufsmenge einer Gebindedefinition werden geladen und beim
        // Ändern gespeichert.
        [Fact]
        public void GebindedefinitionMengenGeladenUndGeaendert()
        {
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (4671, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (4671, 4671, '', 'GD-4671', 'Sand');");
            User u = m.Anmelden();
            try
            {
                // The definition is saved with purchase quantity 5 and sales quantity 2 and
                // reloaded by its new ID.
                var sack = new Gebindedefinition { VariantenID = 4671, Bezeichnung = "Sack", Kapazität = 25, MengeEK = 5, MengeVK = 2 };
                sack.Speichern(u.Datenbankverbindung);
                var geladen = Gebindedefinition.GetGebindedefinition(sack.ID, u.Datenbankverbindung);
                Assert.Equal((5m, 2m), (geladen.MengeEK, geladen.MengeVK));
                // Only MengeEK is changed on the reloaded object. Speichern on an existing
                // definition must write the change, as a fresh load afterwards shows.
                geladen.MengeEK = 10;
                geladen.Speichern(u.Datenbankverbindung);
                Assert.Equal(10m, Gebindedefinition.GetGebindedefinition(sack.ID, u.Datenbankverbindung).MengeEK);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // GlobaleOption.cs: eine gespeicherte Option bleibt beim Verwerfen späterer Änderungen erhalten und wird
        // mit der Vorgabe-Warengruppe (Artikel) wieder geladen.
        [Fact]
        public void GespeicherteOptionBleibtBeimVerwerfen()
        {
            User u = m.Anmelden();
            try
            {
                var option = new GlobaleOption(u) { Bezeichnung = "Größe" };
                option.Save();
                option.Bezeichnung = "Größe alt";
                // Discard drops the unsaved rename. Reloading by ID shows that the saved
                // description Größe is still stored.
                option.Discard();
                var geladen = new GlobaleOption(u, option.ID);
                Assert.Equal("Größe", geladen.Bezeichnung);
                // A new option's product group is the Artikel category type, which is compared as
                // its integer value through the EnumWrapper cast.
                Assert.Equal((int)(WindowsControlLibrary.Base.EnumWrapper)WindowsControlLibrary.KategorienControls.KategorieTyp.Artikel, geladen.WarengruppeID);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // GlobalerWert.cs: ein geladener Optionswert behält beim Speichern sein Bild, auch wenn es nicht gelesen
        // wurde; ein gespeicherter neuer Wert bleibt beim Verwerfen erhalten.
        [Fact]
        public void OptionswertBehaeltBildUndBleibtBeimVerwerfen()
        {
            User u = m.Anmelden();
            try
            {
                var option = new GlobaleOption(u) { Bezeichnung = "Muster" };
                option.Save();
                var wert = new GlobalerWert(u, option) { Bezeichnung = "kariert", AddOn = "KA" };
                // The value is saved and then discarded. Reloading below shows the saved record
                // still exists.
                wert.Save();
                wert.Discard();
                // The icon row is written directly with the value's ID as key, so the loaded value
                // has an image it never read.
                m.Prüfung.nonquery("INSERT INTO optionswerticon (OptionsWertIconID, blobIcon) VALUES (?, 'ICON-Daten')", new Parameter("id", wert.ID));

                // The value is reached through its reloaded option. Changing only the description
                // and saving must update aWert and leave the icon blob as it was.
                GlobalerWert geladen = new GlobaleOption(u, option.ID).OptionsWerte.Single();
                geladen.Bezeichnung = "kariert grob";
                geladen.Save();
                Assert.Equal("kariert grob", m.Prüfung.gettext("SELECT aWert FROM globalewerte WHERE WerteID=?", new Parameter("id", wert.ID)));
                Assert.Equal("ICON-Daten", Encoding.ASCII.GetString((byte[])m.Prüfung.getScalar("SELECT blobIcon FROM optionswerticon WHERE OptionsWertIconID=?", new Parameter("id", wert.ID))));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Mehrfachkalkulation.cs: die Vorschau über Katalogartikel rechnet den Einkaufspreis des Katalogartikels
        // um 10 % auf und zeigt die Verkaufspreise seines Artikels, nicht die eines Artikels mit der ID des Katalogartikels.
        [Fact]
        public void MehrfachkalkulationUeberKatalogartikelZeigtDessenArtikel()
        {
            // Catalog entry 4683 prices variant 4682 at 4, and the variant's own price list 1 is
            // 12.5. The catalog entry's ID 4683 differs from every article ID.
            m.Sql("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (4682, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez, fpPL1) VALUES (4682, 4682, '', 'MK-4682', 'Schlauch', 12.5);\n" +
                  "INSERT INTO lieferantenartikelstamm (LieferantenArtikelstammID, VariantenID, aBezeichnung1, fpPreis) VALUES (4683, 4682, 'Schlauch 1/2 Zoll', 4);\n" +
                  "SET @var = (SELECT TabelleID FROM tabelle WHERE aTabellenName='varianten'), @las = (SELECT TabelleID FROM tabelle WHERE aTabellenName='lieferantenartikelstamm');\n" +
                  "SET @variante = (SELECT DatenbankfeldID FROM datenbankfelder WHERE TabelleID=@las AND aFeld='VariantenID');\n" +
                  "INSERT INTO benutzerreport (BenutzerReportID, aBezeichnung, ModulID) VALUES (4684, 'Katalogkalkulation', 10);\n" +
                  "INSERT INTO tablejoin (TableJoinID, BenutzerReportID, TabelleID, aAlias, eJoinType, JoinTableID, JoinColumnID) VALUES (4685, 4684, @las, 'las', 0, NULL, NULL), (4686, 4684, @var, 'var', 1, 4685, @variante);");
            User u = m.Anmelden();
            try
            {
                // die Kalkulationsarten lesen beim ersten Zugriff die Mandantenwährung: erst nach der Anmeldung berühren
                Mehrfachkalkulation Aufschlag() => new Mehrfachkalkulation(new BenutzerReport(4684)) { EkpKalkulationsArt = EkpKalkulationsArt.ProzentAufschlagen, EkpKalkulationsWert = 10 };
                // The row is picked by ArtikelID 4683, the catalog entry's ID, which this preview
                // reports as its ArtikelID.
                var erg = Aufschlag().GetVorschauListe(new BenutzerReport(4684), true).Single(e => e.ArtikelID == 4683);
                // The catalog price 4 plus 10 percent gives 4.4. OldVkp[0] is 12.5, price list 1
                // of variant 4682.
                Assert.Equal((4m, 4.4m, 12.5m), (erg.OldEkp, erg.NewEkp, erg.OldVkp[0]));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Variante.cs: die Kopie eines Artikels mit mehrsprachiger Bezeichnung erhält eine eigene Kopie der Texte.
        [Fact]
        public void ArtikelkopieErhaeltEigeneMehrsprachigeBezeichnung()
        {
            // Text assignment 4691 holds two language texts and is referenced by the variant's
            // ArtikelbezeichnungID.
            m.Sql("INSERT INTO textzuordnung (TextzuordnungID) VALUES (4691);\n" +
                  "INSERT INTO sprachtext (TexteID, SprachID, aText) VALUES (4691, 1, 'Scharnier'), (4691, 2, 'Hinge');\n" +
                  "INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID, PPSEinheitID) VALUES (4691, 1, 32, 32);\n" +
                  "INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez, ArtikelbezeichnungID) VALUES (4691, 4691, '', 'MT-4691', 'Scharnier', 4691);");
            User u = m.Anmelden();
            try
            {
                var kopie = new Basisartikel(Variante.Load(4691).BasisArtikel, false, false);
                kopie.Save();
                kopie.LeaveEditmode();
                // The comparison v.ArtikelbezeichnungID <> 4691 prints 1 when the copy points to a
                // text assignment of its own. Both languages must be present under it, ordered by
                // SprachID.
                var texte = m.Prüfung.getSingleColumn("SELECT CONCAT(v.ArtikelbezeichnungID <> 4691, ':', s.aText) FROM varianten v JOIN sprachtext s ON s.TexteID=v.ArtikelbezeichnungID WHERE v.BasisArtikelID=? ORDER BY s.SprachID", new Parameter("id", kopie.ID));
                Assert.Equal(new[] { "1:Scharnier", "1:Hinge" }, texte.Cast<object>().Select(o => o.ToString()).ToArray());
                // The original text assignment still holds its two rows after the copy.
                Assert.Equal(2L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM sprachtext WHERE TexteID=4691")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    

        // Eine neue Artikelgruppe unter dem Stamm der Artikelkategorien läßt sich wieder löschen (Kategorie.Delete zählt
        // vorher ihre Verwendung in allen Zuordnungstabellen, auch denen der Stücklisten und der Katalogartikel).
        [Fact]
        public void UnbenutzteArtikelgruppeLaesstSichLoeschen()
        {
            User u = m.Anmelden();
            try
            {
                // The new group is added under the root category of the Artikel type. Delete
                // returns true when it removes it, and the count query confirms the row is gone.
                var gruppe = new WindowsControlLibrary.KategorienControls.Kategorie(WindowsControlLibrary.KategorienControls.KategorieTyp.Artikel.ID).AddChild("Restposten");
                Assert.True(gruppe.Delete());
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM kategorien WHERE KategorienID=?", new Parameter("id", gruppe.ID))));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
