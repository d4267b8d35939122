/*
 * Tests the DMS document list that takes the place of a form's document control for the tenant
 * folder. The test builds the folder structure and archives a file into the Mandanten folder. It
 * then swaps a placeholder label in a panel for DocControlDms, and loads, selects and deletes the
 * document. Finally it checks the server, the list view and the control's document collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Daten.Basis.Dms;
using Forms.Basis.Dms;
using Xunit;

namespace Tests.Dms
{
    public partial class DmsTests
    {
        // Der Dokumentdialog des Mandanten mit ecoDMS: seine DMS-Liste (statt DokControl) zeigt ein archiviertes Dokument und löscht es.
        [Fact]
        public void DokumentlisteDesMandantenZeigtUndLöschtEinDmsDokument()
        {
            var client = Einrichten();
            MitMandantenServer(() => Task.Run(client.ErzeugeGgfDMSstruktur).GetAwaiter().GetResult());
            string datei = Path.Combine(Path.GetTempPath(), "Satzung_" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(datei, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 Satzung"));
            // The file is passed as a (0, path) tuple; the other arguments stay empty, false or
            // BelegTyp.Unknown.
            client.ArchiviereNeueDokumente(null, false, true, DmsOrdnerEnum.Mandanten, null, new System.Collections.Generic.List<Tuple<int, string>> { Tuple.Create(0, datei) },
                null, null, WindowsControlLibrary.Belege.BelegTyp.Unknown, 0, null, null, false, null);

            using (var panel = new System.Windows.Forms.Panel())
            {
                var alt = new System.Windows.Forms.Label { Dock = System.Windows.Forms.DockStyle.Fill };
                panel.Controls.Add(alt);
                // The new control takes the label's place in the same parent and the label is
                // hidden, as the next two asserts check.
                var dms = DocControlDms.SwapDokumentControl(alt, DmsOrdner.Mandanten, false);
                Assert.Same(panel, dms.Parent);
                Assert.False(alt.Visible);

                dms.LadeDokumente(0);
                // Each list row carries its DokDokument in Tag and is found by the file name shown
                // as its text.
                var zeile = dms.DokListView.Items.Cast<System.Windows.Forms.ListViewItem>().Single(i => i.Text == Path.GetFileName(datei));
                var dok = (Daten.Dokumentenverwaltung.DokDokument)zeile.Tag;
                Assert.Equal(dok.DmsID, client.GetDokumentInfo(dok.DmsID, dok.KlassifizierungsdokumentID).ID);

                zeile.Selected = true;
                Assert.Same(dok, dms.AusgewähltesDokument);
                // Selecting the row makes it the selected document, and deleting it must return
                // true.
                Assert.True(dms.LöscheDokument(dms.AusgewähltesDokument, true));

                // im Papierkorb des Servers, nicht mehr vermerkt und nicht mehr in der Liste
                Assert.Throws<Exception>(() => client.GetDokumentInfo(dok.DmsID, 0));
                Assert.DoesNotContain(dms.DokListView.Items.Cast<System.Windows.Forms.ListViewItem>(), i => i.Text == Path.GetFileName(datei));
                Assert.DoesNotContain(dms.Dokumente, d => d.DmsID == dok.DmsID);
            }
        }
    }
}
