/*
 * Tests the personnel side against the database: state holidays, shifts and shift plans,
 * attendance and messages, month and year closings, cleanup of old time records, employee and
 * contract-worker records, buildings with XML import, equipment and key loans, projects and
 * appointments. Each test sets up data through the business classes or plain SQL on
 * DbConnection.Current, then reloads before asserting, so stored state is checked. xUnit shares
 * one PersonalFixture across a class's tests and creates a new class instance per test, so earlier
 * rows stay visible; Kennzeichen get Guid suffixes and dates are chosen not to clash. Static
 * VerweisManager swaps are undone in finally.
 */
using System;
using System.Linq;
using DatabaseLibrary;
using Daten.Mgmt.Kalender;
using Daten.Mgmt.Personal.Gebäudemanagement;
using Mgmt.EinsatzPlanung;
using Mgmt.Kalender;
using PersonalModul.Arbeitszeiterfassung;
using PersonalModul.PersonalEinrichtung.Personalabschluss;
using PersonalModul.PersonalEinrichtung.Urlaubsart;
using WindowsControlLibrary.Belege;
using Xunit;

namespace Tests.Personal
{
    // Kalender, Schichten, Zeiterfassung und Personal (Teile 005/006) auf MariaDB, hinter der Anmeldung
    public class PersonalTests : IClassFixture<PersonalFixture>
    {
        private readonly PersonalFixture m;

        /// <summary>
        /// Anmelden runs before every test because xUnit constructs a new PersonalTests instance
        /// per test; the business classes used below are called in a logged-in session.
        /// </summary>
        public PersonalTests(PersonalFixture m) { this.m = m; m.Anmelden(); }

        [Fact]
        public void FeiertageJeBundeslandRelativZuOsternUndBussUndBettag()
        {
            // Both states differ from the mandant's state 9, so the holidays saved here stay apart
            // from the shift tests that use the mandant's state.
            const int bayern = 2, berlin = 3;
            // For a FesterTag only day and month of BezugFestesDatum count: the year 2000 still
            // yields 1 January in both 2026 and 2027 below. JahrGültigVon null sets no start year.
            new Feiertag((int?)bayern) { Bezeichnung = "Neujahr", Bezug = FeiertagBezug.FesterTag, BezugFestesDatum = new DateTime(2000, 1, 1), JahrGültigVon = null }.Save();
            // BezugTage is the offset in days from Easter Sunday: Easter 2026 is 5 April, so −2
            // gives Friday 3 April; Easter 2027 is 28 March, giving 26 March.
            new Feiertag((int?)bayern) { Bezeichnung = "Karfreitag", Bezug = FeiertagBezug.Ostersonntag, BezugTage = -2, JahrGültigVon = null }.Save();
            // +1 from Easter Sunday gives Monday 6 April 2026 and Monday 29 March 2027.
            new Feiertag((int?)bayern) { Bezeichnung = "Ostermontag", Bezug = FeiertagBezug.Ostersonntag, BezugTage = 1, JahrGültigVon = null }.Save();
            // BussBettag needs no offset; it falls on the Wednesday before 23 November, 17
            // November in 2027. JahrGültigVon 2027 suppresses the 2026 date, 18 November, as
            // asserted below.
            new Feiertag((int?)bayern) { Bezeichnung = "Buß- und Bettag", Bezug = FeiertagBezug.BussBettag, JahrGültigVon = 2027 }.Save();
            // Saved for Berlin only, so filtering by state can be checked against Bayern.
            new Feiertag((int?)berlin) { Bezeichnung = "Frauentag", Bezug = FeiertagBezug.FesterTag, BezugFestesDatum = new DateTime(2000, 3, 8), JahrGültigVon = null }.Save();

            // The result maps each holiday date to its name, over both years.
            var fts = FeiertagTools.GetGültigeFeiertage(new DateTime(2026, 1, 1), new DateTime(2027, 12, 31), bayern);
            // Seven dates: Neujahr, Karfreitag and Ostermontag in each year plus Buß- und Bettag
            // only in 2027. The keys are sorted first so the assertion does not depend on the
            // order they are returned in.
            Assert.Equal(new[] { new DateTime(2026, 1, 1), new DateTime(2026, 4, 3), new DateTime(2026, 4, 6),
                                 new DateTime(2027, 1, 1), new DateTime(2027, 3, 26), new DateTime(2027, 3, 29), new DateTime(2027, 11, 17) },
                         fts.Keys.OrderBy(d => d).ToArray());
            // The value stored for a date is the holiday's Bezeichnung.
            Assert.Equal("Ostermontag", fts[new DateTime(2026, 4, 6)]);
            // Buß- und Bettag erst ab 2027 gültig; der Berliner Feiertag gilt in Bayern nicht
            Assert.False(FeiertagTools.IsGültigerFeiertag(new DateTime(2026, 11, 18), bayern));
            // 8 March is only registered for Berlin, so it is no holiday in Bayern but is one in
            // Berlin on the next line.
            Assert.False(FeiertagTools.IsGültigerFeiertag(new DateTime(2026, 3, 8), bayern));
            Assert.True(FeiertagTools.IsGültigerFeiertag(new DateTime(2026, 3, 8), berlin));
        }

        [Fact]
        public void SchichtkapazitaetOhneFeiertagMitFreiemTagUndMehrarbeit()
        {
            // Mandant in Bundesland 9 (Fixture); Karfreitag 2026 fällt in die Woche
            new Feiertag((int?)PersonalFixture.MandantBundesland) { Bezeichnung = "Karfreitag", Bezug = FeiertagBezug.Ostersonntag, BezugTage = -2, JahrGültigVon = null }.Save();
            // A new Schicht starts with seven Schichttage (asserted below); only the 12:00–12:30
            // break is set, the shift times keep their defaults.
            var schicht = new Schicht { Bezeichnung = "Früh" };
            foreach (var tag in schicht.Schichttage)
                tag.Pause1 = new Spanne(12 * 60, 12 * 60 + 30);
            // The Schicht is saved before the deviations because they reference its ID.
            schicht.Save();
            // One-off free day on Monday 30 March 2026, the first day of the measured week.
            new Schichtabweichung(AbweichungKontext.Schicht, schicht.ID)
            { AbweichungTyp = AbweichungTyp.FreierTag, AbweichungIntervall = AbweichungIntervall.Einmalig, DatumVon = new DateTime(2026, 3, 30) }.Save();
            // One-off extra work on Tuesday 31 March, 16:00 to 19:00, as minutes since midnight:
            // 960 to 1140, 180 minutes.
            new Schichtabweichung(AbweichungKontext.Schicht, schicht.ID)
            { AbweichungTyp = AbweichungTyp.MehrArbeit, AbweichungIntervall = AbweichungIntervall.Einmalig, DatumVon = new DateTime(2026, 3, 31), Uhrzeit = new Spanne(16 * 60, 19 * 60) }.Save();

            // Reloaded by ID so the assertions check what Save stored, not the object built above.
            var geladen = new Schicht(schicht.ID);
            Assert.Equal(7, geladen.Schichttage.Count);
            // Monday's working time after subtracting the 30-minute Pause1 is 510 minutes.
            Assert.Equal(510, geladen.Schichttage.First(t => t.Wochentag.ID == 1).GetDauer());
            // Week from Monday 30 March to Sunday 5 April 2026; soll receives the planned minutes,
            // abweichung the net minutes of all deviations.
            geladen.GetKapazitaet(new DateTime(2026, 3, 30), new DateTime(2026, 4, 5), out int soll, out int abweichung);
            // 4 Arbeitstage (Karfreitag frei) zu 510 Minuten; freier Montag -510, Mehrarbeit nur außerhalb der Schicht +120
            Assert.Equal(4 * 510, soll);
            // −390 in total: the free Monday takes away 510 minutes; of the 180 minutes of extra
            // work only 120 count, so by this assertion 60 of them fall inside the default shift
            // window.
            Assert.Equal(-510 + 120, abweichung);
        }

