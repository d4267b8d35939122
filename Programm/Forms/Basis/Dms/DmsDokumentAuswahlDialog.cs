/*
 * Shows a list of ecoDMS documents and lets the user pick one or more, previewing and opening them
 * on demand. The constructor stores the passed-in lookups, fetches the classification attribute
 * details once and finds three custom attributes by name. It then registers one value extractor
 * per column and hands the documents to the virtual list view. Selecting a row fetches a preview
 * image into the side panel and caches it on the document. Double-clicking opens the document
 * through the loader, and callers read AusgewählteDokumente once the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Logik.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;
using Daten.Basis.Dms.ecoDMS;
using Daten;
using WindowsControlLibrary.BaseControls.ListViewControl;
using VerweisManager = Daten.VerweisManager;
using Daten.Basis.Dms.ecoDms.DTOs;

namespace Forms.Basis.Dms
{
    public partial class DmsDokumentAuswahlDialog : WindowsControlLibrary.Base.ZephirDialog
    {
        /// <summary>
        /// Used for preview requests and shared with dokLoader.
        /// </summary>
        private readonly EcoDmsClient dmsClient;
        /// <summary>
        /// Maps the numeric status value stored in a document's "status" classification to its
        /// status object.
        /// </summary>
        private readonly IReadOnlyDictionary<int, EcoDmsDocumentStatus> status;
        /// <summary>
        /// Maps the numeric "docart" classification value to the document type shown in the
        /// Dokumentart column.
        /// </summary>
        private readonly IReadOnlyDictionary<int, EcoDmsDocumentType> dokumenttypen;
        private readonly IEnumerable<EcoDmsDocument> doks;
        /// <summary>
        /// Holds every classification attribute detail; the three fields below are picked from it
        /// by name.
        /// </summary>
        private EcoDmsClassificationDetails[] klassifizierungattribute;
        private EcoDmsClassificationDetails klassifizierungsDetailsGültigAb;
        private EcoDmsClassificationDetails klassifizierungsDetailsGültigBis;
        private EcoDmsClassificationDetails klassifizierungsDetailsHauptbelegnummer;
        private DmsDokumentLoader dokLoader;
        /// <summary>
        /// When true, the Hauptbelegnummer column is filled; otherwise it is hidden.
        /// </summary>
        private bool belegaufruf;
        /// <summary>
        /// Re-entry flag so a second double-click while a document is still opening is ignored.
        /// </summary>
        private bool handlingDoubleClick;

        /// <summary>
        /// WindowsForms-Dialog zur Auswahl von einem oder mehrerer Dokumente.
        /// Kann z.B. im Rechnungseingang im Anschluss an eine Suche im ecoDMS eingesetzt werden.
        /// </summary>
        /// <param name="Belegaufruf">Gibt an, dass der Aufruf im Zusammenhang mit einer Belegsclasse steht.
        /// Im dem Fall wird eine Spalte mit der ausgelesene Hauptbelegnummer mit angezeigt. Der Default-Wert ist true.</param>
        public DmsDokumentAuswahlDialog(EcoDmsClient DMSClient,
            IReadOnlyDictionary<int, EcoDmsDocumentStatus> Status,
            IReadOnlyDictionary<int, EcoDmsDocumentType> Dokumenttypen,
            IEnumerable<EcoDmsDocument> Doks,
            bool Belegaufruf = true)
        {
            // Must run first so the column headers exist before the column setup below uses them.
            this.InitializeComponent();

            // Without a current user, the dialog keeps only its designer layout, with no client,
            // columns or data.
            if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
                return;

            belegaufruf = Belegaufruf;
            doks = Doks;

            status = Status;
            dmsClient = DMSClient;
            dokLoader = new DmsDokumentLoader(dmsClient, this);
            // Blocks the constructor until the attribute details arrive, because the ID lookups
            // below need them.
            klassifizierungattribute = dmsClient.GetDetailierteKlassifizierteAttributeAsync().Result;
            klassifizierungsDetailsGültigAb = klassifizierungattribute.SingleOrDefault(k => k.Name == "ZA-GültigAb");
            klassifizierungsDetailsGültigBis = klassifizierungattribute.SingleOrDefault(k => k.Name == "ZA-GültigBis");
            klassifizierungsDetailsHauptbelegnummer = klassifizierungattribute.SingleOrDefault(k => k.Name == "ZA-Hauptbeleg");
            dokumenttypen = Dokumenttypen;

            // Each extractor is called per document to produce the cell value; the ColumnType
            // tells the list how to sort and format it.
            lvDokumente.InitSpalte(chID, ColumnType.Int, (EcoDmsDocument dok) => dok.DokumentInfo.ID);
            lvDokumente.InitSpalte(chDateiname, ColumnType.String, (EcoDmsDocument dok) => dok.Dateiname);


            // The stored value is parsed as an int and looked up; for example "5" mapping to
            // "ZA-Rechnung" shows "Rechnung", and a non-numeric value shows an empty cell.
            lvDokumente.InitSpalte(chDokumentart, ColumnType.String,
                (EcoDmsDocument dok) => int.TryParse(dok.DokumentInfo.KlassifizierungsWerte["docart"].ToString(), out var value) ? dokumenttypen[value].Name.Replace("ZA-", "") : "");
            lvDokumente.InitSpalte(chDokumentstatus, ColumnType.String,
                (EcoDmsDocument dok) => int.TryParse(dok.DokumentInfo.KlassifizierungsWerte["status"].ToString(), out var value) ? status[value].Name : "");
            // An unparsable date yields null instead of a default date.
            lvDokumente.InitSpalte(chArchivierungsdatum, ColumnType.Date, (EcoDmsDocument dok) => DateTime.TryParse(dok.DokumentInfo.KlassifizierungsWerte["cdate"].ToString(), out var value) ? value : null);
            lvDokumente.InitSpalte(chWiedervorlagedatum, ColumnType.Date, (EcoDmsDocument dok) => DateTime.TryParse(dok.DokumentInfo.KlassifizierungsWerte["defdate"].ToString(), out var value) ? value : null);
            lvDokumente.InitSpalte(chÄnderungsdatum, ColumnType.Date, (EcoDmsDocument dok) => DateTime.TryParse(dok.DokumentInfo.KlassifizierungsWerte["ctimestamp"].ToString(), out var value) ? value : null);
            lvDokumente.InitSpalte(chBemerkung, ColumnType.String, (EcoDmsDocument dok) => dok.DokumentInfo.KlassifizierungsWerte["bemerkung"].ToString());
            // Custom attributes are looked up by the ID found by name in the constructor, not by a
            // fixed key.
            lvDokumente.InitSpalte(chGültigAb, ColumnType.Date, (EcoDmsDocument dok) => DateTime.TryParse(dok.DokumentInfo.KlassifizierungsWerte[klassifizierungsDetailsGültigAb.ID].ToString(), out var value) ? value : null);
            lvDokumente.InitSpalte(chGültigBis, ColumnType.Date, (EcoDmsDocument dok) => DateTime.TryParse(dok.DokumentInfo.KlassifizierungsWerte[klassifizierungsDetailsGültigBis.ID].ToString(), out var value) ? value : null);

            // Nur beim Belegaufruf macht es Sinn, die Hauptbelegnummer-Spalte anzuzeigen
            if (belegaufruf)
            {
                lvDokumente.InitSpalte(chHauptbelegNr, ColumnType.String, (EcoDmsDocument dok) => dok.DokumentInfo.KlassifizierungsWerte[klassifizierungsDetailsHauptbelegnummer.ID].ToString());
            }
            else
            {
                // The column is still in the designer's column list, so it is hidden here rather
                // than left out.
                lvDokumente.HideColumn(chHauptbelegNr);
            }

            // The list is copied so later enumeration of the caller's sequence cannot change the
            // rows.
            lvDokumente.InitDatensätze(doks.ToList());
        }

        /// <summary>
        /// Evaluated on each read from the list's current selection.
        /// </summary>
        public List<EcoDmsDocument> AusgewählteDokumente => lvDokumente.SelectedDatensätze.Cast<EcoDmsDocument>().ToList();

        /// <summary>
        /// Hol das Vorschaubild für das gerade eben gewählte Dokument aus dem ecoDMS.
        /// </summary>
        private async Task ÖffneVorschaubild(EcoDmsDocument Dok, int SeitenNummer = 1)
        {
            try
            {
                // Visible also reads false while panel1 is hidden, so no preview is fetched in
                // that state.
                if (!pbVorschau.Visible)
                    return;

                // A cached image from an earlier selection is reused without another request.
                if (Dok.Vorschau != null)
                {
                    pbVorschau.Image = Dok.Vorschau;
                    pbVorschau.Refresh();
                }
                else if (Dok.DokumentInfo.KlassifizierungsWerte != null)
                {
                    loadingCircle1.Visible = true;
                    loadingCircle1.RotationSpeed = 100;
                    loadingCircle1.Active = true;

                    // The requested height matches the picture box, so the image fits it
                    // vertically.
                    var image = await dmsClient.GetVorschauAsync(Dok.DokumentInfo.ID, pbVorschau.Height, SeitenNummer);

                    loadingCircle1.Visible = false;
                    loadingCircle1.RotationSpeed = 0;
                    loadingCircle1.Active = false;
                    pbVorschau.Image = image;
                    pbVorschau.Refresh();
                    // Caches the image so reselecting this document skips the request.
                    Dok.Vorschau = image;
                }
                // Shows the side panel only when there is an image to show.
                panel1.Visible = (pbVorschau.Image != null);
            }
            catch (Exception ex)
            {
                // Errors are reported rather than thrown, since this runs from an async void
                // handler.
                Daten.VerweisManager.SendException(ex);
            }
        }

        private async void lvDoks_DoubleClick(object sender, EventArgs e)
        {
            if (handlingDoubleClick)
            {
                return;
            }

            handlingDoubleClick = true;
            Cursor = Cursors.WaitCursor;
            // Opens the currently selected row; the cursor and flag are reset only after this
            // completes.
            await dokLoader.ShowDokument(lvDokumente.SelektierterDatensatz as EcoDmsDocument);
            Cursor = Cursors.Default;
            handlingDoubleClick = false;
        }

        private async void lvDoks_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the preview when no single row is selected.
            if (lvDokumente.SelektierterDatensatz is EcoDmsDocument dok)
            {
                await ÖffneVorschaubild(dok);
            }
        }
    }
}
