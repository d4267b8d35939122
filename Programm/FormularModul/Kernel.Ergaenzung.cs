using System.Collections;
using System.Data;
using System.Text;
using CrystalDecisions.CrystalReports.Engine;
using DatabaseLibrary;
using Daten;
using FormularModul.CRXI_R2;

namespace FormularModul
{
    // Teile des alten Kernels, die seine Aufrufer brauchen: der Schnelldruck über die Schnittstelle
    // (mit der Sprache des Formulars) und das Übertragen der Formulartor-Objekte in einen Unterbericht.
    public partial class Kernel
    {
        bool IKernel.QuickPrint(IProgressDialog ProgressManager, int FormID, string FormParam, ArrayList DocParams, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet dataSet, SubreportDataSource[] subReportDataSources, string ReportName)
            => QuickPrint(ProgressManager, FormID, FormParam, DocParams, DatenbankAnmeldung, KomplettesDataset, ReportDocumentErzeugt, dataSet, subReportDataSources, ReportName);

        /// <summary>
        /// Setzt die gespeicherten Objekte (formulartor_obj: aName, blobDaten) in die gleichnamigen Textobjekte
        /// des Unterberichts; andere Objekte bleiben, wie sie sind.
        /// </summary>
        private void SetData(ref ReportDocument Rd, ZephirDataTable Objekte)
        {
            for (Objekte.First(); Objekte.Cursor >= 0 && Objekte.Cursor < Objekte.RowCount; Objekte.Next())
            {
                if (Rd.ReportDefinition.ReportObjects[Objekte.GetString("aName")] is TextObject text && !Objekte.IsDBNull("blobDaten"))
                    text.Text = Encoding.UTF8.GetString(Objekte.GetBlob("blobDaten"));
            }
        }
    }
}
