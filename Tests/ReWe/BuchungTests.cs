/*
 * Runs the core bookkeeping end to end against one fixture client: VAT postings and reversals,
 * split postings, locked periods, deletion, open-item payments with cash discount, exports, cash
 * books, payment files, reports, tax returns, recurring postings, fixed assets and dunning. Most
 * tests start from Barverkauf, which prepares the sales tax key, accounts, current period and
 * collective accounts and returns an unposted 119 gross booking for the test to adjust and post.
 * Accounts and the parameter object are shared, so balances are compared as before/after
 * differences and changed settings are restored in finally. AuswertungTests and MahnwesenTests
 * reuse the login and helpers through the internal members.
 */
using System;
using DatabaseLibrary;
using FiBuModul.Base;
using FiBuModul.Buchungsperiode;
using FiBuModul.Sachkonto;
using ReWeModul.Buchung.Data;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;
using Zahlungsverkehr.SEPA;
using Steuerschlüssel = FiBuModul.Steuerschlüssel.Steuerschlüssel;

namespace Tests.ReWe
{
    // Buchungskern von 010 hinter der Anmeldung: Standardbuchung mit Umsatzsteuer und ihr Storno, gesperrte Periode, SEPA-Überweisungsdatei einer Zahlung
    public class BuchungTests : IClassFixture<ReWeMandant>, IDisposable
    {
        /// <summary>
        /// Internal so that AuswertungTests and MahnwesenTests can wrap an instance and reach the
        /// same client, user and helpers.
        /// </summary>
        internal readonly ReWeMandant m;
        internal readonly User u;

        /// <summary>
        /// Each instance logs in once; Dispose releases the user again, and wrapping classes
        /// forward their Dispose here.
        /// </summary>
        public BuchungTests(ReWeMandant f)
        {
            m = f;
            u = m.Anmelden();
        }

        public void Dispose() => u.LogoutEx(true);

        // der Kunde steht im Soll (Erstattung einer Gutschrift unter Abzug von 2 % Skonto), und der Steuerschlüssel nennt
        // kein Skontokonto: das Skonto geht auf das Kundenskontokonto der Einrichtung, nicht auf das der Lieferanten
        [Fact]
        public void SkontoEinerErstattungAnDenKundenGehtAufDasKundenskontokonto()
        {
            // Both reference managers are static instances; ??= creates them only if no earlier
            // test did, so the result does not depend on which test runs first.
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
            Daten.Basis.Dms.VerweisManager.Instanz ??= new Forms.Basis.Dms.VerweisManager();
            PersonKonto kunde = Kunde(10108, "Gutschrift GmbH");
            // A credit note: revenue in debit, the customer in credit, so posting opens an item on
            // the customer's credit side.
            var gutschrift = Barverkauf(out int bank, out int erlöse, out _);
            gutschrift.KontoSoll = new SachKonto(erlöse);
            gutschrift.KontoHaben = kunde;
            gutschrift.Belegnummer1 = "G-108";
            gutschrift.BuchungText = "Gutschrift G-108";
            Assert.True(gutschrift.StandardBuchungVerbuchen());
            // The deduction of 2.38 is 2 % of 119 and is written into the open item the way
            // payment entry does it; edit mode has to be entered before the change and left after
            // Save.
            OffenePosten op = gutschrift.OffenePostenLaden();
            op.QueryEditmode();
            op.SkontoAbzug = 2.38m;
            op.Save();
            op.LeaveEditmode();

            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            // Kept so finally can put back the setup's discount accounts, which every later test
            // sees through the shared parameter object.
            IKontoInterface kuSkonto = fp.KuSkontikonto, liSkonto = fp.LiSkontikonto;
            // Discount accounts tied to the same tax key, 8730 for customers and 3730 for
            // suppliers; if either number already exists, that account is returned unchanged.
            int kunden = Konto("8730", "Gewährte Skonti", KontoFunktion.Mehrwertst, gutschrift.AktStSchl.ID);
            int lieferanten = Konto("3730", "Erhaltene Skonti", KontoFunktion.Vorst, gutschrift.AktStSchl.ID);
            // The key's current discount account is saved and then cleared, so the posting has to
            // fall back to the setup's accounts; finally writes the saved value back.
            object skontoKonto = m.Prüfung.getScalar("SELECT SkontoKonto FROM steuerschluessel WHERE SteuerschluesselID=?", new Parameter("id", gutschrift.AktStSchl.ID));
            m.Prüfung.nonquery("UPDATE steuerschluessel SET SkontoKonto=NULL WHERE SteuerschluesselID=?", new Parameter("id", gutschrift.AktStSchl.ID));
            fp.KuSkontikonto = new SachKonto(kunden);
            fp.LiSkontikonto = new SachKonto(lieferanten);
            try
            {
                // Starting balances, because other tests of the shared client may already have
                // posted to these accounts.
                decimal kundenVorher = Saldo(kunden), lieferantenVorher = Saldo(lieferanten);
                // A new booking with the customer reloaded, so the account carries the credit
                // note; the refund leaves the bank under the null tax key.
                var erstattung = Barverkauf(out _, out _, out _);
                erstattung.KontoSoll = PersonKonto.PersonKontoLaden(10108, KontoArt.Kunde);
                erstattung.KontoHaben = new SachKonto(bank);
                erstattung.AktStSchl = FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel;
                erstattung.Belegnummer1 = "G-108";
                erstattung.BuchungText = "Erstattung G-108";
                // 116.62 = 119 - 2.38, the refund after the deducted discount.
                erstattung.Betrag = 116.62m;
                erstattung.OPs.Add(op.ID);
                Assert.True(erstattung.OPBuchung(RestbetragDialogResult.Aktuall, ZahlungsArt.Überweisung, 0m, true));

                Assert.Equal(0m, new OffenePosten(u, op.ID).Restbetrag);
                // 2.38 gross at 19 % is 2.38 / 1.19 = 2.00 net; it lands as a credit on the
                // customer discount account (difference -2), while the supplier discount account
                // does not move.
                Assert.Equal(-2m, Saldo(kunden) - kundenVorher);
                Assert.Equal(0m, Saldo(lieferanten) - lieferantenVorher);
            }
            finally
            {
                fp.KuSkontikonto = kuSkonto;
                fp.LiSkontikonto = liSkonto;
                m.Prüfung.nonquery("UPDATE steuerschluessel SET SkontoKonto=? WHERE SteuerschluesselID=?", new Parameter("s", skontoKonto), new Parameter("id", gutschrift.AktStSchl.ID));
            }
        }

