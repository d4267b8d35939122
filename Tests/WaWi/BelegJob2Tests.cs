using System;
using System.Linq;
using DatabaseLibrary;
using Tests.ReWe;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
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

        // Issue 46 (Belege.cs): der Abrufauftrag aus der Konsignationsliste (2 von 5 Stück des Lieferscheins) zeigt
        // als Folgebeleg den Lieferschein des ursprünglichen Auftrags (die Abfrage las die Einheit aus einem nicht verbundenen Alias).
        [Fact]
        public void FolgebelegeEinesAbrufauftragsZeigenDenLieferschein()
        {
            VerkaufsBeleg auftrag = Beleg(BelegTyp.Auftrag, 5m, true);
            auftrag.LeaveEditmode();
            BelegBase ls = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            ls.LeaveEditmode();
            var kunde = (global::WaWi.Geschäftspartner.Kunde)auftrag.Geschäftspartner;
            var liste = new global::WaWi.Belege.Konsignation.Konsignationsliste(kunde, null, null, null);
            liste.Initialisiere();
            liste.AuslesenVerkauf(new WindowsControlLibrary.Base.Helper.ZephirBackgroundWorker_OBSOLETE(), new System.ComponentModel.DoWorkEventArgs(new global::WaWi.Belege.Konsignation.ThreadSteuerelementDaten()));
            Assert.Single(liste.Positionen.Values, p => p.BelegID == ls.ID).Abrufmenge = 2m;
            Assert.True(liste.AbrufErzeugen(kunde.ID, kunde));
            liste.DatensatzsperrenAufheben();
            int abruf = Convert.ToInt32(m.Prüfung.getScalar("SELECT MAX(BelegID) FROM einkaufbeleg WHERE BelegTyp=?", new Parameter("t", BelegTyp.Auftrag)));

            var folge = Belege.FolgeBelegPosInfosLaden(BelegController.BelegLaden(abruf, false));
            var info = Assert.Single(folge.Values);
            Assert.Equal(ls.ID, info.BelegID);
            Assert.Equal(5m, info.Menge);
        }

        // Issue 46 (PositionsCollection.cs): RemoveWhere nimmt die Artikelposition eines Auftrags auch aus dessen
        // Artikelpositionen (sie blieb dort und in den ID-Verzeichnissen stehen).
        [Fact]
        public void RemoveWhereNimmtDieArtikelpositionAusDerArtikelansicht()
        {
            VerkaufsBeleg auftrag = Beleg(BelegTyp.Auftrag, 5m);
            IArtikelPosition pos = Assert.Single(auftrag.ArtikelPositionen);
            auftrag.Positionen.RemoveWhere(p => p == pos);
            Assert.Empty(auftrag.ArtikelPositionen);
            Assert.Null(auftrag.ArtikelPositionen.GetByID(pos.ID, true));
            auftrag.LeaveEditmode();
        }

        // Issue 46 (FolgeArtikelPosition.3.cs und PositionsCollection.cs): eine Lieferscheinposition, deren Beleg
        // freigegeben wurde, lädt ihn beim Lesen neu (das warf eine NullReferenceException) und steht dann selbst in seinen
        // Artikelpositionen, auch unter ihrer ID (das ID-Verzeichnis hielt die geladene Kopie).
        [Fact]
        public void FolgepositionOhneBelegLaedtIhnNeu()
        {
            VerkaufsBeleg auftrag = Beleg(BelegTyp.Auftrag, 5m);
            auftrag.LeaveEditmode();
            BelegBase ls = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            ls.LeaveEditmode();
            var pos = (FolgeArtikelPosition)Assert.Single(BelegController.BelegLaden(ls.ID, false).ArtikelPositionen);
            pos.Dispose();
            IBeleg geladen = pos.Beleg;
            Assert.Equal(ls.ID, geladen.ID);
            Assert.Same(pos, Assert.Single(geladen.ArtikelPositionen));
            Assert.Same(pos, geladen.ArtikelPositionen.GetByID(pos.ID, false));
        }

        // Issue 46 (SuperPosition.cs): ein Positionsset aus einer Lieferscheinposition meldet, ob der Vorgang
        // abgeschlossen ist, wie seine Position (das warf eine KeyNotFoundException).
        [Fact]
        public void PositionssetMeldetVorgangabgeschlossenSeinerPosition()
        {
            VerkaufsBeleg auftrag = Beleg(BelegTyp.Auftrag, 5m);
            auftrag.LeaveEditmode();
            BelegBase ls = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            ls.LeaveEditmode();
            var pos = (FolgeArtikelPosition)Assert.Single(BelegController.BelegLaden(ls.ID, false).ArtikelPositionen);
            Assert.Equal(pos.Vorgangabgeschlossen(), new SuperPosition(pos).Vorgangabgeschlossen());
        }

        // Issue 46 (IPositionsSorter.cs): bei Ausschreibungsnummern mit Strich steht die Textposition ohne Nummer
        // unter ihrer Hauptposition 01-2 und vor deren Nachbarn 01-3 (sie sortierte hinter 01-3).
        [Fact]
        public void GaebTextpositionSortiertUnterIhrerHauptposition()
        {
            var beleg = new VerkaufsBeleg(BelegTyp.Auftrag);
            var haupt = new BestellungTextPosition(beleg) { BelegPositionsNummerAlternativ = "01-2", BelegPosition = 1 };
            var nachbar = new BestellungTextPosition(beleg) { BelegPositionsNummerAlternativ = "01-3", BelegPosition = 2 };
            var text = new BestellungTextPosition(beleg) { GaebHauptPosNr = "01-2", BelegPosition = 3 };
            var liste = new System.Collections.Generic.List<IPosition> { nachbar, text, haupt };
            liste.Sort(IPositionsSorter.CompareGaeb);
            Assert.Equal(new IPosition[] { haupt, text, nachbar }, liste);
        }

        // Issue 46 (BelegExt.cs): ein Angebot mit 30,00 und 21,00 netto auf zwei Steuerschlüsseln zu 19 %, 1,00 Quellensteuer
        // und 10 % Skonto hat 5,97 Skonto (59,69 × 10 %); die Quellensteuer ging je Steuerschlüssel ab (5,87).
        [Fact]
        public void QuellensteuerMindertSkontobasisNurEinmal()
        {
            int stschl2 = m.Prüfung.InsertValues_ID("steuerschluessel", new Parameter("Nummer", 46), new Parameter("aBezeichnung", "Umsatzsteuer 19 % (2)"),
                new Parameter("eSchluesselart", 1), new Parameter("fpSteuersatz", 19m), new Parameter("SKRNummer", 3));
            int zb = m.Prüfung.InsertValues_ID("zahlungsbedingungen", new Parameter("aBezeichnung", "10 Tage 10 % Skonto"), new Parameter("SkontoTage", 10), new Parameter("fpSkonto", 10m));
            var angebot = new VerkaufsBeleg(BelegTyp.Angebot);
            angebot.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            angebot.Zahlungsbedingung = new FiBuModul.Zahlungsbedingungen.Zahlungsbedingung(WindowsControlLibrary.Benutzerverwaltung.User.Current, zb);
            foreach (var (preis, schlüssel, qSt) in new[] { (30m, stschl, 1m), (21m, stschl2, 0m) })
            {
                var pos = new BasisArtikelPosition(angebot, PositionsTyp.Artikel) { ArtikelNummer = "*", Bezeichnung1 = "Schraube", Menge = 1m, EinzelPreis = preis };
                pos.Steuerschlüssel = angebot.SteuerschlüsselTest(schlüssel);
                pos.QStGewinnBetrag = qSt;
                pos.Save();
            }
            angebot.Save();
            Assert.Equal(5.97m, angebot.Skontobetrag1);
            angebot.LeaveEditmode();
        }

        // Bestellvorschläge: ein dauerhafter Einkaufsvorschlag (Freitext ohne Artikel) wird gespeichert und steht mit seinen
        // Bezeichnungen wieder in den Bestellvorschlägen (Einkaufsvorschlag.Save schrieb aBez1 und aBez2, die bedarfsliste nicht hatte).
        [Fact]
        public void DauerhafterEinkaufsvorschlagWirdGespeichert()
        {
            var vorschlag = new global::WaWi.Belege.Bedarfsliste.Einkaufsvorschlag(true) { Bez1 = "Dübel", Bez2 = "8 mm", Einheit = "Stk", MengeVK = 4m };
            vorschlag.Save();
            var liste = new global::WaWi.Belege.Bedarfsliste.Bestellvorschläge().BestellvorschlägeLaden(global::WaWi.Belege.Bedarfsliste.ArtikelBedarfsAlgorithmus.NurNachAufträgen,
                false, false, false, false, true, false, false, false, false, false, null, -1, 0, false, 0, "", false);
            var geladen = Assert.Single(liste, v => v.ID == vorschlag.ID);
            Assert.True(geladen.Permanent);
            Assert.Equal(new[] { "Dübel", "8 mm" }, new[] { geladen.Bez1, geladen.Bez2 });
            Assert.Equal(4m, geladen.MengeVK);
        }
    }
}
