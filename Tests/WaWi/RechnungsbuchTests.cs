/*
 * Takes an outgoing invoice from raw database rows through period processing and into financial
 * accounting. The private booking helpers of BuchungTests are reused by reflection. The accounts
 * and the tax key come from those helpers; the order, the invoice and their positions are written
 * directly with InsertValues. WaWiVerbuchung then runs for a one-month period, and BelegBuchung
 * books the single document. Balances are measured as differences from the values read before
 * booking, so earlier bookings on the same ReWeMandant do not change the outcome.
 */
using System;
using System.Reflection;
using DatabaseLibrary;
using FiBuModul.Base;
using FiBuModul.Sachkonto;
using ReWeModul.Buchung.Data;
using Tests.ReWe;
using WaWi.Rechnungsbücher;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using Xunit;

namespace Tests.WaWi
{
    // Rechnungsbücher mit eigenem Mandanten der Buchhaltung; die Buchungshilfen sind die von BuchungTests
    public class RechnungsbuchTests : IClassFixture<ReWeMandant>, IDisposable
    {
        /// <summary>
        /// Each test object creates its own BuchungTests, whose fixture access, login and cleanup
        /// are reused; that is why Dispose hands off to it.
        /// </summary>
        private readonly BuchungTests b;
        private readonly ReWeMandant m;
        private readonly User u;

        public RechnungsbuchTests(ReWeMandant f)
        {
            b = new BuchungTests(f);
            m = b.m;
            u = b.u;
        }

        public void Dispose() => b.Dispose();

