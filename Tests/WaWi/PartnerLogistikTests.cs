/*
 * Runs end-to-end checks of reporting, export, partner, commission and logistics workflows against
 * one shared WaWiMandant fixture. Each test seeds its rows with m.Sql, logs in with m.Anmelden,
 * drives the business objects, and asserts on returned objects, written files or database rows
 * read back through the user's connection or m.Prüfung. Logout always happens in a finally block,
 * as do deleting temp files and clearing cached static setup objects. Several tests reset
 * non-public static "einrichtung" fields by reflection before and after use, so that no cached
 * setup object carries over from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using DatabaseLibrary;
using System.Linq;
using System.Reflection;
using FiBuModul.FiBuEinrichtung;
using Logistik.Intrastat;
using WaWi.Belege.Interfaces;
using WaWi.Berichtsgenerator;
using WaWi.Pakete;
using WaWi.DatensatzKopieren;
using WaWi.Geschäftspartner;
using WaWi.Geschäftspartner.Ansprechpartner;
using WaWi.Geschäftspartner.Kundenbewertung;
using WaWi.Geschäftspartner.MarketingModul;
using WaWi.Geschäftspartner.ProvisionsgruppenModul;
using WaWi.ImportExport;
using WaWi.ImportExport.Kardex;
using WaWi.MehrwertsteuerUmstellung;
using WaWi.Rechnungsbücher;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using Xunit;

namespace Tests.WaWi
{
    // Berichtsgenerator, GDPdU-Export und die übrigen Abläufe der Partner/Logistik hinter der Anmeldung.
    public class PartnerLogistikTests : IClassFixture<WaWiMandant>
    {
        /// <summary>
        /// The fixture instance xUnit shares across every test of this class, so all tests here run
        /// against the same database; each test uses its own ID range (601…, 701…, 1101…) to keep
        /// seeded rows apart.
        /// </summary>
        private readonly WaWiMandant m;

        /// <summary>
        /// xUnit passes in the single WaWiMandant created for the class; the constructor only
        /// stores it.
        /// </summary>
        public PartnerLogistikTests(WaWiMandant f)
        {
            m = f;
        }

        // ein Benutzerbericht "Kunden mit Ansprechpartnern" (innere Verknüpfung über ansprechpartner.KundenID,
        // Bedingung Name wie "Mu*") liefert nur die passenden Zeilen; Kunden ohne Ansprechpartner fallen heraus.
        [Fact]
        public void BenutzerberichtMitVerknuepfungLiefertDieErwartetenZeilen()
        {
            // Customer 602 has no contact person, and customer 601's second contact has a surname
            // not matching "Mu*". Only two rows can survive both the inner join and the filter.
            // The tablejoin rows link alias "ap" to join 1 ("k") through ansprechpartner.KundenID,
            // and the filter's TableID 2 points at the "ap" join.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (601, 30001, 'Muster GmbH', 1), (602, 30002, 'Ohne AP KG', 1), (603, 30003, 'Mueller OHG', 1);\n" +
                  "INSERT INTO ansprechpartner (KundenID, Nummer, aVName, aName) VALUES (601, 1, 'Erika', 'Muster'), (601, 2, 'Hans', 'Huber'), (603, 1, 'Max', 'Mustermann');\n" +
                  // Tabellen und Felder aus dem Katalog des Berichtsgenerators (024_Berichtsgenerator.sql)
                  "SET @k = (SELECT TabelleID FROM tabelle WHERE aTabellenName='kunden'), @ap = (SELECT TabelleID FROM tabelle WHERE aTabellenName='ansprechpartner');\n" +
                  "SET @name = (SELECT DatenbankfeldID FROM datenbankfelder WHERE TabelleID=@ap AND aFeld='aName'), @kunde = (SELECT DatenbankfeldID FROM datenbankfelder WHERE TabelleID=@ap AND aFeld='KundenID');\n" +
                  "INSERT INTO benutzerreport (BenutzerReportID, aBezeichnung, ModulID, eZugriffsflag) VALUES (1, 'Kunden mit Ansprechpartnern', 3, 1);\n" +
                  "INSERT INTO tablejoin (TableJoinID, BenutzerReportID, TabelleID, aAlias, eJoinType, JoinTableID, JoinColumnID) VALUES (1, 1, @k, 'k', 0, NULL, NULL), (2, 1, @ap, 'ap', 1, 1, @kunde);\n" +
                  "INSERT INTO filtercondition (BenutzerReportID, TableID, FieldID, eConditionType, aWert1, aAnzeigeWert1, aWert2, aAnzeigeWert2) VALUES (1, 2, @name, 4, 'Mu*', 'Mu*', '', '');");
            // Report objects and the query generator read the catalog through the logged-in
            // session, so login must come after the seed and before BenutzerReport is built.
            User u = m.Anmelden();
            try
            {
                // Loads report 1 with its joins and filter from the rows inserted above; the
                // TableJoins dictionary is keyed by the aliases "k" and "ap".
                var bericht = new BenutzerReport(1);
                // die Felder, wie die Feldauswahl sie anbietet (datenbankfelder der Tabelle, an den Join gebunden)
                BoundBenutzerlistenFeld Feld(string alias, string name) =>
                    BenutzerlistenFeld.ListBoundFields(bericht.TableJoins[alias]).Cast<BoundBenutzerlistenFeld>().Single(f => f.FriendlyName == name);
                // Feld picks the bound field by FriendlyName with Single, so a field missing from
                // the join, or listed twice, fails the test here rather than yielding a wrong
                // query.
                var felder = new List<BoundBenutzerlistenFeld> { Feld("k", "aFirm1"), Feld("ap", "aName") };
                // The generated SQL names each output column alias_field (k_aFirm1, ap_aName),
                // which the reader below relies on. The expected order matches sort key 2 (aName)
                // ascending; sorting by company name would put the Mueller row first.
                string sql = new Querygenerator(bericht, felder, new List<string>(), 2, System.Windows.Forms.SortOrder.Ascending).QueryString;
                var zeilen = new List<string>();
                // getResultReaderEx returns a disposable reader, and the using block closes it
                // before the assertion.
                using (var rd = u.Datenbankverbindung.getResultReaderEx(sql))
                    while (rd.Read()) zeilen.Add(rd.GetString("k_aFirm1") + "|" + rd.GetString("ap_aName"));
                // The join drops customer 602 and the filter drops the non-matching contact of
                // 601, leaving exactly two rows in aName order.
                Assert.Equal(new[] { "Muster GmbH|Muster", "Mueller OHG|Mustermann" }, zeilen);
            }
            finally
            {
                // LogoutEx(true) in finally releases the session even when an assertion throws, so
                // the shared fixture is left logged out for the next test.
                u.LogoutEx(true);
            }
        }

        // der GoBD-Export (GDPdUExporter ist intern: sein Formular fehlt im Baum), wie das Formular ihn aufruft
        static string GoBDExport(string pfad, string query) =>
            (string)typeof(GDPdUTyp).Assembly.GetType("WaWi.Berichtsgenerator.GDPdUExporter").GetMethod("GDPdUExport")
                .Invoke(Activator.CreateInstance(typeof(GDPdUTyp).Assembly.GetType("WaWi.Berichtsgenerator.GDPdUExporter")),
                    new object[] { Daten.ProgressDialogNone.Instanz, pfad, query, "id", 0, new GDPdUTyp(GDPdUTyp.BUCHUNGEN), "1.0",
                        "Muster GmbH", "Hauptstr. 1, Berlin", "Prüfung 2026", false, new ZephirDate(new DateTime(2026, 1, 1)), new ZephirDate(new DateTime(2026, 12, 31)) });

        // der GoBD-Export der Buchungen schreibt Buchungen.csv (Kopfzeile und eine Zeile je Buchungsvorgang) und die
        // index.xml, die diese Datei nennt; ohne Buchungen im Auswahl-Query entsteht keine Datei ("  ").
        [Fact]
        public void GoBDExportSchreibtIndexXmlMitIhrerCsvDatei()
        {
            // Seeds one booking with one posting line in a separate period and account range. Its
            // debit amount 119 and its text and document number are what the CSV line is later
            // searched for.
            m.Sql("INSERT INTO buchungsperiode (PeriodeID, aBezeichnung, Jahr, Monat, Quartal, JahrID) VALUES (101, 'März 2026', 2026, 3, 1, 1);\n" +
                  "INSERT INTO sachkonto (SachKontoID, Nummer, aBezeichnung) VALUES (101, '1200', 'Bank'), (102, '8400', 'Erlöse 19 %');\n" +
                  "INSERT INTO buchung (BuchungID, Nummer, PeriodeID, WaehrungID, dateBelegdatum, dateAktDatum) VALUES (1, 77, 101, 1, '2026-03-05', '2026-03-06');\n" +
                  "INSERT INTO buchungsvorgang (BuchungVorgangID, BuchungID, Konto, KontoID, GegenKonto, GegenKontoID, fpUmsatzSoll, fpUmsatzHaben, SteuerschluesselID, aBelegNr1, aBuchungsText) " +
                  "VALUES (1, 1, 1200, 101, 8400, 102, 119, 0, 2, 'RE-4711', 'Verkauf Schrauben');");
            // The directory path ends with a separator because the assertions build file paths by
            // plain concatenation (pfad + "index.xml").
            string pfad = Path.Combine(Path.GetTempPath(), "gobd_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(pfad);
            User u = m.Anmelden();
            try
            {
                // GoBDExport reaches the exporter by reflection and passes its thirteen arguments
                // positionally, so their order must match the method's signature. The query
                // aliases its key as id to match the "id" argument. With WHERE FALSE no rows are
                // selected, the call returns two spaces and no index.xml is written.
                Assert.Equal("  ", GoBDExport(pfad, "SELECT BuchungVorgangID AS id FROM buchungsvorgang WHERE FALSE"));
                Assert.False(File.Exists(pfad + "index.xml"));

                // With the one posting selected the return value is empty, which the test treats
                // as success.
                Assert.Equal("", GoBDExport(pfad, "SELECT BuchungVorgangID AS id FROM buchungsvorgang"));
                // XmlResolver is null so loading index.xml does not try to fetch the DTD it
                // references; only the element content is checked.
                var index = new XmlDocument { XmlResolver = null };
                index.Load(pfad + "index.xml");
                // Only one table entry is expected, so exporting postings writes exactly
                // Buchungen.csv and no further table files.
                Assert.Equal(new[] { "Buchungen.csv" }, index.SelectNodes("//Table/URL").Cast<XmlNode>().Select(n => n.InnerText).ToArray());
                // The DTD file is written beside index.xml in the same directory.
                Assert.True(File.Exists(pfad + "GoBD-01-08-2002.dtd"));
                // The CSV is read with Encoding.Default; two lines mean one header line plus one
                // line for the single posting.
                string[] csv = File.ReadAllLines(pfad + "Buchungen.csv", Encoding.Default);
                Assert.Equal(2, csv.Length);
                Assert.Contains("Verkauf Schrauben", csv[1]);
                Assert.Contains("RE-4711", csv[1]);
                // The amount 119 appears with a comma decimal separator and two decimals.
                Assert.Contains("119,00", csv[1]);
            }
            finally
            {
                u.LogoutEx(true);
                Directory.Delete(pfad, true);
            }
        }

        // die Lieferantenbewertung über Bestellungen (ausgelieferte Merkmale und Intervalle) zählt je Bestellposition ihre
        // Folgepositionen nach Werktreue (ohne Retoure 100 Punkte, mit 0) und Mengentreue (vollständig 100) und ordnet die Summe
        // der Durchschnitte einem Intervall zu; ohne Fälligkeit zählt die Termintreue nichts. Folgebelege zählen nur als
        // Auftrag, Projekt oder Rechnung: die Position mit Wareneingang als Folgebeleg fällt heraus. Das Intervall wird die ABC-Klasse
        // des Lieferanten.
        [Fact]
        public void LieferantenbewertungZaehltWerktreueNachFolgebelegen()
        {
            // Order 71 has three lines (711, 712, 713), each with one follow-up position on its
            // own document: 72, 73 (project, 2 returned) and 74. The document types decide which
            // follow-ups count. Every line gets a due date in datehistory.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (701, 70001, 'Schrauben AG', 2);\n" +
                  "INSERT INTO einkaufbeleg (BelegID, BelegTyp, BelegNummer, GeschaeftspartnerID, Kundennummer, aLieferantenBez, dateAusgang) VALUES " +
                  "(71, -1073741822, 5001, 701, 70001, 'Schrauben AG', '2026-03-01'), (72, 536870917, 9001, 701, 70001, '', '2026-03-10'), " +
                  $"(73, {(int)ProjektbelegTyp.Projekt}, 9002, 701, 70001, '', '2026-03-11'), (74, 1073741827, 9003, 701, 70001, '', '2026-03-12');\n" +
                  "INSERT INTO bestellungartikelpositionen (BestellungArtikelPositionenID, BestellungID, aArtikelNummer, ePositionsTyp, fpMenge) VALUES " +
                  "(711, 71, 'A-1', 10, 10), (712, 71, 'A-2', 10, 5), (713, 71, 'A-3', 10, 4);\n" +
                  "INSERT INTO einkaufartikelpositionen (EinkaufArtikelPositionenID, BelegID, BestellungArtikelPositionenID, fpMenge, fpRetouremenge) VALUES " +
                  "(1, 72, 711, 10, 0), (2, 73, 712, 5, 2), (3, 74, 713, 4, 0);\n" +
                  "INSERT INTO datehistory (dateZeit, datefaellig, PositionsID) VALUES ('2026-03-01', '2026-03-09', 711), ('2026-03-01', '2026-03-09', 712), ('2026-03-01', '2026-03-09', 713);");
            User u = m.Anmelden();
            try
            {
                // A default Kundenbewertung is not filtered by partner, so it sees every order in
                // the shared database; the retour test below deletes its own rows for this reason.
                var bewertung = new Kundenbewertung();
                bewertung.AnalyseDurchführen();
                // Assert.Single requires that only supplier 701 has evaluable orders at this
                // point.
                var ergebnis = Assert.Single(bewertung.Ergebnisliste);
                Assert.Equal(701, ergebnis.KundenID);
                // Work-quality buckets: one follow-up without return (100 points), one with return
                // (0 points), none in the third bucket. The third order line is not counted
                // because its follow-up document type is excluded.
                Assert.Equal(new[] { 1m, 1m, 0m }, ergebnis.Merkmalliste[0].Ausprägungen.Select(a => (decimal)a.AnalyseAnzahl).ToArray());
                // Both counted lines fall into the first bucket of this characteristic; the other
                // three stay empty.
                Assert.Equal(new[] { 2m, 0m, 0m, 0m }, ergebnis.Merkmalliste[2].Ausprägungen.Select(a => (decimal)a.AnalyseAnzahl).ToArray());
                // Worked total: work quality averages (100 + 0) / 2 = 50, quantity accuracy is 100
                // because both counted lines were delivered in full (10 of 10, 5 of 5), and
                // on-time delivery adds 0. That gives 150, which lands in interval "B".
                Assert.Equal(150m, ergebnis.AnalyseGesamtPunktzahl);
                Assert.Equal("B", ergebnis.AnalyseIntervall.Bezeichnung);
                // ÜbernehmenKunden writes each result's interval label to kunden.aABC; the next
                // line checks the stored value.
                bewertung.ÜbernehmenKunden();
                Assert.Equal("B", u.Datenbankverbindung.gettext("SELECT aABC FROM kunden WHERE KundenID=701"));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein neuer Kunde (nach der Vorlage KundenID 1) mit Ansprechpartner, Kreditlimit und SEPA-Mandat wird
        // gespeichert und vollständig wieder geladen; das Kreditlimit trägt einen Auftrag bis zu seiner Höhe.
        [Fact]
        public void KundeMitAnsprechpartnerKreditlimitUndSepaMandat()
        {
            User u = m.Anmelden();
            try
            {
                // Company name is set before QueryEditmode. Credit limit, contact person and
                // mandate are set after it, while the customer is in edit mode.
                var kunde = new Kunde { FirmBez1 = "Neukunde GmbH" };
                // Edit mode must be entered before the dependent objects are attached, so Save has
                // an open edit to store.
                kunde.QueryEditmode();
                kunde.Bonitaet.Kreditlimit = 5000;
                // The contact person is built against the unsaved customer and saved before
                // kunde.Save; the reload below finds it under the customer's ID.
                var ap = new Ansprechpartner(kunde) { Vorname = "Erika", Nachname = "Neumann", AnredeID = 2, TitelID = 1 };
                ap.Save();
                // datenbankoperation = Einfügen marks the mandate as a new row, so the customer's
                // Save inserts it instead of updating.
                kunde.Sepamandat = new SepaMandate(kunde, u) { DatumUnterschrift = new ZephirDate(new DateTime(2026, 2, 1)), Bemerkungen = "Basislastschrift", datenbankoperation = SepaMandate.Datenbankoperation.Einfügen };
                kunde.Save();
                kunde.LeaveEditmode();

                // Reloading through a new Kunde by ID proves every value came back from the
                // database, not from the in-memory object; a non-zero Nummer shows a number was
                // assigned on save.
                var geladen = new Kunde(kunde.ID);
                Assert.Equal("Neukunde GmbH", geladen.FirmBez1);
                Assert.NotEqual(0, geladen.Nummer);
                Assert.Equal(5000m, geladen.Bonitaet.Kreditlimit);
                Assert.Equal("Neumann", Assert.Single(geladen.Ansprechpartner.Cast<Ansprechpartner>()).Nachname);
                Assert.Equal("Basislastschrift", geladen.Sepamandat.Bemerkungen);
                Assert.Equal(new DateTime(2026, 2, 1), geladen.Sepamandat.DatumUnterschrift.Datum);
                // The limit is inclusive: an order of exactly 5000 is covered, one cent more is
                // refused.
                Assert.True(geladen.KreditAusreichend(5000));
                Assert.False(geladen.KreditAusreichend(5000.01m));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Provisionsberechnung eines Vertreters für die aktuelle Periode: 5 % Umsatzprovision auf die offenen
        // Belege seiner Kondition (nach Anteil: 1000 + 50 % von 500) und auf seine Direktzuweisungen (200); verbuchte
        // Belege zählen nicht. Ergebnis je Basis und gesamt am Vertreter.
        [Fact]
        public void ProvisionEinesVertretersFuerDiePeriode()
        {
            // Provision group 801 has one entry with basis 0 at 5 %. Period 1 is made the current
            // calculation period in the first WaWi setup row.
            m.Sql("INSERT INTO provisionsgruppen (ProvisionsgruppenID, Nummer, aBezeichnung) VALUES (801, 801, 'Umsatz 5 %');\n" +
                  "INSERT INTO provisionsgruppeneintrag (ProvisionsgruppenID, eProvisionBasis, fpProvisionSatz) VALUES (801, 0, 5);\n" +
                  "INSERT INTO vertreterprovisionberechnungperiode (ProvisionberechnungperiodeID, aBezeichnung, monatAnfang, monatEnde, jahrAnfang, jahrEnde) VALUES (1, 'März 2026', 3, 3, 2026, 2026);\n" +
                  "UPDATE wawieinrichtung SET AktPeriodeID=1 WHERE WaWiEinrichtungID=1;");
            // Reflection handle on the cached static setup object, used here and in finally so the
            // period change above is read fresh and not kept for later tests.
            var einrichtung = typeof(global::WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung).GetField("einrichtung", BindingFlags.NonPublic | BindingFlags.Static);
            einrichtung.SetValue(null, null); // die Einrichtung eines anderen Mandanten nicht weiterverwenden
            User u = m.Anmelden();
            try
            {
                // Direkt_ProvGrID ties the representative's direct assignments to group 801; the
                // condition below ties condition-based documents to the same group.
                var vertreter = new Vertreter(u) { Name = "Hans Vertreter", Direkt_ProvGrID = 801 };
                vertreter.Save();
                var kondition = new VertreterKonditionen(vertreter) { KonditionenTyp = KonditionenTyp.Kunde, VerknüpfungsTyp = KonditionenVerknüpfungsTyp.Und, ProvisionsgruppenID = 801 };
                kondition.Save();
                // Documents 1 and 2 are open and share the condition (100 % and 50 % share).
                // Document 3 is already booked (bVerbucht 1) and must be ignored. Document 4 has
                // no condition and is a direct assignment.
                m.Sql("INSERT INTO vertreterbelege (VertreterID, VertreterKonditionID, eHerkunft, Belegnummer, fpUmsatz, Anteil, bVerbucht) VALUES " +
                      $"({vertreter.ID}, {kondition.ID}, 1, 1, 1000, 100, 0), ({vertreter.ID}, {kondition.ID}, 1, 2, 500, 50, 0), ({vertreter.ID}, {kondition.ID}, 1, 3, 9000, 100, 1), " +
                      $"({vertreter.ID}, NULL, 0, 4, 200, 100, 0);");

                // The constructor alone runs the calculation and stores its results; the object
                // itself is not used again.
                new Provisionsberechnung(vertreter, u);

                var geladen = new Vertreter(u, vertreter.ID);
                // Worked numbers: the condition base is 1000 × 100 % + 500 × 50 % = 1250, giving
                // 62.50 at 5 %. The direct 200 gives 10. Together that is 72.50; the booked 9000
                // adds nothing.
                Assert.Equal(72.50m, geladen.ProvisionAufUmsatz);
                Assert.Equal(72.50m, geladen.Gesamtprovision);
                var provisionen = geladen.Vertreterprovisionen.Cast<VertreterProvision>().Where(p => p.Provision != 0).OrderBy(p => p.Provision).ToArray();
                // Zero lines are dropped, and the rest are sorted by amount, so the direct line
                // (10) comes before the condition line (62.50).
                Assert.Equal(new[] { 10m, 62.50m }, provisionen.Select(p => p.Provision).ToArray());
                // Umsroh carries each line's base turnover in the same order: 200 for the direct
                // line, 1250 for the condition line.
                Assert.Equal(new[] { 200m, 1250m }, provisionen.Select(p => p.Umsroh).ToArray());
            }
            finally
            {
                einrichtung.SetValue(null, null);
                u.LogoutEx(true);
            }
        }

        // ein Marketing-Kontakt (Telefonat) mit einem Kunden wird gespeichert und unter den Kontakten des Kunden im
        // Zeitraum mit Art, Betreff, Uhrzeit und Dauer wieder geladen; eine unbekannte Kontaktart speichert er nicht.
        [Fact]
        public void KontaktMitKundeGespeichertUndImZeitraumGefunden()
        {
            // Customer 901 is the participant; the search below loads it as a business partner by
            // this ID.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (901, 90001, 'Kontakt GmbH', 1);");
            User u = m.Anmelden();
            try
            {
                var kontakt = new Kontakt(u)
                {
                    TeilnehmerTyp = TeilnehmerTyp.KundeInteressent, TeilnehmerID = 901, Firma = "Kontakt GmbH", Kontaktart = "Telefonat",
                    Betreff = "Angebot besprochen", Date = new ZephirDate(new DateTime(2026, 5, 4)), Uhrzeit = "14:30", Dauer = "00:20"
                };
                kontakt.Save();

                // A Kontaktart with no catalog entry makes Save throw
                // ZephirRecordNotFoundException, so no row is written for it.
                var fremd = new Kontakt(u) { Kontaktart = "Brieftaube", Betreff = "x" };
                Assert.Throws<ZephirRecordNotFoundException>(() => fremd.Save());

                // Search window May 1 to May 31, which contains the contact's day, so exactly the
                // one saved contact is returned.
                var gefunden = Kontakt.GeschäftspartnerKontakte(Geschäftspartner.GeschäftspartnerLaden(901), new ZephirDate(new DateTime(2026, 5, 1)), new ZephirDate(new DateTime(2026, 5, 31)));
                var k = Assert.Single(gefunden);
                Assert.Equal(kontakt.ID, k.ID);
                Assert.Equal("Telefonat", k.Kontaktart);
                Assert.Equal("Angebot besprochen", k.Betreff);
                Assert.Equal("00:20", k.Dauer);
                // Uhrzeit comes back as a string that may carry a date part, so only its time of
                // day is compared.
                Assert.Equal(new TimeSpan(14, 30, 0), DateTime.Parse(k.Uhrzeit).TimeOfDay);
                // A window starting after the contact with a null end finds nothing, so a null end
                // does not widen the search backwards.
                Assert.Empty(Kontakt.GeschäftspartnerKontakte(Geschäftspartner.GeschäftspartnerLaden(901), new ZephirDate(new DateTime(2026, 6, 1)), null));

                // Löschen: der Kontakt ist fort, sein Brief bleibt, vom Kontakt gelöst
                m.Sql("INSERT INTO briefdokumente (ID, KontaktID, bKontakte) VALUES (9011, " + kontakt.ID + ", 1);");
                // The letter row inserted just before points at the contact with bKontakte 1;
                // Delete must detach it rather than delete it.
                kontakt.Delete();
                Assert.True(kontakt.Deleted);
                Assert.Empty(Kontakt.GeschäftspartnerKontakte(Geschäftspartner.GeschäftspartnerLaden(901), new ZephirDate(new DateTime(2026, 5, 1)), null));
                // IFNULL turns the cleared KontaktID into 0, so "0/0" means the link was nulled
                // and bKontakte reset while the row itself remains.
                Assert.Equal("0/0", Convert.ToString(m.Prüfung.getScalar("SELECT CONCAT(IFNULL(KontaktID, 0), '/', bKontakte) FROM briefdokumente WHERE ID=9011")));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Regeln der Verbuchung der Rechnungsbücher: in einer gespeicherten Auswertungsperiode (März bis April)
        // sind nur die noch nicht gebuchten Ausgangsrechnungen dieses Zeitraums zu buchen; ohne solche Belege oder mit einer
        // falschen Periode bricht das Verbuchen ab.
        [Fact]
        public void RechnungsbuchZuVerbuchenNurUngebuchteRechnungenDerPeriode()
        {
            // Of the outgoing invoices, 1111 is unbooked inside March–April. 1112 is inside but
            // already booked, and 1113 is one day past the end. 1114 has a different BelegTyp
            // value and belongs to another book.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (1101, 110001, 'Buch KG', 1);\n" +
                  "INSERT INTO einkaufbeleg (BelegID, BelegTyp, BelegNummer, GeschaeftspartnerID, dateAusgang, bGebucht) VALUES " +
                  "(1111, 536870917, 1, 1101, '2025-03-10', 0), (1112, 536870917, 2, 1101, '2025-04-30 18:00', 1), (1113, 536870917, 3, 1101, '2025-05-01', 0), " +
                  "(1114, -2147483646, 4, 1101, '2025-03-11', 0);");
            User u = m.Anmelden();
            try
            {
                // The period must be saved before WaWiVerbuchung receives it; it is reloaded by ID
                // so the stored values are the ones used.
                var periode = new WaWiAuswertungsPeriode(u) { MonatAnfang = 3, JahrAnfang = 2025, MonatEnde = 4, JahrEnde = 2025 };
                periode.Save();
                // The third constructor argument is passed as null in every use here.
                var verbuchung = new WaWiVerbuchung(u, new WaWiAuswertungsPeriode(u, periode.ID), null);
                // 1111 is still unbooked, so not everything in the outgoing book is booked.
                Assert.False(verbuchung.AlleVerbucht(VerbuchungsTyp.REAusgang));
                // The trailing true restricts the search to unbooked documents, which leaves only
                // 1111 of the seeded rows.
                string sql = WaWiVerbuchung.VerbuchungsBelegeSuchen(VerbuchungsTyp.REAusgang, new ZephirDate(new DateTime(2025, 3, 1)), new ZephirDate(new DateTime(2025, 4, 30)), true);
                // The generated statement is wrapped as a derived table, so only its belegID
                // column is read.
                Assert.Equal(new[] { "1111" }, u.Datenbankverbindung.getSingleColumn("SELECT belegID FROM (" + sql + ") x").Cast<object>().Select(o => o.ToString()).ToArray());

                // No incoming invoices exist in the period, so the incoming book counts as fully
                // booked.
                Assert.True(verbuchung.AlleVerbucht(VerbuchungsTyp.REEingang));
                // With nothing to book, AlleVerbuchen throws instead of returning quietly.
                Assert.Throws<ApplicationException>(() => verbuchung.AlleVerbuchen(VerbuchungsTyp.REEingang));
                // Start month 5 after end month 4 of the same year is an invalid range; the error
                // message names the period.
                var falsch = new WaWiVerbuchung(u, new WaWiAuswertungsPeriode(u) { MonatAnfang = 5, JahrAnfang = 2025, MonatEnde = 4, JahrEnde = 2025 }, null);
                Assert.Contains("Periode", Assert.Throws<ApplicationException>(() => falsch.AlleVerbuchen(VerbuchungsTyp.REAusgang)).Message);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Mehrwertsteuerumstellung (16 % -> 19 %, SKR der FiBu) stellt Artikel und Kunden mit den alten
        // Steuerschlüsseln auf die neuen um und setzt die Erlös- und Kostenkonten der Artikel auf die neuen Konten; ein fehlendes
        // altes Konto hält sie vorher an, ohne Schlüssel nimmt sie keinen alten an.
        [Fact]
        public void MehrwertsteuerumstellungStelltArtikelUndKundenUm()
        {
            // die neuen Schlüssel und Konten (19 %) sind die ausgelieferten: Steuerschlüssel 19 und 519 (IDs 2, 3), Konten 8400 und 3400
            m.Sql("INSERT INTO steuerschluessel (SteuerschluesselID, Nummer, SKRNummer, aBezeichnung, fpSteuersatz) VALUES (1201, 5, 3, 'USt 16 %', 16), (1203, 7, 3, 'VSt 16 %', 16);\n" +
                  "INSERT INTO sachkonto (SachKontoID, Nummer, SKRNummer, aBezeichnung) VALUES (1211, '8300', 3, 'Erlöse 16 %'), (1213, '3300', 3, 'Wareneingang 16 %');\n" +
                  "INSERT INTO basisartikel (BasisArtikelID, StSchlVkID, StSchlEkID, erloeskontoID, kostenkontoID) VALUES (1221, 1201, 1203, 1211, 1213), (1222, 2, 3, 8400, 3400);\n" +
                  "INSERT INTO kunden (KundenID, Nummer, eTyp, StSchlID) VALUES (1231, 123001, 1, 1201), (1232, 123002, 2, 1203);");
            User u = m.Anmelden();
            try
            {
                // false is the first constructor argument; the FiBu parameters supply the chart of
                // accounts, from which the new rate of 19 % is read.
                var umstellung = new Mehrwertsteuerumstellung(false, FiBuParameter.GetFibuParameter(u));
                Assert.Equal(19m, umstellung.NeuerSteuersatz);
                // Key number 0 is rejected by the setter itself, before any data is touched.
                Assert.Throws<InvalidOperationException>(() => umstellung.StSchlVerkaufAltNr = 0);
                umstellung.StSchlVerkaufAltNr = 5;
                umstellung.StSchlEinkaufAltNr = 7;
                // Account 8301 does not exist in the chart, so DatenÜbernehmen below fails up
                // front and changes nothing.
                umstellung.ErlöseAlt = 8301;
                umstellung.KostenAlt = 3300;
                // The failed attempt must leave all data untouched; only after correcting
                // ErlöseAlt to 8300 does DatenÜbernehmen succeed.
                Assert.Throws<ApplicationException>(() => umstellung.DatenÜbernehmen());
                umstellung.ErlöseAlt = 8300;
                umstellung.DatenÜbernehmen();
                // The first flag is true and the second false; with these values both the article
                // master data and the customers are switched, as the two assertions below show.
                umstellung.ÜbernehmenInArtikelstammUndKunden(true, false);

                var artikel = u.Datenbankverbindung.getSingleRow_Raw("SELECT StSchlVkID, StSchlEkID, erloeskontoID, kostenkontoID FROM basisartikel WHERE BasisArtikelID=1221");
                // Article 1221 moves from 1201/1203/1211/1213 to the new keys 2 and 3 and to
                // accounts 8400 and 3400. The raw row values are converted to int for comparison.
                Assert.Equal(new[] { 2, 3, 8400, 3400 }, artikel.Cast<object>().Select(Convert.ToInt32).ToArray());
                // Each customer moves from the old key it held to the matching new one: 1201
                // becomes 2, and 1203 becomes 3.
                Assert.Equal(new[] { "2", "3" }, u.Datenbankverbindung.getSingleColumn("SELECT StSchlID FROM kunden WHERE KundenID IN (1231, 1232) ORDER BY KundenID").Cast<object>().Select(o => o.ToString()).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // die Intrastat-Meldung für März mit ihren gespeicherten Positionen wird als INSTAT/XML-Datei (iso-8859-1)
        // geschrieben: Wareneingänge unter flowCode A, Rechnungen und Lieferscheine unter D, die Kennung aus der Steuernummer
        // des Mandanten; abgeschlossen markiert sie ihre Wareneingangspositionen als gemeldet.
        [Fact]
        public void IntrastatMeldungAlsInstatXmlDatei()
        {
            // The sender ID in the XML is built from this tax number.
            m.Sql("UPDATE mandant SET aSteuerNr='123/456/78901';");
            // GetTempFileName creates the file, which is overwritten below and deleted in finally.
            string datei = Path.GetTempFileName();
            User u = m.Anmelden();
            try
            {
                var meldung = new Intrastat("Meldung März", new ZephirDate(new DateTime(2026, 3, 1)), new ZephirDate(new DateTime(2026, 3, 31))) { Bemerkungen = "Meldung März" };
                meldung.Save();
                meldung.LeaveEditmode();
                m.Sql("INSERT INTO einkaufartikelpositionen (EinkaufArtikelPositionenID, BelegID, fpMenge) VALUES (1311, 0, 500);\n" +
                      "INSERT INTO intrastatmeldungspositionen (IntraMeldungsID, aWarenNummer, aWarenBezeichnung, VersendungsBestimmungsLandID, UrsprungsLandID, GeschaeftsArtID, Eigenmasse, Menge, RechnungsBetrag, BelegTyp, EinkaufArtikelPositionenID) VALUES " +
                      $"({meldung.ID}, '73181595', 'Schrauben', 17, 17, 1, 12, 500, 250, 1073741827, 1311), ({meldung.ID}, '73181691', 'Muttern', 17, 1, 1, 3, 200, 80, 536870917, 0);");

                // Loaded by ID with an empty position list and both directions enabled, so the
                // positions read next are the ones stored in the database.
                var geladen = new Intrastat(meldung.ID) { MeldungPositionsListe = new List<IntraMeldPos>(), EnthältEingänge = true, EnthältVersendungen = true };
                // Two rows were stored for this report, one arrival and one dispatch, and both
                // come back with false.
                Assert.Equal(2, geladen.GetSavedPositions(false).Count);
                // The XML is written as ISO-8859-1 so the file's bytes match its declared encoding
                // when XmlDocument loads it.
                File.WriteAllText(datei, new IntraXML(geladen, "XGTEST0001", true).xml, Encoding.GetEncoding("iso-8859-1"));

                var doc = new XmlDocument();
                doc.Load(datei);
                Assert.Equal("73181595", doc.SelectSingleNode("//Declaration[flowCode='A']/Item/CN8/CN8Code").InnerText);
                Assert.Equal("73181691", doc.SelectSingleNode("//Declaration[flowCode='D']/Item/CN8/CN8Code").InnerText);
                // The origin country code of the arrival item comes from UrsprungsLandID of the
                // stored position.
                Assert.Equal("BE", doc.SelectSingleNode("//Declaration[flowCode='A']/Item/countryOfOriginCode").InnerText);
                // Worked derivation: the tax number with its slashes removed gives 12345678901,
                // and three zeros follow it.
                Assert.Equal("12345678901000", doc.SelectSingleNode("//Declaration/PSIId").InnerText);
                // The reference period is the year and month of the report's start date.
                Assert.Equal("2026-03", doc.SelectSingleNode("//Declaration/referencePeriod").InnerText);
                Assert.Equal("Meldung März", doc.SelectSingleNode("//Party[@partyRole='sender']/interchangeAgreementId").InnerText);

                // abgeschlossen ist die gemeldete Wareneingangsposition als gemeldet markiert
                meldung.QueryEditmode();
                meldung.Abgeschlossen = true;
                meldung.Save();
                meldung.LeaveEditmode();
                // bIntraGemeldet is read through m.Prüfung and must now be 1.
                Assert.Equal(1, Convert.ToInt32(m.Prüfung.getScalar("SELECT bIntraGemeldet FROM einkaufartikelpositionen WHERE EinkaufArtikelPositionenID=1311")));
            }
            finally
            {
                u.LogoutEx(true);
                File.Delete(datei);
            }
        }

        // die Meldung für Mai übernimmt den Wareneingang aus Belgien (eine Belegzeile, ohne Inventurbuchung) beim
        // Aktualisieren, speichert ihn als Position und markiert ihn abgeschlossen als gemeldet; die nächste Meldung findet ihn nicht mehr.
        [Fact]
        public void IntrastatSpeichertPositionenAusBelegen()
        {
            // One goods receipt with one line of 40 pieces, from an address with LandID 17, dated
            // inside the May window of the report.
            m.Sql("INSERT INTO anschrift (AnschriftID, LandID) VALUES (3380, 17);\n" +
                  $"INSERT INTO einkaufbeleg (BelegID, BelegTyp, dateAusgang, AnschriftID) VALUES (3380, {(int)WindowsControlLibrary.Belege.BelegTyp.Wareneingang}, '2026-05-12', 3380);\n" +
                  "INSERT INTO einkaufartikelpositionen (EinkaufArtikelPositionenID, BelegID, fpMenge, fpEinzelpreis) VALUES (3380, 3380, 40, 2);");
            User u = m.Anmelden();
            try
            {
                var von = new ZephirDate(new DateTime(2026, 5, 1));
                var bis = new ZephirDate(new DateTime(2026, 5, 31));
                var meldung = new Intrastat("Meldung Mai", von, bis);
                // Aktualisieren gathers the period's unreported receipt lines into
                // MeldungPositionsListe without saving them.
                meldung.Aktualisieren();
                // Positionsschlüssel carries the source line's EinkaufArtikelPositionenID, here
                // 3380.
                Assert.Equal(3380, Assert.Single(meldung.MeldungPositionsListe).Positionsschlüssel);
                // With true the gathered positions are written to the database, which the check
                // further down relies on.
                meldung.GetSavedPositions(true);
                meldung.Abgeschlossen = true;
                meldung.Save();
                meldung.LeaveEditmode();
                // The stored position keeps quantity 40 and, joined to its receipt line, shows the
                // line flagged as reported (1).
                Assert.Equal("40 1", m.Prüfung.gettext($"SELECT CONCAT(i.Menge, ' ', e.bIntraGemeldet) FROM intrastatmeldungspositionen i JOIN einkaufartikelpositionen e USING (EinkaufArtikelPositionenID) WHERE i.IntraMeldungsID={meldung.ID}"));

                // A second report over the same window must not pick up the line again, because it
                // is now flagged.
                var nächste = new Intrastat("Meldung Mai 2", von, bis);
                nächste.Aktualisieren();
                // Nothing is gathered; edit mode is left without saving.
                Assert.Empty(nächste.MeldungPositionsListe);
                nächste.LeaveEditmode();
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Gebäudemanagement: der Export (GManagementExport, Datei "_cs") schreibt Mandant, Anschrift und die
        // gewählten Bereiche als XML mit Schema; der Import liest aus dieser Datei Standort und Gebäude wieder ein.
        [Fact]
        public void GebaeudemanagementExportDateiWirdVomImportGelesen()
        {
            string datei = Path.GetTempFileName();
            User u = m.Anmelden();
            try
            {
                var standort = new Daten.Mgmt.Personal.Gebäudemanagement.Standort { Kennzeichen = "EX-1", Bezeichnung = "Werk Süd" };
                standort.Save();
                var gebäude = new Daten.Mgmt.Personal.Gebäudemanagement.Gebäude(standort) { Kennzeichen = "EX-1-G1", Bezeichnung = "Halle 2" };
                gebäude.Save();
                // Both objects are passed in one list, so the file holds the location and its
                // building; false is the second constructor argument.
                new global::WaWi.Artikel.Artikelstamm.ImportExportXML.GManagementExport(new List<object> { standort, gebäude }, false).SpeichereXML(datei);

                // The file is read with DataSet.ReadXml, the same way the import receives its
                // data.
                var ds = new System.Data.DataSet();
                ds.ReadXml(datei);
                // LadeXML returns true when it has parsed the data set into its lists.
                var import = new global::WaWi.Artikel.Artikelstamm.ImportExportXML.GManagementImport(ds);
                Assert.True(import.LadeXML());
                Assert.Equal(new[] { "EX-1" }, import.StandortList.Select(x => x.Kennzeichen).ToArray());
                Assert.Equal(new[] { "Halle 2" }, import.GebäudeList.Select(x => x.Bezeichnung).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
                File.Delete(datei);
            }
        }

        // der Datensatzkopierer legt einen Ansprechpartner bei einem anderen Kunden neu an, mit Namen, Kontaktdaten
        // und (gleicher Partnertyp) den Belegzuordnungen des Originals; das Original bleibt.
        [Fact]
        public void DatensatzkopiererKopiertAnsprechpartnerZuAnderemKunden()
        {
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (1401, 140001, 'Alt GmbH', 1), (1402, 140002, 'Neu AG', 1);\n" +
                  "INSERT INTO ansprechpartner (AnspID, KundenID, Nummer, AnredeID, TitelID, aVName, aName, aEmail, aFirmBez1, bRechnung) VALUES (1411, 1401, 1, 3, 1, 'Karl', 'Kopie', 'karl@alt.example', 'Alt GmbH', 1);");
            User u = m.Anmelden();
            try
            {
                // Copies contact 1411 from customer 1401 to partner 1402 and returns the new
                // contact; both customers share the same partner type, so the document flags come
                // along.
                var neu = DatensatzKopierer.Ansprechpartner2Ansprechpartner(new Ansprechpartner(u, 1411), Geschäftspartner.GeschäftspartnerLaden(1402));

                var geladen = Assert.Single(Geschäftspartner.GeschäftspartnerLaden(1402).Ansprechpartner.Cast<Ansprechpartner>());
                Assert.Equal(neu.ID, geladen.ID);
                // Name and e-mail are compared as one tuple, so any differing field fails the
                // assertion.
                Assert.Equal(("Karl", "Kopie", "karl@alt.example"), (geladen.Vorname, geladen.Nachname, geladen.EMail));
                Assert.True(geladen.Rechnung);
                // The source customer still has exactly one contact, so the copy did not move it.
                Assert.Equal("Kopie", Assert.Single(Geschäftspartner.GeschäftspartnerLaden(1401).Ansprechpartner.Cast<Ansprechpartner>()).Nachname);
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Postbuch: mit der Zusammenfassung eines Postbucheintrags wird der daran hängende Kontakt eines Kunden zum
        // manuellen Kontakt mit Firma und Ansprechpartner als Text; Posteintrag und Kontakt finden einander.
        [Fact]
        public void PostbucheintragMachtSeinenKontaktManuell()
        {
            // Contact 1501 refers to participant 1502 and contact person 1503, and mail entry 1511
            // points back at it; after the summary these references are cleared.
            m.Sql("INSERT INTO kontakte (KontaktID, TeilnehmerID, eTeilnehmerTyp, AnsprechID, aFirma) VALUES (1501, 1502, 1, 1503, 'Alt');\n" +
                  "INSERT INTO posteintraege (PosteintragID, KontaktID, aBetreff) VALUES (1511, 1501, 'Angebot');");
            User u = m.Anmelden();
            try
            {
                // die Zusammenfassung legt nur Code derselben Assembly an (interner Konstruktor; ihr Formular fehlt im Baum)
                var info = (global::WaWi.Postbuch.PostbucheintragInfo)Activator.CreateInstance(typeof(global::WaWi.Postbuch.PostbucheintragInfo), BindingFlags.NonPublic | BindingFlags.Instance, null,
                    new object[] { 1511, "Angebot", new DateTime(2026, 6, 1), PostAdresstyp.GetValues()[0], "Brief GmbH", "Frau Post", 1501 }, null);
                // Looking up in both directions, through the same posteintraege row, links entry
                // 1511 and contact 1501 to each other.
                Assert.Equal(1501, Kontakt.FuncKontaktID(1511));
                Assert.Equal(1511, Kontakt.FuncPosteintragID(1501));
                // Sets participant type Manuell and copies firm and addressee text from the info
                // object. The values passed into it, not the old "Alt", are expected in the row.
                Kontakt.AufManuellSetzenNachPosteintrag(info);

                var k = u.Datenbankverbindung.getSingleRow_Raw("SELECT eTeilnehmerTyp, TeilnehmerID, AnsprechID, aFirma, aAnsprechpartner FROM kontakte WHERE KontaktID=1501");
                // Numeric columns are converted to int and strings and nulls are kept, so the row
                // compares element by element with the expected values.
                Assert.Equal(new object[] { TeilnehmerTyp.Manuell.ID, null, null, "Brief GmbH", "Frau Post" },
                    k.Cast<object>().Select(o => o == null ? null : o is string ? o : (object)Convert.ToInt32(o)).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Packpläne: ein Packplan "Gitterbox" mit zwei Verpackungsebenen und je einem Packhilfsmittel wird gespeichert
        // und über seine Nummer geladen; das automatische Label ist groß (M) für die äußere, klein (S) für die innerste Ebene und
        // ihr Packhilfsmittel, Packkennung und feste Labelart des anderen Hilfsmittels bleiben, Menge 0 wird 1.
        [Fact]
        public void PackplanMitEbenenUndPackhilfsmittelnGespeichertUndGeladen()
        {
            User u = m.Anmelden();
            try
            {
                // A new plan must enter edit mode before its name and positions are set.
                var plan = new Packplan();
                plan.QueryEditmode();
                plan.Bezeichnung = "Gitterbox";
                // Levels and packaging aids alternate: level (quantity 4), its aid, level
                // (quantity 0), its aid.
                plan.Positionen.Add(new PackplanPosition(plan) { Menge = 4 });
                // This aid opts out of automatic labelling with a fixed label kind None and pack
                // code MK, which must survive the reload unchanged.
                plan.Positionen.Add(new PackplanPosition(plan) { IstPackhilfsmittel = true, AutoLabel = false, EnumLabel = EnumLabelkennung.None, VDApackkennung = VDApackkennung.MK });
                // Quantity 0 is stored as 1, as the quantity check after reloading shows.
                plan.Positionen.Add(new PackplanPosition(plan) { Menge = 0 });
                plan.Positionen.Add(new PackplanPosition(plan) { IstPackhilfsmittel = true });
                // UpdatePositionen must run before Save; it sets the label kinds and hierarchy
                // that are checked after reloading.
                plan.UpdatePositionen();
                plan.Save();
                plan.LeaveEditmode();

                // Loading by plan number instead of the object in memory proves what was stored.
                var geladen = Packplan.LoadByNummer(plan.Nummer);
                Assert.Equal("Gitterbox", geladen.Bezeichnung);
                // Depth 2 counts the two levels; the packaging aids do not add depth.
                Assert.Equal(2, geladen.Tiefe);
                // Outer level M, its fixed aid stays None; the innermost level and its automatic
                // aid both get S.
                Assert.Equal(new[] { EnumLabelkennung.M, EnumLabelkennung.None, EnumLabelkennung.S, EnumLabelkennung.S }, geladen.Positionen.Select(p => p.GetEnumLabelkennung()).ToArray());
                // The hierarchy holds only the two levels, outermost first: groß, then klein.
                Assert.Equal(new[] { VDAlabelkennung.groß, VDAlabelkennung.klein }, geladen.PackHierarchie.Select(p => p.GetKennung()).ToArray());
                Assert.Equal(VDApackkennung.MK, geladen.Positionen[1].VDApackkennung);
                // Quantities after reload: 4 kept, 0 raised to 1, and the aids default to 1.
                Assert.Equal(new[] { 4m, 1m, 1m, 1m }, geladen.Positionen.Select(p => p.Menge).ToArray());
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // ein Artikel und ein Karton in Stück
        private void VerladungsStammdaten()
        {
            // INSERT IGNORE lets both logistics tests call this without failing on duplicate keys
            // when the rows already exist.
            m.Sql("INSERT IGNORE INTO basisartikel (BasisArtikelID, bBestandfuehrung, bLagerplatzfuehrung, VkEinheitID, eVkEinheitModus, EKFaktorID) VALUES (1601, 1, 1, 32, 1, 1), (1602, 1, 1, 32, 1, 1);\n" +
                  "INSERT IGNORE INTO varianten (VariantenID, BasisArtikelID, aArtikelNummer, aBez) VALUES (1601, 1601, 'V-1', 'Schraube'), (1602, 1602, 'K-2', 'Karton');");
        }

        // Packmittellager: 10 Kartons einer Verpackungsposition werden ins Lager zurückgenommen; die Bewegung hängt an
        // der Position (netto -10 entnommen), der Bestand des Platzes steigt; eine negative Entnahmemenge wird abgewiesen.
        [Fact]
        public void PackmittelEinerSendungZurueckgenommen()
        {
            VerladungsStammdaten();
            User u = m.Anmelden();
            try
            {
                // A shipment load with no customer; it is saved first so it exists before a
                // shipment and position are created under it.
                var verladung = new Verladung((Kunde)null);
                verladung.QueryEditmode();
                verladung.Save();
                // A packaging-type position; the return below books against it.
                Sendung3Position pack = verladung.ErzeugeSendung().ErzeugePosition(Sendung3PositionTyp.Verpackung);
                var karton = global::WaWi.Artikel.Artikelstamm.Variante.Load(1602);
                pack.Artikel = karton;
                verladung.Save();
                var platz = global::WaWi.Artikel.Lagerverwaltung.LagerManager.GetLagerPlatz(1);
                var fifo = global::WaWi.Artikel.Lagerverwaltung.Lagerhaltungsstrategien.FIFO;

                // Books 10 cartons back into storage place 1 under FIFO for this position; 2.5 is
                // the fourth argument and the flag after it is true.
                PackmittelLagerverwaltung.ErzeugeLagerrückgabe(pack, null, 10m, 2.5m, true, karton, platz, fifo);

                // A return counts as negative withdrawal, so the position's net withdrawn quantity
                // is -10.
                Assert.Equal(-10m, PackmittelLagerverwaltung.GetEntnommeneMenge(pack));
                var bewegung = Assert.Single(PackmittelLagerverwaltung.GetLagerBewegungen(pack));
                Assert.True(bewegung.Einlagerung);
                Assert.Equal(10m, bewegung.Menge);
                Assert.Equal(1, bewegung.Lagerplatz.ID);
                // The stock of variant 1602 at place 1 is read directly from lagervariante and has
                // risen to 10.
                Assert.Equal(10m, Convert.ToDecimal(u.Datenbankverbindung.getScalar("SELECT fpBestand FROM lagervariante WHERE VariantenID=1602 AND LagerplatzID=1")));
                // A negative withdrawal quantity throws ApplicationException instead of being
                // booked as a return.
                Assert.Throws<ApplicationException>(() => PackmittelLagerverwaltung.ErzeugeLagerentnahme(pack, null, -1m, karton, platz, fifo));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // VDA 4913: die Übertragungsdatei einer Verladung mit einer Sendung besteht aus Vorsatz 711 mit Empfänger-,
        // Sender- und Frachtführernummer, alter und neuer Übertragungsnummer und Datum, den Sätzen 712-716 der Sendung und
        // Nachsatz 719 mit den Satzzählern, je
        // 128 Zeichen, in EBCDIC (IBM273) geschrieben; die Übertragung wird mit ihrem Inhalt gespeichert.
        [Fact]
        public void Vda4913DateiEinerVerladungMitVorUndNachsatz()
        {
            VerladungsStammdaten();
            // Customer 1301 receives the shipment.
            m.Sql("INSERT INTO kunden (KundenID, Nummer, aFirm1, eTyp) VALUES (1301, 130001, 'Werk GmbH', 1);");
            // Cleared before and after the test so a setup object cached by an earlier test is not
            // reused here.
            var einrichtung = typeof(global::WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung).GetField("einrichtung", BindingFlags.NonPublic | BindingFlags.Static);
            einrichtung.SetValue(null, null);
            string datei = Path.GetTempFileName();
            User u = m.Anmelden();
            try
            {
                var verladung = new Verladung((Kunde)null);
                verladung.QueryEditmode();
                verladung.Empfängernummer = "12345";
                verladung.Sendernummer = "987654321";
                verladung.FrachtführerNr = "55";
                verladung.Save();
                // eine Sendung an den Kunden mit einem Karton, darin ein Artikel auf Lieferschein 4711 mit einem Hinweis
                Sendung3 sendung = verladung.ErzeugeSendung();
                sendung.SendungKunde = (Kunde)Geschäftspartner.GeschäftspartnerLaden(1301);
                var ls = new Sendung3Lieferschein { SendungID = sendung.ID, LieferscheinNr = "LS-4711" };
                ls.Save();
                Sendung3Position karton = sendung.ErzeugePosition(Sendung3PositionTyp.Verpackung);
                karton.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(1602);
                Sendung3Position pos = karton.ErzeugePosition(Sendung3PositionTyp.Artikel);
                pos.Artikel = global::WaWi.Artikel.Artikelstamm.Variante.Load(1601);
                pos.MengeInSendungPosition = 7m;
                pos.Lieferschein = ls;
                pos.Kommentar = "Vorsicht Glas";
                verladung.AktualisiereSendungenModified();
                verladung.Save();

                // 41 and 42 are the old and new transmission numbers; both appear in record 711,
                // and 42 also keys the stored transmission.
                var vda = new VDA4913(new DateTime(2026, 6, 15), verladung, 41, 42);
                // Builds the records into vda.Stream; Save then stores the transmission with its
                // content.
                vda.ErzeugeStream(false);
                vda.Save();
                File.WriteAllBytes(datei, vda.Stream.ToArray());

                // Code page 20273 turns the bytes back into text so the records can be compared as
                // strings.
                string text = Encoding.GetEncoding(20273).GetString(File.ReadAllBytes(datei));
                // text.Length / 128 counts the fixed-length records; note that the text record 716
                // follows its article record 714 before the packaging record 715.
                Assert.Equal(new[] { "711", "712", "713", "714", "716", "715", "719" }, Enumerable.Range(0, text.Length / 128).Select(i => text.Substring(i * 128, 3)).ToArray());
                // Record 711 layout: "711", a two-character version, then recipient and sender
                // padded to 9, old and new numbers padded to 5 digits, and the date as six digits
                // (year, month, day).
                Assert.Equal("71103" + "12345    " + "987654321" + "00041" + "00042" + "260615", text.Substring(0, 39));
                // The carrier number sits at offset 48 and is padded to 9 characters.
                Assert.Equal("55       ", text.Substring(48, 9));
                // Sendung 1, Lieferschein 4711, Artikel V-1 zu 7 Stück, sein Hinweis, ein Karton K-2; im Nachsatz je ein 712 bis 716
                Assert.StartsWith("71303" + "00004711", text.Substring(2 * 128));
                // The article record, from offset 27, holds the article number padded to 22
                // characters followed by the quantity and unit fields.
                Assert.Equal("V-1                   " + "004000000000700" + "0ST", text.Substring(3 * 128 + 27, 40));
                Assert.StartsWith("71602" + "Vorsicht Glas ", text.Substring(4 * 128));
                // The packaging record holds the carton's article number padded to 22 characters
                // followed by a 13-digit field.
                Assert.Equal("K-2                   " + "0000000000001", text.Substring(5 * 128 + 27, 35));
                // The trailer 719 counts one record each of 712 to 716 for this single shipment.
                Assert.StartsWith("719020000001" + "0000001" + "0000001" + "0000001" + "0000001" + "0000001", text.Substring(6 * 128));
                // The stored content under transmission number 42 equals the generated content.
                Assert.Equal(vda.Content, u.Datenbankverbindung.gettext("SELECT adaten FROM vda4913datensatz WHERE uenum=42"));
            }
            finally
            {
                einrichtung.SetValue(null, null);
                u.LogoutEx(true);
                File.Delete(datei);
            }
        }

        // die Art des Geschäfts, an einer Position der Meldung gesetzt (11), steht nach Speichern und Laden wieder
        // dort und in der INSTAT/XML-Datei (A-Code 1, B-Code 1); die Bemerkung, mit der die Meldung angelegt wird, übersteht
        // ihr erstes Speichern.
        [Fact]
        public void IntrastatBehaeltGeschaeftsartUndBemerkung()
        {
            // One goods receipt line (25 pieces) dated inside the November window; the tax number
            // is set again for the sender ID.
            m.Sql("UPDATE mandant SET aSteuerNr='123/456/78901';\n" +
                  "INSERT INTO anschrift (AnschriftID, LandID) VALUES (3840, 17);\n" +
                  $"INSERT INTO einkaufbeleg (BelegID, BelegTyp, dateAusgang, AnschriftID) VALUES (3840, {(int)WindowsControlLibrary.Belege.BelegTyp.Wareneingang}, '2025-11-12', 3840);\n" +
                  "INSERT INTO einkaufartikelpositionen (EinkaufArtikelPositionenID, BelegID, fpMenge, fpEinzelpreis) VALUES (3840, 3840, 25, 2);");
            string datei = Path.GetTempFileName();
            User u = m.Anmelden();
            try
            {
                // The remark passed to the constructor must survive the first Save.
                var meldung = new Intrastat("Meldung November", new ZephirDate(new DateTime(2025, 11, 1)), new ZephirDate(new DateTime(2025, 11, 30)));
                meldung.Save();
                // Positions are gathered after the first Save, while the report is still in edit
                // mode.
                meldung.Aktualisieren();
                // 11 is set on the only gathered position before GetSavedPositions(true) stores
                // it.
                Assert.Single(meldung.MeldungPositionsListe).GeschaeftsArt = 11;
                meldung.GetSavedPositions(true);
                meldung.Save();
                meldung.LeaveEditmode();

                var geladen = new Intrastat(meldung.ID) { MeldungPositionsListe = new List<IntraMeldPos>(), EnthältEingänge = true, EnthältVersendungen = true };
                Assert.Equal("Meldung November", geladen.Bemerkungen);
                // The business type stored on the position comes back unchanged from the database.
                Assert.Equal(11, Assert.Single(geladen.GetSavedPositions(false)).GeschaeftsArt);
                File.WriteAllText(datei, new IntraXML(geladen, "XGTEST0038", true).xml, Encoding.GetEncoding("iso-8859-1"));

                var doc = new XmlDocument();
                doc.Load(datei);
                // Worked split: the two-digit value 11 is written as A code 1 (first digit) and B
                // code 1 (second digit).
                Assert.Equal("1", doc.SelectSingleNode("//Declaration[flowCode='A']/Item/NatureOfTransaction/natureOfTransactionACode").InnerText);
                Assert.Equal("1", doc.SelectSingleNode("//Declaration[flowCode='A']/Item/NatureOfTransaction/natureOfTransactionBCode").InnerText);
                Assert.Equal("Meldung November", doc.SelectSingleNode("//Party[@partyRole='sender']/interchangeAgreementId").InnerText);
            }
            finally
            {
                u.LogoutEx(true);
                File.Delete(datei);
            }
        }

        // 38.5: Geschäftspartner.Delete erwartet den Fehler des Schlüssels einkaufbeleg.GeschaeftspartnerID -> kunden: den Kunden
        // eines Auftrags verweigert es ("... da er noch verwendet wird"), der Kunde bleibt mit seinem Auftrag; ein Kunde, den kein
        // Beleg nennt, wird gelöscht.
        [Fact]
        public void KundeEinesAuftragsWirdNichtGeloescht()
        {
            // ??= assigns a VerweisManager only if none is set, so an instance registered earlier
            // is kept.
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
            var einrichtung = typeof(global::WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung).GetField("einrichtung", BindingFlags.NonPublic | BindingFlags.Static);
            einrichtung.SetValue(null, null); // die Einrichtung eines anderen Mandanten nicht weiterverwenden
            User u = m.Anmelden();
            try
            {
                // Two fresh customers: one gets an order, the other is referenced by no document
                // at all.
                int mitAuftrag = BelegAblaufTests.Neukunde("Auftrag GmbH"), ohneBeleg = BelegAblaufTests.Neukunde("Ohne Beleg KG");
                var auftrag = global::WaWi.Belege.Base.BelegController.BelegErzeugen(WindowsControlLibrary.Belege.BelegTyp.Auftrag, null);
                auftrag.Geschäftspartner = Geschäftspartner.GeschäftspartnerLaden(mitAuftrag);
                auftrag.Save();
                auftrag.LeaveEditmode();

                // The foreign key from einkaufbeleg.GeschaeftspartnerID makes Delete fail, and the
                // error reaches the caller as this ApplicationException.
                var fehler = Assert.Throws<ApplicationException>(() => Geschäftspartner.GeschäftspartnerLaden(mitAuftrag).Delete());
                Assert.Equal("Der Kunde konnte nicht gelöscht werden, da er noch verwendet wird.", fehler.Message);
                // After the refused delete, the order still joins to its customer by ID.
                Assert.Equal("Auftrag GmbH", u.Datenbankverbindung.gettext("SELECT k.aFirm1 FROM einkaufbeleg b JOIN kunden k ON k.KundenID=b.GeschaeftspartnerID WHERE b.BelegID=" + auftrag.ID));
                // With no document referring to it, the delete goes through.
                Geschäftspartner.GeschäftspartnerLaden(ohneBeleg).Delete();
                // getScalar returns null once the customer row is gone.
                Assert.Null(u.Datenbankverbindung.getScalar("SELECT KundenID FROM kunden WHERE KundenID=" + ohneBeleg));
            }
            finally
            {
                einrichtung.SetValue(null, null);
                u.LogoutEx(true);
            }
        }

        // Ansprechpartner.cs: ein Ansprechpartner mit leerem VDA-Werk und Abladestelle "12" hat geladen wieder das
        // leere Werk und die Abladestelle "12" (der gespeicherte Code behält seine führenden Leerzeichen).
        [Fact]
        public void AnsprechpartnerBehaeltAbladestelleOhneWerk()
        {
            User u = m.Anmelden();
            try
            {
                // The customer needs edit mode before a contact person is attached and saved.
                var kunde = new Kunde { FirmBez1 = "Abladestelle GmbH" };
                kunde.QueryEditmode();
                // Only the unloading point is set and the plant is left empty.
                var ap = new Ansprechpartner(kunde) { Nachname = "Werkslos", AnredeID = 2, TitelID = 1, VDAas = "12" };
                ap.Save();
                kunde.Save();
                kunde.LeaveEditmode();
                var geladen = new Ansprechpartner(u, ap.ID);
                // Loaded by ID, the plant is empty and the unloading point is "12", so the stored
                // combined code with its leading blanks splits back correctly.
                Assert.Equal(("", "12"), (geladen.VDAwk, geladen.VDAas));
            }
            finally
            {
                u.LogoutEx(true);
            }
        }

        // Provisionsberechnung.cs: bei "eigener Provisionssatz je Bewertungsbereich" zahlt eine Margen-Provisionsgruppe
        // (10 % ohne Margenbereich) jede Direktzuweisung nach ihrer eigenen Marge: zwei Belege mit Marge 30 und je 100 Rohgewinn
        // geben 2 x 10; der zweite fällt nicht heraus, weil der erste schon dieselbe Marge abgerechnet hat.
        [Fact]
        public void MargenprovisionZahltJedeDirektzuweisung()
        {
            // Cleared so the period and settlement mode set below apply to a setup object loaded
            // for this test; cleared again in finally.
            var einrichtung = typeof(global::WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung).GetField("einrichtung", BindingFlags.NonPublic | BindingFlags.Static);
            einrichtung.SetValue(null, null); // die Einrichtung eines anderen Mandanten nicht weiterverwenden
            User u = m.Anmelden();
            try
            {
                var db = u.Datenbankverbindung;
                // The group gets a single margin-based entry of 10 % with no margin range.
                int gruppe = db.InsertValues_ID("provisionsgruppen", new Parameter("aBezeichnung", "Marge 10 %"));
                db.InsertValues("provisionsgruppeneintrag", new Parameter("ProvisionsgruppenID", gruppe), new Parameter("eProvisionBasis", ProvisionBasis.Marge.ID), new Parameter("fpProvisionSatz", 10m));
                var wawi = global::WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
                // Period and settlement mode are set on the cached setup object only, not saved;
                // the calculation reads them from that object.
                wawi.AktBerechnungPeriode = new ProvisionBerechnungPeriode(u) { MonatAnfang = 4, MonatEnde = 4, JahrAnfang = 2026, JahrEnde = 2026 };
                // JeBereich is the mode in which each evaluation range gets its own rate.
                wawi.Abrechnungsablauf = Abrechnungsablauf.JeBereich;
                var vertreter = new Vertreter(u) { Name = "Margen Vertreter", Direkt_ProvGrID = gruppe };
                vertreter.Save();
                // Two direct assignments (origin 0) with the same margin 30 and 100 gross profit
                // each.
                for (int beleg = 1; beleg <= 2; beleg++)
                    db.InsertValues("vertreterbelege", new Parameter("VertreterID", vertreter.ID), new Parameter("eHerkunft", 0), new Parameter("Belegnummer", beleg),
                        new Parameter("fpRohgewinn", 100m), new Parameter("fpMarge", 30m), new Parameter("Anteil", 100));

                // The constructor runs the calculation and stores the results on the
                // representative.
                new Provisionsberechnung(vertreter, u);

                var geladen = new Vertreter(u, vertreter.ID);
                // Worked numbers: 10 % × 100 for each document, twice, gives 20; the second
                // document with the same margin is not skipped.
                Assert.Equal(20m, geladen.ProvisionAufMarge);
                Assert.Equal(20m, geladen.Gesamtprovision);
            }
            finally
            {
                einrichtung.SetValue(null, null);
                u.LogoutEx(true);
            }
        }

        // Kundenbewertung.cs, Kundenbewertungsdatensatz.cs: eine Bestellposition mit zwei Folgepositionen, die zweite
        // mit Retoure, zählt in der Werktreue nur als retourniert, nicht zugleich als werktreu; ein zweiter Lauf der Bewertung
        // zählt die Bestellungen neu und nicht auf die des ersten.
        [Fact]
        public void LieferantenbewertungZaehltRetourePositionEinmalUndJedenLaufNeu()
        {
            // Logs in first, because the seed below goes through the user's connection.
            User u = m.Anmelden();
            // Stays 0 until the supplier is inserted, so the cleanup in finally runs only if there
            // is something to delete.
            int lieferant = 0;
            try
            {
                var db = u.Datenbankverbindung;
                // InsertValues_ID returns the new key, and everything seeded below hangs on it.
                lieferant = db.InsertValues_ID("kunden", new Parameter("Nummer", 70048), new Parameter("aFirm1", "Retouren KG"), new Parameter("eTyp", 2));
                int bestellung = db.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)WindowsControlLibrary.Belege.BelegTyp.Bestellung), new Parameter("BelegNummer", 5048),
                    new Parameter("GeschaeftspartnerID", lieferant), new Parameter("Kundennummer", 70048), new Parameter("aLieferantenBez", "Retouren KG"), new Parameter("dateAusgang", new DateTime(2026, 4, 1)));
                int position = db.InsertValues_ID("bestellungartikelpositionen", new Parameter("BestellungID", bestellung), new Parameter("aArtikelNummer", "R-1"),
                    new Parameter("ePositionsTyp", 10), new Parameter("fpMenge", 10m));
                // Two follow-up positions for the same order line: 6 with no return, then 4 with 1
                // returned.
                foreach (var (menge, retoure) in new[] { (6m, 0m), (4m, 1m) })
                {
                    int folge = db.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)WindowsControlLibrary.Belege.BelegTyp.Auftrag), new Parameter("GeschaeftspartnerID", lieferant),
                        new Parameter("Kundennummer", 70048), new Parameter("aLieferantenBez", ""), new Parameter("dateAusgang", new DateTime(2026, 4, 10)));
                    db.InsertValues("einkaufartikelpositionen", new Parameter("BelegID", folge), new Parameter("BestellungArtikelPositionenID", position),
                        new Parameter("fpMenge", menge), new Parameter("fpRetouremenge", retoure));
                }
                // One due-date row for the order line, needed for the evaluation to count it.
                db.InsertValues("datehistory", new Parameter("dateZeit", new DateTime(2026, 4, 1)), new Parameter("datefaellig", new DateTime(2026, 4, 9)), new Parameter("PositionsID", position));

                // GeschäftspartnerIDVon limits the run to this supplier, so rows from other tests
                // don't enter the counts.
                var bewertung = new Kundenbewertung { GeschäftspartnerIDVon = lieferant };
                bewertung.AnalyseDurchführen();
                // The first run's count is saved before the second run, so the comparison below is
                // between two separate runs.
                int ersterLauf = bewertung.Gesamtanzahl;
                var ergebnis = Assert.Single(bewertung.Ergebnisliste);
                Assert.Equal(new[] { 0m, 1m, 0m }, ergebnis.Merkmalliste[0].Ausprägungen.Select(a => (decimal)a.AnalyseAnzahl).ToArray());
                // The second run starts from scratch; if it added to the first run, the total
                // would double.
                bewertung.AnalyseDurchführen();
                // The expected first-run count is 4.
                Assert.Equal(4, ersterLauf);
                Assert.Equal(ersterLauf, bewertung.Gesamtanzahl);
            }
            finally
            {
                u.LogoutEx(true);
                // die Bestellung nicht in den ungefilterten Bewertungen der anderen Fälle lassen
                if (lieferant != 0)
                    m.Sql($"DELETE FROM datehistory WHERE PositionsID IN (SELECT BestellungArtikelPositionenID FROM bestellungartikelpositionen WHERE BestellungID IN (SELECT BelegID FROM einkaufbeleg WHERE GeschaeftspartnerID={lieferant}));\n" +
                          $"DELETE FROM einkaufartikelpositionen WHERE BelegID IN (SELECT BelegID FROM einkaufbeleg WHERE GeschaeftspartnerID={lieferant});\n" +
                          $"DELETE FROM bestellungartikelpositionen WHERE BestellungID IN (SELECT BelegID FROM einkaufbeleg WHERE GeschaeftspartnerID={lieferant});\n" +
                          $"DELETE FROM einkaufbeleg WHERE GeschaeftspartnerID={lieferant};\nDELETE FROM kunden WHERE KundenID={lieferant};");
            }
        }

        // CSV_Exporter.cs: ein Anführungszeichen in einem Textfeld (Notiz eines Ansprechpartners) wird im CSV-Export
        // verdoppelt, so bleibt die Notiz ein Feld.
        [Fact]
        public void CsvExportVerdoppeltAnfuehrungszeichen()
        {
            // Temp file used as the template store for the exporter; deleted in finally.
            string vorlagen = Path.GetTempFileName();
            User u = m.Anmelden();
            try
            {
                var kunde = new Kunde { FirmBez1 = "Notiz GmbH" };
                kunde.QueryEditmode();
                var ap = new Ansprechpartner(kunde) { Vorname = "Erika", Nachname = "Zitat", AnredeID = 2, TitelID = 1, Notizen = "Erreichbar \"nur vormittags\"" };
                ap.Save();
                kunde.Save();
                kunde.LeaveEditmode();

                // The exporter works on the user's database connection.
                var exporter = new CSV_Exporter(u.Datenbankverbindung);
                // InitDataSet fills the template file and LoadDataSet reads it back; GetSQL needs
                // the templates loaded.
                exporter.InitDataSet(vorlagen);
                exporter.LoadDataSet(vorlagen);
                // The out value must be 1 for the "Ansprechpartner" template.
                var zdt = exporter.LoadDataFromDB(exporter.GetSQL("Ansprechpartner"), out int ergebnis);
                Assert.Equal(1, ergebnis);
                // Splits the output on the newline and picks the one line that starts with the new
                // contact's ID followed by the separator.
                string zeile = exporter.Process(zdt, true, ';').Split(new[] { Environment.NewLine }, StringSplitOptions.None).Single(z => z.StartsWith(ap.ID + ";"));
                // The note is wrapped in quotes with each inner quote doubled, so it stays one
                // field between the semicolons.
                Assert.Contains(";\"Erreichbar \"\"nur vormittags\"\"\";", zeile);
            }
            finally
            {
                u.LogoutEx(true);
                File.Delete(vorlagen);
            }
        }

        // MsSQLEinrichtung.cs, WaWiEinrichtung.cs: hat ein anderer die Einrichtung inzwischen gespeichert, lädt
        // QueryEditmode sie neu und behält dabei die Sperre: sie steht im Editiermodus, speichert und gibt die Sperre wieder frei.
        [Fact]
        public void EinrichtungBehaeltSperreNachFremderAenderung()
        {
            // Both static caches are cleared in finally so the changed "Datenbank" value and the
            // lock state do not carry into later tests.
            var kardex = typeof(MsSQLEinrichtung).GetField("einrichtung", BindingFlags.NonPublic | BindingFlags.Static);
            var einrichtung = typeof(global::WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung).GetField("einrichtung", BindingFlags.NonPublic | BindingFlags.Static);
            einrichtung.SetValue(null, null);
            User u = m.Anmelden();
            try
            {
                // Two separate instances over the same setup row; "andere" saves first, as another
                // user would.
                var lift = new MsSQLEinrichtung(u);
                var andere = new MsSQLEinrichtung(u);
                andere.QueryEditmode();
                andere.Datenbank = "lager";
                andere.Save();
                andere.LeaveEditmode();
                // QueryEditmode on the stale instance reloads the saved values and still enters
                // edit mode.
                lift.QueryEditmode();
                // The reload picked up the other instance's "lager".
                Assert.Equal("lager", lift.Datenbank);
                Assert.True(lift.Editiermodus);
                lift.Datenbank = "lift";
                lift.Save();
                lift.LeaveEditmode();
                Assert.False(lift.Editiermodus);
                Assert.Equal("lift", new MsSQLEinrichtung(u).Datenbank);

                var wawi = global::WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
                // A plain row locker on WaWi setup row 1, used to change that row from outside the
                // cached setup object.
                var fremd = new WindowsControlLibrary.Base.Helper.DataRowLocker(u, "wawieinrichtung", "WaWiEinrichtungID", 1);
                fremd.QueryEditmode();
                // Modify marks the row as changed between lock and release, so the cached setup
                // object is now out of date.
                fremd.Modify();
                fremd.LeaveEditmode();
                // QueryEditmode on the out-of-date object still returns true and keeps the lock;
                // LeaveEditmode then releases it.
                Assert.True(wawi.QueryEditmode());
                Assert.True(wawi.Editiermodus);
                wawi.LeaveEditmode();
                Assert.False(wawi.Editiermodus);
            }
            finally
            {
                kardex.SetValue(null, null);
                einrichtung.SetValue(null, null);
                u.LogoutEx(true);
            }
        }
    }
}
