using System;
using System.Linq;
using DatabaseLibrary;
using Tests.ReWe;
using WaWi.Belege.Base;
using WaWi.Belege.Kommissionierlisten;
using WaWi.Belege.Verkauf;
using WindowsControlLibrary.Belege;
using Xunit;

namespace Tests.WaWi
{
    // Issue 10, Jobs 8 und 9 der Belege; Mandant, Anmeldung und Stammdaten richtet BelegJobTests ein, Artikel 1 ist die Artikelvorlage des Schemas.
    public class BelegJob2Tests : IClassFixture<ReWeMandant>, IDisposable
    {
        private readonly ReWeMandant m;
        private readonly BelegJobTests einrichtung;
        private readonly int kunde, stschl;

        public BelegJob2Tests(ReWeMandant f)
        {
            m = f;
            einrichtung = new BelegJobTests(f);
            kunde = Convert.ToInt32(m.Prüfung.getScalar("SELECT KundenID FROM kunden WHERE Nummer=10001"));
            stschl = Convert.ToInt32(m.Prüfung.getScalar("SELECT StSchlVerkaufID FROM fibuparameter"));
        }

        public void Dispose() => einrichtung.Dispose();

        // ein gespeicherter Beleg des Typs an den Kunden mit einer Position über Menge Stück des Artikels 1 (wahlweise in Verkaufskonsignation)
        private VerkaufsBeleg Beleg(BelegTyp Typ, decimal Menge, bool Konsignation = false)
        {
            var beleg = new VerkaufsBeleg(Typ);
            beleg.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            var pos = new BasisArtikelPosition(beleg, PositionsTyp.Artikel);
            pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(1);
            pos.Bezeichnung1 = "Schraube";
            pos.Menge = Menge;
            pos.EinzelPreis = 10m;
            pos.Steuerschlüssel = beleg.SteuerschlüsselTest(stschl);
            pos.VerkaufKonsignation = Konsignation;
            pos.Save();
            beleg.Save();
            return beleg;
        }

        // Ein neuer Lagerartikel (ohne Herstellernummer) mit 10 Stück auf dem Standardplatz des ausgelieferten Lagers: ein
        // Auftrag in Verkaufskonsignation über 3 Stück übernimmt ihn als Position, und sein Lieferschein bucht sie von diesem
        // Platz auf den Standardplatz des Warenausgangs (Lagertyp 3) um.
        [Fact]
        public void LieferscheinEinesLagerartikelsBuchtVomStandardplatz()
        {
            var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(WindowsControlLibrary.Benutzerverwaltung.User.Current) { Bestandführung = true, LagerplatzFührung = true };
            ba.DefaultVariante.Bezeichnung = "Winkel";
            ba.Save();
            ba.LeaveEditmode();
            int v = ba.DefaultVariante.ID;
            m.Prüfung.nonquery("INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge) VALUES (?, 1, 10)", new Parameter("v", v));
            m.Prüfung.nonquery("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (?, 1, 10)", new Parameter("v", v));
            m.Prüfung.nonquery("UPDATE varianten SET fpBestand=10 WHERE VariantenID=?", new Parameter("v", v));

            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            auftrag.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            var pos = new BasisArtikelPosition(auftrag, PositionsTyp.Artikel);
            pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(v);
            pos.Menge = 3m;
            pos.EinzelPreis = 10m;
            pos.Steuerschlüssel = auftrag.SteuerschlüsselTest(stschl);
            pos.VerkaufKonsignation = true;
            pos.Save();
            // die Lagerplanung der Position, wie sie der Abschluss eines Hauptbelegs bucht (BelegBase.Abgeschlossen)
            pos.Lagerplanung_buchen(true);
            auftrag.Save();
            auftrag.LeaveEditmode();
            new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null).LeaveEditmode();
            Assert.Equal(new[] { "1:7.000000", "4:3.000000" }, m.Prüfung.getSingleColumn("SELECT CONCAT(LagerplatzID, ':', SUM(fpMenge)) FROM lagereinzelobjekte WHERE VariantenID=? GROUP BY LagerplatzID ORDER BY LagerplatzID",
                new Parameter("v", v)).Cast<object>().Select(o => o.ToString()).ToArray());
        }