        // wird die letzte Buchung eines Geschäftsjahres gelöscht, behält die später gespeicherte Buchung eines anderen
        // Jahres ihre Nummer (die Neunummerierung bleibt im Jahr der gelöschten Buchung)
        [Fact]
        public void LoeschenDerLetztenBuchungDesJahresLaesstDieNummerEinesAnderenJahresStehen()
        {
            var buchung = Barverkauf(out _, out _, out _);
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            bool neuNummerierung = fp.NeuNummerierung;
            // Renumbering is switched on for this test and restored in finally, because the
            // parameter object outlives the test.
            fp.NeuNummerierung = true;
            // Both start at 0 so finally can run even when an insert never happened.
            int periode = 0, später = 0;
            try
            {
                Assert.True(buchung.StandardBuchungVerbuchen());
                // A period in the following business year (JahrID + 1) with a booking numbered 5,
                // saved after the first booking was posted.
                periode = m.Prüfung.InsertValues_ID("buchungsperiode", new Parameter("JahrID", buchung.AktPeriode.JahrID + 1), new Parameter("Nummer", 1),
                    new Parameter("Jahr", 2027), new Parameter("Monat", 1), new Parameter("Quartal", 1));
                später = m.Prüfung.InsertValues_ID("buchung", new Parameter("PeriodeID", periode), new Parameter("Nummer", 5));

                // Deletes a copy reloaded by ID; with renumbering on, only numbers in the deleted
                // booking's year may shift, so the 5 in the other year must stay.
                new Standardbuchung(u, buchung.ID).Delete();

                Assert.Equal(0L, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM buchung WHERE BuchungID=?", new Parameter("b", buchung.ID))));
                Assert.Equal(5, Convert.ToInt32(m.Prüfung.getScalar("SELECT Nummer FROM buchung WHERE BuchungID=?", new Parameter("b", später))));
            }
            finally
            {
                fp.NeuNummerierung = neuNummerierung;
                // Removes the inserted booking and period; the deleted booking needs no cleanup.
                m.Prüfung.nonquery("DELETE FROM buchung WHERE BuchungID=?", new Parameter("b", später));
                m.Prüfung.nonquery("DELETE FROM buchungsperiode WHERE PeriodeID=?", new Parameter("p", periode));
            }
        }

        // eine Buchung, die zwei Zahlungen trägt, steht im Export einmal; als Sammelzahlung mit Beleg zerlegt sie die
        // Aufbereitung einmal in ihre Buchungszeilen, auch wenn beide Aufbereitungen gewählt sind
        [Fact]
        public void FibuExportFuehrtEineBuchungMitZweiZahlungenEinmal()
        {
            var buchung = Barverkauf(out _, out _, out _);
            buchung.Belegnummer1 = "R-EXP2";
            Assert.True(buchung.StandardBuchungVerbuchen());
            // Two payment rows point at the same booking; the second carries eHerkunft 5, so the
            // two rows differ in origin as well as in number.
            m.Prüfung.InsertValues("zahlung", new Parameter("BuchungID", buchung.ID), new Parameter("LfdNummer", "1"));
            m.Prüfung.InsertValues("zahlung", new Parameter("BuchungID", buchung.ID), new Parameter("LfdNummer", "2"), new Parameter("eHerkunft", 5));
            // Runs a full export over the first month and keeps only the CSV lines that start with
            // the quoted booking ID; SammelUndBeleg switches the first and third option together,
            // all others stay off.
            System.Collections.Generic.List<string> Zeilen(bool SammelUndBeleg)
            {
                var export = new ReWeModul.Buchung.Export.FibuExport(SammelUndBeleg, false, SammelUndBeleg, false, false, false, false, false,
                    new DatabaseLibrary.ZephirDate(new DateTime(2026, 1, 1)), new DatabaseLibrary.ZephirDate(new DateTime(2026, 1, 31)));
                export.AuslesenInitialisierung(Daten.ProgressDialogNone.Instanz);
                string csv = export.ExportCSV(Daten.ProgressDialogNone.Instanz, new System.Text.StringBuilder()).ToString();
                return new System.Collections.Generic.List<string>(System.Linq.Enumerable.Where(csv.Split(new[] { "\r\n" }, StringSplitOptions.None),
                    z => z.StartsWith("\"" + buchung.ID + "\";")));
            }

            // Without the two preparation options the booking must appear once, although two
            // payments reference it.
            Assert.Single(Zeilen(false));

            // mit Beleg: die Buchung ist auch eine Belegbuchung; jede ihrer Zeilen steht einmal, die Buchung selbst nicht mehr
            m.Prüfung.nonquery("UPDATE buchung SET UrBelegID=? WHERE BuchungID=?", new Parameter("b", 999999), new Parameter("id", buchung.ID));
            // After UrBelegID is set, the booking counts as a document booking; the expected count
            // is read from buchungsvorgang, so it follows whatever lines the posting produced.
            long vorgänge = Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM buchungsvorgang WHERE BuchungID=?", new Parameter("b", buchung.ID)));
            var zeilen = Zeilen(true);
            Assert.Equal(vorgänge, zeilen.Count);
            // Each exported line starts with the booking ID followed by the booking number and a
            // dash, the prefix of the line-level entries; the booking's own line no longer
            // appears.
            Assert.All(zeilen, z => Assert.StartsWith("\"" + buchung.ID + "\";\"" + buchung.Nummer + "-", z));
        }

        // der Betrag eines Kassenbelegs mitten im Blatt wird geändert: sein Bestand rechnet mit dem neuen Betrag, die
        // folgenden Belege werden weitergeführt, und der Beleg behält beim Speichern seinen Betrag
        [Fact]
        public void KassenbelegMittenImBlattRechnetMitSeinemGeaendertenBetrag()
        {
            // Own account 1010, separate from the 1000 used by the other cash-book tests.
            int kasse = Konto("1010", "Nebenkasse", KontoFunktion.Geldkonto);
            // Creates a current period only when the client has none yet.
            if (Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM buchungsperiode WHERE eStatus=?", new Parameter("s", BPStatus.Aktuell.ID))) == 0)
                new BuchungPeriode(u, 2026, 1, 1);
            var buch = new ReWeModul.Kassenbuch.Kassenbuch(u) { Bezeichnung = "Nebenkasse", Anfangsbestand = 100m, Sachkonto = new SachKonto(kasse) };
            // With no documents, the book's balance is its opening 100.
            Assert.Equal(100m, buch.Ausrechnen_Kassenbuch());
            var blatt = new ReWeModul.Kassenbuch.Kassenblatt(u, buch);
            int porto = Konto("4910", "Porto", KontoFunktion.KeineUmsatzbuchung);
            // Saves the document, computes its running balance from the sheet, and saves again so
            // the computed balance is stored as well.
            ReWeModul.Kassenbuch.Kassenbeleg Beleg(decimal Einnahme, decimal Ausgabe)
            {
                var beleg = new ReWeModul.Kassenbuch.Kassenbeleg(u, blatt) { BetragEinnahme = Einnahme, BetragAusgabe = Ausgabe, BuchungsText = "Beleg", Konto = new SachKonto(porto) };
                beleg.Save();
                beleg.Bestand_ausrechnen();
                beleg.Save();
                return beleg;
            }
            // Running balance: 100 + 50 = 150, then 150 - 20 = 130, then 130 - 10 = 120.
            Beleg(50m, 0m);
            var zweiter = Beleg(0m, 20m);
            var dritter = Beleg(0m, 10m);
            Assert.Equal(120m, dritter.Bestand);

            // der zweite Beleg gibt 30 statt 20 aus: 150 - 30 = 120, danach 120 - 10 = 110
            zweiter.BetragAusgabe = 30m;
            // Only the changed document is recalculated; the reload of the third document below
            // shows that the documents after it were carried forward too.
            zweiter.Bestand_ausrechnen();
            zweiter.Save();
            Assert.Equal(120m, zweiter.Bestand);
            // Reloading from the database checks that both the new amount 30 and the balance 120
            // were stored.
            var geladen = new ReWeModul.Kassenbuch.Kassenbeleg(u, zweiter.ID);
            Assert.Equal(30m, geladen.BetragAusgabe);
            Assert.Equal(120m, geladen.Bestand);
            Assert.Equal(110m, new ReWeModul.Kassenbuch.Kassenbeleg(u, dritter.ID).Bestand);
        }

        // ein Sachkonto der Nummer (einmal je Mandant angelegt)
        private int Konto(string Nummer, string Bezeichnung, KontoFunktion Funktion, int StSchl = 0)
        {
            // Looks the number up in chart 3 and inserts only when absent, so the first caller's
            // description, function and tax key win (1400 stays a collective account whoever asks
            // later); StSchl 0 is stored as NULL rather than 0.
            object id = m.Prüfung.getScalar("SELECT SachKontoID FROM sachkonto WHERE Nummer=? AND SKRNummer=3", new Parameter("n", Nummer));
            return id != null && !(id is DBNull) ? Convert.ToInt32(id) : m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", Nummer), new Parameter("SKRNummer", 3),
                new Parameter("Jahr", 2026), new Parameter("aBezeichnung", Bezeichnung), new Parameter("eFunktion", Funktion.ID), new Parameter("StSchl", StSchl == 0 ? (object)DBNull.Value : StSchl));
        }

        // Saldo Soll - Haben eines Sachkontos über alle Buchungszeilen
        private decimal Saldo(int SachKontoID) => Convert.ToDecimal(m.Prüfung.getScalar(
            "SELECT IFNULL(SUM(fpUmsatzSoll - fpUmsatzHaben), 0) FROM buchungsvorgang WHERE KontoID=? AND eKontoArtKonto=?",
            new Parameter("k", SachKontoID), new Parameter("a", KontoArt.Sachkonto.ID)));

        // Barverkauf 119 brutto: Bank an Erlöse 19 % in einer Sitzung der aktuellen Periode
        private Standardbuchung Barverkauf(out int Bank, out int Erlöse, out int USt)
        {
            // Account 1776 receives the sales tax: the setup's sales key is read and both of its
            // tax account columns are pointed at 1776, so every posting with this key puts its tax
            // there.
            USt = Konto("1776", "Umsatzsteuer 19 %", KontoFunktion.KeineUmsatzbuchung);
            // der Verkaufsschlüssel der FiBu-Einrichtung (19 %) bucht die Steuer auf das Umsatzsteuerkonto des Tests
            int stschl = Convert.ToInt32(m.Prüfung.getScalar("SELECT StSchlVerkaufID FROM fibuparameter"));
            m.Prüfung.nonquery("UPDATE steuerschluessel SET MwStKonto=?, MwStNFKonto=? WHERE SteuerschluesselID=?", new Parameter("k", USt), new Parameter("n", USt), new Parameter("id", stschl));
            Bank = Konto("1200", "Bank", KontoFunktion.Geldkonto);
            // The revenue account carries the sales key, which lets a posting on it split gross
            // into net and tax.
            Erlöse = Konto("8400", "Erlöse 19 %", KontoFunktion.Mehrwertst, stschl);
            // Creates a current period only when none exists; the session below opens on that
            // current period.
            if (Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM buchungsperiode WHERE eStatus=?", new Parameter("s", BPStatus.Aktuell.ID))) == 0)
                new BuchungPeriode(u, 2026, 1, 1);
            var sitzung = new ReWeModul.Sitzung.Sitzung(u, new BuchungPeriode(u, BPStatus.Aktuell));
            // die Sammelkonten der Einrichtung (die Buchung schreibt sie in jeden Satz); FiBuParameter ist eine Instanz je Prozess
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            // Collective receivable and payable accounts 1400 and 1600 are set on the shared
            // parameter object and left in place; other tests read them from there.
            fp.Forderungenkonto = new SachKonto(Konto("1400", "Forderungen", KontoFunktion.Sammelkonto));
            fp.Verbindlichkeitenkonto = new SachKonto(Konto("1600", "Verbindlichkeiten", KontoFunktion.Sammelkonto));
            // zwei Nachkommastellen wie nach der Ersteinrichtung (die Skontosteuer wird darauf gerundet)
            fp.NachkommaStelle = 2;

            // The booking is built in the session with the document and posting dates inside the
            // first month, which the export tests use as their range.
            var buchung = new Standardbuchung(u);
            buchung.AktSitzung = sitzung;
            buchung.Belegdatum = new DateTime(2026, 1, 15);
            buchung.BuchungDatum = new DateTime(2026, 1, 15);
            buchung.BuchungText = "Barverkauf";
            buchung.Belegnummer1 = "R-1";
            buchung.KontoSoll = new SachKonto(Bank);
            buchung.KontoHaben = new SachKonto(Erlöse);
            buchung.AktStSchl = new Steuerschlüssel(u, stschl);
            // 119 gross at 19 % splits into 100 net revenue and 19 tax; the booking is returned
            // unposted, so callers can change sides, key, amount or document number first.
            buchung.Betrag = 119m;
            return buchung;
        }

        // ein Kunde mit Personenkonto, Anschrift und der Zahlungsbedingung 30 Tage netto (die Zeile über SQL wie in den WaWi-Fixtures)
        internal PersonKonto Kunde(int Nummer, string Firma)
        {
            // Every call saves a new payment term and inserts new address, person-account and
            // customer rows without lookup; the customer number is what PersonKontoLaden uses to
            // find them.
            var zb = new FiBuModul.Zahlungsbedingungen.Zahlungsbedingung(u) { Bezeichnung = "30 Tage netto", NettoTage = 30 };
            zb.Save();
            int anschrift = m.Prüfung.InsertValues_ID("anschrift", new Parameter("LandID", 4), new Parameter("aOrt", "Köln"));
            // The person account starts with carry-forward 0, and its ID links the customer row to
            // it.
            int pk = m.Prüfung.InsertValues_ID("personenkonto", new Parameter("fpVortrag", 0m));
            m.Prüfung.InsertValues("kunden", new Parameter("Nummer", Nummer), new Parameter("eTyp", GeschäftspartnerTyp.Kunde.ID), new Parameter("aFirm1", Firma),
                new Parameter("KontoID", pk), new Parameter("AnschriftID", anschrift), new Parameter("eZahlungsart", ZahlungsArt.Überweisung.ID), new Parameter("ZBedID", zb.ID));
            return PersonKonto.PersonKontoLaden(Nummer, KontoArt.Kunde);
        }

        // Ausgangsrechnung 119 brutto an den Kunden: Kunde an Erlöse 19 %; die Buchung legt den offenen Posten an
        internal OffenePosten Rechnung(PersonKonto Kunde, string BelegNr)
        {
            // Reuses the sales setup with the customer in debit, so posting opens an item of 119
            // on the customer, which callers see as Restbetrag -119.
            var buchung = Barverkauf(out _, out _, out _);
            buchung.KontoSoll = Kunde;
            buchung.Belegnummer1 = BelegNr;
            buchung.BuchungText = "Rechnung " + BelegNr;
            Assert.True(buchung.StandardBuchungVerbuchen());
            return buchung.OffenePostenLaden();
        }

        [Fact]
        public void BuchungMitUmsatzsteuerTeiltBruttoInErloesUndSteuerUndStornoGleichtAus()
        {
            var buchung = Barverkauf(out int bank, out int erlöse, out int ust);
            // Balances are debit minus credit over every line of an account (Saldo), and other
            // tests post to the same accounts, so only differences from these starting values are
            // checked.
            decimal bankVorher = Saldo(bank), erlöseVorher = Saldo(erlöse), ustVorher = Saldo(ust);
            Assert.True(buchung.StandardBuchungVerbuchen());

            // brutto 119 an Erlöse netto 100 und Umsatzsteuer 19
            Assert.Equal(119m, Saldo(bank) - bankVorher);
            Assert.Equal(-100m, Saldo(erlöse) - erlöseVorher);
            Assert.Equal(-19m, Saldo(ust) - ustVorher);
            // The booking keeps the computed tax per key; slot 0 is the only key used here.
            Assert.Equal(19m, buchung.SteuerBetrag[0]);

            // The reversal is built from a copy reloaded by ID and posted like any booking;
            // afterwards each balance equals its starting value exactly.
            var storno = new Standardbuchung(new Standardbuchung(u, buchung.ID), true);
            Assert.True(storno.StandardBuchungVerbuchen());
            Assert.Equal(bankVorher, Saldo(bank));
            Assert.Equal(erlöseVorher, Saldo(erlöse));
            Assert.Equal(ustVorher, Saldo(ust));
        }

        [Fact]
        public void AufgeteilteBuchungVerteiltDieErloeseAufZweiKonten()
        {
            var buchung = Barverkauf(out int bank, out int erlöse, out int ust);
            // A second revenue account with the same tax key, so both split lines are taxed alike.
            int erlöse2 = Konto("8401", "Erlöse 19 % Handel", KontoFunktion.Mehrwertst, buchung.AktStSchl.ID);
            // das Gegenkonto der Aufteilungszeilen: Sachkonto 0 des Kontenrahmens
            Konto("0", "Aufteilung", KontoFunktion.KeineUmsatzbuchung);
            decimal bankVorher = Saldo(bank), erlöseVorher = Saldo(erlöse), erlöse2Vorher = Saldo(erlöse2), ustVorher = Saldo(ust);
            // die Haben-Zeile der Erlöse hälftig auf ein zweites Erlöskonto mit demselben Steuerschlüssel
            buchung.SplitkontenAktualisieren();
            // The split lines are built from the booking's current sides; the credit line is the
            // revenue side.
            Hilfskonto haben = buchung.Splitkonten.Find(h => h.KontoSeite == KontoSeite.Haben);
            // 59.5 gross at 19 % is 50 net and 9.5 tax; two such lines total 119 gross, 100 net
            // and 19 tax.
            haben.SteuerdatenSetzen(buchung.AktStSchl, BruttoNetto.Brutto, 59.5m);
            var zweite = new Hilfskonto { Konto = new SachKonto(erlöse2), KontoSeite = KontoSeite.Haben, BuchungText = "Barverkauf Handel" };
            zweite.SteuerdatenSetzen(buchung.AktStSchl, BruttoNetto.Brutto, 59.5m);
            buchung.Splitkonten.Add(zweite);
            // Aufteilen makes the posting use the split lines, one of which now points to the
            // second revenue account.
            buchung.Aufteilen = true;

            Assert.True(buchung.StandardBuchungVerbuchen());
            // Bank still receives the full 119; revenue splits 50 and 50, and the tax stays a
            // single 19 on 1776.
            Assert.Equal(119m, Saldo(bank) - bankVorher);
            Assert.Equal(-50m, Saldo(erlöse) - erlöseVorher);
            Assert.Equal(-50m, Saldo(erlöse2) - erlöse2Vorher);
            Assert.Equal(-19m, Saldo(ust) - ustVorher);
        }

        // das Storno einer aufgeteilten Buchung dreht die Seiten seiner eigenen Aufteilungszeilen, die der Buchung bleiben
        [Fact]
        public void StornoEinerAufgeteiltenBuchungLaesstDieZeilenDerBuchung()
        {
            var buchung = Barverkauf(out _, out _, out _);
            buchung.SplitkontenAktualisieren();
            buchung.Aufteilen = true;
            // The reversal is built straight from the unposted booking object.
            var storno = new Standardbuchung(buchung, true);
            // The original still lists debit then credit after the reversal was built, so the
            // reversal works on line objects of its own.
            Assert.Equal(new[] { KontoSeite.Soll, KontoSeite.Haben }, buchung.Splitkonten.ConvertAll(h => h.KontoSeite));
            Assert.Equal(new[] { KontoSeite.Haben, KontoSeite.Soll }, storno.Splitkonten.ConvertAll(h => h.KontoSeite));
        }

        [Fact]
        public void GesperrtePeriodeWeistDieBuchungGanzAb()
        {
            var buchung = Barverkauf(out int bank, out _, out _);
            // Counts all booking headers and takes the bank balance before the attempt.
            long buchungen = Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM buchung"));
            decimal bankVorher = Saldo(bank);
            // The lock is set in the table and on the in-memory period the booking holds.
            m.Prüfung.nonquery("UPDATE buchungsperiode SET bGesperrt=1 WHERE PeriodeID=?", new Parameter("id", buchung.AktPeriode.ID));
            try
            {
                buchung.AktPeriode.Gesperrt = true;
                // Posting must throw; the counts afterwards show that neither header nor lines
                // stayed in the database.
                Assert.Throws<ApplicationException>(() => buchung.StandardBuchungVerbuchen());
                // die Transaktion nimmt Kopf und Zeilen zurück
                Assert.Equal(buchungen, Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM buchung")));
                // The bank balance is unchanged as well.
                Assert.Equal(bankVorher, Saldo(bank));
            }
            finally
            {
                // The period row is unlocked again, because the other tests post into the same
                // current period.
                m.Prüfung.nonquery("UPDATE buchungsperiode SET bGesperrt=0 WHERE PeriodeID=?", new Parameter("id", buchung.AktPeriode.ID));
            }
        }

        [Fact]
        public void FibuExportSchreibtDieBuchungDesZeitraumsAlsCsvUndExcel()
        {
            var buchung = Barverkauf(out _, out _, out _);
            buchung.Belegnummer1 = "R-EXP";
            Assert.True(buchung.StandardBuchungVerbuchen());

            // Only the sixth option is on; the range covers the first month, which contains the
            // booking date from Barverkauf.
            var export = new ReWeModul.Buchung.Export.FibuExport(false, false, false, false, false, true, false, false,
                new DatabaseLibrary.ZephirDate(new DateTime(2026, 1, 1)), new DatabaseLibrary.ZephirDate(new DateTime(2026, 1, 31)));
            export.AuslesenInitialisierung(Daten.ProgressDialogNone.Instanz);
            string csv = export.ExportCSV(Daten.ProgressDialogNone.Instanz, new System.Text.StringBuilder()).ToString();

            // Exactly one line must contain the quoted document number.
            string zeile = Assert.Single(csv.Split(new[] { "\r\n" }, StringSplitOptions.None), z => z.Contains("\"R-EXP\""));
            // Expected fields: debit account 1200, the text of the account kind, credit account
            // 8400, gross 119 and tax 19; the amounts use 'n2' in the current culture, the same
            // formatting the expected export output uses, so the check holds whatever the decimal
            // separator.
            Assert.Contains("\"1200\";\"" + KontoArt.Sachkonto + "\";\"8400\";\"" + 119m.ToString("n2") + "\";\"" + 19m.ToString("n2") + "\"", zeile);
            Assert.Contains("*-STEUERSCHLÜSSEL-*", csv);

            // dieselbe Buchung als Excel-Arbeitsmappe (SpreadsheetML, ohne Office); der Weg über Excel selbst (COM und ACE)
            // meldet, wie zugesagt, eine ApplicationException, da es Excel hier nicht gibt
            export.ExportXLS(Daten.ProgressDialogNone.Instanz);
            // ExportXLS fills DsFiBuDaten; its Buchung table must hold exactly one row for the
            // document, with amount 119.
            Assert.Equal(119m, Assert.Single(export.DsFiBuDaten.Tables["Buchung"].Select("Belegnummer_1='R-EXP'"))["Betrag"]);
            string datei = System.IO.Path.GetTempFileName();
            // Writes the data set as spreadsheet XML to the temporary file, where text values
            // appear as String-typed Data cells.
            ReWeModul.Buchung.Export.ExcelExportXml.DatenexportExcelXML(export.DsFiBuDaten, datei);
            Assert.Contains("<Data ss:Type=\"String\">R-EXP</Data>", System.IO.File.ReadAllText(datei));
            Assert.Throws<ApplicationException>(() => ReWeModul.Buchung.Export.ExcelExportXml.ArbeitsblattFüllen(export.DsFiBuDaten.Tables["Buchung"], datei));
            System.IO.File.Delete(datei);
        }

        [Fact]
        public void BuchungsnummerGibtNachHundertVorgemerktenNummernAuf()
        {
            // Jahr 99 hat keine Buchungen: die Vergabe beginnt bei 1; 1 bis 102 sind schon vorgemerkt
            for (int nr = 0; nr <= 102; nr++)
                m.Prüfung.InsertValues("buchungsnummern_pool", new Parameter("Buchungsnummer", nr), new Parameter("Jahr", 99));
            // The loop above reserves 103 numbers for year 99, 0 through 102; finally removes
            // every row of that year whether or not the call threw.
            try
            {
                // The allocator must give up with an ApplicationException rather than hand out a
                // number.
                Assert.Throws<ApplicationException>(() => WindowsControlLibrary.LaufendeNummern.Laufnummer.GetBuchungsnummer(99));
            }
            finally
            {
                m.Prüfung.nonquery("DELETE FROM buchungsnummern_pool WHERE Jahr=99");
            }
        }

        [Fact]
        public void KassenbuchFuehrtDenBestandUeberBlattUndBelegeUndSchliesstAb()
        {
            // Cash account 1000; the opening balance 100 is the book's balance before any sheet
            // exists.
            int kasse = Konto("1000", "Kasse", KontoFunktion.Geldkonto);
            if (Convert.ToInt64(m.Prüfung.getScalar("SELECT COUNT(*) FROM buchungsperiode WHERE eStatus=?", new Parameter("s", BPStatus.Aktuell.ID))) == 0)
                new BuchungPeriode(u, 2026, 1, 1);
            var buch = new ReWeModul.Kassenbuch.Kassenbuch(u) { Bezeichnung = "Hauptkasse", Anfangsbestand = 100m, Sachkonto = new SachKonto(kasse) };
            // (Save legt den WaWi-Vorlagebeleg des Buchs an; das Buch selbst steht schon mit seinem Konstruktor in der Tabelle)
            Assert.Equal(100m, buch.Ausrechnen_Kassenbuch());

            // das Blatt beginnt mit dem Endbestand des Buchs; jeder Beleg führt den laufenden Bestand weiter
            var blatt = new ReWeModul.Kassenbuch.Kassenblatt(u, buch);
            // The counter account 1360 only has to exist; each document is saved, its balance
            // computed, and saved again.
            var einlage = new ReWeModul.Kassenbuch.Kassenbeleg(u, blatt) { BetragEinnahme = 50m, BuchungsText = "Einlage", Konto = new SachKonto(Konto("1360", "Geldtransit", KontoFunktion.KeineUmsatzbuchung)) };
            einlage.Save();
            einlage.Bestand_ausrechnen();
            einlage.Save();
            var porto = new ReWeModul.Kassenbuch.Kassenbeleg(u, blatt) { BetragAusgabe = 20m, BuchungsText = "Porto", Konto = new SachKonto(Konto("4910", "Porto", KontoFunktion.KeineUmsatzbuchung)) };
            // The postage document is computed but not saved a second time; its balance is checked
            // on the object.
            porto.Save();
            porto.Bestand_ausrechnen();
            // 150 = 100 + 50 and 130 = 150 - 20; sheet and book both end at 130.
            Assert.Equal(150m, einlage.Bestand);
            Assert.Equal(130m, porto.Bestand);
            Assert.Equal(130m, blatt.Ausrechnen_Kassenblatt());
            Assert.Equal(130m, buch.Ausrechnen_Kassenbuch());

            // Closing the sheet needs edit mode around it; the book is then closed through the
            // static method.
            blatt.QueryEditmode();
            blatt.Abschließen();
            blatt.LeaveEditmode();
            ReWeModul.Kassenbuch.Kassenbuch.Abschließen(u, buch);
            // A fresh load shows the stored closed flag and end balance 130; reopening returns
            // true, and another load shows the book open again.
            var geladen = new ReWeModul.Kassenbuch.Kassenbuch(u, buch.ID);
            Assert.True(geladen.Abgeschlossen);
            Assert.Equal(130m, geladen.Endbestand);
            Assert.True(geladen.WiederÖffnen());
            Assert.False(new ReWeModul.Kassenbuch.Kassenbuch(u, buch.ID).Abgeschlossen);
        }

        // ein Kassenbeleg (und eine Buchung) auf ein Konto mit Vorsteuer gegen ein Sachkonto, das kein Geldkonto ist (hier ein Sammelkonto), bekommt den Nullschlüssel
        [Fact]
        public void KassenbelegVorsteuerkontoGegenSammelkontoBekommtDenNullschluessel()
        {
            int kasse = Konto("1000", "Kasse", KontoFunktion.Geldkonto);
            // Book and sheet only give the document its context; nothing is saved or posted in
            // this test.
            var buch = new ReWeModul.Kassenbuch.Kassenbuch(u) { Bezeichnung = "Nebenkasse", Anfangsbestand = 0m, Sachkonto = new SachKonto(kasse) };
            var beleg = new ReWeModul.Kassenbuch.Kassenbeleg(u, new ReWeModul.Kassenbuch.Kassenblatt(u, buch));
            var vorsteuer = new SachKonto(Konto("3400", "Wareneingang 19 % Vorsteuer", KontoFunktion.Vorst));
            var sammel = new SachKonto(Konto("1400", "Forderungen", KontoFunktion.Sammelkonto));

            // The collective account and the input-tax account are passed as the document's two
            // sides; the result lands in the tmp fields, not in a saved row.
            beleg.SteuerschlüsselPrüfenKomplett(sammel, vorsteuer);

            Assert.Equal(SchlüsselArt.NullSchlüssel, beleg.tmpSteuerschlüsselArt);
            // The ID must equal that of the setup's null key, not just have the null kind.
            Assert.Equal(FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel.ID, beleg.tmpSteuerschlüssel);

            // ebenso eine Buchung mit dem Vorsteuerkonto im Soll gegen das Sammelkonto im Haben
            var buchung = new Standardbuchung(u) { KontoSoll = vorsteuer, KontoHaben = sammel };
            // Same check on an unsaved standard booking: input-tax account in debit, collective
            // account in credit.
            buchung.SteuerschlüsselPrüfen();
            Assert.Equal(SchlüsselArt.NullSchlüssel, buchung.tmpSteuerschlüsselArt);
        }

        [Fact]
        public void DtazvKopfUndSchlussSatzEinerAuslandsueberweisung()
        {
            // A foreign transfer with total 1234.56 and two records; the creation and due dates
            // only fill the records.
            var zahlung = new Zahlung(u, ZahlungsArt.Auslandsüberweisung) { GesamtBetrag = 1234.56m, AnzahlDatensätze = 2,
                DatumErstellt = new ZephirDate(new DateTime(2026, 3, 5)), DatumFällig = new ZephirDate(new DateTime(2026, 3, 9)) };

            // Sender bank code and account number that the Q record must carry.
            zahlung.BLZ = 12030000;
            zahlung.Kontonummer = 20205;

            // Q-Satz von 256 Zeichen: Länge, Satzart, BLZ und Kontonummer des Auftraggebers, Firmenname groß auf 35 Stellen
            string q = new Zahlungsverkehr.DTAZV.DatensatzQ(zahlung, null).Satz.ToString();
            // Both records have the fixed length 256, which is also the number the record begins
            // with.
            Assert.Equal(256, q.Length);
            // First 58 characters: 4 + 1 for length and type, 8 for the bank code, 10 for the
            // account left-padded with zeros (20205 becomes 0000020205), 35 for the client's
            // company name in upper case padded with spaces.
            Assert.Equal("0256Q" + "12030000" + "0000020205" + WindowsControlLibrary.Mandanten.Mandant.Current.Firma1.ToUpper().PadRight(35), q.Substring(0, 58));
            // Z-Satz: Summe der Vorkommastellen und Anzahl der Sätze
            string z = new Zahlungsverkehr.DTAZV.DatensatzZ(zahlung).Satz.ToString();
            // Z record: 4 + 1, then the integer part 1234 of the total in 15 digits (the 0.56 is
            // dropped), the record count 2 in 15 digits, and 221 spaces: 5 + 15 + 15 + 221 = 256.
            Assert.Equal("0256Z" + "000000000001234" + "000000000000002" + new string(' ', 221), z);
            // nur Auslandsüberweisungen bekommen einen Q-Satz
            Assert.Throws<ApplicationException>(() => new Zahlungsverkehr.DTAZV.DatensatzQ(new Zahlung(u, ZahlungsArt.Überweisung), null));
        }

        [Fact]
        public void GuVRechnungZeigtDieNettoerloeseInZeileEins()
        {
            var buchung = Barverkauf(out _, out int erlöse, out _);
            // Zuordnung wie nach der Kontenrahmeneinrichtung: die Erlöse auf GuV-Zeile 1 (Umsatzerlöse), die übrigen Konten auf eine Bilanzposition
            m.Prüfung.nonquery("UPDATE sachkonto SET GuV=IF(SachKontoID=?, 1, NULL), Bilanz1=IF(SachKontoID=?, NULL, 1)", new Parameter("a", erlöse), new Parameter("b", erlöse));
            // Before this line every account of the client was reassigned: only the revenue
            // account keeps GuV row 1 and no balance position; the report here is the baseline
            // before posting.
            var vorher = new AuswertungModul.GuV.GuVRechnung(u, buchung.AktPeriode, null, 0, 0);

            Assert.True(buchung.StandardBuchungVerbuchen());
            // Z1 and J1 must each grow by the net 100; the 19 of tax does not enter row 1.
            var guv = new AuswertungModul.GuV.GuVRechnung(u, buchung.AktPeriode, null, 0, 0);
            Assert.Equal(100m, guv.Z1 - vorher.Z1);
            Assert.Equal(100m, guv.J1 - vorher.J1);
            // die Kontenauswertung der Periode führt das Erlöskonto unter GuV-Zeile 1 mit demselben Wert
            AuswertungModul.GuV.GuVRechnung.GuV_Rechnung(buchung.AktPeriode.ID, buchung.AktPeriode.ID, AuswertungsBereich.Alle);
            // GuV_Rechnung fills kontenauswertung for the period; row 1 of the revenue account
            // must equal the full Z1, not a difference.
            Assert.Equal(guv.Z1, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpwert1 FROM kontenauswertung WHERE PositionID=1 AND SachkontoID=?", new Parameter("k", erlöse))));
        }

        // eine Buchung in den letzten Monat des Vorjahres wird bei automatischem Saldenvortrag ins laufende Jahr vorgetragen:
        // das Konto mit Saldoübernahme erhält dort 100 gegen das Saldenvortragskonto der Sachkonten
        [Fact]
        public void BuchungImVorjahrWirdInsLaufendeJahrVorgetragen()
        {
            // Called for its setup and the bank account; the returned booking is not used.
            Barverkauf(out int bank, out _, out _);
            int kasse = Konto("1000", "Kasse", KontoFunktion.Geldkonto);
            // Only the bank account is marked for balance carry-over; the cash account on the
            // other side is not.
            m.Prüfung.nonquery("UPDATE sachkonto SET bSaldouebernahme=1 WHERE SachKontoID=?", new Parameter("b", bank));
            int vortrag = Konto("9000", "Saldenvorträge Sachkonten", KontoFunktion.KeineUmsatzbuchung);
            // A prior business year whose last month has the status of the previous year's final
            // month; the booking is posted into that month.
            int vorjahr = m.Prüfung.InsertValues_ID("geschaeftsjahr", new Parameter("aBezeichnung", "2025"), new Parameter("dateBeginn", new DateTime(2025, 1, 1)),
                new Parameter("dateEnde", new DateTime(2025, 12, 31)), new Parameter("eJahrTyp", JahrTyp.Vorjahr.ID));
            int dezember = m.Prüfung.InsertValues_ID("buchungsperiode", new Parameter("JahrID", vorjahr), new Parameter("Nummer", 12), new Parameter("Jahr", 2025),
                new Parameter("Monat", 12), new Parameter("Quartal", 4), new Parameter("eStatus", BPStatus.LtzMonVorjahr.ID));
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            var vortragskonto = fp.SaldenvortragSKkonto;
            fp.SaldenvortragSKkonto = new SachKonto(vortrag);
            fp.AutomatikSaldenVortragVorjahre = true;
            // Sums debit minus credit of an account over all lines in periods of 2026 with account
            // kind 0; the later difference isolates what the carry-over added.
            decimal Jahr2026(int Konto) => Convert.ToDecimal(m.Prüfung.getScalar("SELECT IFNULL(SUM(bv.fpUmsatzSoll - bv.fpUmsatzHaben), 0) FROM buchungsvorgang bv " +
                "JOIN buchung b ON b.BuchungID=bv.BuchungID JOIN buchungsperiode bp ON bp.PeriodeID=b.PeriodeID WHERE bp.Jahr=2026 AND bv.KontoID=? AND bv.eKontoArtKonto=0", new Parameter("k", Konto)));
            decimal bankVorher = Jahr2026(bank), vortragVorher = Jahr2026(vortrag);
            try
            {
                var buchung = new Standardbuchung(u) { AktSitzung = new ReWeModul.Sitzung.Sitzung(u, new BuchungPeriode(u, dezember)), Belegdatum = new DateTime(2025, 12, 30),
                    BuchungDatum = new DateTime(2025, 12, 30), BuchungText = "Einzahlung", Belegnummer1 = "E-2025", KontoSoll = new SachKonto(bank), KontoHaben = new SachKonto(kasse),
                    AktStSchl = new Steuerschlüssel(u, Convert.ToInt32(m.Prüfung.getScalar("SELECT SteuerschluesselID FROM steuerschluessel WHERE Nummer=0"))), Betrag = 100m };
                Assert.True(buchung.StandardBuchungVerbuchen());

                // Carry-over: bank +100 in the current year, balanced by -100 on the carry-forward
                // account; the cash account gets no carry-over.
                Assert.Equal(100m, Jahr2026(bank) - bankVorher);
                Assert.Equal(-100m, Jahr2026(vortrag) - vortragVorher);
            }
            finally
            {
                fp.AutomatikSaldenVortragVorjahre = false;
                fp.SaldenvortragSKkonto = vortragskonto;
            }
        }

        // die kolumbianische GuV (PUC 97) des Jahres und einer Periode führt die Erlöse eines Kontos unter seiner Position,
        // Gruppe 41 und Klasse 4 und im Ergebnis des Geschäftsjahres
        [Fact]
        public void KolumbianischeGuVFuehrtErloeseUnterGruppeKlasseUndErgebnis()
        {
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            var skr = fp.SKR;
            fp.SKR = FiBuModul.FiBuEinrichtung.SachKontoRahmen.KolumbienPuc97;
            try
            {
                // Unlike the helper in AuswertungTests, this local Position inserts on every call
                // without lookup, all in group 4.
                int Position(string Nummer, string Bezeichnung) => m.Prüfung.InsertValues_ID("bilanzaufbau", new Parameter("Nummer", Nummer),
                    new Parameter("aBezeichnung", Bezeichnung), new Parameter("SKRNummer", 97), new Parameter("GruppeID0", 4));
                Position("4", "Ingresos");
                Position("41", "Operacionales");
                int handel = Position("4135", "Comercio al por mayor y al por menor");
                // The revenue account references only position 4135.
                int konto = m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", "413505"), new Parameter("SKRNummer", 97), new Parameter("Jahr", 2026),
                    new Parameter("aBezeichnung", "Ventas"), new Parameter("Bilanz1", handel));
                int periode = m.Prüfung.InsertValues_ID("buchungsperiode", new Parameter("JahrID", 1), new Parameter("Nummer", 4), new Parameter("Jahr", 2026),
                    new Parameter("Monat", 4), new Parameter("Quartal", 2));
                // One header and a single credit line of 500; the report needs no debit side.
                int buchung = m.Prüfung.InsertValues_ID("buchung", new Parameter("PeriodeID", periode));
                m.Prüfung.InsertValues("buchungsvorgang", new Parameter("BuchungID", buchung), new Parameter("KontoID", konto),
                    new Parameter("eKontoArtKonto", KontoArt.Sachkonto.ID), new Parameter("fpUmsatzHaben", 500m));

                // Expected rows are position chain 4, 41, 4135 and a closing result row numbered
                // 0, each showing the credit 500 as positive in both columns.
                var guv = new AuswertungModul.GuV_Kolumbien(2026, new BuchungPeriode(u, periode), null, 0, 0, true, false);
                var zeilen = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<System.Data.DataRow>(guv.DS.Tables["Auswertung"].Rows));
                Assert.Equal(new object[] { 4, 41, 4135, 0 }, zeilen.ConvertAll(z => z["Nummer"]));
                Assert.All(zeilen, z => Assert.Equal(new object[] { 500m, 500m }, new[] { z["AktJahr"], z["VorJahr"] }));
                Assert.Equal("Utilidad o pérdida del ejercicio", zeilen[3]["Bezeichnung"]);
            }
            finally { fp.SKR = skr; }
        }

        [Fact]
        public void WiederkehrendeBuchungBuchtJePeriodeUndRuecktDenTerminVor()
        {
            var vorlage = Barverkauf(out int bank, out _, out _);
            decimal bankVorher = Saldo(bank);
            // Monthly with period length 1 over the first two months; the prepared booking is the
            // template.
            var wb = new WiederkehrendeBuchung(u, vorlage) { Bezeichnung = "Monatlicher Verkauf", PeriodenTyp = PeriodenTypWiederkehrendeBuchung.Monatlich,
                PeriodenDauer = 1, StartDatum = new DateTime(2026, 1, 1), EndeDatum = new DateTime(2026, 2, 28) };
            // gebucht wird am Ende jeder Periode: zuerst am 31.1.
            wb.NächsterTermin = wb.NächstenTerminBerechnen(null);
            // The first term is computed with no previous term and then saved; as asserted next,
            // it is the end of the first month.
            wb.Save();
            Assert.Equal(new DateTime(2026, 1, 31), wb.NächsterTermin.Datum);

            // Closing the period posts the template once (bank +119), records the term as the last
            // one and moves the next to the end of the second month.
            wb.PeriodeAbschließen();
            Assert.Equal(119m, Saldo(bank) - bankVorher);
            Assert.Equal(new DateTime(2026, 1, 31), wb.LetzterTermin.Datum);
            Assert.Equal(new DateTime(2026, 2, 28), wb.NächsterTermin.Datum);
            // die nächste Periode muss erst freigegeben werden
            Assert.True(wb.AktivierungAusstehend);
            // While activation is pending a second close is refused, and the next term stored in
            // the database stays unchanged.
            Assert.Throws<DatabaseLibrary.Base.ZephirIllegalOperationException>(() => wb.PeriodeAbschließen());
            Assert.Equal(new DateTime(2026, 2, 28), new WiederkehrendeBuchung(u, wb.ID).NächsterTermin.Datum);
        }

        // ohne Bearbeiter liefert die Abfrage jede fällige wiederkehrende Buchung
        [Fact]
        public void FaelligeWiederkehrendeBuchungenOhneBearbeiter()
        {
            var wb = new WiederkehrendeBuchung(u, Barverkauf(out _, out _, out _)) { Bezeichnung = "Fälliger Verkauf", PeriodenTyp = PeriodenTypWiederkehrendeBuchung.Monatlich,
                PeriodenDauer = 1, StartDatum = new DateTime(2026, 1, 1), EndeDatum = new DateTime(2026, 2, 28) };
            wb.NächsterTermin = wb.NächstenTerminBerechnen(null);
            // Saved with its computed next term before the query runs, so the new booking is in
            // the table the query reads.
            wb.Save();
            Assert.Contains(wb.ID, Array.ConvertAll(WiederkehrendeBuchung.GetOffeneWiederkehrendeBuchungen(null), w => w.ID));
        }

        [Fact]
        public void SepaUeberweisungFuehrtJedePositionUndDieSummeDerZahlung()
        {
            // Payment total 150.5 = 100 + 50.5; the debtor IBAN is given with spaces.
            var zahlung = new Zahlung(u, ZahlungsArt.Überweisung) { IBAN = "DE02 1203 0000 0000 2020 51", SWIFT = "BYLADEM1001", GesamtBetrag = 150.5m };
            var positionen = new System.Collections.Generic.List<Zahlungsposition>();
            foreach (var (betrag, name) in new[] { (100m, "Lieferant A"), (50.5m, "Lieferant B") })
            {
                var zp = new Zahlungsposition(u, zahlung) { Betrag = betrag, Kontoinhaber = name, VZweck1 = "RE " + name };
                // Every creditor gets the same IBAN, set after the initializer.
                zp.IBAN = "DE89370400440532013000";
                positionen.Add(zp);
            }

            // A credit transfer, with no direct-debit type.
            string xml = new SepaXML(zahlung, positionen, u, SepaXML.SEPAZahlungsart.Überweisung, SepaXML.Lastschriftart.KeineLastschrift).xml;

            var doc = System.Xml.Linq.XDocument.Parse(xml);
            Assert.Contains("pain.001.001.03", doc.Root.Name.NamespaceName);
            // Collects element values by local name across the whole document, whatever the
            // namespace.
            System.Collections.Generic.IEnumerable<string> Werte(string Name) =>
                System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(doc.Descendants(), e => e.Name.LocalName == Name), e => e.Value);
            // Group header and payment block each carry the count 2 and the control sum 150.5 with
            // a point as decimal separator; the per-transaction amounts follow the order of the
            // positions.
            Assert.Equal(new[] { "2", "2" }, Werte("NbOfTxs"));
            Assert.Equal(new[] { "150.5", "150.5" }, Werte("CtrlSum"));
            Assert.Equal(new[] { "100", "50.5" }, Werte("InstdAmt"));
            // The debtor IBAN comes first with its spaces removed, then one entry per creditor.
            Assert.Equal(new[] { "DE02120300000000202051", "DE89370400440532013000", "DE89370400440532013000" }, Werte("IBAN"));
        }

        // der Zahlungseingang über 119 gleicht den offenen Posten der Rechnung aus (Bank an Kunde)
        [Fact]
        public void ZahlungseingangGleichtDenOffenenPostenDerRechnungAus()
        {
            // die Verweise, wie sie der Start setzt (MainHelper.SetzeAnwendung)
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
            Daten.Basis.Dms.VerweisManager.Instanz ??= new Forms.Basis.Dms.VerweisManager();
            PersonKonto kunde = Kunde(10101, "Zahler GmbH");
            OffenePosten op = Rechnung(kunde, "R-101");
            // The invoice leaves an open item on the customer's debit: Restbetrag -119, status
            // open.
            Assert.Equal(-119m, op.Restbetrag);
            Assert.Equal(OPStatus.offen, op.OPStatus);

            // Barverkauf supplies bank in debit, the session and the amount 119; the credit side
            // is replaced by the customer below.
            var zahlung = Barverkauf(out int bank, out _, out _);
            decimal bankVorher = Saldo(bank);
            // das Konto mit dem Saldo nach der Rechnung, wie es die Zahlungserfassung lädt
            zahlung.KontoHaben = PersonKonto.PersonKontoLaden(10101, KontoArt.Kunde);
            // die Zahlung selbst ist steuerfrei
            zahlung.AktStSchl = FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel;
            zahlung.Belegnummer1 = "R-101";
            zahlung.BuchungText = "Zahlung R-101";
            // Links the payment to the open item; OPBuchung then posts the payment and settles the
            // item.
            zahlung.OPs.Add(op.ID);
            Assert.True(zahlung.OPBuchung(RestbetragDialogResult.Aktuall, ZahlungsArt.Überweisung, 0m, true));

            var ausgeglichen = new OffenePosten(u, op.ID);
            // Fully paid: remainder 0 and a status other than open.
            Assert.Equal(0m, ausgeglichen.Restbetrag);
            Assert.NotEqual(OPStatus.offen, ausgeglichen.OPStatus);
            Assert.Equal(119m, Saldo(bank) - bankVorher);
            // die Zahlung des Postens mit ihrer Position (ohne Verwendungszweck und Kontoinhaber) lässt sich wieder laden
            int zahlungID = Convert.ToInt32(m.Prüfung.getScalar("SELECT zp.ZahlungID FROM opzahlungzuordnung o JOIN zahlungsposition zp" +
                " ON zp.ZahlungspositionID=o.ZahlungspositionID WHERE o.OPID=?", new Parameter("op", op.ID)));
            // The payment created by OPBuchung is found through the item's assignment row and its
            // payment position; it must hold exactly one position of 119.
            Assert.Equal(119m, Assert.Single(new Zahlung(u, zahlungID).Zahlungsposition).Betrag);
        }

        // der Kunde zieht 2 % Skonto ab und zahlt 116,62 statt 119: netto 2,00 gehen auf das Skontokonto des Steuerschlüssels,
        // 0,38 mindern die Umsatzsteuer, der Posten ist ausgeglichen
        [Fact]
        public void ZahlungMitSkontoBuchtSkontoUndSteuerkorrektur()
        {
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
            Daten.Basis.Dms.VerweisManager.Instanz ??= new Forms.Basis.Dms.VerweisManager();
            PersonKonto kunde = Kunde(10104, "Skonto OHG");
            OffenePosten op = Rechnung(kunde, "R-104");
            var zahlung = Barverkauf(out int bank, out _, out int ust);
            // The key's discount account 8736 is set by SQL and stays set after the test; later
            // lookups of 8736 return this same account.
            int skonto = Konto("8736", "Gewährte Skonti 19 %", KontoFunktion.Mehrwertst, zahlung.AktStSchl.ID);
            m.Prüfung.nonquery("UPDATE steuerschluessel SET SkontoKonto=? WHERE SteuerschluesselID=?", new Parameter("s", skonto), new Parameter("id", zahlung.AktStSchl.ID));
            // der Skontoabzug, wie ihn die Zahlungserfassung in den Posten schreibt
            op.QueryEditmode();
            op.SkontoAbzug = 2.38m;
            op.Save();
            op.LeaveEditmode();
            // Balances are taken after the deduction is stored in the item and before the payment.
            decimal bankVorher = Saldo(bank), ustVorher = Saldo(ust), skontoVorher = Saldo(skonto);

            zahlung.KontoHaben = PersonKonto.PersonKontoLaden(10104, KontoArt.Kunde);
            zahlung.AktStSchl = FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel;
            zahlung.Belegnummer1 = "R-104";
            zahlung.BuchungText = "Zahlung R-104";
            // 116.62 + 2.38 = 119 settles the item in full.
            zahlung.Betrag = 116.62m;
            zahlung.OPs.Add(op.ID);
            Assert.True(zahlung.OPBuchung(RestbetragDialogResult.Aktuall, ZahlungsArt.Überweisung, 0m, true));

            Assert.Equal(0m, new OffenePosten(u, op.ID).Restbetrag);
            Assert.Equal(116.62m, Saldo(bank) - bankVorher);
            // Debit 2.00 on the discount account and debit 0.38 on tax: 2.38 / 1.19 = 2.00 net
            // plus 0.38 tax, reversing part of the 19 credited by the invoice.
            Assert.Equal(2m, Saldo(skonto) - skontoVorher);
            Assert.Equal(0.38m, Saldo(ust) - ustVorher);
        }

        // die Bonität des Kunden gibt 1000 Kreditlimit; mit der offenen Rechnung über 119 reicht der Kredit für weitere 881, nicht für 882
        [Fact]
        public void KreditlimitDerBonitaetZaehltDieOffenenPostenMit()
        {
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
            Daten.Basis.Dms.VerweisManager.Instanz ??= new Forms.Basis.Dms.VerweisManager();
            PersonKonto kunde = Kunde(10105, "Kredit GmbH");
            Rechnung(kunde, "R-105");
            // The rating is saved on its own first; its ID is then written into the customer row
            // by SQL.
            var bonität = new Bonitaet(0) { Kreditlimit = 1000m, BoniInfo = "Auskunft 2026" };
            bonität.Save();
            // die Bonität am Kunden, wie sie das Speichern des Geschäftspartners einträgt
            m.Prüfung.nonquery("UPDATE kunden SET BoniID=? WHERE KundenID=?", new Parameter("b", bonität.BonitaetID), new Parameter("k", kunde.KundenID));

            // Loads the business partner by the customer ID, so the rating comes with it and the
            // open invoice counts against the limit.
            var firma = global::WaWi.Geschäftspartner.Geschäftspartner.CreateGeschäftspartner(kunde.KundenID);
            Assert.Equal(1000m, firma.Bonitaet.Kreditlimit);
            Assert.Equal("Auskunft 2026", firma.Bonitaet.BoniInfo);
            Assert.True(firma.KreditAusreichend(881m));
            Assert.False(firma.KreditAusreichend(882m));
        }

        // die Umsatzsteuer-Voranmeldung des Monats führt die Nettoerlöse des einer Formularzeile zugeordneten Kontos unter deren Kennzahl
        [Fact]
        public void UStVoranmeldungFuehrtDieErloeseUnterIhrerKennzahl()
        {
            var buchung = Barverkauf(out _, out int erlöse, out _);
            // das Erlöskonto 8400 steht mit Datenbank/ unter der Formularzeile der Kennzahl 81 (Umsätze zu 19 %)
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);

            // Builds a new advance return for the booking's period on every call and sums all
            // positions with key figure 81.
            decimal Kz81() => System.Linq.Enumerable.Sum(System.Linq.Enumerable.Where(new PeriodenAbschluss.Umsatzsteuer.UStVoranmeldung(u, buchung.AktPeriode,
                BerichtigungsArt.KeineBerichtigung, fp, PeriodenAbschluss.Umsatzsteuer.UStVoranmeldungSteuerart.Umsatzsteuer, null).UstVAListPos, p => p.Kennzahl == 81), p => p.Betrag);
            // The sum before posting is the baseline, because other tests post revenue in the same
            // period.
            decimal vorher = Kz81();

            Assert.True(buchung.StandardBuchungVerbuchen());
            // Only the net 100 enters key figure 81; the tax stays out.
            Assert.Equal(100m, Kz81() - vorher);
        }

