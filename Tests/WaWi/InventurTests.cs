using WaWi.Artikel.Inventur;
using WaWi.Artikel.Lagerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Issue 9, Job 10 (Inventur), mit dem Mandanten und der Anmeldung der BelegJobTests (die Inventurvariante liest die
    // Mandantenwährung)
    public partial class BelegJobTests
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
    }
}
