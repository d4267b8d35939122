/*
 * Checks the evaluation and filing code of the accounting module against one fixture client shared
 * by the whole class. It builds the ELSTER annual VAT return and notice-retrieval files, the
 * Colombian balance sheet and direct cash-flow statement, the withholding-tax key chosen from
 * tax-regime restrictions, the monthly withholding return and the advance-return credit. Each test
 * wraps a BuchungTests object, which supplies login, logout and the booking helpers. The Colombian
 * tests seed positions, accounts, periods and one-line postings straight into the tables through
 * the local helpers. They switch the chart of accounts on the shared parameter object and restore
 * it in finally, so later tests keep their chart.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DatabaseLibrary;
using FiBuModul.Base;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Steuerschlüssel.Quellensteuerschlüssel;
using PeriodenAbschluss.Elster;
using PeriodenAbschluss.Umsatzsteuer;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;
using Steuerschlüssel = FiBuModul.Steuerschlüssel.Steuerschlüssel;

namespace Tests.ReWe
{
    // Jahreserklärung und Bescheidabholung über ELSTER, kolumbianische Bilanz und Kapitalflussrechnung,
    // Wahl des Quellensteuerschlüssels nach den Steuerregeln hinter der Anmeldung; die Buchungshilfen sind die von BuchungTests
    public class AuswertungTests : IClassFixture<ReWeMandant>, IDisposable
    {
        /// <summary>
        /// Supplies the login and the booking helpers; its Dispose is what logs the user out at the
        /// end of each test.
        /// </summary>
        private readonly BuchungTests b;
        private readonly ReWeMandant m;
        private readonly User u;

        /// <summary>
        /// xUnit builds a new instance for every test method, so each test logs in through the
        /// BuchungTests constructor and out again in Dispose, while the fixture client and its rows
        /// persist across tests.
        /// </summary>
        public AuswertungTests(ReWeMandant f)
        {
            b = new BuchungTests(f);
            m = b.m;
            u = b.u;
        }

        public void Dispose() => b.Dispose();

        // die Umsatzsteuer-Jahreserklärung wird über ERiC (Stand-in) zur ELSTER-Datei; ohne Zertifikat fehlt Feld 3000013,
        // leere Felder fehlen, ein Betragsfeld "0" wird "0,00", Felder ab 3104201 bleiben wie eingegeben
        [Fact]
        public void UStJahreserklaerungWirdElsterDatei()
        {
            var uste = new UStErklärung(2026);
            foreach (var (kz, wert) in new[] { (3000013, "1"), (3103701, "0"), (3103801, "1000,00"), (3103901, ""), (3104201, "0") })
                uste.UStEListPos.Add(new UStVoranmeldungpositionen(0) { Kennzahl = kz, Bezeichnung = wert });

            // The field values travel as text in Bezeichnung, so the formatting rules checked
            // below act on strings; the test treats rc 0 as success and shows fehlertext as the
            // assertion message otherwise.
            var elster = new ElsterXML(u, uste, "2181508150123", "", "", true, false, false, "");
            Assert.True(elster.rc == 0, elster.fehlertext);
            // The file is read into memory and deleted before any assertion runs, so a failing
            // check leaves no generated file behind.
            string datei = File.ReadAllText(elster.pathkomplett);
            File.Delete(elster.pathkomplett);
            // The header is matched as one contiguous string, so the order of Verfahren, DatenArt,
            // Vorgang and Testmerker is part of the expectation, not just their presence.
            Assert.Contains("<Verfahren>ElsterErklaerung</Verfahren><DatenArt>USt</DatenArt><Vorgang>send-NoSig</Vorgang><Testmerker>700000004</Testmerker>", datei);
            Assert.Contains("<StNr>2181508150123</StNr>", datei);
            Assert.Contains("<Zeitraum>2026</Zeitraum>", datei);
            // A plain annual return must announce that no notice retrieval is requested.
            Assert.Contains("<Rueckuebermittlung bescheid =\"nein\">", datei);
            Assert.Contains("<Feld nr=\"3103701\" index=\"1\" lfdNr=\"1\" wert=\"0,00\"/>", datei);
            Assert.Contains("<Feld nr=\"3103801\" index=\"1\" lfdNr=\"1\" wert=\"1000,00\"/>", datei);
            Assert.Contains("<Feld nr=\"3104201\" index=\"1\" lfdNr=\"1\" wert=\"0\"/>", datei);
            Assert.DoesNotContain("3000013", datei);
            Assert.DoesNotContain("3103901", datei);
        }

        // die Abholung der Bescheide liest die Ids aus der Antwort auf die Anfrage und holt jeden in einem eigenen
        // Nutzdatenblock ab; eine Antwort ohne Id ergibt keine Datei
        [Fact]
        public void BescheidabholungJeIdDerAntwortEinBlock()
        {
            var uste = new UStErklärung(2026);
            string antwort = Path.GetTempFileName();
            try
            {
                // The answer holds two Id elements in the ELSTER namespace; the test expects one
                // block per Id in document order, so A11 gets ticket 1 and B22 ticket 2.
                File.WriteAllText(antwort, "<Elster xmlns=\"http://www.elster.de/2002/XMLSchema\"><Id>A11</Id><Id>B22</Id></Elster>");
                var elster = new ElsterXML(u, uste, "2181508150123", "", "", true, ElsterXML.Abholungsschritt.Abholung, antwort, "");
                Assert.True(elster.rc == 0, elster.fehlertext);
                string datei = File.ReadAllText(elster.pathkomplett);
                File.Delete(elster.pathkomplett);
                Assert.Contains("<Verfahren>ElsterDatenabholung</Verfahren><DatenArt>ElsterErklaerungDaten</DatenArt>", datei);
                Assert.Contains("<NutzdatenTicket>1</NutzdatenTicket>", datei);
                Assert.Contains("<Abholung id=\"A11\" metadaten=\"false\" />", datei);
                Assert.Contains("<NutzdatenTicket>2</NutzdatenTicket>", datei);
                Assert.Contains("<Abholung id=\"B22\" metadaten=\"false\" />", datei);

                // The same temporary file is overwritten with an empty root, so no Id is found; no
                // file is written, pathkomplett stays null and xml is empty, and there is nothing
                // to delete.
                File.WriteAllText(antwort, "<Elster xmlns=\"http://www.elster.de/2002/XMLSchema\"/>");
                var leer = new ElsterXML(u, uste, "2181508150123", "", "", true, ElsterXML.Abholungsschritt.Abholung, antwort, "");
                Assert.Null(leer.pathkomplett);
                Assert.Equal("", leer.xml);
            }
            finally { File.Delete(antwort); }
        }

        // eine Bilanzposition des PUC 97 (einmal je Mandant)
        private int Position(string Nummer, string Bezeichnung, int Gruppe)
        {
            // Looks the position up by number inside chart 97 and inserts only when no row comes
            // back, so repeated calls from tests of the shared client reuse one row, and the
            // Gruppe of a later call is then ignored.
            object id = m.Prüfung.getScalar("SELECT BilanzpositionID FROM bilanzaufbau WHERE Nummer=? AND SKRNummer=97", new Parameter("n", Nummer));
            return id != null && !(id is DBNull) ? Convert.ToInt32(id) : m.Prüfung.InsertValues_ID("bilanzaufbau", new Parameter("Nummer", Nummer),
                new Parameter("aBezeichnung", Bezeichnung), new Parameter("SKRNummer", 97), new Parameter("GruppeID0", Gruppe));
        }

        // das Sachkonto des PUC 97 unter der vierstelligen Position; Gruppe und Klasse davor legt es mit an
        private int Konto(string Nummer, string Bezeichnung, int Gruppe, params string[] Positionen)
        {
            // Each entry has the form number|description (an entry without the bar throws at index
            // 1); every level gets the same Gruppe, and only the ID of the last entry survives the
            // loop, so the account hangs under the most detailed position, e.g. 1105 for cash;
            // with no entries Bilanz1 stays 0.
            int position = 0;
            foreach (string p in Positionen)
                position = Position(p.Split('|')[0], p.Split('|')[1], Gruppe);
            object id = m.Prüfung.getScalar("SELECT SachKontoID FROM sachkonto WHERE Nummer=? AND SKRNummer=97", new Parameter("n", Nummer));
            // Same lookup-before-insert rule as Position: an account number that already exists
            // keeps its first position and description, whatever a later caller passes.
            return id != null && !(id is DBNull) ? Convert.ToInt32(id) : m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", Nummer),
                new Parameter("SKRNummer", 97), new Parameter("Jahr", 2026), new Parameter("aBezeichnung", Bezeichnung), new Parameter("Bilanz1", position));
        }

        /// <summary>
        /// Inserts a new period on every call, always JahrID 1 and year 2026; the quarter is (month
        /// + 2) / 3 in integer division, e.g. month 5 gives 7 / 3 = 2 and month 10 gives 12 / 3 =
        /// 4.
        /// </summary>
        private int Periode(int Monat) => m.Prüfung.InsertValues_ID("buchungsperiode", new Parameter("JahrID", 1), new Parameter("Nummer", Monat),
            new Parameter("Jahr", 2026), new Parameter("Monat", Monat), new Parameter("Quartal", (Monat + 2) / 3));

        // eine gebuchte Zeile Soll/Haben auf dem Sachkonto in der Periode
        private void Buchen(int Periode, int Konto, decimal Soll, decimal Haben) => m.Prüfung.InsertValues("buchungsvorgang",
            new Parameter("BuchungID", m.Prüfung.InsertValues_ID("buchung", new Parameter("PeriodeID", Periode))), new Parameter("KontoID", Konto),
            new Parameter("eKontoArtKonto", KontoArt.Sachkonto.ID), new Parameter("fpUmsatzSoll", Soll), new Parameter("fpUmsatzHaben", Haben));

        /// <summary>
        /// Cash account 110505 under class 1, group 11 and position 1105; the second call in a test
        /// returns the account the first one created.
        /// </summary>
        private int Kasse() => Konto("110505", "Caja general", 1, "1|Activos", "11|Disponible", "1105|Caja");

        // die kolumbianische Bilanz (PUC 97) stellt Kasse 1000 gegen Lieferanten 600 und Kapital 400: Positionen unter
        // Klasse und Gruppe, Aktiva umlaufend/nicht umlaufend, Summen der Aktiva, Passiva und Passiva mit Eigenkapital
        [Fact]
        public void KolumbianischeBilanzGleichtAktivaGegenPassivaUndEigenkapital()
        {
            var fp = FiBuParameter.GetFibuParameter(u);
            // The parameter object is shared by all tests of the process, so the current chart is
            // kept here and put back in finally; the Colombian reports read PUC 97 from it.
            var skr = fp.SKR;
            fp.SKR = SachKontoRahmen.KolumbienPuc97;
            try
            {
                int periode = Periode(5);
                // Buchen writes a header and one single line per call, so the three postings are
                // one-sided bookings whose totals still balance: 1000 debit against 600 + 400
                // credit.
                Buchen(periode, Kasse(), 1000m, 0m);
                Buchen(periode, Konto("220505", "Proveedores nacionales", 2, "2|Pasivos", "22|Proveedores", "2205|Nacionales"), 0m, 600m);
                Buchen(periode, Konto("310505", "Capital autorizado", 3, "3|Patrimonio", "31|Capital social", "3105|Capital suscrito y pagado"), 0m, 400m);

                // The same period fills every period slot, which is why the prior-year column is
                // expected to repeat the current one further down.
                var bilanz = new AuswertungModul.Bilanz_Kolumbien(false, periode, periode, periode, periode, AuswertungsBereich.Alle, false, true, false);
                var zeilen = bilanz.DS.Tables["Auswertung"].Rows.Cast<DataRow>().ToList();
                // Expected order per side is class, group, position, then rows keyed by class
                // number or 0 for headings and totals: index 3 is the non-current assets heading
                // with 0, index 4 the asset total 1000, index 10 the liabilities total 600 and the
                // last row 600 + 400 = 1000.
                Assert.Equal(new object[] { 1, 11, 1105, 1, 0, 0, 2, 22, 2205, 2, 0, 0, 3, 31, 3105, 0 }, zeilen.Select(z => z["Nummer"]));
                // The credit postings on suppliers and capital show as positive 600 and 400, so
                // each side appears with its own natural sign rather than as debit minus credit.
                Assert.Equal(new object[] { 1000m, 1000m, 1000m, 0m, 1000m, 0m, 600m, 600m, 600m, 0m, 600m, 0m, 400m, 400m, 400m, 1000m },
                    zeilen.Select(z => z["AktJahr"]));
                Assert.Equal(zeilen.Select(z => z["AktJahr"]), zeilen.Select(z => z["VorJahr"]));
                // Only six rows are checked by index for their label; the labels of the other rows
                // are left open.
                Assert.Equal(new[] { "ACTIVOS CORRIENTES", "ACTIVOS NO CORRIENTES", "TOTAL ACTIVOS", "PASIVOS CORRIENTES", "TOTAL PASIVOS", "TOTAL PASIVOS  Y PATRIMONIO" },
                    new[] { 0, 3, 4, 6, 10, 15 }.Select(i => zeilen[i]["Bezeichnung"]));
            }
            finally { fp.SKR = skr; }
        }

        // die direkte Kapitalflussrechnung (PUC 97) beginnt mit der Kasse der Vorperiode, führt die Erlöse der Periode unter
        // ihrer Gruppe und endet mit der Kasse der Periode (die Beträge wie der Bericht sie rechnet: Haben - Soll)
        [Fact]
        public void KolumbianischeKapitalflussrechnungVomAnfangsZumEndbestand()
        {
            var fp = FiBuParameter.GetFibuParameter(u);
            var skr = fp.SKR;
            fp.SKR = SachKontoRahmen.KolumbienPuc97;
            try
            {
                // Two new periods: the earlier one is passed in the prior slots, the later one in
                // the current slots; the Saldo labels checked below match the two year strings
                // passed to the report.
                int vorher = Periode(6), jetzt = Periode(7);
                Buchen(vorher, Kasse(), 700m, 0m);
                Buchen(jetzt, Kasse(), 250m, 0m);
                Buchen(jetzt, Konto("413505", "Ventas", 4, "4|Ingresos", "41|Operacionales", "4135|Comercio"), 0m, 250m);

                var fluss = new AuswertungModul.Kapitalfluss_Kolumbien("2026", "2025", jetzt, jetzt, vorher, vorher, AuswertungsBereich.Alle, true, false, true);
                var zeilen = fluss.DS.Tables["Auswertung"].Rows.Cast<DataRow>().ToList();
                // Konten und Gruppen (Typ 2) mit ihrem Saldo Haben - Soll; Überschriften (Typ 1) mit der Summe der Konten davor
                var konten = zeilen.Where(z => (int)z["Typ"] == 2).ToList();
                // Trace with credit minus debit: opening cash from the earlier period is 0 - 700 =
                // -700; the sale gives 250 - 0 = 250 on group 41 and position 4135; closing cash
                // uses only the current period, 0 - 250 = -250, not the cumulative -950.
                Assert.Equal(new object[] { 1105, 41, 4135, 11, 1105 }, konten.Select(z => z["Nummer"]));
                Assert.Equal(new object[] { -700m, 250m, 250m, -250m, -250m }, konten.Select(z => z["Wert"]));
                Assert.Equal(new object[] { "Saldo 2025", "Saldo 2026", "Saldo 2026", "Saldo 2026", "Saldo 2026" }, konten.Select(z => z["Jahr"]));
                // Eighteen heading rows are produced in all, but only three carry a non-zero value
                // in this data.
                Assert.Equal(18, zeilen.Count(z => (int)z["Typ"] == 1));
                // Amounts are formatted with the invariant culture and no decimals, so the
                // expected strings do not depend on the machine's culture.
                Assert.Equal(new[] { "SALDO EFECTIVO INICIAL - SALDO 2025 -700", "Ingresos por actividades ordinarias, otras ventas 250", "SALDO EFECTIVO AL FINAL -250" },
                    zeilen.Where(z => (int)z["Typ"] == 1 && (decimal)z["Wert"] != 0).Select(z => z["Bezeichnung"] + " " + ((decimal)z["Wert"]).ToString("0", System.Globalization.CultureInfo.InvariantCulture)));
            }
            finally { fp.SKR = skr; }
        }

        // der Quellensteuerschlüssel folgt der Restriktion zu den Steuerregelungen von Lieferant und Kunde (beim Verkauf der
        // Mandant als Lieferant); eine Restriktion ohne Schlüssel verweist auf die FiBu-Einrichtung, ohne Restriktion oder bei
        // Steuerzahlertyp "Sonstige" gibt es keinen. Quellensteuer ist lizenzpflichtig: der Test beginnt hinter der Prüfung
        [Fact]
        public void QuellensteuerschluesselNachDenSteuerregelnVonMandantUndKunde()
        {
            var fp = FiBuParameter.GetFibuParameter(u);
            var skr = fp.SKR;
            // The default VAT-withholding key is kept besides the chart, because the test replaces
            // it with its own key and restores both in finally.
            var vorgabe = fp.QStschlüsselMwSt;
            fp.SKR = SachKontoRahmen.KolumbienPuc98;
            try
            {
                // With PUC 98 the licence check still refuses withholding, so the rest of the test
                // calls the selection method directly instead of going through that check.
                Assert.False(fp.Quellensteuermöglich);
                // Inserts an active VAT-withholding key at 15 % in chart 98 and returns its ID;
                // key 91 is attached to a restriction, key 92 becomes the setup default.
                int Schlüssel(int Nummer) => m.Prüfung.InsertValues_ID("steuerschluessel", new Parameter("Nummer", Nummer), new Parameter("aBezeichnung", "ReteIVA " + Nummer),
                    new Parameter("SKRNummer", 98), new Parameter("bAktiv", true), new Parameter("fpSteuersatz", 15m), new Parameter("eSchluesselart", SchlüsselArt.QuellensteuerMwSt.ID));
                int restriktion = Schlüssel(91), einrichtung = Schlüssel(92);
                fp.QStschlüsselMwSt = new Steuerschlüssel(u, einrichtung);
                // Restriction one pairs a general-regime customer with a large-taxpayer supplier
                // and names key 91; restriction two pairs the simplified regime with the same
                // supplier regime but names no key, which sends the lookup to the setup default.
                new QuellenSteuerschlüsselRestriktion(SchlüsselArt.QuellensteuerMwSt) { SteuerregelungKunde = Steuerregelung.AllgemeineRegelung,
                    SteuerregelungLieferant = Steuerregelung.GroßerSteuerzahler, Qstschlüssel = new Steuerschlüssel(u, restriktion) }.Speichern();
                new QuellenSteuerschlüsselRestriktion(SchlüsselArt.QuellensteuerMwSt) { SteuerregelungKunde = Steuerregelung.VereinfachteRegelung,
                    SteuerregelungLieferant = Steuerregelung.GroßerSteuerzahler }.Speichern();

                // der Mandant ist großer Steuerzahler und juristische Person (Spalten eSteuerregelung, eSteuerzahlerTyp auf 0)
                PersonKonto Kunde(int Nummer, Steuerregelung Regelung, SteuerzahlerTyp Typ)
                {
                    // Creates the customer through the shared helper, then overwrites regime and
                    // taxpayer type by SQL, so the account loaded afterwards carries the values
                    // under test.
                    b.Kunde(Nummer, "Cliente " + Nummer);
                    m.Prüfung.nonquery("UPDATE kunden SET eSteuerregelung=?, eSteuerzahlerTyp=? WHERE Nummer=?",
                        new Parameter("r", Regelung.ID), new Parameter("t", Typ.ID), new Parameter("n", Nummer));
                    return PersonKonto.PersonKontoLaden(Nummer, KontoArt.Kunde);
                }
                // On a sale the client is the supplier and the partner the customer; on a purchase
                // the roles swap, so the same partner can match a restriction on one side and not
                // on the other.
                Steuerschlüssel Wahl(PersonKonto Partner, bool Verkauf) =>
                    QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerMwSt, Partner, null, Verkauf, fp);

                PersonKonto allgemein = Kunde(10201, Steuerregelung.AllgemeineRegelung, SteuerzahlerTyp.JuristischePerson);
                // Sale to a general-regime legal person: the pair (general customer,
                // large-taxpayer supplier) matches restriction one and yields key 91.
                Assert.Equal(restriktion, Wahl(allgemein, true).ID);
                // Purchase from the same partner: the partner is now the supplier on the general
                // regime, and both stored restrictions expect a large-taxpayer supplier, so no key
                // is chosen.
                Assert.Null(Wahl(allgemein, false));
                // The simplified regime matches restriction two, which names no key, so the setup
                // default 92 comes back.
                Assert.Equal(einrichtung, Wahl(Kunde(10202, Steuerregelung.VereinfachteRegelung, SteuerzahlerTyp.NatürlichePerson), true).ID);
                // The general regime alone would match restriction one, but taxpayer type Sonstige
                // yields no key at all.
                Assert.Null(Wahl(Kunde(10203, Steuerregelung.AllgemeineRegelung, SteuerzahlerTyp.Sonstige), true));
            }
            finally
            {
                fp.SKR = skr;
                fp.QStschlüsselMwSt = vorgabe;
            }
        }

        // die direkte Kapitalflussrechnung (PUC 97) führt die Lieferanten der Vorperiode unter ihrer Gruppe 22 des Vorjahres
        // und das eingezahlte Kapital der Periode unter Gruppe 31 bei der Kapitalisierung
        [Fact]
        public void KolumbianischeKapitalflussrechnungFuehrtVorjahrUndKapitalUnterIhrenGruppen()
        {
            var fp = FiBuParameter.GetFibuParameter(u);
            var skr = fp.SKR;
            fp.SKR = SachKontoRahmen.KolumbienPuc97;
            try
            {
                // Earlier period: cash debit 300 against suppliers credit 300; later period: cash
                // debit 400 against capital credit 400.
                int vorher = Periode(8), jetzt = Periode(9);
                Buchen(vorher, Kasse(), 300m, 0m);
                Buchen(vorher, Konto("220505", "Proveedores nacionales", 2, "2|Pasivos", "22|Proveedores", "2205|Nacionales"), 0m, 300m);
                Buchen(jetzt, Kasse(), 400m, 0m);
                Buchen(jetzt, Konto("310505", "Capital autorizado", 3, "3|Patrimonio", "31|Capital social", "3105|Capital suscrito y pagado"), 0m, 400m);

                var fluss = new AuswertungModul.Kapitalfluss_Kolumbien("2026", "2025", jetzt, jetzt, vorher, vorher, AuswertungsBereich.Alle, true, false, true);
                var konten = fluss.DS.Tables["Auswertung"].Rows.Cast<DataRow>().Where(z => (int)z["Typ"] == 2).ToList();
                // Expected order: opening cash 1105, supplier group 22 and position 2205 under the
                // prior-year label, capital group 31 and position 3105 under the current label,
                // then closing cash group 11 and position 1105 at 0 - 400 = -400, again from the
                // current period only.
                Assert.Equal(new object[] { 1105, 22, 2205, 31, 3105, 11, 1105 }, konten.Select(z => z["Nummer"]));
                Assert.Equal(new object[] { -300m, -300m, -300m, 400m, 400m, -400m, -400m }, konten.Select(z => z["Wert"]));
                Assert.Equal(new[] { "Saldo 2025", "Saldo 2025", "Saldo 2025", "Saldo 2026", "Saldo 2026", "Saldo 2026", "Saldo 2026" }, konten.Select(z => z["Jahr"]));
            }
            finally { fp.SKR = skr; }
        }

        // eine Position gegen die Seite ihres Abschnitts mindert ihn: die kumulierte Abschreibung (Haben) unter den Aktiva
        // zieht sich von der Kasse ab, Kasse 1000 und Abschreibung 200 gegen Kapital 800 ergeben Aktiva 800
        [Fact]
        public void KolumbianischeBilanzZiehtDieKumulierteAbschreibungVonDenAktivaAb()
        {
            var fp = FiBuParameter.GetFibuParameter(u);
            var skr = fp.SKR;
            fp.SKR = SachKontoRahmen.KolumbienPuc97;
            try
            {
                int periode = Periode(10);
                Buchen(periode, Kasse(), 1000m, 0m);
                // The depreciation account lies on the asset side (class 1, group 15) but carries
                // a credit balance, so it reduces the assets instead of adding to them.
                Buchen(periode, Konto("159205", "Depreciación acumulada", 1, "1|Activos", "15|Propiedades, planta y equipo", "1592|Depreciación acumulada"), 0m, 200m);
                Buchen(periode, Konto("310505", "Capital autorizado", 3, "3|Patrimonio", "31|Capital social", "3105|Capital suscrito y pagado"), 0m, 800m);

                var bilanz = new AuswertungModul.Bilanz_Kolumbien(false, periode, periode, periode, periode, AuswertungsBereich.Alle, false, true, false);
                var zeilen = bilanz.DS.Tables["Auswertung"].Rows.Cast<DataRow>().ToList();
                // Group 15 and position 1592 each show -200; assets 1000 - 200 = 800 must equal
                // the 800 of capital on the other side.
                Assert.Equal(new object[] { -200m, -200m }, zeilen.Where(z => (int)z["Nummer"] == 15 || (int)z["Nummer"] == 1592).Select(z => z["AktJahr"]));
                Assert.Equal(new object[] { 800m, 800m }, new[] { "TOTAL ACTIVOS", "TOTAL PASIVOS  Y PATRIMONIO" }
                    .Select(t => zeilen.Single(z => (string)z["Bezeichnung"] == t)["AktJahr"]));
            }
            finally { fp.SKR = skr; }
        }

        // die monatliche Quellensteuermeldung einer Buchungsperiode speichert deren Monat als Periode
        [Fact]
        public void MonatlicheQuellensteuermeldungSpeichertDenMonat()
        {
            // A new place row per run; the withholding position row for chart 98 and this place
            // gives the return a form row to fill.
            int ort = m.Prüfung.InsertValues_ID("ort", new Parameter("aOrt", "Cali"), new Parameter("LandID", 0), new Parameter("aPLZ", ""), new Parameter("aVorwahl", ""));
            m.Prüfung.InsertValues("qstpositionen", new Parameter("Jahr", 2026), new Parameter("eSKR", SachKontoRahmen.KolumbienPuc98.ID), new Parameter("OrtID", ort),
                new Parameter("QStZeile", 1), new Parameter("QStSpalte", 1), new Parameter("Kennzahl", 1));
            // eine Periode des April, deren ID nicht zugleich 4 ist
            int id = Periode(4);
            // If the new ID were 4, a stored 4 could come from the ID or from the month; a second
            // insert yields a different ID, so the assertion can only pass when the month is
            // stored.
            if (id == 4) id = Periode(4);
            var periode = new FiBuModul.Buchungsperiode.BuchungPeriode(u, id);

            // No Save is called: the qstmeldung row is expected to exist right after construction,
            // with the period's month in its Periode column.
            var meldung = new PeriodenAbschluss.Quellensteuer.QStMeldung(u, periode, BerichtigungsArtQStGwSt.Erklärung, SachKontoRahmen.KolumbienPuc98, new Stammdaten.Orte.Ort(ort));
            Assert.Equal(4, Convert.ToInt32(m.Prüfung.getScalar("SELECT Periode FROM qstmeldung WHERE QStMeldungID=?", new Parameter("id", meldung.ID))));
        }

        // die Anrechnung der Sondervorauszahlung bleibt, wie sie gesetzt wurde: im Feld, beim Speichern und nach dem Laden
        [Fact]
        public void AnrechnungDerVoranmeldungBehaeltIhrVorzeichen()
        {
            var fp = FiBuParameter.GetFibuParameter(u);
            // A new period 11 built for this test; the return is a plain VAT return without
            // correction.
            var ustva = new UStVoranmeldung(u, new FiBuModul.Buchungsperiode.BuchungPeriode(u, Periode(11)), BerichtigungsArt.KeineBerichtigung, fp,
                UStVoranmeldungSteuerart.Umsatzsteuer, null);
            // The sign is checked at three points (setter, saved row, and a new object loaded by
            // ID), so 50 must never come back as -50.
            ustva.Anrechnung = 50m;
            Assert.Equal(50m, ustva.Anrechnung);
            ustva.Save();
            Assert.Equal(50m, new UStVoranmeldung(u, ustva.ID, fp, null).Anrechnung);
        }
    }
}