        // die Umsatzsteuer der Erlöse 19 % (1776) geht in die Steuerspalte ihrer Zeile und damit in die Zahllast (Kennzahl 83)
        [Fact]
        public void UStVoranmeldungFuehrtDieUmsatzsteuerInDerZahllast()
        {
            var buchung = Barverkauf(out _, out _, out _);
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            // Reads the payable tax of a newly built return; the difference of 19 is exactly the
            // booking's tax.
            decimal Zahllast() => new PeriodenAbschluss.Umsatzsteuer.UStVoranmeldung(u, buchung.AktPeriode, BerichtigungsArt.KeineBerichtigung, fp,
                PeriodenAbschluss.Umsatzsteuer.UStVoranmeldungSteuerart.Umsatzsteuer, null).UStZahllast;
            decimal vorher = Zahllast();

            Assert.True(buchung.StandardBuchungVerbuchen());
            Assert.Equal(19m, Zahllast() - vorher);
        }

        // die Zeile der Voranmeldung (Spalte 1) mit der Kennzahl im Kontenrahmen der Einrichtung
        private int Formularzeile(FiBuModul.FiBuEinrichtung.FiBuParameter fp, int Kennzahl) => Convert.ToInt32(m.Prüfung.getScalar(
            "SELECT UStID FROM ustpositionen WHERE eTyp=0 AND UStSpalte=1 AND Kennzahl=? AND eSKR=?", new Parameter("k", Kennzahl), new Parameter("s", fp.SKR.ID)));