        [Fact]
        public void SchichtplanDerPersonGibtDenSolltagUndUeberschneidungWirdAbgelehnt()
        {
            // Same setup as in the capacity test: seven default days with a 12:00–12:30 break, 510
            // minutes on Monday.
            var schicht = new Schicht { Bezeichnung = "Tag" };
            foreach (var t in schicht.Schichttage)
                t.Pause1 = new Spanne(12 * 60, 12 * 60 + 30);
            schicht.Save();
            // neuer Plan: eine Woche, montags die Schicht
            var plan = new Schichtplan { Bezeichnung = "Montag" };
            // A new Schichtplan holds exactly one SchichtZuordnung (Single throws otherwise);
            // assigning the shift to it makes Monday the shift day.
            plan.SchichtZuordnungen.Single().SchichtID = schicht.ID;
            plan.Save();
            // The helper writes the person straight into personal, so it has no shift set yet.
            int persID = PersonalFixture.NeuerMitarbeiter("Schicht", "Sina");
            // The new set ID ties both sides together: the person through SchichtModellSetID, the
            // plan through a SchichtplanZuordnung in the same set.
            int satz = SchichtplanZuordnung.CreateSchichtplanSet();
            DbConnection.Current.nonquery("UPDATE personal SET SchichtModellSetID=? WHERE PersID=?", new Parameter("s", satz), new Parameter("p", persID));
            // Valid from 1 January 2026 with no end date, so the assignment stays open and covers
            // June, which the second assignment below collides with.
            var zuordnung = new SchichtplanZuordnung { SchichtplanID = plan.ID, SchichtplanSetID = satz, GültigVonDatum = new DateTime(2026, 1, 1) };
            zuordnung.Save();

            // 2 March 2026 is a Monday, the plan's shift day.
            var montag = EinsatzplanungTag.Get(RessourceTyp.Mitarbeiter, persID, new DateTime(2026, 3, 2));
            // Status, shift ID and the day's Soll of 510 minutes are compared as one tuple.
            Assert.Equal((SollStatus.Schichttag, schicht.ID, 510), (montag.Soll.Status, montag.Soll.Schicht.ID, montag.Zeitkonto.Soll));
            // Tuesday 3 March has no shift in the one-week plan.
            Assert.Equal(SollStatus.KeineSchicht, EinsatzplanungTag.Get(RessourceTyp.Mitarbeiter, persID, new DateTime(2026, 3, 3)).Soll.Status);
            // ein zweiter Plan ab Juni überschneidet den offenen ersten (Prüfung des Zuordnungsdialogs)
            var zweite = new SchichtplanZuordnung { SchichtplanID = plan.ID, SchichtplanSetID = satz, GültigVonDatum = new DateTime(2026, 6, 1) };
            // Only the check is called, with the new start date, no end date and the unsaved
            // second assignment; because the first assignment from January is open, an
            // ApplicationException is expected.
            Assert.Throws<ApplicationException>(() => SchichtplanZuordnung.ValidierungZuordnung(zweite.GültigVonDatum, null, zweite, true));
        }

        [Fact]
        public void NachtschichtMitPauseUeberMitternacht()
        {
            // Only one Schichttag is needed; the Schicht itself is never saved.
            var tag = new Schicht { Bezeichnung = "Nacht" }.Schichttage.First();
            // die Zeiten gibt das Schichtfenster als Text ein: 22:00–6:00, Pausen 23:45–0:15 und 3:00–3:30
            tag.SetFromStrings("22:00", "6:00", "23:45", "0:15", "3:00", "3:30");

            // 22:00 is 1320 minutes; 6:00 the next day is 6 × 60 + 1440 = 1800, so Bis stays above
            // Von.
            Assert.Equal((1320, 1800), (tag.Schichtzeit.Von, tag.Schichtzeit.Bis));
            // 23:45 is 1425; 0:15 after midnight is 15 + 1440 = 1455.
            Assert.Equal((1425, 1455), (tag.Pause1.Von, tag.Pause1.Bis));
            // 1800 − 1320 = 480 minutes, minus both 30-minute breaks = 420.
            Assert.Equal(480 - 30 - 30, tag.GetDauer());
        }

        [Fact]
        public void StandortMitGebaeudeWirdGeladenUndNichtGeloescht()
        {
            // The random six-character suffix keeps this Kennzeichen distinct from those of other
            // tests and earlier runs in the shared database.
            var standort = new Standort { Kennzeichen = "S-" + Guid.NewGuid().ToString("N").Substring(0, 6), Bezeichnung = "Werk Nord" };
            standort.Save();
            // The Gebäude is created under the saved Standort, which needs its ID first.
            var gebäude = new Gebäude(standort) { Kennzeichen = standort.Kennzeichen + "-G1", Bezeichnung = "Halle 1" };
            gebäude.Save();

            // Gebäudemanagement loads the Standorte with their Gebäude; the test picks its own
            // Standort by ID.
            var verwaltung = new Gebäudemanagement();
            var geladen = verwaltung.Standorte.Single(s => s.ID == standort.ID);
            Assert.Equal("Werk Nord", geladen.Bezeichnung);
            Assert.Equal("Halle 1", geladen.Gebäude.Single().Bezeichnung);
            // ein Standort mit Gebäude darf nicht gelöscht werden
            Assert.NotNull(verwaltung.CheckChildItems(geladen));
            // For the same reason Delete throws ApplicationException and the Standort stays.
            Assert.Throws<ApplicationException>(() => geladen.Delete());
        }

        [Fact]
        public void GebaeudebereichMitRaumImUnterbereichWirdNichtGeloescht()
        {
            var standort = new Standort { Kennzeichen = "U-" + Guid.NewGuid().ToString("N").Substring(0, 6), Bezeichnung = "Werk Süd" };
            standort.Save();
            var gebäude = new Gebäude(standort) { Kennzeichen = standort.Kennzeichen + "-G1", Bezeichnung = "Halle 2" };
            gebäude.Save();
            // Top-level area of the Gebäude; the next line nests a sub-area under it through the
            // two-argument constructor.
            var bereich = new Gebäudebereich(gebäude) { Kennzeichen = standort.Kennzeichen + "-EG", Bezeichnung = "Erdgeschoss" };
            bereich.Save();
            var unterbereich = new Gebäudebereich(gebäude, bereich) { Kennzeichen = standort.Kennzeichen + "-EG-W", Bezeichnung = "Westflügel" };
            unterbereich.Save();
            // The Raum belongs only to the sub-area, not to bereich itself, so deleting bereich
            // must look one level down.
            new Raum(unterbereich) { Kennzeichen = standort.Kennzeichen + "-R1", Bezeichnung = "Lager" }.Save();

            // der Raum liegt im Unterbereich: der bleibt mit seinem Raum erhalten
            Assert.Throws<ApplicationException>(() => bereich.Delete());
            // After the rejected Delete the sub-area with its Raum still exists.
            Assert.True(Gebäudebereich.GebäudebereichExistiert(unterbereich.ID));
        }

        [Fact]
        public void StandortMitGebaeudeUeberXmlInDenMandantenImportiert()
        {
            // The Kennzeichen is also how the imported Standort is found again, since the import
            // creates new IDs.
            string kz = "X-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var standort = new Standort { Kennzeichen = kz, Bezeichnung = "Werk Ost" };
            standort.Save();
            var gebäude = new Gebäude(standort) { Kennzeichen = kz + "-G1", Bezeichnung = "Lager" };
            gebäude.Save();
            // die Datei schreibt der Export mit den XML-Klassen der Bereiche, als XML mit Schema
            var ds = new System.Data.DataSet();
            // The export classes add the Standort and Gebäude rows to the DataSet, as the export
            // does for a file.
            Daten.Mgmt.Personal.Gebäudemanagement.ImportExportXML.StandortXML.AddStandort(ds, standort);
            Daten.Mgmt.Personal.Gebäudemanagement.ImportExportXML.GebäudeXML.AddGebäude(ds, gebäude);
            var xml = new System.IO.StringWriter();
            // WriteSchema embeds the schema, so ReadXml below restores the same tables and column
            // types.
            ds.WriteXml(xml, System.Data.XmlWriteMode.WriteSchema);
            // The originals are removed so the import has to create them anew; the Gebäude goes
            // first because a Standort with a Gebäude cannot be deleted.
            gebäude.Delete();
            standort.Delete();

            var datei = new System.Data.DataSet();
            // A fresh DataSet read from the written XML plays the part of the imported file.
            datei.ReadXml(new System.IO.StringReader(xml.ToString()));
            var import = new global::WaWi.Artikel.Artikelstamm.ImportExportXML.GManagementImport(datei);
            // LadeXML reads the DataSet and must return true before Importieren is called.
            Assert.True(import.LadeXML());
            import.Importieren(Daten.ProgressDialogNone.Instanz);

            // Single fails if the import created this Standort twice or not at all.
            var neu = new Gebäudemanagement().Standorte.Single(s => s.Kennzeichen == kz);
            Assert.Equal("Werk Ost", neu.Bezeichnung);
            // Bezeichnung and Kennzeichen of the Gebäude are both carried over.
            Assert.Equal(("Lager", kz + "-G1"), (neu.Gebäude.Single().Bezeichnung, neu.Gebäude.Single().Kennzeichen));
        }

