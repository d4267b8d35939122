/*
 * Declares what callers can do with a formular kernel: load a report form from the cache, the
 * database, a file or a Formular object into a ReportDocumentHolder, fill it with parameters and
 * data, convert printer settings between Crystal and Windows form, and then print, export or
 * dispose it. NETReportViewer accepts an IKernel only when it is a KernelNET.
 */
using System;
using System.Collections;
using System.Data;

using CrystalDecisions.CrystalReports.Engine;
using DatabaseLibrary;
using Daten;
using MapiSupport.SmtpMail;

namespace FormularModul.CRXI_R2
{
    /// <summary>
    /// Gemeinsame Schnittstelle der Formular-Kernel (KernelNET, KernelAx): Formular laden, mit Daten
    /// füllen, drucken, exportieren. Erzeugt wird ein Kernel über KernelBase.CreateKernel().
    /// </summary>
    public interface IKernel
    {
        CRViewerType CRViewerType { get; }
        DateTime StartTick { get; set; }
        ZephirMailMessage EmailHeader { get; set; }
        bool FaxLizenz { get; }
        bool PreviewMode { get; set; }
        string Warnings { get; }

        byte[] LoadDataFromCacheEx(int FormID);
        /// <summary>
        /// This overload hands the time stamp back through an out parameter, while the overload
        /// below takes a time stamp and a version as inputs.
        /// </summary>
        ReportDocumentHolder LoadFormular(int FormID, out DateTime TimeStamp);
        ReportDocumentHolder LoadFormular(int FormID, DateTime TimeStamp, int Version);
        byte[] LoadFormularDataFromArray(byte[] Buffer_in);
        ReportDocumentHolder LoadFormularFromDatei(Formular Formular, string filename, int FormID);
        ReportDocumentHolder LoadFormularFromDB(ref ZephirDataTable zdt, int ID, bool Resync);
        ReportDocumentHolder LoadFormularFromFile(ref ZephirDataTable zdt, bool bNew, string filename, int FormID);
        ReportDocumentHolder LoadFormularFromFormular(Formular Formular, int ID);
        PRINTER_PARAMS2 LoadPrinterParams(ReportDocumentHolder RDH, bool bQuick);
        /// <summary>
        /// Same request as the overload above, but success is reported as bool and the parameters
        /// come back through pp.
        /// </summary>
        bool LoadPrinterParams(ReportDocumentHolder RDH, bool bQuick, out PRINTER_PARAMS2 pp);
        /// <summary>
        /// subReportDataSources and ReportName are optional here, so a call that leaves out
        /// SprachID binds to this overload and not to the SprachID overload below.
        /// </summary>
        bool QuickPrint(IProgressDialog ProgressManager, int FormID, string FormParam, ArrayList DocParams, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet dataSet, SubreportDataSource[] subReportDataSources = null, string ReportName = "");
        /// <summary>Schnelldruck mit den Druckereinstellungen der Sprache SprachID (ungültig, z. B. -1: die Grundsprache des Benutzers).</summary>
        bool QuickPrint(IProgressDialog ProgressManager, int FormID, string FormParam, ArrayList DocParams, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet dataSet, SubreportDataSource[] subReportDataSources, string ReportName, int SprachID);
        /// <summary>
        /// Fax is optional and defaults to false.
        /// </summary>
        bool StdPrint(IProgressDialog ProgressManager, ReportDocumentHolder RDH, int MaxPage, int CurrPage, ArrayList DocParams, bool Fax = false);

        bool PrepareReport(ReportDocumentHolder RDH, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet dataSet, SubreportDataSource[] subReportDataSources, ArrayList DocParams, string ReportName);
        void SetParameter(bool bPrinting, ReportDocumentHolder RDH);
        bool InitPrinterSettings(ReportDocumentHolder RDH);
        bool CRToWin(ReportDocumentHolder RDH, out PRINTER_PARAMS2 pp);
        bool WinToCR(ReportDocumentHolder RDH);
        /// <summary>
        /// Unlike the overload above, this one receives the printer parameters to apply explicitly.
        /// </summary>
        bool WinToCR(ReportDocumentHolder RDH, PRINTER_PARAMS2 PP);
        bool ExportToDisk(ReportDocumentHolder RDH, ExportFormatType2 Format, string Filename);
        ReportDocument GetReportDocument(ReportDocumentHolder RDH);
        string GetKeywordsInReport(ReportDocumentHolder RDH);
        /// <summary>
        /// The holder is passed by ref, so an implementation can replace or clear the caller's
        /// variable.
        /// </summary>
        void DisposeDocument(ref ReportDocumentHolder RDH);
    }
}