        // Quellensteuer gibt es nur mit einem kolumbianischen Kontenrahmen und der Lizenz SBK_PTK; ohne Lizenz (der
        // Dongle-Stand-in verweigert sie) ist sie auch mit PUC 98 nicht möglich. Hinter der Prüfung, wie die Buchungsmaske nach ihr:
        // ein Gewinn-Quellensteuerschlüssel 2,5 % vom Netto hält bei der Rechnung über 119 brutto 2,50 auf seinem Konto zurück
        [Fact]
        public void QuellensteuerNurMitLizenzUndDahinterVomNettoEinbehalten()
        {
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            var skr = fp.SKR;
            fp.SKR = FiBuModul.FiBuEinrichtung.SachKontoRahmen.KolumbienPuc98;
            // The chart is switched only for the licence check and restored at once; the booking
            // below runs in the normal chart.
            try { Assert.False(fp.Quellensteuermöglich); }
            finally { fp.SKR = skr; }

            var buchung = Barverkauf(out _, out _, out _);
            buchung.KontoSoll = Kunde(10105, "Bogotá S.A.");
            int qstKonto = Konto("1357", "Einbehaltene Quellensteuer", KontoFunktion.KeineUmsatzbuchung);
            // Profit withholding key 90 in chart 3: 2.5 % on the net amount, maximum 1,000,000,
            // with 1357 as its sales account.
            int qst = m.Prüfung.InsertValues_ID("steuerschluessel", new Parameter("Nummer", 90), new Parameter("aBezeichnung", "QSt Gewinn 2,5 %"), new Parameter("SKRNummer", 3),
                new Parameter("bAktiv", true), new Parameter("fpSteuersatz", 2.5m), new Parameter("eSchluesselart", SchlüsselArt.QuellensteuerGewinn.ID),
                new Parameter("eBerechnungsbasis", FiBuModul.Steuerschlüssel.Berechnungsbasis.Nettobetrag.ID), new Parameter("fpMaxBetrag", 1000000m), new Parameter("SteuerVerkaufskonto", qstKonto));
            buchung.Quellensteuerbuchen = true;
            buchung.QStSchlüsselGewinn = new Steuerschlüssel(u, qst);
            // Withholding on the 119 gross booking: net 100 × 2.5 % = 2.50, and the amount to pay
            // becomes 119 - 2.50 = 116.50.
            buchung.QuellenSteuernErmitteln(false, false);
            Assert.Equal(2.5m, buchung.QStGewinnBetrag);
            Assert.Equal(116.5m, buchung.Zahlbetrag);

            Assert.True(buchung.StandardBuchungVerbuchen());
            // The withheld 2.50 stands in debit on 1357; this compares the whole balance, not a
            // difference.
            Assert.Equal(2.5m, Saldo(qstKonto));
        }

