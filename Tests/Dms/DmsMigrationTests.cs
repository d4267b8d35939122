/*
 * Tests the migration of local customer document paths into the DMS. It writes a real file and two
 * rows in kundendokumente, one of them pointing at a path that does not exist, then runs
 * EcoDmsMigrator through MitMandantenServer. It checks that exactly one document was transferred
 * and that the missing file raised an exception naming it. It also checks where the transferred
 * document landed, locally and on the server.
 */
using System;
using System.IO;
using System.Linq;
using Daten.Basis.Dms;
using Logik.Basis.Dms;
using Logik.Basis.Dms.Migration;
using Xunit;

namespace Tests.Dms
{
    public partial class DmsTests
    {
        // Migration der lokalen Dokumentenverwaltung (Mandanteneinrichtung, "Migration"): eine Kundendatei im Unterordner
        // "Verträge" kommt mit Beschreibung und Ordner ins DMS, in den Bereichen Kunde und Lieferanten (gemeinsame Tabelle);
        // ihr lokaler Verweis wird gelöscht, der einer fehlenden Datei bleibt und wird gemeldet.
        [Fact]
        public void LokaleDokumenteWerdenMitIhremUnterordnerÜbertragen()
        {
            var client = Einrichten();
            // The path ends in customer number 4711 and the subfolder, matching the
            // aZielVerzeichnis of the first row, so the migrator can take the subfolder name from
            // it; the GUID level keeps parallel runs apart.
            string ordner = Path.Combine(Path.GetTempPath(), "dms_" + Guid.NewGuid().ToString("N"), "4711", "Verträge");
            Directory.CreateDirectory(ordner);
            string datei = Path.Combine(ordner, "Rahmenvertrag.pdf");
            File.WriteAllBytes(datei, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 Rahmenvertrag"));
            // Emptying the table first means the later unfiltered getScalar on aPfad can only see
            // the row that is meant to stay behind.
            db.Db.nonquery("DELETE FROM kundendokumente");
            db.Db.nonquery("INSERT INTO kundendokumente (dokumentenid, aZielVerzeichnis, aPfad, aDateiName, aBeschreibung) VALUES " +
                "(4711, '4711/Verträge', @Pfad, 'Rahmenvertrag.pdf', 'Rahmenvertrag 2026'), (4711, '4711', '/gibt/es/nicht.pdf', 'nicht.pdf', NULL)",
                new DatabaseLibrary.Parameter("Pfad", datei));
            try
            {
                var migrator = new EcoDmsMigrator(client, DatabaseLibrary.DbConnection.Current, true);
                Exception fehler = null;
                // Record.Exception catches the error for the missing file instead of failing the
                // test, so the counts and rows below are still checked.
                MitMandantenServer(() => fehler = Record.Exception(() => migrator.MigriereDokumentenpfade(null)));

                Assert.Contains("nicht.pdf", fehler?.Message);
                Assert.Equal(1, migrator.Übertragen);
                // Only the row of the missing file remains, so the unfiltered query returns its
                // path.
                Assert.Equal("/gibt/es/nicht.pdf", db.Db.getScalar("SELECT aPfad FROM kundendokumente"));
                var kunde = (Daten.Basis.Dms.ecoDMS.EcoDmsDokument)Assert.Single(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.DokumenteLaden(
                    $"WHERE dok.eTabellenname = {DmsOrdnerEnum.Kunde.ID} AND dok.DatensatzID = 4711"));
                Assert.Single(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.DokumenteLaden($"WHERE dok.eTabellenname = {DmsOrdnerEnum.Lieferanten.ID} AND dok.DatensatzID = 4711"));
                Assert.Equal("Verträge", db.Db.getScalar($"SELECT aBezeichnung FROM ecodmsordner WHERE ID = {kunde.UnterordnerID} AND DatensatzID = 4711"));
                var info = client.GetDokumentInfo(kunde.DmsID, kunde.KlassifizierungsdokumentID);
                Assert.Equal("Rahmenvertrag 2026", info.KlassifizierungsWerte["bemerkung"].ToString());
            }
            finally
            {
                // Two GetDirectoryName calls climb from ".../4711/Verträge" to the GUID folder,
                // and the recursive delete removes the whole tree with the file.
                Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(ordner)), true);
            }
        }
    }
}
