using System;
using System.Linq;
using DatabaseLibrary;
using Tests.ReWe;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Verkauf;
using WaWi.Belege.WaWiEinrichtung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Abläufe der Belege hinter der Anmeldung; der Mandant ist der eingerichtete von ReWeMandant (FiBu-Parameter, Euro).
    public partial class BelegAblaufTests : IClassFixture<ReWeMandant>, IDisposable
    {
        private readonly ReWeMandant m;
        private readonly User u;
        private readonly int kunde, stschl;

        public BelegAblaufTests(ReWeMandant f)
        {
            m = f;
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
            u = m.Anmelden();
            // WaWiEinrichtung hält sich je Prozess (mit dem Anwender, der sie zuerst lud); dieser Mandant lädt sie neu
            typeof(WaWiEinrichtung).GetField("einrichtung", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Logik.Basis.Dms.DmsManager.Instanz.DmsKonfig.IstDMSAktiviert = false;
            WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
            // die Sammelkonten der FiBu-Einrichtung, die jede Belegposition führt (FiBuParameter ist eine Instanz je Prozess)
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            fp.Forderungenkonto = new FiBuModul.Sachkonto.SachKonto(Konto("1400", FiBuModul.Base.KontoFunktion.Sammelkonto));
            fp.Verbindlichkeitenkonto = new FiBuModul.Sachkonto.SachKonto(Konto("1600", FiBuModul.Base.KontoFunktion.Sammelkonto));
            // der Vorgabe-Steuerschlüssel der FiBu-Einrichtung für den Verkauf (19 %)
            stschl = fp.SteuerschlüsselVerkauf.ID;
            object id = m.Prüfung.getScalar("SELECT KundenID FROM kunden WHERE Nummer=10001");
            kunde = id != null && !(id is DBNull) ? Convert.ToInt32(id) : m.Prüfung.InsertValues_ID("kunden", new Parameter("Nummer", 10001), new Parameter("eTyp", 1),
                new Parameter("aFirm1", "Beleg GmbH"), new Parameter("BoniID", m.Prüfung.InsertValues_ID("bonitaet", new Parameter("fpKreditlimit", 100000m), new Parameter("dateAnfragedatum", DateTime.Today))), new Parameter("AnschriftID", m.Prüfung.InsertValues_ID("anschrift", new Parameter("LandID", 4), new Parameter("aOrt", "Köln"))));
        }

        // ein Sachkonto der Nummer (einmal je Mandant)
        private int Konto(string Nummer, FiBuModul.Base.KontoFunktion Funktion)
        {
            object id = m.Prüfung.getScalar("SELECT SachKontoID FROM sachkonto WHERE Nummer=? AND SKRNummer=3", new Parameter("n", Nummer));
            return id != null && !(id is DBNull) ? Convert.ToInt32(id) : m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", Nummer), new Parameter("SKRNummer", 3),
                new Parameter("Jahr", 2026), new Parameter("aBezeichnung", Nummer), new Parameter("eFunktion", Funktion.ID));
        }

        public void Dispose() => u.LogoutEx(true);

        // ein gespeichertes Angebot an den Kunden: ein Direktartikel (Nummer "*", ohne Artikelstamm), 3 Stück zum Preis mit Rabatt (%), 19 % Steuer
        private VerkaufsBeleg Angebot(decimal Preis = 10m, decimal Rabatt = 10m)
        {
            var beleg = new VerkaufsBeleg(BelegTyp.Angebot);
            Position(beleg, Preis, Rabatt);
            return beleg;
        }

        // der Kunde (oder der angegebene) und eine Direktartikelposition über 3 Stück mit 19 % Steuer; der Beleg wird gespeichert
        private void Position(BelegBase beleg, decimal Preis = 10m, decimal Rabatt = 10m, int Kunde = 0)
        {
            beleg.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(Kunde == 0 ? kunde : Kunde);
            var pos = new BasisArtikelPosition(beleg, PositionsTyp.Artikel);
            pos.ArtikelNummer = "*";
            pos.Bezeichnung1 = "Schraube";
            pos.Menge = 3m;
            pos.EinzelPreis = Preis;
            pos.Rabatt = Rabatt;
            pos.Steuerschlüssel = beleg.SteuerschlüsselTest(stschl);
            pos.Save();
            beleg.Save();
        }

        // ein Angebot wird über Auftrag und Lieferschein in eine Rechnung überführt; jede Stufe trägt Menge, Netto 27,00,
        // Steuer 5,13 und Brutto 32,13 weiter, und der geladene Rechnungsbeleg hat dieselben Summen.
        [Fact]
        public void AngebotUeberAuftragUndLieferscheinZurRechnung()
        {
            VerkaufsBeleg angebot = Angebot();
            Assert.Equal(27m, angebot.Gesamtwert);
            Assert.Equal(5.13m, angebot.SteuerBetrag);
            var ü = new Belegüberführung();
            BelegBase beleg = angebot;
            foreach (BelegTyp typ in new[] { BelegTyp.Auftrag, BelegTyp.Lieferschein, BelegTyp.Ausgangsrechnung })
            {
                beleg.LeaveEditmode();
                beleg = ü.Komplettüberführung(null, beleg, typ, false, null, null);
                Assert.Equal(typ, beleg.BelegTyp);
                Assert.Equal(27m, beleg.Gesamtwert);
                Assert.Equal(5.13m, beleg.SteuerBetrag);
                Assert.Equal(32.13m, beleg.BruttoGesamtWert);
            }
            beleg.LeaveEditmode();
            var geladen = BelegController.BelegLaden(beleg.ID);
            Assert.Equal(32.13m, geladen.BruttoGesamtWert);
        }

        // Regeln des Belegs: der rabattierte Einzelpreis wird auf die Preis-Nachkommastellen gerundet, dann mit der Menge
        // multipliziert (3,33 mit 12,5 % Rabatt = 2,91; x 3 = 8,73), die Steuer auf zwei Stellen (1,6587 -> 1,66);
        // Werte in Fremdwährung mit dem Kurs des Belegs umgerechnet; einen Beleg, den ein anderer bearbeitet, bekommt keiner zugleich.
        [Fact]
        public void RundungWaehrungUndGesperrterBeleg()
        {
            VerkaufsBeleg beleg = Angebot(3.33m, 12.5m);
            Assert.Equal(8.73m, beleg.Gesamtwert);
            Assert.Equal(1.66m, beleg.SteuerBetrag);
            Assert.Equal(10.39m, beleg.BruttoGesamtWert);
            beleg.Kurs = 1.25m;
            Assert.Equal(12.5m, beleg.Wert_MW2BW(10m, 2));
            Assert.Equal(8m, beleg.Wert_BW2MW(10m, 2));

            BelegBase zweiter = BelegController.BelegLaden(beleg.ID, BelegController.CreateBelegControllerWeak(), true);
            var ex = Assert.Throws<ApplicationException>(() => zweiter.QueryEditmode(false, new WindowsControlLibrary.Base.Helper.Token()));
            Assert.IsType<WindowsControlLibrary.Base.EditmodeFailedException>(ex.InnerException);
            beleg.LeaveEditmode();
        }
    
        // ein Angebot bekommt eine zweite Lieferanschrift, die es geladen wieder hat; die Belegsuche nach seiner
        // Nummer findet es, und seine Historie führt die Erstellung und die hinzugefügte Artikelposition.
        [Fact]
        public void LieferanschriftSucheUndHistorieEinesBelegs()
        {
            VerkaufsBeleg beleg = Angebot();
            new Lieferanschrift(beleg) { Bezeichnung = "Lager Süd" }.Save();
            beleg.LeaveEditmode();
            BelegBase geladen = BelegController.BelegLaden(beleg.ID, BelegController.CreateBelegControllerWeak(), true);
            Assert.Contains(geladen.Lieferanschriften, l => l.Bezeichnung == "Lager Süd");

            string sql = BelegSuche.BelegeLaden(beleg.BelegNummer.ToString(), null, null, null, 0, null, null, FiBuModul.Base.WaWiBereich.Verkauf, false, false, false,
                Suchart.Nummer, BelegTyp.Angebot, null, LEFsuchmodus.Egal, XMLsuchmodus.ALLE, false);
            var gefunden = u.Datenbankverbindung.getSingleColumn("SELECT BelegID FROM (" + sql + ") x").Cast<object>().Select(Convert.ToInt32).ToList();
            Assert.Equal(new[] { beleg.ID }, gefunden);

            var historie = geladen.History.LoadHistoryEntries();
            Assert.Contains(historie, h => h.Änderungsstatus == WindowsControlLibrary.Änderungsverfolgung.Änderungsstatus.DatensatzErstellt);
            Assert.Contains(historie, h => h.Feld == "Artikelposition");
        }
    
        // ein monatlicher Verkaufsvertrag; sein Vorlagebeleg bekommt eine Position. Die Aktivierung der nächsten Periode
        // überführt die Position als Periode 1 in den (leer angelegten) Hauptauftrag des Vertrags.
        [Fact]
        public void VertragErzeugtSeinenNaechstenAuftrag()
        {
            var token = new WindowsControlLibrary.Base.Helper.Token();
            var vertrag = new global::WaWi.Belege.Verträge.Vertrag(FiBuModul.Base.WaWiBereich.Verkauf, BelegController.CreateBelegControllerWeak(), token)
            {
                Bezeichnung = "Wartung",
                PeriodenTyp = global::WaWi.Belege.Verträge.PeriodenTyp.Monatlich,
                PeriodenDauer = 1,
            };
            vertrag.Save();
            BelegBase vorlage = vertrag.VorlageBeleg;
            vorlage.QueryEditmode(false, token);
            Position(vorlage);
            vorlage.LeaveEditmode();
            vertrag.HauptbelegErstellen();

            vertrag.NächstePeriodeAktivieren();
            BelegBase auftrag = vertrag.HauptBeleg;
            Assert.Equal(BelegTyp.Auftrag, auftrag.BelegTyp);
            Assert.Equal(vertrag.ID, auftrag.VertragID);
            IArtikelPosition pos = Assert.Single(auftrag.ArtikelPositionen.Items);
            Assert.Equal(1, pos.VertragsPeriode);
            Assert.Equal(27m, auftrag.Gesamtwert);
            vertrag.LeaveEditmode();
        }
    
        // zwei Lieferscheine (je aus einem Auftrag des Kunden) werden in einer Sammelrechnung abgerechnet: sie trägt
        // beide Positionen mit ihrer offenen Menge, netto 54,00 und 10,26 Steuer.
        [Fact]
        public void SammelrechnungAusZweiLieferscheinen()
        {
            var ü = new Belegüberführung();
            var lieferscheine = new int[2];
            for (int i = 0; i < 2; i++)
            {
                var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
                Position(auftrag);
                auftrag.LeaveEditmode();
                BelegBase ls = ü.Komplettüberführung(null, auftrag, BelegTyp.Lieferschein, false, null, null);
                ls.LeaveEditmode();
                lieferscheine[i] = ls.ID;
            }
            // Sammelrechnung ist intern (ihr Fenster war in Forms.Wawi)
            Type typ = typeof(BelegBase).Assembly.GetType("WaWi.Belege.Belegautomation.Sammelrechnung");
            object sr = Activator.CreateInstance(typ, global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde), null);
            foreach (int ls in lieferscheine)
                typ.GetMethod("Überführung").Invoke(sr, new object[] { ls });
            Assert.False((bool)typ.GetProperty("ÜberführungFehlerhaft").GetValue(sr), (string)typ.GetField("Fehlermeldung").GetValue(sr));
            typ.GetMethod("Speichern").Invoke(sr, null);
            var rechnung = (IBeleg)typ.GetProperty("Ausgangsrechnung").GetValue(sr);
            typ.GetMethod("LeaveEditmode").Invoke(sr, null);

            BelegBase geladen = BelegController.BelegLaden(rechnung.ID, BelegController.CreateBelegControllerWeak(), true);
            Assert.Equal(2, geladen.ArtikelPositionen.Count);
            Assert.Equal(54m, geladen.Gesamtwert);
            Assert.Equal(10.26m, geladen.SteuerBetrag);
        }
    
        // Belegkorrektur: von zwei offenen Eingangsbelegen wird nur der abgeschlossen (Vorgang und Ware), dessen
        // Positionen alle voll berechnet sind.
        [Fact]
        public void BelegkorrekturSchliesstVollBerechneteEingangsbelege()
        {
            int typ = (int)BelegTyp.Wareneingang;
            int voll = m.Prüfung.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", typ), new Parameter("BelegNummer", 9001));
            int teil = m.Prüfung.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", typ), new Parameter("BelegNummer", 9002));
            m.Prüfung.nonquery($"INSERT INTO einkaufartikelpositionen (BelegID, fpMenge, fpInRechnung) VALUES ({voll}, 5, 5), ({voll}, 2, 2), ({teil}, 5, 5), ({teil}, 3, 1)");
            var vm = Daten.VerweisManager.Instanz;
            // die Rückfrage "Möchten sie diesen korrigieren?" bestätigt der VerweisManager ohne Fenster (wie im Dienst)
            Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
            try
            {
                global::WaWi.Belege.BelegKorrektur.CreateTempTable_Belege(false);
                global::WaWi.Belege.BelegKorrektur.Auswertung();
                global::WaWi.Belege.BelegKorrektur.DropTempTable_Belege();
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
            }
            Assert.Equal("1 1", m.Prüfung.gettext($"SELECT CONCAT(bVorgangabgeschlossen, ' ', bWareErhalten) FROM einkaufbeleg WHERE BelegID={voll}"));
            Assert.Equal("0 0", m.Prüfung.gettext($"SELECT CONCAT(bVorgangabgeschlossen, ' ', bWareErhalten) FROM einkaufbeleg WHERE BelegID={teil}"));
        }
    
        // die WaWi-Einrichtung speichert ihre Vorgaben in ihre Zeile (Positionsnummern-Schrittweite, Zahlungsbedingung
        // für Verkaufsbelege), und ein neuer Verkaufsbeleg übernimmt die Zahlungsbedingung.
        [Fact]
        public void WaWiEinrichtungGibtNeuenBelegenIhreVorgaben()
        {
            var zb = new FiBuModul.Zahlungsbedingungen.Zahlungsbedingung(u) { Bezeichnung = "14 Tage netto", NettoTage = 14 };
            zb.Save();
            WaWiEinrichtung w = WaWiEinrichtung.GetEinrichtung();
            w.QueryEditmode();
            w.PositionsnummernSchrittweite = 5;
            w.VKZahlungsbedingung = zb;
            w.Save();
            w.LeaveEditmode();
            try
            {
                Assert.Equal($"5 {zb.ID}", m.Prüfung.gettext("SELECT CONCAT(PositionsnummernSchrittweite, ' ', VKZahlungsbedingungID) FROM wawieinrichtung WHERE WaWiEinrichtungID=1"));
                var beleg = new VerkaufsBeleg(BelegTyp.Angebot);
                Assert.Equal(zb.ID, beleg.Zahlungsbedingung.ID);
                beleg.LeaveEditmode();
            }
            finally
            {
                w.QueryEditmode();
                w.PositionsnummernSchrittweite = 0;
                w.VKZahlungsbedingung = null;
                w.Save();
                w.LeaveEditmode();
            }
        }

        // ein Auftrag wird als XML exportiert und im Mandanten des Kunden (hier derselbe, mit dem exportierenden Mandanten
        // als Lieferant) als Bestellung beim Lieferanten importiert, mit Position, Menge, Preis und Rabatt.
        [Fact]
        public void AuftragAlsXmlExportiertUndAlsBestellungImportiert()
        {
            // KundenID über 2 (die Suche nach dem Partner lässt 1 und 2 aus); der Lieferant trägt den Namen des Mandanten, der den Auftrag exportiert
            const int lieferant = 70001;
            m.Prüfung.InsertValues("kunden", new Parameter("KundenID", lieferant), new Parameter("Nummer", 70001), new Parameter("eTyp", 2), new Parameter("aFirm1", WindowsControlLibrary.Mandanten.Mandant.Current.Firma1), new Parameter("aFirm2", ""),
                new Parameter("AnschriftID", m.Prüfung.InsertValues_ID("anschrift", new Parameter("LandID", 4), new Parameter("aOrt", "Bonn"))),
                new Parameter("BoniID", m.Prüfung.InsertValues_ID("bonitaet", new Parameter("fpKreditlimit", 100000m), new Parameter("dateAnfragedatum", DateTime.Today))));
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            string datei = System.IO.Path.GetTempFileName();
            try
            {
                new global::WaWi.Belege.ImportExport.HauptBelegExport(auftrag).SpeichereXML(datei);
                var ds = new System.Data.DataSet();
                ds.ReadXml(datei);
                var import = new global::WaWi.Belege.ImportExport.HauptBelegImport(ds, true);
                import.LadeXML();
                Assert.Equal(BelegTyp.Bestellung, import.ZielBelegTyp);
                import.Geschäftspartner = import.FindeGeschäftspartner();
                Assert.Equal(lieferant, import.Geschäftspartner.ID);
                Assert.Null(import.FindeBeleg(import.Geschäftspartner));
                string meldung = import.Importieren();
                IBeleg bestellung = import.ZielBeleg;
                Assert.True(bestellung.ID > 0, meldung);

                BelegBase geladen = BelegController.BelegLaden(bestellung.ID, BelegController.CreateBelegControllerWeak(), true);
                Assert.Equal(BelegTyp.Bestellung, geladen.BelegTyp);
                IArtikelPosition pos = Assert.Single(geladen.ArtikelPositionen.Items);
                Assert.Equal(3m, pos.Menge);
                Assert.Equal(27m, geladen.Gesamtwert);
            }
            finally
            {
                System.IO.File.Delete(datei);
            }
        }
    
        // ein Angebot über 3 Stück des Artikels 1 (der Artikelvorlage des Schemas) wird zum Auftrag überführt, der die Menge
        // als verfügt plant; der offene Auftrag erscheint in den Bestellvorschlägen (nur nach Aufträgen, ohne Zeithorizont: -1) als Bedarf des Artikels.
        [Fact]
        public void BestellvorschlagFuerArtikelEinesAuftrags()
        {
            var angebot = new VerkaufsBeleg(BelegTyp.Angebot);
            angebot.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            var pos = new BasisArtikelPosition(angebot, PositionsTyp.Artikel);
            pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(1);
            pos.Menge = 3m;
            pos.EinzelPreis = 10m;
            pos.Steuerschlüssel = angebot.SteuerschlüsselTest(stschl);
            pos.Save();
            angebot.Save();
            angebot.LeaveEditmode();
            BelegBase auftrag = new Belegüberführung().Komplettüberführung(null, angebot, BelegTyp.Auftrag, false, null, null);
            auftrag.LeaveEditmode();
            var liste = new global::WaWi.Belege.Bedarfsliste.Bestellvorschläge().BestellvorschlägeLaden(global::WaWi.Belege.Bedarfsliste.ArtikelBedarfsAlgorithmus.NurNachAufträgen,
                false, false, false, true, true, false, false, false, false, false, null, -1, 0, false, 0, "", false);
            var vorschlag = Assert.Single(liste, v => v.ArtikelID == 1);
            Assert.Contains(vorschlag.Aufträge, a => a.BelegID == auftrag.ID && a.Menge == 3m);
            Assert.Equal(3m, vorschlag.MengeVK);
        }
    
        // ein Angebot wird ohne Vorschau als PDF gedruckt (Belegdruck.Belegdrucken mit dem Belegformular aus "formulare",
        // Crystal-Ersatz): die PDF-Datei liegt unter dem Namen aus Kunden- und Belegnummer im Temp-Verzeichnis (der Ersatz zeigt
        // ohne echte Formularvorlage keine Felder, daher nur die Datei).
        [Fact]
        public void AngebotAlsPdfGedruckt()
        {
            int formular = new Random().Next(100000, 1000000);
            var rpt = new byte[4096];
            new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }.CopyTo(rpt, 0);
            m.Prüfung.InsertValues("formulare", new Parameter("FormularID", formular), new Parameter("aFilename", "Angebot.rpt"),
                new Parameter("blobDaten", WindowsControlLibrary.Bzip2.BzipStream.Compress(rpt, 9)), new Parameter("Timestamp", new DateTime(2026, 12, 13)), new Parameter("Version", 0));
            VerkaufsBeleg angebot = Angebot();
            angebot.FormularID = formular;
            // der Druck baut den Mailkopf mit der Absenderadresse des Anwenders
            u.EMail = "verkauf@example.org";
            string pdf = System.IO.Path.Combine(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad, global::WaWi.Belege.Zugferd.ZugferdXMLExport.DateinamenAusgeben(angebot));
            // ohne das Temp-Verzeichnis, das sonst nur die DMS-Einrichtung anlegt: der Druck legt es selbst an
            if (System.IO.Directory.Exists(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad))
                System.IO.Directory.Delete(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.TempVerzeichnispfad, true);
            var vm = Daten.VerweisManager.Instanz;
            // Fehler meldet der Druck über den VerweisManager; ohne Fenster schreibt er sie auf die Konsole
            Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
            try
            {
                Belegdruck.Belegdrucken(null, angebot, null);
                string text = System.IO.File.ReadAllText(pdf, System.Text.Encoding.GetEncoding(1252));
                Assert.StartsWith("%PDF", text);
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
                angebot.LeaveEditmode();
                System.IO.File.Delete(pdf);
            }
        }
    
        // Bestellobligo: eine Bestellung über 10 Stück zu 5,00 (10 % Rabatt), davon 6 geliefert (Wareneingang) und 2
        // berechnet, ergibt zwei Obligozeilen: bestellt 4 x 4,50 = 18,00 und geliefert, nicht berechnet 4 x 4,50 = 18,00, fällig
        // nach den Standard-Zahlungsbedingungen ab dem Liefertermin (30 Tage netto, 10 Tage 2 % Skonto).
        [Fact]
        public void BestellobligoTrenntBestelltenUndGeliefertenRest()
        {
            int bestellung = m.Prüfung.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)BelegTyp.Bestellung), new Parameter("BelegNummer", 8001),
                new Parameter("GeschaeftspartnerID", kunde), new Parameter("eBruttoNetto", 1), new Parameter("fpGesamtwert", 45m), new Parameter("fpKurs", 1m));
            int we = m.Prüfung.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)BelegTyp.Wareneingang), new Parameter("BelegNummer", 8101), new Parameter("dateErstellung", new DateTime(2026, 3, 2)));
            int bap = m.Prüfung.InsertValues_ID("bestellungartikelpositionen", new Parameter("BestellungID", bestellung), new Parameter("fpMenge", 10m), new Parameter("fpAbgerufeneMenge", 6m),
                new Parameter("fpInRechnung", 2m), new Parameter("fpEinzelPreis", 5m), new Parameter("fpRabatt", 10m));
            m.Prüfung.InsertValues("einkaufartikelpositionen", new Parameter("BelegID", we), new Parameter("BestellungArtikelPositionenID", bap), new Parameter("fpMenge", 6m));
            var zahlungsbedingungen = new System.Collections.ArrayList { new System.Collections.ArrayList { 0, 30, 10, 0, 2m } };
            using (IDataReaderEx rd = u.Datenbankverbindung.getResultReaderEx("SELECT b.*, k.aFirm1, k.Nummer, 19.0 AS fpSteuersatz, NULL AS ZahlungsBedID FROM einkaufbeleg b " +
                "JOIN kunden k ON k.KundenID=b.GeschaeftspartnerID WHERE b.BelegID=?", new Parameter("id", bestellung)))
            {
                Assert.True(rd.Read());
                var beleg = new global::WaWi.Bestellobligoliste.BestellobligoBeleg { EwLT = new ZephirDate(new DateTime(2026, 3, 1)) };
                var zeilen = global::WaWi.Bestellobligoliste.Bestellobligo.FillBeleg(beleg, rd, zahlungsbedingungen);
                Assert.Equal(new[] { "bestellt", "geliefert" }, zeilen.Select(z => z.BelegTyp).ToArray());
                Assert.Equal(new[] { 18m, 18m }, zeilen.Select(z => z.Netto).ToArray());
                Assert.Equal(21.42m, zeilen[1].Brutto);
                Assert.Equal("8101", zeilen[1].WEBelegNummer);
                Assert.Equal(new DateTime(2026, 3, 31), zeilen[1].ZZo.Datum);
                Assert.Equal(new DateTime(2026, 3, 11), zeilen[1].ZZm.Datum);
                Assert.Equal(0.98m, zeilen[1].Skontosatz);
            }
        }

        // ein neuer Lagerartikel mit Menge Stück auf Platz 1
        private int Lagerartikel(string Bezeichnung, decimal Menge)
        {
            var ba = new global::WaWi.Artikel.Artikelstamm.Basisartikel(u) { Bestandführung = true, LagerplatzFührung = true };
            ba.DefaultVariante.Bezeichnung = Bezeichnung;
            ba.Save();
            ba.LeaveEditmode();
            int v = ba.DefaultVariante.ID;
            m.Prüfung.nonquery("INSERT INTO lagereinzelobjekte (VariantenID, LagerplatzID, fpMenge) VALUES (?, 1, ?)", new Parameter("v", v), new Parameter("m", Menge));
            m.Prüfung.nonquery("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) VALUES (?, 1, ?)", new Parameter("v", v), new Parameter("m", Menge));
            m.Prüfung.nonquery("UPDATE varianten SET fpBestand=? WHERE VariantenID=?", new Parameter("m", Menge), new Parameter("v", v));
            return v;
        }

        // eine Bestellung beim neuen Lieferanten über Menge Stück der Variante, mit ihrer Lagerplanung
        private BelegBase Lagerbestellung(string Lieferant, int VariantenID, decimal Menge)
        {
            var lieferant = new global::WaWi.Geschäftspartner.Lieferant { FirmBez1 = Lieferant };
            lieferant.QueryEditmode();
            lieferant.Save();
            lieferant.LeaveEditmode();
            var bestellung = new global::WaWi.Belege.Einkauf.EinkaufsBeleg(BelegTyp.Bestellung);
            bestellung.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(lieferant.ID);
            var pos = new BasisArtikelPosition(bestellung, PositionsTyp.Artikel);
            pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
            pos.Menge = Menge;
            pos.EinzelPreis = 2m;
            pos.Steuerschlüssel = bestellung.SteuerschlüsselTest(FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u).SteuerschlüsselEinkauf.ID);
            pos.Save();
            pos.Lagerplanung_buchen(true);
            bestellung.Save();
            bestellung.LeaveEditmode();
            return bestellung;
        }

        // ein Auftrag des Kunden über Menge Stück der Variante, mit seiner Lagerplanung
        private BelegBase Lagerauftrag(int VariantenID, decimal Menge)
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            auftrag.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            var pos = new BasisArtikelPosition(auftrag, PositionsTyp.Artikel);
            pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(VariantenID);
            pos.Menge = Menge;
            pos.EinzelPreis = 10m;
            pos.Steuerschlüssel = auftrag.SteuerschlüsselTest(stschl);
            pos.Save();
            pos.Lagerplanung_buchen(true);
            auftrag.Save();
            auftrag.LeaveEditmode();
            return auftrag;
        }

        // der Beleg (gespeichert und verlassen) wird in den Typ überführt
        private BelegBase Folgebeleg(BelegBase Beleg, BelegTyp Typ)
        {
            BelegBase folge = new Belegüberführung().Komplettüberführung(null, BelegController.BelegLaden(Beleg.ID, BelegController.CreateBelegControllerWeak(), true), Typ, false, null, null);
            folge.LeaveEditmode();
            return folge;
        }

        // der Beleg wird geladen und gelöscht
        private void Loeschen(BelegBase Beleg)
        {
            BelegBase beleg = BelegController.BelegLaden(Beleg.ID, BelegController.CreateBelegControllerWeak(), true);
            beleg.QueryEditmode(false);
            beleg.Delete();
        }

        // die geplanten Mengen der Variante: "verfügt reserviert bestellt"
        private string Planung(int VariantenID) =>
            m.Prüfung.gettext("SELECT CONCAT_WS(' ', CAST(fpVerfuegt AS SIGNED), CAST(IFNULL(fpReserviert, 0) AS SIGNED), CAST(fpBestellt AS SIGNED)) FROM varianten WHERE VariantenID=?", new Parameter("v", VariantenID));

        // Auftrag (3 von 5 Stück auf Platz 1, verfügt) -> Lieferschein (Platz 1 -> Warenausgang 4, gibt die Verfügung frei)
        // -> Rechnung (bucht aus Platz 4 aus); das Löschen der Rechnung und des Lieferscheins stellt jeden Stand davor wieder her
        // (LagerUpdatenRückgängig buchte den Lieferschein als Auslagerung zurück: 3 Stück mehr auf Platz 1, Platz 4 blieb belegt).
        [Fact]
        public void AuftragUeberLieferscheinZurRechnungUndZurueck()
        {
            int v = Lagerartikel("Bolzen", 5m);
            BelegBase auftrag = Lagerauftrag(v, 3m);
            Assert.Equal(new[] { "1:5.000000" }, Lagerbestand(v));
            Assert.Equal("3 0 0", Planung(v));
            BelegBase ls = Folgebeleg(auftrag, BelegTyp.Lieferschein);
            Assert.Equal(new[] { "1:2.000000", "4:3.000000" }, Lagerbestand(v));
            Assert.Equal("0 0 0", Planung(v));
            BelegBase rechnung = Folgebeleg(ls, BelegTyp.Ausgangsrechnung);
            Assert.Equal(new[] { "1:2.000000" }, Lagerbestand(v));
            Assert.Equal("0 0 0", Planung(v));
            Loeschen(rechnung);
            Assert.Equal(new[] { "1:2.000000", "4:3.000000" }, Lagerbestand(v));
            Assert.Equal("0 0 0", Planung(v));
            Loeschen(ls);
            Assert.Equal(new[] { "1:5.000000" }, Lagerbestand(v));
            Assert.Equal("3 0 0", Planung(v));
        }

        // Auftrag (3 von 3 Stück auf Platz 1) -> Rüstschein (Platz 1 -> Warenausgang 4, gibt die Verfügung frei) ->
        // Lieferschein (bucht nichts mehr um) -> Rechnung (bucht aus Platz 4 aus); das Löschen der Belege von hinten stellt
        // jeden Stand davor wieder her (der Lieferschein buchte ein zweites Mal um: LagerbestandWirdNegativException; die
        // Verfügung blieb stehen, das Löschen des Rüstscheins plante sie ein zweites Mal).
        [Fact]
        public void AuftragUeberRuestscheinUndLieferscheinZurRechnungUndZurueck()
        {
            int v = Lagerartikel("Splint", 3m);
            BelegBase auftrag = Lagerauftrag(v, 3m);
            Assert.Equal("3 0 0", Planung(v));
            BelegBase rüstschein = Folgebeleg(auftrag, BelegTyp.Rüstschein);
            Assert.Equal(new[] { "4:3.000000" }, Lagerbestand(v));
            Assert.Equal("0 0 0", Planung(v));
            BelegBase ls = Folgebeleg(rüstschein, BelegTyp.Lieferschein);
            Assert.Equal(new[] { "4:3.000000" }, Lagerbestand(v));
            Assert.Equal("0 0 0", Planung(v));
            BelegBase rechnung = Folgebeleg(ls, BelegTyp.Ausgangsrechnung);
            Assert.Equal(new string[0], Lagerbestand(v));
            Assert.Equal("0 0 0", Planung(v));
            Loeschen(rechnung);
            Assert.Equal(new[] { "4:3.000000" }, Lagerbestand(v));
            Assert.Equal("0 0 0", Planung(v));
            Loeschen(ls);
            Assert.Equal(new[] { "4:3.000000" }, Lagerbestand(v));
            Assert.Equal("0 0 0", Planung(v));
            Loeschen(rüstschein);
            Assert.Equal(new[] { "1:3.000000" }, Lagerbestand(v));
            Assert.Equal("3 0 0", Planung(v));
        }

        // ein Lagerartikel mit 5 Stück auf Platz 1 und Mindestbestand 20 wird mit 15 vorgeschlagen; eine Bestellung
        // über 8 Stück plant sie als bestellt und senkt den Vorschlag auf 7, ihr Wareneingang bucht die 8 ein und gibt die
        // Planung frei (die Bestellung plante nichts: GetPlanungstyp plante Bestellt für einen Belegtyp, den kein Beleg trägt).
        [Fact]
        public void BestellungSenktDenBestellvorschlagBisZumWareneingang()
        {
            int v = Lagerartikel("Lasche", 5m);
            m.Prüfung.nonquery("UPDATE lagervariante SET fpMinbestand=20 WHERE VariantenID=?", new Parameter("v", v));
            Assert.Equal(15m, Vorschlag(v));
            BelegBase bestellung = Lagerbestellung("Vorschlag GmbH", v, 8m);
            Assert.Equal("0 0 8", Planung(v));
            Assert.Equal(7m, Vorschlag(v));
            Folgebeleg(bestellung, BelegTyp.Wareneingang);
            Assert.Equal(new[] { "1:13.000000" }, Lagerbestand(v));
            Assert.Equal("0 0 0", Planung(v));
            Assert.Equal(7m, Vorschlag(v));
        }

        // die vorgeschlagene Menge der Variante nach Mindestbestand (mit Bestellungen)
        private static decimal Vorschlag(int VariantenID)
        {
            var liste = new global::WaWi.Belege.Bedarfsliste.Bestellvorschläge().BestellvorschlägeLaden(global::WaWi.Belege.Bedarfsliste.ArtikelBedarfsAlgorithmus.MinBestand,
                false, true, false, true, true, false, false, false, false, false, null, -1, VariantenID, false, 0, "", false);
            return Assert.Single(liste, x => x.ArtikelID == VariantenID).MengeVK;
        }

        // der Partnerdruck zeigt Datum und Netto des neueren von zwei Angeboten und des Auftrags eines Kunden (die
        // letzten Werte lasen Belegtypen, die kein Beleg trägt, und fanden nur die Rechnung).
        [Fact]
        public void PartnerdruckZeigtLetztesAngebotUndLetztenAuftrag()
        {
            int k = Neukunde("Druck KG");
            Position(new VerkaufsBeleg(BelegTyp.Angebot) { BelegDatum = new ZephirDate(new DateTime(2026, 11, 2)) }, 20m, 0m, k);
            Position(new VerkaufsBeleg(BelegTyp.Angebot), 10m, 10m, k);
            Position(new VerkaufsBeleg(BelegTyp.Auftrag), 5m, 0m, k);
            var druck = new global::WaWi.Geschäftspartner.MarketingModul.GeschäftspartnerDruck { NurAusgewähltenGeschäftspartnerAnzeigen = true };
            druck.AktuellerGeschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(k);
            System.Data.DataRow zeile = Assert.Single(druck.DataSetErzeugen(null).Tables[0].Rows.Cast<System.Data.DataRow>());
            DateTime heute = u.Datenbankverbindung.GetDateTime().Date;
            Assert.Equal($"{heute:d} 27 {heute:d} 15", $"{zeile["LetztesAngebot"]:d} {zeile["LetzteAngebotSumme"]:0.##} {zeile["LetzterAuftrag"]:d} {zeile["LetzterAuftragSumme"]:0.##}");
        }

        // Geschäftspartner.Delete löscht die Angebote eines Partners ohne Auftrag mit ihren Positionen; die Positionen
        // jedes anderen Belegs (hier einer Bestellung beim Lieferanten) verweigern es, Beleg und Position bleiben.
        [Fact]
        public void LieferantMitBestellungBleibtKundeMitAngebotGehtMitIhm()
        {
            BelegBase bestellung = Lagerbestellung("Korken AG", Lagerartikel("Korken", 0m), 2000m);
            var lieferant = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(bestellung.Geschäftspartner.ID);
            var fehler = Assert.Throws<ApplicationException>(() => lieferant.Delete());
            Assert.Equal("Der Lieferant konnte nicht gelöscht werden, da er noch verwendet wird.", fehler.Message);
            Assert.Equal("1", m.Prüfung.gettext("SELECT COUNT(*) FROM einkaufbeleg b JOIN bestellungartikelpositionen p ON p.BestellungID=b.BelegID WHERE b.BelegID=" + bestellung.ID));
            int k = Neukunde("Angebot KG");
            var angebot = new VerkaufsBeleg(BelegTyp.Angebot);
            Position(angebot, 10m, 0m, k);
            angebot.LeaveEditmode();
            global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(k).Delete();
            Assert.Equal("0 0 0", m.Prüfung.gettext("SELECT CONCAT((SELECT COUNT(*) FROM kunden WHERE KundenID=" + k + "), ' ', (SELECT COUNT(*) FROM einkaufbeleg WHERE BelegID=" + angebot.ID +
                "), ' ', (SELECT COUNT(*) FROM bestellungartikelpositionen WHERE BestellungID=" + angebot.ID + "))"));
        }

        // ein neuer Kunde, wie die Partnerverwaltung ihn anlegt
        internal static int Neukunde(string Name)
        {
            var k = new global::WaWi.Geschäftspartner.Kunde { FirmBez1 = Name };
            k.QueryEditmode();
            k.Save();
            k.LeaveEditmode();
            return k.ID;
        }

        // Belegautomation: der offene Betrag eines teilberechneten Lieferscheins zählt den Einzelpreis je offener
        // Menge (10 Stück, 4 berechnet, 2,50 = 15,00); eine teilberechnete Position mit Gesamtpreis 0 zählt nichts (sie teilte durch 0).
        [Fact]
        public void OffenerBetragMitGesamtpreisNull()
        {
            int ls = m.Prüfung.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)BelegTyp.Lieferschein), new Parameter("BelegNummer", 9201));
            m.Prüfung.nonquery($"INSERT INTO einkaufartikelpositionen (BelegID, fpMenge, fpInRechnung, fpEinzelpreis, fpGesamtpreis) VALUES ({ls}, 10, 4, 2.5, 25), ({ls}, 10, 4, 2.5, 0)");
            Type typ = typeof(BelegBase).Assembly.GetType("WaWi.Belege.Belegautomation.Belegautomation");
            Assert.Equal(15m, (decimal)typ.GetMethod("ErrechneTeilbetrag").Invoke(Activator.CreateInstance(typ), new object[] { ls }));
        }

        // HauptBelegImport: ein Auftrag ohne Gewichtseinheit (die Datei führt keine Einheit, Gewichtseinheit 0) wird als
        // Bestellung importiert, ohne Gesamtgewicht (der Import brach mit KeyNotFoundException ab).
        [Fact]
        public void ImportOhneGewichtseinheit()
        {
            var lieferant = new global::WaWi.Geschäftspartner.Lieferant { FirmBez1 = "Gewicht AG" };
            lieferant.QueryEditmode();
            lieferant.Save();
            lieferant.LeaveEditmode();
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.Gesamtgewicht = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit();
            auftrag.Save();
            auftrag.LeaveEditmode();
            string datei = System.IO.Path.GetTempFileName();
            try
            {
                new global::WaWi.Belege.ImportExport.HauptBelegExport(auftrag).SpeichereXML(datei);
                var ds = new System.Data.DataSet();
                ds.ReadXml(datei);
                Assert.Equal(0, ds.Tables[global::WaWi.Belege.ImportExport.BelegBaseXML.TableName].Rows[0][global::WaWi.Belege.ImportExport.BelegBaseXML.ColName_fpGesamtgewichtWE]);
                var import = new global::WaWi.Belege.ImportExport.HauptBelegImport(ds, true);
                import.LadeXML();
                import.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(lieferant.ID);
                string meldung = import.Importieren();
                IBeleg bestellung = import.ZielBeleg;
                Assert.True(bestellung.ID > 0, meldung);
                BelegBase geladen = BelegController.BelegLaden(bestellung.ID, BelegController.CreateBelegControllerWeak(), true);
                Assert.Equal(BelegTyp.Bestellung, geladen.BelegTyp);
                Assert.Equal(27m, geladen.Gesamtwert);
            }
            finally
            {
                System.IO.File.Delete(datei);
            }
        }

        // Kommissionier- und Konsignationslistenposition: eine Position ohne Artikelposition (ID 0) nimmt die Menge 0
        // an und lässt sich kopieren (LeaveEditMode las die Artikelposition ohne Prüfung auf null).
        [Fact]
        public void ListenpositionOhneArtikelpositionNimmtMengeNull()
        {
            var koli = new global::WaWi.Belege.Kommissionierlisten.KommissionierlistenPosition();
            koli.Liefermenge = 0m;
            Assert.Equal(0m, new global::WaWi.Belege.Kommissionierlisten.KommissionierlistenPosition(koli).Liefermenge);
            var konsi = new global::WaWi.Belege.Konsignation.KonsignationslistenPosition();
            konsi.Abrufmenge = 0m;
            Assert.Equal(0m, konsi.Abrufmenge);
        }

        // ein Auftrag an den Kunden mit je einer Position der Variante und Menge, mit Lagerplanung
        private VerkaufsBeleg Kommissionsauftrag(params (int VariantenID, decimal Menge)[] Positionen)
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            auftrag.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            foreach (var p in Positionen)
            {
                var pos = new BasisArtikelPosition(auftrag, PositionsTyp.Artikel);
                pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(p.VariantenID);
                pos.Menge = p.Menge;
                pos.EinzelPreis = 10m;
                pos.Steuerschlüssel = auftrag.SteuerschlüsselTest(stschl);
                pos.Save();
                pos.Lagerplanung_buchen(true);
            }
            auftrag.Save();
            auftrag.LeaveEditmode();
            return auftrag;
        }

        // die Positionen der Kommissionierliste des Kunden aus dem Auftrag, in der Reihenfolge der Liste
        private static global::WaWi.Belege.Kommissionierlisten.KommissionierlistenPosition[] Kommissionspositionen(global::WaWi.Belege.Kommissionierlisten.Kommissionierliste Liste, BelegBase Auftrag) =>
            Liste.Positionen.Values.Where(p => p.BelegID == Auftrag.ID).ToArray();

        // Kommissionierliste: drei gewählte Positionen, die ersten beiden (ein Auftrag) mit derselben Lieferanschrift,
        // die dritte (zweiter Auftrag) mit einer abweichenden: beide Anschriften stehen in der Liste zum Vergleich (die
        // abweichende fehlte, sobald eine frühere Position eine Anschrift der Liste getroffen hatte).
        [Fact]
        public void KommissionierlisteFuehrtJedeAbweichendeLieferanschrift()
        {
            VerkaufsBeleg a1 = Kommissionsauftrag((1, 2m), (1, 3m));
            VerkaufsBeleg a2 = Kommissionsauftrag((1, 4m));
            var kundeA = (global::WaWi.Geschäftspartner.Kunde)a1.Geschäftspartner;
            var liste = new global::WaWi.Belege.Kommissionierlisten.Kommissionierliste(kundeA, null, null, null, new WindowsControlLibrary.Base.Helper.Token());
            liste.Auslesen(Daten.ProgressDialogNone.Instanz);
            var p1 = Kommissionspositionen(liste, a1);
            var p2 = Assert.Single(Kommissionspositionen(liste, a2));
            Assert.Equal(2, p1.Length);
            m.Prüfung.nonquery("UPDATE bestellunglieferanschriften SET aPaketnummer='Tor 2' WHERE BestellungLieferanschriftenID=?", new Parameter("id", p2.LiefAnschrID));
            try
            {
                foreach (var p in p1.Append(p2))
                    p.Liefermenge = 1m;
                Assert.Equal(new[] { p1[0].LiefAnschrID, p2.LiefAnschrID }, liste.LiefAnIdListzumVergleich.ToArray());
            }
            finally
            {
                liste.DatensatzsperrenAufheben();
            }
        }

        // Kommissionierliste: ein Auftrag über 3 Stück eines Artikels mit Bestand und 2 Stück eines ohne Bestand; der
        // Lieferschein scheitert am negativen Bestand, und beide Positionen behalten ihre Liefermenge (die zuerst überführte
        // stand danach auf 0).
        [Fact]
        public void KommissionierlisteBehaeltLiefermengenWennDerLieferscheinScheitert()
        {
            int genug = Lagerartikel("Scheibe", 5m);
            int leer = Lagerartikel("Feder", 0m);
            VerkaufsBeleg auftrag = Kommissionsauftrag((genug, 3m), (leer, 2m));
            var kundeA = (global::WaWi.Geschäftspartner.Kunde)auftrag.Geschäftspartner;
            var liste = new global::WaWi.Belege.Kommissionierlisten.Kommissionierliste(kundeA, null, null, null, new WindowsControlLibrary.Base.Helper.Token());
            liste.Auslesen(Daten.ProgressDialogNone.Instanz);
            // beide Positionen ohne Artikelnummer aus einem Auftrag: die Liste ordnet sie nicht, der Test nach Artikel
            var positionen = Kommissionspositionen(liste, auftrag).OrderBy(p => p.ArtikelID).ToArray();
            try
            {
                Assert.Equal(new[] { genug, leer }, positionen.Select(p => p.ArtikelID));
                positionen[0].Liefermenge = 3m;
                positionen[1].Liefermenge = 2m;
                Assert.False(liste.LieferscheinErzeugen(positionen[0].LiefAnschrID, kundeA));
                Assert.NotEqual(string.Empty, liste.AbortMessage);
                Assert.Equal(new[] { 3m, 2m }, positionen.Select(p => p.Liefermenge));
            }
            finally
            {
                liste.DatensatzsperrenAufheben();
            }
        }

        // Vertrag: ein neuer, nie gespeicherter Vertrag lässt sich verwerfen, ohne dass ein Vorlagebeleg entsteht
        // (Delete las die Vorlage über ihren Getter, der für einen neuen Vertrag eine Ausnahme wirft).
        [Fact]
        public void NeuerVertragLaesstSichVerwerfen()
        {
            var vertrag = new global::WaWi.Belege.Verträge.Vertrag(FiBuModul.Base.WaWiBereich.Verkauf, BelegController.CreateBelegControllerWeak(), new WindowsControlLibrary.Base.Helper.Token())
            {
                Bezeichnung = "Entwurf",
            };
            vertrag.Discard();
            Assert.False(vertrag.VorlageBelegErzeugt);
        }

        private static void EinrichtungNeuLaden() =>
            typeof(WaWiEinrichtung).GetField("einrichtung", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);

        // WaWiEinrichtung: die gespeicherte Vorgabe-Kostenstelle für den Einkauf lässt sich wieder leeren (der Getter
        // lud sie aus der unveränderten ID neu, und das Speichern schrieb sie zurück).
        [Fact]
        public void VorgabeKostenstelleLaesstSichLeeren()
        {
            string vorher = m.Prüfung.gettext("SELECT IFNULL(defaultKSTIDEK, 0) FROM wawieinrichtung WHERE WaWiEinrichtungID=1");
            var kst = new FiBuModul.Kostenstelle.Kostenstelle(u, FiBuModul.Kostenstelle.KstKtrTyp.Kostenstelle);
            kst.Save();
            WaWiEinrichtung w = WaWiEinrichtung.GetEinrichtung();
            w.QueryEditmode();
            w.DefaultKSTEK = kst;
            w.Save();
            w.LeaveEditmode();
            try
            {
                EinrichtungNeuLaden();
                w = WaWiEinrichtung.GetEinrichtung();
                Assert.Equal(kst.ID, w.DefaultKSTEK.ID);
                w.QueryEditmode();
                w.DefaultKSTEK = null;
                w.Save();
                w.LeaveEditmode();
                Assert.Equal("0", m.Prüfung.gettext("SELECT IFNULL(defaultKSTIDEK, 0) FROM wawieinrichtung WHERE WaWiEinrichtungID=1"));
            }
            finally
            {
                m.Prüfung.nonquery("UPDATE wawieinrichtung SET defaultKSTIDEK=? WHERE WaWiEinrichtungID=1", new Parameter("k", vorher == "0" ? null : (object)Convert.ToInt32(vorher)));
                EinrichtungNeuLaden();
            }
        }

        // WaWiEinrichtung: die Druckeinstellungen des Rückgabeauftrags (Folgebeleg, abgebildet auf den Hauptbeleg)
        // werden zweimal gespeichert: eine Zeile, und die zweite Bezeichnung gilt (die Zeile trug den nicht abgebildeten Typ,
        // wurde nie gefunden, und jedes Speichern legte eine weitere an).
        [Fact]
        public void DruckeinstellungenEinesAbgebildetenBelegtyps()
        {
            string typen = (int)BelegTyp.RückgabeauftragFB + "," + (int)BelegTyp.RückgabeauftragHB;
            WaWiEinrichtung w = WaWiEinrichtung.GetEinrichtung();
            try
            {
                foreach (string bezeichnung in new[] { "Retoure", "Rücksendung" })
                {
                    w.QueryEditmode();
                    w.SetBelegtypDruckparameter(BelegTyp.RückgabeauftragFB, new BelegtypDruckparameter { Belegdruckbezeichnung = bezeichnung });
                    w.Save();
                    w.LeaveEditmode();
                }
                EinrichtungNeuLaden();
                Assert.Equal("Rücksendung", WaWiEinrichtung.GetEinrichtung().GetBelegtypDruckparameter(BelegTyp.RückgabeauftragFB).Belegdruckbezeichnung);
                Assert.Equal("1", m.Prüfung.gettext("SELECT COUNT(*) FROM belegdruckeinstellungen WHERE BelegTyp IN (" + typen + ")"));
            }
            finally
            {
                m.Prüfung.nonquery("DELETE FROM belegdruckeinstellungen WHERE BelegTyp IN (" + typen + ")");
                EinrichtungNeuLaden();
            }
        }

        // Zugferd: eine Rechnung über 27,00 netto mit 5 % Energiezuschlag wird exportiert: der Zuschlag ist
        // 5 % von 27,00 = 1,35 (er war das Netto samt Zuschlag, 28,35).
        [Fact]
        public void ZugferdMitEnergiezuschlag()
        {
            var auftrag = new VerkaufsBeleg(BelegTyp.Auftrag);
            Position(auftrag);
            auftrag.LeaveEditmode();
            BelegBase rechnung = new Belegüberführung().Komplettüberführung(null, auftrag, BelegTyp.Ausgangsrechnung, false, null, null);
            rechnung.EnergiekostenZuschlag = 5m;
            rechnung.Zahlungsart = FiBuModul.Base.ZahlungsArt.Bar;
            // die Angaben des Mandanten, die der Export verlangt, nur im Speicher
            var mandant = WindowsControlLibrary.Mandanten.Mandant.Current;
            string[] vorher = { mandant.UST_ID, mandant.SteuerNr, mandant.Anschrift.Plz, mandant.Anschrift.Ort, mandant.Anschrift.LändercodeIntrastat };
            mandant.UST_ID = "DE123456789";
            mandant.SteuerNr = "214/5678/0123";
            mandant.Anschrift.Plz = "50667";
            mandant.Anschrift.Ort = "Köln";
            mandant.Anschrift.LändercodeIntrastat = "DE";
            try
            {
                string xml = new global::WaWi.Belege.Zugferd.ZugferdXMLExport(u, rechnung, WaWiEinrichtung.GetEinrichtung(), false).XML;
                Assert.Contains("<ram:ActualAmount>1.35</ram:ActualAmount>", xml);
            }
            finally
            {
                mandant.UST_ID = vorher[0];
                mandant.SteuerNr = vorher[1];
                mandant.Anschrift.Plz = vorher[2];
                mandant.Anschrift.Ort = vorher[3];
                mandant.Anschrift.LändercodeIntrastat = vorher[4];
                rechnung.LeaveEditmode();
            }
        }

        // Objektnummern: Chargen einer Stücklistenposition mit Schrittweite 1 ergeben drei Objekte zu 1, auch wenn die
        // Objekte der Position noch leer sind (das zweite Objekt las den Lagerplatz eines fehlenden letzten Objekts); eine
        // Rückgabe über -3 ergibt drei Objekte zu -1 (die Schrittweite klemmte auf 0: 0, 0 und -3).
        [Fact]
        public void ChargenEinerStuecklistenpositionMitSchrittweite()
        {
            int posID = new Random().Next(100000, 1000000);
            var vm = Daten.VerweisManager.Instanz;
            Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
            try
            {
                var vorlage = new global::WaWi.Stückliste.SingleObjects(0, posID, null, 3m).New(1);
                var neue = new System.Collections.Generic.List<global::WaWi.Artikel.Serials.ILagerObjektEx>();
                var objekte = global::WaWi.Belege.Serials.ObjektnummernGenerator.CN_ZN_Generator(vorlage, new[] { "C-1" }, 3m, 1, false, out _, false, out _, ref neue,
                    global::WaWi.Artikel.Serials.Objektmodus.Chargennummern, null, 3m, false, 3m, global::WaWi.Belege.Serials.SerialBehandlung.Keine, 0m,
                    new global::WaWi.Stückliste.SingleObjects(0, posID, null, 3m));
                Assert.Equal(new[] { 1m, 1m, 1m }, objekte.Select(o => o.Menge));

                var rückgabe = new global::WaWi.Stückliste.SingleObjects(0, posID, null, -3m);
                objekte = global::WaWi.Belege.Serials.ObjektnummernGenerator.CN_ZN_Generator(rückgabe.New(1), new[] { "R-1" }, -3m, 1, false, out _, false, out _, ref neue,
                    global::WaWi.Artikel.Serials.Objektmodus.Chargennummern, null, 3m, false, -3m, global::WaWi.Belege.Serials.SerialBehandlung.Keine, 0m, rückgabe);
                Assert.Equal(new[] { -1m, -1m, -1m }, objekte.Select(o => o.Menge));
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
                m.Prüfung.nonquery("DELETE FROM stklst_posobj WHERE StklstPosID=?", new Parameter("p", posID));
            }
        }
    }
}
