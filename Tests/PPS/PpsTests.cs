/*
 * Integration tests for production planning in a database mandant, grouped into classes that each
 * share one PpsFixture: costing and price lookups, the change log, scheduling, resources, orders
 * built from technologies, fine planning and settings. Each test logs in, builds its data either
 * through the PPS classes or by direct inserts through m.Prüfung, exercises one rule and logs out
 * in finally. Order creation, costing and scheduling run through the static instances
 * Daten.VerweisManager and Daten.Pps.VerweisManager, so those tests install both and reset the
 * unit and settings caches first. Non-public methods are invoked by reflection where the rule sits
 * behind them.
 */
using System;
using System.Linq;
using DatabaseLibrary;
using PPS.Einrichtung;
using PPS.Fertigungsaufträge.BDE;
using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
using PPS.Fertigungsaufträge.Auschussgruende;
using PPS.Organisationseinheiten;
using PPS.Planung.Terminierung.FlsTerminierung;
using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.Logging;
using PPS.Ressourcen.Mitarbeiter;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Xunit;

namespace Tests.Pps
{
    // Der Mandant von Tests.Fenvito.MandantFixture, allein aus Datenbank/ (eigener Mandant der PPS-Klassen)
    public class PpsFixture : Tests.Fenvito.MandantFixture
    {
    }

    // Abläufe der Produktionsplanung hinter der Anmeldung, im Mandanten von PpsFixture
    public class PpsTests : IClassFixture<PpsFixture>
    {
        /// <summary>
        /// xUnit hands the same fixture instance to every test of the class; Anmelden gives the
        /// logged-in user and Prüfung the direct SQL access used for setup and checks.
        /// </summary>
        private readonly PpsFixture m;

        public PpsTests(PpsFixture f) => m = f;

        #region Kalkulation, Änderungsprotokoll und Grobterminierung

