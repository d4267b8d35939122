/*
 * Tests the Formular record class against the formulare table, and the form search panel over
 * stored titles. Formular reads and writes through the global DbConnection.Current. For that
 * reason, the first test swaps the fixture's connection in as the main connection and restores the
 * previous one in finally. If it did not restore it, later tests would keep using the fixture
 * connection. The search test logs in instead and inserts its forms directly.
 */
using System;
using System.Linq;
using DatabaseLibrary;
using FormularModul;
using Tests.Datenbank;
using Xunit;

namespace Tests.Druck
{
    // Formulare und Druck (019/022): Vorlagen in der Tabelle formulare
    public class DruckTests : IClassFixture<DatenbankFixture>
    {
        private readonly DatenbankFixture db;

        public DruckTests(DatenbankFixture f) => db = f;

        [Fact]
        public void FormularWirdNeuAngelegtUndDanachGeändert()
        {
            // ReplaceMainConnection returns the connection it replaced, which is kept for the
            // finally block.
            var alt = DbConnection.Current.ReplaceMainConnection(db.Db.Datenbankverbindung);
            try
            {
                // No row with this ID exists yet, so the object starts as new and the first save
                // inserts it.
                var neu = new Formular(4711);
                Assert.True(neu.IstNeu);
                neu.Dateiname = "Rechnung.rpt";
                neu.Daten = new byte[] { 0x42, 0x5A, 0x68 };
                neu.Änderungsdatum = new DateTime(2026, 1, 2, 3, 4, 0);
                neu.Version = 1;
                neu.SpeichereDatensatz();

                // A fresh instance reads the saved row back, so IstNeu is false.
                var geladen = new Formular(4711);
                Assert.False(geladen.IstNeu);
                Assert.Equal("Rechnung.rpt", geladen.Dateiname);
                Assert.Equal(new byte[] { 0x42, 0x5A, 0x68 }, geladen.Daten);
                // The date comes back through the Datum property of the loaded value.
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 0), geladen.Änderungsdatum.Datum);
                geladen.Version++;
                // Saving a loaded record updates its row; the count of 1 below shows that no
                // second row was inserted.
                geladen.SpeichereDatensatz();

                Assert.Equal(2, new Formular(4711).Version);
                Assert.Equal(1L, Convert.ToInt64(db.Db.getScalar("SELECT COUNT(*) FROM formulare WHERE FormularID = 4711")));
            }
            finally
            {
                DbConnection.Current.ReplaceMainConnection(alt);
            }
        }

        // Formularsuche (FormularSuchPanel, in der Formularauswahl): Treffer über den Titel in der Sprache des Benutzers,
        // jedes Wort muss passen; die Zeile trägt die FormularID
        [Fact]
        public void FormularsucheFindetFormulareNachIhremTitel()
        {
            // The returned user's IsoCode selects the language in which titles are stored and
            // searched.
            var user = Anmeldung.Anmelden(db);
            // Formular-IDs: Modul 1 (System), Varianten 1 und 2
            string Titel(string t) => new DatabaseLibrary.JSON.ZJson(t, user.IsoCode).JSON;
            // (1 << 24) + 1 = 16777217: the module number sits above bit 24 and the variant number
            // in the low bits.
            db.Db.InsertValues("formulare", new Parameter("FormularID", (1 << 24) + 1), new Parameter("aName", Titel("Rechnung Inland")),
                new Parameter("Timestamp", new DateTime(2026, 12, 1)), new Parameter("Version", 1));
            db.Db.InsertValues("formulare", new Parameter("FormularID", (1 << 24) + 2), new Parameter("aName", Titel("Rechnung Ausland")),
                new Parameter("Timestamp", new DateTime(2026, 12, 1)), new Parameter("Version", 1));
            using (var panel = new FormularSuchPanel())
            {
                panel.Init(user);
                // The search words are lowercase and partial: "rechnung" matches both titles but
                // "ausl" only the second, so exactly one hit remains.
                panel.Controls.Find("tbSuchText", true)[0].Text = "rechnung ausl";
                panel.SucheBeginnen();
                var treffer = Assert.Single(panel.AktivesListView.Items.Cast<System.Windows.Forms.ListViewItem>());
                Assert.Equal("Rechnung Ausland", treffer.Text);
                // The row's Tag holds the FormularID, 16777218.
                Assert.Equal((1 << 24) + 2, treffer.Tag);
            }
        }
    }
}
