/*
 * Tests for the printouts of production planning (technology sheet, costing sheet, route cards)
 * and for two special order reports, run in the fixture's mandant after a login. Each print test
 * builds its data through the PPS classes or by direct inserts through m.Prüfung. It calls the
 * print inside MitVorschau, which swaps in a logging reference manager and a forms reference
 * manager and captures the console. It then checks two things: the refused preview (a null result
 * plus a message in the captured text), and the data set the print would have shown, often reached
 * by reflection. Every test logs in first and logs out in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using DatabaseLibrary;
using Daten.Pps.Berichte.Spezialberichte;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Druckoptionen;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.Kalkulation.Datenklassen;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Ressourcen.RessLaufkarten;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.Pps
{
    // Drucke der Produktionsplanung (Technologie, Kalkulation, Laufkarten) und Spezialberichte, hinter der
    // Anmeldung. Die Druckvorschau (Formularfenster aus 019) verweigert ohne Lizenz; geprüft werden die Verweigerung und die
    // Daten, die der Druck zeigen würde.
    public class PpsDruckTests : IClassFixture<PpsFixture>
    {
        /// <summary>
        /// xUnit creates one PpsFixture per test class and hands the same instance to every test's
        /// constructor; it supplies the login (Anmelden) and the direct database access (Prüfung)
        /// used for setup and for checks.
        /// </summary>
        private readonly PpsFixture m;

        public PpsDruckTests(PpsFixture f) => m = f;

        // Ruft einen Druck mit dem Formularfenster und einem VerweisManager auf, dessen Meldungen auf die Konsole gehen;
        // gibt die Meldungen zurück.
        private static string MitVorschau(Action druck)
        {
            // Both static reference manager instances and the current console writer are saved
            // before anything is replaced, so the finally block can put back exactly what was
            // there before the call.
            var vm = Daten.VerweisManager.Instanz;
            var formulare = Daten.Basis.Formulare.VerweisManager.Instanz;
            var alt = Console.Out;
            var text = new StringWriter();
            // Console output goes into a StringWriter while the print runs; the logging reference
            // manager writes its messages to the console, so the caller gets the licence refusal
            // back as text to search.
            Console.SetOut(text);
            try
            {
                Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
                // The forms reference manager is replaced so the print can reach its form window;
                // without a licence that window refuses, which is the refusal the tests look for.
                Daten.Basis.Formulare.VerweisManager.Instanz = new Forms.Basis.Formulare.VerweisManager();
                druck();
            }
            finally
            {
                // Restoring in finally keeps a failing print from leaving the console redirected
                // or the replaced managers active for later tests; an exception from the print
                // still propagates, and then no text is returned.
                Console.SetOut(alt);
                Daten.VerweisManager.Instanz = vm;
                Daten.Basis.Formulare.VerweisManager.Instanz = formulare;
            }
            // Everything written during the call is returned in one string, so callers check
            // fragments with Assert.Contains rather than exact text.
            return text.ToString();
        }

        private User Anmelden()
        {
            User u = m.Anmelden();
            // After login the unit table is reloaded and both settings caches are reset, so unit
            // lookups by ID and the mandant settings are read for this login and not taken from
            // whatever an earlier test left cached.
            WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
            WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.ResetCache();
            PPS.Einrichtung.PPSEinrichtung.ResetCache();
            return u;
        }

        // Technologie "Welle" zum Artikel W-1 mit den Arbeitsgängen Sägen (10) und Drehen (20), über die Klassen der PPS
        private Technologie NeueTechnologie(User u)
        {
            var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
            var tech = new Technologie(false) { Bezeichnung = "Welle", Bearbeiter = u, Losgröße = new WertEinheit(1m, stück) };
            // The technology is saved before anything else because its ID is needed both for the
            // variant row and for the positions added below.
            tech.Save(null, true);
            // Base article and variant are inserted directly; the variant's TechnologieID links
            // article W-1 to the technology, which is how tech.BasisArtikel later yields the
            // drawing number Z-100 in the print test.
            int ba = m.Prüfung.InsertValues_ID("basisartikel", new Parameter("VkEinheitID", 32), new Parameter("eVkEinheitModus", 1),
                new Parameter("EKFaktorID", 1), new Parameter("aZeichnungsnummer", "Z-100"));
            m.Prüfung.InsertValues("varianten", new Parameter("BasisArtikelID", ba), new Parameter("aArtikelNummer", "W-1"), new Parameter("aBez", "Welle"),
                new Parameter("TechnologieID", tech.ID));
            foreach (var (nr, bez) in new[] { (10, "Sägen"), (20, "Drehen") })
            {
                // Each loop pass creates and saves one operation, then adds it as position 10 or
                // 20; KomponentID must carry the operation's ID, which exists only after ag.Save.
                var ag = new Arbeitsgang { Bezeichnung = bez };
                // die Zeiten schreibt das Arbeitsgangfenster immer mit (hier alle 0 min)
                var minute = EinheitenTabelle.GetEinheitByID(12);
                var zeiten = ag.Eigenleistung.Zeitobjekt;
                zeiten.TS = zeiten.TWP = zeiten.TMP = zeiten.TQ = zeiten.TT = new WertEinheit(0m, minute);
                // Modified is set so that Save also writes the eigenleistung with the zero times
                // assigned just above.
                ag.Eigenleistung.Modified = true;
                ag.Save();
                var pos = new TechnologiePosition(tech.Positioncollection, tech) { PositionsNummer = nr, Arbeitsgang = ag, KomponentID = ag.ID };
                // Positions are written one at a time through the technology's position
                // collection, each after its operation has been stored.
                tech.Positioncollection.UpdateSinglePosition(pos, true);
            }
            // A fresh Technologie is loaded by ID, so callers work with what was stored, including
            // positions and linked article, and not with the object built in memory here.
            return new Technologie(tech.ID);
        }

        // Druck der Technologie: der Kopf liest die Zeichnungsnummer des Artikels, je Position eine Zeile 10, 20 mit dem Arbeitsgang;
        // die Vorschau verweigert ohne Lizenz, gemeldet als Fehler, und gibt keine Vorschau zurück.
        [Fact]
        public void TechnologieDruck()
        {
            User u = Anmelden();
            try
            {
                var tech = NeueTechnologie(u);
                // The header check comes first: the drawing number is reached through the variant
                // and base article inserted in NeueTechnologie.
                Assert.Equal("Z-100", tech.BasisArtikel.Zeichnungsnummer);
                // Only the position option is set for the print, so the data set filled below
                // contains the position table that the test checks.
                tech.Druckoptionen = (int)TechPrintOptions.TechPosition;
                object vorschau = null;
                // The lambda assigns the return value so that the test can assert that the refused
                // preview gives null instead of a window object.
                string meldung = MitVorschau(() => vorschau = PPS.Planung.Technologien.TechnologieDruck.TechDrucken(tech));

                Assert.Null(vorschau);
                // The captured output must contain the type name of the licence exception raised
                // when the form window refuses.
                Assert.Contains("CallaTia.LicenseException", meldung);
                // To see the rows the print would show, the non-public static overload
                // TechDrucken(tech, string, data set) is invoked by reflection with an empty
                // string and a fresh TechnologieDataSet, which it fills without opening a preview.
                var ds = new TechnologieDataSet();
                typeof(PPS.Planung.Technologien.TechnologieDruck).GetMethod("TechDrucken", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { tech, "", ds });
                var zeilen = ds.TechnologiePosition.Rows.Cast<TechnologieDataSet.TechnologiePositionRow>().ToList();
                // One row per position in position order, each read as number plus operation name:
                // 10 Sägen, then 20 Drehen.
                Assert.Equal(new[] { "10 Sägen", "20 Drehen" }, zeilen.Select(z => z.PositionsNummer + " " + z.Bezeichnung));
                // Both positions hold operations, so every row must carry the label of the
                // operation type.
                Assert.All(zeilen, z => Assert.Equal(FapTyp.Arbeitsgang.Bezeichnung, z.Typ));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Druck der Kalkulation: die Vorschau verweigert ohne Lizenz; der Druck führt die für die Kalkulation gesperrten
        // Arbeitsgänge auf (eine Zeile je Arbeitsgang, ihre Zahl steht an jeder Staffel). Die Staffel hier ist nicht gerechnet
        // (die Kalkulation prüft PpsKalkulationTests).
        [Fact]
        public void KalkulationDruck()
        {
            User u = Anmelden();
            try
            {
                var tech = NeueTechnologie(u);
                // wie Logik.Pps.VerweisManager.CreateKalkulation: Grundlagen aus den Positionen, dazu eine Staffel
                var kalk = new Kalkulation(tech, u) { DruckFlags = (int)KalkPrintOptions.TechnologiePosition };
                kalk.CheckPositionZumKalkulieren();
                ((KalkAGGrundlagen)kalk.KalkulationsGrundlagen[1]).Kalkulationssperre = true;
                // One quantity bracket starting at 10 pieces is added but never calculated; the
                // print only needs a bracket to list, the costing figures are covered elsewhere.
                var staffel = kalk.KalkulationCollection.Add();
                staffel.MengeAb = new WertEinheit(10m, tech.Losgröße.AktEinheit);
                // The print takes its brackets as an ArrayList, so the single bracket is wrapped
                // in one.
                var staffeln = new ArrayList { staffel };
                object vorschau = null;
                string meldung = MitVorschau(() => vorschau = PPS.Planung.Technologien.TechnologieDruck.KalkulationDrucken(staffeln, kalk));

                Assert.Null(vorschau);
                Assert.Contains("CallaTia.LicenseException", meldung);
                // CreateDataSet builds the same report data as the print does but opens no window,
                // so the blocked positions can be read directly.
                var ds = PPS.Planung.Technologien.TechnologieDruck.CreateDataSet(tech, kalk, staffeln);
                // Exactly one blocked row, and it must be the operation that was blocked.
                var gesperrt = Assert.Single(ds.NichtKalkPositionen.Rows.Cast<KalkulationDataSet.NichtKalkPositionenRow>());
                Assert.Equal("Drehen", gesperrt.Bezeichnung);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Fertigungsauftrag (Typ 1) zur Technologie als Zeilen, wie Fertigungsauftrag.Save sie schreibt: Hauptposition mit Ist- und
        // Mehrmenge, je Arbeitsgang eine Unterposition (Soll, Ist), dazu Positionen anderer Typen. Einen Auftrag über
        // Fertigungsauftrag.CreateFertigungsauftrag anzulegen, bricht im Mandanten der Tests noch ab.
        private int NeuerAuftrag(int techID, int nummer, int status, decimal ist, decimal mehr, params (int typ, int komponente, decimal soll, decimal ist)[] positionen)
        {
            var p = m.Prüfung;
            // Order header with a target quantity of 200; the completion and progress figures in
            // the reports are relative to these 200.
            int fa = p.InsertValues_ID("fertigungsauftrag", new Parameter("aAuftragnummer", nummer.ToString()), new Parameter("TechnologieID", techID),
                new Parameter("eStatus", status), new Parameter("bFertigungsauftragTyp", 1), new Parameter("eArt", 1), new Parameter("fpSollmenge", 200m),
                new Parameter("fpSollmengeWE", 32), new Parameter("fpZusatzmengeWE", 32), new Parameter("dateEingesteuert", new DateTime(2026, 3, 2)));
            // The main position points at the technology itself and carries the actual and extra
            // quantity; the report's completion is (ist + mehr) / 200, e.g. 40 + 10 gives 0.25.
            int haupt = p.InsertValues_ID("fertigungsauftragsposition", new Parameter("AuftragID", fa), new Parameter("KomponentenID", techID),
                new Parameter("eTyp", FapTyp.Technologie.ID), new Parameter("fpSollmenge", 200m), new Parameter("fpIstmenge", ist), new Parameter("fpMehrarbeit", mehr),
                new Parameter("fpSollmengeWE", 32), new Parameter("fpIstmengeWE", 32), new Parameter("fpMehrarbeitWE", 32));
            // Each tuple becomes a sub-position under the main one, with its type, component,
            // target and actual quantity; the work area of an operation component decides which
            // area's progress it counts toward.
            foreach (var (typ, komponente, soll, istPos) in positionen)
                p.InsertValues("fertigungsauftragsposition", new Parameter("AuftragID", fa), new Parameter("OberPositionID", haupt), new Parameter("eTyp", typ),
                    new Parameter("KomponentenID", komponente), new Parameter("aPositionsnummer", "10"), new Parameter("fpSollmenge", soll), new Parameter("fpIstmenge", istPos));
            return fa;
        }

        // Technologie des Auftrags (eine Kopie, Kopienummer 1) mit Arbeitsgängen in den Werkbereichen 1 und 2
        private (int tech, int ag1, int ag2) AuftragsTechnologie(User u)
        {
            var tech = NeueTechnologie(u);
            // The technology gets copy number 1 and technology number W-1, so it looks to the
            // reports like the technology copy of an order.
            m.Prüfung.nonquery("UPDATE technologie SET kopienummer = 1, aTechnologienummer = 'W-1' WHERE TechnologieID = ?", new Parameter("id", tech.ID));
            // The operation IDs are read from the stored positions in order: index 0 is Sägen
            // (10), index 1 is Drehen (20).
            int ag1 = tech.Positioncollection[0].KomponentID, ag2 = tech.Positioncollection[1].KomponentID;
            // Each operation gets its own work area so the per-area progress of
            // FaWerkbereichBericht has two separate values to check.
            m.Prüfung.nonquery("UPDATE arbeitsgang SET WerkbereichID = 1 WHERE ArbeitsgangID = ?", new Parameter("id", ag1));
            m.Prüfung.nonquery("UPDATE arbeitsgang SET WerkbereichID = 2 WHERE ArbeitsgangID = ?", new Parameter("id", ag2));
            return (tech.ID, ag1, ag2);
        }

        // Spezialbericht offene Fertigungsaufträge nach Werkbereich: die Filter werden mit dem Kopfsatz gespeichert und mit ihm
        // geladen, gelöscht verschwinden beide. Der offene Auftrag steht mit Fertigstellung (Ist + Mehr) / Soll und dem
        // Fortschritt je Werkbereich im Bericht, der abgeschlossene nicht; gefiltert wird nach dem Fortschritt der gewählten Bereiche.
        [Fact]
        public void FaWerkbereichBericht()
        {
            User u = Anmelden();
            try
            {
                var (tech, ag1, ag2) = AuftragsTechnologie(u);
                // Open order 5001: main position 40 actual plus 10 extra out of 200; the area 1
                // operation is done 200 of 200, the area 2 operation 60 of 200.
                int offen = NeuerAuftrag(tech, 5001, 1, 40m, 10m, (1, ag1, 200m, 200m), (1, ag2, 200m, 60m));
                // A closed order without sub-positions, which the report must leave out.
                int fertig = NeuerAuftrag(tech, 5002, FertigungsauftragStatus.Abgeschlossen.ID, 200m, 0m);

                // Report filter: progress 10 to 90, a lower delivery date and no upper one, no
                // customer or article restriction, work areas 1 and 2.
                var bericht = new Daten.Pps.Berichte.Spezialberichte.FaWerkbereichBericht(10, 90, new DateTime(2026, 1, 1), null,
                    new List<LightweightKunde>(), new List<LightweightArtikel>(), new List<int> { 1, 2 });
                // Save writes the report header and its selected areas; loading by the new ID must
                // give all filter values back.
                bericht.Save();
                var geladen = new Daten.Pps.Berichte.Spezialberichte.FaWerkbereichBericht(bericht.ID);
                Assert.Equal((10, 90, new DateTime(2026, 1, 1)), (geladen.FortschrittVon, geladen.FortschrittBis, geladen.LieferterminVon.Value));
                Assert.Equal(new[] { 1, 2 }, geladen.WerkbereichIds);
                // Delete must also remove the area rows; the count over the area table checks that
                // none is left, and loading the deleted ID must then throw.
                geladen.Delete();
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM fertigungsauftragfortschrittberichtwerkbereiche")));
                Assert.Throws<ApplicationException>(() => new Daten.Pps.Berichte.Spezialberichte.FaWerkbereichBericht(bericht.ID));

                // The order list is loaded through the first report object, even though its stored
                // row has already been deleted.
                var liste = bericht.LoadFAs();
                Assert.DoesNotContain(liste, z => z.AuftragID == fertig);
                var zeile = Assert.Single(liste, z => z.AuftragID == offen);
                // FertigZu = (40 + 10) / 200 = 0.25; FaNummer is the order number 5001 as an
                // integer.
                Assert.Equal((5001, 0.25m), (zeile.FaNummer, zeile.FertigZu));
                // Per-area progress in percent: area 1 gives 200 / 200 = 100, area 2 gives 60 /
                // 200 = 30.
                Assert.Equal(100m, zeile.WerkbereichsFortschritte[1]);
                Assert.Equal(30m, zeile.WerkbereichsFortschritte[2]);
                // With both areas selected the row passes the 10 to 90 filter (area 2 at 30 lies
                // inside); with area 1 alone (100) it is filtered out.
                Assert.Single(Daten.Pps.Berichte.Spezialberichte.FaWerkbereichBericht.FilterNachFortschritt(new[] { zeile }, 10, 90, geladen.WerkbereichIds));
                Assert.Empty(Daten.Pps.Berichte.Spezialberichte.FaWerkbereichBericht.FilterNachFortschritt(new[] { zeile }, 10, 90, new List<int> { 1 }));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Spezialbericht offene Fertigungsaufträge nach Maschinenpool: nur Aufträge mit Maschinenpool-Position, mit ihren Pools
        // und dem Bestand des Artikels im Lagerbereich 'Kardex' des 'Artikellager's.
        [Fact]
        public void FaMaschinenpoolBericht()
        {
            User u = Anmelden();
            try
            {
                var (tech, ag1, _) = AuftragsTechnologie(u);
                // Order 5101 has a sub-position of the machine-pool type with component 7, which
                // the report returns as its pool ID; order 5102 has only an operation and must not
                // appear.
                int mitPool = NeuerAuftrag(tech, 5101, 1, 100m, 0m, (1, ag1, 200m, 100m), (FapTyp.Maschinenpool.ID, 7, 200m, 0m));
                int ohnePool = NeuerAuftrag(tech, 5102, 1, 0m, 0m, (1, ag1, 200m, 0m));
                var p = m.Prüfung;
                // A location, an area and a place are inserted with the names the report reads the
                // stock from; the stock row of 7 goes to variant W-1.
                int ort = p.InsertValues_ID("lagerort", new Parameter("aBez", "Artikellager"));
                int bereich = p.InsertValues_ID("lagerbereich", new Parameter("LagerOrtID", ort), new Parameter("aBez", "Kardex"));
                int platz = p.InsertValues_ID("lagerplatz", new Parameter("LagerbereichID", bereich), new Parameter("LagerortID", ort));
                // LIMIT 1 keeps this to a single stock row even if several variants carry number
                // W-1, since every test here that calls NeueTechnologie creates one.
                p.nonquery("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) SELECT VariantenID, ?, 7 FROM varianten WHERE aArtikelNummer = 'W-1' LIMIT 1",
                    new Parameter("platz", platz));

                var liste = new Daten.Pps.Berichte.Spezialberichte.FaMaschinenpoolBericht().LoadFAs();
                Assert.DoesNotContain(liste, z => z.FaID == ohnePool);
                var zeile = Assert.Single(liste, z => z.FaID == mitPool);
                Assert.Equal(new[] { 7 }, zeile.MaschinenpoolIDs);
                // Bestand 7 comes from the single stock row; FertigZu = 100 / 200 = 0.5 from the
                // main position.
                Assert.Equal(("W-1", 7m, 0.5m), (zeile.Artikelnr, zeile.Bestand, zeile.FertigZu));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Spezialbericht nach Maschinenpool: liegt der Artikel auf zwei Plätzen im 'Kardex' mit gleichem Bestand (je 7),
        // zeigt der Bericht beide zusammen (14).
        [Fact]
        public void FaMaschinenpoolBerichtZaehltGleicheKardexBestaende()
        {
            User u = Anmelden();
            try
            {
                var (tech, _, _) = AuftragsTechnologie(u);
                var p = m.Prüfung;
                // Technology and variant are renumbered to W-2 so the stock inserted below cannot
                // mix with W-1 stock from other tests.
                p.nonquery("UPDATE technologie SET aTechnologienummer = 'W-2' WHERE TechnologieID = ?", new Parameter("id", tech));
                p.nonquery("UPDATE varianten SET aArtikelNummer = 'W-2' WHERE TechnologieID = ?", new Parameter("id", tech));
                int fa = NeuerAuftrag(tech, 5103, 1, 0m, 0m, (FapTyp.Maschinenpool.ID, 7, 200m, 0m));
                int ort = p.InsertValues_ID("lagerort", new Parameter("aBez", "Artikellager"));
                int bereich = p.InsertValues_ID("lagerbereich", new Parameter("LagerOrtID", ort), new Parameter("aBez", "Kardex"));
                // Two storage places in the same area, each with a stock of 7 for the variant; the
                // report must add them to 14 and not fold equal amounts into one value.
                for (int i = 0; i < 2; i++)
                    p.nonquery("INSERT INTO lagervariante (VariantenID, LagerplatzID, fpBestand) SELECT VariantenID, ?, 7 FROM varianten WHERE TechnologieID = ?",
                        new Parameter("platz", p.InsertValues_ID("lagerplatz", new Parameter("LagerbereichID", bereich), new Parameter("LagerortID", ort))), new Parameter("id", tech));

                var zeile = Assert.Single(new Daten.Pps.Berichte.Spezialberichte.FaMaschinenpoolBericht().LoadFAs(), z => z.FaID == fa);
                Assert.Equal(14m, zeile.Bestand);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Spezialbericht nach Werkbereich: ein Auftrag mit Auftragsbeleg (100) und Lieferschein (30) zeigt als Belegpreis
        // den noch nicht gelieferten Rest 70.
        [Fact]
        public void FaWerkbereichBerichtBelegpreisAusAuftragUndLieferschein()
        {
            User u = Anmelden();
            try
            {
                var (tech, _, _) = AuftragsTechnologie(u);
                int fa = NeuerAuftrag(tech, 5003, 1, 0m, 0m);
                var p = m.Prüfung;
                // For each document type a document, one article position with its total price and
                // an assignment to the order are inserted: the order document brings 100, the
                // delivery note 30.
                foreach (var (typ, preis) in new[] { (WindowsControlLibrary.Belege.BelegTyp.Auftrag, 100m), (WindowsControlLibrary.Belege.BelegTyp.Lieferschein, 30m) })
                {
                    int beleg = p.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)typ));
                    int pos = p.InsertValues_ID("bestellungartikelpositionen", new Parameter("BestellungID", beleg), new Parameter("fpGesamtPreis", preis));
                    p.InsertValues("feauftragbelegzuordnung", new Parameter("FeAuftragID", fa), new Parameter("WaWiBelegID", beleg), new Parameter("BestellungArtikelPositionenID", pos));
                }

                // Progress 0 to 100, no dates and empty lists, so no filter removes the order.
                var bericht = new Daten.Pps.Berichte.Spezialberichte.FaWerkbereichBericht(0, 100, null, null,
                    new List<LightweightKunde>(), new List<LightweightArtikel>(), new List<int>());
                // GesamtBelegpreis = 100 - 30 = 70, the amount not yet delivered.
                Assert.Equal(70m, Assert.Single(bericht.LoadFAs(), z => z.AuftragID == fa).GesamtBelegpreis);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Laufkarten der Arbeitskräfte von-bis: nach dem Buchstaben verglichen, dann nach der Zahl dahinter (A5..A10 umfasst A10,
        // nicht A50 und nicht B7); der Barcode ist "07:<ID>".
        [Fact]
        public void LaufkartenDerArbeitskraefte()
        {
            User u = Anmelden();
            try
            {
                // Four workers whose numbers test the range: as plain text A10 sorts before A5,
                // A50 shares the letter but has a larger number, and B7 has another letter.
                foreach (var nr in new[] { "A5", "A10", "A50", "B7" })
                {
                    // The name is stored as JSON for the user's language code, in the form the
                    // route cards read it.
                    int kopf = m.Prüfung.InsertValues_ID("ressourcenheader", new Parameter("TypID", 4), new Parameter("aNummer", nr),
                        new Parameter("aBezeichnung", new DatabaseLibrary.JSON.ZJson("Kraft " + nr, u.IsoCode).JSON));
                    m.Prüfung.InsertValues("arbeitskraft", new Parameter("RessourcenHeaderID", kopf));
                }
                var laufkarten = new RessourcenLoad();
                // Output is captured here only to keep messages off the real console; this test
                // does not check them.
                MitVorschau(() => laufkarten.InitRessTypArbeitskraft("A5", "A10"));

                // The filled data set lives in the non-public field ds of RessourcenLoad and is
                // read by reflection.
                var ds = (DataSet)typeof(RessourcenLoad).GetField("ds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(laufkarten);
                var zeilen = ds.Tables["dtRessÜbersicht"].Rows.Cast<DataRow>().ToList();
                // Letter first, then the number after it: A5 and A10 lie in range, A50 exceeds 10,
                // and B7 has another letter, so exactly A5 and A10, in that order.
                Assert.Equal(new[] { "A5", "A10" }, zeilen.Select(z => (string)z["RessNummer"]));
                // Worker barcodes are the prefix 07, a colon and the resource ID.
                Assert.Equal("07:" + zeilen[0]["RessID"], zeilen[0]["RessBarcode"]);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Laufkarten der Maschinen von-bis (Nummern als Text verglichen): je Maschine eine Zeile mit dem Barcode "10:<ID>" und
        // der Bezeichnung in der Sprache des Anwenders; die Vorschau verweigert ohne Lizenz, gemeldet wird das als Hinweis.
        [Fact]
        public void LaufkartenDerMaschinen()
        {
            User u = Anmelden();
            try
            {
                foreach (var (nr, bez) in new[] { ("M1", "Drehbank"), ("M2", "Fräse"), ("M3", "Presse") })
                {
                    int kopf = m.Prüfung.InsertValues_ID("ressourcenheader", new Parameter("TypID", 3), new Parameter("aNummer", nr),
                        new Parameter("aBezeichnung", new DatabaseLibrary.JSON.ZJson(bez, u.IsoCode).JSON));
                    m.Prüfung.InsertValues("maschine", new Parameter("RessourcenHeaderID", kopf));
                }
                var laufkarten = new RessourcenLoad();
                object vorschau = null;
                // Range M2 to M3, compared as text, selects the second and third machine.
                string meldung = MitVorschau(() => vorschau = laufkarten.InitRessTypMaschinen("M2", "M3"));

                Assert.Null(vorschau);
                Assert.Contains("Es ist keine Maschine vorhanden.", meldung);
                Assert.Contains("Lizenz", meldung);
                var ds = (DataSet)typeof(RessourcenLoad).GetField("ds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(laufkarten);
                var zeilen = ds.Tables["dtRessÜbersicht"].Rows.Cast<DataRow>().ToList();
                Assert.Equal(new[] { "M2", "M3" }, zeilen.Select(z => (string)z["RessNummer"]));
                // Names come back in the user's language from the JSON written above.
                Assert.Equal(new[] { "Fräse", "Presse" }, zeilen.Select(z => (string)z["RessBezeichnung"]));
                // Machine barcodes use the prefix 10 before the colon, unlike the 07 of workers.
                Assert.Equal("10:" + zeilen[0]["RessID"], zeilen[0]["RessBarcode"]);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
