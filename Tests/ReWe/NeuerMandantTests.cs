using System;
using FiBuModul.Base;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.ReWe
{
    // Erste Schritte auf einem Mandanten nur aus Datenbank/: Geschäftspartner, die das Programm anlegt,
    // und das erste Kassenbuch, hinter der Anmeldung
    public class NeuerMandantTests : IClassFixture<ReWeMandant>, IDisposable
    {
        private readonly User u;

        public NeuerMandantTests(ReWeMandant f)
        {
            u = f.Anmelden();
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
        }

        public void Dispose() => u.LogoutEx(true);

        private static T Neu<T>(T Partner) where T : Geschäftspartner
        {
            Partner.QueryEditmode();
            Partner.Save();
            Partner.LeaveEditmode();
            return Partner;
        }

        // Kunde und Lieferant bekommen Nummern aus getrennten Kreisen (Debitoren, Kreditoren) und damit je ihr Personenkonto,
        // das die Buchung über die Nummer findet
        [Fact]
        public void KundeUndLieferantHabenJeIhrPersonenkonto()
        {
            var lieferant = Neu(new Lieferant { FirmBez1 = "Lieferant GmbH" });
            var kunde = Neu(new Kunde { FirmBez1 = "Kunde GmbH" });

            Assert.NotEqual(lieferant.Nummer, kunde.Nummer);
            Assert.Equal(new Kunde(kunde.ID).KontoID, PersonKonto.PersonKontoLaden(kunde.Nummer, KontoArt.Kunde).ID);
        }

        // ein neuer Geschäftspartner hat seine Fristen ("0" Tage) und bekommt einen Beleg
        [Fact]
        public void NeuerLieferantBekommtEineBestellung()
        {
            var lieferant = Neu(new Lieferant { FirmBez1 = "Frist GmbH" });

            var bestellung = new global::WaWi.Belege.Einkauf.EinkaufsBeleg(BelegTyp.Bestellung);
            bestellung.Geschäftspartner = Geschäftspartner.GeschäftspartnerLaden(lieferant.ID);
            Assert.Equal(0, bestellung.Geschäftspartner.AuftragsbestätigungsfristTage);
            bestellung.Discard();
        }

        // das erste Kassenbuch (ohne Gegenkonto) wird in der Periode der ersten Einrichtung gespeichert und geladen
        [Fact]
        public void KassenbuchOhneGegenkontoGespeichertUndGeladen()
        {
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            // wie das Kassenbuchfenster: anlegen, bearbeiten, Werte eintragen, speichern
            var buch = new ReWeModul.Kassenbuch.Kassenbuch(u);
            buch.QueryEditmode();
            buch.Bezeichnung = "Hauptkasse";
            buch.Anfangsbestand = 100m;
            buch.Sachkonto = (FiBuModul.Sachkonto.SachKonto)fp.Hauptkassekonto;
            Assert.True(buch.Save());
            buch.LeaveEditmode();

            var geladen = new ReWeModul.Kassenbuch.Kassenbuch(u, buch.ID);
            Assert.Equal(("Hauptkasse", 100m), (geladen.Bezeichnung, geladen.Anfangsbestand));
            Assert.Null(geladen.GegenKonto);
        }
    }
}
