/*
 * Exercises the warehouse part of the merchandise management system against a live database that
 * the WaWiMandant fixture provides once for the whole class. Most tests seed rows with raw SQL
 * through the fixture, log a user in, call the program's warehouse, stock-check, planning or
 * document classes, and then read the outcome back with SQL or through the returned objects. Every
 * test logs out in a finally block with LogoutEx(true), so a failed assert does not leave the
 * session open. The database is shared by all tests, so seeded IDs are kept distinct (42 to 49,
 * 4701, 4711 and so on). Tests that create articles through Basisartikel may remove them with
 * ArtikelEntfernen.
 */
using System.Collections.Generic;
using System.Data;
using DatabaseLibrary;
using WaWi.Artikel.Inventur;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Konsistenzcheck;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Artikel.Serials;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Lager der Warenwirtschaft hinter der Anmeldung; eigener Mandant (WaWiMandant) je Testklasse.
    public class LagerTests : IClassFixture<WaWiMandant>
    {
        /// <summary>
        /// The one fixture instance that xunit shares with every test of this class; rows written
        /// by one test stay visible to the others.
        /// </summary>
        private readonly WaWiMandant m;

        /// <summary>
        /// xunit passes the same WaWiMandant into every LagerTests instance, so each test reaches
        /// the same database.
        /// </summary>
        public LagerTests(WaWiMandant f) => m = f;

        // Einlagerung und Auslagerung schreiben die Lagerhistorie; die Bewegungsabfrage zeigt die Auslagerung
        // negativ und den Saldo aus Vorbestand und Menge.
        [Fact]
        public void EinUndAuslagerungSchreibenDieLagerhistorie()
        {
            // The user from Anmelden provides Datenbankverbindung for the bookings and reads
            // below; the calls run only while this user is logged in.
            User u = m.Anmelden();
            try
            {
                // The third argument, 7, is what the movement query later returns as InventurID
                // for both bookings.
                var bo = new Bewegungsobjekt("Inventur", "INV-7", 7, 0, Bewegungsbereich.Inventur);
                // Books 10 onto place 1 with a previous stock of 0; the final true makes this the
                // inbound booking, so its saldo works out to 0 + 10 = 10.
                Lagerbewegung.LagerBewegungBuchen(u.Datenbankverbindung, 10, 0, "Haupt/Halle/Regal A", 1, bo, "V-1", 1, "", "C1", "", "", "", true);
                // Books 3 off the same place with the previous stock passed as 10 and false as the
                // last argument, so the query shows -3 and a saldo of 10 - 3 = 7.
                Lagerbewegung.LagerBewegungBuchen(u.Datenbankverbindung, 3, 10, "Haupt/Halle/Regal A", 1, bo, "V-1", 1, "", "C1", "", "", "", false);

                // The movement query is filtered only by LagerPlatzID 1; ORDER BY on the movement
                // ID is appended so the reader returns the inbound row before the outbound one,
                // which the asserts below depend on.
                string sql = new Lagerbewegung { LagerPlatzID = 1 }.ErstelleBewegungsAbfrage() + " ORDER BY bew.LagerbewegungID";
                using (IDataReaderEx r = u.Datenbankverbindung.getResultReaderEx(sql))
                {
                    // The first row is the inbound booking: quantity 10, saldo 10, inventory ID 7
                    // and charge C1.
                    Assert.True(r.Read());
                    Assert.Equal(10m, r.GetDecimal("fpMenge"));
                    Assert.Equal(10m, r.GetDecimal("fpSaldo"));
                    Assert.Equal(7, r.GetInt32("InventurID"));
                    Assert.Equal("C1", r.GetString("aChargenNummer"));
                    // The second row is the outbound booking, shown negative (-3) with the running
                    // saldo 7.
                    Assert.True(r.Read());
                    Assert.Equal(-3m, r.GetDecimal("fpMenge"));
                    Assert.Equal(7m, r.GetDecimal("fpSaldo"));
                    // No third row may exist, so no other test in this class may book a movement
                    // on place 1 of the shared database.
                    Assert.False(r.Read());
                }
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Bestand einer Charge aus den Lagereinzelobjekten: ohne Fertigungsauftrags- und Nullmengen-Objekte,
        // je Lagerplatz oder (Lagerplatz 0) über alle Plätze.
        [Fact]
        public void BestandEinerChargeZaehltNurFreieObjekte()
        {
            // Five B1/B2 objects for variant 1: 5 on place 1 and 2 on place 2 are free; the 4
            // carries FapID 9, the 3 has xNullMengeFlag 1, and the 8 belongs to charge B2.
            m.Sql("INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge, aChargennummer, FapID, xNullMengeFlag) VALUES " +
                  "(1, 1, 5, 'B1', NULL, 0), (1, 2, 2, 'B1', NULL, 0), (1, 1, 4, 'B1', 9, 0), (1, 1, 3, 'B1', NULL, 1), (1, 1, 8, 'B2', NULL, 0);");
            User u = m.Anmelden();
            try
            {
                // Place 1 counts only the free 5 of charge B1; the 4 with a FapID, the flagged 3
                // and the B2 8 are all left out.
                Assert.Equal(5m, Lagerverwaltung.Bestand(1, "B1", 1));
                // Place 0 adds up all places, so the result is 5 on place 1 plus 2 on place 2,
                // which is 7.
                Assert.Equal(7m, Lagerverwaltung.Bestand(1, "B1", 0));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Seriennummernsuche im Lager findet die Lagereinzelobjekte, deren Seriennummer den Suchtext enthält,
        // ohne leere Objekte.
        [Fact]
        public void SeriennummernsucheFindetLagerobjekte()
        {
            // Four serial objects: SN-300 has quantity 0 and XN-400 does not contain "SN-", so
            // only SN-100 and SN-200 should match.
            m.Sql("INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge, aSeriennummer) VALUES " +
                  "(1, 1, 1, 'SN-100'), (1, 2, 1, 'SN-200'), (1, 1, 0, 'SN-300'), (1, 1, 1, 'XN-400');");
            User u = m.Anmelden();
            try
            {
                // Searches serial numbers containing "SN-" with the warehouse as the only search
                // location and the remaining four filters set to null; ORDER BY aSerial makes the
                // result order fixed.
                string sql = new SerialSuchGenerator("SN-", SerialSuchArt.Seriennummer, new List<SerialSuchOrt> { SerialSuchOrt.Lager },
                    null, null, null, null).GetQuery() + " ORDER BY aSerial";
                var gefunden = new List<string>();
                using (IDataReaderEx r = u.Datenbankverbindung.getResultReaderEx(sql))
                    while (r.Read())
                        gefunden.Add(r.GetString("aSerial"));
                // Assert.Equal on arrays also checks order, and both places 1 and 2 are
                // represented.
                Assert.Equal(new[] { "SN-100", "SN-200" }, gefunden.ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die LEO/LV-Prüfung findet einen Bestand, der beim Lagerplatz der Lagervariante steht, dessen
        // Lagereinzelobjekt aber auf einem anderen Platz liegt, und die Korrektur legt das Objekt auf den Platz um.
        [Fact]
        public void KonsistenzpruefungFindetUndKorrigiertFalschenLagerplatz()
        {
            // Variant 2 has its single object of 5 on place 1, while its stock record claims 5 on
            // place 2, so the totals agree and the places do not.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (2, 1, 'V-2', 'Mutter');\n" +
                  "INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge) VALUES (2, 1, 5);\n" +
                  "INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (2, 2, 5);");
            User u = m.Anmelden();
            try
            {
                // The quantity checker compares totals only: 5 against 5 gives a difference of 0.
                Assert.Equal(0m, Lagerkonsistenz.LEO_LV_MengenChecker(2));
                // The per-place checker, with a tolerance of 0.0001, returns deviations keyed by
                // place ID, here stock record minus objects: place 1 gives 0 - 5 = -5 and place 2
                // gives 5 - 0 = 5.
                var abweichung = Lagerkonsistenz.LEO_LV_Checker(2, 0.0001m);
                Assert.Equal(-5m, abweichung[1]);
                Assert.Equal(5m, abweichung[2]);
                // The cleaner returns 0 here; afterwards the per-place check must be empty, which
                // shows that the object now sits on place 2.
                Assert.Equal(0, Lagerkonsistenz.LEO_LV_Cleaner(2));
                Assert.Empty(Lagerkonsistenz.LEO_LV_Checker(2, 0.0001m));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Lieferbarkeit: die Lieferbarkeit aller offenen Bestellungen; eine Position eines Artikels mit 4 Stück Bestand
        // ist mit dieser Menge lieferbar, ihr Beleg lieferfertig.
        [Fact]
        public void LieferbarkeitOffenerBestellungenAusDemBestand()
        {
            // Variant 3 has a stock of 4, and order 31 holds position 311 for 10 pieces of it.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez, fpBestand) VALUES (3, 1, 'V-3', 'Scheibe', 4);\n" +
                  $"INSERT INTO einkaufbeleg (BelegID, BelegTyp) VALUES (31, {(int)WindowsControlLibrary.Belege.BelegTyp.Bestellung});\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, ArtikelID, fpMenge) VALUES (311, 31, 3, 10);");
            User u = m.Anmelden();
            try
            {
                // The cast gives the null argument the type IBeleg, so the call binds to the
                // method taking a document; with null it updates all open orders.
                Lagerverwaltung.UpdateBelegeLieferbarkeit((global::WaWi.Belege.Interfaces.IBeleg)null);
                // A stock of 4 against 10 ordered makes the position deliverable with 4, which
                // CONCAT renders as 4.000000, and the order's bLieferfertig flag becomes 1.
                Assert.Equal("4.000000 1", u.Datenbankverbindung.gettext("SELECT CONCAT(p.Lieferfertig, ' ', b.bLieferfertig) FROM bestellungartikelpositionen p JOIN einkaufbeleg b ON b.BelegID=p.BestellungID WHERE p.BestellungArtikelPositionenID=311"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Lieferbarkeit: ein Artikel mit negativem Bestand macht seine Bestellung nicht lieferfertig; eine Bestellung
        // mit einer Position ohne und einer mit Bestand ist lieferfertig, gleich in welcher Reihenfolge.
        [Fact]
        public void LieferfertigNachAllenPositionenUndNichtBeiNegativemBestand()
        {
            // Order 4701 holds only the article with stock -2; order 4702 holds the article with
            // stock 0 first and then the article with stock 4, so the stocked position comes last.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez, fpBestand) VALUES (4701, 1, 'V-4701', 'Mutter', -2), (4702, 1, 'V-4702', 'Bolzen', 0), (4703, 1, 'V-4703', 'Feder', 4);\n" +
                  $"INSERT INTO einkaufbeleg (BelegID, BelegTyp) VALUES (4701, {(int)WindowsControlLibrary.Belege.BelegTyp.Bestellung}), (4702, {(int)WindowsControlLibrary.Belege.BelegTyp.Bestellung});\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, ArtikelID, fpMenge) VALUES (4701, 4701, 4701, 5), (4702, 4702, 4702, 5), (4703, 4702, 4703, 5);");
            User u = m.Anmelden();
            try
            {
                Lagerverwaltung.UpdateBelegeLieferbarkeit((global::WaWi.Belege.Interfaces.IBeleg)null);
                // GROUP_CONCAT is sorted by BelegID so the string is fixed: 4701 must stay 0 and
                // 4702 must become 1.
                Assert.Equal("4701:0 4702:1", u.Datenbankverbindung.gettext("SELECT GROUP_CONCAT(BelegID, ':', bLieferfertig ORDER BY BelegID SEPARATOR ' ') FROM einkaufbeleg WHERE BelegID IN (4701, 4702)"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Lagerinfo der Angebote: ein Angebot über 10 Stück mit einem Auftrag über 3 und einem Abrufauftrag über 4 als
        // Folgepositionen verfügt ohne Abrufaufträge über 7 Stück, mit ihnen über 3.
        [Fact]
        public void AngebotsverfuegungZiehtNurDieGewaehltenFolgebelegeAb()
        {
            // Offer 4711 for 10 pieces is the predecessor of order position 4712 (3) and call-off
            // order position 4713 (4), all on place 1, where the stock is 20.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (4711, 1, 'V-4711', 'Lasche');\n" +
                  "INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (4711, 1, 20);\n" +
                  $"INSERT INTO einkaufbeleg (BelegID, BelegTyp) VALUES (4711, {(int)WindowsControlLibrary.Belege.BelegTyp.Angebot}), (4712, {(int)WindowsControlLibrary.Belege.BelegTyp.Auftrag}), (4713, {(int)WindowsControlLibrary.Belege.BelegTyp.AbrufAuftrag});\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, ArtikelID, LagerplatzID, fpMenge, VorgaengerArtikelPositionenID) VALUES (4711, 4711, 4711, 1, 10, NULL), (4712, 4712, 4711, 1, 3, 4711), (4713, 4713, 4711, 1, 4, 4711);");
            User u = m.Anmelden();
            try
            {
                // Without call-off orders only the order is subtracted from the offer: 10 - 3 = 7.
                Assert.Equal(7m, Lagerverwaltung.GetLagerInfo("4711", true)[4711].Verfügt);
                // The extra true also subtracts the call-off order: 10 - 3 - 4 = 3.
                Assert.Equal(3m, Lagerverwaltung.GetLagerInfo("4711", true, true)[4711].Verfügt);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine gespeicherte Inventur lädt Art, Nummer und Einstellungen; ihre Lagerbewegungen buchen gegen sie
        // (immer Bereich Inventur, Inventurnummer, InventurID).
        [Fact]
        public void InventurLaedtUndBuchtGegenSich()
        {
            // Inventory 5 with number 42, eArt 3 and charge numbers switched on; the asserts below
            // expect eArt 3 to load as Art.Lagerbuchung.
            m.Sql("INSERT INTO inventur (InventurID, aNummer, aBezeichnung, aInfo, eArt, eStatus, eWertbasis, bChargennummer, dateStart, dateAbschluss) " +
                  "VALUES (5, 42, 'Jahresinventur', '', 3, 0, 0, 1, NOW(), NOW());");
            User u = m.Anmelden();
            try
            {
                var inv = new Inventur(u, 5);
                // Assert.Same requires the loaded Art to be the very instance Art.Lagerbuchung,
                // not only an equal value.
                Assert.Same(Art.Lagerbuchung, inv.Art);
                Assert.Equal(42, inv.InventurNr);
                Assert.True(inv.ChargennummerVerwaltung);
                // Produktion is passed on purpose; the asserts show that the movement object still
                // carries the inventory's own area.
                Bewegungsobjekt bo = inv.GetBewegungsObjekt(Bewegungsbereich.Produktion);
                // The target document number is the inventory number 42 as a string, and the
                // record ID is InventurID 5.
                Assert.Equal("42", bo.ZielBelegNr);
                Assert.Equal(5, bo.LBDatensatzID);
                Assert.Same(Bewegungsbereich.Inventur, bo.Bewegungsbereich);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein neuer Lagerartikel mit 9 Stück auf dem Standardplatz des ausgelieferten Lagers und Mindestbestand 10
        // erscheint in den Bestellvorschlägen nach Mindestbestand.
        [Fact]
        public void BestellvorschlagUnterMindestbestandImStandardlager()
        {
            User u = m.Anmelden();
            try
            {
                // The new base article manages stock and storage places; Save and then
                // LeaveEditmode persist it and assign the ID of its default variant.
                var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(u) { Bestandführung = true, LagerplatzFührung = true };
                ba.DefaultVariante.Bezeichnung = "Dübel";
                ba.Save();
                ba.LeaveEditmode();
                // The variant ID is only known after Save, so the stock record and the filter
                // below use it instead of a fixed number.
                int v = ba.DefaultVariante.ID;
                // A stock of 9 under a minimum of 10 on place 1 is what should trigger a proposal
                // under the MinBestand algorithm.
                m.Prüfung.nonquery("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand, fpMinbestand) VALUES (?, 1, 9, 10)", new Parameter("v", v));
                // The variant ID v is one of the arguments passed to BestellvorschlägeLaden; the
                // assert then expects exactly one proposal for v.
                var liste = new global::WaWi.Belege.Bedarfsliste.Bestellvorschläge().BestellvorschlägeLaden(global::WaWi.Belege.Bedarfsliste.ArtikelBedarfsAlgorithmus.MinBestand,
                    false, false, false, true, true, false, false, false, false, false, null, -1, v, false, 0, "", false);
                Assert.Single(liste, x => x.ArtikelID == v);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Lagerbewegung: "bis" mit dem heutigen Tag zeigt auch die heutigen Bewegungen, die mit Uhrzeit gebucht sind.
        [Fact]
        public void LagerhistorieBisHeuteZeigtDieHeutigenBewegungen()
        {
            User u = m.Anmelden();
            try
            {
                // Booked on place 3 with charge C41, which the count below uses to single out this
                // booking.
                var bo = new Bewegungsobjekt("Inventur", "INV-41", 41, 0, Bewegungsbereich.Inventur);
                Lagerbewegung.LagerBewegungBuchen(u.Datenbankverbindung, 4, 0, "Haupt/Inventurlager", 3, bo, "V-1", 1, "", "C41", "", "", "", true);
                // DateBis is today's date taken from the database server, the same clock that
                // timestamps the booking just made.
                var filter = new Lagerbewegung { LagerPlatzID = 3, DateBis = new ZephirDate(u.Datenbankverbindung.GetDate()) };
                // The filter query is wrapped as a subquery and counted by charge; 1 means a
                // booking timed today is not cut off by an upper bound of today.
                Assert.Equal("1", u.Datenbankverbindung.gettext("SELECT COUNT(*) FROM (" + filter.ErstelleBewegungsAbfrage() + ") x WHERE aChargenNummer='C41'"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Lagerkonsistenz.Bestandsanalyse: eine Variante mit Bestand auf zwei Plätzen, Lagereinzelobjekte und Lagervarianten
        // stimmen überein; der Vergleich meldet sie nicht.
        [Fact]
        public void LagervarianteUndLeoVergleichUeberMehrerePlaetze()
        {
            // Variant 42 holds 3 on place 1 and 2 on place 2 in both the objects and the stock
            // records, so both tables agree on every place.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (42, 1, 'V-42', 'Scheibe');\n" +
                  "INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge) VALUES (42, 1, 3), (42, 2, 2);\n" +
                  "INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (42, 1, 3), (42, 2, 2);");
            User u = m.Anmelden();
            try
            {
                // The comparison SQL is wrapped as a subquery and filtered to leoVariante 42; zero
                // rows means no mismatch was reported.
                Assert.Equal("0", u.Datenbankverbindung.gettext("SELECT COUNT(*) FROM (" + Lagerkonsistenz.LagerVarUndLeoVergleichen() + ") x WHERE leoVariante=42"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // LagerEinzelobjekt: der Abgleich der Chargen löscht nur Objekte desselben Artikels und Platzes, deren
        // Mengen sich aufheben, nicht die gleichnamige Charge eines anderen Artikels.
        [Fact]
        public void ChargenabgleichLoeschtKeineFremdenArtikel()
        {
            // CH-43 holds +3 for variant 43 and -3 for variant 44 on place 1; CH-44 holds +2 and
            // -2, both for variant 43 on place 2.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (43, 1, 'V-43', 'Stift'), (44, 1, 'V-44', 'Hülse');\n" +
                  "INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge, aChargennummer) VALUES " +
                  "(43, 1, 3, 'CH-43'), (44, 1, -3, 'CH-43'), (43, 2, 2, 'CH-44'), (43, 2, -2, 'CH-44');");
            User u = m.Anmelden();
            try
            {
                LagerEinzelobjekt.MatcheUndLöschePositivNegativNummernobjektMengen();
                // The CH-43 pair belongs to two different articles, so both rows must survive.
                Assert.Equal("2", u.Datenbankverbindung.gettext("SELECT COUNT(*) FROM lagereinzelobjekte WHERE aChargennummer='CH-43'"));
                // The CH-44 pair is the same article and place and cancels to 0, so both rows are
                // deleted.
                Assert.Equal("0", u.Datenbankverbindung.gettext("SELECT COUNT(*) FROM lagereinzelobjekte WHERE aChargennummer='CH-44'"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // LagerEinzelobjekt: die Suche der Lagereinzelobjekte ohne Gebinde läuft und findet das Objekt.
        [Fact]
        public void LagereinzelobjekteOhneGebindeWerdenGefunden()
        {
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (45, 1, 'V-45', 'Dorn');\n" +
                  "INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge, aBezeichnung, EKFaktorID) VALUES (45, 1, 6, 'Dorn', 1);");
            User u = m.Anmelden();
            try
            {
                // Loads the objects of variant 45 of type Bestand, with null as the second
                // argument; the one seeded object of 6 must be found.
                var liste = LagerEinzelobjekt.GetLagereinzelobjekteOhneGebindeObjekte(45, null, LEOTyp.Bestand);
                Assert.Single(liste);
                Assert.Equal(6m, liste[0].Menge);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // LagerEinzelobjekt: ein über Laden gelesenes freies Objekt (Nullmengen-Flag 0) bleibt nach dem
        // Speichern frei.
        [Fact]
        public void LagereinzelobjektBehaeltBeimSpeichernDasNullmengenFlag()
        {
            // Object 4601 is seeded with an explicit ID so the same row can be loaded and read
            // back, and with xNullMengeFlag 0.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (46, 1, 'V-46', 'Niete');\n" +
                  "INSERT INTO lagereinzelobjekte (LagerObjektID, VariantenID, LagerplatzID, fpMenge, aBezeichnung, EKFaktorID, xNullMengeFlag) VALUES (4601, 46, 1, 2, 'Niete', 1, 0);");
            User u = m.Anmelden();
            try
            {
                var leo = new LagerEinzelobjekt();
                // Laden takes a complete SQL statement; the following Save writes the loaded
                // object straight back without any change.
                leo.Laden("SELECT * FROM lagereinzelobjekte WHERE LagerObjektID=4601");
                leo.Save();
                // After the save round trip the flag must still be 0.
                Assert.Equal("0", u.Datenbankverbindung.gettext("SELECT xNullMengeFlag FROM lagereinzelobjekte WHERE LagerObjektID=4601"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // LagerEinzelobjekt: der Negativmengen-Sammler fasst nur Objekte ohne Nummer zusammen; ein negatives
        // Seriennummernobjekt auf demselben Platz bleibt erhalten.
        [Fact]
        public void NegativmengenSammlerLaesstSeriennummernobjekteStehen()
        {
            // Variant 48 on place 1: 4801 is a serial object at -1, while 4802 (-1) and 4803 (-2)
            // have an empty serial number.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (48, 1, 'V-48', 'Bolzen');\n" +
                  "INSERT INTO lagereinzelobjekte (LagerObjektID, VariantenID, LagerplatzID, fpMenge, aBezeichnung, EKFaktorID, aSeriennummer) VALUES " +
                  "(4801, 48, 1, -1, 'Bolzen', 1, 'NR-48'), (4802, 48, 1, -1, 'Bolzen', 1, ''), (4803, 48, 1, -2, 'Bolzen', 1, '');");
            User u = m.Anmelden();
            try
            {
                LagerEinzelobjekt.Negativmengen_Collector(48);
                // The serial object must keep its -1.
                Assert.Equal("-1.000000", u.Datenbankverbindung.gettext("SELECT CONCAT(fpMenge) FROM lagereinzelobjekte WHERE aSeriennummer='NR-48'"));
                // Only the sum of the unnumbered objects is checked: -1 + -2 = -3 must remain
                // after collecting, however many rows carry it.
                Assert.Equal("-3.000000", u.Datenbankverbindung.gettext("SELECT CONCAT(SUM(fpMenge)) FROM lagereinzelobjekte WHERE VariantenID=48 AND aSeriennummer=''"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Lagerplanung: die Bestandsplanung nur der verfügten oder (für heute) nur der bestellten Mengen
        // gibt ohne Planung 0.
        [Fact]
        public void BestandsplanungMitEinzelnenArten()
        {
            User u = m.Anmelden();
            try
            {
                // The dates come from the database server so they match the server-side planning
                // dates.
                System.DateTime heute = u.Datenbankverbindung.GetDate();
                // Variant 49 is not seeded in this class, so with no planning rows both the
                // seven-day and the same-day query must return 0; the two calls differ in date and
                // in which boolean flag is set.
                Assert.Equal(0m, global::WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung.GetBestandsplanung(49, null, heute.AddDays(7), 0, false, null, null, false, true, false, false));
                Assert.Equal(0m, global::WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung.GetBestandsplanung(49, null, heute, 0, false, null, null, true, false, false, false));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // LagerObjektGenerator: die Übersicht "Artikel zusammenfassen" ohne den ausgeschlossenen Platz zeigt
        // den Platz, auf dem der Bestand liegt.
        [Fact]
        public void LagerobjekteJeArtikelOhneAusgeschlossenenPlatz()
        {
            // Variant 47 holds 5 only on place 2, both as stock record and as object, with an
            // inventory value of 0.
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez, fpInventurwert) VALUES (47, 1, 'V-47', 'Mutter', 0);\n" +
                  "INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (47, 2, 5);\n" +
                  "INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge, aBezeichnung) VALUES (47, 2, 5, 'Mutter');");
            User u = m.Anmelden();
            try
            {
                // Place 1 is handed to the generator as the place to leave out, and the articles
                // are shown in summarized form.
                var gen = new LagerObjektGenerator(null, null, LagerManager.GetLagerPlatz(1),
                    LagerObjekteDarstellung.ArtikelZusammenfassen, null, true, null, null, null);
                // Assert.Single with a predicate returns the one result for V-47, so its place and
                // stock can be checked.
                var objekt = Assert.Single(gen.SuchergebnisObjekte, o => o.Artikelnummer == "V-47");
                Assert.Equal(2, objekt.LagerPlatz.ID);
                // The stock per storage unit is read through the LagerObjekt cast and must equal
                // the 5 on place 2.
                Assert.Equal(5m, ((LagerObjekt)objekt).Bestandlagereinheit);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Lager: die Kopie eines Lagers ist ein Zusatzlager, kein Hauptlager.
        [Fact]
        public void KopieEinesLagersIstZusatzlager()
        {
            User u = m.Anmelden();
            try
            {
                // Loads warehouse 1 and builds a copy from it, passing false as the second
                // argument.
                var kopie = new Lager(new Lager(1), false);
                Assert.True(kopie.IstZusatzlagerOrt);
                Assert.False(kopie.IstHauptlagerOrt);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // LagerEinrichtung: der Lohnkostensatz bleibt beim Speichern der Lagereinrichtung erhalten.
        [Fact]
        public void LagereinrichtungSpeichertDenLohnkostensatz()
        {
            User u = m.Anmelden();
            try
            {
                // The setup is read with GetEinrichtung and switched into edit mode before the
                // rate is changed.
                LagerEinrichtung e = LagerEinrichtung.GetEinrichtung();
                e.QueryEditmode();
                e.Lohnkostensatz = 42.5m;
                e.Save();
                e.LeaveEditmode();
                // The row with ID 1 is read back; CONCAT renders the decimal with six places, so
                // 42.5 becomes 42.500000.
                Assert.Equal("42.500000", u.Datenbankverbindung.gettext("SELECT CONCAT(fpLohnkostensatz) FROM lagereinrichtung WHERE LagerEinrichtungID=1"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // LagerBereich, wie Folgeartikel: Höhe, Länge, Breite und Tragkraft eines Lagerbereichs mit
        // Nachkommastellen werden beim Laden nicht auf ganze Zahlen gekürzt.
        [Fact]
        public void LagerbereichLaedtMasseMitNachkommastellen()
        {
            User u = m.Anmelden();
            try
            {
                // InsertValues_ID returns the new key; the location is created first because the
                // area refers to it through LagerOrtID.
                int ort = m.Prüfung.InsertValues_ID("lagerort", new Parameter("aBez", "Regallager"));
                // All four measures have decimal places (2.5, 1.25, 0.75, 12.5), so truncation to
                // whole numbers would show up in the assert.
                int bereich = m.Prüfung.InsertValues_ID("lagerbereich", new Parameter("LagerOrtID", ort), new Parameter("aBez", "Fach"),
                    new Parameter("fpHoehe", 2.5m), new Parameter("fpLaenge", 1.25m), new Parameter("fpBreite", 0.75m), new Parameter("tragkraft", 12.5m));
                LagerBereich lb = LagerManager.GetLagerBereich(bereich);
                // One tuple comparison checks all four values; height, length and width are read
                // through .Wert, while load capacity is a plain value.
                Assert.Equal((2.5m, 1.25m, 0.75m, 12.5m), (lb.Höhe.Wert, lb.Länge.Wert, lb.Breite.Wert, lb.Tragkraft));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Lagerkonsistenz, Abgleich bestellt/verfügt: eine Bestellt-Planung von 5 Stück ohne Bestellung wird als
        // Abweichung der Lagerplanung gemeldet (Ist 5, Soll 0).
        [Fact]
        public void KonsistenzpruefungMeldetBestelltPlanungOhneBestellung()
        {
            User u = m.Anmelden();
            try
            {
                var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(u) { Bestandführung = true };
                ba.DefaultVariante.Bezeichnung = "Keil";
                ba.Save();
                ba.LeaveEditmode();
                int v = ba.DefaultVariante.ID;
                // Plans 5 pieces of the new variant with ePlanungsTyp 1 on place 1, while no order
                // for it exists.
                m.Prüfung.nonquery("INSERT INTO lagerplanung (VariantenID, LagerplatzID, ePlanungsTyp, fpMenge) VALUES (?, 1, 1, 5)", new Parameter("v", v));
                var abweichung = Assert.Single(new Lagerkonsistenz().GetBestelltVerfügtAbweichnungen(v));
                // Ist 5 is the planned quantity and Soll 0 the quantity backed by orders.
                Assert.Equal((v, 5m, 0m), (abweichung.ArtikelID, abweichung.BestelltIst, abweichung.BestelltSoll));
                // Removes the article and its warehouse rows again; this runs only when the
                // asserts above pass.
                ArtikelEntfernen(ba.ID, v);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Konsignation, Lieferant: die Entnahme von 3 Stück aus dem Lieferantenkonsignationslager (Auslagern_Inv2,
        // wie Inventur und Kardex-Abgleich buchen) legt ein Verbrauchsobjekt der Wareneingangsposition an; die Verbrauchsliste
        // der Position (VerbrauchsobjektListe, wie Verbrauchsmeldung und Konsignationsliste sie laden) führt es als noch nicht
        // gemeldet mit 3 Stück.
        [Fact]
        public void EntnahmeAusKonsignationslagerErscheintInDerVerbrauchsliste()
        {
            User u = m.Anmelden();
            try
            {
                var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(u) { Bestandführung = true };
                ba.DefaultVariante.Bezeichnung = "Lager-Dichtung";
                ba.Save();
                ba.LeaveEditmode();
                int v = ba.DefaultVariante.ID;
                // The default place for the supplier consignment warehouse type; both the stock
                // and the withdrawal use this place.
                LagerPlatz platz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                // A goods receipt document with one position of 5 pieces gives the stock its
                // source in purchasing.
                int beleg = m.Prüfung.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)WindowsControlLibrary.Belege.BelegTyp.Wareneingang));
                int position = m.Prüfung.InsertValues_ID("einkaufartikelpositionen", new Parameter("BelegID", beleg), new Parameter("fpMenge", 5m));
                // The object of 5 points to the receipt document and its position, which ties the
                // later consumption to that position.
                m.Prüfung.InsertValues_ID("lagereinzelobjekte", new Parameter("VariantenID", v), new Parameter("LagerplatzID", platz.ID), new Parameter("fpMenge", 5m),
                    new Parameter("aBezeichnung", "Lager-Dichtung"), new Parameter("EKFaktorID", 1), new Parameter("EinkaufsBelegID", beleg), new Parameter("EinkaufArtikelPositionenID", position));
                // A matching stock record of 5 on the same place keeps the stock record and the
                // object in step.
                m.Prüfung.InsertValues_ID("lagervariante", new Parameter("VariantenID", v), new Parameter("LagerplatzID", platz.ID), new Parameter("fpBestand", 5m));

                // Withdraws 3 from the consignment place with the GrößterEKP strategy, booked as
                // an inventory movement with record ID 0.
                Lagerverwaltung.Auslagern_Inv2(global::WaWi.Artikel.Artikelstamm.Variante.Load(v), platz, Lagerhaltungsstrategien.GrößterEKP, 3m,
                    new Bewegungsobjekt("Inventur", "INV-22", 0, 0, Bewegungsbereich.Inventur));

                // Loads the consumption list of the receipt position, with false as the last
                // argument.
                var liste = new global::WaWi.Belege.Konsignation.VerbrauchsobjektListe(u, beleg, position, false);
                var objekt = Assert.Single(liste.Positionen);
                // The single entry carries the variant, the withdrawn 3 and a consumption report
                // not yet created.
                Assert.Equal((v, 3m, false), (objekt.VariantenID, objekt.Menge, objekt.Verbrauchsmeldungerstellt));
                // The list total equals the one entry of 3.
                Assert.Equal(3m, liste.menge);
                // Cleanup deletes the consumption objects first, then the position and then the
                // document, so rows that point to the position are gone before it.
                m.Prüfung.nonquery("DELETE FROM verbrauchsobjekte WHERE EinkaufArtikelPositionenID=?", new Parameter("p", position));
                m.Prüfung.nonquery("DELETE FROM einkaufartikelpositionen WHERE EinkaufArtikelPositionenID=?", new Parameter("p", position));
                m.Prüfung.nonquery("DELETE FROM einkaufbeleg WHERE BelegID=?", new Parameter("b", beleg));
                ArtikelEntfernen(ba.ID, v);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Gebinde in Belegpositionen: die Gebindeverteilung ordnet ein Artikelobjekt (4 Stück) einem Gebindeobjekt
        // der Gebindeträgerposition zu und erhöht die Zuordnung später um 2, wie BasisArtikelPosition
        // (SetzeGebindeObjektVerteilungVorschlag, PrüfeGebindeObjektVerteilungZusammenfassungMöglich) sie speichert und liest;
        // das Gebindeobjekt ist dann mit 6 belegt und führt die eine Zuordnung.
        [Fact]
        public void GebindeverteilungSpeichertUndLiestDieZuordnung()
        {
            User u = m.Anmelden();
            try
            {
                // Two order article objects: the container object with quantity 1 and the article
                // object with quantity 4.
                int gebindeObjekt = m.Prüfung.InsertValues_ID("bestellungartikelobjekt", new Parameter("fpMenge", 1m));
                int artikelObjekt = m.Prüfung.InsertValues_ID("bestellungartikelobjekt", new Parameter("fpMenge", 4m));
                var zuordnung = new global::WaWi.Artikel.Gebindeverwaltung.GebindeBestellungArtikelObjektZuordnung(DbConnection.Current)
                {
                    BestellungGebindeObjektID = gebindeObjekt,
                    BestellungArtikelObjektID = artikelObjekt,
                    Menge = 4m
                };
                // The first Save stores the assignment of 4.
                zuordnung.Save();
                zuordnung.Menge += 2m;
                // The second Save must update the same record, since the assert below expects a
                // single assignment with the original ID and quantity 4 + 2 = 6.
                zuordnung.Save();

                // The occupied quantity of the container object is the sum of its assignments,
                // here the single 6.
                Assert.Equal(6m, global::WaWi.Artikel.Gebindeverwaltung.GebindeBestellungArtikelObjektZuordnung.GetGebindeObjektBelegteMenge(gebindeObjekt));
                var geladen = Assert.Single(global::WaWi.Artikel.Gebindeverwaltung.GebindeBestellungArtikelObjektZuordnung.GetZugeordneteArtikelZuordnungen(gebindeObjekt, DbConnection.Current));
                Assert.Equal((zuordnung.ID, artikelObjekt, 6m), (geladen.ID, geladen.BestellungArtikelObjektID, geladen.Menge));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein im Test angelegter Artikel mit seinen Lagerdaten geht wieder, damit seine Nummer frei ist für die Tests dieser
        // Klasse, die Varianten mit fester Nummer anlegen
        private void ArtikelEntfernen(int BasisArtikelID, int VariantenID)
        {
            // Deletes every table keyed by VariantenID, the warehouse tables before varianten
            // itself, and only then the base article.
            foreach (string tabelle in new[] { "lagerplanung", "lagereinzelobjekte", "lagervariante", "lagerbewegung", "varianten" })
                m.Prüfung.nonquery($"DELETE FROM {tabelle} WHERE VariantenID=?", new Parameter("v", VariantenID));
            m.Prüfung.nonquery("DELETE FROM basisartikel WHERE BasisArtikelID=?", new Parameter("b", BasisArtikelID));
        }
    }
}