        /// <summary>
        /// Calls a private instance method of BuchungTests by name. Reflection writes out and ref
        /// results back into the same argument array, which is why callers keep a reference to it.
        /// </summary>
        private object Hilfe(string Name, object[] Argumente) =>
            typeof(BuchungTests).GetMethod(Name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(b, Argumente);

        // die offene Rechnung (100 netto, 19 %) der Periode Januar 2026 wird über das Rechnungsbuch abgeschlossen und in
        // die FiBu gebucht: Erlöse 100, Umsatzsteuer 19, ein offener Posten über 119; danach gilt sie als abgeschlossen und verbucht
        [Fact]
        public void RechnungDerPeriodeWirdAbgeschlossenUndVerbucht()
        {
            // Document management is switched off, and both VerweisManager instances are assigned
            // only when empty (??=), so an instance already set elsewhere is kept.
            Logik.Basis.Dms.DmsManager.Instanz.DmsKonfig.IstDMSAktiviert = false;
            Daten.Wawi.VerweisManager.Instanz ??= new Forms.Wawi.VerweisManager();
            Daten.Basis.Dms.VerweisManager.Instanz ??= new Forms.Basis.Dms.VerweisManager();
            WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.Neuladen();
            // Besides returning a template booking, Barverkauf fills a[1] and a[2] with the
            // revenue and VAT account IDs. The template's tax key and session are used further
            // down.
            object[] a = { 0, 0, 0 };
            var vorlage = (Standardbuchung)Hilfe("Barverkauf", a);
            int erlöse = (int)a[1], ust = (int)a[2];
            Func<int, decimal> saldo = k => (decimal)Hilfe("Saldo", new object[] { k });
            // Balances are taken before booking so the assertions compare differences. For
            // example, −300 before and −400 after gives −100 on the revenue account.
            decimal erlöseVorher = saldo(erlöse), ustVorher = saldo(ust);
            PersonKonto kunde = b.Kunde(11101, "Rechnungsbuch AG");
            int stschl = vorlage.AktStSchl.ID;
            int skonto = (int)Hilfe("Konto", new object[] { "8736", "Gewährte Skonti 19 %", KontoFunktion.Mehrwertst, stschl });
            // The tax key is tied to the revenue account and the new discount account, so that
            // posting the invoice finds both accounts through the key.
            m.Prüfung.nonquery("UPDATE steuerschluessel SET Erloeskonto=?, SkontoKonto=? WHERE SteuerschluesselID=?", new Parameter("k", erlöse), new Parameter("s", skonto),
                new Parameter("id", stschl));
            object währung = m.Prüfung.getScalar("SELECT WaehrungID FROM mandant");
            // Both document headers share net 100, tax 19, the tax key, the currency and the
            // customer's payment terms; only type, number and date differ.
            Func<BelegTyp, int, DateTime, int> kopf = (typ, nummer, datum) => m.Prüfung.InsertValues_ID("einkaufbeleg", new Parameter("BelegTyp", (int)typ),
                new Parameter("BelegNummer", nummer), new Parameter("BearbeiterID", u.ID), new Parameter("GeschaeftspartnerID", kunde.KundenID), new Parameter("Kundennummer", 11101),
                new Parameter("dateAusgang", datum), new Parameter("eBruttoNetto", BruttoNetto.Netto.ID), new Parameter("fpGesamtwert", 100m), new Parameter("fpSteuerBetrag", 19m),
                new Parameter("StSchlID1", stschl), new Parameter("fpStSchlWert1", 100m), new Parameter("fpStSchlSteuerBetrag1", 19m), new Parameter("fpKurs", 1m),
                new Parameter("waehrungID", währung), new Parameter("ZahlungsBedID", kunde.Zahlungsbedingung.ID));
            int beleg = kopf(BelegTyp.Ausgangsrechnung, 4712, new DateTime(2026, 1, 20)), auftrag = kopf(BelegTyp.Auftrag, 816, new DateTime(2026, 1, 10));
            // A delivery-address row is linked to the order and to the customer's stored address;
            // the order position below refers to it.
            int lieferanschrift = m.Prüfung.InsertValues_ID("bestellunglieferanschriften", new Parameter("BelegID", auftrag), new Parameter("KundenID", kunde.KundenID),
                new Parameter("AnschriftID", m.Prüfung.getScalar("SELECT AnschriftID FROM kunden WHERE KundenID=?", new Parameter("k", kunde.KundenID))), new Parameter("aBez", "Rechnungsbuch AG"));
            int ekf = m.Prüfung.InsertValues_ID("einkauffaktor", new Parameter("fpEKMenge", 1m), new Parameter("fpFaktorEkZuVk", 1m), new Parameter("EkEinheitID", 19));
            int bap = m.Prüfung.InsertValues_ID("bestellungartikelpositionen", new Parameter("BestellungID", auftrag), new Parameter("fpMenge", 1m), new Parameter("EKFaktorID", ekf),
                new Parameter("fpGesamtPreis", 100m), new Parameter("fpEinzelPreis", 100m), new Parameter("fpRohertrag", 100m), new Parameter("bSkonto", true),
                new Parameter("SteuerschluesselID", stschl), new Parameter("KostenkontoID", erlöse), new Parameter("fpEinzelGewichtWE", 19), new Parameter("LieferanschriftID", lieferanschrift));
            // The invoice position links to the order position bap and carries, as its collective
            // account, the receivables account from the FiBu parameters.
            m.Prüfung.InsertValues("einkaufartikelpositionen", new Parameter("BelegID", beleg), new Parameter("BestellungArtikelPositionenID", bap),
                new Parameter("fpMenge", 1m), new Parameter("fpGesamtpreis", 100m), new Parameter("fpEinzelpreis", 100m), new Parameter("fpRohertrag", 100m), new Parameter("KostenkontoID", erlöse),
                new Parameter("SteuerschluesselID", stschl), new Parameter("SammelkontoVK", FiBuModul.FiBuEinrichtung.FiBuParameter.GetFibuParameter(u).Forderungenkonto.ID));

            // The period covers exactly January, which contains the invoice date; the saved period
            // is then reloaded by its ID for the run.
            var periode = new WaWiAuswertungsPeriode(u) { MonatAnfang = 1, JahrAnfang = 2026, MonatEnde = 1, JahrEnde = 2026 };
            periode.Save();
            var verbuchung = new WaWiVerbuchung(u, new WaWiAuswertungsPeriode(u, periode.ID), new WindowsControlLibrary.Base.Helper.Token());
            // der Fortschritt ohne Fenster, wie im Dienst
            var vm = Daten.VerweisManager.Instanz;
            // A log-based VerweisManager replaces the current one during AlleVerbuchen. The
            // finally restores the previous instance even if the run throws.
            Daten.VerweisManager.Instanz = new Logik.LogVerweisManager(Tools.ZephirPaket.Services, true);
            try
            {
                verbuchung.AlleVerbuchen(VerbuchungsTyp.REAusgang);
            }
            finally
            {
                Daten.VerweisManager.Instanz = vm;
            }
            Assert.True(verbuchung.AlleVerbucht(VerbuchungsTyp.REAusgang));

            // BelegBuchung reuses the template's session, so its entries belong to the same
            // booking session as the helpers' accounts.
            var buchung = new BelegVerbuchen.BelegBuchung(u, null) { AktSitzung = vorlage.AktSitzung };
            var rechnung = global::WaWi.Belege.Base.BelegController.BelegLaden(beleg);
            Assert.True(rechnung.Abgeschlossen);
            buchung.VerbuchenEinzelbeleg(rechnung, new WindowsControlLibrary.Base.Helper.Token());

            // Revenue and VAT balances each drop by the posted amount, 100 and 19, and the open
            // item's remainder is −(100 + 19) = −119.
            Assert.Equal(-100m, saldo(erlöse) - erlöseVorher);
            Assert.Equal(-19m, saldo(ust) - ustVorher);
            Assert.Equal(-119m, buchung.AktOffenerPosten.Restbetrag);
            // bVerbucht is read straight from einkaufbeleg, which confirms that the flag reached
            // the database and was not only set on the loaded object.
            Assert.True(Convert.ToBoolean(m.Prüfung.getScalar("SELECT bVerbucht FROM einkaufbeleg WHERE BelegID=?", new Parameter("id", beleg))));
        }
    }
}
