/*
 * Implements the report kernel for the .NET Crystal Reports engine. It loads report files into
 * ReportDocumentHolder objects, binds data tables and parameter values to them, moves printer
 * settings between the report's PrintOptions and the PRINTER_PARAMS2 printer description, and
 * prints, faxes or exports the result. PrepareReport is the central entry point. It indexes the
 * supplied DataSet and subreport sources by name, optionally prepares barcodes, calls
 * InitPrinterSettings and then SetParameterP, which binds tables and parameters for each subreport
 * before the main report. State shared between calls lives in docParms and sub_dictTable, which
 * PrepareReport replaces and the later printing call SetParameter(bool, ...) reuses, and in
 * reflection handles that the static constructor resolves once.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Printing;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseLibrary.Misc;
using System.Reflection;
using System.Diagnostics;
using CrystalDecisions.CrystalReports.Engine;
using Daten;
using WindowsControlLibrary.Globalization;

using BaseKernel = CrystalDecisions.CrystalReports.Engine.ReportDocument;
using ParameterValues = CrystalDecisions.Shared.ParameterValues;
using PrinterDuplex = CrystalDecisions.Shared.PrinterDuplex;

namespace FormularModul.CRXI_R2
{
    /// <summary>
    /// Arbeitet mit dem Kernel für die .NET-Variante des Viewers
    /// </summary>
    public partial class KernelNET : KernelBase, IKernel
    {
        /// <summary>
        /// FormParam list that PrepareReport replaces on each call. SetParameter(3) appends the
        /// user ISO code, the client's currency code and its decimal places to it when they are
        /// missing. Because the list outlives a single call, those three entries are added only
        /// once and are then found by every later subreport and main-report pass.
        /// </summary>
        private ArrayList docParms = null;
        static readonly System.Type tPaperSource;
        static readonly System.Type tObjectFormat;
        static readonly System.Type tFormatEngine;

        /// <summary>
        /// Handle to the non-public instance field "kind" of PaperSource. CRToWin and WinToCR read
        /// the stored tray number through it directly rather than through the public Kind property,
        /// so the number is compared and copied as is.
        /// </summary>
        static readonly System.Reflection.FieldInfo fiPSrcKind;
        /// <summary>
        /// Getter of the non-public ReportSource property of FormatEngine, called through
        /// reflection by µGetPrintDocumentName to reach the report URI.
        /// </summary>
        static readonly System.Reflection.MethodInfo miReportSource;
        static readonly System.Reflection.PropertyInfo piRasProperty;

        /// <summary>
        /// Resolves the reflection handles once per type. If resolution throws, the exception is
        /// caught and its message is only kept in a local, so the handles stay null. Later use then
        /// throws, and the try/catch blocks in CRToWin and WinToCR turn that into the standard-tray
        /// fallback.
        /// </summary>
        static KernelNET()
        {
            try
            {
                tPaperSource = typeof(System.Drawing.Printing.PaperSource);
                fiPSrcKind = tPaperSource.GetField("kind", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                tObjectFormat = typeof(CrystalDecisions.CrystalReports.Engine.ObjectFormat);
                piRasProperty = tObjectFormat.GetProperty("RasProperty", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                tFormatEngine = typeof(CrystalDecisions.CrystalReports.Engine.FormatEngine);
                miReportSource = tFormatEngine.GetMethod("get_ReportSource", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            }
            catch (Exception ex)
            { // Internzustand nicht benutzbar
                string xx = ex.Message;
            }
        }

        /// <summary>
        /// Subreport tables by subreport name, replaced by PrepareReport. It is kept so that
        /// SetParameter(bool, ReportDocumentHolder) can pass the same map again without the caller
        /// supplying it. The initial instance uses the default case-sensitive comparer, while the
        /// map installed by PrepareReport ignores case.
        /// </summary>
        private Dictionary<String, DataTable> sub_dictTable = new Dictionary<String, DataTable>();

        internal KernelNET() : base(CRViewerType.dotNet)
        {
            // StartTick is set only by this constructor; the overload taking bFormulartor leaves
            // it unchanged.
            StartTick = DateTime.Now;
            Trace.WriteLine("Laaaaaden");

            Trace.WriteLineIf(logKernelBase, "KernelNET::.ctor(1)", "|\\/|");
        }

        /// <summary>
        /// Same engine type as the parameterless constructor, but the flag is handed on to
        /// KernelBase and StartTick is not recorded.
        /// </summary>
        internal KernelNET(bool bFormulartor) : base(CRViewerType.dotNet, bFormulartor)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::.ctor(2)", "|\\/|");
        }

        /// <summary>
        /// Zugriff auf Crystal-Contenteigenschaften und Übertragung der Parameter an den Win-Drucker.
        /// </summary>
        /// <param name="RDH"></param>
        /// <param name="pp"></param>
        public bool CRToWin(ReportDocumentHolder RDH, out PRINTER_PARAMS2 pp)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::CRToWin", "|\\/|");
            pp = null;

            // Returns false before any printer lookup when the holder is null or holds no
            // ReportDocument, leaving pp null.
            ReportDocument Rpt = GetReportDocument(RDH);
            if (Rpt == null)
                return false;
            CrystalDecisions.CrystalReports.Engine.PrintOptions Opt = Rpt.PrintOptions;

            Trace.WriteLine("=== CRToWin START ===");
            Trace.WriteLine($"Crystal Report: NoPrinter={Opt.NoPrinter}, PrinterName='{Opt.PrinterName}'");
            Trace.WriteLine($"Crystal Report: PaperSize={Opt.PaperSize}, Orientation={Opt.PaperOrientation}");
            
            // NoPrinter is cleared on the report itself, so the report stays bound to a printer
            // after this read. An empty PrinterName in the template selects the standard printer's
            // parameters instead of the named one.
            Opt.NoPrinter = false;
            pp = (Opt.PrinterName == "" ? Printers2.GetPrinterParams(Printers2.StandardPrinterName) : Printers2.GetPrinterParams(Opt.PrinterName));
            // No parameters for the chosen printer means nothing can be filled in, so the method
            // fails with pp null.
            if (pp == null)
                return false;
            
            // The duplex mode and orientation are copied before the margins, so even a report with
            // negative margins still gets these two values.
            pp.Dplx = Duplex_CR2Win(Opt.PrinterDuplex);
            pp.Querformat = (Opt.PaperOrientation == CrystalDecisions.Shared.PaperOrientation.Landscape);

            var Mrg = Opt.PageMargins;

            Trace.WriteLine($"Crystal PageMargins: top={Mrg.topMargin}, bottom={Mrg.bottomMargin}, left={Mrg.leftMargin}, right={Mrg.rightMargin}");
            // Seitenränder ggf. Änderung der Werte
            if (Mrg.topMargin >= 0)
                pp.RandOben = Convert.ToInt32(Mrg.topMargin * 0.175);
            if (Mrg.leftMargin >= 0)
                pp.RandLinks = Convert.ToInt32(Mrg.leftMargin * 0.175);
            if (Mrg.rightMargin >= 0)
                pp.RandRechts = Convert.ToInt32(Mrg.rightMargin * 0.175);
            if (Mrg.bottomMargin >= 0)
                pp.RandUnten = Convert.ToInt32(Mrg.bottomMargin * 0.175);
            Trace.WriteLine($"Umgerechnete Rand-Werte (Faktor 0.175): Oben={pp.RandOben}, Unten={pp.RandUnten}, Links={pp.RandLinks}, Rechts={pp.RandRechts}");
            Trace.WriteLine("=== CRToWin ENDE ===");

            // Papierformat zuweisen, ggf. Standardformat verwenden
            int pg = Convert.ToInt32(Opt.PaperSize);
            pp.Papiername = "";
            if (pg > 0)
            {
                foreach (System.Drawing.Printing.PaperSize pap in Printers2.GetPaperSizes(pp))
                    if (Convert.ToInt32(pap.Kind) == pg)
                    {
                        pg = -1;
                        pp.Papiername = pap.PaperName;
                        break;
                    }
            }

            // No match, or a non-positive size, falls back to the printer's default paper name, so
            // Papiername is never left empty here.
            if (pp.Papiername == "")
                pp.Papiername = pp.PrtSet.DefaultPageSettings.PaperSize.PaperName;

            // Zugriff auf PrinterSourcenKind, ggf. Standardfach verwenden
            try
            {
                // The template tray code holds the driver's raw kind, as WinToCR writes it, so
                // it is compared directly. For example, template tray 15 is matched against
                // raw kind 15.
                pg = Convert.ToInt32(Opt.PaperSource);
                // Cleared first so the check below can tell whether any tray matched.
                pp.Papierquelle = "";
                foreach (PaperSource PapSrc in Printers2.GetPaperSources(pp))
                    if (Convert.ToInt32(fiPSrcKind.GetValue(PapSrc)) == pg)
                    {
                        pp.Papierquelle = PapSrc.SourceName;
                        break;
                    }
                // No tray with the same number falls back to the printer's default tray name.
                if (pp.Papierquelle == "")
                    pp.Papierquelle = pp.PrtSet.DefaultPageSettings.PaperSource.SourceName;

            }
            catch
            {
                VerweisManager.SendeNachricht
                    (Sprachtools.Translate("Der gewünschte Papiereinzug konnte nicht ermittelt werden.\nEs wird der Standardeinzug verwendet. (#RFLPREM)"), Sprachtools.Translate("Achtung!"), MessageType.Error);
            }

            // Returns true once a printer was found, whether or not the paper and tray lookups
            // matched.
            return true;
        }

        /// <summary>
        /// Beseitigung/Freigabe von Reportdokumenten
        /// </summary>
        /// <param name="ReportDoc"></param>
        public override void DisposeDocument(ref ReportDocumentHolder RDH)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::DisposeDocument", "|\\/|");

            // Only a ReportDocument held by the holder is released; a null holder or document
            // makes the call do nothing.
            ReportDocument ReportDoc = GetReportDocument(RDH);
            if (ReportDoc != null)
            {
                try
                {
                    // IncUseCount returns the current count, and DecUseCount is then called until
                    // the count it returns is no longer positive. For example, a first return of 3
                    // leads to DecUseCount calls returning 2, 1 and 0, which fully releases the
                    // document regardless of how many users held it.
                    var usecount = ReportDoc.IncUseCount();
                    while (usecount > 0)
                    {
                        Trace.WriteLine("DecUseCount: " + usecount.ToString());
                        usecount = ReportDoc.DecUseCount();
                    }
                    // The holder's reference is cleared only after the counts reached zero. An
                    // exception on the way is shown as a message and leaves the holder's document
                    // set.
                    if (null != RDH)
                        RDH.ClearDocument();
                }
                catch (Exception ex)
                {
                    VerweisManager.SendeNachricht(ex.Message);
                }
            }
        }

        /// <summary>
        /// Exportiert den Report in eine Datei. PDF wird bei entsprechender Konfiguration über den PDF-Drucker erzeugt.
        /// </summary>
        /// <param name="RDH"></param>
        /// <param name="Format"></param>
        /// <param name="Filename"></param>
        /// <returns></returns>
        public bool ExportToDisk(ReportDocumentHolder RDH, ExportFormatType2 Format, string Filename)
        {
            try
            {
                ReportDocument RepDoc = GetReportDocument(RDH);
                if (RepDoc == null)
                    return false;

                // Excel is exported directly with grid lines and variable column widths, and skips
                // the PDF-printer path entirely.
                if (Format == ExportFormatType2.Excel)
                {
                    CrystalDecisions.Shared.ExcelFormatOptions excelOpt = CrystalDecisions.Shared.ExportOptions.CreateExcelFormatOptions();
                    excelOpt.ShowGridLines = true;
                    excelOpt.ExcelUseConstantColumnWidth = false;
                    CrystalDecisions.Shared.DiskFileDestinationOptions diskOpt = new CrystalDecisions.Shared.DiskFileDestinationOptions() { DiskFileName = Filename };
                    CrystalDecisions.Shared.ExportOptions exportOpt = new CrystalDecisions.Shared.ExportOptions()
                    {
                        ExportDestinationOptions = diskOpt,
                        ExportDestinationType = CrystalDecisions.Shared.ExportDestinationType.DiskFile,
                        ExportFormatOptions = excelOpt,
                        ExportFormatType = CrystalDecisions.Shared.ExportFormatType.Excel
                    };
                    RepDoc.Export(exportOpt);
                    return true;
                }

                // The PDF-printer route is taken only when the configuration enables it and the
                // configured printer name contains "PDF" in any letter case. Otherwise the code
                // falls through to the direct export at the end.
                if (Format == ExportFormatType2.PortableDocFormat && WindowsControlLibrary.Benutzerverwaltung.Konfiguration.UsePdfDrucker)
                {
                    string pdfDrucker = WindowsControlLibrary.Benutzerverwaltung.Konfiguration.PdfDrucker;
                    if (pdfDrucker.IndexOf("PDF", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        string fehler = "";
                        MessageOption option = MessageOption.Cancel;
                        // An unknown printer name only fills the error text, so the user is asked
                        // below whether to export directly instead.
                        PrinterSettings ps = Printers.GetPrinterSettings(pdfDrucker);
                        if (ps == null)
                        {
                            fehler = Sprachtools.Translate("Der PDF-Drucker '") + pdfDrucker + Sprachtools.Translate("' konnte nich gefunden werden.");
                        }
                        else
                        {
                            PRINTER_PARAMS2 ppSaved = null;
                            try
                            {
                                // GetMutex returning false means another PDF job holds the lock.
                                // The sync progress form with mode 2 then waits, and its Option
                                // decides whether to go on; its Value carries the error text.
                                if (FormularModul.SyncPDF.SyncPDF.GetMutex())
                                {
                                    option = MessageOption.Ok;
                                }
                                else
                                {
                                    MessageResult<string> wait = Daten.Basis.Formulare.VerweisManager.Instanz.ShowSyncProgressForm(2, "");
                                    option = wait.Option;
                                    fehler = wait.Value;
                                }
                                if (option == MessageOption.Ok)
                                {
                                    // The holder's printer parameters are swapped for those of the
                                    // PDF printer. WinToCR_Lite moves only the printer name into
                                    // the report. Fax mode is switched off so PrintToPrinter takes
                                    // the plain print branch, and pages 1 to 999999 cover the
                                    // whole report.
                                    ppSaved = RDH.PP;
                                    RDH.PP = new PRINTER_PARAMS2(ps);
                                    WinToCR_Lite(RDH, RDH.PP);
                                    RDH.PP.Faxmodus = false;
                                    RDH.PP.SeiteAnfang = 1;
                                    RDH.PP.SeiteEnde = 999999;
                                    PrintToPrinter(RDH);
                                    // Progress form mode 1 waits for the PDF named Filename, and
                                    // its result decides success.
                                    MessageResult<string> result = Daten.Basis.Formulare.VerweisManager.Instanz.ShowSyncProgressForm(1, Filename);
                                    option = result.Option;
                                    fehler = result.Value;
                                }
                            }
                            catch (Exception exp)
                            {
                                option = MessageOption.Cancel;
                                fehler = exp.Message;
                            }
                            finally
                            {
                                // The mutex is released in finally, so an exception in printing or
                                // waiting does not keep the lock.
                                FormularModul.SyncPDF.SyncPDF.FreeMutex();
                            }

                            // The saved parameters are set back and their printer name is written
                            // to the report again, so later previews and prints use the original
                            // printer.
                            if (ppSaved != null)
                            { // ursprüngliche Druckparameter wiederherstellen
                                RDH.PP = ppSaved;
                                WinToCR_Lite(RDH, RDH.PP);
                            }
                            if (option == MessageOption.Ok)
                                return true;

                            // After a failed PDF print, the user chooses between giving up (No
                            // returns false) and the direct engine export below (Yes falls
                            // through).
                            option = VerweisManager.SendeNachricht
                                (Sprachtools.Translate("Es ist ein Fehler bei der PDF-Konvertierung aufgetreten.\r\rUrsache: {0}\r\rMöchten sie ersatzweise den PDF-Konverter von FENVITO benutzen?", fehler),
                                 Sprachtools.Translate("Fehler"), MessageType.Warning, MessageOptions.YesNo);
                            if (option == MessageOption.No)
                                return false;
                        }
                    }
                }

                // Enum.ToObject converts ExportFormatType2 by numeric value, so each member used
                // here must have the same number as its Crystal ExportFormatType counterpart.
                RepDoc.ExportToDisk((CrystalDecisions.Shared.ExportFormatType)Enum.ToObject(typeof(CrystalDecisions.Shared.ExportFormatType), Format), Filename);
                return true;
            }
            catch (Exception ex)
            {
                // Every exception, including one from Load or Export, is reported through
                // VerweisManager and turns into false.
                VerweisManager.SendeAusnahme(ex);
                return false;
            }
        }

        /// <summary>
        /// Liest die Feldnamen einer Tabelle aus. Wird nur in der unmanaged-DLL zur Beschleunigung
        /// verwendet.
        /// </summary>
        /// <returns></returns>
        public List<String> ExtractTableFieldNames(Object Table)
        {
            // Always returns null in this kernel; a caller must handle a null list.
            return null;
        }

        /// <summary>
        /// Liest die Gruppennamen aus. Wird nur in der unmanaged-DLL verwendet.
        /// </summary>
        /// <returns></returns>
        public List<String> ExtractGroupFieldNames(Object Report)
        {
            return null;
        }

        /// <summary>
        /// Liest die Parameternamen des Reportes aus. Wird nur in der unmanaged-DLL verwendet.
        /// </summary>
        /// <returns></returns>
        public List<String> ExtractParamFieldNames(Object Report)
        {
            return null;
        }

        /// <summary>
        /// Liest die Tabellenobjekte aus. Wird nur in der unmanaged-DLL verwendet.
        /// </summary>
        /// <returns></returns>
        public ArrayList ExtractTables(Object Report)
        {
            return null;
        }

        /// <summary>
        /// Zugriff auf die Inhalte in den Reports. Wird bei der DMS-Anbindung verwendet.
        /// </summary>
        public string GetKeywordsInReport(ReportDocumentHolder RDH)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::GetKeywordsInReport", "|\\/|");

            ReportDocument Report = GetReportDocument(RDH);
            if (Report == null)
                return "";
            // A report without a keywords entry yields an empty string instead of null.
            return Report.SummaryInfo.KeywordsInReport != null ? Report.SummaryInfo.KeywordsInReport
                                                               : "";
        }

        /// <summary>
        /// Spezielle Ersatzfunktion für den VB6-Treiber
        /// </summary>
        /// <param name="Siehe oben"></param>
        public ReportDocument GetReportDocument(ReportDocumentHolder RDH)
        {
            // The as-cast also yields null when the holder carries an object that is not a Crystal
            // ReportDocument, so every caller's null check covers that case too.
            if ((RDH != null) && (RDH.ReportDoc != null))
                return RDH.ReportDoc as CrystalDecisions.CrystalReports.Engine.ReportDocument;
            return null;
        }

        /// <summary>
        /// Picks the printer parameters in a fixed order: a clone of the holder's current PP, else
        /// parameters loaded by LoadPrinterParams, else those read from the report by CRToWin. The
        /// chosen set is then written into the report with WinToCR. RDH.PP is replaced only when
        /// WinToCR succeeds, and the clone keeps the original object unchanged until then. A null
        /// RDH throws at the first check.
        /// </summary>
        public bool InitPrinterSettings(ReportDocumentHolder RDH)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::InitPrinterSettings", "|\\/|");

            PRINTER_PARAMS2 pp = null;
            if (RDH.PP != null)
            {
                pp = (PRINTER_PARAMS2)RDH.PP.Clone();
            }
            else if (!LoadPrinterParams(RDH, out pp) && !CRToWin(RDH, out pp))
            {
                return false;
            }

            if (WinToCR(RDH, pp))
            {
                RDH.PP = pp;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Läd einen Report aus einer Datei.
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="ParamName"></param>
        /// <returns></returns>
        public override ReportDocumentHolder LoadFormularFromFile(string FileName, string ParamName, int FormID)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::LoadFormularFromFile", "|\\/|");

            // Load throws for a missing or unreadable file; nothing is caught here, so the caller
            // receives the exception.
            ReportDocument RepDoc = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            RepDoc.Load(FileName);
            return new ReportDocumentHolder(CRViewerType.dotNet, RepDoc, FileName, ParamName, FormID);
        }

        /// <summary>
        /// Bereitet den Report für die Ausgabe in den Viewer vor.
        /// </summary>
        /// <param name="RepDoc">Übergabe</param>
        /// <param name="DatenbankAnmeldung">Wird nicht mehr verwendet (KernelVB6)</param>
        /// <param name="KomplettesDataset">Wird nicht mehr verwendet (KernelVB6)</param>
        /// <param name="dr">Wird nicht mehr verwendet (KernelVB6)</param>
        /// <param name="ReportDocumentErzeugt">Wird nicht mehr verwendet (KernelVB6)</param>
        /// <returns></returns>
        public override bool PrepareReport(ReportDocumentHolder RDH,
                                           bool DatenbankAnmeldung,
                                           bool KomplettesDataset,
                                           ReportDocumentErzeugtHandler ReportDocumentErzeugt,
                                           DataSet dataSet,
                                           SubreportDataSource[] subReportDataSources,
                                           ArrayList DocParams, string ReportName)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::PrepareReport(1)", "|\\/|");

            var RD = GetReportDocument(RDH);
            if (RD == null)
                return false;

            // Subreport name to table, ignoring case. A DataTable source adds one entry. A DataSet
            // source adds one entry per table under the same subreport name, so a DataSet with two
            // tables makes Add throw ArgumentException on the second, as does a repeated subreport
            // name.
            var sub_dt = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
            if (subReportDataSources != null)
            {
                foreach (SubreportDataSource Srds in subReportDataSources)
                {
                    if (Srds.DataSource is System.Data.DataTable)
                        sub_dt.Add(Srds.SubReport, Srds.DataSource as DataTable);
                    if (Srds.DataSource is System.Data.DataSet)
                    {
                        foreach (System.Data.DataTable dtα in (Srds.DataSource as System.Data.DataSet).Tables)
                        {
                            sub_dt.Add(Srds.SubReport, dtα);
                        }
                    }
                }
            }


            // Kept for SetParameter(bool, ReportDocumentHolder), which runs later without
            // receiving the tables again.
            sub_dictTable = sub_dt;


            // Daten übertragen
            var df = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
            if (dataSet != null)
                foreach (System.Data.DataTable tbl in dataSet.Tables)
                {
                    df.Add(tbl.TableName, tbl);
                }
            // Barcode preparation runs only for sidecar data. Its messages are collected in
            // ProtokollCache under the context text. Any exception from Prep_Barcode is swallowed,
            // and the bitmaps it collected are disposed in finally either way.
            if (BarcodeHelper.IsSidecarData(RDH.aFilialdateiXML))
            {
                ProtokollCache.ClearCache();
                ProtokollCache.BeginCache(false);
                ProtokollCache.SetKontext("Folgende Ereignisse können die Anzeige des Berichtes verhindern:");
                Dictionary<String, KeyValuePair<String, Bitmap>> dictPic = new Dictionary<string, KeyValuePair<String, Bitmap>>();
                try
                {
                    Prep_Barcode(RDH, RD, dataSet, sub_dt, ref dictPic);
                }
                catch (Exception ex)
                {
                    string xx = ex.Message;
                }
                finally
                {
                    foreach (KeyValuePair<String, Bitmap> kvp in dictPic.Values)
                    {
                        kvp.Value.Dispose();
                    }
                }

                ProtokollCache.EndCache(true);
            }
            // The result is ignored, so a report whose printer settings cannot be set is still
            // prepared and its parameters are still applied.
            InitPrinterSettings(RDH);
            if (ReportName != null)
                RD.SummaryInfo.ReportTitle = ReportName;

            // Parameterliste wird benötigt
            docParms = DocParams;

            ProtokollCache.BeginCache(false);
            ProtokollCache.SetKontext(Sprachtools.Translate("Folgende Ereignisse können die Anzeige des Berichtes verhindern:"));
            // Binds tables (logon flag true) and parameter values, with bPrinting false so the
            // display values of FormParam are used.
            SetParameterP(RD, false, true, df, sub_dt);

            ProtokollCache.EndCache(false);
            Trace.WriteLine("Prep. Report --");

            // Returns true whenever the holder held a report, even if printer setup or individual
            // parameters failed.
            return true;
        }

        /// <summary>
        /// Kernfunktion, Druckt in eine Datei
        /// </summary>
        /// <param name="RepDoc"></param>
        protected override void PrintToFile(ReportDocumentHolder RDH, String Filename)
        {
            ReportDocument _RepDoc = GetReportDocument(RDH);
            if (_RepDoc == null)
                return;

            // The holder's PrinterSettings object is changed in place, so PrintFileName, copies
            // and the PrintToFile flag remain on RDH.PP after this call.
            PRINTER_PARAMS2 pp = RDH.PP;
            PrinterSettings ps = pp.PrtSet;
            ps.PrintFileName = Filename;

            ps.Collate = pp.Sortieren;
            ps.Copies = pp.Kopien;
            ps.PrintToFile = true;

            // All pages are printed when AlleSeiten is set or both bounds are 0. For example,
            // SeiteAnfang 2 and SeiteEnde 5 print pages 2 to 5 only.
            if (pp.AlleSeiten || ((pp.SeiteAnfang == 0) && (pp.SeiteEnde == 0)))
            {
                ps.PrintRange = PrintRange.AllPages;
            }
            else
            {
                ps.ToPage = pp.SeiteEnde;
                ps.FromPage = pp.SeiteAnfang;
                ps.PrintRange = PrintRange.SomePages;
            }



            // The page settings are built from the modified printer settings and have Landscape
            // set to true before printing.
            System.Drawing.Printing.PageSettings _PgSet = new System.Drawing.Printing.PageSettings(ps);
            _PgSet.Landscape = true;
            _RepDoc.PrintToPrinter(ps, _PgSet, false);
        }

        /// <summary>
        /// Druckfunktion des .NET-Treibers.
        /// </summary>
        protected override void PrintToPrinter(ReportDocumentHolder RDH)
        {
            PRINTER_PARAMS2 pp = RDH.PP;
            // The fax branch needs fax mode, a fax license and an e-mail header. In all other
            // cases the report goes straight to the printer below.
            if (pp.Faxmodus && base.FaxLizenz && base.EmailHeader != null)
            { // Fax konnte direkt gedruckt werden
#pragma warning disable S1449 // Culture should be specified when calling "ToLower"/"ToUpper"
                var Drucker = pp.Druckername.ToLower();
#pragma warning restore S1449 // Culture should be specified when calling "ToLower"/"ToUpper"
                StructFAX fax = new StructFAX();
                fax.Druckername = pp.Druckername;
                fax.Betreff = base.EmailHeader.Betreff.Trim();
                // The sender must be a MailAddress, since the cast throws otherwise. Its display
                // name is used as the fax user name.
                fax.Username = ((System.Net.Mail.MailAddress)base.EmailHeader.Absender).DisplayName.Trim();
                fax.ZielNummer = base.EmailHeader.Fax.Trim();
                // The text of the report's "formular_option" text object, or an empty string, sets
                // the fax layout.
                fax.FormatLayout = SearchControlCode(RDH, "formular_option");
                // The print file goes to the temp folder under a unique name: a fixed prefix, a
                // GUID without dashes and ".tmp".
                fax.Filename = Path.GetTempPath() + @"~T1~" + Guid.NewGuid().ToString().Replace("-", "") + @".tmp";

                // The report is printed to this file first, and the file name is then handed to
                // the fax call.
                PrintToFile(RDH, fax.Filename);

                // An IOException is retried every 300 ms while the accumulated wait is below 10000
                // ms. That means up to 34 waits (allWait 0, 300, ..., 9900), about 10.2 seconds,
                // before the 35th failure is rethrown. Any other exception ends the loop at once.
                int allWait = 0;
                while (true)
                {
                    try
                    {
                        FormularModul.CRXI_PrintLib.ZFormatEngine.TobitFAX(fax);
                    }
                    catch (System.IO.IOException)
                    {
                        if (allWait < 10000)
                        {
                            allWait += 300;
                            System.Threading.Thread.Sleep(300);
                            continue;
                        }
                        else
                            throw;
                    }
                    break;
                }
            }
            else
            {
                ReportDocument _RepDoc = GetReportDocument(RDH);
                if (_RepDoc != null)
                {
                    // A composite format string, not a timestamp: argument 0 is the current time
                    // and argument 1 the label. The start line adds the page range as arguments 2
                    // and 3.
                    var now = "{0:yyyy-MM-ddTHH:mm:ss.fff} {1}";
                    Log.Logger(string.Format(now + " ({2}...{3})]", System.DateTime.Now, "[PrintToPrinter - Start", pp.SeiteAnfang, pp.SeiteEnde), true);
                    // Copies, collation and the page range come straight from the holder's
                    // parameters, with no all-pages check as in PrintToFile.
                    _RepDoc.PrintToPrinter(pp.Kopien, pp.Sortieren, pp.SeiteAnfang, pp.SeiteEnde);
                    Log.Logger(string.Format(now, System.DateTime.Now, "[PrintToPrinter - Ende]"), true);
                }
            }
        }

        /// <summary>
        /// Liest den angegeben ControlCode aus dem Report.
        /// </summary>
        /// <param name="ControlCode"></param>
        /// <returns></returns>
        protected override string SearchControlCode(ReportDocumentHolder RDH, string ControlCode)
        {
            // A null holder, a missing document or an empty code all yield an empty string instead
            // of an exception.
            if (RDH == null)
                return "";
            ReportDocument RepDoc = GetReportDocument(RDH);
            if (RepDoc == null)
                return "";
            if (String.IsNullOrEmpty(ControlCode))
                return "";
            // Sections are walked in report order and the walk stops at the first section whose
            // name starts with "D", so only the sections before it are searched. The first text
            // object whose name matches ignoring case wins; for example, the code
            // "formular_option" also matches an object named "Formular_Option".
            foreach (CrystalDecisions.CrystalReports.Engine.Section Bound in RepDoc.ReportDefinition.Sections)
            {
                if (Bound.Name.StartsWith("D"))
                    break;
                else
                {
                    foreach (CrystalDecisions.CrystalReports.Engine.ReportObject Obj in Bound.ReportObjects)
                        if (
                            (Obj.Kind == CrystalDecisions.Shared.ReportObjectKind.TextObject) &&
                            (String.Compare(Obj.Name, ControlCode, true) == 0)
                           )
                            return ((CrystalDecisions.CrystalReports.Engine.TextObject)Obj).Text;
                }
            }
            return "";
        }

        /// <summary>
        /// Binds each table of one report to its data. ODBC tables receive the current database
        /// login, and ADO, field-definition and XML tables receive a DataTable from dictTables.
        /// </summary>
        private void Set_LogonInfo_XMLData(ReportDocument ReportDoc, Dictionary<string, DataTable> dictTables)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::Set_LogonInfo_XMLData", "|\\/|");

            CrystalDecisions.CrystalReports.Engine.Database db = ReportDoc.Database;
            // Each table has its own try block, so a failing table is only traced and the
            // remaining tables are still bound.
            for (int i = 0; i < db.Tables.Count; i++)
            {
                try
                {
                    CrystalDecisions.CrystalReports.Engine.Table table = db.Tables[i];
                    CrystalDecisions.Shared.ConnectionInfo ci = table.LogOnInfo.ConnectionInfo;
                    // Tables without connection attributes are skipped. For the others, the
                    // "Database DLL" attribute, lowercased, selects how the table is bound.
                    if (ci.Attributes.Collection.Count > 0)
                    {
                        string ss = ci.Attributes.Collection.Lookup("Database DLL").ToString().ToLowerInvariant();
                        // ODBC tables get user, password and database from dbConn, with the server
                        // name built by BuildDSN. The changed logon info only takes effect through
                        // ApplyLogOnInfo.
                        if (ss == "crdb_odbc.dll")
                        {
                            CrystalDecisions.Shared.TableLogOnInfo LogonInfo = table.LogOnInfo;
                            ci = LogonInfo.ConnectionInfo;
                            ci.UserID = dbConn.User;
                            ci.Password = dbConn.Password;
                            ci.ServerName = BuildDSN();
                            ci.DatabaseName = dbConn.Database;
                            table.ApplyLogOnInfo(LogonInfo);
                        }
                        else if (((string.CompareOrdinal(ss, 0, "crdb_ado", 0, 8) == 0) ||
                                  (ss == "crdb_fielddef.dll") ||
                                  (ss == "crdb_xml.dll")) &&
                                 (dictTables != null)
                                )
                        {
                            DataTable dtα;

                            // Lookup order: the report table name first, then the last
                            // '/'-separated part of the logon table name (for example "a/b/Kopf"
                            // gives "Kopf"). Whether case matters depends on the comparer of the
                            // dictionary passed in.
                            if (dictTables.TryGetValue(table.Name, out dtα))
                            {
                                table.SetDataSource(dtα);
                                continue;
                            }
                            else if ((table.LogOnInfo.TableName is string s) &&
                                ((s.Split('/')) is string[] sa && sa.Length > 0 &&
                                    dictTables.TryGetValue(sa[sa.Length - 1], out dtα)
                                )
                            )
                            {
                                table.SetDataSource(dtα);
                                continue;
                            }

                            // If neither name matches but the report has exactly one table and
                            // exactly one table was supplied, that table is used whatever its
                            // name.
                            if ((dictTables.Count == 1) && (db.Tables.Count == 1))
                            {
                                using (var en = dictTables.Values.GetEnumerator())
                                {
                                    en.MoveNext(); table.SetDataSource(en.Current);
                                }
                                continue;
                            }
                            // Without a match the user gets a message, except for the table named
                            // VDALieferscheinZeile, which is only traced.
                            string msg = Sprachtools.Translate(@"DataSet für Tabelle '{0}' nicht gefunden.", table.Name);
                            if (!table.Name.Equals("VDALieferscheinZeile"))
                                VerweisManager.SendeNachricht(msg);
                            Trace.WriteLine(msg);
                        }
                        else
                        {
                            string msg = Sprachtools.Translate(@"Unbekannte DLL '{0}' für Tabelle '{1}'.", ss, table.Name);
                            VerweisManager.SendeNachricht(msg);
                            Trace.WriteLine(msg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message, "KernelNET::Set_LogonInfo_XMLData");
                }
            }
        }

        /// <summary>
        /// Setzt die Anmeldeinformationen für die Datenbank bei Verwendung von ODBC.
        /// Ab 2010 wird immer SINGLE SIGN ON für die Datenbankanmeldung verwendet. Die Infos zum
        /// aktuellen Login kommen endgültig aus der Klasse "dbConn" (DatenbankLibrary.Misc.DsnParts)
        /// </summary>
        /// <param name="RepDoc"></param>
        /// <param name="User"></param>
        /// <param name="Password"></param>
        [Obsolete("Nur für die Kompatibilität mit den alten Kernel")]
        public void SetLogOnInfo(ref ReportDocumentHolder RDH, String User, String Password)
        {
        }

        /// <summary>
        /// Setzt die Parameter des Reports abhängig davon ob gerade gedruckt wird oder nicht.
        /// </summary>
        /// <param name="bPrinting"></param>
        public void SetParameter(bool bPrinting, ReportDocumentHolder RDH)
        {
            // Re-applies the parameters for an already prepared report, for example with bPrinting
            // true so print_val is preferred. Tables are not bound again because the logon flag is
            // false, which is also why a null main-table map is passed.
            Trace.WriteLineIf(logKernelBase, "KernelNET::SetParameter(1)", "|\\/|");

            ReportDocument rpd = GetReportDocument(RDH);
            // Unlike the other entry points, a missing document throws here instead of returning
            // false.
            if (rpd == null)
                throw new ArgumentException("Typ 'CrystalDecisions...ReportDocument' erwartet");
            Trace.WriteLine("SP+ b,r");
            SetParameterP(rpd, bPrinting, false, null, sub_dictTable);
            Trace.WriteLine("SP- b,r");
        }

        /// <summary>
        /// Setzt die Parameter des Reports abhängig davon ob gerade gedruckt wird oder nicht.
        /// </summary>
        /// <param name="bPrinting"></param>
        protected Dictionary<int, String> SetParameter(ReportDocument rpd, bool bPrinting, ReportDocument basedoc, string sr_name)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::SetParameter(3)", "|\\/|");

            // Each of the three standard parameters is added only when docParms has no entry of
            // that name yet, so a value supplied by the caller is never overwritten.
            bool bSetUserISOCode = true;
            bool bSetMandantenWKZ = true;
            bool bSetMandantWährungNKS = true;

            bool bFound;
            // A null list, as after SetParameter(bool, ...) without an earlier PrepareReport, is
            // replaced by a new one that then keeps the standard parameters.
            if (docParms == null)
                docParms = new ArrayList();
            else
                foreach (FormParam fp in docParms)
                {
                    if (fp.name == UserISOCode)
                        bSetUserISOCode = false;
                    else if (fp.name == MandCurrency)
                        bSetMandantenWKZ = false;
                    else if (fp.name == MandenWährungNKS)
                        bSetMandantWährungNKS = false;
                }

            if (bSetUserISOCode)
                docParms.Add(new FormParam(UserISOCode, WindowsControlLibrary.Benutzerverwaltung.User.Current.IsoCode.ToString()));
            if (bSetMandantenWKZ)
            {
                WindowsControlLibrary.Währungen.Währung wv = WindowsControlLibrary.Mandanten.Mandant.Current.Währung;
                // The currency code falls back to Kurzbez when WKZ is empty.
                docParms.Add(new FormParam(MandCurrency, (wv.WKZ == "" ? wv.Kurzbez : wv.WKZ)));
            }
            if (bSetMandantWährungNKS)
                docParms.Add(new FormParam(MandenWährungNKS, WindowsControlLibrary.Mandanten.Mandant.Current.Währung.Nachkommastellen));

            int parmcount = rpd.DataDefinition.ParameterFields.Count;
            for (int i = 0; i < parmcount; i++)
                {
                    ParameterFieldDefinition def = rpd.DataDefinition.ParameterFields[i];
                    // Subreport parameters (non-empty ReportName) whose name starts with "Pm-" and
                    // contains any character of cc_skip are left untouched.
                    if (((def.ReportName != "") && (def.Name.StartsWith("Pm-")) && (def.Name.IndexOfAny(cc_skip) != -1)))
                    {
                        System.Diagnostics.Trace.WriteLine("Skip: " + def.Name, "SetPrm");
                        continue;
                    }
                    // Linked parameters are skipped, since their values come through the link from
                    // the main report.
                    if (def.ParameterFieldUsage2 != CrystalDecisions.Shared.ParameterFieldUsage2.IsLinked)
                    {
                        bFound = false;
                        ParameterValues saved = null;
                        // Existing values are cloned and then cleared, so the parameter starts
                        // empty. The clone is restored below only when neither docParms nor the
                        // report defaults give a value.
                        if (def.HasCurrentValue)
                        { // Parameterwerte sichern, in Paramlist immer vorhanden, aber beim Subreport zu beachten
                            saved = (ParameterValues)def.CurrentValues.Clone();
                            def.CurrentValues.Clear();
                        }
                        try
                        {
                            object value = null;
                            // The match on the Crystal parameter name is exact and case-sensitive,
                            // and the first matching FormParam wins.
                            if (docParms?.Count > 0)
                            {
                                bFound = false;
                                String CrystalParameter = def.ParameterFieldName;
                                foreach (FormParam fp in docParms)
                                {
                                    if (fp.name == CrystalParameter)
                                    { // Daten insbesondere der Arrays aufbereiten
                                        object val; // Wert, bereits von Filzter gesetzt
                                        // While printing, a FormParam's print_val takes precedence
                                        // over its display value when it is set.
                                        if (bPrinting && fp.print_val != null)
                                            val = fp.print_val;
                                        else
                                            val = fp.val;
                                        // For a discrete parameter an ArrayList becomes several
                                        // discrete values, for example {1, 2} gives two values;
                                        // any other object is passed as the single value.
                                        if (def.DiscreteOrRangeKind == CrystalDecisions.Shared.DiscreteOrRangeKind.DiscreteValue)
                                        { // Schlichter Wert
                                            System.Collections.ArrayList wa = val as System.Collections.ArrayList;
                                            if (wa != null)
                                            {
                                                CrystalDecisions.Shared.ParameterValues vals = new CrystalDecisions.Shared.ParameterValues();
                                                foreach (Object o in wa)
                                                {
                                                    CrystalDecisions.Shared.ParameterDiscreteValue val_ = new CrystalDecisions.Shared.ParameterDiscreteValue();
                                                    val_.Value = o;
                                                    vals.Add(val_);
                                                }
                                                value = vals;
                                            }
                                            else
                                                value = val;
                                        }
                                        else if (def.DiscreteOrRangeKind == CrystalDecisions.Shared.DiscreteOrRangeKind.RangeValue)
                                        { // Muss ArrayList mit sB/eB-Paar, daraus RangeValue für Parameterwert bilden
                                            // For a range parameter only an ArrayList with at
                                            // least two items works. For example, {10, 20} gives
                                            // the range 10 to 20 and further items are ignored.
                                            // Anything else leaves value null, so the defaults
                                            // below apply.
                                            if (val is ArrayList)
                                            {
                                                CrystalDecisions.Shared.ParameterValues vals = new CrystalDecisions.Shared.ParameterValues();
                                                CrystalDecisions.Shared.ParameterRangeValue val_ = new CrystalDecisions.Shared.ParameterRangeValue();

                                                ArrayList wa = val as ArrayList;
                                                if (wa.Count >= 2)
                                                {
                                                    val_.StartValue = wa[0];
                                                    val_.EndValue = wa[1];
                                                    vals.Add(val_);
                                                    value = vals;
                                                }
                                                else
                                                    System.Diagnostics.Trace.WriteLine("Nix1a", "FrmScan");
                                            }
                                            else
                                                System.Diagnostics.Trace.WriteLine("Nix1b", "FrmScan");
                                        }
                                        else
                                        { // Muss ArrayList mit ArrayList-zweiter-Ebene (gemäß RangeValue) auflösen
                                            // Mixed discrete/range parameters: each nested list
                                            // gives a range from its first two items, and any
                                            // other item a discrete value. For example, {5, {10,
                                            // 20}} gives the value 5 plus the range 10 to 20.
                                            System.Collections.ArrayList wa = val as System.Collections.ArrayList;
                                            if (wa != null)
                                            {
                                                CrystalDecisions.Shared.ParameterValues vals = new CrystalDecisions.Shared.ParameterValues();
                                                foreach (Object o in wa)
                                                {
                                                    if (o is System.Collections.ArrayList)
                                                    {
                                                        ArrayList wa2 = o as ArrayList;
                                                        CrystalDecisions.Shared.ParameterRangeValue val_ = new CrystalDecisions.Shared.ParameterRangeValue();
                                                        val_.StartValue = wa2[0];
                                                        val_.EndValue = wa2[1];
                                                        vals.Add(val_);
                                                    }
                                                    else
                                                    {
                                                        CrystalDecisions.Shared.ParameterDiscreteValue val_ = new CrystalDecisions.Shared.ParameterDiscreteValue();
                                                        val_.Value = o;
                                                        vals.Add(val_);
                                                    }
                                                }
                                                value = vals;
                                            }
                                            else
                                                System.Diagnostics.Trace.WriteLine("Nix2", "FrmScan");
                                        }
                                        bFound = true;
                                        break;
                                    }
                                }
                                if (!bFound)
                                    System.Diagnostics.Trace.WriteLine("Nix3: " + CrystalParameter, "FrmScan");
                            }


                            // Fallback order when docParms gave nothing: the report's first
                            // default value, then the saved current values, then a neutral value
                            // by type. The neutral values are false for booleans, the current time
                            // for date/time kinds, "" for strings and 0 for numbers and currency;
                            // other kinds stay unset.
                            if (value == null)
                            { // Default, z.B. $AdrTyp, Y oder N
                                if (def.DefaultValues.Count > 0)
                                {
                                    System.Diagnostics.Trace.WriteLineIf(logKernelBase, "$$DEFAULT");
                                    CrystalDecisions.Shared.ParameterValue val = def.DefaultValues[0];
                                    // A default range is wrapped in a ParameterValues collection;
                                    // a discrete default is unwrapped to its plain value.
                                    if (val.IsRange)
                                    {
                                        CrystalDecisions.Shared.ParameterValues pvs = new CrystalDecisions.Shared.ParameterValues();
                                        pvs.Add(val);
                                        value = pvs;
                                    }
                                    else
                                        value = ((CrystalDecisions.Shared.ParameterDiscreteValue)val).Value;
                                }
                                else if ((saved != null) && (saved.Count > 0))
                                {
                                    def.CurrentValues.AddRange(saved);
                                    // Restoring the saved values ends the work for this parameter,
                                    // so the type conversion and the assignment below are skipped.
                                    continue;
                                }
                                else
                                { // falls Default nicht angegeben, dann Anfangswert je nach Datentyp
                                    System.Diagnostics.Trace.WriteLineIf(logKernelBase, "$$DUMMY");
                                    switch (def.ParameterValueKind)
                                    {
                                        default:
                                            break;
                                        case CrystalDecisions.Shared.ParameterValueKind.BooleanParameter:
                                            value = false; break;
                                        case CrystalDecisions.Shared.ParameterValueKind.DateParameter:
                                        case CrystalDecisions.Shared.ParameterValueKind.DateTimeParameter:
                                        case CrystalDecisions.Shared.ParameterValueKind.TimeParameter:
                                            value = System.DateTime.Now; break;
                                        case CrystalDecisions.Shared.ParameterValueKind.StringParameter:
                                            value = ""; break;
                                        case CrystalDecisions.Shared.ParameterValueKind.NumberParameter:
                                        case CrystalDecisions.Shared.ParameterValueKind.CurrencyParameter:
                                            value = 0d; break;
                                    }
                                }
                            }
                            if (value != null)
                            {
                                // String parameters always receive text, for example the int 42
                                // becomes "42".
                                if (def.ValueType == CrystalDecisions.Shared.FieldValueType.StringField)
                                {
                                    if (!((value) is string))
                                        value = value.ToString();
                                }
                                else
                                {
                                    CrystalDecisions.Shared.FieldValueType ft = def.ValueType;
                                    if (
                                          (ft == CrystalDecisions.Shared.FieldValueType.NumberField) ||
                                          (ft == CrystalDecisions.Shared.FieldValueType.CurrencyField)
                                       )
                                    {
                                        // A number or currency range parameter is set to its whole
                                        // minimum-to-maximum range without bounds, and the
                                        // computed value is discarded.
                                        if (def.DiscreteOrRangeKind == CrystalDecisions.Shared.DiscreteOrRangeKind.RangeValue)
                                        {
                                            System.Diagnostics.Trace.WriteLineIf(logKernelBase, "$$DUMMY---Range");
                                            def.CurrentValues.AddRange
                                                (def.MinimumValue, def.MaximumValue,
                                                 CrystalDecisions.Shared.RangeBoundType.NoBound,
                                                 CrystalDecisions.Shared.RangeBoundType.NoBound);
                                            continue;
                                        }
                                        else if (value is decimal)
                                            value = Convert.ToDouble(value);
                                    }
                                }
                                // The main report takes the value through SetParameterValue by
                                // index. Subreports (basedoc set) get it added directly to the
                                // definition's CurrentValues.
                                if (basedoc == null)
                                { // Falls es sich um Subreport-Parameter handelt (basedoc!=null)
                                    rpd.SetParameterValue(i, value);
                                }
                                else
                                {
                                    def.CurrentValues.AddValue(value);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure affects only this parameter: the message gives its 1-based
                            // position and name, and the loop continues with the next one.
                            VerweisManager.SendeNachricht
                                (Sprachtools.Translate("Fehler beim Setzen des {0}. Parameters ({1}) aufgetreten.\r{2}", i + 1, def.Name, ex.Message),
                                 Sprachtools.Translate("FormularModul (.NET)"));
                        }
                    }
                }
            // Always returns null.
            return null;
        }

        /// <summary>
        /// Bricht die XML-Struktur auf Tabellenebene runter. (XML-Erweiterung in .net-Viewer)
        /// Untergeordnete Strukturen sollten nicht vorkommen.
        /// </summary>
        /// <param name="RepDoc"></param>
        /// <param name="dt"></param>
        private void SetParameterP(ReportDocument ReportDoc, bool bPrinting, bool SetLogonInfo, Dictionary<string, DataTable> dictTable, Dictionary<string, DataTable> sub_dictTables)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::SetParameterP", "|\\/|");

            // Every subreport object of the main report is opened and its parameters are set
            // first, with the main report as basedoc. Its tables are bound afterwards when
            // SetLogonInfo is true.
            foreach (CrystalDecisions.CrystalReports.Engine.ReportObject ro in ReportDoc.ReportDefinition.ReportObjects)
            {
                CrystalDecisions.CrystalReports.Engine.SubreportObject sro = ro as CrystalDecisions.CrystalReports.Engine.SubreportObject;

                if (sro != null)
                {
                    string SubreportName = sro.SubreportName;
                    Trace.WriteLine(SubreportName, "SubRpt");
                    ReportDocument Docu = sro.OpenSubreport(SubreportName);

                    SetParameter(Docu, bPrinting, ReportDoc, SubreportName);
                    if (SetLogonInfo)
                    {
                        DataTable dt;
                        // Subreport tables are looked up by the subreport name and then by its
                        // lowercased name without ".rpt", for example "Positionen.rpt" gives
                        // "positionen". A hit is passed on in a new map keyed by the table's own
                        // TableName.
                        if (
                               sub_dictTables.TryGetValue(Docu.Name, out dt)
                            || sub_dictTables.TryGetValue(Docu.Name.ToLower().Replace(".rpt", ""), out dt)
                           )
                        {
                            Dictionary<string, DataTable> d = new Dictionary<string, DataTable>();
                            d.Add(dt.TableName, dt);
                            Set_LogonInfo_XMLData(Docu, d);
                        }
                        else if ((sub_dictTables.Count == 1) && (Docu.Database.Tables.Count==1))
                        {
                            Set_LogonInfo_XMLData(Docu, sub_dictTables);
                        }
                        else if (
                               dictTable.TryGetValue(Docu.Name, out dt)
                            || dictTable.TryGetValue(Docu.Name.ToLower().Replace(".rpt", ""), out dt)
                           )
                        {
                            Dictionary<string, DataTable> d = new Dictionary<string, DataTable>();
                            d.Add(dt.TableName, dt);
                            Set_LogonInfo_XMLData(Docu, d);
                        }
                        else
                        {
                            DataTable dtTmp;
                            sub_dictTables.TryGetValue("VDALieferscheinZeile", out dtTmp);
                            foreach (Table tb in Docu.Database.Tables)
                            {
                                // For a subreport named VDALieferscheinZeile, when the subreport
                                // map has an entry of that name, a message is shown for each of
                                // its tables before the whole map is passed on.
                                if (Docu.Name.Equals("VDALieferscheinZeile") && (dtTmp != null))
                                {
                                    string msg = Sprachtools.Translate(@"DataSet für Tabelle '{0}' in Subreport '{1}' nicht gefunden.", tb.Name, Docu.Name);
                                    VerweisManager.SendeNachricht(msg);
                                    Trace.WriteLine(msg);
                                }
                            }
                            Set_LogonInfo_XMLData(Docu, sub_dictTables);
                        }
                    }
                }
            }
            // The main report's tables and parameters are handled after all subreports, and its
            // parameters come last of all.
            if (SetLogonInfo)
                Set_LogonInfo_XMLData(ReportDoc, dictTable);
            SetParameter(ReportDoc, bPrinting, null, null);
        }

        /// <summary>
        /// Übergibt die Daten des PrinterParams-Objektes an das ReportDocument-Held-Objekt des Reports. 
        /// </summary>
        /// <param name="PP"></param>
        public override bool WinToCR(ReportDocumentHolder RDH)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::WinToCR(1)", "|\\/|");
            // Uses the parameters already stored on the holder; a null holder throws here.
            return WinToCR(RDH, RDH.PP);
        }

        /// <summary>
        /// Übergibt die Daten des PrinterParams-Objektes an das ReportDocument-Held-Objekt des Reports. 
        /// </summary>
        /// <param name="PP"></param>
        public override bool WinToCR(ReportDocumentHolder RDH, PRINTER_PARAMS2 PP)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::WinToCR(2)", "|\\/|");

            // Missing or invalid printer settings, or a missing report, return false before
            // PrintOptions is touched.
            if (PP == null)
                return false;
            PrinterSettings ps = PP.PrtSet;
            if ((ps == null) || (!ps.IsValid))
                return false;

            // Zugriff auf das Reportdokument
            ReportDocument _RepDoc = GetReportDocument(RDH);
            if (_RepDoc == null)
                return false;

            try
            {
                var opt = _RepDoc.PrintOptions;

                Trace.WriteLine("=== WinToCR START ===");
                Trace.WriteLine($"Crystal VOR Änderung: NoPrinter={opt.NoPrinter}, PaperSize={opt.PaperSize}");

                // The printer name is written first, so the paper, tray and margin values below
                // apply to that printer.
                opt.NoPrinter = false;
                opt.PrinterName = PP.Druckername;
                // A duplex value the report rejects falls back to the printer's default duplex
                // mode.
                try
                {
                    opt.PrinterDuplex = Duplex_Win2CR(PP.Dplx);
                }
                catch
                {
                    opt.PrinterDuplex = CrystalDecisions.Shared.PrinterDuplex.Default;
                }
                opt.PaperOrientation = (PP.Querformat ? CrystalDecisions.Shared.PaperOrientation.Landscape : CrystalDecisions.Shared.PaperOrientation.Portrait);
                // The paper is given by its Kind from the selected paper size, the counterpart of
                // the numeric match in CRToWin.
                opt.PaperSize = Printers2.GetPaperSize(PP).Kind;
                Trace.WriteLine($"Crystal NACH PaperSize: {opt.PaperSize}, Orientation={opt.PaperOrientation}");
                int kind;
                // The tray number is read through the reflected "kind" field. On failure the user
                // is told, and the FormSource kind is used instead.
                try
                {
                    kind = Convert.ToInt32(fiPSrcKind.GetValue(Printers2.GetPaperSource(PP)));
                }
                catch
                {
                    VerweisManager.SendeNachricht
                    (Sprachtools.Translate("Der gewünschte Papiereinzug konnte nicht ermittelt werden.\nEs wird der Standardeinzug verwendet. (#RFLPREM)"), Sprachtools.Translate(" Achtung!"), MessageType.Information);
                    kind = (int)PaperSourceKind.FormSource;
                }
                // The raw number is cast straight to the Crystal enum, so tray numbers without a
                // named member are passed through unchanged.
                opt.PaperSource = (CrystalDecisions.Shared.PaperSource)kind;
                // Only user-defined margins are converted; otherwise the report keeps its own
                // margins.
                if (PP.Benutzerdef)
                { // Benutzerdefinierte Werte in 1/100 Inch
                    var Ptr = (CrystalDecisions.Shared.PageMargins)opt.PageMargins;
                    var Psi = ps.DefaultPageSettings; // PageBounds
                    Trace.WriteLine("Ränder-Berechnung: Benutzerdef=true");
                    Trace.WriteLine($"  Crystal PageMargins VOR: top={Ptr.topMargin}, bottom={Ptr.bottomMargin}, left={Ptr.leftMargin}, right={Ptr.rightMargin}");
                    Trace.WriteLine($"  Crystal PageContentWidth={opt.PageContentWidth}, PageContentHeight={opt.PageContentHeight}");

                    // d1 and d2 are the ratios of the report's full page width and height (margins
                    // plus content) to the printer paper size times 2.54; in landscape the paper's
                    // height and width swap roles. For example, a width sum of 21590 on paper 850
                    // wide gives 850 × 2.54 = 2159 and d1 = 10, so RandLinks 50 becomes a left
                    // margin of 500.
                    double d1 = Ptr.leftMargin + Ptr.rightMargin + opt.PageContentWidth;
                    double d2 = Ptr.topMargin + Ptr.bottomMargin + opt.PageContentHeight;
                    if (opt.PaperOrientation == CrystalDecisions.Shared.PaperOrientation.Landscape)
                    {
                        d1 /= (Psi.PaperSize.Height * 2.54);
                        d2 /= (Psi.PaperSize.Width * 2.54);
                    }
                    else
                    {
                        d1 /= (Psi.PaperSize.Width * 2.54);
                        d2 /= (Psi.PaperSize.Height * 2.54);
                    }

                    Trace.WriteLine($"  PaperSize: {Psi.PaperSize.Width}x{Psi.PaperSize.Height} (1/100 inch)");
                    Trace.WriteLine($"  Berechnungsfaktoren: d1={d1:F4}, d2={d2:F4}");
                    Trace.WriteLine($"  DB-Rand-Werte: Oben={PP.RandOben}, Unten={PP.RandUnten}, Links={PP.RandLinks}, Rechts={PP.RandRechts}");

                    CrystalDecisions.Shared.PageMargins ptrs = new CrystalDecisions.Shared.PageMargins()
                    {
                        topMargin = Convert.ToInt32(d2 * PP.RandOben),
                        leftMargin = Convert.ToInt32(d1 * PP.RandLinks),
                        rightMargin = Convert.ToInt32(d1 * PP.RandRechts),
                        bottomMargin = Convert.ToInt32(d2 * PP.RandUnten)
                    };
                    Trace.WriteLine($"  Berechnete Margins: top={ptrs.topMargin}, bottom={ptrs.bottomMargin}, left={ptrs.leftMargin}, right={ptrs.rightMargin}");
                    // The values the report actually keeps are read back and traced, since they
                    // may differ from those requested.
                    opt.ApplyPageMargins(ptrs);

                    // Nach der Änderung prüfen was Crystal Reports tatsächlich gesetzt hat
                    var MrgAfter = opt.PageMargins;
                    Trace.WriteLine($"  Crystal PageMargins NACH: top={MrgAfter.topMargin}, bottom={MrgAfter.bottomMargin}, left={MrgAfter.leftMargin}, right={MrgAfter.rightMargin}");
                    Trace.WriteLine($"  Crystal PageContentWidth={opt.PageContentWidth}, PageContentHeight={opt.PageContentHeight}");
                }
                else
                {
                    Trace.WriteLine("Ränder-Berechnung: Benutzerdef=false (keine Änderung)");
                }
                Trace.WriteLine("=== WinToCR ENDE ===");

                // The summary is only written to the trace and does not affect the report.
                String Info = "";
                Info += Sprachtools.Translate("Drucker: {0}", PP.Druckername) + Environment.NewLine;
                Info += Sprachtools.Translate("Papier: {0}", PP.Papiername) + Environment.NewLine;
                Info += Sprachtools.Translate("Papierquelle: {0}", PP.Papierquelle) + Environment.NewLine;
                Info += Sprachtools.Translate("FormularID: {0}", PP.FormID) + Environment.NewLine;
                Info += Sprachtools.Translate("Parameter: {0}", PP.Parameter) + Environment.NewLine;
                Info += Sprachtools.Translate("Schnelldruck: {0}", PP.Schnelldruck ? Sprachtools.Translate("Ja") : Sprachtools.Translate("Nein")) + Environment.NewLine;

                Trace.WriteLine(Info, "CrystalÜbergabe>>>");
            }
            catch (Exception ex)
            {
                // Any exception is only traced. Settings applied before the failure stay in the
                // report, and the method still returns true.
                string message = ex is System.Runtime.InteropServices.COMException ? "externer Fehler im Crystal Reports" : "Fehler";
                Trace.WriteLine("Es ist beim Setzen der Druckparameter ein " + message + " aufgetreten: " + ex.Message + " Die geänderten Einstellungen wurden nicht übernommen.");
            }
            return true;
        }

        /// <summary>
        /// Moves only the printer name into the report and leaves paper, tray, duplex and margins
        /// untouched. The PDF export uses it to switch to the PDF printer and back.
        /// </summary>
        public bool WinToCR_Lite(ReportDocumentHolder RDH, PRINTER_PARAMS2 PP)
        {
            Trace.WriteLineIf(logKernelBase, "KernelNET::WinToCR_Lite", "|\\/|");

            if (PP == null)
                return false;
            PrinterSettings ps = PP.PrtSet;
            if ((ps == null) || (!ps.IsValid))
                return false;

            // Zugriff auf das Reportdokument
            ReportDocument _RepDoc = GetReportDocument(RDH);
            if (_RepDoc == null)
                return false;

            try
            {
                //Beim Druck auf Drucker X geht die Vorschau mit diesem Aufruf auf Drucker Y.
                //Deshalb hier einen Lite-Modus eingefügt!!
                var opt = _RepDoc.PrintOptions;
                opt.NoPrinter = false;
                opt.PrinterName = PP.Druckername;
            }
            catch (Exception ex)
            {
                string message = ex is System.Runtime.InteropServices.COMException ? "externer Fehler im Crystal Reports" : "Fehler";
                Trace.WriteLine("Es ist beim Setzen der Druckparameter ein " + message + " aufgetreten: " + ex.Message + " Die geänderten Einstellungen wurden nicht übernommen.");
            }
            return true;
        }

        /// <summary>
        /// Builds a print job name. With a report title it returns "Crystal Reports - " plus the
        /// title, for example "Crystal Reports - Rechnung". Without a title it appends the file
        /// name of the report URI when that file exists. Any exception, such as a missing
        /// reflection handle, returns the part built so far.
        /// </summary>
        private string µGetPrintDocumentName(ReportDocument RepDoc, CrystalDecisions.CrystalReports.Engine.FormatEngine formatEngine)
        {
            string strResult = "Crystal Reports";
            try
            {
                string rptTitle = RepDoc.SummaryInfo.ReportTitle;
                if ((rptTitle != null) && (rptTitle.Length > 0))
                {
                    return strResult + " - " + rptTitle;
                }

                string rptUri = ((CrystalDecisions.Shared.IReportSource)miReportSource.Invoke(formatEngine, null)).GetReportUri();
                if (rptUri == null)
                {
                    return strResult;
                }

                string rptFilename = new Uri(rptUri).LocalPath;
                if (File.Exists(rptFilename))
                {
                    strResult += " - " + Path.GetFileName(rptFilename);
                }
            }
            catch { }

            return strResult;
        }

        /// <summary>
        /// Default is mapped by name; every other member is cast by its numeric value, so the two
        /// enums must use the same numbers for those members.
        /// </summary>
        public static PrinterDuplex Duplex_Win2CR(Duplex Dpx)
        {
            if (Dpx == Duplex.Default)
                return PrinterDuplex.Default;
            return (PrinterDuplex)Dpx;
        }

        /// <summary>
        /// Reverse of Duplex_Win2CR: Default by name, other members by number.
        /// </summary>
        public static Duplex Duplex_CR2Win(PrinterDuplex Dpx)
        {
            if (Dpx == PrinterDuplex.Default)
                return Duplex.Default;
            return (Duplex)Dpx;
        }
    }
}
