/*
 * Round-trips a user report through XMLExport: the test inserts report 7 with two table joins and
 * a filter condition, exports it into an .xbr file and imports that text as a new report. It then
 * checks that the copy has new IDs and that its join and filter references point to the new rows.
 * The export opens a modal save dialog, so BestätigeDateiDialog starts a WinForms timer beforehand
 * that fills in and confirms that dialog from within its own message loop. The test uses the
 * fixture's logged-in database and a temporary folder that it deletes at the end.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DatabaseLibrary;
using Fenvito.Berichtsgenerator;
using FormularModul;
using Tests.Fenvito;
using Xunit;

namespace Tests.Update
{
    // Benutzerberichte (XMLExport): Export in eine XBR-Datei über den Speichern-Dialog, Import als neuer Bericht
    public class BerichtTests : IClassFixture<MandantFixture>
    {
        private readonly MandantFixture m;

        public BerichtTests(MandantFixture m) => this.m = m;

        // bestätigt den offenen Datei-Dialog mit dem Pfad, wie ein Anwender, der ihn eintippt und "Speichern" drückt
        static void BestätigeDateiDialog(XMLExport Export, string Pfad)
        {
            // A Windows Forms timer ticks on the UI thread, including inside the modal loop of the
            // dialog, every 300 ms until the dialog exists.
            var t = new Timer { Interval = 300 };
            t.Tick += (s, e) =>
            {
                // Reads the non-public field by reflection. While ExportBericht has not yet
                // created the dialog it is null, and the tick waits for the next round.
                var dlg = (FileDialog)typeof(XMLExport).GetField("speicherDateiDlg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Export);
                if (dlg == null) return;
                // Stopped before the dialog is touched, so the path is entered and the button
                // clicked only once.
                t.Stop();
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).Text = Pfad;
                ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).PerformClick();
            };
            // Has to be started before ExportBericht, because that call does not return until the
            // dialog closes.
            t.Start();
        }

        [Fact]
        public void BerichtAlsXbrExportierenUndAlsNeuenBerichtImportieren()
        {
            m.Anmelden();
            var db = DbConnection.Current;
            // Form number built from module, mask, submask and variant 5. The checks at the end
            // extract the module and variant parts again.
            int formID = FormularModul.Tools.EncodeID(ModulNummer.AuswertungsModul, Formularmasken.Maske.m1, Formularmasken.SubMaske.s0, 5);
            // Tabellen und Felder aus dem Katalog des Berichtsgenerators (024_Berichtsgenerator.sql)
            int Id(string sql) => Convert.ToInt32(db.getScalar(sql));
            // IDs are looked up by table and field name, so the test does not depend on the
            // catalog's numbering.
            int artikel = Id("SELECT TabelleID FROM tabelle WHERE aTabellenName='varianten'"), anschrift = Id("SELECT TabelleID FROM tabelle WHERE aTabellenName='anschrift'");
            int anschriftID = Id($"SELECT DatenbankfeldID FROM datenbankfelder WHERE TabelleID={anschrift} AND aFeld='AnschriftID'");
            int bezeichnung = Id($"SELECT DatenbankfeldID FROM datenbankfelder WHERE TabelleID={artikel} AND aFeld='aBez'");
            db.nonquery("INSERT INTO benutzerreport (BenutzerReportID, aBezeichnung, aBemerkungen, FormularID, ModulID) VALUES (7, 'Artikel/Lieferant', 'nur Schrauben', ?, 10)", new Parameter("f", formID));
            // Join 2 refers to join 1 through JoinTableID and to the field AnschriftID through
            // JoinColumnID. These are the references the import has to renumber.
            db.nonquery($"INSERT INTO tablejoin (TableJoinID, BenutzerReportID, TabelleID, aAlias, eJoinType, JoinTableID, JoinColumnID) VALUES (1, 7, {artikel}, 'a', 0, NULL, NULL), (2, 7, {anschrift}, 'l', 1, 1, {anschriftID})");
            // TableID 1 is the ID of join 1, not a catalog table ID; the final query matches it
            // against the new first join.
            db.nonquery($"INSERT INTO filtercondition (BenutzerReportID, TableID, FieldID, eConditionType, aWert1, aAnzeigeWert1, aWert2, aAnzeigeWert2) VALUES (7, 1, {bezeichnung}, 3, 'Schraube%', 'Schraube', '', '')");
            // Path without an extension inside a fresh temporary folder. The file is then read
            // back with .xbr appended.
            string pfad = Path.Combine(Path.GetTempPath(), "upd_" + Guid.NewGuid().ToString("N"), "Artikel");
            Directory.CreateDirectory(Path.GetDirectoryName(pfad));
            try
            {
                // ein Fenstertest davor kann Application.Exit ausgelöst haben (Ausnahme ohne ThreadException-Handler): dessen noch
                // anstehendes WM_QUIT beendete sonst den Speichern-Dialog sofort mit Abbrechen
                Application.DoEvents();
                var export = new XMLExport();
                BestätigeDateiDialog(export, pfad);
                // Blocks in the save dialog until the timer confirms it, and 1 is expected as the
                // result.
                Assert.Equal(1, export.ExportBericht(db, 7));
                string xbr = File.ReadAllText(pfad + ".xbr");

                Assert.Equal(1, new XMLExport().ImportBericht(db, xbr));

                // Selecting the row whose ID is not 7 assumes that the imported copy is the only
                // other report.
                var neu = db.getSingleRow_Raw("SELECT BenutzerReportID, aBezeichnung, FormularID, ModulID FROM benutzerreport WHERE BenutzerReportID<>7");
                int id = Convert.ToInt32(neu[0]);
                Assert.Equal("Artikel/Lieferant", neu[1]);
                // die Formularnummer kommt unverändert an: Modul 10, Variante 5 nach den Masken von FormularTools
                Assert.Equal(10, (Convert.ToInt32(neu[2]) & FormularTools.ModulBits) >> 24);
                Assert.Equal(5, Convert.ToInt32(neu[2]) & FormularTools.VarianteBits);
                // der zweite Join zeigt auf den neuen ersten Join und auf das Feld AnschriftID
                int ersterJoin = Convert.ToInt32(db.getScalar("SELECT TableJoinID FROM tablejoin WHERE BenutzerReportID=? AND aAlias='a'", new Parameter("r", id)));
                var zweiter = db.getSingleRow_Raw("SELECT TabelleID, JoinTableID, JoinColumnID FROM tablejoin WHERE BenutzerReportID=? AND aAlias='l'", new Parameter("r", id));
                Assert.Equal(new[] { anschrift, ersterJoin, anschriftID }, new[] { Convert.ToInt32(zweiter[0]), Convert.ToInt32(zweiter[1]), Convert.ToInt32(zweiter[2]) });
                Assert.Equal("Schraube%", db.gettext("SELECT aWert1 FROM filtercondition WHERE BenutzerReportID=? AND TableID=? AND FieldID=?", new Parameter("r", id), new Parameter("t", ersterJoin), new Parameter("f", bezeichnung)));
            }
            finally
            {
                // Removes the temporary folder together with the exported .xbr file.
                Directory.Delete(Path.GetDirectoryName(pfad), true);
            }
        }
    }
}