        [Fact]
        public void LohnartMitNummerFuerDasLohnprogrammGespeichert()
        {
            // Lohnart.Urlaubstage is a predefined Lohnart; only its Nummer is changed.
            var urlaubstage = Daten.Mgmt.Personal.Lohnart.Urlaubstage;
            urlaubstage.Nummer = 4711;
            urlaubstage.Save();

            // The stored value is read straight from lohnarten; the test expects this Lohnart in
            // the row with LohnartID 8.
            Assert.Equal(4711, Convert.ToInt32(DbConnection.Current.getScalar("SELECT Nummer FROM lohnarten WHERE LohnartID=8")));
            // BezIntern and EingabeArt keep their values after Save.
            Assert.Equal(("Urlaubstage", Daten.Mgmt.Personal._Enumerationen.LohnartEingabeArt.Tage), (urlaubstage.BezIntern, urlaubstage.EingabeArt));
        }

        [Fact]
        public void ProjektMitTagebuchUmEineWocheVerschobenKopiert()
        {
            // The current user becomes a Mitarbeiter tied to a new employee before the project and
            // its diary entry are created.
            var benutzer = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            benutzer.Benutzertyp = WindowsControlLibrary.Benutzerverwaltung.Benutzertyp.Mitarbeiter;
            benutzer.PersonID = PersonalFixture.NeuerMitarbeiter("Messe", "Mia");
            var projekt = new ProjektModul.Projekt { Bezeichnung = "Messe 2026" };
            projekt.Save();
            // neue Einträge legt das Tagebuchfenster mit IsNew an
            new ProjektModul.ProjektTagebuch.ProjektTagebucheintrag(projekt, DbConnection.Current) { IsNew = true, Name = "Auftakt", Beschreibung = "Standplan abgestimmt", DateEintrag = (ZephirDate)new DateTime(2026, 3, 2) }.Save();

            // The copy constructor takes KopieParameter with three flags and a TimeSpan of seven
            // days by which the copied dates move.
            var kopie = new ProjektModul.Projekt(projekt, new ProjektModul.Aufgaben.Aufgabe.KopieParameter(true, true, true, TimeSpan.FromDays(7)));

            // Read by the copy's ProjektID, so only the copied diary entry is returned.
            var eintrag = DbConnection.Current.getSingleRow_Raw("SELECT aName, dateDatum FROM projekttagebucheintrag WHERE ProjektID=?", new Parameter("p", kopie.ID));
            // 2 March plus 7 days gives 9 March 2026; the name is unchanged.
            Assert.Equal(("Auftakt", new DateTime(2026, 3, 9)), ((string)eintrag[0], Convert.ToDateTime(eintrag[1])));
            // The copy gets its own project number.
            Assert.NotEqual(projekt.Nummer, kopie.Nummer);
        }

        [Fact]
        public void FremdpersonalMitDemKostensatzDerVorlageAngelegt()
        {
            // der Kostensatz in der Vorlage des Fremdpersonals
            DbConnection.Current.nonquery("UPDATE leiharbeiter SET fpKostensatz = 38.5 WHERE LeihArbID = 1");
            var leih = new PersonalModul.Leiharbeiter.Leiharbeiter(); // legt den Satz aus der Vorlage LeihArbID 1 an
            leih.LeaveEditmode();

            // Reloaded by ID so Kostensatz, Nummer and PersonalTable come from the stored row.
            var geladen = new PersonalModul.Leiharbeiter.Leiharbeiter(leih.ID);
            // 38.5 is the rate written into the template row above.
            Assert.Equal(38.5m, geladen.Kostensatz);
            // A Nummer other than 0 was assigned when the record was created.
            Assert.NotEqual(0, geladen.Nummer);
            Assert.Equal(PersonalModul.PersonalTable.Leiharbeiter, geladen.PersonalTable);
        }

        [Fact]
        public void KostensatzDesFremdpersonalsBleibtBeimSpeichernOhneAenderung()
        {
            // The rate is set later by SQL, so the Leiharbeiter object never assigns it itself.
            var leih = new PersonalModul.Leiharbeiter.Leiharbeiter();
            leih.LeaveEditmode();
            var db = DbConnection.Current;
            // 30 je Stunde (KSatzEinheitID 1); zweimal gespeichert, ohne den Satz zu ändern
            db.nonquery("UPDATE leiharbeiter SET fpKostensatz=30, KSatzEinheitID=1 WHERE LeihArbID=?", new Parameter("id", leih.ID));
            var stunde = new PersonalModul.Leiharbeiter.Leiharbeiter(leih.ID);
            // Loaded, then saved twice inside QueryEditmode and LeaveEditmode; a second Save with
            // unchanged data must not change fpKostensatz.
            stunde.QueryEditmode();
            stunde.Save();
            stunde.Save();
            stunde.LeaveEditmode();
            // Still 30 after both saves.
            Assert.Equal(30m, Convert.ToDecimal(db.getScalar("SELECT fpKostensatz FROM leiharbeiter WHERE LeihArbID=?", new Parameter("id", leih.ID))));
            // 0,5 je Minute (KSatzEinheitID 0)
            db.nonquery("UPDATE leiharbeiter SET fpKostensatz=0.5, KSatzEinheitID=0 WHERE LeihArbID=?", new Parameter("id", leih.ID));
            // Reloaded after the SQL change, so it holds 0.5 with unit 0.
            var minute = new PersonalModul.Leiharbeiter.Leiharbeiter(leih.ID);
            minute.QueryEditmode();
            minute.Save();
            minute.LeaveEditmode();
            // 0.5 survives the save; this time it is read through a new Leiharbeiter instead of
            // SQL.
            Assert.Equal(0.5m, new PersonalModul.Leiharbeiter.Leiharbeiter(leih.ID).Kostensatz);
        }

        [Fact]
        public void AngehoerigerUndQualifikationZumMitarbeiterGespeichert()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Familie", "Frank");
            // Loads the employee written by the helper; Angehöriger and Qualifikation are attached
            // to it.
            var ma = new PersonalModul.Mitarbeiter(persID);
            // die Felder füllt das Personalfenster
            new PersonalModul.Angehöriger(ma) { Status = "Ehefrau", Nachname = "Familie", Vorname = "Franziska", Telefon = "", Email = "", Anmerkungen = "", Geburtstag = (ZephirDate)new DateTime(1990, 4, 1) }.Save();
            // eine neue Qualifikation steht sofort als Zeile in der Datenbank; bearbeitet wird die geladene
            int qualiID = new PersonalModul.Qualifikation(ma).QualiID;
            // The two-argument constructor loads the row by QualiID; Save writes the fields into
            // that row, so only one Qualifikation exists.
            new PersonalModul.Qualifikation(ma, qualiID) { QualifikationsArt = "Ausbildung", QualifikationsTyp = "Beruf", Bezeichnung = "Elektroniker", Abschluss = "Gesellenbrief", Bewertung = "gut", Bemerkung = "", DateVon = (ZephirDate)new DateTime(2008, 9, 1), DateBis = (ZephirDate)new DateTime(2011, 8, 31) }.Save();

            var geladen = new PersonalModul.Mitarbeiter(persID);
            // AngehörigeListe is read through Cast<object> for Assert.Single, then cast back to
            // Angehöriger.
            var angehöriger = (PersonalModul.Angehöriger)Assert.Single(new PersonalModul.AngehörigenListe(geladen).AngehörigeListe.Cast<object>());
            // Geburtstag is a ZephirDate; Datum gives the DateTime to compare.
            Assert.Equal(("Ehefrau", "Franziska", new DateTime(1990, 4, 1)), (angehöriger.Status, angehöriger.Vorname, angehöriger.Geburtstag.Datum));
            // Single also shows that the row created empty was updated, not joined by a second
            // one.
            var qualifikation = Assert.Single(new PersonalModul.QualifikationsListe(geladen).Liste);
            Assert.Equal(("Elektroniker", "Gesellenbrief"), (qualifikation.Bezeichnung, qualifikation.Abschluss));
        }

        // ein neuer Mitarbeiter bekommt eine Kopie der alternativen Lohnkosten der Vorlage PersID 1; die Vorlage behält ihre
        [Fact]
        public void NeuerMitarbeiterBekommtEineKopieDerAlternativenLohnkosten()
        {
            var db = DbConnection.Current;
            // An extra alternative cost row for the template person PersID 1; its ID is kept for
            // the cleanup below.
            int vorlage = db.InsertValues_ID("alternativelohnkosten", new Parameter("fpLohnkosten", 31.5m), new Parameter("PersID", 1), new Parameter("aBezeichnung", "Nachtzuschlag"));
            try
            {
                // Mitarbeiter(false) creates a new employee; the assertions show that the
                // template's alternative costs are copied to it.
                var neu = new PersonalModul.Mitarbeiter(false);
                neu.LeaveEditmode();
                // The template row still belongs to PersID 1, so it was copied, not moved.
                Assert.Equal(1, db.getScalar("SELECT PersID FROM alternativelohnkosten WHERE aLohnkostenID=?", new Parameter("id", vorlage)).ToNullsafeInt());
                // The copy is found by the new employee's ID.
                var kopie = db.getSingleRow_Raw("SELECT fpLohnkosten, aBezeichnung FROM alternativelohnkosten WHERE PersID=?", new Parameter("p", neu.ID));
                Assert.Equal((31.5m, "Nachtzuschlag"), (Convert.ToDecimal(kopie[0]), (string)kopie[1]));
            }
            finally
            {
                // Removing the template row in finally keeps later new employees in the shared
                // database from receiving this copy; the copy itself stays.
                db.nonquery("DELETE FROM alternativelohnkosten WHERE aLohnkostenID=?", new Parameter("id", vorlage));
            }
        }

