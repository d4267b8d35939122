using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using DatabaseLibrary;
using System.Linq;
using WaWi.Berichtsgenerator;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Issue 11: Berichtsgenerator, GDPdU-Export und die übrigen Jobs der Partner/Logistik hinter der Anmeldung.
    public class PartnerJobTests : IClassFixture<WaWiMandant>
    {
        private readonly WaWiMandant m;

        public PartnerJobTests(WaWiMandant f) => m = f;

        // Job 8: ein Benutzerbericht "Kunden mit Ansprechpartnern" (innere Verknüpfung über ansprechpartner.KundenID,
        // Bedingung Name wie "Mu*") liefert nur die passenden Zeilen; Kunden ohne Ansprechpartner fallen heraus.
        [Fact]
        public void BenutzerberichtMitVerknuepfungLiefertDieErwartetenZeilen()
        {
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (601, 30001, 'Muster GmbH', 1), (602, 30002, 'Ohne AP KG', 1), (603, 30003, 'Mueller OHG', 1);\n" +
                  "INSERT INTO ansprechpartner (KundenID, Nummer, aVName, aName) VALUES (601, 1, 'Erika', 'Muster'), (601, 2, 'Hans', 'Huber'), (603, 1, 'Max', 'Mustermann');\n" +
                  "INSERT INTO tabelle (TabelleID, aTabellenName, aBezeichnung, aAlias) VALUES (1, 'kunden', 'Kunden', 'k'), (2, 'ansprechpartner', 'Ansprechpartner', 'ap');\n" +
                  "INSERT INTO datenbankfelder (DatenbankfeldID, TabelleID, eTyp, aFeld, aBezeichnung) VALUES (1, 1, 1, 'aFirm1', 'Firma'), (2, 2, 1, 'aName', 'Name'), (3, 2, 5, 'KundenID', 'Kunde');\n" +
                  "INSERT INTO benutzerreport (BenutzerReportID, aBezeichnung, ModulID, eZugriffsflag) VALUES (1, 'Kunden mit Ansprechpartnern', 3, 1);\n" +
                  "INSERT INTO tablejoin (TableJoinID, BenutzerReportID, TabelleID, aAlias, eJoinType, JoinTableID, JoinColumnID) VALUES (1, 1, 1, 'k', 0, NULL, NULL), (2, 1, 2, 'ap', 1, 1, 3);\n" +
                  "INSERT INTO filtercondition (BenutzerReportID, TableID, FieldID, eConditionType, aWert1, aAnzeigeWert1, aWert2, aAnzeigeWert2) VALUES (1, 2, 2, 4, 'Mu*', 'Mu*', '', '');");
            User u = m.Anmelden();
            try
            {
                var bericht = new BenutzerReport(1);
                // die Felder, wie die Feldauswahl sie anbietet (datenbankfelder der Tabelle, an den Join gebunden)
                BoundBenutzerlistenFeld Feld(string alias, string name) =>
                    BenutzerlistenFeld.ListBoundFields(bericht.TableJoins[alias]).Cast<BoundBenutzerlistenFeld>().Single(f => f.FriendlyName == name);
                var felder = new List<BoundBenutzerlistenFeld> { Feld("k", "Firma"), Feld("ap", "Name") };
                string sql = new Querygenerator(bericht, felder, new List<string>(), 2, System.Windows.Forms.SortOrder.Ascending).QueryString;
                var zeilen = new List<string>();
                using (var rd = u.Datenbankverbindung.getResultReaderEx(sql))
                    while (rd.Read()) zeilen.Add(rd.GetString("k_Firma") + "|" + rd.GetString("ap_Name"));
                Assert.Equal(new[] { "Muster GmbH|Muster", "Mueller OHG|Mustermann" }, zeilen);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // der GoBD-Export (GDPdUExporter ist intern: sein Formular fehlt im Baum), wie das Formular ihn aufruft
        static string GoBDExport(string pfad, string query) =>
            (string)typeof(GDPdUTyp).Assembly.GetType("WaWi.Berichtsgenerator.GDPdUExporter").GetMethod("GDPdUExport")
                .Invoke(Activator.CreateInstance(typeof(GDPdUTyp).Assembly.GetType("WaWi.Berichtsgenerator.GDPdUExporter")),
                    new object[] { Daten.ProgressDialogNone.Instanz, pfad, query, "id", 0, new GDPdUTyp(GDPdUTyp.BUCHUNGEN), "1.0",
                        "Muster GmbH", "Hauptstr. 1, Berlin", "Prüfung 2026", false, new ZephirDate(new DateTime(2026, 1, 1)), new ZephirDate(new DateTime(2026, 12, 31)) });

        // Job 9: der GoBD-Export der Buchungen schreibt Buchungen.csv (Kopfzeile und eine Zeile je Buchungsvorgang) und die
        // index.xml, die diese Datei nennt; ohne Buchungen im Auswahl-Query entsteht keine Datei ("  ").
        [Fact]
        public void GoBDExportSchreibtIndexXmlMitIhrerCsvDatei()
        {
            // die FiBu ist eingerichtet (die Kontoarten lesen ihre Parameter), wie in Tests.WaWi.VerweisManagerTests
            m.Sql("INSERT IGNORE INTO fibuparameter (FiBuParameterID, eSKR, eKontonummern, bEingerichtet, GeschaeftsJahrID) VALUES (1, 3, 4, 1, 1);\n" +
                  "INSERT IGNORE INTO geschaeftsjahr (JahrID, aBezeichnung, dateBeginn, dateEnde, eJahrTyp) VALUES (1, '2026', '2026-01-01', '2026-12-31', 1);\n" +
                  "INSERT INTO buchungsperiode (PeriodeID, aBezeichnung, Jahr, Monat, Quartal, JahrID) VALUES (1, 'März 2026', 2026, 3, 1, 1);\n" +
                  "INSERT IGNORE INTO waehrung (WaehrungID, aKuerzel, aWaehrung) VALUES (1, 'EUR', 'EUR');\n" +
                  "UPDATE mandant SET WaehrungID=1;\n" +
                  "INSERT INTO steuerschluessel (SteuerschluesselID, Nummer, aBezeichnung, fpSteuersatz) VALUES (1, 3, 'USt 19 %', 19);\n" +
                  "INSERT INTO sachkonto (SachKontoID, Nummer, aBezeichnung) VALUES (1, '1200', 'Bank'), (2, '8400', 'Erlöse 19 %');\n" +
                  "INSERT INTO buchung (BuchungID, Nummer, PeriodeID, WaehrungID, dateBelegdatum, dateAktDatum) VALUES (1, 77, 1, 1, '2026-03-05', '2026-03-06');\n" +
                  "INSERT INTO buchungsvorgang (BuchungVorgangID, BuchungID, Konto, KontoID, GegenKonto, GegenKontoID, fpUmsatzSoll, fpUmsatzHaben, SteuerschluesselID, aBelegNr1, aBuchungsText) " +
                  "VALUES (1, 1, 1200, 1, 8400, 2, 119, 0, 1, 'RE-4711', 'Verkauf Schrauben');");
            string pfad = Path.Combine(Path.GetTempPath(), "gobd_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(pfad);
            User u = m.Anmelden();
            try
            {
                Assert.Equal("  ", GoBDExport(pfad, "SELECT BuchungVorgangID AS id FROM buchungsvorgang WHERE FALSE"));
                Assert.False(File.Exists(pfad + "index.xml"));

                Assert.Equal("", GoBDExport(pfad, "SELECT BuchungVorgangID AS id FROM buchungsvorgang"));
                var index = new XmlDocument { XmlResolver = null };
                index.Load(pfad + "index.xml");
                Assert.Equal(new[] { "Buchungen.csv" }, index.SelectNodes("//Table/URL").Cast<XmlNode>().Select(n => n.InnerText).ToArray());
                Assert.True(File.Exists(pfad + "GoBD-01-08-2002.dtd"));
                string[] csv = File.ReadAllLines(pfad + "Buchungen.csv", Encoding.Default);
                Assert.Equal(2, csv.Length);
                Assert.Contains("Verkauf Schrauben", csv[1]);
                Assert.Contains("RE-4711", csv[1]);
                Assert.Contains("119,00", csv[1]);
            }
            finally
            {
                u.LogoutEx(true);
                Directory.Delete(pfad, true);
            }
        }
    }
}
