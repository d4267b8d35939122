using System;
using System.IO;
using WaWi.Artikel.Artikelstamm;
using WaWi.Belege.Base;
using WaWi.Belege.Verkauf;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Abläufe der Warenwirtschaft, wie ein neuer Anwender sie auf dem ausgelieferten Mandanten (nur Datenbank/ und erster Anwender)
    // beginnt: alles, was der Test braucht, legt er über die Klassen des Programms an
    public class NeuerMandantTests : IClassFixture<WaWiMandant>
    {
        private readonly WaWiMandant m;

        public NeuerMandantTests(WaWiMandant f)
        {
            m = f;
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
        }

        // Ein neuer Artikel (Sammelkonten der FiBu-Einrichtung) und ein neuer Kunde (Fristen, Telefon): das Angebot an den Kunden
        // über 2 Stück zu 10,00 trägt den Verkaufsschlüssel des Artikels, 19 %
        [Fact]
        public void NeuerKundeBekommtEinAngebotUeberEinenNeuenArtikel()
        {
            User u = m.Anmelden();
            try
            {
                var ba = new Basisartikel(u);
                ba.DefaultVariante.Bezeichnung = "Winkel";
                ba.Save();
                ba.LeaveEditmode();
                var kunde = new Kunde { FirmBez1 = "Neukunde GmbH" };
                kunde.QueryEditmode();
                kunde.Save();
                kunde.LeaveEditmode();

                var angebot = new VerkaufsBeleg(BelegTyp.Angebot) { Geschäftspartner = Geschäftspartner.GeschäftspartnerLaden(kunde.ID) };
                var pos = new BasisArtikelPosition(angebot, PositionsTyp.Artikel);
                Belege.ArtikeldatenInPosÜbernehmen(pos, Variante.Load(ba.DefaultVariante.ID));
                pos.Menge = 2m;
                pos.EinzelPreis = 10m;
                pos.Save();
                angebot.Save();
                angebot.LeaveEditmode();
                Assert.Equal(23.80m, BelegController.BelegLaden(angebot.ID).BruttoGesamtWert);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Mit eingerichtetem Dokumentenordner wird ein neues Fahrzeug (ohne vorläufige Dokumenten-ID) gespeichert
        [Fact]
        public void FahrzeugMitDokumentenordnerWirdGespeichert()
        {
            string ordner = Path.Combine(Path.GetTempPath(), "dok_" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(ordner);
            User u = m.Anmelden();
            DokumentenpfadeNeuLaden();
            try
            {
                var pfad = new WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DocPfad(u);
                typeof(WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DocPfad).GetProperty("Allgemein").SetValue(pfad, ordner);   // wie das Fenster
                pfad.Save();
                var fahrzeug = new Logistik.Fuhrpark.Fahrzeug(u) { Fahrzeugnr = "2", Marke = "VW", Typ = "Caddy", Kennzeichen = "K-XY 1", HalterName = "Mandant" };
                fahrzeug.AnschriftHalter.Straße = "Ring 1";
                fahrzeug.AnschriftHalter.Plz = "50667";
                fahrzeug.AnschriftHalter.Ort = "Köln";
                fahrzeug.Save();
                Assert.Equal("K-XY 1", m.Prüfung.gettext("SELECT aKennzeichen FROM fahrzeug WHERE FahrzeugID=?", new DatabaseLibrary.Parameter("id", fahrzeug.ID)));
                Assert.True(Directory.Exists(ordner));
            }
            finally
            {
                DokumentenpfadeNeuLaden();
                u.LogoutEx(true);
                Directory.Delete(ordner, true);
            }
        }

        // die Dokumentenpfade hält das Programm einmal je Prozess (ein Mandant je Prozess): neu aus dem Mandanten laden
        private static void DokumentenpfadeNeuLaden()
        {
            var typ = typeof(WindowsControlLibrary.SpecialControls.Dokumentenverwaltung.DocPfad);
            var statisch = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            typ.GetField("zdt", statisch).SetValue(null, null);
            typ.GetField("initialized", statisch).SetValue(null, false);
        }
    }
}