        // Issue 26: ein Lagerartikel mit 5 Stück auf dem Standardplatz wird beauftragt (3, ohne Konsignation); der Lieferschein
        // aus dem Auftrag bucht die 3 Stück vom Standardplatz auf den Standardplatz des Warenausgangs (Lagertyp 3) um, die
        // Rechnung zum Lieferschein bucht sie dort aus; die Lagerbewegungen zeigen beide Schritte.
        [Fact]
        public void LieferscheinBuchtLagerartikelInDenWarenausgang()
        {
            var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(WindowsControlLibrary.Benutzerverwaltung.User.Current) { Bestandführung = true, LagerplatzFührung = true };
            ba.DefaultVariante.Bezeichnung = "Mutter";
            ba.Save();
            ba.LeaveEditmode();
            int v = ba.DefaultVariante.ID;
            m.Prüfung.nonquery("INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge) VALUES (?, 1, 5)", new Parameter("v", v));
            m.Prüfung.nonquery("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (?, 1, 5)", new Parameter("v", v));
            m.Prüfung.nonquery("UPDATE varianten SET fpBestand=5 WHERE VariantenID=?", new Parameter("v", v));

            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            auftrag.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            var pos = new BasisArtikelPosition(auftrag, PositionsTyp.Artikel);
            pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(v);
            pos.Menge = 3m;
            pos.EinzelPreis = 10m;
            pos.Steuerschlüssel = auftrag.SteuerschlüsselTest(stschl);
            pos.Save();
            // die Lagerplanung einer von Hand erfassten Position bucht das Belegfenster (oder der Abschluss, BelegBase.Abgeschlossen)
            pos.Lagerplanung_buchen(true);
            auftrag.Save();
            auftrag.LeaveEditmode();
            BelegBase ls = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            ls.LeaveEditmode();
            Assert.Equal(new[] { "1:2.000000", "4:3.000000" }, Spalte("SELECT CONCAT(LagerplatzID, ':', SUM(fpMenge)) FROM lagereinzelobjekte WHERE VariantenID=? GROUP BY LagerplatzID ORDER BY LagerplatzID", v));
            new Belegüberführung().Komplettüberführung(null, ls, BelegTyp.Ausgangsrechnung, false, null, null).LeaveEditmode();
            Assert.Equal(new[] { "1:0:3.000000:Lieferschein", "4:1:3.000000:Lieferschein", "4:0:3.000000:Ausgangsrechnung" },
                Spalte("SELECT CONCAT_WS(':', LagerplatzID, bBewegungTyp, fpMenge, aBelegTyp) FROM lagerbewegung WHERE VariantenID=? ORDER BY LagerbewegungID", v));
        }

        private string[] Spalte(string Sql, int VariantenID) =>
            m.Prüfung.getSingleColumn(Sql, new Parameter("v", VariantenID)).Cast<object>().Select(o => o.ToString()).ToArray();

        // Job 8: die Kommissionierliste des Kunden liest die offene Auftragsposition (5 Stück); 3 davon werden geliefert,
        // der erzeugte Lieferschein trägt sie, und die Auftragsposition hat danach 3 abgerufen.
        [Fact]
        public void KommissionierlisteWirdZumLieferschein()
        {
            VerkaufsBeleg auftrag = Beleg(BelegTyp.Auftrag, 5m);
            auftrag.LeaveEditmode();
            var kunde = (global::WaWi.Geschäftspartner.Kunde)auftrag.Geschäftspartner;
            var liste = new Kommissionierliste(kunde, null, null, null, new WindowsControlLibrary.Base.Helper.Token());
            liste.Auslesen(Daten.ProgressDialogNone.Instanz);
            KommissionierlistenPosition pos = Assert.Single(liste.Positionen.Values, p => p.BelegID == auftrag.ID);
            Assert.Equal(5m, pos.Restbedarf);
            pos.Liefermenge = 3m;

            Assert.True(liste.LieferscheinErzeugen(pos.LiefAnschrID, kunde));
            liste.DatensatzsperrenAufheben();
            int ls = Convert.ToInt32(m.Prüfung.getScalar("SELECT MAX(BelegID) FROM einkaufbeleg WHERE BelegTyp=?", new Parameter("t", BelegTyp.Lieferschein)));
            Assert.Equal(3m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT SUM(fpMenge) FROM einkaufartikelpositionen WHERE BelegID=?", new Parameter("b", ls))));
            Assert.Equal(3m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpAbgerufeneMenge FROM bestellungartikelpositionen WHERE BestellungArtikelPositionenID=?", new Parameter("p", pos.ArtikelpositionID))));
        }

        // Job 9: ein Auftrag in Verkaufskonsignation (5 Stück) wird zum Lieferschein; die Konsignationsliste des Kunden führt
        // dessen Position mit 5 offen, der Kunde meldet 2 verbraucht, und der Abruf erzeugt einen Auftrag über 2 Stück,
        // die als abgerufen an der Lieferscheinposition stehen (28.4: Artikel 1 hat kein Gewicht).
        [Fact]
        public void KonsignationslisteRuftVerbrauchAlsAuftragAb()
        {
            VerkaufsBeleg auftrag = Beleg(BelegTyp.Auftrag, 5m, true);
            auftrag.LeaveEditmode();
            BelegBase ls = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            ls.LeaveEditmode();
            var kunde = (global::WaWi.Geschäftspartner.Kunde)auftrag.Geschäftspartner;
            var liste = new global::WaWi.Belege.Konsignation.Konsignationsliste(kunde, null, null, null);
            liste.Initialisiere();
            var daten = new global::WaWi.Belege.Konsignation.ThreadSteuerelementDaten();
            liste.AuslesenVerkauf(new WindowsControlLibrary.Base.Helper.ZephirBackgroundWorker_OBSOLETE(), new System.ComponentModel.DoWorkEventArgs(daten));
            Assert.Empty(daten.meldungen);
            var pos = Assert.Single(liste.Positionen.Values, p => p.BelegID == ls.ID);
            Assert.Equal(5m, pos.Restbedarf);
            pos.Abrufmenge = 2m;

            Assert.True(liste.AbrufErzeugen(kunde.ID, kunde));
            liste.DatensatzsperrenAufheben();
            int abruf = Convert.ToInt32(m.Prüfung.getScalar("SELECT MAX(BelegID) FROM einkaufbeleg WHERE BelegTyp=?", new Parameter("t", BelegTyp.Auftrag)));
            Assert.Equal(2m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT SUM(fpMenge) FROM einkaufartikelpositionen WHERE BelegID=?", new Parameter("b", abruf))));
            Assert.Equal(2m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpAbgerufeneMenge FROM einkaufartikelpositionen WHERE EinkaufArtikelPositionenID=?", new Parameter("p", pos.ArtikelpositionID))));
        }
    }
}