        // die monatliche Quellensteuermeldung (PUC 98) führt die Habenbuchung des zugeordneten Kontos in ihrer Formularzeile;
        // Zeile 8 trägt 15 % Zuschlag zur Zahllast bei; gespeichert und wieder geladen bleibt beides
        [Fact]
        public void QuellensteuermeldungDesMonatsSpeichernUndLaden()
        {
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            var skr = fp.SKR;
            fp.SKR = FiBuModul.FiBuEinrichtung.SachKontoRahmen.KolumbienPuc98;
            try
            {
                int ort = m.Prüfung.InsertValues_ID("ort", new Parameter("aOrt", "Bogotá"), new Parameter("LandID", 0), new Parameter("aPLZ", ""), new Parameter("aVorwahl", ""));
                // Withholding account 2365 in chart 98, assigned below to form row 8 of the place.
                int konto = m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", "2365"), new Parameter("SKRNummer", 98), new Parameter("Jahr", 2026),
                    new Parameter("aBezeichnung", "Retención en la fuente"));
                int zeile = m.Prüfung.InsertValues_ID("qstpositionen", new Parameter("Jahr", 2026), new Parameter("eSKR", 98), new Parameter("OrtID", ort),
                    new Parameter("QStZeile", 8), new Parameter("QStSpalte", 1), new Parameter("Kennzahl", 11));
                m.Prüfung.InsertValues("qstgwstkontozuordnung", new Parameter("QStID", zeile), new Parameter("SkID", konto));
                int periode = m.Prüfung.InsertValues_ID("buchungsperiode", new Parameter("JahrID", 1), new Parameter("Nummer", 3), new Parameter("Jahr", 2026),
                    new Parameter("Monat", 3), new Parameter("Quartal", 1));
                // eine gebuchte Zeile des Monats: 200 im Haben des Quellensteuerkontos am Ort
                int buchung = m.Prüfung.InsertValues_ID("buchung", new Parameter("PeriodeID", periode));
                // The line carries the account number, the account ID and the place, with 200 in
                // credit.
                m.Prüfung.InsertValues("buchungsvorgang", new Parameter("BuchungID", buchung), new Parameter("Konto", 2365), new Parameter("KontoID", konto),
                    new Parameter("eKontoArtKonto", KontoArt.Sachkonto.ID), new Parameter("fpUmsatzHaben", 200m), new Parameter("OrtID", ort));

                var meldung = new PeriodenAbschluss.Quellensteuer.QStMeldung(u, new BuchungPeriode(u, periode), WindowsControlLibrary.Belege.BerichtigungsArtQStGwSt.Erklärung,
                    FiBuModul.FiBuEinrichtung.SachKontoRahmen.KolumbienPuc98, new Stammdaten.Orte.Ort(ort));
                // One form position holding the credit 200.
                Assert.Equal(200m, Assert.Single(meldung.QstListPos).Betrag);
                // Payable = 200 + 15 % of 200 = 230 for row 8.
                Assert.Equal(230m, meldung.QStZahllast);
                meldung.Save();

                // Reloaded by ID: month 3, the place's name and both amounts must survive saving.
                var geladen = new PeriodenAbschluss.Quellensteuer.QStMeldung(u, meldung.ID);
                Assert.Equal(3, geladen.Periode);
                Assert.Equal("Bogotá", geladen.Ortsbezeichnung);
                Assert.Equal(200m, Assert.Single(geladen.QstListPos).Betrag);
                Assert.Equal(230m, geladen.QStZahllast);
            }
            finally { fp.SKR = skr; }
        }

