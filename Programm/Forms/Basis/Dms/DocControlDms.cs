using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDMS;
using Daten.Dokumentenverwaltung;
using Logik.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace Forms.Basis.Dms
{
    /// <summary>
    /// Dokumentenliste eines DMS-Bereichs (ecoDMS), die an die Stelle des dateibasierten DokControl tritt, wenn ecoDMS
    /// eingestellt ist (DocControlDialog): zeigt die in ecodmsdokumente vermerkten Dokumente eines Datensatzes, archiviert
    /// neue Dateien in den Bereich und löscht Dokumente mit der Prüfung der Aufbewahrungsfrist.
    /// </summary>
    public class DocControlDms : UserControl
    {
        private readonly ListView lvDokumente;

        /// <summary>Der DMS-Bereich, dessen Dokumente die Liste zeigt.</summary>
        public DmsOrdner Ordner { get; private set; }

        /// <summary>Wie DokControl.Protected: die Liste zeigt nur, archiviert und löscht nichts.</summary>
        public bool Geschützt { get; private set; }

        /// <summary>Der Datensatz, dessen Dokumente geladen sind (0: der Bereich selbst, z. B. der Mandant).</summary>
        public int DatensatzID { get; private set; }

        /// <summary>Die geladenen Dokumente in der Reihenfolge der Liste.</summary>
        public ObservableCollection<DokDokument> Dokumente { get; } = new ObservableCollection<DokDokument>();

        public DocControlDms()
        {
            lvDokumente = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            lvDokumente.Columns.Add(Sprachtools.Translate("Dateiname"), 220);
            lvDokumente.Columns.Add(Sprachtools.Translate("Dokumentart"), 120);
            lvDokumente.Columns.Add(Sprachtools.Translate("Status"), 100);
            lvDokumente.Columns.Add(Sprachtools.Translate("Archiviert"), 110);
            lvDokumente.Columns.Add(Sprachtools.Translate("Beschreibung"), 200);
            Controls.Add(lvDokumente);
        }

        /// <summary>Die Liste der Dokumente (eine Zeile je Dokument, Tag = DokDokument).</summary>
        public ListView DokListView => lvDokumente;

        /// <summary>Das in der Liste ausgewählte Dokument oder null.</summary>
        public DokDokument AusgewähltesDokument
        {
            get
            {
                // über die Zeilen statt SelectedItems: so gilt die Auswahl auch, solange die Liste kein Fenster hat
                var ausgewählt = lvDokumente.Items.Cast<ListViewItem>().Where(i => i.Selected).ToList();
                return ausgewählt.Count == 1 ? ausgewählt[0].Tag as DokDokument : null;
            }
        }

        /// <summary>
        /// Setzt eine DMS-Dokumentenliste für den Bereich Ordner an die Stelle von Alt (gleiche Lage, Größe und
        /// Verankerung im selben Elternelement); Alt bleibt verborgen stehen.
        /// </summary>
        public static DocControlDms SwapDokumentControl(Control Alt, DmsOrdner Ordner, bool Geschützt)
        {
            var neu = new DocControlDms { Ordner = Ordner, Geschützt = Geschützt };
            neu.Name = Alt.Name + "Dms";
            neu.Dock = Alt.Dock;
            neu.Anchor = Alt.Anchor;
            neu.Location = Alt.Location;
            neu.Size = Alt.Size;
            neu.TabIndex = Alt.TabIndex;
            Control eltern = Alt.Parent;
            if (eltern != null)
            {
                int index = eltern.Controls.GetChildIndex(Alt);
                eltern.Controls.Add(neu);
                eltern.Controls.SetChildIndex(neu, index);
            }
            Alt.Visible = false;
            return neu;
        }

        /// <summary>Lädt die im Bereich für den Datensatz vermerkten Dokumente in die Liste.</summary>
        public void LadeDokumente(int DatensatzID)
        {
            this.DatensatzID = DatensatzID;
            Dokumente.Clear();
            lvDokumente.BeginUpdate();
            try
            {
                lvDokumente.Items.Clear();
                foreach (var ecodok in EcoDmsDokument.DokumenteLaden($"WHERE dok.eTabellenname = {Ordner.ID} AND dok.DatensatzID = {DatensatzID} ORDER BY dok.dateArchiviert, dok.DmsID"))
                {
                    var dok = new DokDokument(ecodok);
                    Dokumente.Add(dok);
                    lvDokumente.Items.Add(new ListViewItem(new[]
                    {
                        dok.Dateiname, dok.Dokumentart, dok.Dokumentstatus,
                        dok.DatumArchiv == DateTime.MinValue ? "" : dok.DatumArchiv.ToShortDateString(), dok.Beschreibung
                    }) { Tag = dok });
                }
            }
            finally
            {
                lvDokumente.EndUpdate();
            }
        }

        /// <summary>
        /// Löscht das Dokument in ecoDMS (Papierkorb) und seinen Vermerk; mit Meldunganzeigen wird ein Dokument, dessen
        /// Aufbewahrungsfrist noch läuft, mit einer Meldung abgelehnt. Liefert, ob gelöscht wurde.
        /// </summary>
        public bool LöscheDokument(DokDokument Dok, bool Meldunganzeigen)
        {
            if (Dok == null || Geschützt)
                return false;
            EcoDmsClient client = DmsManager.Instanz.GetClient<EcoDmsClient>();
            if (client == null)
                return false;
            bool gelöscht = Task.Run(() => client.LöscheDok(Dok, Meldunganzeigen)).GetAwaiter().GetResult();
            if (gelöscht)
                LadeDokumente(DatensatzID);
            return gelöscht;
        }

        /// <summary>
        /// Fragt nach Dateien und archiviert sie im Bereich für den geladenen Datensatz (hochladen, klassifizieren,
        /// vermerken); die Dateien bleiben liegen. Danach wird die Liste neu geladen.
        /// </summary>
        public void ArchiviereNeueDokumente()
        {
            if (Geschützt)
                return;
            EcoDmsClient client = DmsManager.Instanz.GetClient<EcoDmsClient>();
            if (client == null)
                return;
            string[] dateien;
            using (var dlg = new OpenFileDialog { Multiselect = true, Title = Sprachtools.Translate("Dokumente archivieren") })
            {
                if (dlg.ShowDialog(FindForm()) != DialogResult.OK)
                    return;
                dateien = dlg.FileNames;
            }
            if (dateien.Length == 0)
                return;
            var bereich = (DmsOrdnerEnum)EnumWrapper.GetByID(typeof(DmsOrdnerEnum), Ordner.ID);
            client.ArchiviereNeueDokumente(null, false, false, bereich, null, dateien.Select(d => Tuple.Create(0, d)).ToList(),
                null, null, BelegTyp.Unknown, DatensatzID, null, null, false, null);
            LadeDokumente(DatensatzID);
        }
    }
}
