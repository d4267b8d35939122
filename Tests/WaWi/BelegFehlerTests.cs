using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseLibrary;
using WaWi.Belege.Base;
using WaWi.Belege.Bedarfsliste;
using WaWi.Belege.Verkauf;
using WindowsControlLibrary.Belege;
using Xunit;

namespace Tests.WaWi
{
    // Issue 28: Fehler der Belege, mit dem Mandanten und der Anmeldung der BelegJobTests
    public partial class BelegJobTests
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
    }
}