        // die zusammenfassende Meldung des Quartals führt die steuerfreie Lieferung an einen Kunden in Österreich unter
        // seiner USt-IdNr.; ihre ELSTER-Datei wird über ERiC (Stand-in) mit Transferkopf gebaut, geprüft und geschrieben
        [Fact]
        public void ZusammenfassendeMeldungUndIhreElsterDatei()
        {
            var buchung = Barverkauf(out _, out _, out _);
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            int igL = Konto("8125", "Steuerfreie innergemeinschaftliche Lieferungen", KontoFunktion.KeineUmsatzbuchung);
            // Formularzeile returns the UStID of the column-1, type-0 form row with key figure 41
            // in the setup's chart; a missing row would give 0 through Convert.ToInt32. The
            // tax-free account is linked to that row and flagged for the advance return.
            m.Prüfung.InsertValues("ustvakontozuordnung", new Parameter("UStID", Formularzeile(fp, 41)), new Parameter("SkID", igL));
            m.Prüfung.nonquery("UPDATE sachkonto SET bUStVA=1 WHERE SachKontoID=?", new Parameter("k", igL));
            PersonKonto kunde = Kunde(10104, "Wiener Handel GmbH");
            // The customer's VAT ID; the return is expected to split it into the two-letter
            // country code and the rest.
            m.Prüfung.nonquery("UPDATE kunden SET UST='ATU12345678' WHERE KundenID=?", new Parameter("k", kunde.KundenID));
            buchung.KontoSoll = PersonKonto.PersonKontoLaden(10104, KontoArt.Kunde);
            buchung.KontoHaben = new SachKonto(igL);
            // The key numbered 0 is used, and the reported amount equals the full 100.
            buchung.AktStSchl = new Steuerschlüssel(u, Convert.ToInt32(m.Prüfung.getScalar("SELECT SteuerschluesselID FROM steuerschluessel WHERE Nummer=0")));
            buchung.Betrag = 100m;
            Assert.True(buchung.StandardBuchungVerbuchen());

            // Quarter 1 of 2026 in the setup's chart; only the first position row is checked.
            var zm = new PeriodenAbschluss.Umsatzsteuer.ZMeldung(1, 2026, false, false, false, fp.SKR);
            System.Data.DataRow z = zm.DataTablePositionen.Rows[0];
            // The amount comes back as the text 100, and the triangular-trade flag is empty.
            Assert.Equal(new object[] { 1, "AT", "U12345678", "100", "" }, new[] { z["Nummer"], z["Länderkennzeichen"], z["UStIdNr"], z["Betrag"], z["DreiecksgeschäftKZ"] });
            Assert.Equal(1, zm.Elsterquartal);

            var elster = new PeriodenAbschluss.Elster.ElsterXML(u, zm, "", true, false);
            Assert.True(elster.rc == 0, elster.fehlertext);
            string datei = System.IO.File.ReadAllText(elster.pathkomplett);
            // The header is matched as one string; the file keeps the full VAT ID and the amount
            // 100.
            Assert.Contains("<DatenArt>ZMDO</DatenArt><Vorgang>send-NoSig</Vorgang><Testmerker>700000004</Testmerker>", datei);
            Assert.Contains("<knre>ATU12345678</knre>", datei);
            Assert.Contains("<betrag>100</betrag>", datei);
            System.IO.File.Delete(elster.pathkomplett);
        }

