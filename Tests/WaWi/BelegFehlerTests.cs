using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using WaWi.Belege.Base;
using WaWi.Belege.Bedarfsliste;
using WaWi.Belege.Verkauf;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Fehler der Belege, mit dem Mandanten und der Anmeldung der BelegAblaufTests
    public partial class BelegAblaufTests
    {
        // 28.1: die Rechnung aus einem Lieferschein trägt die berechnete Menge in die Kette (Lieferschein- und
        // Auftragsposition); derselbe Lieferschein ergibt danach keine zweite Rechnung.
        [Fact]
        public void LieferscheinWirdNurEinmalBerechnet()
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            var ü = new Belegüberführung();
            BelegBase ls = ü.Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            ls.LeaveEditmode();
            BelegBase rechnung = ü.Komplettüberführung(null, BelegController.BelegLaden(ls.ID), BelegTyp.Ausgangsrechnung, false, null, null);
            rechnung.LeaveEditmode();
            Assert.Equal(3m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpInRechnung FROM einkaufartikelpositionen WHERE BelegID=?", new Parameter("id", ls.ID))));
            Assert.Equal(3m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpInRechnung FROM bestellungartikelpositionen WHERE BestellungID=?", new Parameter("id", auftrag.ID))));
            Assert.Null(new Belegüberführung().Komplettüberführung(null, BelegController.BelegLaden(ls.ID, BelegController.CreateBelegControllerWeak(), true), BelegTyp.Ausgangsrechnung, false, null, null));
        }

        // 28.2: die Bestellung aus einem Bestellvorschlag wird gespeichert und bleibt, wenn danach ihr Bearbeitungsformular
        // (im Baum nicht vorhanden) geöffnet werden soll; sie ist danach nicht mehr gesperrt.
        [Fact]
        public void BestellungAusBestellvorschlagBleibt()
        {
            int lieferant = m.Prüfung.InsertValues_ID("kunden", new Parameter("Nummer", 70028), new Parameter("eTyp", 2), new Parameter("aFirm1", "Vorschlag GmbH"),
                new Parameter("AnschriftID", m.Prüfung.InsertValues_ID("anschrift", new Parameter("LandID", 4), new Parameter("aOrt", "Bonn"))),
                new Parameter("BoniID", m.Prüfung.InsertValues_ID("bonitaet", new Parameter("fpKreditlimit", 100000m), new Parameter("dateAnfragedatum", DateTime.Today))));
            var vorschlag = new Einkaufsvorschlag(false) { Artikelnummer = "S-28", Bez1 = "Schraube", MengeVK = 5m, LieferantID = lieferant };
            var vm = Daten.VerweisManager.Instanz;
            Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
            try
            {
                EinkaufslisteBelegFactory.BelegErzeugen(null, new Dictionary<int, List<Einkaufsvorschlag>> { { lieferant, new List<Einkaufsvorschlag> { vorschlag } } }, BelegTyp.Bestellung, false);
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
            }
            object id = m.Prüfung.getScalar("SELECT BelegID FROM einkaufbeleg WHERE GeschaeftspartnerID=? AND BelegTyp=?", new Parameter("gp", lieferant), new Parameter("t", (int)BelegTyp.Bestellung));
            Assert.NotNull(id);
            BelegBase bestellung = BelegController.BelegLaden(Convert.ToInt32(id), BelegController.CreateBelegControllerWeak(), true);
            Assert.Equal(5m, Assert.Single(bestellung.ArtikelPositionen.Items).Menge);
            bestellung.QueryEditmode(false, new WindowsControlLibrary.Base.Helper.Token());
            bestellung.LeaveEditmode();
        }

        // 33.2: eine Überführung, die nichts überführt (der Auftrag ist schon berechnet) oder abgewiesen wird (eine Rechnung
        // in eine Gutschrift), lässt keinen leeren Zielbeleg zurück und verbraucht keine Nummer.
        [Fact]
        public void UeberfuehrungOhneErgebnisLaesstKeinenBelegZurueck()
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            BelegBase rechnung = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Ausgangsrechnung, false, null, null);
            rechnung.LeaveEditmode();
            long[] vorher = { Kreis(BelegTyp.Ausgangsrechnung), Kreis(BelegTyp.GutschriftVK) };
            Assert.Null(new Belegüberführung().Komplettüberführung(null, BelegController.BelegLaden(auftrag.ID, BelegController.CreateBelegControllerWeak(), true), BelegTyp.Ausgangsrechnung, false, null, null));
            Assert.Throws<DatabaseLibrary.Base.ZephirIllegalOperationException>(() => new Belegüberführung().Komplettüberführung(null, BelegController.BelegLaden(rechnung.ID, BelegController.CreateBelegControllerWeak(), true), BelegTyp.GutschriftVK, false, null, null));
            Assert.Equal(vorher, new[] { Kreis(BelegTyp.Ausgangsrechnung), Kreis(BelegTyp.GutschriftVK) });
            Assert.Equal("0", m.Prüfung.getScalar("SELECT COUNT(*) FROM einkaufbeleg WHERE BelegID>?", new Parameter("id", rechnung.ID)).ToString());
        }

        // 33.3: ein Angebot ohne Artikelpositionen, gelöscht außerhalb des Bearbeitungsmodus, ist fort, und das Löschen meldet
        // danach keinen Fehler (es prüfte sich selbst als seinen eigenen Hauptbeleg und lud sich dazu neu).
        [Fact]
        public void AngebotLoeschenMeldetDanachKeinenFehler()
        {
            var angebot = new VerkaufsBeleg(BelegTyp.Angebot) { Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde) };
            angebot.Save();
            angebot.LeaveEditmode();
            angebot.Delete(false, false);
            Assert.Equal("0", m.Prüfung.getScalar("SELECT COUNT(*) FROM einkaufbeleg WHERE BelegID=?", new Parameter("id", angebot.ID)).ToString());
        }

        // ein Lagerartikel wird bestellt (100 Stück); der Wareneingang bucht sie auf den Standardplatz des Lagers
        // und steht als offener Wareneingang in der Belegkorrektur; die Eingangsrechnung zum Wareneingang bucht ohne
        // Lagerbewegung, die 100 Stück bleiben auf Platz 1, und der berechnete Wareneingang ist abgeschlossen.
        [Fact]
        public void BestellungUeberWareneingangZurEingangsrechnung()
        {
            var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(u) { Bestandführung = true, LagerplatzFührung = true };
            ba.DefaultVariante.Bezeichnung = "Dübel";
            ba.Save();
            ba.LeaveEditmode();
            int v = ba.DefaultVariante.ID;
            BelegBase bestellung = Lagerbestellung("Eingang GmbH", v, 100m);
            var ü = new Belegüberführung();
            BelegBase we = ü.Komplettüberführung(null, bestellung, BelegTyp.Wareneingang, false, null, null);
            we.LeaveEditmode();
            global::WaWi.Belege.BelegKorrektur.CreateTempTable_Belege(false);
            Assert.Equal(0L, Convert.ToInt64(DbConnection.Current.getScalar("SELECT OhneRestmenge FROM tmp_belege WHERE BelegID=?", new Parameter("id", we.ID))));
            ü.Komplettüberführung(null, BelegController.BelegLaden(we.ID), BelegTyp.Eingangsrechnung, false, null, null).LeaveEditmode();
            Assert.Equal(new[] { "1:100.000000" }, m.Prüfung.getSingleColumn("SELECT CONCAT(LagerplatzID, ':', SUM(fpMenge)) FROM lagereinzelobjekte WHERE VariantenID=? GROUP BY LagerplatzID HAVING SUM(fpMenge)<>0",
                new Parameter("v", v)).Cast<object>().Select(o => o.ToString()).ToArray());
            Assert.Equal(1, Convert.ToInt32(m.Prüfung.getScalar("SELECT bVorgangabgeschlossen FROM einkaufbeleg WHERE BelegID=?", new Parameter("id", we.ID))));
        }

        // ein Rücknahmeauftrag des Kunden über 2 Stück eines Lagerartikels zu 15,00 wird in eine Gutschrift
        // überführt (die Summe der schon gutgeschriebenen Mengen ist dabei leer); sie hat 30,00 und bucht die 2 Stück ein.
        [Fact]
        public void RuecknahmeauftragZurGutschrift()
        {
            var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(u) { Bestandführung = true, LagerplatzFührung = true };
            ba.DefaultVariante.Bezeichnung = "Haken";
            ba.Save();
            ba.LeaveEditmode();
            var rücknahme = new VerkaufsBeleg(BelegTyp.RücknahmeauftragHB);
            rücknahme.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            var pos = new BasisArtikelPosition(rücknahme, PositionsTyp.Artikel);
            pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(ba.DefaultVariante.ID);
            pos.Menge = 2m;
            pos.EinzelPreis = 15m;
            pos.Steuerschlüssel = rücknahme.SteuerschlüsselTest(stschl);
            pos.Save();
            pos.Lagerplanung_buchen(true);
            rücknahme.Save();
            rücknahme.LeaveEditmode();
            BelegBase gutschrift = new Belegüberführung().Komplettüberführung(null, rücknahme, BelegTyp.GutschriftVK, false, null, null);
            gutschrift.LeaveEditmode();
            Assert.Equal(30m, gutschrift.Gesamtwert);
            Assert.Equal(new[] { "1:2.000000" }, m.Prüfung.getSingleColumn("SELECT CONCAT(LagerplatzID, ':', SUM(fpMenge)) FROM lagereinzelobjekte WHERE VariantenID=? GROUP BY LagerplatzID",
                new Parameter("v", ba.DefaultVariante.ID)).Cast<object>().Select(o => o.ToString()).ToArray());
        }

        // Rückgängig: mit Einlagerung bucht der Wareneingang 10 Stück eines Lagerartikels auf den Standardplatz des
        // Wareneingangs (2), die Einlagerung sie auf Platz 1; das Löschen der Einlagerung bringt sie auf Platz 2 zurück, das
        // Löschen des Wareneingangs nimmt sie dort heraus (LagerUpdatenRückgängig prüft die Artikelpositionen wie LagerUpdaten).
        [Fact]
        public void EinlagerungUndWareneingangLoeschenBuchenZurueck()
        {
            var einrichtung = global::WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
            bool vorher = einrichtung.EinlagerungErzeugen;
            einrichtung.EinlagerungErzeugen = true;
            try
            {
                var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(u) { Bestandführung = true, LagerplatzFührung = true };
                ba.DefaultVariante.Bezeichnung = "Nagel";
                ba.Save();
                ba.LeaveEditmode();
                int v = ba.DefaultVariante.ID;
                BelegBase bestellung = Lagerbestellung("Einlagerung GmbH", v, 10m);
                var ü = new Belegüberführung();
                BelegBase we = ü.Komplettüberführung(null, bestellung, BelegTyp.Wareneingang, false, null, null);
                we.LeaveEditmode();
                BelegBase einlagerung = ü.Komplettüberführung(null, BelegController.BelegLaden(we.ID), BelegTyp.Einlagerung, false, null, null);
                einlagerung.LeaveEditmode();
                Assert.Equal(new[] { "1:10.000000" }, Lagerbestand(v));
                foreach (int id in new[] { einlagerung.ID, we.ID })
                {
                    BelegBase beleg = BelegController.BelegLaden(id, BelegController.CreateBelegControllerWeak(), true);
                    beleg.QueryEditmode(false);
                    beleg.Delete();
                    Assert.Equal(id == we.ID ? new string[0] : new[] { "2:10.000000" }, Lagerbestand(v));
                }
            }
            finally
            {
                einrichtung.EinlagerungErzeugen = vorher;
            }
        }

        // Spiegel: die Gutschrift zu einem Rücknahmeauftrag bucht 2 Stück auf Platz 1 ein; ihr Löschen bucht sie wieder
        // aus (LagerUpdatenRückgängig nannte die Gutschrift an den Spiegelstellen von LagerUpdaten 'Retouren', einen Wert ohne Beleg).
        [Fact]
        public void GutschriftLoeschenBuchtAus()
        {
            var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(u) { Bestandführung = true, LagerplatzFührung = true };
            ba.DefaultVariante.Bezeichnung = "Öse";
            ba.Save();
            ba.LeaveEditmode();
            int v = ba.DefaultVariante.ID;
            var rücknahme = new VerkaufsBeleg(BelegTyp.RücknahmeauftragHB);
            rücknahme.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            var pos = new BasisArtikelPosition(rücknahme, PositionsTyp.Artikel);
            pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(v);
            pos.Menge = 2m;
            pos.EinzelPreis = 15m;
            pos.Steuerschlüssel = rücknahme.SteuerschlüsselTest(stschl);
            pos.Save();
            pos.Lagerplanung_buchen(true);
            rücknahme.Save();
            rücknahme.LeaveEditmode();
            BelegBase gutschrift = new Belegüberführung().Komplettüberführung(null, rücknahme, BelegTyp.GutschriftVK, false, null, null);
            gutschrift.LeaveEditmode();
            Assert.Equal(new[] { "1:2.000000" }, Lagerbestand(v));
            gutschrift = BelegController.BelegLaden(gutschrift.ID, BelegController.CreateBelegControllerWeak(), true);
            gutschrift.QueryEditmode(false);
            gutschrift.Delete();
            Assert.Equal(new string[0], Lagerbestand(v));
        }

        // der Bestand der Variante je Lagerplatz ("Platz:Menge"), ohne leere Plätze
        private string[] Lagerbestand(int VariantenID) =>
            m.Prüfung.getSingleColumn("SELECT CONCAT(LagerplatzID, ':', SUM(fpMenge)) FROM lagereinzelobjekte WHERE VariantenID=? GROUP BY LagerplatzID HAVING SUM(fpMenge)<>0 ORDER BY LagerplatzID",
                new Parameter("v", VariantenID)).Cast<object>().Select(o => o.ToString()).ToArray();

        // Belege, Allgemein/Base: eine Lieferanschrift mit leerem VDA-Werk und Abladestelle "12" hat geladen
        // wieder das leere Werk und die Abladestelle "12" (der gespeicherte Code behält seine führenden Leerzeichen).
        [Fact]
        public void LieferanschriftBehaeltAbladestelleOhneWerk()
        {
            VerkaufsBeleg angebot = Angebot();
            var lieferanschrift = new global::WaWi.Belege.Allgemein.Lieferanschrift(angebot) { VDAas = "12" };
            lieferanschrift.Save();
            angebot.LeaveEditmode();
            var geladen = new global::WaWi.Belege.Allgemein.Lieferanschrift(lieferanschrift.ID);
            Assert.Equal(("", "12"), (geladen.VDAwk, geladen.VDAas));
        }

        // die Hauptbelege eines Lieferscheins zeigen die Zahlungsbedingung des Auftrags, nicht die des Lieferscheins.
        [Fact]
        public void HauptbelegZeigtSeineZahlungsbedingung()
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            BelegBase ls = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            int zb = m.Prüfung.InsertValues_ID("zahlungsbedingungen", new Parameter("aBezeichnung", "14 Tage netto"), new Parameter("NettoTage", 14));
            ls.Zahlungsbedingung = new FiBuModul.Zahlungsbedingungen.Zahlungsbedingung(u, zb);
            ls.Save();
            ls.LeaveEditmode();
            string erwartet = m.Prüfung.gettext("SELECT z.aBezeichnung FROM einkaufbeleg b JOIN zahlungsbedingungen z ON z.ZBedID=b.ZahlungsbedID WHERE b.BelegID=" + auftrag.ID);
            Assert.NotEqual("14 Tage netto", erwartet);
            using (IDataReaderEx hauptbelege = u.Datenbankverbindung.getResultReaderEx(global::WaWi.Belege.Allgemein.BelegSuche.HauptBelegeQuery(ls.ID)))
            {
                Assert.True(hauptbelege.Read());
                Assert.Equal((auftrag.ID, erwartet), (hauptbelege.GetInt32("BelegID"), hauptbelege.GetString("zahlungsbedingung")));
                Assert.False(hauptbelege.Read());
            }
        }

        // wechselt der Kunde eines Auftrags, gehen die Lieferanschriften des alten Kunden, die keine Position mehr
        // nutzt; die der Position bleibt, und der geladene Auftrag liest sie.
        [Fact]
        public void KundenwechselEntferntUnbenutzteLieferanschriften()
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            new global::WaWi.Belege.Allgemein.Lieferanschrift(auftrag) { Bezeichnung = "Lager Süd" }.Save();
            auftrag.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(Neukunde("Wechsel GmbH"));
            auftrag.Save();
            auftrag.LeaveEditmode();
            BelegBase geladen = BelegController.BelegLaden(auftrag.ID, BelegController.CreateBelegControllerWeak(), true);
            Assert.DoesNotContain(geladen.Lieferanschriften, l => l.Bezeichnung == "Lager Süd");
            Assert.Contains(geladen.Lieferanschriften, l => l.Bezeichnung == "Wechsel GmbH");
            Assert.Equal("Beleg GmbH", Assert.Single(geladen.ArtikelPositionen.Items).Lieferanschrift.Bezeichnung);
        }

        // ändert sich eine Position und danach der Buchungsmodus, wird der Gesamtwert neu berechnet (6 x 9,00 = 54,00).
        [Fact]
        public void BuchungsmodusBerechnetGeaenderteSummen()
        {
            VerkaufsBeleg angebot = Angebot();
            Assert.Equal(27m, angebot.NettoGesamtWert);
            global::WaWi.Belege.Interfaces.IArtikelPosition pos = Assert.Single(angebot.ArtikelPositionen.Items);
            pos.Menge = 6m;
            pos.Save();
            angebot.Buchungsmodus = false;
            Assert.Equal(54m, angebot.NettoGesamtWert);
            angebot.LeaveEditmode();
        }

        // die Stammartikelmenge einer Position mit Einkaufsfaktor (3 Stück, Faktor 4) ist 12.
        [Fact]
        public void StammartikelmengeMitEinkaufsfaktor()
        {
            VerkaufsBeleg angebot = Angebot();
            angebot.LeaveEditmode();
            int ekf = m.Prüfung.InsertValues_ID("einkauffaktor", new Parameter("fpFaktorEkZuVk", 4m));
            int las = m.Prüfung.InsertValues_ID("lieferantenartikelstamm", new Parameter("EKFaktorID", ekf));
            int pos = m.Prüfung.InsertValues_ID("bestellungartikelpositionen", new Parameter("BestellungID", angebot.ID), new Parameter("fpMenge", 3m),
                new Parameter("LieferantenArtikelstammID", las));
            Assert.Equal(12m, BasisArtikelPosition.LoadStammartikelMenge(pos));
        }

        // das Aufräumen der Lieferanschriften mit neuer Standardanschrift übergeht eine Position ohne Lieferanschrift
        // und löscht die unbenutzte zweite Anschrift.
        [Fact]
        public void LieferanschriftenLoeschenMitPositionOhneAnschrift()
        {
            VerkaufsBeleg angebot = Angebot();
            global::WaWi.Belege.Interfaces.IArtikelPosition pos = Assert.Single(angebot.ArtikelPositionen.Items);
            pos.Lieferanschrift = null;
            pos.Save();
            new global::WaWi.Belege.Allgemein.Lieferanschrift(angebot) { Bezeichnung = "Lager Nord" }.Save();
            angebot.LieferanschriftenLöschen(true);
            angebot.LeaveEditmode();
            Assert.Equal("0", m.Prüfung.gettext("SELECT COUNT(*) FROM bestellunglieferanschriften WHERE BelegID=" + angebot.ID + " AND aBez='Lager Nord'"));
        }

        // ein Wert, der in der Anzeigewährung eingegeben wird (Druck nicht in Belegwährung), wird mit dem Kurs in die
        // Belegwährung zurückgerechnet: 83,33 bei Kurs 1,2 gibt 99,996.
        [Fact]
        public void EingabeInAnzeigewaehrungMitKurs()
        {
            VerkaufsBeleg angebot = Angebot();
            angebot.BelegDruckeinstellungen = angebot.BelegDruckeinstellungen & ~(int)BelegDruckeinstellungen.InBelegwährungDrucken;
            angebot.Kurs = 1.2m;
            Assert.Equal(99.996m, angebot.WertEingeben(83.33m));
            angebot.LeaveEditmode();
        }

        // ein Kassenbon ohne Belegcontroller wird angelegt.
        [Fact]
        public void KassenbonOhneBelegcontroller()
        {
            var bon = new VerkaufsBeleg(BelegTyp.Kassenbon);
            Assert.Equal(BelegTyp.Kassenbon, bon.BelegTyp);
            bon.LeaveEditmode();
        }

        // der Export eines Belegs trägt das Datum der Auftragsbestätigung mit, der Import liest es wieder.
        [Fact]
        public void ExportBehaeltAuftragsbestaetigungsdatum()
        {
            VerkaufsBeleg angebot = Angebot();
            angebot.AUbestätigtAm = new ZephirDate(new DateTime(2026, 3, 2));
            var ds = new System.Data.DataSet();
            global::WaWi.Belege.ImportExport.BelegBaseXML.AddBelegBase(ds, angebot, false);
            angebot.LeaveEditmode();
            Assert.Equal(new DateTime(2026, 3, 2), new global::WaWi.Belege.ImportExport.BelegBaseXML(ds.Tables[0], 0).dateAUbestAm);
        }

        // die Positionen eines Auftrags und seines Lieferscheins, die ein Anwender ohne Schreibrecht auf Verkaufsbelege schnell
        // speichert, lassen die Belege, die nur dafür in den Bearbeitungsmodus kamen, wieder frei.
        [Fact]
        public void QuickSaveOhneSchreibrechtGibtDenBelegFrei()
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            BelegBase ls = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            ls.LeaveEditmode();
            BelegBase[] belege = { BelegController.BelegLaden(auftrag.ID, BelegController.CreateBelegControllerWeak(), true), BelegController.BelegLaden(ls.ID, BelegController.CreateBelegControllerWeak(), true) };
            var rechte = (Dictionary<Rolle, RolleAccess>)typeof(User).GetField("dictRollenRechteEff", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(u);
            RolleAccess vorher = rechte[Rolle.WaWi_Verkauf_Belege];
            rechte[Rolle.WaWi_Verkauf_Belege] = RolleAccess.Read;
            try
            {
                foreach (BelegBase beleg in belege)
                    Assert.Single(beleg.ArtikelPositionen.Items).QuickSave(QuickSaveEnumPos.fpInRechnung, new WindowsControlLibrary.Base.Helper.Token());
            }
            finally
            {
                rechte[Rolle.WaWi_Verkauf_Belege] = vorher;
            }
            Assert.Equal(new[] { false, false }, belege.Select(b => b.Editiermodus));
        }

        // eine Textposition eines Lieferscheins, der ein anderer eigenen Text gibt, bleibt beim Abgleich (Bearbeitungsmodus)
        // und beim Laden erhalten.
        [Fact]
        public void TextpositionMitEigenemTextBleibt()
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            BelegBase ls = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            ls.LeaveEditmode();
            int text = m.Prüfung.InsertValues_ID("einkauftextpositionen", new Parameter("BelegID", ls.ID), new Parameter("BelegPosition", 2), new Parameter("aBezeichnung", "Hinweis"));
            BelegBase geladen = BelegController.BelegLaden(ls.ID, BelegController.CreateBelegControllerWeak(), true);
            BelegBase anderer = BelegController.BelegLaden(ls.ID, BelegController.CreateBelegControllerWeak(), true);
            anderer.QueryEditmode(false, new WindowsControlLibrary.Base.Helper.Token());
            var pos = (BelegTextPosition)anderer.Positionen.GetByID(text);
            pos.Rtf = "Eigener Text";
            pos.Save();
            anderer.LeaveEditmode();
            geladen.QueryEditmode(false, new WindowsControlLibrary.Base.Helper.Token());
            geladen.LeaveEditmode();
            Assert.Equal("Eigener Text", (geladen.Positionen.GetByID(text) as BelegTextPosition)?.Rtf);
            Assert.Equal("Eigener Text", (BelegController.BelegLaden(ls.ID, BelegController.CreateBelegControllerWeak(), true).Positionen.GetByID(text) as BelegTextPosition)?.Rtf);
        }

        // die Summen eines nach seiner ID geladenen Angebots, bevor jemand seine Positionen gelesen hat: netto 27,00 (die
        // Statistik las die noch ungeladenen Positionen).
        [Fact]
        public void StatistikEinesGeladenenBelegs()
        {
            VerkaufsBeleg angebot = Angebot();
            angebot.LeaveEditmode();
            BelegBase geladen = BelegController.BelegKopfLaden(angebot.ID, BelegController.CreateBelegControllerWeak());
            Assert.Equal(27m, geladen.BelegStat_BW.NettoGesamtWert);
        }

        // Referenznummern im Druck von Positionen ohne Vorgänger (der Druck las die fehlende Vorgängerposition und brach ab):
        // die Rechnung zu einem Auftrag ohne Angebot trägt die Kundenauftragsnummer des Auftrags, eine direkt erfasste Rechnung
        // und ein direkt erfasster Lieferschein keine fremde Nummer; jeder Beleg wird als PDF gedruckt.
        [Fact]
        public void ReferenznummernVonPositionenOhneVorgaenger()
        {
            int formular = new Random().Next(100000, 1000000);
            var rpt = new byte[4096];
            new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }.CopyTo(rpt, 0);
            m.Prüfung.InsertValues("formulare", new Parameter("FormularID", formular), new Parameter("aFilename", "Beleg.rpt"),
                new Parameter("blobDaten", WindowsControlLibrary.Bzip2.BzipStream.Compress(rpt, 9)), new Parameter("Timestamp", new DateTime(2026, 12, 13)), new Parameter("Version", 0));
            u.EMail = "verkauf@example.org";
            string Referenznummer(BelegBase beleg)
            {
                beleg.BelegDruckeinstellungen = beleg.BelegDruckeinstellungen | (int)BelegDruckeinstellungen.BelegNr2;
                beleg.FormularID = formular;
                string pdf = System.IO.Path.Combine(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad, global::WaWi.Belege.Zugferd.ZugferdXMLExport.DateinamenAusgeben(beleg));
                try
                {
                    Belegdruck druck = Belegdruck.Belegdrucken(null, beleg, null);
                    Assert.StartsWith("%PDF", System.IO.File.ReadAllText(pdf, System.Text.Encoding.GetEncoding(1252)));
                    var positionen = (System.Data.DataTable)typeof(Belegdruck).GetField("dt", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(druck);
                    return Assert.Single(positionen.Rows.Cast<System.Data.DataRow>())["BelegNr2"].ToString();
                }
                finally
                {
                    beleg.LeaveEditmode();
                    System.IO.File.Delete(pdf);
                }
            }
            var vm = Daten.VerweisManager.Instanz;
            Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
            try
            {
                var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag) { BelegNummer2 = "K-4711" };
                Position(auftrag);
                auftrag.LeaveEditmode();
                Assert.Equal("K-4711", Referenznummer(new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Ausgangsrechnung, false, null, null)));
                foreach (BelegTyp typ in new[] { BelegTyp.Ausgangsrechnung, BelegTyp.Lieferschein })
                {
                    var beleg = new VerkaufsBeleg(typ) { BelegNummer2 = "K-4712" };
                    Position(beleg);
                    Assert.Equal("", Referenznummer(beleg));
                }
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
            }
        }

        // die Schlussrechnung über 32,13 brutto mit zwei Skontostufen (3 % und 2 %) druckt je Stufe ihren Zahlbetrag: 31,17
        // und 31,49, im Text der Zahlungsbedingung und in den Skontodaten (die zweite Stufe zog den Betrag der ersten ab).
        [Fact]
        public void SchlussrechnungDrucktBeideSkontostufen()
        {
            int zb = m.Prüfung.InsertValues_ID("zahlungsbedingungen", new Parameter("aBezeichnung", "3 % 8 Tage, 2 % 14 Tage"), new Parameter("NettoTage", 30),
                new Parameter("SkontoTage", 8), new Parameter("fpSkonto", 3m), new Parameter("SkontoTage2", 14), new Parameter("fpSkonto2", 2m));
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            BelegBase rechnung = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Ausgangsrechnung, false, null, null);
            // der Leistungswert der Schlussrechnung ist der der Position (netto 27,00)
            ((FolgeArtikelPosition)Assert.Single(rechnung.ArtikelPositionen.Items)).GesamtPreisGaeb = 27m;
            rechnung.Zahlungsbedingung = new FiBuModul.Zahlungsbedingungen.Zahlungsbedingung(u, zb);
            rechnung.TypSchlüssel = TypSchlüssel.Schlussrechnung;
            rechnung.NeuBerechnen();
            u.EMail = "verkauf@example.org";
            var vm = Daten.VerweisManager.Instanz;
            Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
            try
            {
                Belegdruck druck = Belegdruck.Belegdrucken(null, rechnung, null);
                var parameter = (List<FormularModul.FormParam>)typeof(Belegdruck).GetMethod("GetFormularParameter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(druck, new object[] { rechnung, false, false, false, false, false });
                string zahlungsbedingung = (string)parameter.Single(p => p.name == "Zahlungsbedingung2").val;
                Assert.Contains(31.17m.ToString("n2") + " ", zahlungsbedingung);
                Assert.Contains(31.49m.ToString("n2") + " ", zahlungsbedingung);
                var skonto = (System.Data.DataSet)typeof(Belegdruck).GetMethod("GeneriereDatenFürSkonto", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(druck, new object[] { rechnung, new System.Data.DataSet() });
                Assert.Equal(31.49m, skonto.Tables[0].Rows[0]["Zahlbetrag_Skonto2"]);
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
                rechnung.LeaveEditmode();
            }
        }

        // die Importdaten einer Lieferscheinposition über 3 Stück mit 2 berechneten Stück: die Position hat danach 2 in
        // Rechnung (die berechnete Menge blieb liegen).
        [Fact]
        public void ImportSetztBerechneteMengeDerFolgeposition()
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            BelegBase ls = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
            var pos = (FolgeArtikelPosition)Assert.Single(ls.ArtikelPositionen.Items);
            pos.Only4Import_SetData(null, null, 2m, null, null);
            ls.LeaveEditmode();
            Assert.Equal(2m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpInRechnung FROM einkaufartikelpositionen WHERE EinkaufArtikelPositionenID=?", new Parameter("id", pos.ID))));
        }

        // der Rohstoffpreis einer Rechnungsposition, deren Auftragsposition keine Folgepositionen hat, ist der gespeicherte
        // Preis des Zuschlags (er war leer).
        [Fact]
        public void RohstoffpreisEinerRechnungspositionBleibt()
        {
            int preis = m.Prüfung.InsertValues_ID("rohstoffpreise", new Parameter("aBezeichnung", "Kupfer R-80"), new Parameter("fpWert", 8.1m),
                new Parameter("fpProKilogramm", 1m), new Parameter("dateLetzteAenderung", new DateTime(2020, 1, 2)));
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            BelegBase rechnung = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Ausgangsrechnung, false, null, null);
            try
            {
                var zuschlag = new global::WaWi.Artikel.Artikelstamm.Folgeverarbeitung.RohstoffZuschlag(global::WaWi.Artikel.Artikelstamm.Variante.Load(1))
                {
                    Rohstoffpreis = new Stammdaten.Rohstoffpreise.Rohstoffpreis(preis)
                };
                object neu = typeof(PositionsToolkit).GetMethod("RohstoffPreisAktualisieren", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .Invoke(null, new object[] { Assert.Single(rechnung.ArtikelPositionen.Items), zuschlag });
                Assert.Same(zuschlag.Rohstoffpreis, neu);
            }
            finally
            {
                rechnung.LeaveEditmode();
            }
        }
    }
}
