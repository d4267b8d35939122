/*
 * Exercises accounting, fixed-asset, dunning, DATEV and payment code against one client database
 * that the ReWeMandant fixture shares with every test in the class. xUnit builds a fresh ReWeTests
 * for each test, so each test logs in through the constructor and logs out in Dispose, while the
 * rows it writes stay in the database for later tests. Most tests seed rows straight into tables
 * through m.Prüfung, then load or compute through the domain classes and read columns back with
 * SQL. Static VerweisManager instances are swapped for a test and restored in finally blocks,
 * because they are process-wide. Helpers such as Periode, Umsätze, Spalte and SepaUeberweisung
 * hold the repeated setup and reads.
 */
using System;
using DatabaseLibrary;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.FiBuEinrichtung;
using FiBuModul.Kostenstelle;
using FiBuModul.Sachkonto;
using Datev;
using FiBuModul.Zahlungsbedingungen;
using Zahlungsverkehr.Einrichtung;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.ReWe
{
    // Der Mandant von Tests.Fenvito.MandantFixture; die FiBu-Einrichtung (Parameter, Steuerschlüssel, Geschäftsjahr) und die
    // Mandantenwährung Euro liefert Datenbank/ mit.
    public sealed class ReWeMandant : Tests.Fenvito.MandantFixture
    {
    }

    // Finanzbuchhaltung (010/011) hinter der Anmeldung: Konten, Kostenstellen, Buchungsperioden mit Monatsabschluss, DATEV-Stammdaten, Kennzahlen, Zahlungsvorschlag
    public class ReWeTests : IClassFixture<ReWeMandant>, IDisposable
    {
        /// <summary>
        /// Shared fixture; its Prüfung member gives the raw SQL access used to seed tables and
        /// inspect results.
        /// </summary>
        private readonly ReWeMandant m;
        /// <summary>
        /// Logged-in user, handed to most domain constructors below and logged out again in
        /// Dispose.
        /// </summary>
        private readonly User u;

        /// <summary>
        /// Runs once per test because xUnit creates a new instance each time, while the fixture is
        /// built once for the whole class.
        /// </summary>
        public ReWeTests(ReWeMandant f)
        {
            m = f;
            // The user must exist before any test body runs, since nearly every domain constructor
            // below takes it.
            u = m.Anmelden();
        }

        /// <summary>
        /// Pairs with the login in the constructor, so each test ends with its own logout.
        /// </summary>
        public void Dispose() => u.LogoutEx(true);

        /// <summary>
        /// The row stores Nummer as the string "1200", yet the factory's KontoNr equals the integer
        /// 1200; the factory returns the concrete SachKonto for KontoArt.Sachkonto, and KontoArt is
        /// compared with Assert.Same, so its values are shared instances.
        /// </summary>
        [Fact]
        public void SachkontoUeberKontoFactoryAlsIKontoInterface()
        {
            int id = m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", "1200"), new Parameter("SKRNummer", 3), new Parameter("Jahr", 2026),
                new Parameter("aBezeichnung", "Bank"));

            IKontoInterface konto = KontoFactory.CreateKonto(id, KontoArt.Sachkonto);
            Assert.IsType<SachKonto>(konto);
            Assert.Equal(1200, konto.KontoNr);
            Assert.Equal("Bank", konto.Bezeichnung);
            Assert.Same(KontoArt.Sachkonto, konto.KontoArt);
        }

        /// <summary>
        /// Worked numbers: 12 000 spread linearly over 4 years gives 3 000 a year for 2026 to 2029,
        /// and the book value falls 12 000 → 9 000 → 6 000 → 3 000 → 0. The plan is built from an
        /// asset that is never saved.
        /// </summary>
        [Fact]
        public void LinearerAbschreibungsplanVerteiltDieAnschaffungskostenAufDieNutzungsjahre()
        {
            // ein Anlagegut vor dem Speichern (lineare AfA ist die Vorgabe): 12 000 über vier Jahre ab Januar 2026
            var gut = new AnlagenBuchhaltung.AnlagenGüter.Anlagengut { Einkaufspreis = 12000m, Nutzungsdauer = 4, DateKaufdatum = new ZephirDate(new DateTime(2026, 1, 1)) };

            // With PeriodenTyp.Jährlich the assertions expect exactly one period per calendar
            // year.
            var jahre = new AnlagenBuchhaltung.Abschreibungsplan.AbschreibungsplanListe(gut, AnlagenBuchhaltung.Abschreibungsplan.PeriodenTyp.Jährlich).AbschreibungsPerioden;
            Assert.Equal(new[] { 2026, 2027, 2028, 2029 }, System.Linq.Enumerable.Select(jahre, p => p.Jahr));
            Assert.All(jahre, p => Assert.Equal(3000m, p.Abschreibungsbetrag));
            Assert.Equal(new[] { 9000m, 6000m, 3000m, 0m }, System.Linq.Enumerable.Select(jahre, p => p.Buchwert));
        }

        // ein Anlagegut wird gespeichert und über seine Inventarnummer mit Kategorie, Anschaffungskosten und Ende der
        // linearen Abschreibung wieder geladen; ein zweites mit derselben Nummer weist das Speichern ab
        [Fact]
        public void AnlagegutSpeichernUndUeberDieInventarnummerLaden()
        {
            // Each asset test uses its own category number and inventory number, because rows from
            // the other tests remain in the shared database.
            int kategorie = m.Prüfung.InsertValues_ID("anlagenkategorien", new Parameter("KategorieNr", 7), new Parameter("aKategorieName", "Geschäftsausstattung"));
            // Local factory so the identical asset can be built twice: once to save and once to
            // provoke the duplicate.
            AnlagenBuchhaltung.AnlagenGüter.Anlagengut Gut() => new AnlagenBuchhaltung.AnlagenGüter.Anlagengut
            {
                Kategorie = new AnlagenBuchhaltung.Kategorien.AnlagenKategorie(u, kategorie), InventarNr = "7-0001", Bezeichnung = "Schreibtisch",
                NutzerTyp = AnlagenBuchhaltung.AnlagenGüter.NutzerTyp.Personal, Einkaufspreis = 1300m, Anschaffungsnebenkosten = 50m, Preisnachlass = 150m,
                Nutzungsdauer = 5, DateKaufdatum = new ZephirDate(new DateTime(2026, 7, 1))
            };
            var gut = Gut();
            gut.Save();

            var geladen = AnlagenBuchhaltung.AnlagenGüter.Anlagengut.Load("7-0001");
            Assert.Equal(gut.ID, geladen.ID);
            Assert.Equal("Schreibtisch", geladen.Bezeichnung);
            Assert.Equal(kategorie, geladen.Kategorie.ID);
            // Worked numbers: Anschaffungskosten is Einkaufspreis + Nebenkosten − Preisnachlass,
            // so 1 300 + 50 − 150 = 1 200.
            Assert.Equal(1200m, geladen.Anschaffungskosten);
            Assert.Same(AnlagenBuchhaltung.AnlagenGüter.AbschreibungsMethode.linear, geladen.AbschreibungsMethode);
            // A July 2026 purchase with five years of use is expected to finish depreciating on 1
            // June 2031.
            Assert.Equal(new DateTime(2031, 6, 1), geladen.EndeAbschreibung);
            // A second asset with inventory number 7-0001 fails on Save with
            // ZephirDuplicateEntryException, so the inventory number has to stay unique.
            Assert.Throws<ZephirDuplicateEntryException>(() => Gut().Save());
        }

        // das Bild eines neuen Anlageguts wird mit ihm gespeichert und wieder geladen (die Bildtabelle erhält ihre
        // Zeile beim ersten Schreiben)
        [Fact]
        public void AnlagegutMitBildSpeichernUndLaden()
        {
            int kategorie = m.Prüfung.InsertValues_ID("anlagenkategorien", new Parameter("KategorieNr", 6), new Parameter("aKategorieName", "Werkstatt"));
            new AnlagenBuchhaltung.AnlagenGüter.Anlagengut
            {
                Kategorie = new AnlagenBuchhaltung.Kategorien.AnlagenKategorie(u, kategorie), InventarNr = "6-0001", Bezeichnung = "Werkbank",
                NutzerTyp = AnlagenBuchhaltung.AnlagenGüter.NutzerTyp.Personal, Einkaufspreis = 800m, Nutzungsdauer = 5,
                DateKaufdatum = new ZephirDate(new DateTime(2026, 7, 1)), ImageData = new byte[] { 0x89, 0x50, 0x4E, 0x47 }
            }.Save();
            // The four bytes given to the unsaved asset come back unchanged after loading by
            // inventory number, which shows the image is written together with the first save.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, AnlagenBuchhaltung.AnlagenGüter.Anlagengut.Load("6-0001").ImageData);
        }

        // Quellensteuerkategorien eines Ortes teilen sich das Meldeintervall: die zweite Kategorie setzt es für beide;
        // dieselbe Kategorie am selben Ort gilt als Duplikat
        [Fact]
        public void QuellensteuerkategorienEinesOrtesTeilenDasIntervall()
        {
            // Both categories below point at this place through OrtID.
            int ort = m.Prüfung.InsertValues_ID("ort", new Parameter("aOrt", "Medellín"), new Parameter("LandID", 0), new Parameter("aPLZ", ""), new Parameter("aVorwahl", ""));
            // Local factory; the two categories differ only in number and interval.
            FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselKategorie Kategorie(string Nummer, Abrechnungsintervall Intervall) =>
                new FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselKategorie
                { OrtID = ort, Ortsbezeichnung = "Medellín", Nummer = Nummer, Bezeichnung = "Industria " + Nummer, Steuersatz = 0.7m, QStintervall = Intervall };
            var erste = Kategorie("101", Abrechnungsintervall.Monatliche);
            erste.Speichern();
            // The second category is saved with a quarterly interval after the first was saved as
            // monthly.
            Kategorie("102", Abrechnungsintervall.Vierteljährliche).Speichern();

            var geladen = new FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselKategorie(erste.ID);
            Assert.Equal(("Industria 101", "Medellín", 0.7m), (geladen.Bezeichnung, geladen.Ortsbezeichnung, geladen.Steuersatz));
            // Reloaded, the first category also reports the quarterly interval, and IntervallLaden
            // for the place returns the same, so the interval behaves as one value per place.
            Assert.Same(Abrechnungsintervall.Vierteljährliche, geladen.QStintervall);
            Assert.Same(Abrechnungsintervall.Vierteljährliche, FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselKategorie.IntervallLaden(ort));
            // Same place, name and number count as a duplicate when the first argument is false;
            // with true the check reports none.
            Assert.True(erste.ExistiertDuplikat(false, "Medellín", "Industria 101", "101"));
            Assert.False(erste.ExistiertDuplikat(true, "Medellín", "Industria 101", "101"));
        }

        // der Zugangsbericht des Jahres rechnet die Abschreibung jedes Anlageguts und geht dann in die Druckvorschau
        // (Formularfenster, wie das Programm es einsetzt); die verweigert ohne Lizenz
        [Fact]
        public void ZugangsberichtRechnetUndDieVorschauVerweigertOhneLizenz()
        {
            // Category 8 and inventory number 8-0001 keep this asset apart from those of the other
            // tests.
            int kategorie = m.Prüfung.InsertValues_ID("anlagenkategorien", new Parameter("KategorieNr", 8), new Parameter("aKategorieName", "Fuhrpark"));
            new AnlagenBuchhaltung.AnlagenGüter.Anlagengut
            {
                Kategorie = new AnlagenBuchhaltung.Kategorien.AnlagenKategorie(u, kategorie), InventarNr = "8-0001", Bezeichnung = "Lieferwagen",
                NutzerTyp = AnlagenBuchhaltung.AnlagenGüter.NutzerTyp.Personal, Einkaufspreis = 24000m, Nutzungsdauer = 6, DateKaufdatum = new ZephirDate(new DateTime(2026, 7, 1))
            }.Save();
            // Keeps the current manager to restore later; the replacement is the forms-side
            // implementation that the print preview uses.
            var vorher = Daten.Basis.Formulare.VerweisManager.Instanz;
            Daten.Basis.Formulare.VerweisManager.Instanz = new Forms.Basis.Formulare.VerweisManager();
            try
            {
                // For the 2026 calendar year with a null third argument, the expected outcome is a
                // LicenseException; the lambda defers the call so Assert.Throws can catch it.
                Assert.Throws<CallaTia.LicenseException>(() => AnlagenBuchhaltung.Berichte.ZugängeDruck.Zugänge(new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), null, true));
            }
            finally
            {
                // Restoring in finally leaves the static manager unchanged for later tests even
                // when the assertion fails.
                Daten.Basis.Formulare.VerweisManager.Instanz = vorher;
            }
        }

        /// <summary>
        /// Expects an empty mahnstufe table at the start, so no other test in the class may write
        /// dunning levels.
        /// </summary>
        [Fact]
        public void FehlendeMahnstufenEntstehenAusDerVorigenStufe()
        {
            // Stufe 1 legt auf der leeren Tabelle zuerst Stufe 0 mit leeren Texten an
            var stufe1 = new MahnStufe(u, 1);
            stufe1.Gebühr = 5m;
            // Saving level 1 with a fee of 5 also creates level 0 with empty texts.
            stufe1.Save();

            // Stufe 3 legt die fehlenden Stufen 2 und 3 an, jede mit der Gebühr der Stufe davor
            var stufe3 = new MahnStufe(u, 3);
            // Constructing level 3 fills the gap: level 2 copies level 1's fee of 5 and level 3
            // copies level 2's, so both read 5 and the highest existing level becomes 3.
            Assert.Equal(5m, stufe3.Gebühr);
            Assert.Equal(3, stufe3.MaxVorhandeneMahnSt);
            Assert.Equal(5m, new MahnStufe(u, 2).Gebühr);
            // Reads the level numbers straight from the table; the exact list 0, 1, 2, 3 shows no
            // level was skipped or doubled.
            Assert.Equal(new[] { 0, 1, 2, 3 }, m.Prüfung.getSingleColumn_Int32("SELECT Nummer FROM mahnstufe ORDER BY Nummer"));
        }

        [Fact]
        public void PersonenkontoEinesKundenUeberSeineNummer()
        {
            // Only the ID of this account row is used, to link the customer row to it.
            int pk = m.Prüfung.InsertValues_ID("personenkonto", new Parameter("fpVortrag", 25m));
            // The customer row points at the account through KontoID; kind and payment method are
            // stored as their IDs.
            m.Prüfung.InsertValues("kunden", new Parameter("Nummer", 10001), new Parameter("eTyp", FiBuModul.Base.GeschäftspartnerTyp.Kunde.ID),
                new Parameter("aFirm1", "Muster"), new Parameter("aFirm2", "GmbH"), new Parameter("KontoID", pk), new Parameter("eZahlungsart", ZahlungsArt.Überweisung.ID));

            // Lookup by number and kind; the label joins aFirm1 and aFirm2 with a space, "Muster"
            // and "GmbH" giving "Muster GmbH".
            PersonKonto konto = PersonKonto.PersonKontoLaden(10001, KontoArt.Kunde);
            Assert.Equal(pk, konto.ID);
            Assert.Equal(10001, konto.KontoNr);
            Assert.Equal("Muster GmbH", konto.Bezeichnung);
            Assert.Same(KontoArt.Kunde, konto.KontoArt);
            Assert.Same(ZahlungsArt.Überweisung, konto.ZahlungsArt);
        }

        // ein Lieferant mit derselben Nummer wie der Kunde: das Laden als Kunde findet das Konto des Kunden
        [Fact]
        public void PersonenkontoDesKundenBeiGleicherNummerEinesLieferanten()
        {
            // The supplier with number 10003 is inserted first, so a lookup by number alone could
            // land on its account.
            int lieferant = m.Prüfung.InsertValues_ID("personenkonto", new Parameter("fpVortrag", 0m));
            m.Prüfung.InsertValues("kunden", new Parameter("Nummer", 10003), new Parameter("eTyp", FiBuModul.Base.GeschäftspartnerTyp.Lieferant.ID),
                new Parameter("aFirm1", "Zulieferer"), new Parameter("KontoID", lieferant), new Parameter("eZahlungsart", ZahlungsArt.Überweisung.ID));
            int kunde = m.Prüfung.InsertValues_ID("personenkonto", new Parameter("fpVortrag", 0m));
            m.Prüfung.InsertValues("kunden", new Parameter("Nummer", 10003), new Parameter("eTyp", FiBuModul.Base.GeschäftspartnerTyp.Kunde.ID),
                new Parameter("aFirm1", "Abnehmer"), new Parameter("KontoID", kunde), new Parameter("eZahlungsart", ZahlungsArt.Überweisung.ID));

            // Asking for KontoArt.Kunde must return the customer's account, not the supplier's
            // with the same number.
            Assert.Equal(kunde, PersonKonto.PersonKontoLaden(10003, KontoArt.Kunde).ID);
        }

        // eine geladene GuV-Position wird geändert und gespeichert: die Änderung steht in ihrer Zeile
        [Fact]
        public void GeladeneGuVPositionSpeichertInIhreZeile()
        {
            // Position "1" comes from the database setup; after the change, reloading by its ID
            // shows the save updated that row.
            var position = GuVPosition.GuVPositionLaden(u, "1");
            position.Bezeichnung = "Umsatzerlöse gesamt";
            position.Save();

            Assert.Equal("Umsatzerlöse gesamt", new GuVPosition(u, position.ID).Bezeichnung);
        }

        [Fact]
        public void GesperrtePeriodeWeistBuchungAb()
        {
            // UmsatzBuchen is called on a saved cost centre, so it has a row to check afterwards.
            var kst = new Kostenstelle(u, KstKtrTyp.Kostenstelle);
            kst.Save();
            var periode = Periode();
            // Locks the period directly in SQL instead of through a monthly close.
            m.Prüfung.nonquery("UPDATE buchungsperiode SET bGesperrt=1 WHERE PeriodeID=?", new Parameter("id", periode.ID));
            try
            {
                var gesperrt = new BuchungPeriode(u, periode.ID);
                Assert.True(gesperrt.Gesperrt);
                // Booking into the locked period throws ApplicationException, and the year's debit
                // total stays 0, so nothing was written before the refusal.
                Assert.Throws<ApplicationException>(() => kst.UmsatzBuchen(null, 50m, 0m, gesperrt));
                Assert.Equal(0m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpUmsatzSollJahr FROM kostenstelle WHERE KostenstelleID=?", new Parameter("id", kst.ID))));
            }
            finally
            {
                // Unlocks in finally because Periode() hands out the shared current period, which
                // later tests book into.
                m.Prüfung.nonquery("UPDATE buchungsperiode SET bGesperrt=0 WHERE PeriodeID=?", new Parameter("id", periode.ID));
            }
        }

        [Fact]
        public void GesperrtePeriodeNurOhneEndgueltigenJahresabschlussEntsperrt()
        {
            // zwei abgeschlossene Monate des Vorjahres: einer ohne, einer mit endgültigem Jahresabschluss
            int offen = m.Prüfung.InsertValues_ID("buchungsperiode", new Parameter("JahrID", 1), new Parameter("Nummer", 1), new Parameter("Jahr", 2025),
                new Parameter("Monat", 11), new Parameter("Quartal", 4), new Parameter("bGesperrt", true), new Parameter("eJahresabschluss", 0));
            // The two rows differ only in month and eJahresabschluss, so the outcome depends on
            // that column alone.
            int endgültig = m.Prüfung.InsertValues_ID("buchungsperiode", new Parameter("JahrID", 1), new Parameter("Nummer", 1), new Parameter("Jahr", 2025),
                new Parameter("Monat", 12), new Parameter("Quartal", 4), new Parameter("bGesperrt", true), new Parameter("eJahresabschluss", 2));

            // Unlocking is attempted on both periods.
            new BuchungPeriode(u, offen).PeriodeEntsperren();
            new BuchungPeriode(u, endgültig).PeriodeEntsperren();

            // Only the period whose year is not finally closed is unlocked; the other stays locked
            // and reports BuchungsArt.keineBuchung.
            Assert.False(new BuchungPeriode(u, offen).Gesperrt);
            Assert.Equal(BuchungsArt.keineBuchung, new BuchungPeriode(u, endgültig).BuchungsArt);
            Assert.True(new BuchungPeriode(u, endgültig).Gesperrt);
        }

        [Fact]
        public void KostenstelleAnlegenSpeichernUndLaden()
        {
            // Counts the cost units present before the test, since other tests may already have
            // created some.
            long kostenträger = Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM kostenstelle WHERE eTyp=?", new Parameter("t", KstKtrTyp.Kostenträger.ID)));
            // ohne Kostenträger liefert MAX(Nummer) NULL: die letzte Nummer ist dann 0
            Assert.Equal(kostenträger, Kostenstelle.LetzteNummer(KstKtrTyp.Kostenträger));
            // One named cost centre and one cost unit without a name are saved, to show that
            // numbers run separately per type.
            var kst = new Kostenstelle(u, KstKtrTyp.Kostenstelle);
            kst.Bezeichnung = "Vertrieb";
            kst.Save();
            var ktr = new Kostenstelle(u, KstKtrTyp.Kostenträger);
            ktr.Save();

            var geladen = new Kostenstelle(u, kst.ID);
            Assert.Equal("Vertrieb", geladen.Bezeichnung);
            Assert.Same(KstKtrTyp.Kostenstelle, geladen.Typ);
            // die Nummern zählen je Typ getrennt (die Kostenstellen anderer Tests zählen bei den Kostenträgern nicht mit)
            Assert.Equal(kostenträger + 1, ktr.Nummer);
            // NummerExist reports the saved cost centre's number as taken.
            Assert.True(geladen.NummerExist(kst.Nummer));
        }

        // 56: eine Änderung des Vorjahressaldos einer Kostenstelle wird beim Speichern einmal aufaddiert, nicht zweimal.
        [Fact]
        public void KostenstelleSpeichertDenVorjahressaldoEinmal()
        {
            var kst = new Kostenstelle(u, KstKtrTyp.Kostenstelle);
            kst.Save();
            // The first Save created the row; this value is then saved as an update.
            kst.Saldo2VorJahr = 30m;
            kst.Save();
            // Reading 30 rather than 60 shows the change to the prior-year balance is added once.
            Assert.Equal(30m, new Kostenstelle(u, kst.ID).Saldo2VorJahr);
        }

        [Fact]
        public void DatevStammdatenSpeichernLadenUndFeldlaengenPruefen()
        {
            // Master data of the StammDebKred schema.
            var stamm = new DatevStammdaten(DatevSchema.StammDebKred);
            stamm.Kennzeichen = 1234;
            stamm.Wert = "Kunde Muster";
            // Kennzeichen 1234 has four digits, so FelderLängenPrüfen returns a message containing
            // "max. 3"; with 123 the returned message is empty.
            Assert.Contains("max. 3", DatevStammdaten.FelderLängenPrüfen(stamm));
            stamm.Kennzeichen = 123;
            Assert.Equal("", DatevStammdaten.FelderLängenPrüfen(stamm));
            // Saved only after the length check passes.
            stamm.Save();

            var geladen = new DatevStammdaten(stamm.ID);
            Assert.Same(DatevSchema.StammDebKred, geladen.Typ);
            // Kennzeichen reads back as a long, hence 123L.
            Assert.Equal(123L, geladen.Kennzeichen);
            Assert.Equal("Kunde Muster", geladen.Wert);
        }

        // ein DATEV-Bewegungssatz wird in dieselbe Tabelle gespeichert, aus der er geladen und gesperrt wird
        [Fact]
        public void DatevBewegungsdatenSpeichernUndLaden()
        {
            var bewegung = new DatevBewegungsdaten { Konto = 1200, Gegenkonto = 8400, Umsatz = 119m, Belegfeld1 = "RE1", WährungsKZUmsatz = "EUR",
                Datum = new ZephirDate(new DateTime(2026, 3, 5)) };
            // Saved into the same table it is later loaded and locked from.
            bewegung.Save();

            var geladen = new DatevBewegungsdaten(bewegung.ID);
            // Konto and Gegenkonto come back as long, so the expected tuple uses 1200L and 8400L.
            Assert.Equal((1200L, 8400L, 119m, "RE1", "EUR"), (geladen.Konto, geladen.Gegenkonto, geladen.Umsatz, geladen.Belegfeld1, geladen.WährungsKZUmsatz));
            Assert.Equal(new DateTime(2026, 3, 5), geladen.Datum.Datum);
            // QueryEditmode on the loaded row sets Editiermodus; LeaveEditmode follows so the row
            // is not left in edit mode.
            geladen.QueryEditmode();
            Assert.True(geladen.Editiermodus);
            geladen.LeaveEditmode();
        }

        // ein neuer Steuerschlüssel (ohne Konten und Originalschlüssel) wird gespeichert und wieder geladen
        [Fact]
        public void NeuerSteuerschluesselSpeichernUndLaden()
        {
            var neu = new FiBuModul.Steuerschlüssel.Steuerschlüssel(u) { Bezeichnung = "Umsatzsteuer 7 %", Steuersatz = 7m, Schlüsselart = WindowsControlLibrary.Belege.SchlüsselArt.Mehrwertsteuer };
            neu.Save();

            var geladen = new FiBuModul.Steuerschlüssel.Steuerschlüssel(u, neu.ID);
            // Without an original key the loaded StSchlNrOriginal is -1, and the key number
            // assigned on save survives the reload.
            Assert.Equal(("Umsatzsteuer 7 %", 7m, -1), (geladen.Bezeichnung, geladen.Steuersatz, geladen.StSchlNrOriginal));
            Assert.Equal(neu.StSchlNr, geladen.StSchlNr);
        }

        [Fact]
        public void KennzahlTexteUndBilderJeSpracheSpeichernUndLaden()
        {
            // Key figure 7 exists from setup with its German label and no German image.
            var kz = new AuswertungModul.Kennzahlen.Kennzahlen(u, 7);
            Assert.Equal("Gesamtkapitalrentabilität", kz.KZBezeichnung);
            Assert.Null(kz.ImageDataDeutsch);
            kz.TextEnglisch = "Equity ratio";
            kz.ImageDataDeutsch = new byte[] { 1, 2, 3 };
            kz.ImageDataSpan = new byte[] { 4 };
            // Saves the English text and the German and Spanish images; the English image is never
            // set and stays null after loading.
            kz.Save();

            var geladen = new AuswertungModul.Kennzahlen.Kennzahlen(u, 7);
            Assert.Equal("Equity ratio", geladen.TextEnglisch);
            Assert.Equal(new byte[] { 1, 2, 3 }, geladen.ImageDataDeutsch);
            Assert.Equal(new byte[] { 4 }, geladen.ImageDataSpan);
            Assert.Null(geladen.ImageDataEngli);
            // erneutes Speichern schreibt in dieselbe Bildzeile der Kennzahl
            geladen.ImageDataDeutsch = new byte[] { 9 };
            // The second save must update the existing image row of key figure 7 rather than
            // insert another.
            geladen.Save();
            // The count for KZID 7 stays 1, and the next line shows the new bytes replaced the old
            // ones.
            Assert.Equal(1L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM kennzahlen_bilder WHERE KZID=7")));
            Assert.Equal(new byte[] { 9 }, new AuswertungModul.Kennzahlen.Kennzahlen(u, 7).ImageDataDeutsch);
        }

        [Fact]
        public void ZahlungsvorschlagZiehtSkontoNurInnerhalbDerFrist()
        {
            // A bare customer row with number 10001 is enough for the payment run.
            int kunde = m.Prüfung.InsertValues_ID("kunden", new Parameter("Nummer", 10001), new Parameter("eTyp", GeschäftspartnerTyp.Kunde.ID));
            // Dates are relative to today so the test holds on any day: RE-1 is five days inside
            // its discount period, RE-2 five days past it.
            int inFrist = Rechnung(kunde, "RE-1", DateTime.Today.AddDays(5));
            int abgelaufen = Rechnung(kunde, "RE-2", DateTime.Today.AddDays(-5));

            var parameter = ZahlParameter.GetZahlungsParameter(u);
            parameter.QueryEditmode();
            // Saving the payment parameters is what fills the proposal columns of offene_posten,
            // as the reads below show.
            parameter.Save();
            parameter.LeaveEditmode();

            // Worked numbers: 2.38 is 2 % of 119; inside the deadline 119 − 2.38 = 116.62 is paid,
            // past it the discount is 0 and the full 119 is paid.
            Assert.Equal(2.38m, Spalte<decimal>("fpSkontoAbzug", inFrist));
            Assert.Equal(116.62m, Spalte<decimal>("fpZahlungsBetrag", inFrist));
            Assert.Equal(0m, Spalte<decimal>("fpSkontoAbzug", abgelaufen));
            Assert.Equal(119m, Spalte<decimal>("fpZahlungsBetrag", abgelaufen));
            // The purpose text starts with the customer number and the invoice number.
            Assert.StartsWith("KNr. 10001 RNr. RE-1", Spalte<string>("aVerwZweck1", inFrist));
        }

        // Ausgangsrechnung über 119 an den Kunden, 2 % Skonto bis zum angegebenen Tag
        private int Rechnung(int Kunde, string BelegNr, DateTime Skontofrist) =>
            m.Prüfung.InsertValues_ID("offene_posten", new Parameter("KundenID", Kunde), new Parameter("aBelegNr1", BelegNr),
                new Parameter("dateBelegDatum", DateTime.Today.AddDays(-10)), new Parameter("dateFaelligMitSK1", Skontofrist),
                new Parameter("dateFaelligMitSK2", Skontofrist), new Parameter("dateFaelligOhneSK", DateTime.Today.AddDays(20)),
                new Parameter("fpSkontoBetrag1", 2.38m), new Parameter("fpUmsatzSoll", 119m), new Parameter("fpRestbetragSoll", 119m),
                new Parameter("eZahlungsart", ZahlungsArt.Überweisung.ID), new Parameter("eStatus", (int)OPStatus.offen));

        /// <summary>
        /// Reads one column of one open item by OPID and converts it to T with Convert.ChangeType;
        /// the column name becomes part of the SQL text, the ID is a bound parameter.
        /// </summary>
        private T Spalte<T>(string Name, int OPID) =>
            (T)Convert.ChangeType(m.Prüfung.getScalar("SELECT " + Name + " FROM offene_posten WHERE OPID=?", new Parameter("id", OPID)), typeof(T));

        [Fact]
        public void MonatsabschlussSchiebtPeriodenUndUmsaetzeWeiter()
        {
            // The current period, either existing or created by the helper.
            var aktuell = Periode();
            // Account with 100 credit in the current period and 30 in the following period.
            int konto = m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", "8401"), new Parameter("SKRNummer", 3), new Parameter("Jahr", 2026),
                new Parameter("aBezeichnung", "Erlöse"), new Parameter("fpUmsatzHabenAktPeriode", 100m), new Parameter("fpUmsatzHabenFolgePeriode", 30m));

            // Closing the month locks the period and moves statuses and turnover along.
            aktuell.PeriodeAbschliessen();

            var abgeschlossen = new BuchungPeriode(u, aktuell.ID);
            Assert.True(abgeschlossen.Gesperrt);
            Assert.Same(BPStatus.Vorperiode, abgeschlossen.PeriodeStatus);
            // ein Monat ohne Buchungen: keine letzte Buchung (gespeichert NULL, geladen 0)
            Assert.Equal(0, abgeschlossen.LtzBuchungID);
            // Monat % 12 + 1 wraps the month: 3 gives 4 and 12 gives 1, so the new current and
            // following periods each advance by one month.
            var neu = new BuchungPeriode(u, BPStatus.Aktuell);
            Assert.Equal(aktuell.Monat % 12 + 1, neu.Monat);
            Assert.Equal(neu.Monat % 12 + 1, new BuchungPeriode(u, BPStatus.Folgeperiode).Monat);
            // die Umsätze rücken eine Periode nach: aktuelle -> Vorperiode, Folgeperiode -> aktuelle
            Assert.Equal(100m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpUmsatzHabenVorPeriode FROM sachkonto WHERE SachKontoID=?", new Parameter("id", konto))));
            // Worked shift: the 100 moves from current to previous period, the 30 from following
            // to current, and the following period drops to 0.
            Assert.Equal(30m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpUmsatzHabenAktPeriode FROM sachkonto WHERE SachKontoID=?", new Parameter("id", konto))));
            Assert.Equal(0m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpUmsatzHabenFolgePeriode FROM sachkonto WHERE SachKontoID=?", new Parameter("id", konto))));
        }

        [Fact]
        public void EndgueltigerJahresabschlussOhneBuchungen()
        {
            // Inserts a provisional prior year 2023 with no bookings.
            int jahr = m.Prüfung.InsertValues_ID("geschaeftsjahr", new Parameter("aBezeichnung", "2023"), new Parameter("dateBeginn", new DateTime(2023, 1, 1)),
                new Parameter("dateEnde", new DateTime(2023, 12, 31)), new Parameter("eJahresabschluss", Jahresabschluss.Vorläufig.ID), new Parameter("eJahrTyp", JahrTyp.Vorjahr.ID));
            // Closing the year with ID 1 is refused with ZephirIllegalOperationException.
            Assert.Throws<DatabaseLibrary.Base.ZephirIllegalOperationException>(() => new GeschaeftsJahr(u, 1).JahresAbschluss());

            // The inserted year closes, returns true and is then stored as Endgültig.
            Assert.True(new GeschaeftsJahr(u, jahr).JahresAbschluss());
            var geladen = new GeschaeftsJahr(u, jahr);
            Assert.Same(Jahresabschluss.Endgültig, geladen.Jahresabschluss);
            // ohne Buchungen keine letzte Buchung (gespeichert NULL, geladen 0)
            Assert.Equal(0, geladen.LtzBuchungID);
        }

        [Fact]
        public void KontenrahmenUebernimmtBilanzUndGuVZuordnungAusDenReferenzbereichen()
        {
            // A fresh GUID in the name keeps repeated or parallel runs from sharing a file.
            string pfad = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "skr_" + Guid.NewGuid().ToString("N") + ".csv");
            // Reference rows give account ranges with their balance, module and profit-and-loss
            // assignment.
            string[] referenz = { "Von;Bis;Bilanz;Modul;GuV", "4000;4999;;;G4", "8000;8999;P1;M;G1" };
            string[] aktuell = { "Von;Bis;Bezeichnung;Bilanz;Modul;GuV", "8400;8400;Erlöse;;;", "8401;8401;Erlöse 7 %;A9;;", "1200;1200;Bank;;;" };
            try
            {
                // The result is written beside pfad under the suffix _BilanzGuv.csv; index 0 of
                // the result is the header.
                SKRAktualisierung.BilanzUndGuVZuordnen(referenz, aktuell, pfad);
                string[] ergebnis = System.IO.File.ReadAllLines(pfad.Replace(".csv", "_BilanzGuv.csv"));
                // 8400 lies in 8000–8999 and takes P1, M and G1 from that range.
                Assert.Equal("8400;8400;Erlöse;P1;M;G1", ergebnis[1]);
                // schon zugeordnete Konten und Konten außerhalb aller Bereiche bleiben, wie sie sind
                Assert.Equal("8401;8401;Erlöse 7 %;A9;;", ergebnis[2]);
                Assert.Equal("1200;1200;Bank;;;", ergebnis[3]);
            }
            finally
            {
                // Deletes the output even when an assertion fails.
                System.IO.File.Delete(pfad.Replace(".csv", "_BilanzGuv.csv"));
            }
        }

        [Fact]
        public void ZahlungsbedingungUeberIhreXmlFormWiederfindenOderAnlegen()
        {
            var zb = new Zahlungsbedingung(u) { Bezeichnung = "14 Tage 2 %, 30 Tage netto", SkontoTage = 14, SkontoSatz = 2m, NettoTage = 30 };
            // Saved and then reloaded by ID, so the XML is built from a condition read from the
            // database.
            zb.Save();
            zb = new Zahlungsbedingung(u, zb.ID);

            // wie der Belegexport (die Bedingung des geladenen Belegs): als Tabelle im DataSet, als XML geschrieben und wieder gelesen
            var ds = new System.Data.DataSet("Beleg");
            // Puts the condition into the DataSet as its own table, as the document export does.
            ZahlungsbedingungXML.AddZahlungsbedingung(ds, zb);
            var text = new System.IO.StringWriter();
            // Writing and reading with the schema keeps the column types, so the values still
            // compare as int and decimal after the round trip.
            ds.WriteXml(text, System.Data.XmlWriteMode.WriteSchema);
            var gelesen = new System.Data.DataSet();
            gelesen.ReadXml(new System.IO.StringReader(text.ToString()), System.Data.XmlReadMode.ReadSchema);
            // Wraps row 0 of the read-back table.
            var xml = new ZahlungsbedingungXML(gelesen.Tables[ZahlungsbedingungXML.TableName], 0);
            // fpSkonto carries the SkontoSatz of 2.
            Assert.Equal((14, 2m, 30), (xml.SkontoTage, xml.fpSkonto, xml.NettoTage));

            // der Import findet die gleichnamige Bedingung; eine unbekannte legt er mit den Werten der XML-Form an
            Assert.Equal(zb.ID, Zahlungsbedingung.LadenOderErstellen(xml).ID);
            // A name with no saved match makes LadenOderErstellen create a new condition from the
            // XML values, here with 10 discount days.
            xml.aBezeichnung = "10 Tage 3 %";
            xml.SkontoTage = 10;
            var neu = Zahlungsbedingung.LadenOderErstellen(xml);
            Assert.NotEqual(zb.ID, neu.ID);
            Assert.Equal(10, new Zahlungsbedingung(u, neu.ID).SkontoTage);
        }

        [Fact]
        public void FaelligkeitNachZahlungsbedingungMitUndOhneFixeTermine()
        {
            // Local wrapper returning the plain DateTime of the computed due date.
            DateTime F(DateTime Datum, int Tage, bool Fix, bool Folgemonat) =>
                Zahlungsbedingung.Fälligkeitsdatumausrechnen(new ZephirDate(Datum), Tage, Fix, Folgemonat).Datum;

            // Without a fixed day: 10 March + 14 days = 24 March.
            Assert.Equal(new DateTime(2026, 3, 24), F(new DateTime(2026, 3, 10), 14, false, false));
            // fixer Zahltag am 15.: vor dem 15. im selben Monat (mit Folgemonat im nächsten), danach im nächsten Monat
            Assert.Equal(new DateTime(2026, 3, 15), F(new DateTime(2026, 3, 10), 15, true, false));
            // With Folgemonat set, the fixed 15th moves to April even though 10 March is before
            // it.
            Assert.Equal(new DateTime(2026, 4, 15), F(new DateTime(2026, 3, 10), 15, true, true));
            // 20 March is past the 15th, so the due date falls on 15 April.
            Assert.Equal(new DateTime(2026, 4, 15), F(new DateTime(2026, 3, 20), 15, true, false));
            // Zahltag 30 im Februar: der letzte Tag des Monats
            Assert.Equal(new DateTime(2026, 2, 28), F(new DateTime(2026, 2, 10), 30, true, false));
        }

        [Fact]
        public void KontoZuordnungDerKostenstelleBuchtUmsatzJePeriodeUndNimmtIhnZurueck()
        {
            var kst = new Kostenstelle(u, KstKtrTyp.Kostenstelle);
            kst.Save();
            // Sachkonto row inserted directly and wrapped by ID.
            var konto = new SachKonto(m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", "4210"), new Parameter("SKRNummer", 3),
                new Parameter("Jahr", 2026), new Parameter("aBezeichnung", "Miete")));
            var aktuell = Periode();
            // The following period is loaded by its status.
            var folge = new BuchungPeriode(u, BPStatus.Folgeperiode);

            // Constructing with the same cost centre and account pair returns the same assignment,
            // as the reload below shows.
            var zuordnung = new KstKontoZuordnung(u, kst, konto);
            // 100 debit in the current period and 40 credit in the following period.
            zuordnung.UmsatzBuchen(100m, 0m, aktuell);
            zuordnung.UmsatzBuchen(0m, 40m, folge);
            // dasselbe Paar lädt dieselbe Zuordnung
            var geladen = new KstKontoZuordnung(u, kst, konto);
            Assert.Equal(zuordnung.ID, geladen.ID);
            // Worked numbers: both bookings add to the year totals, giving 100, 0, 40, 100, 40,
            // while the following-period credit stays apart from the current one.
            Assert.Equal(new[] { 100m, 0m, 40m, 100m, 40m }, Umsätze(zuordnung.ID));

            // Removing the 100 debit clears both current and year debit; the 40 in the following
            // period and the year credit remain.
            geladen.UmsatzLöschen(100m, 0m, aktuell);
            Assert.Equal(new[] { 0m, 0m, 40m, 0m, 40m }, Umsätze(zuordnung.ID));
        }

        // Soll/Haben der aktuellen Periode, Haben der Folgeperiode, Soll/Haben des Jahres
        private decimal[] Umsätze(int ID)
        {
            // Reads the five turnover columns as one row, in the order listed in the SELECT.
            var z = m.Prüfung.getSingleRow_Raw("SELECT fpUmsatzSollAktPeriode, fpUmsatzHabenAktPeriode, fpUmsatzHabenFolgePeriode, fpUmsatzSollJahr, fpUmsatzHabenJahr FROM kstkontozuordnung WHERE KostenstelleKontoID=?", new Parameter("id", ID));
            var werte = new decimal[z.Count];
            // Each raw value is converted with Convert.ToDecimal, keeping the column order.
            for (int i = 0; i < z.Count; i++) werte[i] = Convert.ToDecimal(z[i]);
            return werte;
        }

        [Fact]
        public void DatevZahlungsbedingungBleibtVorgemerktBisZurAuslagerung()
        {
            // neu angelegt wie im Stammdatenfenster: die Bezeichnung wird als RTF mit Mehrsprachentext gespeichert
            var zb = new Zahlungsbedingung(u) { NettoTage = 30, Bezeichnung = "30 Tage netto" };
            // The NettoTage of 30 is what the DATEV list is checked for below.
            zb.Save();
            int zbID = zb.ID;
            var geladen = new Zahlungsbedingung(u, zbID);
            // Monos RichTextBox liest das abschließende \par als Zeilenumbruch
            Assert.Equal("30 Tage netto", geladen.ToString().TrimEnd());
            // The DATEV condition is built from the loaded condition.
            var datev = new DatevZahlungsbedingungen(geladen);
            datev.Save();
            // Before moving out, the saved DATEV entry appears in the list loaded with 0.
            Assert.Contains(DatevZahlungsbedingungen.ZahlungsbedindungenLaden(0), d => d.ID == datev.ID && d.NettoTage == 30);

            // Moves the conditions with the given IDs out.
            datev.Save_AusgelagertSachkonten(new[] { zbID });
            Assert.DoesNotContain(DatevZahlungsbedingungen.ZahlungsbedindungenLaden(0), d => d.ID == datev.ID);
            Assert.Contains(DatevZahlungsbedingungen.ZahlungsbedindungenLaden(1), d => d.ID == datev.ID);
            // Afterwards the entry is listed with 1 only, and bDatevAusgelagert is 1 on the
            // condition row.
            Assert.Equal(1, Convert.ToInt32(m.Prüfung.getScalar("SELECT bDatevAusgelagert FROM zahlungsbedingungen WHERE ZBedID=?", new Parameter("id", zbID))));
        }

        /// <summary>
        /// Returns the current booking period, creating one if none exists; needed because tests
        /// share the database and xUnit does not fix their order.
        /// </summary>
        private BuchungPeriode Periode()
        {
            // Counts periods with status Aktuell; a monthly close in another test may already have
            // moved it.
            if (Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM buchungsperiode WHERE eStatus=?", new Parameter("s", BPStatus.Aktuell.ID))) == 0)
                return new BuchungPeriode(u, 2026, 1, 1);
            // Otherwise loads the existing current period by status.
            return new BuchungPeriode(u, BPStatus.Aktuell);
        }

        // die Zusatzkosten eines Anlageguts rechnen jede Veränderung mit Einkaufspreis + Nebenkosten - Nachlass; ein
        // Zugang und ein Teilabgang desselben Teils heben sich auf
        [Fact]
        public void ZugangUndTeilabgangDesselbenTeilsHebenSichInDenZusatzkostenAuf()
        {
            // An unsaved asset whose changes list is set by hand.
            var gut = new AnlagenBuchhaltung.AnlagenGüter.Anlagengut { Einkaufspreis = 12000m, Nutzungsdauer = 4, DateKaufdatum = new ZephirDate(new DateTime(2026, 1, 1)) };
            // Local factory for parts with the same amounts; only the kind of change differs.
            AnlagenBuchhaltung.AnlageTeile.AnlageTeil Teil(AnlagenBuchhaltung.AnlageTeile.AkVeränderung Art) => new AnlagenBuchhaltung.AnlageTeile.AnlageTeil(gut)
                { AkVeränderung = Art, Einkaufspreis = 1000m, Anschaffungsnebenkosten = 100m, Preisnachlass = 50m };
            gut.Veränderungen = new System.Collections.ArrayList { Teil(AnlagenBuchhaltung.AnlageTeile.AkVeränderung.Zugang) };
            // Worked numbers: the addition counts 1 000 + 100 − 50 = 1 050.
            Assert.Equal(1050m, gut.ZusatzkostenBerechnen());
            gut.Veränderungen.Add(Teil(AnlagenBuchhaltung.AnlageTeile.AkVeränderung.Teilabgang));
            // The partial disposal of the same amounts subtracts 1 050, leaving 0.
            Assert.Equal(0m, gut.ZusatzkostenBerechnen());
        }

        // SEPA-Überweisungsdatei einer Position; den leeren Verwendungszweck und unzulässige Zeichen berichtigt der Anwender im Dialog
        private string SepaUeberweisung(string Kontoinhaber, string VZweck)
        {
            // Transfer with a total of 10, matching the single position.
            var zahlung = new ReWeModul.Buchung.Data.Zahlung(u, ZahlungsArt.Überweisung) { IBAN = "DE02 1203 0000 0000 2020 51", SWIFT = "BYLADEM1001", GesamtBetrag = 10m };
            var zp = new ReWeModul.Buchung.Data.Zahlungsposition(u, zahlung) { Betrag = 10m, Kontoinhaber = Kontoinhaber, VZweck1 = VZweck };
            zp.IBAN = "DE89370400440532013000";
            var vorher = Daten.Rewe.Zahlungsverkehr.VerweisManager.Instanz;
            // The stub answers the character-check prompts without a window.
            Daten.Rewe.Zahlungsverkehr.VerweisManager.Instanz = new SepaDialog();
            try
            {
                // Builds the SEPA XML for the one position and returns its xml text.
                return new Zahlungsverkehr.SEPA.SepaXML(zahlung, new System.Collections.Generic.List<ReWeModul.Buchung.Data.Zahlungsposition> { zp }, u,
                    Zahlungsverkehr.SEPA.SepaXML.SEPAZahlungsart.Überweisung, Zahlungsverkehr.SEPA.SepaXML.Lastschriftart.KeineLastschrift).xml;
            }
            finally
            {
                // Restores the static manager even when building the file throws.
                Daten.Rewe.Zahlungsverkehr.VerweisManager.Instanz = vorher;
            }
        }

        /// <summary>
        /// Parses the XML and takes the only element with that local name, ignoring namespaces;
        /// Single throws when there are none or several.
        /// </summary>
        private static string SepaWert(string Xml, string Name) =>
            System.Linq.Enumerable.Single(System.Xml.Linq.XDocument.Parse(Xml).Descendants(), e => e.Name.LocalName == Name).Value;

        // die Eingaben des Anwenders: ein Verwendungszweck mit &, und Text ohne die spitzen Klammern, die SEPA nicht zulässt
        private sealed class SepaDialog : Daten.Rewe.Zahlungsverkehr.VerweisManager
        {
            /// <summary>
            /// Answer for an empty purpose: fixed text containing an ampersand.
            /// </summary>
            public override string ShowZeichenkettenDialog(string Zeichenkette) => "Miete & Nebenkosten";
            /// <summary>
            /// Answer for invalid characters: the given text without angle brackets.
            /// </summary>
            public override string ShowZeichenkettenDialog(string Zeichenkette, string Sonderzeichen) => Zeichenkette.Replace("<", "").Replace(">", "");
        }

        // ein langer Name mit einem unzulässigen Zeichen wird geprüft und im Dialog berichtigt, ohne dass die Prüfung hängt
        [Fact]
        public void SepaNameMitUnzulaessigemZeichenWirdBerichtigt()
        {
            // Runs on a worker task so a hanging check fails the test after 60 seconds instead of
            // blocking the whole run.
            var datei = System.Threading.Tasks.Task.Run(() => SepaUeberweisung("Gebäudereinigung Müller und Söhne Köln-Deutz Nord <GmbH>", "RE 4711"));
            Assert.True(datei.Wait(TimeSpan.FromSeconds(60)), "die Zeichenprüfung hängt");
            // The creditor name keeps all its text, only the angle brackets are gone.
            Assert.Equal("Gebäudereinigung Müller und Söhne Köln-Deutz Nord GmbH", SepaWert(datei.Result, "Cdtr"));
        }

        // ein & an der Grenze von 140 Zeichen wird nicht mitten in seiner Maskierung abgeschnitten
        [Fact]
        public void SepaVerwendungszweckWirdVorEinemMaskiertenZeichenGekuerzt()
        {
            // Worked numbers: 137 letters plus the ampersand, escaped in XML as five characters,
            // plus B exceed 140; the expected value shows the cut falls before the escape,
            // dropping both ampersand and B.
            string xml = SepaUeberweisung("Lieferant A", new string('A', 137) + "&B");
            Assert.Equal(new string('A', 137), SepaWert(xml, "Ustrd"));
        }

        // den leeren Verwendungszweck gibt der Anwender ein; sein & wird maskiert
        [Fact]
        public void SepaEingegebenerVerwendungszweckWirdMaskiert()
        {
            // An empty purpose triggers the dialog; its ampersand is escaped in the XML, and
            // reading the element value unescapes it again.
            Assert.Equal("Miete & Nebenkosten", SepaWert(SepaUeberweisung("Lieferant A", ""), "Ustrd"));
        }
    }
}
