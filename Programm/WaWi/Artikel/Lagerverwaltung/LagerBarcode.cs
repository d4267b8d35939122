/*
 * Builds a one-table DataSet of storage-place label rows, each holding a zero-padded numeric
 * barcode, Code 128 encoded strings and a temp image file of the rendered barcode, and hands that
 * DataSet to the print system. Callers add rows with EtikettenInDataTable, collecting image paths
 * in a list. They then call Drucken, which either quick-prints and deletes those files or passes
 * them to a preview form. Clear empties the rows so an instance can be reused, because the table
 * and its schema live as long as the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using Daten;
using FormularModul;
using FormularModul.CRXI_R2;
using WindowsControlLibrary.Benutzerverwaltung;
using WaWi.Artikel.Artikelstamm;

namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Rows accumulate across EtikettenInDataTable calls until Clear is called, so one instance can
    /// collect several labels for a single print.
    /// </summary>
    public class LagerBarcode
    {
        /// <summary>
        /// Both print paths in Drucken receive this DataSet, and dtLager is its only table.
        /// </summary>
        private DataSet dsLager;

        private DataTable dtLager;

        private DataColumn dcBarcode;

        private DataColumn dcBarcode_C128;

        private DataColumn dcBarcode_C128_PPS;

        private DataColumn dcGrafikpfad_C128;

        private DataColumn dcLagerBereich;

        private DataColumn dcLagerBereichNr;

        private DataColumn dcLagerOrt;

        private DataColumn dcLagerOrtNr;

        private DataColumn dcLagerPlatz;

        private DataColumn dcLagerPlatzNr;

        public LagerBarcode()
        {
            dsLager = new DataSet("Lager");
            dtLager = new DataTable("Lager");
            dcBarcode = new DataColumn("Barcode", typeof(string));
            dcBarcode_C128 = new DataColumn("Barcode_C128", typeof(string));
            dcBarcode_C128_PPS = new DataColumn("Barcode_C128_PPS", typeof(string));
            dcLagerOrtNr = new DataColumn("LagerOrtNr", typeof(string));
            dcLagerOrt = new DataColumn("LagerOrt", typeof(string));
            dcLagerBereichNr = new DataColumn("LagerBereichNr", typeof(string));
            dcLagerBereich = new DataColumn("LagerBereich", typeof(string));
            // LagerPlatzNr is the only int column, and missing or default places store 0 in it.
            dcLagerPlatzNr = new DataColumn("LagerPlatzNr", typeof(int));
            dcLagerPlatz = new DataColumn("LagerPlatz", typeof(string));
            dcGrafikpfad_C128 = new DataColumn("Grafikpfad_C128", typeof(string));
            dtLager.Columns.Add(dcBarcode);
            dtLager.Columns.Add(dcBarcode_C128);
            dtLager.Columns.Add(dcBarcode_C128_PPS);
            dtLager.Columns.Add(dcLagerOrtNr);
            dtLager.Columns.Add(dcLagerOrt);
            dtLager.Columns.Add(dcLagerBereichNr);
            dtLager.Columns.Add(dcLagerBereich);
            dtLager.Columns.Add(dcLagerPlatzNr);
            dtLager.Columns.Add(dcLagerPlatz);
            dtLager.Columns.Add(dcGrafikpfad_C128);
            dsLager.Tables.Add(dtLager);
        }

        /// <summary>
        /// Only the rows go; the columns stay, and any temp images listed for earlier rows are not
        /// deleted here.
        /// </summary>
        public void Clear()
        {
            dtLager.Rows.Clear();
        }

        public PreviewForm Drucken(ModulNummer ModulID, Formularmasken.Maske MaskeID, Formularmasken.SubMaske SubmaskeID, int VarianteID, ArrayList DocParams, bool Quick, string Parameter, List<string> PictureFiles)
        {
            try
            {
                if (Quick)
                {
                    // The quick path encodes the form ID under Benutzerlisten; the ModulID
                    // argument is used only by the preview.
                    int nDrittelID = FormularModul.Tools.EncodeID(ModulNummer.Benutzerlisten, MaskeID, SubmaskeID, VarianteID);
                    VerweisManager.Instanz.StarteProgressManager(delegate (IProgressDialog progressDialog)
                    {
                        KernelBase.CreateKernel().QuickPrint(progressDialog, nDrittelID, null, DocParams, true, true, null, dsLager, null, "");
                    }, ProgressDialogTyp.Synchron);
                    // Images are deleted once the progress call returns, and null is returned
                    // because no form is shown.
                    KernelBase.DeleteTempFiles(PictureFiles);
                    return null;
                }
                return new PreviewForm(User.Current, ModulID, MaskeID, SubmaskeID, VarianteID, DocParams, Parameter, dsLager, null, true, true, true, null, null, -1, null, 0, false, true, new SubreportDataSource[0])
                {
                    TempPictureFiles = PictureFiles
                };
            }
            catch (Exception ex)
            {
                // Any exception is reported and yields null, just like a successful quick print,
                // so null does not signal failure.
                VerweisManager.SendException(ex);
                return null;
            }
        }

        public DataTable EtikettenInDataTable(LagerPlatz LagerPlatz, ref List<string> PictureFiles, LabelSize Labelsize)
        {
            DataRow row = dtLager.NewRow();
            // A null storage place falls back to ID 1 here and prints blank location fields below.
            string barcode = (LagerPlatz?.ID ?? 1).ToString();
            // For example, ID 42 becomes "000042", while 1234567 stays as it is.
            barcode = ((barcode.Length < 6) ? barcode.PadLeft(6, '0') : barcode);
            // If rendering fails the path is "", so Grafikpfad_C128 stays DBNull and nothing is
            // added to PictureFiles.
            string grafikpfad = GeneriereBarcodeUndGrafik_Code128(barcode, KleinerBC: false, Labelsize);
            if (grafikpfad != "")
            {
                row[dcGrafikpfad_C128] = grafikpfad;
                if (PictureFiles != null)
                {
                    PictureFiles.Add(grafikpfad);
                }
            }
            row[dcBarcode] = Misc.Encode4RTF(barcode);
            row[dcBarcode_C128] = Misc.Encode4RTF(Code128.Encode(barcode));
            // The second encoding prefixes "99:", so for "000042" it encodes "99:000042".
            row[dcBarcode_C128_PPS] = Misc.Encode4RTF(Code128.Encode("99:" + barcode));
            row[dcLagerOrtNr] = (object)LagerPlatz?.Lager.Nummer ?? "";
            row[dcLagerOrt] = (object)LagerPlatz?.Lager.Bezeichnung ?? "";
            LagerBereich lagerBereich = LagerPlatz?.LagerBereich;
            // A missing or default area leaves both area fields blank.
            if (lagerBereich == null || lagerBereich.IsDefault)
            {
                row[dcLagerBereichNr] = "";
                row[dcLagerBereich] = "";
            }
            else
            {
                string bereichBezeichnung = lagerBereich.Bezeichnung.Trim();
                row[dcLagerBereichNr] = lagerBereich.Nummer;
                // If the designation trims to empty, the area number is used as its label.
                row[dcLagerBereich] = (string.IsNullOrEmpty(bereichBezeichnung) ? lagerBereich.Nummer : bereichBezeichnung);
            }
            if (LagerPlatz == null || LagerPlatz.IsDefault)
            {
                row[dcLagerPlatzNr] = 0;
                row[dcLagerPlatz] = "";
            }
            else
            {
                string platzBezeichnung = LagerPlatz.Bezeichnung.Trim();
                row[dcLagerPlatzNr] = LagerPlatz.Nummer;
                // The same fallback applies to the place, with its int number turned into text.
                row[dcLagerPlatz] = (string.IsNullOrEmpty(platzBezeichnung) ? LagerPlatz.Nummer.ToString() : platzBezeichnung);
            }
            dtLager.Rows.Add(row);
            // The returned table is the shared one, including rows from earlier calls.
            return dtLager;
        }

        public static string GeneriereBarcodeUndGrafik_Code128(string Text, bool KleinerBC, LabelSize Labelsize)
        {
            // Path.GetTempFileName creates an empty file whose path is passed by ref to the
            // renderer.
            string localFileName = Path.GetTempFileName();
            // The small variant passes 100 and 135 where the normal one passes 180 and 150; the
            // path is returned only when rendering reports success.
            if (BarcodeHelper.Barcode2Grafik(BarcodeTyp.Code_128, Text, "Code 128", KleinerBC ? 100 : 180, metafileFormat: false, disposeGraphics: true, KleinerBC ? 135 : 150, 0, ref localFileName, Labelsize))
            {
                return localFileName;
            }
            return "";
        }

        /// <summary>
        /// This overload takes the zoom from the caller and keeps 150 fixed in the following
        /// argument.
        /// </summary>
        public static string GeneriereBarcodeUndGrafik_Code128(string Text, int Zoom, LabelSize Labelsize)
        {
            string localFileName = Path.GetTempFileName();
            if (BarcodeHelper.Barcode2Grafik(BarcodeTyp.Code_128, Text, "Code 128", Zoom, metafileFormat: false, disposeGraphics: true, 150, 0, ref localFileName, Labelsize))
            {
                return localFileName;
            }
            return "";
        }

        public static bool PossesFont4BarCode_C128()
        {
            InstalledFontCollection source = new InstalledFontCollection();
            // The match is on the exact family name "Code 128", compared case-sensitively.
            return source.Families.Any((FontFamily ff) => ff.Name == "Code 128");
        }
    }
}
