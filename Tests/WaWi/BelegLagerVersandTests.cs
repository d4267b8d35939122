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
    // weitere Abläufe der Belege (Lager, Kommissionierung, Konsignation, Versand); Mandant, Anmeldung und Stammdaten richtet BelegAblaufTests ein, Artikel 1 ist die Artikelvorlage des Schemas.
    public class BelegLagerVersandTests : IClassFixture<ReWeMandant>, IDisposable
    {
        private readonly ReWeMandant m;
        private readonly BelegAblaufTests einrichtung;
        private readonly int kunde, stschl;

        public BelegLagerVersandTests(ReWeMandant f)
        {
            m = f;
            einrichtung = new BelegAblaufTests(f);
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

        // ein Lagerartikel mit 5 Stück auf dem Standardplatz wird beauftragt (3, ohne Konsignation); der Lieferschein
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

        // die Kommissionierliste des Kunden liest die offene Auftragsposition (5 Stück); 3 davon werden geliefert,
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

        // ein Auftrag in Verkaufskonsignation (5 Stück) wird zum Lieferschein; die Konsignationsliste des Kunden führt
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

        // Belege.cs: der Abrufauftrag aus der Konsignationsliste (2 von 5 Stück des Lieferscheins) zeigt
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

        // PositionsCollection.cs: RemoveWhere nimmt die Artikelposition eines Auftrags auch aus dessen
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

        // FolgeArtikelPosition.Objekteigenschaften.cs und PositionsCollection.cs: eine Lieferscheinposition, deren Beleg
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

        // SuperPosition.cs: ein Positionsset aus einer Lieferscheinposition meldet, ob der Vorgang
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

        // IPositionsSorter.cs: bei Ausschreibungsnummern mit Strich steht die Textposition ohne Nummer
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

        // BelegExt.cs: ein Angebot mit 30,00 und 21,00 netto auf zwei Steuerschlüsseln zu 19 %, 1,00 Quellensteuer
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

        // ein neuer Artikel (Stück) mit der Bezeichnung, seine Varianten-ID
        private int NeuerArtikel(string Bezeichnung)
        {
            var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(WindowsControlLibrary.Benutzerverwaltung.User.Current) { Bestandführung = true, LagerplatzFührung = true };
            ba.DefaultVariante.Bezeichnung = Bezeichnung;
            ba.Save();
            ba.LeaveEditmode();
            return ba.DefaultVariante.ID;
        }

        // eine gespeicherte Verladung ohne Kunden mit einer Sendung (an den Kunden oder ohne Kunden); je Lieferschein und Menge eine
        // Kiste mit einer Position des Artikels
        private global::WaWi.Pakete.Verladung Verladung(int Artikel, bool MitKunde, params (global::WaWi.Pakete.Sendung3Lieferschein Ls, decimal Menge)[] Positionen)
        {
            var verladung = new global::WaWi.Pakete.Verladung((global::WaWi.Geschäftspartner.Kunde)null);
            verladung.QueryEditmode();
            verladung.Save();
            global::WaWi.Pakete.Sendung3 sendung = verladung.ErzeugeSendung();
            int kiste = NeuerArtikel("Kiste");
            foreach (var (ls, menge) in Positionen)
            {
                if (ls.ID == 0)
                {
                    ls.SendungID = sendung.ID;
                    ls.Save();
                }
                var verpackung = sendung.ErzeugePosition(global::WaWi.Pakete.Sendung3PositionTyp.Verpackung);
                verpackung.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(kiste);
                var pos = verpackung.ErzeugePosition(global::WaWi.Pakete.Sendung3PositionTyp.Artikel);
                pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(Artikel);
                pos.MengeInSendungPosition = menge;
                pos.Lieferschein = ls;
            }
            if (MitKunde)
                sendung.SendungKunde = (global::WaWi.Geschäftspartner.Kunde)global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            sendung.SetModified();
            verladung.AktualisiereSendungenModified();
            verladung.Save();
            return verladung;
        }

        // VDA4913.cs: die VDA-4913-Übertragung mit Aufzählung einer Verladung führt deren Sendung (712) mit beiden
        // Lieferscheinen (713) und je einem Artikelsatz (714); der zweite Lieferschein fasst seine zwei Positionen zu 7 Stück
        // zusammen (heraus kamen nur Vor- und Nachsatz, und die zweite Menge ging auf den Satz des ersten Lieferscheins).
        [Fact]
        public void Vda4913MitAufzaehlungFuehrtSendungUndLieferscheine()
        {
            var ls1 = new global::WaWi.Pakete.Sendung3Lieferschein { LieferscheinNr = "LS-481" };
            var ls2 = new global::WaWi.Pakete.Sendung3Lieferschein { LieferscheinNr = "LS-482" };
            var verladung = Verladung(NeuerArtikel("Bolzen"), true, (ls1, 2m), (ls2, 3m), (ls2, 4m));

            string text = new global::WaWi.Pakete.VDA4913(DateTime.Today, verladung, 1, 2).ErzeugeStringMitAufzählung();
            string[] sätze = Enumerable.Range(0, text.Length / 128).Select(i => text.Substring(i * 128, 128)).ToArray();
            Assert.Equal(new[] { "711", "712", "713", "714", "713", "714", "719" }, sätze.Select(z => z.Substring(0, 3)).ToArray());
            Assert.StartsWith("71303" + "00000481", sätze[2]);
            Assert.StartsWith("71303" + "00000482", sätze[4]);
            string Menge(string Satz) => Satz.Substring(27 + 22 + 3, 12);
            Assert.Equal(new[] { "000000000200", "000000000700" }, new[] { Menge(sätze[3]), Menge(sätze[5]) });
        }

        // Sendung3Lieferschein.cs: ein Lieferschein mit der Abladestelle "T3", aber ohne Werk, hat nach dem Laden
        // seiner Verladung wieder die Abladestelle "T3" und kein Werk (die Abladestelle stand danach im Werk).
        [Fact]
        public void LieferscheinOhneWerkBehaeltSeineAbladestelle()
        {
            var ls = new global::WaWi.Pakete.Sendung3Lieferschein { LieferscheinNr = "LS-483", VDAabladestelle = "T3" };
            var verladung = Verladung(NeuerArtikel("Stift"), true, (ls, 1m));
            verladung.LeaveEditmode();

            var geladen = new global::WaWi.Pakete.Verladung(verladung.ID);
            geladen.LadeLieferscheine();
            var geladenerLs = Assert.Single(Assert.Single(geladen.Sendungen).ArtikelPositionen).Lieferschein;
            Assert.Equal(ls.ID, geladenerLs.ID);
            Assert.Equal(("", "T3"), (geladenerLs.VDAwerk, geladenerLs.VDAabladestelle));
        }

        // Verladung.cs: eine Verladung entnimmt 4 von 10 Stück eines Lagerobjekts, 6 bleiben im Lager (es blieben 10
        // liegen); eine neue Verladung, die verworfen wird, ist danach nicht mehr gespeichert (ihre Zeile und Nummer blieben).
        [Fact]
        public void VerladungEntnimmtTeilmengeUndVerwirftNeue()
        {
            int v = NeuerArtikel("Palette");
            int leo = m.Prüfung.InsertValues_ID("lagereinzelobjekte", new Parameter("VariantenID", v), new Parameter("LagerplatzID", 1), new Parameter("fpMenge", 10m));
            m.Prüfung.nonquery("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (?, 1, 10)", new Parameter("v", v));
            m.Prüfung.nonquery("UPDATE varianten SET fpBestand=10 WHERE VariantenID=?", new Parameter("v", v));
            var verladung = new global::WaWi.Pakete.Verladung((global::WaWi.Geschäftspartner.Kunde)null);
            verladung.QueryEditmode();
            verladung.Save();

            verladung.EinzelobjektEntnehmen(new global::WaWi.Artikel.Lagerverwaltung.LagerEinzelobjekt(leo), 4m, verladung.Nummer.ToString());
            Assert.Equal(6m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT SUM(fpMenge) FROM lagereinzelobjekte WHERE VariantenID=?", new Parameter("v", v))));
            verladung.LeaveEditmode();

            var neu = new global::WaWi.Pakete.Verladung((global::WaWi.Geschäftspartner.Kunde)null);
            int id = neu.ID;
            Assert.True(id > 0);
            neu.Discard();
            Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM verladung WHERE verladungid=?", new Parameter("id", id))));
        }

        // Sendung3.cs: eine Sendung ohne Kunden, deren Position aus einem Lieferschein des Kunden stammt, bekommt beim
        // Laden ihrer Verladung diesen Kunden, auch gespeichert (gespeichert wurde der VDA-Masterkunde, hier keiner).
        [Fact]
        public void SendungOhneKundenBekommtDenKundenIhresLieferscheins()
        {
            VerkaufsBeleg auftrag = Beleg(BelegTyp.Auftrag, 5m);
            auftrag.LeaveEditmode();
            BelegBase lieferschein = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            lieferschein.LeaveEditmode();
            int lsPos = Assert.Single(BelegController.BelegLaden(lieferschein.ID, false).ArtikelPositionen).ID;
            var ls = new global::WaWi.Pakete.Sendung3Lieferschein { LieferscheinNr = "LS-484" };
            var verladung = Verladung(NeuerArtikel("Schraube"), false, (ls, 5m));
            var pos = Assert.Single(Assert.Single(verladung.Sendungen).ArtikelPositionen);
            pos.FolgebelegPositionID = lsPos;
            pos.Sendung.SetModified();
            verladung.AktualisiereSendungenModified();
            verladung.Save();
            verladung.LeaveEditmode();
            int sendung = Assert.Single(verladung.Sendungen).ID;

            Assert.Equal(kunde, Assert.Single(new global::WaWi.Pakete.Verladung(verladung.ID).Sendungen).SendungKundenID);
            Assert.Equal(kunde, Convert.ToInt32(m.Prüfung.getScalar("SELECT kundeid FROM sendung3 WHERE sendung3id=?", new Parameter("s", sendung))));
        }
    }
}
