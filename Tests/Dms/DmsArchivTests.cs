/*
 * Checks archiving of a printed document into the document store. A temporary PDF file is archived
 * for a receipt in the Belege folder and, in the second test, linked to a booking afterwards. Both
 * tests get a client from Einrichten and first create the folder structure inside
 * MitMandantenServer, blocking on the async call. Results are read back through GetDokumentInfo
 * and DokumenteLaden, filtered by table ID and record number.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Daten.Basis.Dms;
using Daten.Dokumentenverwaltung;
using Xunit;

namespace Tests.Dms
{
    public partial class DmsTests
    {
        [Fact]
        public void GedruckterBelegWirdArchiviert()
        {
            var client = Einrichten();
            // Task.Run with GetAwaiter().GetResult() waits for the async setup and rethrows its
            // exception unwrapped.
            MitMandantenServer(() => Task.Run(client.ErzeugeGgfDMSstruktur).GetAwaiter().GetResult());
            // A unique name per run; its file name is later expected as the remark.
            string datei = Path.Combine(Path.GetTempPath(), "R_4711_" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(datei, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 Rechnung 4711"));
            var doks = new System.Collections.ObjectModel.ObservableCollection<DokDokument>();

            // wie der Belegdruck: die Datei des verbuchten Belegs, zusätzlich im Ordner seiner Buchung
            client.ArchiviereNeueDokumente(null, false, true, DmsOrdnerEnum.Belege, null, new System.Collections.Generic.List<Tuple<int, string>> { Tuple.Create(0, datei) },
                null, null, WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung, 4711, "4711", doks, false,
                new System.Collections.Generic.Dictionary<DmsOrdnerEnum, System.Collections.Generic.List<int>> { [DmsOrdnerEnum.Standardbuchung] = new System.Collections.Generic.List<int> { 12 } });

            // Archiving consumes the source file, so it is gone afterwards.
            Assert.False(File.Exists(datei));
            var dok = Assert.Single(doks);
            var info = client.GetDokumentInfo(dok.DmsID, dok.KlassifizierungsdokumentID);
            // The stored classification puts the document in the Belege folder and keeps the
            // original file name as the remark.
            Assert.Equal(DmsOrdnerEnum.Belege.LadeDmsOrdnerDatenbank().EcoOrdnerID, info.KlassifizierungsWerte["folder"].ToString());
            Assert.Equal(Path.GetFileName(datei), info.KlassifizierungsWerte["bemerkung"].ToString());
            // Linked once to receipt 4711 and once, through the extra folder dictionary, to
            // booking 12.
            Assert.Single(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.DokumenteLaden($"WHERE dok.eTabellenname = {DmsOrdnerEnum.Belege.ID} AND dok.DatensatzID = 4711"));
            Assert.Single(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.DokumenteLaden($"WHERE dok.eTabellenname = {DmsOrdnerEnum.Standardbuchung.ID} AND dok.DatensatzID = 12"));
        }

        // die Dokumente eines Belegs, wie die Buchung sie mit sich verknüpft (IEcoDmsDokument), kommen mit Name, Art und Status zu ihr
        [Fact]
        public void DokumentDesBelegsWirdMitSeinenFeldernVerknuepft()
        {
            var client = Einrichten();
            MitMandantenServer(() => Task.Run(client.ErzeugeGgfDMSstruktur).GetAwaiter().GetResult());
            string datei = Path.Combine(Path.GetTempPath(), "R_4712_" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(datei, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 Rechnung 4712"));
            // Archived without a collection or extra links, so at first only the receipt link
            // exists.
            client.ArchiviereNeueDokumente(null, false, true, DmsOrdnerEnum.Belege, null, new System.Collections.Generic.List<Tuple<int, string>> { Tuple.Create(0, datei) },
                null, null, WindowsControlLibrary.Belege.BelegTyp.Eingangsrechnung, 4712, "4712", null, false, null);

            // The receipt's documents are linked to booking 13 in the Standardbuchung folder.
            client.VerknüpfeDoks(false, Daten.Basis.Dms.ecoDMS.EcoDmsDokument.DokumenteLaden($"WHERE dok.eTabellenname = {DmsOrdnerEnum.Belege.ID} AND dok.DatensatzID = 4712"),
                13, DmsOrdnerEnum.Standardbuchung, true);

            var dok = Assert.Single(Daten.Basis.Dms.ecoDMS.EcoDmsDokument.DokumenteLaden($"WHERE dok.eTabellenname = {DmsOrdnerEnum.Standardbuchung.ID} AND dok.DatensatzID = 13"));
            // The linked row carries the file name, type, kind and status.
            Assert.Equal((Path.GetFileName(datei), "pdf", "Dokument", "Zu bearbeiten"), (dok.Dateiname, dok.DateiTyp, dok.Dokumentart, dok.Dokumentstatus));
        }
    }
}