        [Fact]
        public void GespeicherterMitarbeiterBehaeltFamilienstandUndKostenstelle()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Stamm", "Stella");
            var db = DbConnection.Current;
            // Familienstand and Kostenstelle rows are made by SQL and linked in personal directly,
            // so the Mitarbeiter object only loads them.
            db.nonquery("INSERT INTO familienstand (aFamilienstand) VALUES ('verheiratet')");
            int famID = db.getScalar("SELECT LAST_INSERT_ID()").ToNullsafeInt();
            db.nonquery("INSERT INTO kostenstelle (Nummer, aName, aBeschreibung, bAktiv) VALUES (4100, 'Montage', '', 1)");
            int kstID = db.getScalar("SELECT LAST_INSERT_ID()").ToNullsafeInt();
            db.nonquery("UPDATE personal SET FamID=?, KostenstelleID=? WHERE PersID=?", new Parameter("f", famID), new Parameter("k", kstID), new Parameter("p", persID));

            // geladen und gespeichert, ohne Familienstand oder Kostenstelle anzufassen
            var ma = new PersonalModul.Mitarbeiter(persID);
            // A load and save round trip inside edit mode with no field changed.
            ma.QueryEditmode();
            ma.Save();
            ma.LeaveEditmode();

            var zeile = db.getSingleRow_Raw("SELECT FamID, KostenstelleID FROM personal WHERE PersID=?", new Parameter("p", persID));
            // Both IDs are unchanged in personal after saving.
            Assert.Equal((famID, kstID), (Convert.ToInt32(zeile[0]), Convert.ToInt32(zeile[1])));
        }

        [Fact]
        public void AnwesenheitMitPrivaterUnterbrechungErgibtZeitkonto()
        {
            // The person has no shift plan; 3 March 2026 is a Tuesday.
            int persID = PersonalFixture.NeuerMitarbeiter("Muster", "Max");
            var tag = new DateTime(2026, 3, 3);
            // SchichttagDatum assigns the attendance to that day; SetVon and SetBis take minutes
            // since midnight.
            var anw = new Anwesenheit(RessourceTyp.Mitarbeiter, persID) { SchichttagDatum = tag };
            // Arrival 8:00 is 480 minutes; departure 16:30 on the next line is 990.
            anw.SetVon(8 * 60, Erfassungsquelle.App);
            anw.SetBis(16 * 60 + 30, Erfassungsquelle.App);
            anw.Save();
            var meldungen = new System.Collections.Generic.List<(Anwesenheit, string)>();
            // The interruption starts at 12:00 of that day, given as a DateTime; messages produced
            // on the way are collected as pairs of Anwesenheit and text.
            var pause = anw.UnterbrechungStart(tag.AddHours(12), null, meldungen, Erfassungsquelle.App);
            // It ends at 12:45 (765 minutes), a 45-minute interruption.
            pause.SetBis(12 * 60 + 45, Erfassungsquelle.App);
            pause.Save();

            // EinsatzplanungTag.Get builds the day for the person, including its Zeitkonto and Ist
            // status.
            var t = EinsatzplanungTag.Get(RessourceTyp.Mitarbeiter, persID, tag);
            // 8:00–16:30 anwesend (510 min), davon 45 min private Unterbrechung
            Assert.Equal(510, t.Zeitkonto.AnwesenheitAnrechenbare);
            Assert.Equal(45, t.Zeitkonto.UnterbrechungPrivat);
            // Ist = 510 − 45 = 465.
            Assert.Equal(465, t.Zeitkonto.Ist);
            // With a departure set, the day's status is AnwesenheitBeendet.
            Assert.Equal(IstStatus.AnwesenheitBeendet, t.Ist.Status);
        }

        [Fact]
        public void AutomatischePauseNichtNachDemGehenGebucht()
        {
            // The name gets a random suffix; this Unterbrechungsart is assigned to the shift's
            // first break below.
            var mittag = new PersonalModul.PersonalEinrichtung.Urlaubsart.Unterbrechungsart { Bezeichnung = "Mittag " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            mittag.Save();
            // Pause1UnterbrechungsartID names the type under which the shift's first break would
            // be booked.
            var schicht = new Schicht { Bezeichnung = "Mittagsschicht", Pause1UnterbrechungsartID = mittag.ID };
            foreach (var t in schicht.Schichttage)
                t.Pause1 = new Spanne(12 * 60, 12 * 60 + 30);
            schicht.Save();
            var plan = new Schichtplan { Bezeichnung = "Montag" };
            plan.SchichtZuordnungen.Single().SchichtID = schicht.ID;
            plan.Save();
            int persID = PersonalFixture.NeuerMitarbeiter("Früh", "Frieda");
            int satz = SchichtplanZuordnung.CreateSchichtplanSet();
            DbConnection.Current.nonquery("UPDATE personal SET SchichtModellSetID=? WHERE PersID=?", new Parameter("s", satz), new Parameter("p", persID));
            // Same plan setup as in the shift plan test: the person follows the Monday plan from 1
            // January 2026.
            new SchichtplanZuordnung { SchichtplanID = plan.ID, SchichtplanSetID = satz, GültigVonDatum = new DateTime(2026, 1, 1) }.Save();

            // Montag 8:00 gekommen, 11:00 gegangen: die Pause um 12:00 liegt nach dem Gehen
            var tag = new DateTime(2026, 3, 9);
            var anw = new Anwesenheit(RessourceTyp.Mitarbeiter, persID) { SchichttagDatum = tag };
            anw.SetVon(8 * 60, Erfassungsquelle.App);
            // SchichtEnde records leaving at 11:00; the Anwesenheit is never saved, only its
            // in-memory interruptions are checked.
            anw.SchichtEnde(tag.AddHours(11), new System.Collections.Generic.List<(Anwesenheit, string)>(), Erfassungsquelle.App, null);
            // The break would start at 12:00, after leaving at 11:00, so no interruption is
            // booked.
            Assert.Empty(anw.Unterbrechungen);
        }

        [Fact]
        public void OffeneAnwesenheitAlsMeldungMitNummerUndNameGeladen()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Melder", "Marta");
            var tag = new DateTime(2026, 3, 4);
            // Only the arrival is set, so the attendance stays open.
            var anw = new Anwesenheit(RessourceTyp.Mitarbeiter, persID) { SchichttagDatum = tag };
            anw.SetVon(8 * 60, Erfassungsquelle.App);
            anw.Save();
            // The Meldung is tied to person and day; null is passed where a specific Anwesenheit
            // could be given.
            new ZeitwirtschaftMeldung(RessourceTyp.Mitarbeiter, persID, tag, Meldungstyp.OffeneAnwesenheit, null) { Text = "Gehen fehlt" }.Save();

            // Loads this person's messages; exactly one is expected.
            var meldung = Assert.Single(ZeitwirtschaftMeldung.Load(false, RessourceTyp.Mitarbeiter, persID));
            // The helper stores Nummer 1 with Name and Vorname; the Meldung is expected to carry
            // them as P1 and as first name followed by last name.
            Assert.Equal(("Gehen fehlt", "P1", "Marta Melder", Meldungstyp.OffeneAnwesenheit), (meldung.Text, meldung.PersonalNummer, meldung.PersonalName, meldung.Meldungstyp));
            // eine Meldung ohne eigene Anwesenheit gilt für jede Anwesenheit der Person an diesem Tag
            Assert.True(meldung.FürAnwesenheit(anw));
        }

        [Fact]
        public void MonatsabschlussSchreibtMonatskontoUndVortrag()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Abschluss", "Anna");
            var tag = new DateTime(2026, 3, 3);
            var anw = new Anwesenheit(RessourceTyp.Mitarbeiter, persID) { SchichttagDatum = tag };
            anw.SetVon(8 * 60, Erfassungsquelle.App);
            // 8:00 to 12:00 is 240 minutes.
            anw.SetBis(12 * 60, Erfassungsquelle.App);
            anw.Save();
            // A manual correction adds 30 minutes to the March account.
            new Korrektur(RessourceTyp.Mitarbeiter, persID) { Jahr = 2026, Monat = Monat.März, KontoMinuten = 30, Bezeichnung = "Nachtrag" }.Save();
            // March 2026 becomes the first closing month.
            Monatsabschluss.ErstabschlussFestlegen(new DateTime(2026, 3, 1));

            // The closing for March is saved before any person is closed in it.
            var abschluss = new Monatsabschluss(2026, Monat.März);
            abschluss.Save();
            var ma = new PersonalModul.Mitarbeiter(persID);
            // Before closing, Abschlussmonat is the month before the first closing month, 1
            // February.
            Assert.Equal(new DateTime(2026, 2, 1), ma.Abschlussmonat);
            // Closes March for this one person and writes the Monatskonto.
            abschluss.PersonAbschließen(ma);

            // 240 min anwesend ohne Schicht, +30 min Korrektur; der Saldo geht als Vortrag in den April
            var konto = Assert.Single(Monatskonto.Load(RessourceTyp.Mitarbeiter, persID, 2026, Monat.März));
            // Without a shift all 240 minutes count.
            Assert.Equal(240, konto.Zeitkonto.AnwesenheitAnrechenbare);
            // 240 + 30 = 270.
            Assert.Equal(270, konto.Monatssaldo);
            // The carry-over into April equals the March balance of 270.
            Assert.Equal(270, Monatskonto.GetVortragVormonate(RessourceTyp.Mitarbeiter, persID, new DateTime(2026, 4, 1)));
            // After closing, the person's Abschlussmonat moves to March.
            Assert.Equal(new DateTime(2026, 3, 1), new PersonalModul.Mitarbeiter(persID).Abschlussmonat);
            // The current month is April, the month after the last closing.
            Assert.Equal(new DateTime(2026, 4, 1), Monatsabschluss.GetLfdMonat());
            // derselbe Monat ein zweites Mal wird abgelehnt
            Assert.ThrowsAny<Exception>(() => abschluss.PersonAbschließen(new PersonalModul.Mitarbeiter(persID)));
        }

        [Fact]
        public void VortragOhneMonatskontenIstDerStundenvortrag()
        {
            // erster Monat: noch kein Monatskonto, 1,5 Stunden Vortrag aus der Übernahme
            int persID = PersonalFixture.NeuerMitarbeiter("Vortrag", "Vera");
            // fpStundenvortrag holds hours.
            DbConnection.Current.nonquery("UPDATE personal SET fpStundenvortrag=1.5 WHERE PersID=?", new Parameter("p", persID));

            // 1.5 × 60 = 90 minutes; with no Monatskonto before March only this stored carry-over
            // counts.
            Assert.Equal(90, Monatskonto.GetVortragVormonate(RessourceTyp.Mitarbeiter, persID, new DateTime(2026, 3, 1)));
        }

        // Restansprüche verfallen lassen (Jahresabschluss): der nicht genommene Vorjahresurlaub verfällt, das Jahr ist als
        // verfallen markiert
        [Fact]
        public void RestansprücheDesJahresabschlussesVerfallen()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Resturlaub", "Rita");
            var ma = new PersonalModul.Mitarbeiter(persID);
            ma.QueryEditmode();
            // 10 days of leave carried over from the previous year.
            ma.UrlaubVortragVorjahr = 10;
            ma.Save();
            ma.LeaveEditmode();
            // The 2025 year closing is saved before its remaining claims are processed.
            var abschluss = new Jahresabschluss(2025);
            abschluss.Save();
            // Takes a list of employees; here one, freshly loaded so it holds the saved
            // carry-over.
            abschluss.RestansprücheVerfallenLassen(new[] { new PersonalModul.Mitarbeiter(persID) });
            // All 10 days are recorded as lapsed.
            Assert.Equal(10m, new PersonalModul.Mitarbeiter(persID).UrlaubVortragVerfallen);
            // The 2025 row in pjahresabschluss is flagged as lapsed.
            Assert.Equal(1, DbConnection.Current.getScalar("SELECT bVerfallen FROM pjahresabschluss WHERE Jahr=2025").ToNullsafeInt());
        }

        [Fact]
        public void InaktiveArbeitskraftDesPpsWirdMitDemMitarbeiterWiederVerfuegbar()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Werker", "Willi");
            var db = DbConnection.Current;
            // A resource header with status 3 is linked to the person through arbeitskraft;
            // LAST_INSERT_ID passes the header's new ID.
            db.nonquery("INSERT INTO ressourcenheader (TypID, eStatus) VALUES (4, 3)");
            db.nonquery("INSERT INTO arbeitskraft (PersID, RessourcenHeaderID) VALUES (?, LAST_INSERT_ID())", new Parameter("p", persID));
            var ma = new PersonalModul.Mitarbeiter(persID);
            // With that header status the employee reads as not an active work resource.
            Assert.False(ma.AktiveArbeitskraftPPS);

            ma.QueryEditmode();
            // Setting the flag and saving the employee writes to the linked header, as asserted
            // below.
            ma.AktiveArbeitskraftPPS = true;
            ma.Save();
            ma.LeaveEditmode();
            // Kopf der Arbeitskraft: verfügbar, Nummer und Name vom Mitarbeiter
            var kopf = db.getSingleRow_Raw("SELECT eStatus, aNummer, aBezeichnung FROM ressourcenheader");
            // Status becomes 0, aNummer P1 from the helper's Nummer 1, and aBezeichnung is written
            // as "Name, Vorname".
            Assert.Equal(new object[] { 0, "P1", "Werker, Willi" }, kopf.Cast<object>().ToArray());
            Assert.True(new PersonalModul.Mitarbeiter(persID).AktiveArbeitskraftPPS);
        }

        [Fact]
        public void UeberschneidendeWartungDerMaschineWirdAbgelehnt()
        {
            // Resource header ID used only for these messages.
            const int maschine = 4711;
            var wartung = new PPS.Ressourcen.Meldungen.Maschinenmeldung { RessourcenHeaderID = maschine };
            // The Wartung covers 5 to 10 May 2026.
            wartung.UpdateMeldung(wartung, 1, new DateTime(2026, 5, 10), new DateTime(2026, 5, 5), "Inspektion", PPS.Enumerations.MaschinenmeldungTyp.Wartung);

            var reparatur = new PPS.Ressourcen.Meldungen.Maschinenmeldung { RessourcenHeaderID = maschine };
            // 8 to 12 May overlaps that Wartung, so UpdateMeldung throws ArgumentException; the
            // later Load returns two messages, so no row is left from this call.
            Assert.Throws<ArgumentException>(() => reparatur.UpdateMeldung(reparatur, 1, new DateTime(2026, 5, 12), new DateTime(2026, 5, 8), "Lager", PPS.Enumerations.MaschinenmeldungTyp.Reparatur));
            // danach angemeldet wird sie angenommen, und die Wartung zählt als Abwesenheit der Maschine
            reparatur.UpdateMeldung(reparatur, 1, new DateTime(2026, 5, 14), new DateTime(2026, 5, 11), "Lager", PPS.Enumerations.MaschinenmeldungTyp.Reparatur);
            // Loads May for the machine; the Wartung comes before the Reparatur.
            var meldungen = PPS.Ressourcen.Meldungen.Maschinenmeldung.Load(maschine, new DateTime(2026, 5, 1), new DateTime(2026, 5, 31));
            Assert.Equal(new[] { "Inspektion", "Lager" }, meldungen.Select(mm => mm.Bemerkungen).ToArray());
            // The Wartung is returned as an absence of type Maschinenmeldung.
            Assert.Equal(AbwesenheitTyp.Maschinenmeldung, meldungen[0].AbwesenheitTyp);
        }

        [Fact]
        public void UrlaubKrankmeldungUndFehlzeitAlsAbwesenheitenMitHalbemUrlaubstag()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Urlauber", "Uwe");
            // Mo 6.7.–Fr 10.7.2026, freitags halbtags, ohne Schichtplan
            var urlaub = new Urlaub(persID) { VonDatum = new DateTime(2026, 7, 6), BisDatum = new DateTime(2026, 7, 10), HalbtagsBis = true, UnabhängigSchichtplan = true };
            urlaub.Save();
            // die Textfelder füllt das Erfassungsfenster mit Text, nie mit null
            new Krankmeldung(persID) { VonDatum = new DateTime(2026, 7, 13), BisDatum = new DateTime(2026, 7, 14), ArztName = "Dr. Heil", ArztVorw = "", ArztTel = "", ArztVorwFax = "", ArztFax = "", Bemerkungen = "" }.Save();

            // One full-shift absence on Monday 20 July, 8:00 to 16:00.
            new Fehlzeit(persID) { VonDatum = new DateTime(2026, 7, 20), BisDatum = new DateTime(2026, 7, 20), GanzerSchichttag = true, Uhrzeit = new Spanne(8 * 60, 16 * 60), Bemerkungen = "", Telefon = "" }.Save();

            // All three kinds load through Abwesenheit.LoadAbwesenheiten, here in date order.
            var abwesenheiten = Abwesenheit.LoadAbwesenheiten(RessourceTyp.Mitarbeiter, persID, new DateTime(2026, 7, 1), new DateTime(2026, 7, 31));
            Assert.Equal(new[] { AbwesenheitTyp.Urlaub, AbwesenheitTyp.Krankmeldung, AbwesenheitTyp.Fehlzeit }, abwesenheiten.Select(a => a.AbwesenheitTyp).ToArray());
            // Reloaded by ID; only the number of affected days is used.
            new Urlaub(urlaub.ID, true).GetBetroffeneTage(out decimal tage, out _, out _);
            // Monday to Thursday count 4 full days, Friday 0.5, together 4.5.
            Assert.Equal(4.5m, tage);
            // Wednesday 8 July falls inside the leave, so the day's Soll status is Urlaub.
            Assert.Equal(SollStatus.Urlaub, EinsatzplanungTag.Get(RessourceTyp.Mitarbeiter, persID, new DateTime(2026, 7, 8)).Soll.Status);
        }

        [Fact]
        public void KrankmeldungOhneArztangabenWirdGeladen()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Kranz", "Karl");
            // Arzt und Bemerkungen bleiben leer (NULL in der Datenbank)
            new Krankmeldung(persID) { VonDatum = new DateTime(2026, 8, 3), BisDatum = new DateTime(2026, 8, 4) }.Save();

            // LoadAbwesenheiten returns the base type, so the single entry is cast to
            // Krankmeldung.
            var krank = (Krankmeldung)Assert.Single(Abwesenheit.LoadAbwesenheiten(RessourceTyp.Mitarbeiter, persID, new DateTime(2026, 8, 1), new DateTime(2026, 8, 31)));
            // The NULL doctor name is loaded as null.
            Assert.Equal((new DateTime(2026, 8, 3), null), (krank.VonDatum, krank.ArztName));
        }

        // bejaht jede Frage (wie ein Anwender, der "Ja" klickt); alles andere wie beim Dienst
        class JaVerweisManager : Logik.LogVerweisManager
        {
            /// <summary>
            /// The base is built for the Avenue package.
            /// </summary>
            public JaVerweisManager() : base(Tools.ZephirPaket.Avenue) { }
            /// <summary>
            /// Answers every message with Yes, so dialogs that ask run through without user input.
            /// </summary>
            protected override Daten.MessageOption SendeNachricht(Daten.ZephirMessage Nachricht, Daten.MessageOutput Ausgabe) => Daten.MessageOption.Yes;
        }

        [Fact]
        public void MonatsabschlussAusDerOberflächeSchließtDenGewähltenMitarbeiterAb()
        {
            // ShowMonatsabschlussDialog geht über den Personal-VerweisManager, den der Start setzt
            int persID = PersonalFixture.NeuerMitarbeiter("Dialog", "Dora");
            // (ein Monat, in dem kein Mitarbeiter der anderen Tests zwei Monate zurückliegt)
            Monatsabschluss.ErstabschlussFestlegen(new DateTime(2026, 8, 1));
            // Both static managers are saved as one tuple and put back in finally, so other tests
            // keep the originals even if the dialog throws.
            var vorher = (Daten.VerweisManager.Instanz, Daten.Mgmt.Personal.VerweisManager.Instanz);
            // JaVerweisManager answers the dialog's questions with Yes.
            Daten.VerweisManager.Instanz = new JaVerweisManager();
            // The personnel VerweisManager comes from Forms, as set at startup.
            Daten.Mgmt.Personal.VerweisManager.Instanz = new Forms.Mgmt.Personal.VerweisManager();
            try
            {
                // Runs the closing dialog for the chosen employee.
                Monatsabschluss.ShowMonatsabschlussDialog(new PersonalModul.Mitarbeiter(persID));
            }
            finally
            {
                (Daten.VerweisManager.Instanz, Daten.Mgmt.Personal.VerweisManager.Instanz) = vorher;
            }
            // Abschlussmonat is August, the first closing month, so the dialog closed it.
            Assert.Equal(new DateTime(2026, 8, 1), new PersonalModul.Mitarbeiter(persID).Abschlussmonat);
        }

        [Fact]
        public void BewerberWirdEingestelltMitArbeitshistorie()
        {
            // der Urlaubsanspruch in der Vorlage PersID 1
            DbConnection.Current.nonquery("UPDATE personal SET fpAnzUtage=28 WHERE PersID=1");
            var bewerber = new PersonalModul.Mitarbeiter(true); // legt den Satz gleich an, Eintritt heute
            // Only the general VerweisManager is replaced here; it is restored in finally.
            var vorher = Daten.VerweisManager.Instanz;
            Daten.VerweisManager.Instanz = new JaVerweisManager();
            try
            {
                var geladen = new PersonalModul.Mitarbeiter(bewerber.ID);
                Assert.True(geladen.Bewerber);
                // 28 days come from the template PersID 1 updated above.
                Assert.Equal(28m, geladen.JahresurlaubTage);
                // eingestellt wird im offenen Satz (er ist seit dem Anlegen in Bearbeitung)
                Assert.True(bewerber.BewerberEinstellen());
                // Edit mode ends after hiring, committing the change.
                bewerber.LeaveEditmode();
            }
            finally
            {
                Daten.VerweisManager.Instanz = vorher;
            }

            var eingestellt = new PersonalModul.Mitarbeiter(bewerber.ID);
            // After hiring the record is no longer an applicant.
            Assert.False(eingestellt.Bewerber);
            // Exactly one Arbeitshistorie entry for the record.
            var historie = Assert.Single(PersonalModul.Arbeitshistorie.Load(PersonalModul.PersonalTable.Mitarbeiter, bewerber.ID));
            // The entry keeps the earlier state, PersonalArt Bewerber.
            Assert.Equal(PersonalModul.PersonalArt.Bewerber, historie.PersonalArt);
            // Its Eintritt is the database's current date, the day the applicant was created.
            Assert.Equal(DbConnection.Current.GetDate(), historie.EintrittsDatum);
        }

        [Fact]
        public void NiederlassungUndEbeneAusDemBereichsbaum()
        {
            // Teilbaum neben dem des Mandanten: Werk Süd (Zweigniederlassung) mit der Abteilung Montage
            DbConnection.Current.nonquery("INSERT INTO bereiche (BereicheID, aBez, aBemerkung, lft, rgt, root, typID, WaehrungID, fpEnergietarif, eNiederlassungstyp, aEmail, aWeb) VALUES " +
                "(9100, 'Firma', '', 9000, 9005, 0, 0, 0, 0, 0, '', ''), (9101, 'Werk Süd', '', 9001, 9004, 0, 0, 0, 0, 1, '', ''), (9102, 'Montage', '', 9002, 9003, 0, 0, 0, 0, 0, '', '')");

            // Loads the innermost node, Montage.
            var montage = new PersonalModul.Unternehmensstruktur.Bereich(9102);

            // Nested intervals: 9002–9003 lies in 9001–9004, which lies in 9000–9005, so Firma is
            // level 0, Werk Süd 1 and Montage 2.
            Assert.Equal(2, montage.Level);
            // Werk Süd, the only node with eNiederlassungstyp 1, is the enclosing Niederlassung.
            Assert.Equal(9101, montage.Niederlassung.ID);
            // Montage has eNiederlassungstyp 0.
            Assert.False(montage.IstNiederlassung);
        }

        [Fact]
        public void ProjektstundenDerPersonGebuchtUndGeladen()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Stunden", "Stefan");
            var benutzer = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            benutzer.Benutzertyp = WindowsControlLibrary.Benutzerverwaltung.Benutzertyp.Mitarbeiter;
            benutzer.PersonID = persID;
            var projekt = new ProjektModul.Projekt { Bezeichnung = "Dach" };
            projekt.Save();
            // The resource ties the employee to the project's main task with 10 target hours.
            var ressource = new PersonalModul.Projektstunden.Projektressource(projekt.Hauptaufgabe, new PersonalModul.Mitarbeiter(persID)) { SollStunden = 10 };
            ressource.Save();
            new PersonalModul.Projektstunden.Projektstunde(ressource) { IstStunden = 2.5m, Datum = new DateTime(2026, 6, 1) }.Save();
            new PersonalModul.Projektstunden.Projektstunde(ressource) { IstStunden = 4m, Datum = new DateTime(2026, 6, 2) }.Save();

            var geladen = Assert.Single(PersonalModul.Projektstunden.Projektressource.Load(MitarbeiterID: persID));
            // 2.5 + 4 = 6.5 actual hours summed from both bookings.
            Assert.Equal((10m, 6.5m), (geladen.SollStunden, geladen.IstStunden));
            // The IstStunden setter rejects 0 with ArgumentException.
            Assert.Throws<ArgumentException>(() => new PersonalModul.Projektstunden.Projektstunde(geladen).IstStunden = 0);
        }

        [Fact]
        public void AusstattungVerliehenUndNachDemAusbuchenAbgeschlossen()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Leiher", "Lars");
            var benutzer = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            // die Felder füllt das Ausstattungsfenster
            var bohrer = new PersonalModul.Ausstattung.Ausstattung(benutzer, PersonalModul.Ausstattung.Ausstattungstyp.Bestandteile)
            { Bezeichnung = "Bohrmaschine", Inventarnummer = "INV-7", Kennzeichen = "SN-1", Beschreibung = "", Gesamtmenge = 3 };
            // The Ausleihe is built with bohrer as parent and not kept; saving bohrer on the next
            // line stores it too, as the reload shows.
            new PersonalModul.Ausstattung.Ausleihe(bohrer) { PersID = persID, Vorname = "Lars", Nachname = "Leiher", Gesamtmenge = 2, Restmenge = 2, DatumAusleihe = (ZephirDate)new DateTime(2026, 5, 4) };
            bohrer.Save();

            // Reloaded by AusstattungsID.
            var geladen = new PersonalModul.Ausstattung.Ausstattung(benutzer, bohrer.AusstattungsID);
            var ausleihe = Assert.Single(geladen.Ausleihen.Cast<PersonalModul.Ausstattung.Ausleihe>());
            // PersNummer 1 is the helper's Nummer; 2 of 3 pieces are still out and the loan is
            // open.
            Assert.Equal(("Bohrmaschine", 1, 2m, false), (geladen.Bezeichnung, ausleihe.PersNummer, ausleihe.Restmenge, ausleihe.Abgeschlossen));

            // beide Stück ausgebucht: die Ausleihe ist abgeschlossen und wird nur noch auf Wunsch geladen
            ausleihe.Restmenge = 0;
            // Both pieces are booked out, leaving Restmenge 0.
            ausleihe.Ausgebucht = 2;
            geladen.Save();
            // The default load leaves out closed Ausleihen.
            Assert.Empty(new PersonalModul.Ausstattung.Ausstattung(benutzer, bohrer.AusstattungsID).Ausleihen);
            // With the extra constructor arguments the closed Ausleihe is loaded and reports
            // Abgeschlossen.
            Assert.True(Assert.Single(new PersonalModul.Ausstattung.Ausstattung(benutzer, bohrer.AusstattungsID, false, true).Ausleihen.Cast<PersonalModul.Ausstattung.Ausleihe>()).Abgeschlossen);
        }

        [Fact]
        public void SchluesselVerliehenMindertDenBestandLeihscheinEndetAnDerLizenz()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Pförtner", "Paul");
            var benutzer = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            var anlage = new PersonalModul.Ausstattung.Ausstattung(benutzer, PersonalModul.Ausstattung.Ausstattungstyp.Schlüssel)
            { Bezeichnung = "Generalschlüssel", Inventarnummer = "GS", Kennzeichen = "", Beschreibung = "" };
            // Two keys under the key set; GS-1 is lent below, GS-2 stays in stock.
            var verliehen = new PersonalModul.Schlüsselverwaltung.Schlüssel(anlage) { Bezeichnung = "GS-1", Seriennummer = "1001" };
            new PersonalModul.Schlüsselverwaltung.Schlüssel(anlage) { Bezeichnung = "GS-2", Seriennummer = "1002" };
            var ausleihe = new PersonalModul.Ausstattung.Ausleihe(anlage) { PersID = persID, Vorname = "Paul", Nachname = "Pförtner", Gesamtmenge = 1, Restmenge = 1 };
            // The key is linked to the Ausleihe by its ID and marked as lent.
            verliehen.AusleiheID = ausleihe.ID;
            verliehen.Status = PersonalModul.Schlüsselverwaltung.Schlüsselstatus.Ausgeliehen;
            anlage.Save();

            var geladen = new PersonalModul.Ausstattung.Ausstattung(benutzer, anlage.AusstattungsID);
            // Totalmenge counts both keys, Lagermenge only the one not lent.
            Assert.Equal((2m, 1m), (geladen.Totalmenge, geladen.Lagermenge));
            var geladeneAusleihe = Assert.Single(geladen.Ausleihen.Cast<PersonalModul.Ausstattung.Ausleihe>());
            // The Ausleihe lists only the lent key 1001.
            Assert.Equal("1001", Assert.Single(geladeneAusleihe.Schlüssel).Seriennummer);

            // der Leihschein geht in die Druckvorschau (Formularfenster aus 019); die verweigert ohne Lizenz
            var vorher = Daten.Basis.Formulare.VerweisManager.Instanz;
            // The Forms manager is what opens the print preview; it is restored in finally.
            Daten.Basis.Formulare.VerweisManager.Instanz = new Forms.Basis.Formulare.VerweisManager();
            try
            {
                // The LicenseException shows that Drucken got as far as the print preview.
                Assert.Throws<CallaTia.LicenseException>(() => new PersonalModul.Ausstattung.AusleiheDruck().Drucken(geladeneAusleihe));
            }
            finally
            {
                Daten.Basis.Formulare.VerweisManager.Instanz = vorher;
            }
        }

        [Fact]
        public void LeihscheinAnEinenLieferantenMitBuchstabenInDerNummer()
        {
            var anlage = new PersonalModul.Ausstattung.Ausstattung(WindowsControlLibrary.Benutzerverwaltung.User.Current, PersonalModul.Ausstattung.Ausstattungstyp.Bestandteile)
            { Bezeichnung = "Hubwagen", Inventarnummer = "HW-1", Kennzeichen = "", Beschreibung = "", Gesamtmenge = 1 };
            // A loan to a supplier: no PersID, a supplier number with letters and the company name
            // as Nachname.
            var ausleihe = new PersonalModul.Ausstattung.Ausleihe(anlage) { LieferantNummer = "L-100", Vorname = "", Nachname = "Spedition Meyer", Gesamtmenge = 1, Restmenge = 1 };

            // der Leihschein erreicht die Druckvorschau, die ohne Lizenz verweigert
            var vorher = Daten.Basis.Formulare.VerweisManager.Instanz;
            Daten.Basis.Formulare.VerweisManager.Instanz = new Forms.Basis.Formulare.VerweisManager();
            try
            {
                // Reaching the LicenseException shows the letters in the number did not stop the
                // print path.
                Assert.Throws<CallaTia.LicenseException>(() => new PersonalModul.Ausstattung.AusleiheDruck().Drucken(ausleihe));
            }
            finally
            {
                Daten.Basis.Formulare.VerweisManager.Instanz = vorher;
            }
        }

        [Fact]
        public void ProjektplanSchritteFortlaufendJePlanNummeriert()
        {
            var benutzer = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            var erster = new ProjektModul.ProjektPlan.ProjektSchritt();
            // 71 and 72 are passed as the plan; each step receives its Nummer and SchrittID from
            // NeuerSchritt.
            ProjektModul.ProjektPlan.Projektplan.NeuerSchritt(benutzer, 71, erster);
            ProjektModul.ProjektPlan.Projektplan.NeuerSchritt(benutzer, 72, new ProjektModul.ProjektPlan.ProjektSchritt());
            var zweiter = new ProjektModul.ProjektPlan.ProjektSchritt();
            ProjektModul.ProjektPlan.Projektplan.NeuerSchritt(benutzer, 71, zweiter);

            // Numbers are strings and count per plan: the step for 72 does not advance plan 71,
            // which gets 1 and 2.
            Assert.Equal(("1", "2"), (erster.Nummer, zweiter.Nummer));
            // Load(71) returns both steps in creation order and leaves out the step of 72.
            Assert.Equal(new[] { erster.SchrittID, zweiter.SchrittID }, ProjektModul.ProjektPlan.Projektplan.Load(71).Select(p => p.SchrittID).ToArray());
        }

        [Fact]
        public void TerminWirdAnZweitenBenutzerVersandt()
        {
            var db = DatabaseLibrary.DbConnection.Current;
            // A second user copying the current user's AnschriftID; its new ID becomes the
            // recipient.
            db.nonquery("INSERT INTO user (aUserName, logins, eTyp, AnschriftID) SELECT 'kollege', 0, 1, AnschriftID FROM user WHERE UserID=?", new DatabaseLibrary.Parameter("id", WindowsControlLibrary.Benutzerverwaltung.User.Current.ID));
            int kollege = db.getScalar("SELECT LAST_INSERT_ID()").ToNullsafeInt();
            var termin = new PIMModul.Termin { Betreff = "Abstimmung", OhneUhrzeit = false, TerminBeginn = new DateTime(2026, 6, 2, 10, 0, 0), TerminEnde = new DateTime(2026, 6, 2, 11, 0, 0) };
            termin.Save();

            int absender = WindowsControlLibrary.Benutzerverwaltung.User.Current.ID;
            // TerminSenden returns true after creating the sending row.
            Assert.True(PIMModul.Terminversand.TerminSenden(termin.ID, absender, kollege));
            // The sending is loaded through the SendeID found for the recipient.
            var versand = new PIMModul.Terminversand(db.getScalar("SELECT SendeID FROM termineversendung WHERE AnUserID=?", new DatabaseLibrary.Parameter("an", kollege)).ToNullsafeInt());
            Assert.Equal(absender, versand.VonUserID);
            Assert.Equal("Abstimmung", versand.Termin.Betreff);
            Assert.False(versand.Angeschaut);
            // der Empfänger nimmt an: gesehen und bestätigt werden gespeichert
            versand.Angeschaut = versand.Angenommen = true;
            // Saves both flags set by the recipient.
            versand.Save();
            // Reloaded by ID to check the stored flag.
            Assert.True(new PIMModul.Terminversand(versand.ID).Angenommen);
        }

        [Fact]
        public void ProjektMitAufgabenWirdGespeichertUndGeladen()
        {
            // Verantwortlicher neuer Aufgaben ist der Mitarbeiter des angemeldeten Benutzers
            int persID = PersonalFixture.NeuerMitarbeiter("Planer", "Paula");
            var benutzer = WindowsControlLibrary.Benutzerverwaltung.User.Current;
            benutzer.Benutzertyp = WindowsControlLibrary.Benutzerverwaltung.Benutzertyp.Mitarbeiter;
            benutzer.PersonID = persID;
            var projekt = new ProjektModul.Projekt { Bezeichnung = "Umbau Halle 2" };
            projekt.Save();
            // The task is attached below the project's main task through SetOberaufgabe with its
            // ID and the project number.
            var aufgabe = new ProjektModul.Aufgaben.Aufgabe(false) { Bezeichnung = "Statik prüfen" };
            aufgabe.SetOberaufgabe(projekt.Hauptaufgabe.ID, projekt.Nummer);
            aufgabe.Save();

            // Loaded by number, so the assertions see the stored project.
            var geladen = ProjektModul.Projekt.LoadByNummer(projekt.Nummer);
            Assert.Equal("Umbau Halle 2", geladen.Bezeichnung);
            Assert.True(geladen.Hauptaufgabe.IsProjektaufgabe);
            // AllRekursiv lists the main task first, then the task below it.
            Assert.Equal(new[] { "Umbau Halle 2", "Statik prüfen" }, geladen.Hauptaufgabe.Node.AllRekursiv.Select(a => a.Aufgabe.Bezeichnung).ToArray());
            // die Daten der Projektakte (Projektdruck) enthalten das Projekt
            var akte = new ProjektModul.Drucken.ProjektDruck(new System.Collections.Generic.List<int> { projekt.ID }).CreateDataSet();
            // The Projekt table holds one row for the single project ID.
            var zeile = akte.Tables["Projekt"].Rows.Cast<System.Data.DataRow>().Single();
            // The columns are named nummer and Bezeichnung.
            Assert.Equal((projekt.Nummer, "Umbau Halle 2"), ((string)zeile["nummer"], (string)zeile["Bezeichnung"]));
        }
    }
    // Jahresabschluss in einem eigenen Mandanten (verändert den Erstabschluss des Personals)
    public class PersonalabschlussTests : IClassFixture<PersonalFixture>
    {
        /// <summary>
        /// This class gets its own PersonalFixture instance, separate from the one shared by
        /// PersonalTests.
        /// </summary>
        public PersonalabschlussTests(PersonalFixture m) => m.Anmelden();

        [Fact]
        public void JahresabschlussErstNachDenMonatenUndMitResturlaubAlsVortrag()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Jahr", "Jana");
            // 30 days of annual leave for this person.
            DbConnection.Current.nonquery("UPDATE personal SET fpAnzUtage=30 WHERE PersID=?", new Parameter("p", persID));
            // Abgezogen marks leave of this type as deducted from the entitlement.
            var art = new Urlaubsart { Bezeichnung = "Erholungsurlaub", Abgezogen = true };
            art.Save();
            // Monday 6 to Friday 10 July with a half Friday: 4.5 days.
            new Urlaub(persID) { Urlaubsart = art, VonDatum = new DateTime(2026, 7, 6), BisDatum = new DateTime(2026, 7, 10), HalbtagsBis = true, UnabhängigSchichtplan = true }.Save();
            // January 2026 becomes the first closing month.
            Monatsabschluss.ErstabschlussFestlegen(new DateTime(2026, 1, 1));
            var jahr = new Jahresabschluss(2026);
            jahr.Save();

            // solange Monate des Jahres offen sind, wird das Jahr nicht abgeschlossen
            Assert.ThrowsAny<Exception>(() => jahr.PersonAbschließen(new PersonalModul.Mitarbeiter(persID)));
            var dezember = new Monatsabschluss(2026, Monat.Dezember);
            dezember.Save();
            // Setting the person's last closing to December by SQL stands for closing every month
            // of 2026.
            DbConnection.Current.nonquery("UPDATE personal SET PMonatsabschlussID=? WHERE PersID=?", new Parameter("m", dezember.ID), new Parameter("p", persID));
            // With December closed, the year closing succeeds.
            jahr.PersonAbschließen(new PersonalModul.Mitarbeiter(persID));

            // 30 Tage Anspruch, 4,5 genommen: 25,5 gehen als Vortrag ins neue Jahr
            var ma = new PersonalModul.Mitarbeiter(persID);
            Assert.Equal(2026, ma.Abschlussjahr);
            // 30 − 4.5 = 25.5 days carried into the next year.
            Assert.Equal(25.5m, ma.UrlaubVortragVorjahr);
        }

        [Fact]
        public void BereinigungLoeschtZeitwirtschaftVorDemLetztenAbgeschlossenenJahr()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Alt", "Anton");
            // One attendance in 2020, long before the closed years, and one in 2026.
            foreach (var tag in new[] { new DateTime(2020, 6, 1), new DateTime(2026, 6, 1) })
            {
                var anw = new Anwesenheit(RessourceTyp.Mitarbeiter, persID) { SchichttagDatum = tag };
                anw.SetVon(8 * 60, Erfassungsquelle.App);
                anw.SetBis(12 * 60, Erfassungsquelle.App);
                anw.Save();
            }
            // 2024 and 2025 are recorded as closed years.
            DbConnection.Current.nonquery("INSERT INTO pjahresabschluss (Jahr) VALUES (2024), (2025)");
            // ResetCache drops the cached settings so GetPersonalEinrichtung reflects the current
            // data.
            PersonalModul.PersonalEinrichtung.PersonalEinrichtung.ResetCache();
            var einrichtung = PersonalModul.PersonalEinrichtung.PersonalEinrichtung.GetPersonalEinrichtung();
            // No extra years are kept beyond the closing rule.
            einrichtung.BereinigungZeitwirtschaftJahre = 0;

            // Returns true when the cleanup ran.
            Assert.True(einrichtung.BereinigeZeitwirtschaft());

            // bis Ende des Jahres vor dem letzten Abschluss gelöscht, das laufende Jahr bleibt
            Assert.Equal(0L, Convert.ToInt64(DbConnection.Current.getScalar("SELECT COUNT(*) FROM zefanwesenheit WHERE dateSchichttag='2020-06-01'")));
            // The 2026 attendance is kept.
            Assert.Equal(1L, Convert.ToInt64(DbConnection.Current.getScalar("SELECT COUNT(*) FROM zefanwesenheit WHERE dateSchichttag='2026-06-01'")));
        }

        [Fact]
        public void TeilweiseBereinigungDesFremdpersonalsLaesstDenUrlaubDerMitarbeiter()
        {
            int persID = PersonalFixture.NeuerMitarbeiter("Bleibt", "Berta");
            // A leave of the employee in 2025, before the cleanup date.
            new Urlaub(persID) { VonDatum = new DateTime(2025, 3, 2), BisDatum = new DateTime(2025, 3, 6), UnabhängigSchichtplan = true }.Save();
            var leih = new PersonalModul.Leiharbeiter.Leiharbeiter();
            leih.LeaveEditmode();

            // Bereinigung vor 2026 nur für das gewählte Fremdpersonal
            Assert.True(PersonalModul.PersonalEinrichtung.PersonalEinrichtung.ResetZeitwirtschaftTeilweise(new DateTime(2026, 1, 1), leih, false));

            // The employee's leave remains, since only the chosen Leiharbeiter was cleaned.
            Assert.Equal(1L, Convert.ToInt64(DbConnection.Current.getScalar("SELECT COUNT(*) FROM urlaub WHERE PersonalID=?", new Parameter("p", persID))));
        }
    }
}
