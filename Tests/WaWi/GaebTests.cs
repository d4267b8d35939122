using System;
using System.IO;
using System.Linq;
using DatabaseLibrary;
using Tests.ReWe;
using WaWi.Belege.Base;
using WaWi.Belege.GAEB;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Verkauf;
using WaWi.Belege.WaWiEinrichtung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // GAEB-Ausschreibung (GAEB DA XML) in ein Angebot, hinter der Anmeldung; der Mandant ist der eingerichtete von ReWeMandant.
    public class GaebTests : IClassFixture<ReWeMandant>, IDisposable
    {
        private readonly ReWeMandant m;
        private readonly User u;
        private readonly int kunde;
        private readonly string ordner = Path.Combine(Path.GetTempPath(), "gaeb-" + Guid.NewGuid().ToString("N"));

        // ein Leistungsverzeichnis nach GAEB DA XML 3.3: Bereich 01 mit zwei Teilleistungen (die zweite eine Bedarfsposition);
        // im Angebot (.x84) dieselben OZ mit Einheitspreisen
        private const string X83 = @"<?xml version=""1.0"" encoding=""utf-8""?>
<GAEB xmlns=""http://www.gaeb.de/GAEB_DA_XML/DA83/3.3"">
  <GAEBInfo><Version>3.3</Version><ProgName>Test</ProgName></GAEBInfo>
  <PrjInfo><NamePrj>Halle</NamePrj><Cur>EUR</Cur></PrjInfo>
  <Award><DP>83</DP><BoQ ID=""B1""><BoQBody>
    <BoQCtgy ID=""C1"" RNoPart=""01""><LblTx><p><span>Rohbau</span></p></LblTx><BoQBody><Itemlist>
      <Item ID=""I1"" RNoPart=""0010""><Qty>12.5</Qty><QU>kg</QU><Description><CompleteText>
        <DetailTxt><Text><p><span>Stahl liefern</span></p><p><span>und einbauen</span></p></Text></DetailTxt>
        <OutlineText><OutlTxt><TextOutlTxt><p><span>Bewehrung</span></p></TextOutlTxt></OutlTxt></OutlineText>
      </CompleteText></Description></Item>
      <Item ID=""I2"" RNoPart=""0020""><Provis>WithoutTotal</Provis><Qty>3</Qty><QU>Stk</QU><Description><CompleteText>
        <OutlineText><OutlTxt><TextOutlTxt><p><span>Anker</span></p></TextOutlTxt></OutlTxt></OutlineText>
      </CompleteText></Description></Item>
    </Itemlist></BoQBody></BoQCtgy>
  </BoQBody></BoQ></Award>
</GAEB>";

        private const string X84 = @"<?xml version=""1.0"" encoding=""utf-8""?>
<GAEB xmlns=""http://www.gaeb.de/GAEB_DA_XML/DA84/3.3"">
  <Award><DP>84</DP><BoQ ID=""B1""><BoQBody>
    <BoQCtgy ID=""C1"" RNoPart=""01""><BoQBody><Itemlist>
      <Item ID=""I1"" RNoPart=""0010""><Qty>12.5</Qty><UP>2.40</UP></Item>
      <Item ID=""I2"" RNoPart=""0020""><Qty>3</Qty><UP>7.00</UP></Item>
    </Itemlist></BoQBody></BoQCtgy>
  </BoQBody></BoQ></Award>
</GAEB>";

        public GaebTests(ReWeMandant f)
        {
            m = f;
            Directory.CreateDirectory(ordner);
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
            u = m.Anmelden();
            typeof(WaWiEinrichtung).GetField("einrichtung", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Logik.Basis.Dms.DmsManager.Instanz.DmsKonfig.IstDMSAktiviert = false;
            WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
            // die Sammelkonten der FiBu-Einrichtung, die jede Belegposition führt
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            fp.Forderungenkonto = new FiBuModul.Sachkonto.SachKonto(Konto("1400"));
            fp.Verbindlichkeitenkonto = new FiBuModul.Sachkonto.SachKonto(Konto("1600"));
            object id = m.Prüfung.getScalar("SELECT KundenID FROM kunden WHERE Nummer=10001");
            kunde = id != null && !(id is DBNull) ? Convert.ToInt32(id) : m.Prüfung.InsertValues_ID("kunden", new Parameter("Nummer", 10001), new Parameter("eTyp", 1),
                new Parameter("aFirm1", "Bau GmbH"),
                new Parameter("AnschriftID", m.Prüfung.InsertValues_ID("anschrift", new Parameter("LandID", 4), new Parameter("aOrt", "Köln"))));
        }

        private int Konto(string Nummer)
        {
            object id = m.Prüfung.getScalar("SELECT SachKontoID FROM sachkonto WHERE Nummer=? AND SKRNummer=3", new Parameter("n", Nummer));
            return id != null && !(id is DBNull) ? Convert.ToInt32(id) : m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", Nummer), new Parameter("SKRNummer", 3),
                new Parameter("Jahr", 2026), new Parameter("aBezeichnung", Nummer), new Parameter("eFunktion", FiBuModul.Base.KontoFunktion.Sammelkonto.ID));
        }

        public void Dispose()
        {
            u.LogoutEx(true);
            Directory.Delete(ordner, true);
        }

        // ImportBeleg liest den Dateinamen in Kleinbuchstaben
        private string Datei(string Name, string Inhalt)
        {
            string pfad = Path.Combine(ordner, Name);
            File.WriteAllText(pfad, Inhalt);
            return pfad;
        }

        private VerkaufsBeleg Angebot()
        {
            var beleg = new VerkaufsBeleg(BelegTyp.Angebot);
            beleg.Geschäftspartner = global::WaWi.Geschäftspartner.Geschäftspartner.GeschäftspartnerLaden(kunde);
            return beleg;
        }

        // das Leistungsverzeichnis wird ein Angebot: der Bereich eine Textposition mit seiner OZ, jede Teilleistung ein
        // Direktartikel mit OZ, Kurz- und Langtext, Menge und Einheit; die Preise der .x84 kommen über die OZ dazu
        // (12,5 x 2,40 + 3 x 7,00 = 51,00).
        [Fact]
        public void LeistungsverzeichnisWirdAngebotMitPreisen()
        {
            VerkaufsBeleg beleg = Angebot();
            Assert.Equal(3, GAEBImportBeleg.FülleBeleg(beleg, Datei("lv.x83", X83), Datei("lv.x84", X84)));
            // die Bedarfsposition gilt nur beim Import (beim Preisabgleich), gespeichert wird sie nicht
            Assert.Equal(new[] { false, true }, beleg.ArtikelPositionen.Items.Select(p => p.IsBedarfsposition));
            beleg.Save();

            BelegBase geladen = BelegController.BelegLaden(beleg.ID, BelegController.CreateBelegControllerWeak(), true);
            ITextPosition bereich = Assert.Single(geladen.Positionen.ToCloneArray().OfType<ITextPosition>());
            Assert.Equal("01", bereich.BelegPositionsNummerAlternativ);
            Assert.Equal("Rohbau", bereich.Bezeichnung);
            var artikel = geladen.ArtikelPositionen.Items.OrderBy(p => p.BelegPositionsNummerAlternativ).Cast<BasisArtikelPosition>().ToArray();
            Assert.Equal(new[] { "01.0010", "01.0020" }, artikel.Select(p => p.BelegPositionsNummerAlternativ));
            Assert.Equal(new[] { "Bewehrung", "Anker" }, artikel.Select(p => p.Bezeichnung1));
            Assert.Equal("Stahl liefern\r\nund einbauen\r\n", artikel[0].LangText);
            Assert.Equal(new[] { 12.5m, 3m }, artikel.Select(p => p.Menge));
            Assert.Equal(new[] { "kg", "Stk" }, artikel.Select(p => p.WaWiEinheit.Einheitenzeichen));
            Assert.Equal(new[] { 2.4m, 7m }, artikel.Select(p => p.EinzelPreis));
        }

        // Eine Datei keines unterstützten GAEB-Formats (unbekannte Endung, unbekannter Namespace) wird abgewiesen: keine Position.
        [Fact]
        public void UnbekanntesFormatWirdAbgewiesen()
        {
            var vm = Daten.VerweisManager.Instanz;
            Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
            try
            {
                VerkaufsBeleg beleg = Angebot();
                Assert.Equal(0, GAEBImportBeleg.FülleBeleg(beleg, Datei("lv.txt", X83), null));
                Assert.Equal(0, GAEBImportBeleg.FülleBeleg(beleg, Datei("lv2.x83", X83.Replace("DA83/3.3", "DA83/9.9")), null));
                Assert.Equal(0, beleg.Positionen.Count);
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
            }
        }

        // die Preisdatei nennt nur die Preise der Teilleistungen ohne die Bedarfsposition (01.0020 ohne Preis): der
        // Preis von 01.0010 kommt trotzdem in den Beleg (der Abgleich verlangte auch für die Bedarfsposition einen Preis und brach ab).
        [Fact]
        public void PreisdateiOhneBedarfspositionGibtDieUebrigenPreise()
        {
            var vm = Daten.VerweisManager.Instanz;
            Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
            try
            {
                VerkaufsBeleg beleg = Angebot();
                string x84 = X84.Replace("<Item ID=\"I2\" RNoPart=\"0020\"><Qty>3</Qty><UP>7.00</UP></Item>", "");
                Assert.Equal(3, GAEBImportBeleg.FülleBeleg(beleg, Datei("bedarf.x83", X83), Datei("bedarf.x84", x84)));
                var artikel = beleg.ArtikelPositionen.Items.OrderBy(p => p.BelegPositionsNummerAlternativ).ToArray();
                Assert.Equal(new[] { "01.0010", "01.0020" }, artikel.Select(p => p.BelegPositionsNummerAlternativ));
                Assert.Equal(2.4m, artikel[0].EinzelPreis);
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
            }
        }

        // ein Dateikopf (GAEBInfo), in dem direkt hinter dem Text eines gelesenen Felds ein unbekanntes Element steht,
        // wird zu Ende gelesen (die Schleife blieb auf dem unbekannten Element stehen und endete nie).
        [Fact]
        public void DateikopfMitUnbekanntemElementHinterDemFeldtext()
        {
            const string xml = "<GAEB><GAEBInfo><Version>3.3<Zusatz>a</Zusatz></Version><ProgName>Test</ProgName></GAEBInfo></GAEB>";
            var lesen = System.Threading.Tasks.Task.Run(() =>
            {
                using (var rd = new System.Xml.XmlTextReader(new StringReader(xml)))
                {
                    while (rd.Read() && rd.Name != "GAEBInfo") { }
                    int level = 1;
                    return GAEB_GAEBInfo.Read(rd, "GAEBInfo", ref level);
                }
            });
            Assert.True(lesen.Wait(TimeSpan.FromSeconds(10)), "GAEBInfo wird nicht zu Ende gelesen");
            Assert.Equal("3.3 Test", lesen.Result.Version + " " + lesen.Result.ProgName);
        }

        // eine Preisdatei (.x84), in der direkt hinter dem Text eines gelesenen Felds ein unbekanntes Element steht,
        // wird zu Ende gelesen wie der Dateikopf (die Schleife des Award-Lesers blieb auf dem unbekannten Element stehen).
        [Fact]
        public void PreisdateiMitUnbekanntemElementHinterDemFeldtext()
        {
            string x84 = Datei("zusatz.x84", X84.Replace("<UP>2.40</UP>", "<UP>2.40<Zusatz>a</Zusatz></UP>"));
            var lesen = System.Threading.Tasks.Task.Run(() => new GAEBXMLData().ImportPreiseVonDatei(x84));
            Assert.True(lesen.Wait(TimeSpan.FromSeconds(10)), "die Preisdatei wird nicht zu Ende gelesen");
            Assert.Equal("01.0010=2.40 01.0020=7.00", string.Join(" ", lesen.Result.Select(p => p.Key + "=" + p.Value.ToString(System.Globalization.CultureInfo.InvariantCulture))));
        }

        // die Summen des Leistungsverzeichnisses (BoQInfo/Totals) geben die Netto- und die Bruttosumme (TotalGross).
        [Fact]
        public void SummenDesLeistungsverzeichnisses()
        {
            string x83 = X83.Replace("<BoQ ID=\"B1\">", "<BoQ ID=\"B1\"><BoQInfo><Totals><TotalNet>51.00</TotalNet><TotalGross>60.69</TotalGross></Totals></BoQInfo>");
            var daten = (GAEBXMLData)new GAEBImportBeleg().Datenausgeben83(".x83", Datei("summen.x83", x83), null);
            Totals summen = daten.Award.Leistungsverzeichnis.LVInfo.Totals;
            Assert.Equal(new[] { 51m, 60.69m }, new[] { summen.Nettosumme, summen.Gesamtsumme });
        }
    }
}