        // Materialmenge mit Bezug auf die Losgröße: ein Faktor (2) kleiner als die variable Menge (5) ergibt
        // ein Stück, statt durch null zu teilen.
        [Fact]
        public void MaterialmengeMitFaktorKleinerAlsDieVariableMenge()
        {
            User u = m.Anmelden();
            try
            {
                var stück = EinheitenTabelle.GetEinheitByID(32);
                // Quantity related to the lot size, with factor 2 and a variable quantity of 5
                // pieces.
                var grundlage = new PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkMatGrundlagen(null)
                { MaterialBezug = PPS.Enumerations.MatBgBezug.BezugAufLosgröße, MaterialFaktor = 2m, MengeVar = new WertEinheit(5m, stück) };

                // Called with 1 piece, 10 pieces and 10, the result must be exactly 1: a factor
                // below the variable quantity must give one piece and no division by zero.
                Assert.Equal(1m, grundlage.GetMengeVar(new WertEinheit(1m, stück), new WertEinheit(10m, stück), 10m).Wert);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // der Katalog eines Lieferanten wird je Artikel einmal geladen; die zweite Anfrage gibt dieselben Einträge zurück.
        [Fact]
        public void LieferantenkatalogKommtBeimZweitenMalAusDemCache()
        {
            User u = m.Anmelden();
            try
            {
                // Only a catalogue row is inserted; the lookup below goes by variant 9401 and
                // supplier 9402.
                m.Prüfung.InsertValues_ID("lieferantenartikelstamm", new Parameter("LieferantID", 9402), new Parameter("VariantenID", 9401),
                    new Parameter("EKFaktorID", 1), new Parameter("WaehrungID", 1));
                // The static cache is cleared before the test and again in finally, so entries
                // from other tests cannot answer the first call and this test's entries do not
                // reach later ones.
                KalkulationLieferantenCache.ClearCache();

                var katalog = KalkulationLieferantenCache.GetLieferantenkatalog(9401, 9402);
                Assert.Single(katalog);
                // Assert.Same rather than Equal: the second call must return the very same list
                // object from the cache, not a reloaded copy.
                Assert.Same(katalog, KalkulationLieferantenCache.GetLieferantenkatalog(9401, 9402));
            }
            finally
            {
                KalkulationLieferantenCache.ClearCache();
                u.LogoutEx(true);
            }
        }

        // fester Lieferant mit Staffelpreis in Fremdwährung (10 zum Kurs 1,25): der Einkaufspreis in Mandantenwährung ist 8;
        // von zwei Katalogartikeln wird der in Mandantenwährung günstigere genommen.
        [Fact]
        public void StaffelpreisInFremdwaehrungWirdDurchDenKursGeteilt()
        {
            User u = m.Anmelden();
            try
            {
                // Currency with fpKurs 0.8: the price in mandant currency is price times 0.8, the
                // same as dividing by 1.25, so 10 becomes 8.
                int währung = m.Prüfung.InsertValues_ID("waehrung", new Parameter("aWaehrung", "US-Dollar"), new Parameter("aKuerzel", "USD"), new Parameter("fpKurs", 0.8m),
                    new Parameter("dateRefDatum", new DateTime(2026, 1, 1)), new Parameter("dateAktDatum", new DateTime(2026, 1, 1)));
                // The supplier is a row in kunden and is passed to the costing as Lieferant(9411).
                m.Prüfung.nonquery("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (9411, 79411, 'Lief Inc', 2)");
                int basis = m.Prüfung.InsertValues_ID("basisartikel", new Parameter("EKFaktorID", 1), new Parameter("VkEinheitID", 32), new Parameter("PPSEinheitID", 32));
                int artikel = m.Prüfung.InsertValues_ID("varianten", new Parameter("BasisArtikelID", basis), new Parameter("aAddon", ""), new Parameter("aArtikelNummer", "USD-1"), new Parameter("aBez", "Lager"));
                int kat = m.Prüfung.InsertValues_ID("lieferantenartikelstamm", new Parameter("LieferantID", 9411), new Parameter("VariantenID", artikel),
                    new Parameter("EKFaktorID", 1), new Parameter("WaehrungID", währung));
                // Scale price for the catalogue entry: from quantity 1, list price 10, for the
                // purchasing area.
                m.Prüfung.InsertValues_ID("rabatte", new Parameter("LieferantenartikelID", kat), new Parameter("LieferantID", 9411), new Parameter("VariantenID", artikel),
                    new Parameter("fpAbMenge", 1m), new Parameter("fpPL1", 10m), new Parameter("eWaWiBereich", 1), new Parameter("eRabattTyp", 4));
                // The cache is cleared so the catalogue is read with the rows just inserted.
                KalkulationLieferantenCache.ClearCache();
                var ekp = new PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkEinkaufspreisGrundlagen.KalkEKP(null);
                // FesterLieferant is non-public and static; it fills the KalkEKP object passed in,
                // here for the variant at quantity 5 and the supplier, with a StringBuilder for
                // its messages.
                var festerLieferant = typeof(Kalkulator).GetMethod("FesterLieferant", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                festerLieferant.Invoke(null, new object[] { artikel, 5m, ekp, new global::WaWi.Geschäftspartner.Lieferant(9411), 0, 0, new System.Text.StringBuilder() });
                // 10 × 0.8 = 8 in mandant currency.
                Assert.Equal(8m, ekp.EK);

                // ein zweiter Katalogartikel zu 9 (7,20 in Mandantenwährung) ist günstiger und wird genommen
                int kat2 = m.Prüfung.InsertValues_ID("lieferantenartikelstamm", new Parameter("LieferantID", 9411), new Parameter("VariantenID", artikel),
                    new Parameter("EKFaktorID", 1), new Parameter("WaehrungID", währung));
                m.Prüfung.InsertValues_ID("rabatte", new Parameter("LieferantenartikelID", kat2), new Parameter("LieferantID", 9411), new Parameter("VariantenID", artikel),
                    new Parameter("fpAbMenge", 1m), new Parameter("fpPL1", 9m), new Parameter("eWaWiBereich", 1), new Parameter("eRabattTyp", 4));
                // Cleared again, otherwise the cached catalogue without kat2 would answer.
                KalkulationLieferantenCache.ClearCache();
                ekp = new PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkEinkaufspreisGrundlagen.KalkEKP(null);
                festerLieferant.Invoke(null, new object[] { artikel, 5m, ekp, new global::WaWi.Geschäftspartner.Lieferant(9411), 0, 0, new System.Text.StringBuilder() });
                // 9 × 0.8 = 7.20, below 8, so the second entry wins and its ID is stored in the
                // result.
                Assert.Equal(7.2m, ekp.EK);
                Assert.Equal(kat2, ekp.KatalogartikelID);
            }
            finally
            {
                KalkulationLieferantenCache.ClearCache();
                u.LogoutEx(true);
            }
        }


        // Staffelpreise einer Materialposition über zwei Katalogartikel: 10 US-Dollar (Kurs 1,25, also 8) und 9 Franken
        // (Kurs 1): genommen wird der in Mandantenwährung günstigere zu 8.
        [Fact]
        public void MaterialstaffelInFremdwaehrungWirdNachDemPreisInMandantenwaehrungGewaehlt()
        {
            User u = m.Anmelden();
            try
            {
                int usd = m.Prüfung.InsertValues_ID("waehrung", new Parameter("aWaehrung", "US-Dollar"), new Parameter("aKuerzel", "USD"), new Parameter("fpKurs", 0.8m),
                    new Parameter("dateRefDatum", new DateTime(2026, 1, 1)), new Parameter("dateAktDatum", new DateTime(2026, 1, 1)));
                int chf = m.Prüfung.InsertValues_ID("waehrung", new Parameter("aWaehrung", "Franken"), new Parameter("aKuerzel", "CHF"), new Parameter("fpKurs", 1m),
                    new Parameter("dateRefDatum", new DateTime(2026, 1, 1)), new Parameter("dateAktDatum", new DateTime(2026, 1, 1)));
                m.Prüfung.nonquery("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (9412, 79412, 'Lief AG', 2)");
                int basis = m.Prüfung.InsertValues_ID("basisartikel", new Parameter("EKFaktorID", 1), new Parameter("VkEinheitID", 32), new Parameter("PPSEinheitID", 32));
                int artikel = m.Prüfung.InsertValues_ID("varianten", new Parameter("BasisArtikelID", basis), new Parameter("aAddon", ""), new Parameter("aArtikelNummer", "USD-2"), new Parameter("aBez", "Blech"));
                int katUsd = 0;
                // Two catalogue entries of the same supplier and article, one per currency, each
                // with a scale price tied to the material position 99412.
                foreach (var (währung, preis) in new[] { (usd, 10m), (chf, 9m) })
                {
                    int kat = m.Prüfung.InsertValues_ID("lieferantenartikelstamm", new Parameter("LieferantID", 9412), new Parameter("VariantenID", artikel),
                        new Parameter("EKFaktorID", 1), new Parameter("WaehrungID", währung));
                    m.Prüfung.InsertValues_ID("rabatte", new Parameter("MatEigenleistungID", 99412), new Parameter("LieferantenartikelID", kat), new Parameter("LieferantID", 9412),
                        new Parameter("VariantenID", artikel), new Parameter("fpAbMenge", 1m), new Parameter("fpPL1", preis), new Parameter("eWaWiBereich", 1), new Parameter("eRabattTyp", 4));
                    // The USD entry is remembered so the test can check which entry was chosen.
                    if (währung == usd) katUsd = kat;
                }
                KalkulationLieferantenCache.ClearCache();
                var ekp = new PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkEinkaufspreisGrundlagen.KalkEKP(null);
                // ErmittleFestenAnbieterAusPPS, non-public and static, looks up the scale prices
                // of position 99412 for supplier 9412 at quantity 5 and fills the KalkEKP object.
                typeof(Kalkulator).GetMethod("ErmittleFestenAnbieterAusPPS", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .Invoke(null, new object[] { artikel, "Blech", 9412, 99412, 0, 0, 5m, ekp, 0m, new System.Text.StringBuilder() });
                // USD 10 × 0.8 = 8 against CHF 9 × 1 = 9: the lower price in mandant currency
                // wins, although 9 is the lower raw price.
                Assert.Equal((8m, katUsd), (ekp.EK, ekp.KatalogartikelID));
            }
            finally
            {
                KalkulationLieferantenCache.ClearCache();
                u.LogoutEx(true);
            }
        }
        // zweimal geändert, dann gespeichert: nur die letzte Änderung des Feldes wird protokolliert; zurück auf den
        // gespeicherten Wert geändert: keine.
        [Fact]
        public void AenderungsprotokollNurMitDerLetztenAenderungEinesFeldes()
        {
            User u = m.Anmelden();
            try
            {
                // Counts the log rows for this work area's record; the same query is run after
                // each save.
                const string einträge = "SELECT COUNT(*) FROM loggingtabelle WHERE TabellenID = 11 AND DatensatzID = ?";
                var wb = new Werkbereich();
                wb.MatchCode = "MONT";
                // The first save of a new work area writes one log entry, so the count starts at
                // 1.
                wb.Save();

                wb.MatchCode = "DREH";
                wb.MatchCode = "FRAES";
                // Two changes to MatchCode before one save: only FRAES, the last, is logged, so
                // the count goes from 1 to 2.
                wb.Save();
                Assert.Equal(2L, Convert.ToInt64(m.Prüfung.getScalar(einträge, new Parameter("id", wb.ID))));

                wb.MatchCode = "DREH";
                wb.MatchCode = "FRAES";
                // Changed away and back to the stored FRAES: nothing differs from the saved value,
                // so no entry and the count stays 2.
                wb.Save();
                Assert.Equal(2L, Convert.ToInt64(m.Prüfung.getScalar(einträge, new Parameter("id", wb.ID))));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Dezimalzahl mit Nachkommastellen auf eine ganze Zahl geändert (12,5 auf 3): protokolliert wird 3, nicht 300.
        [Fact]
        public void AenderungsprotokollGanzeZahlOhneAngehaengteNullen()
        {
            User u = m.Anmelden();
            try
            {
                var wb = new Werkbereich();
                wb.MatchCode = "LACK";
                wb.FlächenKostenProQm = 12.5m;
                wb.Save();

                // From 12.5 to 3: the logged text must end in ': 3', not in a value with appended
                // zeros such as 300.
                wb.FlächenKostenProQm = 3m;
                wb.Save();
                // The newest entry (highest LogID) is the one written by the second save.
                string text = Convert.ToString(m.Prüfung.getScalar("SELECT aBemerkung FROM loggingtabelle WHERE TabellenID = 11 AND DatensatzID = ? ORDER BY LogID DESC LIMIT 1",
                    new Parameter("id", wb.ID)));
                Assert.EndsWith(": 3", text);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Grobterminierung eines Arbeitsgangs mit 2 Stunden Durchschnittsdauer bis morgen: der erste Schritt beginnt in
        // einer Stunde und dauert 23 Stunden, in Tagen gespeichert; der Arbeitsgang behält seine 2 Stunden.
        [Fact]
        public void GrobterminierungRechnetDieDauerInTagen()
        {
            User u = m.Anmelden();
            // The current managers are saved first and restored in finally, because order creation
            // and scheduling go through the static instances set below.
            var vm = Daten.VerweisManager.Instanz;
            var ppsVm = Daten.Pps.VerweisManager.Instanz;
            try
            {
                Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
                Daten.Pps.VerweisManager.Instanz = new Logik.Pps.VerweisManager();
                // Unit table and settings caches are refreshed after installing the managers, so
                // the hour and piece units below are looked up for this login.
                EinheitenTabelle.Neuladen();
                WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.ResetCache();
                PPSEinrichtung.ResetCache();
                var stück = EinheitenTabelle.GetEinheitByID(32);
                var stunde = EinheitenTabelle.GetEinheitByID(13);
                // An operation without own work (CanEigen false) and an average duration of 2 in
                // the unit held in stunde.
                var ag = new PPS.Planung.Arbeitsgänge.Arbeitsgang { Bezeichnung = "Härten", CanEigen = false, DurchschnittDauer = new WertEinheit(2m, stunde) };
                ag.Save();
                // The technology is saved, its one position is written and edit mode is left
                // before an order is built from a freshly loaded copy.
                var tech = new PPS.Planung.Technologien.Technologie(true) { Bezeichnung = "Bolzen", Suchbegriff = "BOLZEN", Bearbeiter = u, Losgröße = new WertEinheit(1m, stück) };
                tech.Save(null, false);
                tech.Positioncollection.UpdateSinglePosition(new PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition(tech.Positioncollection, tech)
                    { PositionsNummer = 10, Arbeitsgang = ag, KomponentID = ag.ID, BenötigteMenge = new WertEinheit(1m, stück), MengeVar = 1m }, true);
                tech.LeaveEditmode();
                var fa = new PPS.Fertigungsaufträge.Fertigungsauftrag
                { Sollmenge = new WertEinheit(1m, stück), Zusatzmenge = new WertEinheit(0m, stück), Bearbeiter = u, FertigungsauftragTyp = WindowsControlLibrary.Interfaces.FertigungsauftragTyp.Auftrag };
                // CreateFertigungsauftrag builds the order from the technology; after Save the
                // order is reloaded by ID so scheduling works on stored data.
                fa.CreateFertigungsauftrag(new PPS.Planung.Technologien.Technologie(tech.ID), false, false, false);
                fa.Save();
                fa = new PPS.Fertigungsaufträge.Fertigungsauftrag(fa.ID);

                var helper = new PPS.Planung.Terminierung.Grobterminierung.GrobterminierungHelper(fa);
                // Target end: the database's current time plus one day.
                helper.Terminieren(m.Prüfung.GetDateTime().AddDays(1));

                var pos = Assert.Single(helper.TerminiertePositionen);
                // The step's duration is converted to hours and rounded to one decimal, so the
                // seconds between the two clock reads do not change the result of 23.
                Assert.Equal(23m, Math.Round(pos.Dauer.Convert(stunde).Wert, 1));
                // Scheduling must not overwrite the operation's own average duration of 2.
                Assert.Equal(2m, fa.GetDirekteAGPositionen()[0].TechPosition.Arbeitsgang.DurchschnittDauer.Wert);
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
                Daten.Pps.VerweisManager.Instanz = ppsVm;
                u.LogoutEx(true);
            }
        }

        #endregion

        // KW-Terminierung über den Jahreswechsel: das Ende Freitag, 1.1.2027, liegt in der KW 53 von 2026;
        // der Schritt bekommt Montag, 28.12.2026, bis Freitag, 1.1.2027, nicht Tage ein Jahr später.
        [Fact]
        public void KwTerminierungUeberDenJahreswechsel()
        {
            User u = m.Anmelden();
            try
            {
                // A bare order position, inserted only to obtain an ID for the KW position.
                int fapID = m.Prüfung.InsertValues_ID("fertigungsauftragsposition", new Parameter("TechPosID", 0));
                // A stored KW position scheduled in an early week of the year; Terminieren must
                // move it to the new end.
                int kwID = m.Prüfung.InsertValues_ID("kwterminierungposition", new Parameter("auftragID", 0), new Parameter("fapid", fapID),
                    new Parameter("DateStart", new DateTime(2026, 1, 5)), new Parameter("DateEnde", new DateTime(2026, 1, 9)));

                // Helper without an order; the position is handed to Terminieren directly.
                var helper = new PPS.Planung.Terminierung.KwTerminierung.KwTerminierungHelper(null);
                helper.Terminieren(new System.Collections.Generic.List<PPS.Planung.Terminierung.KwTerminierung.KwTerminierungPosition>
                    { new PPS.Planung.Terminierung.KwTerminierung.KwTerminierungPosition(kwID) }, new DateTime(2027, 1, 1));

                var pos = Assert.Single(helper.TerminiertePositionen);
                // The new end falls on a Friday that belongs to week 53 of the year before, so the
                // start must be that week's Monday, four days earlier, and not a day a year later.
                Assert.Equal(53, pos.KW);
                Assert.Equal(new DateTime(2026, 12, 28), pos.DateStart);
                Assert.Equal(new DateTime(2027, 1, 1), pos.DateEnde);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Plantafel lädt auch einen Auftrag, dessen Belegung vor dem Zeitraum beginnt und nach ihm endet;
        // einer, der vorher endet, bleibt draußen.
        [Fact]
        public void PlantafelLaedtAuftragDerDenZeitraumUeberspannt()
        {
            User u = m.Anmelden();
            try
            {
                int tafel = m.Prüfung.InsertValues_ID("flsplantafel", new Parameter("aBezeichnung", "Woche 11"));
                // Two planning-board orders, each pointing to a freshly inserted production order.
                int lang = m.Prüfung.InsertValues_ID("flsauftrag", new Parameter("FlsPlantafelID", tafel), new Parameter("FaID", m.Prüfung.InsertValues_ID("fertigungsauftrag", new Parameter("aAuftragNummer", "501"))));
                int früher = m.Prüfung.InsertValues_ID("flsauftrag", new Parameter("FlsPlantafelID", tafel), new Parameter("FaID", m.Prüfung.InsertValues_ID("fertigungsauftrag", new Parameter("aAuftragNummer", "502"))));
                // One occupancy runs over three weeks and covers the queried week completely; the
                // other ends on the Friday before it.
                m.Prüfung.InsertValues_ID("flsbelegung", new Parameter("FlsAuftragID", lang), new Parameter("dtBruttoStart", new DateTime(2026, 3, 2, 6, 0, 0)), new Parameter("dtBruttoEnde", new DateTime(2026, 3, 20, 18, 0, 0)));
                m.Prüfung.InsertValues_ID("flsbelegung", new Parameter("FlsAuftragID", früher), new Parameter("dtBruttoStart", new DateTime(2026, 3, 2, 6, 0, 0)), new Parameter("dtBruttoEnde", new DateTime(2026, 3, 6, 18, 0, 0)));

                // The queried window is one week from Monday to the last second of Friday; the
                // occupancy that starts before and ends after it must be found, the earlier one
                // must not.
                Assert.Equal(new[] { lang }, FlsLoader.GetFlsAuftragIDs(tafel, new DateTime(2026, 3, 9), new DateTime(2026, 3, 13, 23, 59, 59), false));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // hat ein anderer die Maschine inzwischen gespeichert, lädt QueryEditmode sie neu und behält dabei die
        // Sperre; die eigene Änderung lässt sich speichern und die Sperre wieder freigeben.
        [Fact]
        public void NachFremderAenderungBleibtDieSperreBeimNeuladen()
        {
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                // Simulates a save by someone else by changing the stored version value of the
                // resource header.
                const string fremdeVersion = "UPDATE ressourcenheader SET VersionHash = VersionHash + (1 << 24) WHERE RessourcenHeaderID = ?";
                // Reads the stored version value through a mask; after the own save and
                // LeaveEditmode it must read 0.
                const string inBearbeitung = "SELECT VersionHash & 0x7F00000000FFFFFF FROM ressourcenheader WHERE RessourcenHeaderID = ?";

                var maschine = new PPS.Ressourcen.Maschinen.Maschine();
                maschine.Save();
                maschine.LeaveEditmode();
                // A second object loads the machine before the foreign change is made.
                var maschineGeladen = new PPS.Ressourcen.Maschinen.Maschine(maschine.ID);
                m.Prüfung.nonquery(fremdeVersion, new Parameter("id", maschine.RessourcenHeaderID));
                // QueryEditmode sees the changed version, reloads the machine and must still take
                // the lock and enter edit mode.
                Assert.True(maschineGeladen.QueryEditmode());
                Assert.True(maschineGeladen.Editiermodus);
                maschineGeladen.Save();
                maschineGeladen.LeaveEditmode();
                // After saving and leaving edit mode, the masked version value is 0 again.
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar(inBearbeitung, new Parameter("id", maschine.RessourcenHeaderID))));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Kalkulation wird mit dem Umrechnungsfaktor ihrer Fremdleistung neu geladen, auch wenn er
        // Nachkommastellen hat (2,5), nicht auf eine ganze Zahl abgeschnitten.
        [Fact]
        public void KalkulationBehaeltDenFaktorIhrerFremdleistung()
        {
            User u = m.Anmelden();
            try
            {
                EinheitenTabelle.Neuladen();
                // Costing header for technology 9201 inserted directly, with material factor,
                // options and lot size set in the row.
                int kalk = m.Prüfung.InsertValues_ID("kalkulation", new Parameter("TechnologieID", 9201), new Parameter("Nummer", 1),
                    new Parameter("fpMaterialfaktor", 15), new Parameter("KostenOptionen", 9), new Parameter("losgroesse", 0));
                // One operation basis and, under it, a subcontract basis with the factor 2.5.
                int ag = m.Prüfung.InsertValues_ID("kalkaggrundlagen", new Parameter("KalkulationID", kalk), new Parameter("TechPosID", 0),
                    new Parameter("aBezeichnung", "Verzinken"), new Parameter("aNummer", "10"), new Parameter("aPositionsnummer", "10"));
                m.Prüfung.InsertValues_ID("kalkflgrundlagen", new Parameter("KalkAGGrundlagenID", ag), new Parameter("RabattID", 0),
                    new Parameter("fpFaktorZuPPSeinheit", 2.5m));

                // Loaded from the database, the single basis is the operation, and its subcontract
                // must keep 2.5 and not a cut-off 2.
                var agGrundlagen = (PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkAGGrundlagen)Assert.Single(new Kalkulation(kalk).KalkulationsGrundlagen);
                Assert.Equal(2.5m, agGrundlagen.KalkFremdleistung.FaktorZuPPSeinheit);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein Pool, den es unter der ID oder der Nummer nicht gibt, ergibt null.
        [Fact]
        public void UnbekannterPoolErgibtNull()
        {
            User u = m.Anmelden();
            try
            {
                // Both overloads, by numeric ID and by number text, must return null for a pool
                // that does not exist.
                Assert.Null(PPS.Ressourcen.Pool.PoolManager.CreatePool(987654));
                Assert.Null(PPS.Ressourcen.Pool.PoolManager.CreatePool("PL-UNBEKANNT"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Änderungsprotokoll: ein Eintrag wird mit dem angemeldeten Anwender geschrieben und zum Datensatz gelesen.
        [Fact]
        public void AenderungsprotokollSchreibenUndLesen()
        {
            User u = m.Anmelden();
            try
            {
                // An entry for record 42 in the operation table of the log.
                History.SaveLogInfo("Arbeitsgang 10 angelegt", 42, HistoryTables.Arbeitsgang);

                var eintrag = Assert.Single(History.GetHistoryObjekteByID(HistoryTables.Arbeitsgang, 42, null));
                Assert.Equal("Arbeitsgang 10 angelegt", eintrag.Bezeichnung);
                // The stored user name is the logged-in user's full name.
                Assert.Equal(u.VollName, eintrag.UserName);
                // The same record ID in another table gives nothing: entries are looked up by
                // table and record together.
                Assert.Empty(History.GetHistoryObjekteByID(HistoryTables.Maschine, 42, null));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Regeln: Datensätze ohne ID werden nicht protokolliert; beim Fertigungsauftrag zählen nur Einträge,
        // die mit der vollen Auftragsnummer beginnen oder enden.
        [Fact]
        public void FertigungsauftragHistorieNurZurVollenNummer()
        {
            User u = m.Anmelden();
            try
            {
                // Record ID 0 is not logged at all.
                History.SaveLogInfo("neu", 0, HistoryTables.Fertigungsauftrag);
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM LoggingTabelle WHERE DatensatzID = 0")));

                // Three entries for order 7: one ends with 600.1, one starts with it, and one
                // holds the longer number 600.12.
                History.SaveLogInfo("Kopiere Fertigungsauftrag 600.1", 7, HistoryTables.Fertigungsauftrag);
                History.SaveLogInfo("600.1 abgeschlossen", 7, HistoryTables.Fertigungsauftrag);
                History.SaveLogInfo("Fertigungsauftrag 600.12 geändert", 7, HistoryTables.Fertigungsauftrag);

                // Filtering by the number 600.1 keeps the two texts that start or end with it;
                // 600.12 contains it only as part of a longer number and is left out.
                var texte = History.GetHistoryObjekteByID(HistoryTables.Fertigungsauftrag, 7, "600.1").Select(h => h.Bezeichnung).OrderBy(t => t).ToList();
                Assert.Equal(new[] { "600.1 abgeschlossen", "Kopiere Fertigungsauftrag 600.1" }, texte);
                // An empty number applies no filter and returns all three entries.
                Assert.Equal(3, History.GetHistoryObjekteByID(HistoryTables.Fertigungsauftrag, 7, "").Count);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
        // Ausschussgründe: angelegt, über den Code und über die Bezeichnung wiedergefunden;
        // ein zweiter Grund mit demselben Code wird abgewiesen (Rollback, nichts gespeichert).
        [Fact]
        public void AusschussgrundAnlegenFindenDoppeltenCodeAbweisen()
        {
            User u = m.Anmelden();
            try
            {
                var grund = new Ausschussgrund(u) { Code = "MASS", Bezeichnung = "Maßabweichung" };
                grund.Save();
                // IsNew turns false once the save has gone through.
                Assert.False(grund.IsNew);

                Assert.Equal("Maßabweichung", Ausschussgrund.LadenFromMatchcode(u, "MASS").Bezeichnung);
                // LadenOderErstellen finds the existing reason by its description and returns that
                // one.
                Assert.Equal(grund.ID, Ausschussgrund.LadenOderErstellen(u, "Maßabweichung").ID);

                var doppelt = new Ausschussgrund(u) { Code = "MASS", Bezeichnung = "Anderer Grund" };
                // A second reason with the same code: Save does not throw, the insert is rolled
                // back and the object stays new.
                doppelt.Save();
                Assert.True(doppelt.IsNew);
                // Only the first reason is in the table.
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM ausschussgrund")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
        // Werkbereich: neu mit laufender Nummer angelegt, gespeichert (Neuanlage im Änderungsprotokoll),
        // über die Nummer mit seinem Bereich geladen; eine schon vergebene Nummer wird abgewiesen.
        [Fact]
        public void WerkbereichAnlegenLadenNummerEindeutig()
        {
            User u = m.Anmelden();
            try
            {
                var wb = new Werkbereich();
                wb.MatchCode = "MONT";
                wb.Save();
                // Saving the new work area writes one log entry.
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM loggingtabelle WHERE TabellenID = 11 AND DatensatzID = ?", new Parameter("id", wb.ID))));

                // A Bereich row pointing to the work area, inserted directly; loading must pick up
                // its ID.
                m.Prüfung.nonquery("INSERT INTO bereiche (aBez, WerkbereichID) VALUES ('Montage', ?)", new Parameter("id", wb.ID));
                // Loaded by number rather than by ID.
                var geladen = new Werkbereich(wb.Nummer);
                Assert.Equal(wb.ID, geladen.ID);
                Assert.Equal("MONT", geladen.MatchCode);
                Assert.True(geladen.BereichID > 0);

                var zweiter = new Werkbereich();
                // A new work area draws the next running number when created, so it differs from
                // the first one.
                Assert.NotEqual(wb.Nummer, zweiter.Nummer);
                // Forcing the first number onto it makes Save throw.
                zweiter.Nummer = wb.Nummer;
                Assert.Throws<ApplicationException>(() => zweiter.Save());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
        // laufende Zeiterfassung der BDE: Rüsten für Position, Arbeitskraft und Maschine begonnen (ein zweiter
        // Start behält die erste Startzeit), beim Beenden werden die Sekunden aufgezählt und der Historieneintrag geschlossen.
        [Fact]
        public void LaufendeZeiterfassungRuestenBeginnenUndBeenden()
        {
            User u = m.Anmelden();
            try
            {
                // Row for position 41, worker 7 and machine 3, with all start times at the minimum
                // date, as for an idle entry.
                m.Prüfung.nonquery("INSERT INTO fertigungsauftragpositionzeiterfassung (PositionID, Mitarbeiter, Maschine, datetimeStartTA, datetimeStartTSLohn, datetimeStartTSMaschine) VALUES (41, 7, 3, '0001-01-01', '0001-01-01', '0001-01-01')");
                // eine Zeile, wie LfdZeiterfassung.Save sie ohne laufende Tätigkeit schreibt (Startzeiten DateTime.MinValue)
                var z = new LfdZeiterfassung(LfdZeiterfassung.GetID(41, 7, 3));
                // Starting setup sets the activity's start time and opens a history row for the
                // position.
                z.StarteTsRüst();
                DateTime start = z.StartTA;
                // A second start must keep the first start time.
                z.StarteTsRüst();
                Assert.Equal(start, z.StartTA);
                // Reloaded from the database, the activity is marked running.
                Assert.True(new LfdZeiterfassung(z.ID).TARunning);
                // Exactly one open history row (dtEnde NULL) for the position.
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM laufendezeiterfassung WHERE FapAgID = 41 AND dtEnde IS NULL")));

                // Waits just over a second so that the stop has at least one whole second to add.
                System.Threading.Thread.Sleep(1100);
                z.StoppeTsRüst();
                var geladen = new LfdZeiterfassung(z.ID);
                Assert.False(geladen.TARunning);
                // At least 1 second has been added to the open total.
                Assert.True(geladen.TAnichtAbgeschlossen >= 1);
                // Stopping closes the history row.
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM laufendezeiterfassung WHERE FapAgID = 41 AND dtEnde IS NULL")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
        // ein Arbeitsgang wird mit laufender Nummer angelegt, benannt, gespeichert (als mögliche Eigenleistung
        // nur mit Eigenleistungsdaten) und über die ID geladen; die Kopie bekommt eine eigene Zeile und übernimmt die Bezeichnung.
        [Fact]
        public void ArbeitsgangAnlegenSpeichernKopieren()
        {
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                var ag = new PPS.Planung.Arbeitsgänge.Arbeitsgang();
                ag.Bezeichnung = "Drehen";
                // als Eigenleistung möglich, aber ohne Eigenleistungsdaten: abgewiesen
                Assert.Throws<ApplicationException>(() => ag.Save());
                // With own work switched off the same operation saves.
                ag.CanEigen = false;
                ag.Save();

                var geladen = new PPS.Planung.Arbeitsgänge.Arbeitsgang(ag.ID);
                Assert.Equal("Drehen", geladen.Bezeichnung);
                // The running number given at creation is stored and read back.
                Assert.Equal(ag.Nummer, geladen.Nummer);

                // Copy(false) writes a new row; afterwards the table holds two operations.
                var kopie = geladen.Copy(false);
                Assert.NotEqual(ag.ID, kopie.ID);
                Assert.Equal("Drehen", kopie.Bezeichnung);
                Assert.Equal(2L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM arbeitsgang")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
        // ein Entnahmevorschlag der Disposition wird beim Anlegen sofort eingetragen; ohne Reservierung lässt er
        // sich nicht speichern, mit ihr werden Menge und Reservierung geschrieben und wieder geladen; ein neuer, verworfener
        // Vorschlag verschwindet wieder.
        [Fact]
        public void EntnahmevorschlagNurMitReservierungGespeichert()
        {
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                // The proposal is created with a position, 5 pieces and no reservation; Save
                // without reservation must throw.
                var vorschlag = new Entnahmevorschlag(5, 2, 41, new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(5m, stück), 9);
                Assert.Throws<ApplicationException>(() => vorschlag.Save());

                // With reservation 77 and a new quantity of 4 the save succeeds, and both values
                // are read back.
                vorschlag.ReservID = 77;
                vorschlag.Menge = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(4m, stück);
                vorschlag.Save();
                var geladen = new Entnahmevorschlag(vorschlag.ID);
                Assert.Equal(4m, geladen.Menge.Wert);
                Assert.Equal(77, geladen.ReservID);

                var verworfen = new Entnahmevorschlag(6, 2, 41, new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(1m, stück), 9);
                // A second proposal, entered on creation, is removed again by Discard, so one row
                // remains.
                verworfen.Discard();
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM entnahmevorschlag")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Arbeitskraftgruppe (Team) wird mit laufender Nummer angelegt und gespeichert; die Ressourcenfabrik (wie
        // Eigenleistung und Feinplanung sie aus dem Ressourcenkopf bilden) und die Suche über die Nummer laden sie wieder.
        [Fact]
        public void ArbeitskraftgruppeAnlegenUndUeberDenRessourcenkopfLaden()
        {
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                // Team status is set before the first save.
                var gruppe = new ArbeitskraftGruppe { Bezeichnung = "Montageteam", SpStatus = SpezifikationStatus.Team };
                gruppe.Save();
                gruppe.LeaveEditmode();

                // The resource factory gets only the header ID and must return an
                // ArbeitskraftGruppe with the same ID, the same name and the same Team status
                // object.
                var geladen = Assert.IsType<ArbeitskraftGruppe>(PPS.Ressourcen.RessourcenFactory.CreateRessource(gruppe.RessourcenHeaderID));
                Assert.Equal(gruppe.ID, geladen.ID);
                Assert.Equal("Montageteam", geladen.Bezeichnung);
                Assert.Same(SpezifikationStatus.Team, geladen.SpStatus);
                // The lookup by number gives the same ID.
                Assert.Equal(gruppe.ID, new ArbeitskraftGruppe(gruppe.Nummer).ID);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // wird eine Materialposition eines Fertigungsauftrags gelöscht, wandert ihr Entnahmevorschlag ins Archiv
        // (FertigungsauftragPosition.LagerentnahmeArchivieren): der Vorschlag verschwindet, das Archiv hat Menge und Verweis.
        [Fact]
        public void EntnahmevorschlagDerGeloeschtenPositionWandertInsArchiv()
        {
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                // A bare order position, inserted only for its ID.
                int fapID = m.Prüfung.InsertValues_ID("fertigungsauftragsposition", new Parameter("TechPosID", 0));
                // The proposal gets a reservation so that Save accepts it.
                var vorschlag = new Entnahmevorschlag(5, 2, fapID, new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(4m, stück), 9) { ReservID = 77 };
                vorschlag.Save();

                // InArchiviertenEintragUmwandeln returns true; the proposal row of the position is
                // gone and the archive holds the proposal's ID and its quantity of 4.
                Assert.True(Entnahmevorschlag.InArchiviertenEintragUmwandeln(fapID));
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM entnahmevorschlag WHERE FapID = ?", new Parameter("f", fapID))));
                var archiv = m.Prüfung.getSingleRow_Raw("SELECT EntnahmeVorschlagID, fpMenge FROM entnahmevorschlagarchiv WHERE FapID = ?", new Parameter("f", fapID));
                Assert.Equal(vorschlag.ID, Convert.ToInt32(archiv[0]));
                Assert.Equal(4m, Convert.ToDecimal(archiv[1]));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }

    // die Technologie, aus der Fertigungsauftrag.CreateFertigungsauftrag einen Auftrag erstellt
    // (Aufträge mit Basisartikel: PpsAuftragTests).
    public class PpsFertigungsauftragTests : IClassFixture<PpsFixture>
    {
        private readonly PpsFixture m;

        public PpsFertigungsauftragTests(PpsFixture f) => m = f;

        // Eine Technologie wird angelegt und (schnell, ohne Basisartikel) gespeichert; ohne Positionen erstellt
        // CreateFertigungsauftrag keinen Auftrag. Eine Position mit einem Arbeitsgang wird gespeichert und mit der
        // Technologie neu geladen.
        [Fact]
        public void TechnologieMitPositionGeladen_OhnePositionKeinAuftrag()
        {
            var p = m.Prüfung;
            // The current managers are saved before they are replaced below and restored in
            // finally.
            var vm = Daten.VerweisManager.Instanz;
            var ppsVm = Daten.Pps.VerweisManager.Instanz;
            User u = m.Anmelden();
            try
            {
                // wie beim Start: allgemeiner (hier der protokollierende des Dienstes, ohne Fenster) und PPS-VerweisManager
                Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
                Daten.Pps.VerweisManager.Instanz = new Logik.Pps.VerweisManager();
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.ResetCache();
                PPSEinrichtung.ResetCache();
                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                var ag = new PPS.Planung.Arbeitsgänge.Arbeitsgang();
                ag.Bezeichnung = "Sägen";
                ag.CanEigen = false;
                ag.Save();

                var tech = new PPS.Planung.Technologien.Technologie(false);
                tech.Bezeichnung = "Welle";
                tech.Bearbeiter = u;
                tech.Losgröße = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(1m, stück);
                // Saved with true, the fast save without a base article.
                tech.Save(null, true);

                var leer = new PPS.Planung.Technologien.Technologie(tech.ID);
                // Creating an order from the technology without positions throws; the count at the
                // end shows that nothing was written.
                Assert.Throws<ApplicationException>(() => new PPS.Fertigungsaufträge.Fertigungsauftrag().CreateFertigungsauftrag(leer, false, false, false));

                var pos = new PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition(tech.Positioncollection, tech);
                pos.PositionsNummer = 10;
                pos.Arbeitsgang = ag;
                pos.KomponentID = ag.ID;
                // Position 10 with the operation is written through the collection.
                tech.Positioncollection.UpdateSinglePosition(pos, true);

                // Reloaded by ID: header values plus the single position with number 10 and the
                // operation's ID.
                var geladen = new PPS.Planung.Technologien.Technologie(tech.ID);
                Assert.Equal("Welle", geladen.Bezeichnung);
                Assert.Equal(1m, geladen.Losgröße.Wert);
                Assert.Equal(u.ID, geladen.Bearbeiter.ID);
                Assert.Equal(1, geladen.Positioncollection.Count);
                Assert.Equal(10, geladen.Positioncollection[0].PositionsNummer);
                Assert.Equal(ag.ID, geladen.Positioncollection[0].KomponentID);
                // The failed attempt left no order behind.
                Assert.Equal(0L, Convert.ToInt64(p.getScalar("SELECT COUNT(*) FROM fertigungsauftrag")));
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
                Daten.Pps.VerweisManager.Instanz = ppsVm;
                u.LogoutEx(true);
            }
        }
    }

    // Fertigungsaufträge aus einer Technologie mit Basisartikel
    public class PpsAuftragTests : IClassFixture<PpsFixture>
    {
        private readonly PpsFixture m;

        public PpsAuftragTests(PpsFixture f) => m = f;

        private User Anmelden()
        {
            // Login, then both static reference managers are installed and the unit and settings
            // caches refreshed, since order creation and costing in this class go through them;
            // each test starts with this fresh state.
            User u = m.Anmelden();
            Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
            Daten.Pps.VerweisManager.Instanz = new Logik.Pps.VerweisManager();
            WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
            WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.ResetCache();
            PPSEinrichtung.ResetCache();
            return u;
        }

        // eine Technologie mit Basisartikel und einem Arbeitsgang (Position 10)
        private static PPS.Planung.Technologien.Technologie NeueTechnologie(User u, string bezeichnung)
        {
            var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
            var ag = new PPS.Planung.Arbeitsgänge.Arbeitsgang { Bezeichnung = "Sägen" };
            // Eigenleistung: 30 min Rüsten, 2 min je Stück (Lohn), ohne Maschinen-, Liege- und Transportzeit
            var minute = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(12);
            // Times of the operation's own work: 30 min setup, 2 min per piece wage time,
            // everything else 0.
            var zeiten = ag.Eigenleistung.Zeitobjekt;
            zeiten.TS = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(30m, minute);
            zeiten.TWP = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(2m, minute);
            zeiten.TMP = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(0m, minute);
            zeiten.TQ = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(0m, minute);
            zeiten.TT = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(0m, minute);
            // Modified is set so that Save writes the times as well.
            ag.Eigenleistung.Modified = true;
            ag.Save();
            var tech = new PPS.Planung.Technologien.Technologie(true);
            tech.Bezeichnung = bezeichnung;
            tech.Suchbegriff = bezeichnung.ToUpper();
            tech.Bearbeiter = u;
            tech.Losgröße = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(1m, stück);
            // Saved with false, unlike the fast save, so the technology gets a base article; later
            // tests use tech.Variante.
            tech.Save(null, false);
            var pos = new PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition(tech.Positioncollection, tech);
            pos.PositionsNummer = 10;
            pos.Arbeitsgang = ag;
            pos.KomponentID = ag.ID;
            // je Stück ein Durchlauf des Arbeitsgangs
            pos.BenötigteMenge = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(1m, stück);
            // MengeVar 1 with the required quantity of 1 piece gives one run per piece ordered.
            pos.MengeVar = 1m;
            tech.Positioncollection.UpdateSinglePosition(pos, true);
            // Edit mode is left before the technology is reloaded and handed on.
            tech.LeaveEditmode();
            return new PPS.Planung.Technologien.Technologie(tech.ID);
        }

        // ein Auftrag über 5 Stück aus der Technologie, wie das Auftragsfenster ihn anlegt (Menge, Bearbeiter, Typ)
        private static PPS.Fertigungsaufträge.Fertigungsauftrag NeuerAuftrag(User u, PPS.Planung.Technologien.Technologie tech)
        {
            var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
            var fa = new PPS.Fertigungsaufträge.Fertigungsauftrag();
            fa.Sollmenge = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(5m, stück);
            fa.Zusatzmenge = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(0m, stück);
            fa.Bearbeiter = u;
            fa.FertigungsauftragTyp = WindowsControlLibrary.Interfaces.FertigungsauftragTyp.Auftrag;
            // CreateFertigungsauftrag builds the positions from the technology for 5 pieces plus 0
            // extra; Save then stores order and positions.
            fa.CreateFertigungsauftrag(tech, false, false, false);
            fa.Save();
            return fa;
        }

        // die Kopie der Position 10 wird als Position 20 in die Technologie gespeichert und mit ihr geladen, mit der variablen Menge 1.
        [Fact]
        public void TechnologiepositionKopieGespeichert()
        {
            User u = Anmelden();
            try
            {
                var tech = NeueTechnologie(u, "Nabe");
                var original = tech.Positioncollection[0];
                // Copy constructor from position 10 into the same technology; number 20 and the
                // component are set explicitly.
                var kopie = new PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition(original, tech) { PositionsNummer = 20, KomponentID = original.KomponentID };
                tech.Positioncollection.UpdateSinglePosition(kopie, true);

                var geladen = new PPS.Planung.Technologien.Technologie(tech.ID);
                Assert.Equal(2, geladen.Positioncollection.Count);
                // MengeVar 1 is carried over from the original.
                Assert.Equal((20, 1m), (geladen.Positioncollection[1].PositionsNummer, geladen.Positioncollection[1].MengeVar));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein Auftrag über 5 Stück wird aus der Technologie erstellt: er bekommt eine Auftragskopie der Technologie,
        // die Hauptposition trägt Menge und Bezeichnung, darunter der Arbeitsgang; gespeichert, neu geladen, eine neue Menge
        // auf die Positionen verrechnet, gelöscht.
        [Fact]
        public void AuftragAusTechnologieErstellt()
        {
            User u = Anmelden();
            try
            {
                var tech = NeueTechnologie(u, "Welle");
                var fa = NeuerAuftrag(u, tech);

                var geladen = new PPS.Fertigungsaufträge.Fertigungsauftrag(fa.ID);
                // The order keeps the source technology's ID but works on its own copy, so the IDs
                // differ and the copy number is positive.
                Assert.Equal(tech.ID, geladen.OriginalTechnologieID);
                Assert.NotEqual(tech.ID, geladen.Technologie.ID);
                Assert.True(geladen.Technologie.KopieNummer > 0);
                // Target quantity 5 on the main position, with one sub-position for the single
                // operation.
                Assert.Equal(5m, geladen.HauptPosition.SollGesamtmenge.Wert);
                Assert.Equal("Welle", geladen.HauptPosition.Bezeichnung);
                Assert.Single(geladen.HauptPosition.UnterPositionen);
                Assert.Equal(WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Erstellt, geladen.Status);

                // Mengenverrechnung: 8 statt 5 Stück gehen rückwärts auf den (letzten) Arbeitsgang über
                var ag = geladen.HauptPosition.UnterPositionen[0];
                Assert.Equal(5m, ag.SollGesamtmenge.Wert);
                // Flag NUR_POSITIONEN_SPEICHERN with a new quantity of 8: the operation's target
                // and runs become 8 (one run per piece).
                geladen.MengenVerrechnen(PPS.Fertigungsaufträge.Fertigungsauftrag.NUR_POSITIONEN_SPEICHERN,
                    new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(8m, geladen.Sollmenge.AktEinheit), null, false);
                Assert.Equal(8m, ag.SollGesamtmenge.Wert);
                Assert.Equal(8m, ag.SollAgDurchläufe);
                // auch die Hauptposition des Auftrags trägt die neue Menge, gespeichert
                Assert.Equal(8m, new PPS.Fertigungsaufträge.Fertigungsauftrag(fa.ID).HauptPosition.SollGesamtmenge.Wert);

                // gelöscht: der Auftrag mit seinen Positionen und seiner Technologiekopie, die Stammtechnologie bleibt
                int kopie = geladen.Technologie.ID;
                geladen.Delete();
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM fertigungsauftrag WHERE AuftragID = ?", new Parameter("id", fa.ID))));
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM fertigungsauftragsposition WHERE AuftragID = ?", new Parameter("id", fa.ID))));
                // Delete removes order, positions and the technology copy; the master technology
                // can still be loaded.
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM technologie WHERE TechnologieID = ?", new Parameter("id", kopie))));
                Assert.Equal("Welle", new PPS.Planung.Technologien.Technologie(tech.ID).Bezeichnung);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Technologie, deren Arbeitsgang die Baugruppe "Zapfen" (eigene Technologie, je Stück 2) verbaut, ergibt
        // einen Auftrag mit Unterauftrag über 10 Zapfen; 8 statt 5 Stück im Hauptauftrag geben 16 im Unterauftrag.
        [Fact]
        public void AuftragMitBaugruppeErzeugtUnterauftragMitMenge()
        {
            User u = Anmelden();
            try
            {
                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                var zapfen = NeueTechnologie(u, "Zapfen");
                var tech = NeueTechnologie(u, "Rolle");
                // Edit mode is needed before adding the assembly to position 10.
                tech.QueryEditmode();
                var pos = (PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition)tech.Positioncollection[0];
                // Assembly position on position 10 with 2 Zapfen per piece; the new object is not
                // kept and is stored through pos.BaugruppenCollection.Update.
                new PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.BaugruppenPosition(pos, zapfen.ID)
                    { MengeVar = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(2m, stück) };
                pos.BaugruppenCollection.Update(pos.PosID, false);
                tech.LeaveEditmode();

                var fa = NeuerAuftrag(u, new PPS.Planung.Technologien.Technologie(tech.ID));
                var ua = Assert.Single(fa.UnterAufträge);
                Assert.Equal(zapfen.ID, ua.OriginalTechnologieID);
                // 5 pieces × 2 = 10 Zapfen in the sub-order built from the Zapfen technology.
                Assert.Equal(10m, ua.Sollmenge.Wert);

                // POSITIONEN_UND_UA_SPEICHERN also stores the sub-orders: 8 × 2 = 16, read from a
                // freshly loaded sub-order.
                fa.MengenVerrechnen(PPS.Fertigungsaufträge.Fertigungsauftrag.POSITIONEN_UND_UA_SPEICHERN,
                    new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(8m, stück), null, false);
                Assert.Equal(16m, new PPS.Fertigungsaufträge.Fertigungsauftrag(ua.ID).Sollmenge.Wert);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Disposition eines Auftrags, aus dem schon Material entnommen wurde, wird gelöscht: die Entnahme geht
        // mit einer Gegenbuchung (durchgeführt 3) zum Zeitpunkt des Löschens zurück.
        [Fact]
        public void DispositionNachEntnahmeGeloescht()
        {
            User u = Anmelden();
            try
            {
                var fa = NeuerAuftrag(u, NeueTechnologie(u, "Kolben"));
                // die Entnahme von 3 Stück für den Arbeitsgang, wie der Materialentnahmeschein sie bucht
                m.Prüfung.InsertValues("entnahmeeinlagerungzuo", new Parameter("PositionID", fa.HauptPosition.UnterPositionen[0].ID), new Parameter("AuftragID", fa.ID),
                    new Parameter("LagerplatzID", 1), new Parameter("fpMenge", 3m), new Parameter("fpMengeWE", 32), new Parameter("bDurchgefuehrt", 1),
                    new Parameter("bEntnahme", 1), new Parameter("dateEintrag", new DateTime(2026, 3, 2)));

                // DispositionLöschen with both flags false returns true and writes a
                // counter-booking with state 3 and the negated quantity, 3 becomes -3, dated
                // today.
                Assert.True(fa.DispositionManager.DispositionLöschen(false, false));
                var gegenbuchung = m.Prüfung.getSingleRow_Raw("SELECT fpMenge, dateEintrag FROM entnahmeeinlagerungzuo WHERE bDurchgefuehrt = 3 AND AuftragID = ?", new Parameter("id", fa.ID));
                Assert.Equal(-3m, Convert.ToDecimal(gegenbuchung[0]));
                Assert.Equal(DateTime.Today, Convert.ToDateTime(gegenbuchung[1]).Date);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // der Materialentnahmeschein eines Auftrags entsteht beim ersten Abruf mit der nächsten Nummer und wird danach
        // mit seinem Auftrag wiedergefunden.
        [Fact]
        public void MaterialentnahmescheinZumAuftrag()
        {
            User u = Anmelden();
            try
            {
                // A slip for another order first gives the reference number.
                var erster = PPS.Fertigungsaufträge.Lagerverwaltung.Materialentnahmeschein.GenerateMaterialEntnahmescheinFürAuftragID(NeuerAuftrag(u, NeueTechnologie(u, "Ring")).ID);
                var fa = NeuerAuftrag(u, NeueTechnologie(u, "Scheibe"));
                var schein = PPS.Fertigungsaufträge.Lagerverwaltung.Materialentnahmeschein.GenerateMaterialEntnahmescheinFürAuftragID(fa.ID);
                // The next slip number is the previous one plus one.
                Assert.Equal(Convert.ToInt32(erster.Materialentnahmescheinnummer) + 1, Convert.ToInt32(schein.Materialentnahmescheinnummer));

                // A second call for the same order returns the existing slip, not a new one.
                var wieder = PPS.Fertigungsaufträge.Lagerverwaltung.Materialentnahmeschein.GenerateMaterialEntnahmescheinFürAuftragID(fa.ID);
                Assert.Equal((schein.ID, fa.ID), (wieder.ID, wieder.Fertigungsauftrag.ID));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Auftragsbestätigung über 5 Stück des Produktionsartikels, von denen 2 abgerufen sind, ergibt einen
        // Produktionsvorschlag für den Artikel mit einer Bedingung über 3 Stück aus diesem Beleg, verfügt 3; ein Angebot zählt nicht.
        [Fact]
        public void ProduktionsvorschlagAusAuftragsbestaetigung()
        {
            User u = Anmelden();
            try
            {
                var tech = NeueTechnologie(u, "Achse");
                int artikel = tech.Variante.ID;
                var p = m.Prüfung;
                // Two documents: an order confirmation (501) and a quotation (502).
                p.nonquery("INSERT INTO einkaufbeleg (BelegID, BelegTyp, BelegNummer, dateAusgang) VALUES (501, ?, 4711, NOW()), (502, ?, 4712, NOW())",
                    new Parameter("ab", (int)WindowsControlLibrary.Belege.BelegTyp.Auftragsbestaetigung_PPS), new Parameter("an", (int)WindowsControlLibrary.Belege.BelegTyp.Angebot));
                // Positions: 5 ordered and 2 already called off on 501; 9 on the quotation.
                p.nonquery("INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, ArtikelID, fpMenge, fpAbgerufeneMenge, ePositionsTyp, dateLieferfrist) VALUES (601, 501, ?, 5, 2, 10, NOW()), (602, 502, ?, 9, 0, 10, NOW())",
                    new Parameter("a1", artikel), new Parameter("a2", artikel));

                // die Verfügung, die die Auftragsbestätigung im Lager einplant (Lagerplanung "Verfügt" am Standardlager)
                p.nonquery("INSERT INTO lagervariante (VariantenID, LagerplatzID) VALUES (?, 1)", new Parameter("id", artikel));
                // Stock planning of type Verfügt, 3 pieces, for position 601 of the confirmation.
                new global::WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung(global::WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Verfügt)
                {
                    Artikel = tech.Variante, LagerPlatz = global::WaWi.Artikel.Lagerverwaltung.LagerManager.GetLagerPlatz(1), Menge = 3m, WaWiBelegID = 501, WaWiBelegPosID = 601, DatumBenötigt = DateTime.Today,
                }.Save();

                // Search by orders only, with no other filter set.
                var vorschläge = new PPS.Fertigungsaufträge.ProduktionbedarfListen.VerfügtArtikelFinder().VerfügteMengenFindenFürPPS(
                    PPS.Fertigungsaufträge.ProduktionbedarfListen.PPSArtikelBedarfsAlgorithmus.NurNachAufträgen, null, null, null, null, null, null, null, 0, false, null);

                var vorschlag = Assert.Single(vorschläge);
                var bedingung = Assert.Single(vorschlag.ArtikelBestandsbedingungen);
                Assert.Equal(501, bedingung.BelegID);
                Assert.Equal(artikel, bedingung.ArtikelID);
                // 5 - 2 = 3 open pieces from the confirmation; the quotation's 9 give no proposal.
                Assert.Equal(3m, bedingung.ProduktionMenge.Wert);
                Assert.Equal(3m, vorschlag.VerfügtMenge);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // der Kalkulationsdruck rechnet die Mengenstaffel einer gerechneten Kalkulation in die Staffeltabelle des
        // Berichts; die Vorschau selbst (Formularfenster aus 019) verweigert ohne Lizenz, der Technologiedruck gibt dann nichts.
        [Fact]
        public void KalkulationsdruckDatenUndVorschauNurMitLizenz()
        {
            User u = Anmelden();
            // The forms manager is saved because the test replaces it below and puts it back in
            // finally.
            var vorher = Daten.Basis.Formulare.VerweisManager.Instanz;
            try
            {
                var tech = NeueTechnologie(u, "Flansch");
                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                // CreateKalkulation from 10 pieces; its first bracket is passed as the only
                // bracket to CreateDataSet.
                var kalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(null, new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(10m, stück), tech, false, null);
                var ds = PPS.Planung.Technologien.TechnologieDruck.CreateDataSet(tech, kalk, new System.Collections.ArrayList { kalk.KalkulationCollection[0] });
                var staffel = Assert.Single(ds.KalkulationsStaffel.Rows.Cast<System.Data.DataRow>());
                // The bracket row carries the quantity 10.
                Assert.Equal(10m, staffel["MengeWert"]);

                // With the forms manager installed, the print reaches the form, which refuses
                // without a licence, and TechDrucken returns null.
                Daten.Basis.Formulare.VerweisManager.Instanz = new Forms.Basis.Formulare.VerweisManager();
                Assert.Null(PPS.Planung.Technologien.TechnologieDruck.TechDrucken(tech));
            }
            finally
            {
                Daten.Basis.Formulare.VerweisManager.Instanz = vorher;
                u.LogoutEx(true);
            }
        }

        // die Kalkulation rechnet das Material der Positionen: 3 Zapfen je Stück (manueller EKP 2,50) geben nach dem
        // Lagerdurchschnitt (Vorgabe; der Zapfen hat keinen Bestand) 0, mit dem Schema "EKP manuell" ab 10 Stück 75,00.
        [Fact]
        public void KalkulationRechnetDasMaterial()
        {
            User u = Anmelden();
            try
            {
                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                var zapfen = NeueTechnologie(u, "Zapfen").Variante;
                var tech = NeueTechnologie(u, "Achse");
                tech.QueryEditmode();
                var pos = (PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition)tech.Positioncollection[0];
                // 3 Zapfen per piece at a manual purchase price of 2.50, stored through
                // MaterialCollection.Update.
                new PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung.MaterialPosition(pos, zapfen.ID)
                    { MengeVar = new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(3m, stück), EKP = 2.5m };
                pos.MaterialCollection.Update(pos.PosID);
                tech.LeaveEditmode();

                var kalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(null, new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(10m, stück), new PPS.Planung.Technologien.Technologie(tech.ID), false, null);
                // The default scheme prices by stock average; Zapfen has no stock, so material
                // cost is 0.
                Assert.Equal(0m, kalk.KalkulationCollection[0].GesamtKostenMaterial);
                var einrichtung = PPSEinrichtung.GetEinrichtung();
                einrichtung.QueryEditmode();
                // The scheme is switched to the manual purchase price and saved before costing
                // again.
                einrichtung.SetPPSKalkulationsSchema(PPSEinrichtungKalkSchema.EKPManuell);
                einrichtung.Save();
                einrichtung.LeaveEditmode();
                kalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(null, new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(10m, stück), new PPS.Planung.Technologien.Technologie(tech.ID), false, null);
                // 10 × 3 × 2.50 = 75; cost price is also 75, so the operation's times add nothing
                // here.
                Assert.Equal((75m, 75m), (kalk.KalkulationCollection[0].GesamtKostenMaterial, kalk.KalkulationCollection[0].Selbstkosten));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Technologie, deren Position 10 das Verzinken fremd vergibt: ein Katalogartikel des Lieferanten in US-Dollar
        // (Kurs 1,25) zum Listenpreis 10, seine Preisstaffel für die Position ab der Menge abMenge zu 10
        private PPS.Planung.Technologien.Technologie FremdleistungInUsd(User u, int lieferant, decimal abMenge)
        {
            // A second technology only to provide an article for the subcontract.
            var verzinken = NeueTechnologie(u, "Verzinken").Variante;
            var tech = NeueTechnologie(u, "Bolzen");
            tech.QueryEditmode();
            var pos = (PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition)tech.Positioncollection[0];
            // Position 10's operation is given out to the subcontract article and marked as
            // subcontracted.
            pos.Arbeitsgang.FremdleistungArtikel = verzinken;
            pos.CanFremdleistung = true;
            tech.Positioncollection.UpdateSinglePosition(pos, true);
            tech.LeaveEditmode();
            int währung = m.Prüfung.InsertValues_ID("waehrung", new Parameter("aWaehrung", "US-Dollar"), new Parameter("aKuerzel", "USD"), new Parameter("fpKurs", 0.8m),
                new Parameter("dateRefDatum", new DateTime(2026, 1, 1)), new Parameter("dateAktDatum", new DateTime(2026, 1, 1)));
            // The supplier is a kunden row whose number is its ID plus 70000, so each caller's ID
            // gives a distinct number.
            m.Prüfung.nonquery($"INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES ({lieferant}, {lieferant + 70000}, 'Galvanik Inc', 2)");
            // Catalogue entry in USD with list price (fpEVP) 10.
            int kat = m.Prüfung.InsertValues_ID("lieferantenartikelstamm", new Parameter("LieferantID", lieferant), new Parameter("VariantenID", verzinken.ID),
                new Parameter("EKFaktorID", 1), new Parameter("WaehrungID", währung), new Parameter("fpEVP", 10m));
            // Scale price 10 from abMenge, tied to the technology position.
            m.Prüfung.InsertValues_ID("rabatte", new Parameter("TechPosID", pos.ID), new Parameter("LieferantenartikelID", kat), new Parameter("LieferantID", lieferant),
                new Parameter("VariantenID", verzinken.ID), new Parameter("fpAbMenge", abMenge), new Parameter("fpPL1", 10m), new Parameter("eWaWiBereich", 1), new Parameter("eRabattTyp", 4));
            return new PPS.Planung.Technologien.Technologie(tech.ID);
        }

        // die Fremdleistung zum Staffelpreis (10 US-Dollar) kostet in Mandantenwährung 8, in der Fremdwährung bleibt sie 10.
        [Fact]
        public void FremdleistungAusKatalogartikelInFremdwaehrungWirdDurchDenKursGeteilt()
        {
            User u = Anmelden();
            try
            {
                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                // The scale from 1 applies to 10 pieces: 10 × 0.8 = 8 in mandant currency, 10 in
                // the foreign currency.
                var kalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(null, new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(10m, stück), FremdleistungInUsd(u, 9102, 1m), false, null);
                // First purchase price entry that belongs to a subcontract basis.
                var ekp = kalk.KalkulationCollection[0].KalkEKPCollection.First(e => e.KalkFLGrundlagenID != 0);
                Assert.Equal((8m, 10m), (ekp.EK, ekp.EKinFremdwährung));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // passt die Staffel (ab 100) nicht zur Menge, nimmt die Kalkulation mit dem Lieferanten der Fremdleistung den Listenpreis
        // des Katalogartikels (10 US-Dollar), in Mandantenwährung 8.
        [Fact]
        public void FremdleistungZumListenpreisInFremdwaehrungWirdDurchDenKursGeteilt()
        {
            User u = Anmelden();
            try
            {
                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                // A scale from 100 does not apply to 10 pieces.
                var kalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(null, new WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit(10m, stück), FremdleistungInUsd(u, 9103, 100m), false, null);
                var ag = (PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkAGGrundlagen)kalk.KalkulationsGrundlagen[0];
                // The supplier is set on the subcontract basis and the bracket recalculated: list
                // price 10 × 0.8 = 8.
                ag.KalkFremdleistung.LieferantenID = 9103;
                Kalkulator.KalkulierenOptional(kalk.KalkulationCollection[0], kalk, true);
                Assert.Equal(8m, kalk.KalkulationCollection[0].KalkEKPCollection.Last(e => e.KalkFLGrundlagenID != 0).EK);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Regel: eine Preisanfrage für die Fremdleistung einer Technologieposition ohne Preisstaffel eines Lieferanten
        // wird abgewiesen; es entsteht weder ein WaWi-Beleg noch eine Zuordnung der Preisanfrage.
        [Fact]
        public void FremdleistungPreisanfrageOhneLieferantenstaffelAbgewiesen()
        {
            User u = Anmelden();
            try
            {
                var pos = NeueTechnologie(u, "Hülse").Positioncollection[0];
                // Order documents are counted before the call, to compare afterwards.
                long belege = Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM einkaufbeleg WHERE BelegTyp = ?", new Parameter("t", (int)WindowsControlLibrary.Belege.BelegTyp.Bestellung)));
                Assert.Throws<ApplicationException>(() => PPS.Fertigungsaufträge.Fremdleistung.FremdleistungController.PreisAnfrageAuslösen(pos, "", "Verzinken", "", "", "", null, false, false));
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM fremdleistungpreisanfrage WHERE techposid = ?", new Parameter("p", pos.ID))));
                Assert.Equal(belege, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM einkaufbeleg WHERE BelegTyp = ?", new Parameter("t", (int)WindowsControlLibrary.Belege.BelegTyp.Bestellung))));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Technologieposition mit der Preisstaffel (Festpreis ab 10 Stück) eines Lieferanten löst eine Preisanfrage
        // aus: ein Bestellbeleg an den Lieferanten mit einer Position über die Staffelmenge, der die Preisanfrage zugeordnet ist.
        [Fact]
        public void FremdleistungPreisanfrageErzeugtWaWiBeleg()
        {
            User u = Anmelden();
            try
            {
                var pos = NeueTechnologie(u, "Flansch").Positioncollection[0];
                m.Prüfung.nonquery("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (9101, 79101, 'Galvanik Schulz', 2)");
                // Scale price for the position: supplier 9101, from 10 pieces, fixed price 8.
                m.Prüfung.nonquery("INSERT INTO rabatte (TechPosID, LieferantID, eWaWiBereich, eRabattTyp, fpAbMenge, fpPL1) VALUES (?, 9101, 1, 4, 10, 8)", new Parameter("p", pos.ID));
                PPS.Fertigungsaufträge.Fremdleistung.FremdleistungController.PreisAnfrageAuslösen(pos, "", "Verzinken", "", "", "", null, false, false);

                // The price request row holds the ID of the document position it created.
                var bapID = Convert.ToInt32(m.Prüfung.getScalar("SELECT bapid FROM fremdleistungpreisanfrage WHERE techposid = ?", new Parameter("p", pos.ID)));
                // Joins position and document: supplier, text and rounded quantity must read
                // 9101:Verzinken:10.
                Assert.Equal("9101:Verzinken:10", Convert.ToString(m.Prüfung.getScalar("SELECT CONCAT(b.GeschaeftspartnerID, ':', p.aBez1, ':', ROUND(p.fpMenge)) FROM bestellungartikelpositionen p " +
                    "JOIN einkaufbeleg b ON b.BelegID = p.BestellungID WHERE p.BestellungArtikelPositionenID = ? AND b.BelegTyp = ?", new Parameter("b", bapID), new Parameter("t", (int)WindowsControlLibrary.Belege.BelegTyp.Bestellung))));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Spezialbericht: offene Fertigungsaufträge nach Werkbereich zeigen den Auftrag mit Nummer, Bezeichnung
        // und Sollmenge; ein gelöschter Auftrag fehlt.
        [Fact]
        public void WerkbereichBerichtZeigtOffeneAuftraege()
        {
            User u = Anmelden();
            try
            {
                var fa = NeuerAuftrag(u, NeueTechnologie(u, "Nabe"));
                // Progress 0 to 100, no dates and empty lists, so no filter removes the order.
                var bericht = new Daten.Pps.Berichte.Spezialberichte.FaWerkbereichBericht(0, 100, null, null,
                    new System.Collections.Generic.List<Daten.Pps.Berichte.Spezialberichte.LightweightKunde>(),
                    new System.Collections.Generic.List<Daten.Pps.Berichte.Spezialberichte.LightweightArtikel>(), new System.Collections.Generic.List<int>());
                var zeile = Assert.Single(bericht.LoadFAs().Where(d => d.AuftragID == fa.ID));
                Assert.Equal(fa.AuftragNummer, zeile.FaNummer);
                Assert.Equal("Nabe", zeile.Artikelbezeichnung);
                Assert.Equal(5m, zeile.Sollmenge.Wert);

                fa.Delete();
                // A deleted order is no longer listed.
                Assert.DoesNotContain(bericht.LoadFAs(), d => d.AuftragID == fa.ID);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // der Einsteuerdialog, in dem der Anwender Terminierung und Disposition überspringt (beide brauchen die Lizenz der
        // Kapazitätsplanung, die hier fehlt)
        private sealed class OhneTerminierung : Logik.Pps.VerweisManager
        {
            /// <summary>
            /// Overrides the dialog for einsteuern: returns OK with skip for scheduling and
            /// disposition and no sub-orders, so no window and no capacity licence are needed.
            /// </summary>
            public override Daten.MessageResult<(PPS.Fertigungsaufträge.Steuerung.EinsteuernVoreinstellung Terminierung, PPS.Fertigungsaufträge.Steuerung.EinsteuernVoreinstellung Disposition, bool UnterAufträge)> ShowEinsteuernDialog(PPS.Fertigungsaufträge.Fertigungsauftrag Auftrag)
                => new Daten.MessageResult<(PPS.Fertigungsaufträge.Steuerung.EinsteuernVoreinstellung, PPS.Fertigungsaufträge.Steuerung.EinsteuernVoreinstellung, bool)>(
                    Daten.MessageOption.OK, (PPS.Fertigungsaufträge.Steuerung.EinsteuernVoreinstellung.Überspringen, PPS.Fertigungsaufträge.Steuerung.EinsteuernVoreinstellung.Überspringen, false));
        }

        // ein erstellter Auftrag lässt sich nicht abschließen (Statuswechsel außer der Reihe abgewiesen); eingesteuert
        // (ohne Oberfläche: Vorkalkulation, Terminierung, Disposition automatisch) ist er eingesteuert, ausgesteuert wieder
        // ausgesteuert, und das zweite Aussteuern wird abgewiesen; eingesteuert lässt er sich nicht löschen.
        [Fact]
        public void AuftragEinsteuernAussteuernStatusNurInDerReihe()
        {
            User u = Anmelden();
            try
            {
                var fa = NeuerAuftrag(u, NeueTechnologie(u, "Bolzen"));
                // Closing a merely created order out of turn throws.
                Assert.Throws<ApplicationException>(() => PPS.Fertigungsaufträge.FAStatiChanger.Eingesteuert2Abgeschlossen(fa));

                // The static PPS manager is replaced for the rest of this test; Anmelden installs
                // a fresh one at the start of each test of this class.
                Daten.Pps.VerweisManager.Instanz = new OhneTerminierung();
                // An empty string means the pre-check found nothing against einsteuern.
                Assert.Equal("", fa.SteuerungManager.EinsteuernPreCheck());
                Assert.True(fa.SteuerungManager.Einsteuern());
                Assert.Equal(WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Eingesteuert, new PPS.Fertigungsaufträge.Fertigungsauftrag(fa.ID).Status);
                // Deleting an eingesteuert order throws; ThrowsAny accepts any exception type.
                Assert.ThrowsAny<Exception>(() => fa.Delete());

                Assert.True(fa.SteuerungManager.Aussteuern(true));
                Assert.Equal(WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Ausgesteuert, new PPS.Fertigungsaufträge.Fertigungsauftrag(fa.ID).Status);
                // A second Aussteuern throws.
                Assert.Throws<ApplicationException>(() => fa.SteuerungManager.Aussteuern(true));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein eingesteuerter Auftrag wird (ohne Fertigstellen-Dialog: Abgleich auf die Sollmenge) abgeschlossen und
        // bekommt sein Fertigstellungsdatum; archiviert werden die vor einem Datum fertiggestellten Aufträge.
        [Fact]
        public void AuftragAbschliessenUndArchivieren()
        {
            User u = Anmelden();
            try
            {
                var fa = NeuerAuftrag(u, NeueTechnologie(u, "Stift"));
                Daten.Pps.VerweisManager.Instanz = new OhneTerminierung();
                Assert.True(fa.SteuerungManager.Einsteuern());

                // Closed without the completion dialog; the quantities are matched to the target.
                Assert.True(fa.Abschliessen(false));
                Assert.Equal(WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Abgeschlossen, new PPS.Fertigungsaufträge.Fertigungsauftrag(fa.ID).Status);
                // Reads a single column of this order's row.
                Func<string, object> wert = spalte => m.Prüfung.getScalar("SELECT " + spalte + " FROM fertigungsauftrag WHERE AuftragID = ?", new Parameter("id", fa.ID));
                Assert.IsType<DateTime>(wert("dateFertiggestellt"));

                // Cutoff yesterday: today's completion is not before it, so bArchiv stays 0; the
                // cutoff of tomorrow archives the order.
                PPS.Fertigungsaufträge.Fertigungsauftrag.AufträgeArchivieren(new ZephirDate(DateTime.Now.AddDays(-1)), DbConnection.Current);
                Assert.Equal(0L, Convert.ToInt64(wert("bArchiv")));
                PPS.Fertigungsaufträge.Fertigungsauftrag.AufträgeArchivieren(new ZephirDate(DateTime.Now.AddDays(1)), DbConnection.Current);
                Assert.Equal(1L, Convert.ToInt64(wert("bArchiv")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein geladener Ausschussgrund wird geändert und gespeichert: sein Text (aText) bleibt, und der beim Laden
        // neu angelegte Sprachtext wird vor seiner ID gespeichert, so dass die Zeile auf ihn zeigt.
        [Fact]
        public void AusschussgrundGeladenUndGespeichertBehaeltText()
        {
            User u = Anmelden();
            try
            {
                // Row with code, description and text but no language text ID.
                int id = m.Prüfung.InsertValues_ID("ausschussgrund", new Parameter("aCode", "KRATZ"), new Parameter("aBez", "Kratzer"), new Parameter("aText", "Oberfläche verkratzt"));
                var grund = new PPS.Fertigungsaufträge.Auschussgruende.Ausschussgrund(u, id);
                grund.Bezeichnung = "Kratzer an der Oberfläche";
                grund.Save();

                var zeile = m.Prüfung.getSingleRow_Raw("SELECT aBez, aText, spAGTexteID FROM ausschussgrund WHERE AusschussgrundID = ?", new Parameter("id", id));
                Assert.Equal("Kratzer an der Oberfläche", zeile[0]);
                Assert.Equal("Oberfläche verkratzt", zeile[1]);
                // spAGTexteID must now point to a language text; a null value counts as 0 and
                // fails.
                Assert.True(Convert.ToInt32(zeile[2] ?? 0) > 0);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Code und Text eines Ausschussgrunds für die BDE-Historie: ohne Text in der Mandantensprache bleibt der
        // Platzhalter, mit Text kommt dessen Inhalt.
        [Fact]
        public void AusschussgrundDatenFuerBdeHistorie()
        {
            User u = Anmelden();
            try
            {
                // TexteID 990001 has no language text yet.
                int id = m.Prüfung.InsertValues_ID("ausschussgrund", new Parameter("aCode", "GRAT"), new Parameter("aBez", "Grat"), new Parameter("TexteID", 990001));
                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                var historie = new PPS.Fertigungsaufträge.BdeHistorie(0, 0, 0, PPS.Fertigungsaufträge.Enum.BdeHistorieArt.Mengenerfassung, new WertEinheit(1m, stück), 1, false);
                // Without a language text the placeholder AGSprachVarBez comes back next to the
                // code.
                Assert.Equal(new[] { "GRAT", "AGSprachVarBez" }, historie.AuschussgrundDatenLaden(id));

                // Once the text exists in the mandant's language, the same object returns it on
                // the next call.
                m.Prüfung.InsertValues("sprachtext", new Parameter("TexteID", 990001), new Parameter("SprachID", WindowsControlLibrary.Mandanten.Mandant.Current.SprachID), new Parameter("aText", "Grat an der Kante"));
                Assert.Equal(new[] { "GRAT", "Grat an der Kante" }, historie.AuschussgrundDatenLaden(id));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // zwei Mitarbeiter rüsten zugleich an derselben Auftragsposition; die Zeiterfassungen der Position werden
        // beendet: keine läuft mehr.
        [Fact]
        public void ZeiterfassungenDerPositionAlleBeendet()
        {
            User u = Anmelden();
            try
            {
                var fap = NeuerAuftrag(u, NeueTechnologie(u, "Hülse")).HauptPosition.UnterPositionen[0];
                foreach (int mitarbeiter in new[] { 7, 8 })
                {
                    // Each worker gets an idle row for the same position (machine 0) and then
                    // starts setup.
                    m.Prüfung.nonquery("INSERT INTO fertigungsauftragpositionzeiterfassung (PositionID, Mitarbeiter, datetimeStartTA, datetimeStartTSLohn, datetimeStartTSMaschine) VALUES (?, ?, '0001-01-01', '0001-01-01', '0001-01-01')",
                        new Parameter("p", fap.ID), new Parameter("m", mitarbeiter));
                    new PPS.Fertigungsaufträge.BDE.LfdZeiterfassung(PPS.Fertigungsaufträge.BDE.LfdZeiterfassung.GetID(fap.ID, mitarbeiter, 0)).StarteTsRüst();
                }

                // Two activities are running before ZeiterfassungenBeenden.
                Assert.Equal(2L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM fertigungsauftragpositionzeiterfassung WHERE PositionID = ? AND bTArunning = 1", new Parameter("p", fap.ID))));
                PPS.Fertigungsaufträge.BDE.LfdZeiterfassung.ZeiterfassungenBeenden(fap);
                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM fertigungsauftragpositionzeiterfassung WHERE PositionID = ? AND bTArunning = 1", new Parameter("p", fap.ID))));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Disposition eines Auftrags wird gelöscht: nur seine eigenen Entnahmen bekommen eine Gegenbuchung, die
        // Entnahme eines anderen Auftrags bleibt, wie sie ist.
        [Fact]
        public void DispositionLoeschenBuchtNurDenEigenenAuftragZurueck()
        {
            User u = Anmelden();
            try
            {
                var anderer = NeuerAuftrag(u, NeueTechnologie(u, "Nabe"));
                // An Entnahme of 4 pieces for another order.
                m.Prüfung.InsertValues("entnahmeeinlagerungzuo", new Parameter("PositionID", anderer.HauptPosition.UnterPositionen[0].ID), new Parameter("AuftragID", anderer.ID),
                    new Parameter("LagerplatzID", 1), new Parameter("fpMenge", 4m), new Parameter("fpMengeWE", 32), new Parameter("bDurchgefuehrt", 1),
                    new Parameter("bEntnahme", 1), new Parameter("dateEintrag", new DateTime(2026, 3, 2)));
                var fa = NeuerAuftrag(u, NeueTechnologie(u, "Deckel"));

                Assert.True(fa.DispositionManager.DispositionLöschen(false, false));
                // The other order's sum stays 4: no counter-booking was added to it.
                Assert.Equal(4m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT SUM(fpMenge) FROM entnahmeeinlagerungzuo WHERE AuftragID = ?", new Parameter("id", anderer.ID))));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein Material wird über eine Artikelnummer mit Backslash (R\1) gefunden, wörtlich wie sie am Artikel steht.
        [Fact]
        public void MaterialUeberArtikelnummerMitBackslash()
        {
            User u = Anmelden();
            try
            {
                int ba = m.Prüfung.InsertValues_ID("basisartikel", new Parameter("VkEinheitID", 32), new Parameter("eVkEinheitModus", 1), new Parameter("EKFaktorID", 1));
                // Article number R\1 as a verbatim string, so it holds a single backslash.
                int id = m.Prüfung.InsertValues_ID("varianten", new Parameter("BasisArtikelID", ba), new Parameter("aArtikelNummer", @"R\1"), new Parameter("aBez", "Rohr"));

                // The material found by that number must be the same variant; the backslash is
                // taken literally.
                Assert.Equal(id, new PPS.Betriebsmittel.Material(@"R\1").ID);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein Arbeitsgang (30 min Rüsten, 2 min je Stück) mit einem Pool aus zwei Arbeitskräften wird über 5 Stück
        // abgeschlossen: die nach der Kostenmethode gewählte Arbeitskraft bekommt die ganze Zeit, 30 min Rüsten und 10 min.
        [Fact]
        public void PoolbuchungBeimAbschliessenBuchtDieGanzeZeit()
        {
            User u = Anmelden();
            try
            {
                var pool = new PPS.Ressourcen.Pool.ArbeitskraftPool();
                foreach (var (name, nummer) in new[] { ("Dreher", 11), ("Fräser", 12) })
                {
                    // Each worker gets a personnel row with number 11 or 12 and an Arbeitskraft,
                    // and is added to the pool by code plus number.
                    int persID = Tests.Personal.PersonalFixture.NeuerMitarbeiter(name, "Max");
                    m.Prüfung.nonquery("UPDATE personal SET Nummer = ? WHERE PersID = ?", new Parameter("n", nummer), new Parameter("id", persID));
                    new Arbeitskraft().CreatePpsArbeitskraft(persID, PersonalModul.PersonalTable.Mitarbeiter);
                    var ma = new PersonalModul.Mitarbeiter(persID);
                    pool.PoolMemberHinzufügen(new Arbeitskraft(ma.NummerKürzel + ma.Nummer));
                }
                pool.Save();
                pool.LeaveEditmode();
                var fap = NeuerAuftrag(u, NeueTechnologie(u, "Welle")).HauptPosition.UnterPositionen[0];
                var ag = new PPS.Planung.Arbeitsgänge.Arbeitsgang(fap.KomponentenID);
                // The pool is set as setup and processing resource of the order's operation.
                new PPS.Planung.Arbeitsgänge.EigenleistungRessourcen(ag, ag.Eigenleistung.EigenleistungID) { Ressource = new PPS.Ressourcen.Pool.ArbeitskraftPool(pool.ID), Einrichter = true, Bearbeiter = true }.Save();

                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                // The non-public instance method abschließen is invoked with false and 5 pieces.
                typeof(PPS.Fertigungsaufträge.FertigungsauftragPosition).GetMethod("abschließen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(fap, new object[] { false, new WertEinheit(5m, stück) });
                var minute = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(12);
                // 30 min setup and 5 × 2 min = 10 min processing are booked in full to the chosen
                // worker.
                Assert.Equal((30m, 10m), (fap.IstzeitTS.GetConverted(minute).Wert, fap.IstzeitTWP.GetConverted(minute).Wert));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // eine Position mit 3 Stück Nacharbeit meldet 1 Stück, davon 1 Ausschuss: ihre Nacharbeit bleibt 3.
        [Fact]
        public void AusschussmeldungBehaeltDieNacharbeit()
        {
            User u = Anmelden();
            try
            {
                var stück = WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetEinheitByID(32);
                var fap = NeuerAuftrag(u, NeueTechnologie(u, "Welle")).HauptPosition.UnterPositionen[0];
                fap.Nacharbeit = new WertEinheit(3m, stück);

                // Reports 1 piece with 1 of it as scrap and zeros for the rest; the rework of 3
                // must stay.
                fap.MengenMelden(new WertEinheit(1m, stück), new WertEinheit(1m, stück), new WertEinheit(0m, stück), new WertEinheit(0m, stück), null, null, 0);
                Assert.Equal(3m, fap.Nacharbeit.Wert);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein neuer Werkbereich, mit SaveInsert gespeichert, füllt die beim Anlegen reservierte Zeile: ID und Nummer
        // bleiben, eine zweite Zeile entsteht nicht.
        [Fact]
        public void WerkbereichSaveInsertFuelltReservierteZeile()
        {
            User u = Anmelden();
            try
            {
                var wb = new PPS.Organisationseinheiten.Werkbereich();
                // The constructor already reserves a row, so the ID is known before saving.
                int id = wb.ID;
                wb.MatchCode = "LACK";
                wb.SaveInsert();

                Assert.Equal(id, wb.ID);
                // Rows with this number: exactly one, with the reserved ID and the new match code.
                var zeilen = m.Prüfung.getmore("SELECT WerkbereichID, aMatchCode FROM werkbereich WHERE aWerkBereichNummer = ?", new Parameter("n", wb.Nummer));
                Assert.Single(zeilen);
                Assert.Equal((id, "LACK"), (Convert.ToInt32(zeilen[0][0]), Convert.ToString(zeilen[0][1])));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }

    // Kalkulation hinter der Anmeldung.
    public class PpsKalkulationTests : IClassFixture<PpsFixture>
    {
        private readonly PpsFixture m;

        public PpsKalkulationTests(PpsFixture f) => m = f;

        private int NeueKalkulation(int technologieID, int nummer, bool aktuell)
        {
            // Inserts a costing with material factor 15, options 9 and lot size 0.
            m.Prüfung.nonquery("INSERT INTO kalkulation (TechnologieID, Nummer, bAktuell, fpMaterialfaktor, KostenOptionen, losgroesse) VALUES (?, ?, ?, 15, 9, 0)",
                new Parameter("TechnologieID", technologieID), new Parameter("Nummer", nummer), new Parameter("bAktuell", aktuell));
            // Returns the highest ID, which is this row as long as no other insert comes between.
            return Convert.ToInt32(m.Prüfung.getScalar("SELECT MAX(KalkulationsID) FROM kalkulation"));
        }

        // Je Technologie ist nur eine Kalkulation aktuell; eine andere Technologie bleibt unberührt.
        [Fact]
        public void NurEineAktuelleKalkulationJeTechnologie()
        {
            User u = m.Anmelden();
            try
            {
                int alt = NeueKalkulation(9101, 1, true), neu = NeueKalkulation(9101, 2, false), fremd = NeueKalkulation(9102, 1, true);

                // Makes neu the current costing of 9101: alt of the same technology loses its
                // status, fremd of 9102 keeps it.
                Kalkulation.SetAktuelleKalkulation(neu, 9101);

                Assert.False(new Kalkulation(alt).Status);
                var k = new Kalkulation(neu);
                Assert.True(k.Status);
                Assert.Equal(9101, k.TechnologieID);
                Assert.True(new Kalkulation(fremd).Status);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Kostenoptionen (Bits wie in den PPS-Einstellungen: 1 Material, 8 Maschinen) und Zuschlag werden gelesen;
        // der Materialzuschlag wirkt als Prozentsatz auf die Materialkosten einer Mengenstaffel.
        [Fact]
        public void KostenoptionenUndMaterialzuschlag()
        {
            User u = m.Anmelden();
            try
            {
                int id = NeueKalkulation(9103, 1, true);
                // One quantity bracket from 10 with a material cost of 200.
                m.Prüfung.nonquery("INSERT INTO kalkmengenstaffel (KalkulationsID, MengeAb, fpGesamtkostenMaterial) VALUES (?, 10, 200)", new Parameter("KalkulationsID", id));

                var k = new Kalkulation(id);
                // Options 9 = 1 + 8: material and machines on, wage and subcontract off.
                Assert.True(k.MaterialKosten);
                Assert.True(k.MaschinenKosten);
                Assert.False(k.LohnKosten);
                Assert.False(k.FremdleistungsKosten);
                Assert.Equal(1, k.KalkulationCollection.Count);
                // The material factor 15 works as a percentage: 200 × 1.15 = 230.
                Assert.Equal(230m, k.KalkulationCollection[0].GesamtKostenMaterialMitZuschlag);
                // IKalkulationCollection indexed by the string 0 returns the same bracket object.
                Assert.Same(k.KalkulationCollection[0], k.IKalkulationCollection["0"]);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
        // eine Technologie mit zwei Arbeitsgängen an einer Maschine (Rüsten 1,20, Bearbeiten 1,50 je Minute), wie
        // das Auftragsfenster sie kalkuliert (CreateKalkulation, eine weitere Staffel mit dem Kalkulator): Rüsten 10 + 10 min,
        // Bearbeiten 1 + 2 min je Stück geben ab 10 Stück 24 + 45 = 69,00, ab 25 Stück 24 + 112,50 = 136,50 Maschinenkosten.
        [Fact]
        public void KalkulationEinerTechnologieMitMaschine()
        {
            User u = m.Anmelden();
            // The managers are saved before they are replaced and restored in finally.
            var vm = Daten.VerweisManager.Instanz;
            var ppsVm = Daten.Pps.VerweisManager.Instanz;
            try
            {
                Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
                Daten.Pps.VerweisManager.Instanz = new Logik.Pps.VerweisManager();
                EinheitenTabelle.Neuladen();
                WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.ResetCache();
                PPSEinrichtung.ResetCache();
                var stück = EinheitenTabelle.GetEinheitByID(32);
                var minute = EinheitenTabelle.GetEinheitByID(12);
                var maschine = new PPS.Ressourcen.Maschinen.Maschine();
                maschine.Save();
                maschine.LeaveEditmode();
                var tech = new PPS.Planung.Technologien.Technologie(false) { Bezeichnung = "Welle", Bearbeiter = u, Losgröße = new WertEinheit(1m, stück) };
                tech.Save(null, true);
                // Two operations, each with 10 min setup and 1 or 2 min machine time per piece;
                // all other times 0.
                foreach (var (nr, rüsten, jeStück) in new[] { (10, 10m, 1m), (20, 10m, 2m) })
                {
                    var ag = new PPS.Planung.Arbeitsgänge.Arbeitsgang { Bezeichnung = "AG " + nr };
                    var zeiten = ag.Eigenleistung.Zeitobjekt;
                    zeiten.TS = new WertEinheit(rüsten, minute);
                    zeiten.TMP = new WertEinheit(jeStück, minute);
                    zeiten.TWP = zeiten.TQ = zeiten.TT = new WertEinheit(0m, minute);
                    ag.Eigenleistung.Modified = true;
                    ag.Save();
                    // Machine as setup and processing resource, 1.20 per minute for setup and 1.50
                    // per minute of machine time.
                    new PPS.Planung.Arbeitsgänge.EigenleistungRessourcen(ag, ag.Eigenleistung.EigenleistungID)
                    { Ressource = maschine, Einrichter = true, Bearbeiter = true, KostenTAmin = 1.20m, KostenTSminMasch = 1.50m }.Save();
                    var pos = new PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition(tech.Positioncollection, tech)
                    { PositionsNummer = nr, Arbeitsgang = ag, KomponentID = ag.ID, BenötigteMenge = new WertEinheit(1m, stück), MengeVar = 1m };
                    tech.Positioncollection.UpdateSinglePosition(pos, true);
                }
                // Reloaded so the costing sees the stored positions.
                tech = new PPS.Planung.Technologien.Technologie(tech.ID);

                // 10 pieces: setup (10 + 10) × 1.20 = 24, processing (1 + 2) × 10 × 1.50 = 45,
                // total 69; no wage or material.
                var kalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(null, new WertEinheit(10m, stück), tech, false, null);
                var zehn = kalk.KalkulationCollection[0];
                Assert.Equal((69m, 69m, 0m, 0m), (zehn.Selbstkosten, zehn.GesamtKostenMaschine, zehn.GesamtKostenLohn, zehn.GesamtKostenMaterial));
                // Second bracket from 25: processing (1 + 2) × 25 × 1.50 = 112.50 plus the same 24
                // setup gives 136.50.
                var fünfundzwanzig = kalk.KalkulationCollection.Add();
                fünfundzwanzig.MengeAb = new WertEinheit(25m, stück);
                Assert.True(Kalkulator.KalkulierenOptional(fünfundzwanzig, kalk, true));
                Assert.Equal((136.5m, 136.5m), (fünfundzwanzig.Selbstkosten, fünfundzwanzig.GesamtKostenMaschine));
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
                Daten.Pps.VerweisManager.Instanz = ppsVm;
                u.LogoutEx(true);
            }
        }
    }

    // Ressourcen hinter der Anmeldung, im eigenen Mandanten
    public class PpsRessourcenTests : IClassFixture<PpsFixture>
    {
        private readonly PpsFixture m;

        public PpsRessourcenTests(PpsFixture f) => m = f;

        // Die Arbeitskraft zu einem Mitarbeiter (CreatePpsArbeitskraft, wie PersonalBase.SavePost sie anlegt) bekommt Nummer
        // und Namen vom Personal und den Werkbereich 1; sie lädt über die Nummer, der Mitarbeiter gilt danach als Arbeitskraft.
        // Eine Arbeitskraft ohne Personal wird abgewiesen.
        [Fact]
        public void ArbeitskraftEntstehtMitDemMitarbeiter()
        {
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                // A personnel record is created for the test.
                int persID = Tests.Personal.PersonalFixture.NeuerMitarbeiter("Dreher", "Dora");
                var ma = new PersonalModul.Mitarbeiter(persID);
                // Before CreatePpsArbeitskraft the employee is not yet an Arbeitskraft.
                Assert.False(ma.AktiveArbeitskraftPPS);

                // wie PersonalBase.SavePost: die Klasse über ObjectSupport nach dem Dll-Namen Daten.Pps
                ((PersonalModul.IPersonalArbeitskraft)WindowsControlLibrary.Interfaces.ObjectSupport.ObjectLoader(WindowsControlLibrary.Interfaces.Dlls.Daten_Pps, "PPS.Ressourcen.Mitarbeiter.Arbeitskraft"))
                    .CreatePpsArbeitskraft(persID, PersonalModul.PersonalTable.Mitarbeiter);

                // Looked up by the employee's number code plus number.
                var ak = new Arbeitskraft(ma.NummerKürzel + ma.Nummer);
                Assert.Equal(persID, ak.Mitarbeiter.ID);
                Assert.Equal(1, ak.WerkbereichID);
                // The header name is surname and first name from the personnel row.
                Assert.Equal("Dreher, Dora", m.Prüfung.getScalar("SELECT aBezeichnung FROM ressourcenheader WHERE RessourcenHeaderID = ?", new Parameter("id", ak.RessourcenHeaderID)));
                Assert.True(new PersonalModul.Mitarbeiter(persID).AktiveArbeitskraftPPS);

                // An Arbeitskraft without personnel: Save throws and the table still holds one
                // row.
                Assert.Throws<ApplicationException>(() => new Arbeitskraft().Save());
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM arbeitskraft")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein Maschinenpool wird mit laufender Nummer angelegt und bekommt eine Maschine als Mitglied; über seine Nummer
        // geladen hat er sie. Eine zweite Maschine mit der Nummer der ersten wird abgewiesen.
        [Fact]
        public void MaschinenpoolMitMaschineUndEindeutigeMaschinennummer()
        {
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                var drehbank = new PPS.Ressourcen.Maschinen.Maschine();
                drehbank.Save();
                drehbank.LeaveEditmode();
                var pool = new PPS.Ressourcen.Pool.Maschinenpool();
                // The machine joins the pool before the pool is saved.
                pool.PoolMemberHinzufügen(drehbank);
                pool.Save();
                pool.LeaveEditmode();

                // Loaded by number, the pool has the machine as its only member.
                var geladen = new PPS.Ressourcen.Pool.Maschinenpool(pool.Nummer);
                Assert.Equal(drehbank.ID, Assert.Single(geladen.MemberList).ID);

                // A second machine with the first one's number: Save throws and only one machine
                // header with that number exists.
                var fräse = new PPS.Ressourcen.Maschinen.Maschine { MaschinenNummer = drehbank.Nummer };
                Assert.Throws<ApplicationException>(() => fräse.Save());
                Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM ressourcenheader WHERE TypID = 3 AND aNummer = ?", new Parameter("n", drehbank.Nummer))));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }

    // Feinplanung hinter der Anmeldung, im eigenen Mandanten
    public class PpsFeinplanungTests : IClassFixture<PpsFixture>
    {
        private readonly PpsFixture m;

        public PpsFeinplanungTests(PpsFixture f) => m = f;

        // Eine Planungsvariante der Plantafel entsteht neben der Historie, wird gespeichert (Ersteller, Bearbeiter) und
        // wieder geladen; nur Varianten lassen sich löschen (von dem, der sie bearbeitet), die Historie nicht.
        [Fact]
        public void PlanungsvarianteAnlegenLadenLoeschen()
        {
            var p = m.Prüfung;
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.ResetCache();
                var historie = new FlsHistorie(true);
                // A planning variant is created next to the history and saved with number and
                // description.
                var variante = new FlsPlantafel(historie) { Nummer = "V-1", Bezeichnung = "Eilauftrag vorziehen" };
                variante.Save();
                Assert.True(variante.ID > 0);

                var geladen = new FlsPlantafel(historie, variante.ID);
                // Load(false) reads the stored variant; type, description and editor come back.
                geladen.Load(false);
                Assert.Equal("Eilauftrag vorziehen", geladen.Bezeichnung);
                Assert.Equal(PlantafelTyp.PlanungVariante, geladen.PlantafelTyp);
                Assert.Equal(u.ID, geladen.Bearbeiter.ID);

                // Deleting the history's own board throws InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => historie.FlsPlantafelHistorie.Delete());
                variante.Delete();
                // No variant rows remain, while the history board row stays.
                Assert.Equal(0L, Convert.ToInt64(p.getScalar("SELECT COUNT(*) FROM flsplantafel WHERE ePlantafelTyp = 10")));
                Assert.Equal(1L, Convert.ToInt64(p.getScalar("SELECT COUNT(*) FROM flsplantafel WHERE FlsPlantafelID = -1")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }

    // PPS-Einrichtung hinter der Anmeldung, im eigenen Mandanten
    public class PpsEinrichtungTests : IClassFixture<PpsFixture>
    {
        private readonly PpsFixture m;

        public PpsEinrichtungTests(PpsFixture f) => m = f;

        // Die Einrichtung wird beim ersten Zugriff mit ihren Vorgaben angelegt; das Kalkulationsschema liegt in den
        // Optionsbits (ein neues Schema ersetzt das vorige), Schema und Zuschlag sind nach dem Speichern und Neuladen gleich.
        [Fact]
        public void KalkulationsschemaUndZuschlagGespeichertUndNeuGeladen()
        {
            var p = m.Prüfung;
            User u = m.Anmelden();
            try
            {
                WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
                WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.ResetCache();
                PPSEinrichtung.ResetCache();
                // The first access creates the single settings row with its defaults, such as
                // GreenHigh 75.
                var einrichtung = PPSEinrichtung.GetEinrichtung();
                Assert.Equal(1L, Convert.ToInt64(p.getScalar("SELECT COUNT(*) FROM ppseinrichtung")));
                Assert.Equal(75, einrichtung.GreenHigh);

                Assert.True(einrichtung.QueryEditmode());
                // Hauptlieferant is set first, then EKPManuell; the second replaces the first in
                // the option bits.
                einrichtung.SetPPSKalkulationsSchema(PPSEinrichtungKalkSchema.Hauptlieferant);
                einrichtung.SetPPSKalkulationsSchema(PPSEinrichtungKalkSchema.EKPManuell);
                einrichtung.MaterialZuschlag = 12.5m;
                einrichtung.Save();
                einrichtung.LeaveEditmode();

                // Reset and reload, so the values come from the database and not from the cached
                // object (NotSame).
                PPSEinrichtung.ResetCache();
                var neu = PPSEinrichtung.GetEinrichtung();
                Assert.NotSame(einrichtung, neu);
                Assert.Equal(PPSEinrichtungKalkSchema.EKPManuell, neu.GetPPSKalkulationsSchema());
                Assert.Equal(12.5m, neu.MaterialZuschlag);
                // The raw option column is checked under a mask as well, not only through the
                // getter.
                Assert.Equal(448L, Convert.ToInt64(p.getScalar("SELECT Optionen & 16777664 FROM ppseinrichtung")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
