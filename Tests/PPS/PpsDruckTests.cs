using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using DatabaseLibrary;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Druckoptionen;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Ressourcen.RessLaufkarten;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.Pps
{
    // Issue 12, Job 11: Drucke der Produktionsplanung (Technologie, Kalkulation, Laufkarten) und Spezialberichte, hinter der
    // Anmeldung. Die Druckvorschau (Formularfenster aus 019) verweigert ohne Lizenz; geprüft werden die Verweigerung und die
    // Daten, die der Druck zeigen würde.
    public class PpsDruckTests : IClassFixture<Tests.Fenvito.MandantFixture>
    {
        private readonly Tests.Fenvito.MandantFixture m;

        public PpsDruckTests(Tests.Fenvito.MandantFixture f) => m = f;

        // Ruft einen Druck mit dem Formularfenster und einem VerweisManager auf, dessen Meldungen auf die Konsole gehen;
        // gibt die Meldungen zurück.
        private static string MitVorschau(Action druck)
        {
            var vm = Daten.VerweisManager.Instanz;
            var formulare = Daten.Basis.Formulare.VerweisManager.Instanz;
            var alt = Console.Out;
            var text = new StringWriter();
            Console.SetOut(text);
            try
            {
                Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
                Daten.Basis.Formulare.VerweisManager.Instanz = new Forms.Basis.Formulare.VerweisManager();
                druck();
            }
            finally
            {
                Console.SetOut(alt);
                Daten.VerweisManager.Instanz = vm;
                Daten.Basis.Formulare.VerweisManager.Instanz = formulare;
            }
            return text.ToString();
        }

        // Mandant wie beim Start eingerichtet: Währung, Einheiten, FiBu-Parameter (Variante.Load liest sie im Basisartikel)
        private User Anmelden()
        {
            var p = m.Prüfung;
            if (Convert.ToInt32(p.getScalar("SELECT COUNT(*) FROM waehrung")) == 0)
            {
                if (Convert.ToInt32(p.getScalar("SELECT @@lower_case_table_names")) == 0)
                    p.nonquery("CREATE VIEW ZephirEinrichtung AS SELECT * FROM zephireinrichtung");
                p.nonquery("INSERT INTO waehrung (aKuerzel, fpKurs, bStandard, aWaehrung) VALUES ('EUR', 1, 1, 'Euro')");
                p.nonquery("UPDATE mandant SET WaehrungID=LAST_INSERT_ID(), aZephirVersion='2.2.13'");
                p.nonquery("INSERT IGNORE INTO ppseinheit (EinheitID, aEinheitenzeichen, aBez) VALUES (11, 's', 'Sekunde'), (12, 'min', 'Minute'), (14, 'd', 'Tag'), (32, 'Stk', 'Stück')");
                p.nonquery("INSERT IGNORE INTO fibuparameter (FiBuParameterID, eSKR, eKontonummern, bEingerichtet, GeschaeftsJahrID) VALUES (1, 3, 4, 1, 1)");
                p.nonquery("INSERT IGNORE INTO geschaeftsjahr (JahrID, aBezeichnung, dateBeginn, dateEnde, eJahrTyp) VALUES (1, '2026', '2026-01-01', '2026-12-31', 1)");
                p.nonquery("INSERT IGNORE INTO wawieinrichtung (WaWiEinrichtungID) VALUES (1)");
                p.nonquery("INSERT INTO einkauffaktor (EKFaktorID, fpEKMenge, EkEinheitID) VALUES (801, 1, 32)");
            }
            User u = m.Anmelden();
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
            tech.Save(null, true);
            int ba = m.Prüfung.InsertValues_ID("basisartikel", new Parameter("VkEinheitID", 32), new Parameter("eVkEinheitModus", 1),
                new Parameter("EKFaktorID", 801), new Parameter("deziLohnminuten", 0), new Parameter("garantieEK", 0), new Parameter("garantieVK", 0),
                new Parameter("aFakturahinweis", ""), new Parameter("aZeichnungsnummer", "Z-100"));
            m.Prüfung.InsertValues("varianten", new Parameter("BasisArtikelID", ba), new Parameter("aArtikelNummer", "W-1"), new Parameter("aBez", "Welle"),
                new Parameter("TechnologieID", tech.ID));
            foreach (var (nr, bez) in new[] { (10, "Sägen"), (20, "Drehen") })
            {
                var ag = new Arbeitsgang { Bezeichnung = bez, CanEigen = false };
                ag.Save();
                var pos = new TechnologiePosition(tech.Positioncollection, tech) { PositionsNummer = nr, Arbeitsgang = ag, KomponentID = ag.ID };
                tech.Positioncollection.UpdateSinglePosition(pos, true);
            }
            return new Technologie(tech.ID);
        }

        // Druck der Technologie: Kopf mit Zeichnungsnummer des Artikels, je Position eine Zeile 10, 20 mit dem Arbeitsgang;
        // die Vorschau verweigert ohne Lizenz, gemeldet als Fehler, und gibt keine Vorschau zurück.
        [Fact]
        public void TechnologieDruck()
        {
            User u = Anmelden();
            try
            {
                var tech = NeueTechnologie(u);
                Assert.Equal("Z-100", tech.BasisArtikel.Zeichnungsnummer);
                tech.Druckoptionen = (int)TechPrintOptions.TechPosition;
                object vorschau = null;
                string meldung = MitVorschau(() => vorschau = PPS.Planung.Technologien.TechnologieDruck.TechDrucken(tech));

                Assert.Null(vorschau);
                Assert.Contains("CallaTia.LicenseException", meldung);
                var ds = new TechnologieDataSet();
                typeof(PPS.Planung.Technologien.TechnologieDruck).GetMethod("TechDrucken", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { tech, "", ds });
                var zeilen = ds.TechnologiePosition.Rows.Cast<TechnologieDataSet.TechnologiePositionRow>().ToList();
                Assert.Equal(new[] { "10 Sägen", "20 Drehen" }, zeilen.Select(z => z.PositionsNummer + " " + z.Bezeichnung));
                Assert.All(zeilen, z => Assert.Equal(FapTyp.Arbeitsgang.Bezeichnung, z.Typ));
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
                string meldung = MitVorschau(() => vorschau = laufkarten.InitRessTypMaschinen("M2", "M3"));

                Assert.Null(vorschau);
                Assert.Contains("Es ist keine Maschine vorhanden.", meldung);
                Assert.Contains("Lizenz", meldung);
                var ds = (DataSet)typeof(RessourcenLoad).GetField("ds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(laufkarten);
                var zeilen = ds.Tables["dtRessÜbersicht"].Rows.Cast<DataRow>().ToList();
                Assert.Equal(new[] { "M2", "M3" }, zeilen.Select(z => (string)z["RessNummer"]));
                Assert.Equal(new[] { "Fräse", "Presse" }, zeilen.Select(z => (string)z["RessBezeichnung"]));
                Assert.Equal("10:" + zeilen[0]["RessID"], zeilen[0]["RessBarcode"]);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }
    }
}