        // eine abgeschlossene WaWi-Rechnung über 100 netto mit 19 % wird verbucht: Erlöse 100, Umsatzsteuer 19 und ein offener
        // Posten über 119 beim Kunden; der Beleg gilt danach als verbucht. Läuft grün, sobald ZDictionary fehlende Schlüssel
        // als default liefert, wie BelegControllerWeak es erwartet (sonst wirft schon das Laden des Auftrags beim Sperren)
        [Fact]
        public void WaWiRechnungVerbuchenLegtErloeseSteuerUndOffenenPostenAn()
        {
            // ohne DMS (die DMS-Tests lassen die Schnittstelle im Prozess eingeschaltet; dann legte das Verbuchen die Rechnung ins Archiv)
            Logik.Basis.Dms.DmsManager.Instanz.DmsKonfig.IstDMSAktiviert = false;
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
            Daten.Basis.Dms.VerweisManager.Instanz ??= new Forms.Basis.Dms.VerweisManager();
            // The unit table is reloaded before any document is loaded.
            WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
            // Barverkauf runs first: it sets up accounts, session and the receivables collective
            // account that the invoice position below reads from the parameter object.
            var vorlage = Barverkauf(out _, out int erlöse, out int ust);
            decimal erlöseVorher = Saldo(erlöse), ustVorher = Saldo(ust);
            PersonKonto kunde = Kunde(10103, "Rechnung AG");
            int stschl = vorlage.AktStSchl.ID;
            // Erlös- und Skontokonto des Steuerschlüssels, wie sie die Einrichtung der Steuerschlüssel setzt
            int skonto = Konto("8736", "Gewährte Skonti 19 %", KontoFunktion.Mehrwertst, stschl);
            // Revenue and discount accounts are set on the tax key, as key setup would set them.
            m.Prüfung.nonquery("UPDATE steuerschluessel SET Erloeskonto=?, SkontoKonto=? WHERE SteuerschluesselID=?", new Parameter("k", erlöse), new Parameter("s", skonto),
                new Parameter("id", stschl));
            // Invoice 4711 as a finished sales invoice: net 100, tax 19 in one tax-key slot, rate
            // 1 and the client's currency.
            int beleg = m.Prüfung.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)BelegTyp.Ausgangsrechnung), new Parameter("BelegNummer", 4711), new Parameter("BearbeiterID", u.ID),
                new Parameter("GeschaeftspartnerID", kunde.KundenID), new Parameter("Kundennummer", 10103), new Parameter("dateAusgang", new DateTime(2026, 1, 20)), new Parameter("bGebucht", true),
                new Parameter("eBruttoNetto", BruttoNetto.Netto.ID), new Parameter("fpGesamtwert", 100m), new Parameter("fpSteuerBetrag", 19m), new Parameter("StSchlID1", stschl),
                new Parameter("fpStSchlWert1", 100m), new Parameter("fpStSchlSteuerBetrag1", 19m), new Parameter("fpKurs", 1m),
                new Parameter("waehrungID", m.Prüfung.getScalar("SELECT WaehrungID FROM mandant")), new Parameter("ZahlungsBedID", kunde.Zahlungsbedingung.ID));
            // der Auftrag, aus dem die Rechnung hervorging (der Hauptbeleg ihrer Position)
            int auftrag = m.Prüfung.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)BelegTyp.Auftrag), new Parameter("BelegNummer", 815), new Parameter("BearbeiterID", u.ID), new Parameter("eBruttoNetto", BruttoNetto.Netto.ID),
                new Parameter("GeschaeftspartnerID", kunde.KundenID), new Parameter("Kundennummer", 10103), new Parameter("dateAusgang", new DateTime(2026, 1, 10)),
                new Parameter("StSchlID1", stschl), new Parameter("fpStSchlWert1", 100m), new Parameter("fpStSchlSteuerBetrag1", 19m), new Parameter("fpKurs", 1m), new Parameter("waehrungID", m.Prüfung.getScalar("SELECT WaehrungID FROM mandant")), new Parameter("ZahlungsBedID", kunde.Zahlungsbedingung.ID));
            // The invoice position comes from order 815 (inserted just above); the delivery
            // address belongs to that order and uses the customer's address.
            int lieferanschrift = m.Prüfung.InsertValues_ID("bestellunglieferanschriften", new Parameter("BelegID", auftrag), new Parameter("KundenID", kunde.KundenID),
                new Parameter("AnschriftID", m.Prüfung.getScalar("SELECT AnschriftID FROM kunden WHERE KundenID=?", new Parameter("k", kunde.KundenID))), new Parameter("aBez", "Rechnung AG"));
            // A purchase factor with quantity and factor 1.
            int ekf = m.Prüfung.InsertValues_ID("einkauffaktor", new Parameter("fpEKMenge", 1m), new Parameter("fpFaktorEkZuVk", 1m), new Parameter("EkEinheitID", 19));
            int bap = m.Prüfung.InsertValues_ID("bestellungartikelpositionen", new Parameter("BestellungID", auftrag), new Parameter("fpMenge", 1m), new Parameter("EKFaktorID", ekf),
                new Parameter("fpGesamtPreis", 100m), new Parameter("fpEinzelPreis", 100m), new Parameter("fpRohertrag", 100m), new Parameter("bSkonto", true),
                new Parameter("SteuerschluesselID", stschl), new Parameter("KostenkontoID", erlöse), new Parameter("fpEinzelGewichtWE", 19),
                new Parameter("LieferanschriftID", lieferanschrift));
            // The invoice position points at the order position and takes its collective account
            // from the parameter object.
            m.Prüfung.InsertValues("einkaufartikelpositionen", new Parameter("BelegID", beleg), new Parameter("BestellungArtikelPositionenID", bap),
                new Parameter("fpMenge", 1m), new Parameter("fpGesamtpreis", 100m), new Parameter("fpEinzelpreis", 100m), new Parameter("fpRohertrag", 100m), new Parameter("KostenkontoID", erlöse), new Parameter("SteuerschluesselID", stschl),
                new Parameter("SammelkontoVK", FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u).Forderungenkonto.ID));

            // The booking object uses the template's session, so it posts into the current period.
            var buchung = new BelegVerbuchen.BelegBuchung(u, null) { AktSitzung = vorlage.AktSitzung };
            var rechnung = global::WaWi.Belege.Base.BelegController.BelegLaden(beleg);
            // Loading must produce no warning; the message becomes the assertion text otherwise.
            Assert.True(rechnung.WarningMessage == "", rechnung.WarningMessage);
            buchung.VerbuchenEinzelbeleg(rechnung, new WindowsControlLibrary.Base.Helper.Token());

            // Revenue -100 and tax -19 in credit, an item of 119 on the customer, and the document
            // flagged as posted.
            Assert.Equal(-100m, Saldo(erlöse) - erlöseVorher);
            Assert.Equal(-19m, Saldo(ust) - ustVorher);
            Assert.Equal(-119m, buchung.AktOffenerPosten.Restbetrag);
            Assert.True(Convert.ToBoolean(m.Prüfung.getScalar("SELECT bVerbucht FROM einkaufbeleg WHERE BelegID=?", new Parameter("id", beleg))));
        }

        // die GuV des Geschäftsjahres zählt wie die einer Periode die Saldenvorträge (Herkunft 4) nicht mit
        [Fact]
        public void GuVDesGeschaeftsjahresOhneSaldenvortraege()
        {
            var buchung = Barverkauf(out _, out int erlöse, out _);
            m.Prüfung.nonquery("UPDATE sachkonto SET GuV=IF(SachKontoID=?, 1, NULL), Bilanz1=IF(SachKontoID=?, NULL, 1)", new Parameter("a", erlöse), new Parameter("b", erlöse));
            // The booking period's business year; both reports cover that whole year.
            FiBuModul.FiBuEinrichtung.GeschaeftsJahr jahr = buchung.AktPeriode.Geschäftsjahr;
            var vorher = new AuswertungModul.GuV.GuVRechnung(u, null, jahr, 0, 0);

            Assert.True(buchung.StandardBuchungVerbuchen());
            // ein Saldenvortrag auf das Erlöskonto in derselben Periode (danach wieder entfernt: die übrigen Tests rechnen die Periode)
            int vortrag = m.Prüfung.InsertValues_ID("buchung", new Parameter("PeriodeID", buchung.AktPeriode.ID), new Parameter("eHerkunft", (int)Herkunft.Vortrag));
            try
            {
                // A credit of 500 on revenue under the carry-forward header; if it were counted,
                // Z1 would rise by 600 instead of 100.
                m.Prüfung.InsertValues("buchungsvorgang", new Parameter("BuchungID", vortrag), new Parameter("KontoID", erlöse), new Parameter("eKontoArtKonto", KontoArt.Sachkonto.ID),
                    new Parameter("fpUmsatzHaben", 500m));
                Assert.Equal(100m, new AuswertungModul.GuV.GuVRechnung(u, null, jahr, 0, 0).Z1 - vorher.Z1);
            }
            finally
            {
                // Lines first, then the header.
                m.Prüfung.nonquery("DELETE FROM buchungsvorgang WHERE BuchungID=?", new Parameter("b", vortrag));
                m.Prüfung.nonquery("DELETE FROM buchung WHERE BuchungID=?", new Parameter("b", vortrag));
            }
        }

        // eine Buchung gegen das Saldenvortragskonto der Sachkonten wird gelöscht: der Jahresumsatz des bebuchten Kontos geht
        // zurück, und die laufende Nummer einer später gespeicherten Zeile des Folgejahres bleibt stehen
        [Fact]
        public void GeloeschteBuchungGegenDasSaldenvortragskontoNimmtIhrenUmsatzZurueck()
        {
            var buchung = Barverkauf(out int bank, out _, out _);
            int vortrag = Konto("9000", "Saldenvorträge Sachkonten", KontoFunktion.KeineUmsatzbuchung);
            // Reads the stored annual debit turnover of the bank account, not a sum of lines.
            decimal Umsatz() => Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpUmsatzSollJahr FROM sachkonto WHERE SachKontoID=?", new Parameter("k", bank)));
            decimal vorher = Umsatz();
            // Bank debit against the carry-forward account in credit, 100 under the key numbered
            // 0.
            buchung.KontoHaben = new SachKonto(vortrag);
            buchung.AktStSchl = new Steuerschlüssel(u, Convert.ToInt32(m.Prüfung.getScalar("SELECT SteuerschluesselID FROM steuerschluessel WHERE Nummer=0")));
            buchung.Betrag = 100m;
            Assert.True(buchung.StandardBuchungVerbuchen());
            // Posting raises the bank's annual debit turnover by exactly 100.
            Assert.Equal(vorher + 100m, Umsatz());

            // A following business year with its first period and a line numbered 7 on the
            // carry-forward account, saved after the booking.
            int folgejahr = m.Prüfung.InsertValues_ID("geschaeftsjahr", new Parameter("aBezeichnung", "2027"), new Parameter("dateBeginn", new DateTime(2027, 1, 1)),
                new Parameter("dateEnde", new DateTime(2027, 12, 31)), new Parameter("eJahrTyp", JahrTyp.Kein.ID));
            int januar = m.Prüfung.InsertValues_ID("buchungsperiode", new Parameter("JahrID", folgejahr), new Parameter("Nummer", 1), new Parameter("Jahr", 2027),
                new Parameter("Monat", 1), new Parameter("Quartal", 1), new Parameter("eStatus", BPStatus.Kein.ID));
            int zeile = m.Prüfung.InsertValues_ID("buchungsvorgang", new Parameter("BuchungID", m.Prüfung.InsertValues_ID("buchung", new Parameter("PeriodeID", januar))),
                new Parameter("Nummer", 7), new Parameter("KontoID", vortrag), new Parameter("eKontoArtKonto", KontoArt.Sachkonto.ID), new Parameter("fpUmsatzSoll", 50m));

            // Deleting must take the 100 back out of the annual turnover and leave the other
            // year's line number 7 as it is.
            new Standardbuchung(u, buchung.ID).Delete();
            Assert.Equal(vorher, Umsatz());
            Assert.Equal(7, Convert.ToInt32(m.Prüfung.getScalar("SELECT Nummer FROM buchungsvorgang WHERE BuchungVorgangID=?", new Parameter("id", zeile))));
        }

        // eine neue Mahnstufe übernimmt Kulanztage und das Kennzeichen der letzten Stufe aus der Stufe davor (das Laden
        // liest das Kennzeichen mit); den Zinssatz der Einrichtung tragen erst die Stufen ab der Zinsmahnstufe
        [Fact]
        public void NeueMahnstufenUebernehmenKulanztageUndKennzeichenUndZinsenAbDerZinsstufe()
        {
            // The first unused stage number: the highest plus 1, or 1 when the table is empty.
            int n = Convert.ToInt32(m.Prüfung.getScalar("SELECT IFNULL(MAX(Nummer), 0) FROM mahnstufe")) + 1;
            var fp = FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u);
            int zinsStufe = fp.ZinsenMahnStufe;
            decimal zinssatz = fp.Zinssatz;
            // Interest begins two stages above n, at 5 %; both settings are restored in finally.
            fp.ZinsenMahnStufe = n + 2;
            fp.Zinssatz = 5m;
            try
            {
                var stufe = new FiBuModul.FiBuEinrichtung.MahnStufe(u, n) { Kulanztage = 7, MaxMahnStufe = true };
                stufe.Save();
                // Reloading shows that the last-stage flag is read back.
                Assert.True(new FiBuModul.FiBuEinrichtung.MahnStufe(u, n).MaxMahnStufe);

                // Trace with n = 1: stage 1 has 7 days and the flag, interest begins at 3; a new
                // stage 4 gets 7, true and 5 %, while stage 2 below the interest stage reads 0.
                var neu = new FiBuModul.FiBuEinrichtung.MahnStufe(u, n + 3);
                Assert.Equal((7, true, 5m), (neu.Kulanztage, neu.MaxMahnStufe, neu.Zinssatz));
                Assert.Equal(0m, Convert.ToDecimal(m.Prüfung.getScalar("SELECT fpZinssatz FROM mahnstufe WHERE Nummer=?", new Parameter("n", n + 1))));
            }
            finally
            {
                fp.ZinsenMahnStufe = zinsStufe;
                fp.Zinssatz = zinssatz;
            }
        }

        // der Importschlüssel zum Umsatzsteuerschlüssel 19 % bekommt die freie Nummer unter der höchsten Lücke und merkt
        // sich die Nummer des Originals
        [Fact]
        public void ImportschluesselAusDemUmsatzsteuerschluessel()
        {
            int stschl = Convert.ToInt32(m.Prüfung.getScalar("SELECT StSchlVerkaufID FROM fibuparameter"));
            var original = new Steuerschlüssel(u, stschl);

            // Import key at rate 16 built from the sales key.
            var import = Steuerschlüssel.CreateImportSchlüssel(stschl, 16m);

            var geladen = new Steuerschlüssel(u, import.ID);
            // A separate row with its own ID, rate 16, and the original's number kept in
            // StSchlNrOriginal.
            Assert.NotEqual(stschl, geladen.ID);
            Assert.Equal((16m, original.StSchlNr), (geladen.Steuersatz, geladen.StSchlNrOriginal));
        }

        // die Kopie eines geladenen Steuerschlüssels behält sein Befreiungskonto, auch gespeichert
        [Fact]
        public void KopieEinesSteuerschluesselsBehaeltDasBefreiungskonto()
        {
            int befreiung = Konto("1591", "Befreiung Quellensteuer", KontoFunktion.KeineUmsatzbuchung);
            // Key 93 at 5 % with exemption account 1591.
            int id = m.Prüfung.InsertValues_ID("steuerschluessel", new Parameter("Nummer", 93), new Parameter("aBezeichnung", "Umsatzsteuer 5 %"), new Parameter("SKRNummer", 3),
                new Parameter("bAktiv", true), new Parameter("fpSteuersatz", 5m), new Parameter("eSchluesselart", SchlüsselArt.Mehrwertsteuer.ID), new Parameter("Befreiungskonto", befreiung));

            // The clone must carry the exemption account; after saving, the row read back is the
            // one with the original's ID.
            var kopie = Steuerschlüssel.Clone(new Steuerschlüssel(u, id));
            Assert.Equal(befreiung, kopie.Befreiungskonto?.ID);
            kopie.Save();
            Assert.Equal(befreiung, Convert.ToInt32(m.Prüfung.getScalar("SELECT Befreiungskonto FROM steuerschluessel WHERE SteuerschluesselID=?", new Parameter("id", id))));
        }

        // eine über ihre Bezeichnung wiedergefundene Zahlungsbedingung lässt sich bearbeiten
        [Fact]
        public void WiedergefundeneZahlungsbedingungLaesstSichBearbeiten()
        {
            var zb = new FiBuModul.Zahlungsbedingungen.Zahlungsbedingung(u) { Bezeichnung = "21 Tage netto", NettoTage = 21 };
            zb.Save();
            // The description is read back from the table, so the lookup uses exactly what was
            // stored.
            string bezeichnung = m.Prüfung.gettext("SELECT aBezeichnung FROM zahlungsbedingungen WHERE ZBedID=?", new Parameter("id", zb.ID));

            // Finding by description and net days must return the existing ID rather than create
            // another term.
            var gefunden = FiBuModul.Zahlungsbedingungen.Zahlungsbedingung.LadenOderErstellen(u, bezeichnung, "21", "", "", "", "");
            Assert.Equal(zb.ID, gefunden.ID);
            // Edit mode around the change; the reload confirms that 28 was stored.
            gefunden.QueryEditmode();
            gefunden.NettoTage = 28;
            gefunden.Save();
            gefunden.LeaveEditmode();
            Assert.Equal(28, new FiBuModul.Zahlungsbedingungen.Zahlungsbedingung(u, zb.ID).NettoTage);
        }

        // ein über Nummer und Kontenrahmen geladenes Sachkonto bringt seine Umsätze mit
        [Fact]
        public void SachkontoUeberNummerUndKontenrahmenMitUmsaetzen()
        {
            // Annual debit 250 and credit 40 stored directly; loading by number 4652 and chart 3
            // must bring both back together with the row's ID.
            int id = m.Prüfung.InsertValues_ID("sachkonto", new Parameter("Nummer", "4652"), new Parameter("SKRNummer", 3), new Parameter("Jahr", 2026),
                new Parameter("aBezeichnung", "Bewirtung"), new Parameter("fpUmsatzSollJahr", 250m), new Parameter("fpUmsatzHabenJahr", 40m));

            var konto = new SachKonto(4652, 3);
            Assert.True(konto.Kontoexistiert);
            Assert.Equal((id, 250m, 40m), (konto.ID, konto.UmsatzSollJahr, konto.UmsatzHabenJahr));
        }

        // Gewerbesteuer-Quellensteuer ohne Artikel mit dem Ort des Belegkopfs: es gilt der Schlüssel der Restriktion an diesem Ort
        [Fact]
        public void GewerbesteuerOhneArtikelNimmtDenSchluesselDerRestriktion()
        {
            PersonKonto kunde = Kunde(10146, "Cali Comercial S.A.");
            // A new place row named Cali; trade-tax key 92 at 0.7 % is tied to it.
            int ort = m.Prüfung.InsertValues_ID("ort", new Parameter("aOrt", "Cali"), new Parameter("LandID", 0), new Parameter("aPLZ", ""), new Parameter("aVorwahl", ""));
            int gwst = m.Prüfung.InsertValues_ID("steuerschluessel", new Parameter("Nummer", 92), new Parameter("aBezeichnung", "ICA Cali"), new Parameter("SKRNummer", 3),
                new Parameter("bAktiv", true), new Parameter("fpSteuersatz", 0.7m), new Parameter("eSchluesselart", SchlüsselArt.QuellensteuerGwSt.ID), new Parameter("OrtID", ort));
            // Restriction row written by SQL for the customer's regime and the client's regime,
            // naming key 92; finally removes it.
            int restriktion = m.Prüfung.InsertValues_ID("steuerrestriktionen", new Parameter("eSchluesselart", SchlüsselArt.QuellensteuerGwSt.ID),
                new Parameter("eSteuerregelungKunde", kunde.Steuerregelung.ID), new Parameter("eSteuerregelungLieferant", WindowsControlLibrary.Mandanten.Mandant.Current.Steuerregelung.ID),
                new Parameter("QStSchlID", gwst));
            try
            {
                // A sale with no article and the place name as the last argument; the key of the
                // matching restriction is expected.
                var schlüssel = FiBuModul.Steuerschlüssel.Quellensteuerschlüssel.QuellenSteuerschlüsselRestriktion.QuellensteuerschlüsselAusgabe(SchlüsselArt.QuellensteuerGwSt,
                    kunde, null, true, FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u), "", "", "Cali");
                Assert.Equal(gwst, schlüssel?.ID);
            }
            finally
            {
                m.Prüfung.nonquery("DELETE FROM steuerrestriktionen WHERE SteuerrestriktionenID=?", new Parameter("id", restriktion));
            }
        }

        // der Abschreibungsplan eines gespeicherten Anlageguts lädt seine Ab- und Zuschreibungen und Veränderungen mit
        // Zeilensperre (VersionHash); ein Zugang wird gespeichert, eine außerplanmäßige Abschreibung mindert den Buchwert ihres Jahres
        [Fact]
        public void AbschreibungsplanMitGespeicherterAbschreibungUndZugang()
        {
            int kategorie = m.Prüfung.InsertValues_ID("anlagenkategorien", new Parameter("KategorieNr", 9), new Parameter("aKategorieName", "Maschinen"));
            // An asset of 12000 over 4 years, bought at the start of the first year, in a new
            // category 9.
            var gut = new AnlagenBuchhaltung.AnlagenGüter.Anlagengut
            {
                Kategorie = new AnlagenBuchhaltung.Kategorien.AnlagenKategorie(u, kategorie), InventarNr = "9-0001", Bezeichnung = "Drehbank",
                NutzerTyp = AnlagenBuchhaltung.AnlagenGüter.NutzerTyp.Personal, Einkaufspreis = 12000m, Nutzungsdauer = 4, DateKaufdatum = new ZephirDate(new DateTime(2026, 1, 1))
            };
            gut.Save();
            // A component access of 12000, saved as a change of the asset.
            var zugang = new AnlagenBuchhaltung.AnlageTeile.AnlageTeil(gut)
            {
                AkVeränderung = AnlagenBuchhaltung.AnlageTeile.AkVeränderung.Bestandteil, Bezeichnung = "Grundgerät", Einkaufspreis = 12000m,
                DateKaufdatum = new ZephirDate(new DateTime(2026, 1, 1))
            };
            zugang.Save();
            var abschreibung = new AnlagenBuchhaltung.AbZuschreibungen.AbZuschreibung(gut)
            {
                AbZuschrArt = AnlagenBuchhaltung.AnlagenGüter.AbZuschreibungsArt.Außerplanmäßig, AbZuschrBetrag = 1000m, AbZuschrGrund = "Wasserschaden"
            };
            // An unscheduled write-down of 1000, dated at the end of the following year.
            abschreibung.dateAbZuschr = new ZephirDate(new DateTime(2027, 12, 31));
            abschreibung.Save();

            // Loaded by ID: exactly one write-down and one change must come with the asset.
            var geladen = new AnlagenBuchhaltung.AnlagenGüter.Anlagengut(gut.ID);
            Assert.Single(geladen.AbZuschreibungen);
            Assert.Single(geladen.Veränderungen);
            // In the yearly plan, the period of that following year must show the 1000 unscheduled
            // write-down.
            var jahre = new AnlagenBuchhaltung.Abschreibungsplan.AbschreibungsplanListe(geladen, AnlagenBuchhaltung.Abschreibungsplan.PeriodenTyp.Jährlich).AbschreibungsPerioden;
            var j2027 = System.Linq.Enumerable.Single(jahre, p => p.Jahr == 2027);
            Assert.Equal(1000m, j2027.AußerplanmäßgigeAbschreibungen);
        }
    }

    // Mahnwesen mit eigenem Mandanten: MahnVorschlag.DatumLtzBuch liest das Datum der letzten Geldkontobuchung
    // über DbConnection.gettext als Text der Anwenderkultur, den DBStringToDate (invariant) nicht lesen kann; in diesem Mandanten
    // gibt es keine Geldkontobuchung. Die Buchungshilfen sind die von BuchungTests.
    public class MahnwesenTests : IClassFixture<ReWeMandant>, IDisposable
    {
        /// <summary>
        /// Wraps BuchungTests as AuswertungTests does; login, logout, Kunde and Rechnung come from
        /// there.
        /// </summary>
        private readonly BuchungTests b;
        private readonly ReWeMandant m;
        private readonly User u;

        public MahnwesenTests(ReWeMandant f)
        {
            b = new BuchungTests(f);
            m = b.m;
            u = b.u;
        }

        public void Dispose() => b.Dispose();

        // ein gestundeter Posten, dessen neues Fälligkeitsdatum noch aussteht, bleibt nach dem Mahnlauf gestundet
        // und wird nicht gemahnt
        [Fact]
        public void GestundeterPostenBleibtNachDemMahnlaufGestundet()
        {
            // Each dunning test uses its own customer number and invoice, created through the
            // wrapped helpers.
            PersonKonto kunde = b.Kunde(10107, "Stundung KG");
            OffenePosten op = b.Rechnung(kunde, "R-107");
            // Marks the item as deferred with a new due date 30 days ahead.
            m.Prüfung.nonquery("UPDATE offene_posten SET bStunden=1, dateNeuFaellig=CURDATE() + INTERVAL 30 DAY WHERE OPID=?", new Parameter("id", op.ID));

            // Updates the dunning state of all customer items.
            ReWeModul.Mahnwesen.MahnVorschlag.UpdateOP(u, GeschäftspartnerTyp.Kunde);

            var geladen = new OffenePosten(u, op.ID);
            Assert.True(geladen.Stunden);
            Assert.False(geladen.Mahnen);
        }

        // ein seit der ersten Mahnung fälliger Posten wird zur nächsten Mahnung vorgeschlagen; der Mahnvorschlag des Kunden
        // trägt Firma, Betrag, Gebühr der zweiten Stufe und das Zahlungsziel
        [Fact]
        public void MahnvorschlagFuerDenUeberfaelligenPostenEinesKunden()
        {
            PersonKonto kunde = b.Kunde(10102, "Säumig KG");
            OffenePosten op = b.Rechnung(kunde, "R-102");
            // die erste Mahnung ging vor 30 Tagen hinaus
            m.Prüfung.nonquery("UPDATE offene_posten SET MahnStufe=1, dateLtzMahn=CURDATE() - INTERVAL 30 DAY WHERE OPID=?", new Parameter("id", op.ID));
            // die zweite Mahnstufe kostet 7,50 (Stufe 2 legt die Stufen 0 und 1 vor ihr mit an)
            var stufe2 = new FiBuModul.FiBuEinrichtung.MahnStufe(u, 2);
            // The item was set above to stage 1 with its last reminder 30 days back; stage 2 gets
            // a fee of 7.50, saved before the proposal run.
            stufe2.Gebühr = 7.5m;
            stufe2.Save();

            // That item must now be proposed for the next reminder.
            ReWeModul.Mahnwesen.MahnVorschlag.UpdateOP(u, GeschäftspartnerTyp.Kunde);
            Assert.True(new OffenePosten(u, op.ID).MahnVorschlag);

            var firma = global::WaWi.Geschäftspartner.Geschäftspartner.CreateGeschäftspartner(kunde.KundenID);
            // Aggregates count, highest stage, interest, remaining amount and currency over the
            // customer's proposed items; the proposal takes its figures from this query.
            string liste = "SELECT COUNT(*) AS Anzahl, MAX(MahnStufe) AS Stufe, SUM(fpZinsen) AS Zinsen, SUM(fpRestbetragSoll - fpRestbetragHaben) AS Restbetrag," +
                " MAX(WaehrungID) AS WaehrungID FROM offene_posten WHERE bMahnVorschlag=1 AND KundenID=" + firma.ID;
            // 14 days after the reminder date is the payment target, as the last assertion shows.
            var vorschlag = new ReWeModul.Mahnwesen.MahnVorschlag(u, firma, liste, 14);

            Assert.Equal(1, vorschlag.AnzahlOPs);
            // One item of 119, the fee of stage 2, and a proposal row in the table carrying the
            // firm name.
            Assert.Equal(119m, vorschlag.BetragOPs);
            Assert.Equal(7.5m, vorschlag.Gebühr);
            Assert.Equal(2, vorschlag.AktMahnStufe.MahnStufeNr);
            Assert.Equal("Säumig KG", m.Prüfung.gettext("SELECT aFirma FROM mahnvorschlag WHERE KundenID=?", new Parameter("k", firma.ID)));
            Assert.Equal(vorschlag.DatumAktMahn.Date.AddDays(14), vorschlag.DatumZahlungsziel.Date);
        }

        // jede Mahnung hebt den gemahnten Posten auf ihre Stufe: nach der Zahlungserinnerung (Stufe 0) führen zwei
        // Mahnläufe (Vorschlag und Mahnung, dazwischen vergehen 30 Tage) den Posten auf Stufe 1 und dann auf Stufe 2
        [Fact]
        public void ZweiMahnlaeufeHebenDenPostenAufStufeEinsUndZwei()
        {
            PersonKonto kunde = b.Kunde(10106, "Mahnlauf GmbH");
            OffenePosten op = b.Rechnung(kunde, "R-106");
            var firma = global::WaWi.Geschäftspartner.Geschäftspartner.CreateGeschäftspartner(kunde.KundenID);
            string liste = "SELECT COUNT(*) AS Anzahl, MAX(MahnStufe) AS Stufe, SUM(fpZinsen) AS Zinsen, SUM(fpRestbetragSoll - fpRestbetragHaben) AS Restbetrag," +
                " MAX(WaehrungID) AS WaehrungID FROM offene_posten WHERE bMahnVorschlag=1 AND KundenID=" + firma.ID;
            // One run: backdate the last reminder by 30 days, clear all proposals, rebuild them,
            // issue a reminder for the item, and read its stage back.
            int Mahnlauf()
            {
                m.Prüfung.nonquery("UPDATE offene_posten SET dateLtzMahn=CURDATE() - INTERVAL 30 DAY WHERE OPID=?", new Parameter("id", op.ID));
                ReWeModul.Mahnwesen.MahnVorschlag.DeleteAll(u.Datenbankverbindung);
                ReWeModul.Mahnwesen.MahnVorschlag.UpdateOP(u, GeschäftspartnerTyp.Kunde);
                var vorschlag = new ReWeModul.Mahnwesen.MahnVorschlag(u, firma, liste, 14);
                new ReWeModul.Mahnwesen.Mahnung(u, vorschlag, new System.Collections.Generic.List<int> { op.ID });
                return new OffenePosten(u, op.ID).MahnStufe;
            }

            // 0 after the invoice; each run raises the stage by one.
            Assert.Equal(0, op.MahnStufe);
            Assert.Equal(1, Mahnlauf());
            Assert.Equal(2, Mahnlauf());
        }

        // der im Vorschlag geänderte Mahntext wird mit der Mahnung gespeichert und mit ihr wieder geladen
        [Fact]
        public void GeladeneMahnungBehaeltIhrenMahntext()
        {
            PersonKonto kunde = b.Kunde(10109, "Mahntext OHG");
            OffenePosten op = b.Rechnung(kunde, "R-109");
            var firma = global::WaWi.Geschäftspartner.Geschäftspartner.CreateGeschäftspartner(kunde.KundenID);
            ReWeModul.Mahnwesen.MahnVorschlag.UpdateOP(u, GeschäftspartnerTyp.Kunde);
            // This query selects only this item by OPID, not by the proposal flag.
            var vorschlag = new ReWeModul.Mahnwesen.MahnVorschlag(u, firma, "SELECT COUNT(*) AS Anzahl, MAX(MahnStufe) AS Stufe, SUM(fpZinsen) AS Zinsen," +
                " SUM(fpRestbetragSoll - fpRestbetragHaben) AS Restbetrag, MAX(WaehrungID) AS WaehrungID FROM offene_posten WHERE OPID=" + op.ID, 14);
            // The text is changed on the proposal before the reminder is created from it.
            vorschlag.MahnText = "Bitte zahlen Sie bis Freitag.";
            var mahnung = new ReWeModul.Mahnwesen.Mahnung(u, vorschlag, new System.Collections.Generic.List<int> { op.ID });

            Assert.Equal("Bitte zahlen Sie bis Freitag.", new ReWeModul.Mahnwesen.Mahnung(u, mahnung.MahnungID).MahnText);
        }
    }
}
