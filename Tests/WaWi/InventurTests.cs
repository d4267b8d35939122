using DatabaseLibrary;
using WaWi.Artikel.Inventur;
using WaWi.Artikel.Lagerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Inventur, mit dem Mandanten und der Anmeldung der BelegAblaufTests (die Inventurvariante liest die
    // Mandantenwährung)
    public partial class BelegAblaufTests
    {
        // Eine neue Inventur nimmt ein Lagereinzelobjekt (5 Stück auf dem Standardplatz) als Inventurvariante auf; die
        // Startzählliste übernimmt sie, und die Positionen der Zählliste laden sie mit Sollmenge und Lagerplatz.
        [Fact]
        public void InventurvarianteEinesLagerobjektsInDerZaehlliste()
        {
            m.Prüfung.nonquery("INSERT INTO basisartikel (BasisArtikelID, EKFaktorID, VkEinheitID) VALUES (801, 1, 32)");
            m.Prüfung.nonquery("INSERT INTO varianten (VariantenID, BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (801, 801, '', 'IV-801', 'Mutter')");
            m.Prüfung.nonquery("INSERT INTO lagereinzelobjekte (LagerObjektID, VariantenID, LagerplatzID, fpMenge) VALUES (801, 801, 1, 5)");
            var inv = new Inventur(u) { Bezeichnung = "Stichtag" };
            inv.Save();
            var iv = new InventurVariante(inv, new LagerEinzelobjekt(801));
            int liste = Zählliste.CreateStandardStartZählliste(u, new ZähllistenOption { art = ZähllistenAuswahlArt.Anzahl }, inv, 1);
            var geladen = Assert.Single(InventurVariante.Auflisten(u, new Zählliste(u, liste)));
            Assert.Equal((iv.InventurVarianteID, 5m, 1), (geladen.InventurVarianteID, geladen.SollMenge, geladen.LagerplatzID));
        }

        // Inventur.cs: die Fehlmengenbasis einer gespeicherten Inventur wird geladen und beim Speichern der
        // Rahmenwerte nicht durch die Vorgabe ersetzt.
        [Fact]
        public void InventurBehaeltIhreFehlmengenbasis()
        {
            var inv = new Inventur(u) { Bezeichnung = "Fehlmengen", Fehlmengenbasis = Fehlmengenbasis.GroessterEKP };
            inv.Save();
            inv.RahmenwerteSpeichern();
            var geladen = new Inventur(u, inv.InventurID);
            Assert.Equal(Fehlmengenbasis.GroessterEKP, geladen.Fehlmengenbasis);
            geladen.InventurBeiNullbestand = true;
            geladen.RahmenwerteSpeichern();
            Assert.Equal(Fehlmengenbasis.GroessterEKP, new Inventur(u, inv.InventurID).Fehlmengenbasis);
        }

        // LagerbuchungAuswahl.cs, Umlagerungsliste.cs: zwei gespeicherte Umlagerungen einer Inventur (derselbe
        // Artikel ohne Chargen- und Zeichnungsnummer, Platz 1 nach Platz 2) werden aufgelistet und stehen in der
        // Umlagerungsliste auch bei Aufzählung nach Charge und Zeichnung in einer Zeile.
        [Fact]
        public void UmlagerungenEinerInventurAufgelistet()
        {
            int artikel = Neu("INSERT INTO basisartikel (EKFaktorID, VkEinheitID) VALUES (1, 32)");
            int variante = Neu("INSERT INTO varianten (BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (?, '', 'UL-4701', 'Scharnier')", new Parameter("a", artikel));
            var inv = new Inventur(u) { Bezeichnung = "Umlagerung" };
            inv.Save();
            foreach (decimal menge in new[] { 2m, 3m })
                m.Prüfung.nonquery("INSERT INTO inventurlagerbuchung (InventurID, VariantenID, AusgangsLOPlatzID, ZielLOPlatzID, fpUmlagerungsmenge, aVariantenBezeichnung, aVariantenBezeichnung2, " +
                    "aVariantenNummer, aHerstellernummer, aKommentar, aAusgangsLagerBezeichnung, aZielLagerBezeichnung, aSeriennummer, aChargennummer, aZeichnungsnummer, aZeichnungsnummerStamm, dateAusgang, dateEingang) " +
                    "VALUES (?, ?, 1, 2, ?, 'Scharnier', '', 'UL-4701', '', '', '', '', '', '', '', '', NOW(), NOW())", new Parameter("inv", inv.InventurID), new Parameter("v", variante), new Parameter("menge", menge));

            var auswahl = new LagerbuchungAuswahl();
            auswahl.Auflisten(u, inv.InventurID);
            Assert.Equal(2, auswahl.InventurVarianteList.Count);

            var liste = new Umlagerungsliste(u, inv.InventurID);
            foreach (var art in new[] { AufzählungsArt.ChargeZeichnung, AufzählungsArt.SerieChargeZeichnung })
            {
                liste.aufzählart = art;
                liste.ErmittleArtikelpositionen();
                Assert.Equal(2, Assert.Single(liste.Artikelpositionen).InvLBListe.Count);
            }
        }

        // LagerbuchungAuswahl.cs: zwei Artikel werden von Platz 1 nach Platz 2 umgelagert; beim zweiten liegt das
        // Lagereinzelobjekt auf Platz 2, der Bestand auf Platz 1. Die Lagerkorrektur legt das Objekt nach Platz 1,
        // das Speichern bricht ab, und die Umlagerung des ersten Artikels bleibt ungebucht.
        [Fact]
        public void UmlagerungNachLagerkorrekturOhneBuchungen()
        {
            var inv = new Inventur(u) { Bezeichnung = "Lagerkorrektur" };
            inv.Save();
            var auswahl = new LagerbuchungAuswahl(inv)
            { ausgangsLagerOrtID = 1, ausgangsLOBereichID = 1, ausgangsLOPlatzID = 1, ziellagerOrtID = 1, zielLOBereichID = 2, zielLOPlatzID = 2, umlagerungsmenge = 2 };
            int objekt = 0;
            foreach (int leoPlatz in new[] { 1, 2 })
            {
                int artikel = Neu("INSERT INTO basisartikel (EKFaktorID, VkEinheitID) VALUES (1, 32)");
                auswahl.varianteID = Neu("INSERT INTO varianten (BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (?, '', ?, 'Winkel')", new Parameter("a", artikel), new Parameter("n", "LK-" + leoPlatz));
                Neu("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (?, 1, 5)", new Parameter("v", auswahl.varianteID));
                objekt = Neu("INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge) VALUES (?, ?, 5)", new Parameter("v", auswahl.varianteID), new Parameter("p", leoPlatz));
                auswahl.Selektion();
            }
            Assert.Equal(2, auswahl.ArtikelIDList.Count);

            Assert.False(auswahl.Save(new WindowsControlLibrary.Base.Helper.ZephirBackgroundWorker_OBSOLETE { WorkerSupportsCancellation = true }));
            Assert.Equal((0L, 1), (System.Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM inventurlagerbuchung WHERE InventurID=?", new Parameter("i", inv.InventurID))),
                System.Convert.ToInt32(m.Prüfung.getScalar("SELECT LagerplatzID FROM lagereinzelobjekte WHERE LagerObjektID=?", new Parameter("o", objekt)))));
        }

        // Z_hllistenPositionsTag.cs: eine der Position zugewiesene Istmenge wird von ihr auch zurückgegeben.
        [Fact]
        public void ZaehllistenpositionNimmtIstmengeAn()
        {
            int artikel = Neu("INSERT INTO basisartikel (EKFaktorID, VkEinheitID) VALUES (1, 32)");
            int variante = Neu("INSERT INTO varianten (BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (?, '', 'ZP-4711', 'Riegel')", new Parameter("a", artikel));
            int objekt = Neu("INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge) VALUES (?, 1, 5)", new Parameter("v", variante));
            var inv = new Inventur(u) { Bezeichnung = "Istmenge" };
            inv.Save();
            var position = new ZähllistenPositionsTag(new InventurVariante(inv, new LagerEinzelobjekt(objekt)));
            position.IstMenge = 7;
            Assert.Equal(7m, position.IstMenge);
        }

        // InventurVariante.cs, wie Folgeartikel: die Inventurvariante einer Lagervariante mit 2,5 Stück Bestand
        // übernimmt 2,5 als Sollmenge (und Istmenge), nicht die ganze Zahl 2.
        [Fact]
        public void InventurvarianteEinerLagervarianteMitNachkommastellen()
        {
            int artikel = Neu("INSERT INTO basisartikel (EKFaktorID, VkEinheitID) VALUES (1, 32)");
            int variante = Neu("INSERT INTO varianten (BasisArtikelID, aAddon, aArtikelNummer, aBez) VALUES (?, '', 'IV-4721', 'Kabel')", new Parameter("a", artikel));
            int lagervariante = Neu("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (?, 1, 2.5)", new Parameter("v", variante));
            var inv = new Inventur(u) { Bezeichnung = "Meterware" };
            inv.Save();
            var iv = new InventurVariante(inv, variante, lagervariante);
            Assert.Equal((2.5m, 2.5m, 1), (iv.SollMenge, iv.IstMenge, iv.LagerplatzID));
        }

        // legt eine Zeile an und gibt ihre vergebene ID zurück (feste IDs stoßen mit den IDs zusammen, die das Programm
        // in anderen Tests desselben Mandanten vergibt)
        private int Neu(string sql, params Parameter[] werte) => System.Convert.ToInt32(m.Prüfung.getScalar(sql + "; SELECT LAST_INSERT_ID()", werte));
    }
}
