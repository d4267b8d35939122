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
    // Lagerjobs der Warenwirtschaft (Issue 9) hinter der Anmeldung; eigener Mandant (WaWiMandant) je Testklasse.
    public class LagerTests : IClassFixture<WaWiMandant>
    {
        private readonly WaWiMandant m;

        public LagerTests(WaWiMandant f) => m = f;

        // Job 8: Einlagerung und Auslagerung schreiben die Lagerhistorie; die Bewegungsabfrage zeigt die Auslagerung
        // negativ und den Saldo aus Vorbestand und Menge.
        [Fact]
        public void EinUndAuslagerungSchreibenDieLagerhistorie()
        {
            User u = m.Anmelden();
            try
            {
                var bo = new Bewegungsobjekt("Inventur", "INV-7", 7, 0, Bewegungsbereich.Inventur);
                Lagerbewegung.LagerBewegungBuchen(u.Datenbankverbindung, 10, 0, "Haupt/Halle/Regal A", 1, bo, "V-1", 1, "", "C1", "", "", "", true);
                Lagerbewegung.LagerBewegungBuchen(u.Datenbankverbindung, 3, 10, "Haupt/Halle/Regal A", 1, bo, "V-1", 1, "", "C1", "", "", "", false);

                string sql = new Lagerbewegung { LagerPlatzID = 1 }.ErstelleBewegungsAbfrage() + " ORDER BY bew.LagerbewegungID";
                using (IDataReaderEx r = u.Datenbankverbindung.getResultReaderEx(sql))
                {
                    Assert.True(r.Read());
                    Assert.Equal(10m, r.GetDecimal("fpMenge"));
                    Assert.Equal(10m, r.GetDecimal("fpSaldo"));
                    Assert.Equal(7, r.GetInt32("InventurID"));
                    Assert.Equal("C1", r.GetString("aChargenNummer"));
                    Assert.True(r.Read());
                    Assert.Equal(-3m, r.GetDecimal("fpMenge"));
                    Assert.Equal(7m, r.GetDecimal("fpSaldo"));
                    Assert.False(r.Read());
                }
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Job 8: Bestand einer Charge aus den Lagereinzelobjekten: ohne Fertigungsauftrags- und Nullmengen-Objekte,
        // je Lagerplatz oder (Lagerplatz 0) über alle Plätze.
        [Fact]
        public void BestandEinerChargeZaehltNurFreieObjekte()
        {
            m.Sql("INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge, aChargennummer, FapID, xNullMengeFlag) VALUES " +
                  "(1, 1, 5, 'B1', NULL, 0), (1, 2, 2, 'B1', NULL, 0), (1, 1, 4, 'B1', 9, 0), (1, 1, 3, 'B1', NULL, 1), (1, 1, 8, 'B2', NULL, 0);");
            User u = m.Anmelden();
            try
            {
                Assert.Equal(5m, Lagerverwaltung.Bestand(1, "B1", 1));
                Assert.Equal(7m, Lagerverwaltung.Bestand(1, "B1", 0));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Job 11: die Seriennummernsuche im Lager findet die Lagereinzelobjekte, deren Seriennummer den Suchtext enthält,
        // ohne leere Objekte.
        [Fact]
        public void SeriennummernsucheFindetLagerobjekte()
        {
            m.Sql("INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge, aSeriennummer) VALUES " +
                  "(1, 1, 1, 'SN-100'), (1, 2, 1, 'SN-200'), (1, 1, 0, 'SN-300'), (1, 1, 1, 'XN-400');");
            User u = m.Anmelden();
            try
            {
                string sql = new SerialSuchGenerator("SN-", SerialSuchArt.Seriennummer, new List<SerialSuchOrt> { SerialSuchOrt.Lager },
                    null, null, null, null).GetQuery() + " ORDER BY aSerial";
                var gefunden = new List<string>();
                using (IDataReaderEx r = u.Datenbankverbindung.getResultReaderEx(sql))
                    while (r.Read())
                        gefunden.Add(r.GetString("aSerial"));
                Assert.Equal(new[] { "SN-100", "SN-200" }, gefunden.ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Job 9: die LEO/LV-Prüfung findet einen Bestand, der beim Lagerplatz der Lagervariante steht, dessen
        // Lagereinzelobjekt aber auf einem anderen Platz liegt, und die Korrektur legt das Objekt auf den Platz um.
        [Fact]
        public void KonsistenzpruefungFindetUndKorrigiertFalschenLagerplatz()
        {
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (2, 1, 'V-2', 'Mutter');\n" +
                  "INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge) VALUES (2, 1, 5);\n" +
                  "INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (2, 2, 5);");
            User u = m.Anmelden();
            try
            {
                Assert.Equal(0m, Lagerkonsistenz.LEO_LV_MengenChecker(2));
                var abweichung = Lagerkonsistenz.LEO_LV_Checker(2, 0.0001m);
                Assert.Equal(-5m, abweichung[1]);
                Assert.Equal(5m, abweichung[2]);
                Assert.Equal(0, Lagerkonsistenz.LEO_LV_Cleaner(2));
                Assert.Empty(Lagerkonsistenz.LEO_LV_Checker(2, 0.0001m));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Job 8 (Lieferbarkeit): die Lieferbarkeit aller offenen Bestellungen; eine Position eines Artikels mit 4 Stück Bestand
        // ist mit dieser Menge lieferbar, ihr Beleg lieferfertig.
        [Fact]
        public void LieferbarkeitOffenerBestellungenAusDemBestand()
        {
            m.Sql("INSERT INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez, fpBestand) VALUES (3, 1, 'V-3', 'Scheibe', 4);\n" +
                  $"INSERT INTO einkaufbeleg (BelegID, BelegTyp) VALUES (31, {(int)WindowsControlLibrary.Belege.BelegTyp.Bestellung});\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, ArtikelID, fpMenge) VALUES (311, 31, 3, 10);");
            User u = m.Anmelden();
            try
            {
                Lagerverwaltung.UpdateBelegeLieferbarkeit((global::WaWi.Belege.Interfaces.IBeleg)null);
                Assert.Equal("4.000000 1", u.Datenbankverbindung.gettext("SELECT CONCAT(p.Lieferfertig, ' ', b.bLieferfertig) FROM bestellungartikelpositionen p JOIN einkaufbeleg b ON b.BelegID=p.BestellungID WHERE p.BestellungArtikelPositionenID=311"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Job 10: eine gespeicherte Inventur lädt Art, Nummer und Einstellungen; ihre Lagerbewegungen buchen gegen sie
        // (immer Bereich Inventur, Inventurnummer, InventurID).
        [Fact]
        public void InventurLaedtUndBuchtGegenSich()
        {
            m.Sql("INSERT INTO inventur (InventurID, aNummer, aBezeichnung, aInfo, eArt, eStatus, eWertbasis, bChargennummer, dateStart, dateAbschluss) " +
                  "VALUES (5, 42, 'Jahresinventur', '', 3, 0, 0, 1, NOW(), NOW());");
            User u = m.Anmelden();
            try
            {
                var inv = new Inventur(u, 5);
                Assert.Same(Art.Lagerbuchung, inv.Art);
                Assert.Equal(42, inv.InventurNr);
                Assert.True(inv.ChargennummerVerwaltung);
                Bewegungsobjekt bo = inv.GetBewegungsObjekt(Bewegungsbereich.Produktion);
                Assert.Equal("42", bo.ZielBelegNr);
                Assert.Equal(5, bo.LBDatensatzID);
                Assert.Same(Bewegungsbereich.Inventur, bo.Bewegungsbereich);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Issue 33.6: ein neuer Lagerartikel mit 9 Stück auf dem Standardplatz des ausgelieferten Lagers und Mindestbestand 10
        // erscheint in den Bestellvorschlägen nach Mindestbestand.
        [Fact]
        public void BestellvorschlagUnterMindestbestandImStandardlager()
        {
            User u = m.Anmelden();
            try
            {
                var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(u) { Bestandführung = true, LagerplatzFührung = true };
                ba.DefaultVariante.Bezeichnung = "Dübel";
                ba.Save();
                ba.LeaveEditmode();
                int v = ba.DefaultVariante.ID;
                m.Prüfung.nonquery("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand, fpMinbestand) VALUES (?, 1, 9, 10)", new Parameter("v", v));
                var liste = new global::WaWi.Belege.Bedarfsliste.Bestellvorschläge().BestellvorschlägeLaden(global::WaWi.Belege.Bedarfsliste.ArtikelBedarfsAlgorithmus.MinBestand,
                    false, false, false, true, true, false, false, false, false, false, null, -1, v, false, 0, "", false);
                Assert.Single(liste, x => x.ArtikelID == v);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
