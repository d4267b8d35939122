/*
 * Wraps the Crystal Reports ActiveX runtime (CRAXDRT) behind the IKernel contract. One shared COM
 * Application object opens report files, and each opened report travels inside a
 * ReportDocumentHolder. The DataSet-based PrepareReport turns DataTables into ADO Recordsets. The
 * dictionary overload then applies printer settings, logs on or binds the tables of the main
 * report and of each subreport, and fills parameter fields from the document parameters kept in
 * docParms. CRToWin and WinToCR copy printer settings between the report and PRINTER_PARAMS2 in
 * each direction. COM references are released explicitly through DisposeDocument and Free.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ADODB;
using static ADODB.CursorLocationEnum;
using static System.Drawing.Printing.PrinterSettings;

using Daten;
using FormularModul.CRXI_PrintLib;
using WindowsControlLibrary;
using WindowsControlLibrary.Globalization;
using Tools;
using CallaTia;
using DatabaseLibrary;

namespace FormularModul.CRXI_R2
{
	/// <summary>
	/// ActiveX kernel. The explicit IKernel members at the end only forward to KernelBase, so those
	/// parts of the interface behave exactly as the base class does.
	/// </summary>
	public class KernelAx: KernelBase, IKernel
	{
		/// <summary>
		/// Shared COM application, created at most once by the static constructor. It stays null if
		/// creation threw or if the AppDomain was already closing, and then LoadFormularFromFile
		/// cannot open reports.
		/// </summary>
		public static readonly CRAXDRT.Application m_appl;
		/// <summary>
		/// Set to true just before the static constructor tries to create the application, and it
		/// stays true even if that creation throws.
		/// </summary>
		protected static bool firstInit;

		/// <summary>
		/// Runs once per AppDomain. A non-null "AppClosing" data slot means the domain is shutting
		/// down, so no COM object is created and m_appl stays null.
		/// </summary>
		static KernelAx()
		{
			if (AppDomain.CurrentDomain.GetData("AppClosing") == null)
			{
				if (m_appl == null)
				{
					Trace.WriteLine("Create CRAXDRT.Application", "KernelAx::.cctor");
					try
					{
						firstInit = true;
						m_appl = new CRAXDRT.Application();
					}
					catch (Exception ex)
					{
						// The exception is only traced. A failed creation therefore surfaces
						// later, on the first use of m_appl.
						Trace.WriteLine(ex.Message, "KernelAx::.cctor");
					}
				}
			}
			else
			{
				Trace.WriteLine("-- EXIT --", "KernelAx::.cctor");
			}
		}
		/// <summary>
		/// Parameter lookup keyed by parameter name, which SetParameter reads. Both PrepareReport
		/// overloads replace it. The internal overload stores the caller's dictionary as is, so
		/// name matching then uses the caller's comparer.
		/// </summary>
		private Dictionary<string, FormParam> docParms = new Dictionary<string, FormParam>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Only this constructor records StartTick. The flagged constructor below leaves it to the
		/// base class.
		/// </summary>
		internal KernelAx():
			base(CRViewerType.ActiveX)
		{
			StartTick = DateTime.Now;
			Trace.WriteLine("Laaaaaaaaaaaaaaaaden");
			Trace.WriteLineIf(logKernelBase, "KernelAx::.ctor(1)", "|\\/|");
		}
		internal KernelAx(bool bFormulartor):
			base(CRViewerType.ActiveX, bFormulartor)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::.ctor(2)", "|\\/|");
		}

		/// <summary>
		/// Builds a case-insensitive name-to-FormParam map. A null or empty list yields an empty
		/// map. Two entries whose names differ only in case make Add throw ArgumentException, and a
		/// non-FormParam element makes the foreach cast throw.
		/// </summary>
		private Dictionary<string, FormParam> ConvertFormParamList(ArrayList DocParams)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::ConvertFormParamList", "|\\/|");

			Dictionary<string, FormParam> dictParms = new Dictionary<string, FormParam>(StringComparer.OrdinalIgnoreCase);
			if (DocParams != null && DocParams.Count > 0)
			{
				foreach (FormParam d in DocParams)
				{
					dictParms.Add(d.name, d);
				}
			}

			return dictParms;
		}
		public Control CreateViewer()
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::CreateViewer", "|\\/|");
			// The viewer gets this kernel so that it can call back into it.
			return new AxReportViewer(this);
		}
		/// <summary>
		/// Reads the report's current printer setup into a fresh PRINTER_PARAMS2. It returns false,
		/// with pp possibly null, when the holder has no report, when the report is not a
		/// CRAXDRT.Report, or when Printers2 knows no such printer. An empty PrinterName means the
		/// report uses the default printer, so the standard printer's parameters are fetched
		/// instead.
		/// </summary>
		public bool CRToWin(ReportDocumentHolder RDH, out PRINTER_PARAMS2 pp)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::CRToWin", "|\\/|");

			pp = null;

			if (RDH.ReportDoc == null)
				return false;

			CRAXDRT.Report rpt = RDH.ReportDoc as CRAXDRT.Report;
			if (rpt == null)
				return false;

			if (rpt.PrinterName == "")
				pp = Printers2.GetPrinterParams(Printers2.StandardPrinterName);
			else
				pp = Printers2.GetPrinterParams(rpt.PrinterName);

			if (pp == null)
				return false;

			// Casts the report duplex value directly to Duplex, so the numeric values of both
			// enumerations must line up.
			pp.Dplx = (Duplex)rpt.PrinterDuplex;
			pp.Querformat = (rpt.PaperOrientation == CRAXDRT.CRPaperOrientation.crLandscape);

			// A negative margin leaves the value from Printers2 untouched. Non-negative margins
			// are scaled by f_i_mrgn, while WinToCR scales in the other direction with f_margin.
			if (rpt.TopMargin >= 0)
				pp.RandOben = Convert.ToInt32(rpt.TopMargin * f_i_mrgn);
			if (rpt.LeftMargin >= 0)
				pp.RandLinks = Convert.ToInt32(rpt.LeftMargin * f_i_mrgn);
			if (rpt.RightMargin >= 0)
				pp.RandRechts = Convert.ToInt32(rpt.RightMargin * f_i_mrgn);
			if (rpt.BottomMargin >= 0)
				pp.RandUnten = Convert.ToInt32(rpt.BottomMargin * f_i_mrgn);

			// Papiergröße
			int id = (int)rpt.PaperSize;
			// A positive paper-size id is matched against the RawKind of the printer's paper
			// sizes. For example, id 9 picks the size whose RawKind is 9. If no size matches, or
			// the id is 0 or less, the printer's default paper name is used.
			pp.Papiername = "";
			if (id > 0)
			{
				PaperSizeCollection psc = Printers2.GetPaperSizes(pp);
				foreach (PaperSize ps in psc)
				{
					if (ps.RawKind == id)
					{
						id = -1;
						pp.Papiername = ps.PaperName;
						break;
					}
				}
			}
			if (pp.Papiername == "")
				pp.Papiername = pp.PrtSet.DefaultPageSettings.PaperSize.PaperName; 

			// Papierquelle
			id = (int)rpt.PaperSource;
			// The paper source is matched by RawKind without a positive-id check. When nothing
			// matches, the printer's default source name is used.
			pp.Papierquelle = "";
			PaperSourceCollection psrcc = Printers2.GetPaperSources(pp);
			foreach (PaperSource psrc in psrcc)
			{
				if (psrc.RawKind == id)
				{
					pp.Papierquelle = psrc.SourceName;
					break;
				}
			}
			if (pp.Papierquelle == "")
				pp.Papierquelle = pp.PrtSet.DefaultPageSettings.PaperSource.SourceName;

			Trace.WriteLineIf(logKernelBase, "KernelAx::CRToWin <X>", "|\\/|");
			string z = "PRTN=" + pp.Druckername + 
				"|PSRC=" + pp.Papierquelle + 
				"|PNAM=" + pp.Papiername +
				"|DPLX=" + ((int)pp.Dplx).ToString() + 
				"|LNDS=" + (pp.Querformat ? 'T' : 'F') + 
				"|MRGT=" + pp.RandOben.ToString() + 
				"|MRGB=" + pp.RandUnten.ToString() + 
				"|MRGL=" + pp.RandLinks.ToString() + 
				"|MRGR=" + pp.RandRechts.ToString();

			return true;
		}
		/// <summary>
		/// Does nothing for a null holder or an empty holder. Otherwise it releases the COM report
		/// first and then clears the holder, so the holder never keeps a released wrapper.
		/// </summary>
		public override void DisposeDocument(ref ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::DisposeDocument(1)", "|\\/|");
			if (RDH != null && RDH.ReportDoc != null)
			{
				DisposeDocument(RDH.ReportDoc as CRAXDRT.Report);
				RDH.ClearDocument();
			}
		}
		/// <summary>
		/// ReleaseComObject lowers the wrapper's reference count, and the remaining count is
		/// traced. Any exception is swallowed and leaves 0 in the trace. A document that is not a
		/// CRAXDRT.Report arrives here as null and is ignored.
		/// </summary>
		public static void DisposeDocument(CRAXDRT.Report ReportDoc)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::DisposeDocument(2)", "|\\/|");
			if (ReportDoc != null)
			{
				int refCnt = 0;
				try
				{
					refCnt = Marshal.ReleaseComObject(ReportDoc);
				}
				catch { }
				Trace.WriteLineIf(logKernelBase, "KernelAx::DisposeDocument(2) (Res: " + refCnt.ToString() + ")", "|\\/|");
			}
		}
		/// <summary>
		/// Only Excel (data only, all pages, gridlines) and PDF (all pages) are supported. Any
		/// other format returns false before a destination is set. The options are written onto the
		/// report's own ExportOptions object, so they remain on the report after the export. RDH
		/// must not be null.
		/// </summary>
		public bool ExportToDisk(ReportDocumentHolder RDH, ExportFormatType2 Format, string Filename)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::ExportToDisk", "|\\/|");
			CRAXDRT.Report rpt = RDH.ReportDoc as CRAXDRT.Report;
			if (rpt == null)
				return false;

			CRAXDRT.ExportOptions exportOpts = rpt.ExportOptions;


			if (Format == ExportFormatType2.Excel)
			{
				exportOpts.ExcelShowGridlines = true;
				exportOpts.ExcelExportAllPages = true;
				exportOpts.ExcelUseConstantColumnWidth = false;
				exportOpts.FormatType = CRAXDRT.CRExportFormatType.crEFTExcelDataOnly;
			}
			else if (Format == ExportFormatType2.PortableDocFormat)
			{
				exportOpts.PDFExportAllPages = true;
				exportOpts.FormatType = CRAXDRT.CRExportFormatType.crEFTPortableDocFormat;
			}
			else
				return false;

			exportOpts.DestinationType = CRAXDRT.CRExportDestinationType.crEDTDiskFile;
			exportOpts.DiskFileName = Filename;

			try
			{
				Trace.WriteLine("EXPOOOORT +++");
				rpt.Export(false);
				Trace.WriteLine("EXPOOOORT ---");
			}
			catch (Exception exc)
			{
				VerweisManager.SendException(exc);
				// Breaks into the debugger only when one is attached. Without one, the method
				// simply returns false.
				if (Debugger.IsAttached)
					Debugger.Break();
				return false;
			}
			// Returns false when Export threw; the exception is passed to VerweisManager.
			return true;
		}
		/// <summary>
		/// Report must be a CRAXDRT.Report, or the property access fails on the null result of the
		/// cast. Names come back in ascending order by the default string comparer.
		/// </summary>
		public List<string> ExtractGroupFieldNames(object Report)
		{
			CRAXDRT.Report RPT = Report as CRAXDRT.Report;
			List<string> tmp = new List<string>(RPT.GroupNameFields.Count);
			foreach (CRAXDRT.GroupNameFieldDefinition GNFD in RPT.GroupNameFields)
			{
				tmp.Add(GNFD.GroupNameFieldName);
			}
			tmp.Sort();
			return tmp;
		}
		/// <summary>
		/// Same pattern as the group names, but read through the IReport interface: the parameter
		/// names are returned sorted.
		/// </summary>
		public List<string> ExtractParamFieldNames(object Report)
		{
			CRAXDRT.IReport RPT = Report as CRAXDRT.IReport;
			List<string> tmp = new List<string>(RPT.ParameterFields.Count);
			foreach (CRAXDRT.IParameterFieldDefinition PFD in RPT.ParameterFields)
			{
				tmp.Add(PFD.Name);
			}
			tmp.Sort();
			return tmp;
		}
		/// <summary>
		/// Each field name is stripped of its first and last character, and then every occurrence
		/// of "Table." is removed. For table Orders, a name whose outer characters wrap
		/// "Orders.Amount" becomes "Amount". A name shorter than two characters makes Substring
		/// throw.
		/// </summary>
		public List<string> ExtractTableFieldNames(object Table)
		{
			CRAXDRT.IDatabaseTable TABLE = Table as CRAXDRT.IDatabaseTable;
			List<string> tmp = new List<string>(TABLE.Fields.Count);
			string name;
			string tblPrefix = TABLE.Name + ".";
			foreach (CRAXDRT.IFieldDefinition FD in TABLE.Fields)
			{
				name = FD.Name;
				name = FD.Name.Substring(1, name.Length - 2);
				tmp.Add(name.Replace(tblPrefix, ""));
			}
			tmp.Sort();
			return tmp;
		}
		/// <summary>
		/// Returns the table objects themselves, in collection order and unsorted, for use with
		/// ExtractTableFieldNames.
		/// </summary>
		public ArrayList ExtractTables(object Report)
		{
			return ExtractTables(Report, false);
		}
		private ArrayList ExtractTables(object Report, bool Subreport)
		{
			CRAXDRT.IReport RPT = Report as CRAXDRT.IReport;
			ArrayList tmp = new ArrayList(RPT.Database.Tables.Count);
			foreach (CRAXDRT.IDatabaseTable TABLE in RPT.Database.Tables)
			{
				tmp.Add(TABLE);
			}
			return tmp;
		}
		/// <summary>
		/// Returns an empty string instead of throwing when the holder is null or holds no
		/// CRAXDRT.Report.
		/// </summary>
		public string GetKeywordsInReport(ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::GetKeywordsInReport", "|\\/|");
			if (RDH?.ReportDoc is CRAXDRT.Report rpt)
				return rpt.KeywordsInReport;
			return "";
		}
		/// <summary>
		/// Returns null unless the holder contains a managed engine ReportDocument. Holders created
		/// by this kernel contain a CRAXDRT.Report, so for them the result is null.
		/// </summary>
		public CrystalDecisions.CrystalReports.Engine.ReportDocument GetReportDocument(ReportDocumentHolder RDH)
		{
			return RDH?.ReportDoc as CrystalDecisions.CrystalReports.Engine.ReportDocument;
		}
		/// <summary>
		/// Maps each subreport name, ignoring case, to its opened subreport. A repeated name makes
		/// Add throw. Section and object counters start at 1 and are used only in the trace output.
		/// </summary>
		private Dictionary<string, CRAXDRT.Report> GetSubreports(CRAXDRT.Report ReportDoc)
		{
			Dictionary<string, CRAXDRT.Report> dict = new Dictionary<string, CRAXDRT.Report>(StringComparer.OrdinalIgnoreCase);

			int idxSec = 0;
			int idxObj;
			foreach (CRAXDRT.ISection sec in ReportDoc.Sections)
			{
				idxSec++;
				idxObj = 0;
				foreach (CRAXDRT.IReportObject obj in sec.ReportObjects)
				{
					idxObj++;

					if (obj is CRAXDRT.SubreportObject)
					{
						CRAXDRT.SubreportObject srptObj = obj as CRAXDRT.SubreportObject;
						dict.Add(srptObj.SubreportName, srptObj.OpenSubreport());

						Trace.WriteLine(idxSec.ToString() + " <> " + idxObj.ToString(), ">>>");
					}

				} // for
			} // for

			return dict;
		}
		/// <summary>
		/// Picks printer parameters in a fixed order of priority. First comes a clone of the
		/// holder's PP, so the original stays unchanged until the transfer succeeds. Next come the
		/// saved parameters from LoadPrinterParams, and last the report's own settings read through
		/// CRToWin. The chosen parameters are stored in RDH.PP only when WinToCR accepts them.
		/// </summary>
		public bool InitPrinterSettings(ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::InitPrinterSettings", "|\\/|");

			PRINTER_PARAMS2	PP = null;

			//	-------------------------
			// Wenn Printerparameter im RDH vorhanden, dann Kopie erzeugen
			//	-------------------------
			if (RDH.PP != null)
				PP = (PRINTER_PARAMS2)RDH.PP.Clone();
			//	-------------------------
			// Sicherung-PP in DB lesen und, falls vorhanden, das geschnappte
			// als PP in RDH übernehmen
			//	-------------------------
			else if (!LoadPrinterParams(RDH, false, out PP))
			{
				//	-------------------------
				// Aktuelle Parameter aus Report lesen, ist die Rückgabe false,
				// dann können wir uns keine Printerparameter beschaffen
				//	-------------------------
				if (!CRToWin(RDH, out PP))
					return false;
			}

			//	-------------------------
			// An Report-Engine übertragen
			//	-------------------------
			if (WinToCR(RDH, PP))
			{
				// Assigning the parameters only after a successful transfer means a failed WinToCR
				// leaves RDH.PP exactly as it was.
				RDH.PP = PP;
				return true;
			}

			//	-------------------------
			// Wenn wir bisher noch keine Parameter haben, ist Ende
			//	-------------------------
			return false;
		}
		/// <summary>
		/// Requires m_appl to have been created by the static constructor. The holder records the
		/// file name, the parameter name and the form id next to the opened report.
		/// </summary>
		public override ReportDocumentHolder LoadFormularFromFile(string FileName, string ParamName, int FormID)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::LoadFormularFromFile", "|\\/|");
			CRAXDRT.Report Rpt = (CRAXDRT.Report)m_appl.OpenReport(FileName, null);
			ReportDocumentHolder RDH = new ReportDocumentHolder(CRViewerType.ActiveX, Rpt, FileName, ParamName, FormID);
			return RDH;
		}
		/// <summary>
		/// Steps in order: reset the warnings and login state, apply printer settings, set the
		/// title, install docParms, open the message cache, bind and parameterize the main report,
		/// do the same for each subreport, set preview mode, and collect the warnings. It returns
		/// false only when the holder does not contain a CRAXDRT.Report.
		/// </summary>
		internal bool PrepareReport(ReportDocumentHolder RDH, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, Dictionary<string, Recordset> dictTable, Dictionary<string, Dictionary<string, Recordset>> sub_dictTables, Dictionary<string, FormParam> DocParms, string ReportName)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::PrepareReport(2)", "|\\/|");

			warnings = "";
			Trace.WriteLine("##### CLEAR Warnings #####");
			// Reset so that the first successful ODBC connectivity test in this run sets it again.
			loginTableOK = false;

			if (!(RDH.ReportDoc is CRAXDRT.Report Rpt))
				return false;

			// The result is ignored. If no printer parameters can be obtained, preparation
			// continues with the report's existing printer setup.
			InitPrinterSettings(RDH);

			if (ReportName != null)
				Rpt.ReportTitle = ReportName;

			// Must be assigned before the SetParameter calls below, which read docParms.
			docParms = DocParms;

			// Messages gathered between BeginCache and EndCache are copied into warnings at the
			// end. The translated context text is set on the cache before any binding starts.
			ProtokollCache.BeginCache(false);
			ProtokollCache.SetKontext(Sprachtools.Translate("Folgende Ereignisse können die Anzeige des Berichtes verhindern:"));

			// Hauptbericht
			Set_LogonInfo_XMLData(Rpt, dictTable, null);
			// The returned index-to-name map is not needed here and is discarded.
			SetParameter(RDH, false); 

			// Unterberichte
			int idxSec = 0;
			int idxObj;
			Dictionary<string, Recordset> tbl_dictTables;
			CRAXDRT.Report Srpt;
			CRAXDRT.ISubreportObject iSrpt;
			foreach (CRAXDRT.ISection sec in Rpt.Sections)
			{
				idxSec++;
				idxObj = 0;
				foreach (CRAXDRT.IReportObject obj in sec.ReportObjects)
				{
					idxObj++;

					if (obj is CRAXDRT.SubreportObject)
					{
						iSrpt = obj as CRAXDRT.ISubreportObject;
						Srpt = iSrpt.OpenSubreport();
						string subRptName = iSrpt.SubreportName;

						// Subreport data is looked up first by the subreport name, then by the
						// lowercased name with ".rpt" removed (so "Detail.RPT" becomes "detail").
						// Otherwise, when exactly one data entry exists and the subreport has
						// exactly one table, that entry is used. If all of these fail, null is
						// passed, which still logs ODBC and query tables on but reports ADO,
						// field-definition and XML tables as unknown DLLs.
						if (sub_dictTables.TryGetValue(iSrpt.SubreportName, out tbl_dictTables) ||
							sub_dictTables.TryGetValue(iSrpt.SubreportName.ToLower().Replace(".rpt", ""), out tbl_dictTables))
							Set_LogonInfo_XMLData(Srpt, tbl_dictTables, subRptName);
						else if (sub_dictTables.Count == 1 && Srpt.Database.Tables.Count == 1)
						{
							// Reads the only value in the dictionary. Count was checked to be 1
							// just above.
							Dictionary<string, Dictionary<string, Recordset>>.ValueCollection.Enumerator iter = sub_dictTables.Values.GetEnumerator();
							iter.MoveNext();
							Set_LogonInfo_XMLData(Srpt, iter.Current, subRptName);
						}
						else
							Set_LogonInfo_XMLData(Srpt, null, subRptName);

						// A temporary holder wraps the subreport only so that SetParameter can run
						// on it. Subreport parameters are filled from the same docParms as the
						// main report.
						ReportDocumentHolder RDH2 = new ReportDocumentHolder(CRViewerType.ActiveX, Srpt, "", "", 0);
						SetParameter(RDH2, false);
						Trace.WriteLine(idxSec.ToString() + " <> " + idxObj.ToString(), ">>>");
					}
				}
			}
			// The kernel's preview flag is copied first, and the license check below can then
			// force it on.
			RDH.PreviewMode = PreviewMode;

			if (Lizenzen.IsZephirDemoDongle)
			{
				RDH.PreviewMode = true;
			}

			Trace.WriteLine("##### SET Warnings #####");
			// The cache is read before EndCache, which ends the collection started above.
			warnings = ProtokollCache.Messages;
			ProtokollCache.EndCache(false);

			Trace.WriteLine("Prep. Report --");
			return true;
		}
		/// <summary>
		/// Converts each DataTable into an ADO Recordset keyed by table name, ignoring case. A null
		/// dataSet leaves the main report with no data entries, so its data-bound tables are
		/// reported as not found.
		/// </summary>
		public override bool PrepareReport(ReportDocumentHolder RDH, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet dataSet, SubreportDataSource[] subReportDataSources, ArrayList DocParams, string ReportName)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::PrepareReport(1)", "|\\/|");

			// DataTable to AdoDB
			Dictionary<string, Recordset> dictTable = new Dictionary<string, Recordset>(StringComparer.OrdinalIgnoreCase);
			if (dataSet != null)
			{
				foreach (DataTable dt in dataSet.Tables)
					dictTable.Add(dt.TableName, AxCrystalHelper.ConvertToADORecordSet(dt));
			}
			
			// Übertragung der übergeben SrpDataSource an das Dictionary
			Dictionary<string, Dictionary<string, Recordset>> sub_dictTables = new Dictionary<string, Dictionary<string, Recordset>>(StringComparer.OrdinalIgnoreCase);
			// Each SubreportDataSource adds one entry under its SubReport name. A DataTable
			// source, or the first table of a non-empty DataSet source, fills that entry. Any
			// other source adds an empty dictionary, and its tables are then logged as not found.
			// A repeated SubReport name, ignoring case, makes Add throw.
			if (subReportDataSources != null)
			{
				foreach (SubreportDataSource ds in subReportDataSources)
				{
					var dictionary = new Dictionary<string, Recordset>(StringComparer.OrdinalIgnoreCase);
					if (ds.DataSource is DataTable)
					{
						DataTable dt = ds.DataSource as DataTable;
						dictionary.Add(dt.TableName, AxCrystalHelper.ConvertToADORecordSet(dt));
					}
					else if (ds.DataSource is DataSet && (ds.DataSource as DataSet).Tables.Count > 0)
					{
						DataTable dt = (ds.DataSource as DataSet).Tables[0];
						dictionary.Add(dt.TableName, AxCrystalHelper.ConvertToADORecordSet(dt));
					}
					
					sub_dictTables.Add(ds.SubReport, dictionary);
				}
			}
			// Converted here so that the internal overload receives a case-insensitive map.
			docParms = ConvertFormParamList(DocParams);
			return PrepareReport(RDH, DatenbankAnmeldung, KomplettesDataset, ReportDocumentErzeugt, dictTable, sub_dictTables, docParms, ReportName);
		}
		/// <summary>
		/// Page bounds of 0 are raised to 1, so parameters without a page range print page 1 only.
		/// The change is made on RDH.PP itself and therefore persists.
		/// </summary>
		protected override void PrintToFile(ReportDocumentHolder RDH, string Filename)
		{
			PRINTER_PARAMS2 pp = RDH.PP;
			if (pp.SeiteAnfang == 0) pp.SeiteAnfang = 1;
			if (pp.SeiteEnde == 0) pp.SeiteEnde = 1;
			((CRAXDRT.Report)RDH.ReportDoc).PrintOutEx(false, pp.Kopien, pp.Sortieren, pp.SeiteAnfang, pp.SeiteEnde, Filename);
		}
		/// <summary>
		/// The fax path is taken only when fax mode is on, a fax license exists, an e-mail header
		/// is set, and the printer name contains both marker words in any case. In that path the
		/// report is printed to a temporary file, which is handed with the header data to
		/// ZFormatEngine instead of being printed directly.
		/// </summary>
		protected override void PrintToPrinter(ReportDocumentHolder RDH)
		{
			PRINTER_PARAMS2 pp = RDH.PP;
			if (pp.Faxmodus && this.FaxLizenz && this.EmailHeader != null)
			{
				if (pp.Druckername.ToLower().Contains("tobit") && pp.Druckername.ToLower().Contains("faxware"))
				{
					StructFAX s = new StructFAX();

					s.Druckername = pp.Druckername;

					s.Betreff = this.EmailHeader.Betreff.Trim();
					s.Username = this.EmailHeader.Absender.DisplayName.Trim();
					s.ZielNummer = this.EmailHeader.Fax.Trim();

					// Temporäre Datei für den Faxdruck
					s.Filename = Path.GetTempPath() + "~T1~" + Guid.NewGuid().ToString().Replace("-", "") + ".tmp";
					PrintToFile(RDH, s.Filename);

					ZFormatEngine.TobitFAX(s);
					return;
				}
			}
			// Applies the same raising of zero page bounds as PrintToFile, which the fax path
			// above already received through that call.
			if (pp.SeiteAnfang == 0) pp.SeiteAnfang = 1;
			if (pp.SeiteEnde == 0) pp.SeiteEnde = 1;
			((CRAXDRT.Report)RDH.ReportDoc).PrintOut(false, pp.Kopien, pp.Sortieren, pp.SeiteAnfang, pp.SeiteEnde);
		}
		/// <summary>
		/// Searches sections in their order and stops at the first section whose name starts with
		/// "D". It returns the text of the first text object whose name equals ControlCode,
		/// ignoring case, and an empty string when there is no match or the input is missing.
		/// </summary>
		protected override string SearchControlCode(ReportDocumentHolder RDH, string ControlCode)
		{
			if (RDH != null && RDH.ReportDoc != null && !string.IsNullOrEmpty(ControlCode))
			{
				foreach (CRAXDRT.Section section in (RDH.ReportDoc as CRAXDRT.Report).Sections)
				{
					if (section.Name.StartsWith("D"))
						break;
					foreach (CRAXDRT.IReportObject reportObject in section.ReportObjects)
					{
						if (reportObject is CRAXDRT.ITextObject && string.Compare((reportObject as CRAXDRT.ITextObject).Name, ControlCode, true) == 0)
							return (reportObject as CRAXDRT.ITextObject).Text;
					}
				}
			}
			return "";
		}
		/// <summary>
		/// Discards any saved data first so the report reads fresh data. Each table is then handled
		/// according to its driver DLL. ODBC-type tables get a logon. Query-driver tables have
		/// their saved-properties flag forced to "0" and also get a logon. ADO, field-definition
		/// and XML tables are bound to a Recordset. Any other driver only produces an info message.
		/// </summary>
		private void Set_LogonInfo_XMLData(CRAXDRT.Report ReportDoc, Dictionary<string, Recordset> dictTables, string SubRptName)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::Set_LogonInfo_XMLData", "|\\/|");

			try
			{	// HasSavedData wirft Exception, wenn auf ein Speicherziel zugegriffen wurde, das gelöscht wurde,
				// oder wenn SaveDataWithReport auf false gesetzt ist.
				if (ReportDoc.HasSavedData)
					ReportDoc.DiscardSavedData();
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(logKernelBase, ex.Message, "KernelAx::Set_LogonInfo_XMLData(DiscardSavedData)");
			}

			// Tables are addressed by 1-based index. An exception on one table is traced, and the
			// loop moves on to the next table.
			int sectionCount = ReportDoc.Database.Tables.Count;
			string msg;
			for (int i = 1; i <= sectionCount; i++)
			{
				try
				{
					CRAXDRT.DatabaseTable dbTable = ReportDoc.Database.Tables[i];
					string dllName = dbTable.DllName.ToLowerInvariant();
					// The DLL name is lowercased first, so the exact comparison here is
					// case-insensitive. The substring search ignores case on its own.
					if (dllName == "crdb_odbc.dll" || dllName.IndexOf("XXXquery", StringComparison.OrdinalIgnoreCase) != -1)
					{
						((CRAXDRT.IDatabaseTable)dbTable).SetLogOnInfo(BuildDSN(), dbConn.Database, dbConn.User, dbConn.Password);

						// Tables with qualifiers get their own location, sub-location and connect
						// buffer written back after the logon.
						if (dbTable.Qualifiers.Count > 0)
							dbTable.SetTableLocation(dbTable.Location, dbTable.SubLocation, dbTable.ConnectBufferString);

						// Connectivity is tested only until one test succeeds. Later tables in the
						// same run skip the test.
						if (!loginTableOK)
						{
							loginTableOK = dbTable.TestConnectivity(); // Anmeldung valide?
						}
					}
					else if (dllName == "crdb_query.dll")
					{
						// If the saved-properties entry exists, it is replaced with the value "0".
						// Delete and Add are used because the value is not changed in place.
						foreach (string name in (string[])dbTable.ConnectionProperties.NameIDs)
						{
							if (name == "Use Saved Properties")
							{
								dbTable.ConnectionProperties.Delete("Use Saved Properties");
								dbTable.ConnectionProperties.Add("Use Saved Properties", "0");
								break;
							}
						}

						// Machen wir ein Dummy rein.
						dbTable.ConnectionProperties.Add("Gaga", "Raga");

						((CRAXDRT.IDatabaseTable)dbTable).SetLogOnInfo(BuildDSN(), dbConn.Database, dbConn.User, dbConn.Password);
					}
					else if ((string.CompareOrdinal(dllName, 0, "crdb_ado", 0, 8) == 0 || dllName == "crdb_fielddef.dll" || dllName == "crdb_xml.dll") && dictTables != null)
					{
						// Nach Tabellennamen
						Recordset ADODS;
						// Matching order is the table name, then the text after the last '/' of
						// Location ("a/b/Orders" gives "Orders"), then the single-table rule. Each
						// success continues with the next table, so only a table that matches none
						// of them is logged.
						if (dictTables.TryGetValue(dbTable.Name, out ADODS))
						{
							((CRAXDRT.IDatabaseTable)dbTable).SetDataSource(ADODS, adUseClient);
							continue;
						}

						// Nach dem letzten Teil der Location
						string location = dbTable.Location;
						if (location != null)
						{
							string[] sa = location.Split(new char[] { '/' });
							if (sa.Length != 0 && dictTables.TryGetValue(sa[sa.Length - 1], out ADODS))
							{
								((CRAXDRT.IDatabaseTable)dbTable).SetDataSource(ADODS, adUseClient);
								continue;
							}
						}

						// Genau eine Tabelle auf beiden Seiten
						if (dictTables.Count == 1 && ReportDoc.Database.Tables.Count == 1)
						{
							// With exactly one table on each side, the names are ignored and the
							// one Recordset is bound.
							Dictionary<string, Recordset>.ValueCollection.Enumerator iter = dictTables.Values.GetEnumerator();
							iter.MoveNext();
							((CRAXDRT.IDatabaseTable)dbTable).SetDataSource(iter.Current, adUseClient);
							continue;
						}

						// The message names the subreport when there is one, and it goes only to
						// the log file as an info message.
						if (string.IsNullOrEmpty(SubRptName))
							msg = Sprachtools.Translate("DataSet für Tabelle '{0}' im Hauptbericht nicht gefunden.", dbTable.Name);
						else
							msg = Sprachtools.Translate("DataSet für Tabelle '{0}' in Unterbericht '{1}' nicht gefunden.", dbTable.Name, SubRptName);
						VerweisManager.SendMessage(msg, null, MessageType.Info, null, null, MessageOutput.LogFile);
						Trace.WriteLine(msg);
					}
					else
					{
						// Also reached by ADO, field-definition and XML tables when dictTables is
						// null, as happens for subreports without matching data.
						if (string.IsNullOrEmpty(SubRptName))
							msg = Sprachtools.Translate("Unbekannte DLL '{0}' für Tabelle '{1}'  im Hauptbericht.", dllName, dbTable.Name);
						else
							msg = Sprachtools.Translate("Unbekannte DLL '{0}' für Tabelle '{1}' in Unterbericht '{2}'.", dllName, dbTable.Name, SubRptName);
						VerweisManager.SendMessage(msg, null, MessageType.Info, null, null, MessageOutput.LogFile);
						Trace.WriteLine(msg);
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message, "KernelAx::Set_LogonInfo_XMLData");
				}
			}
		}
		/// <summary>
		/// Empty body. Logon data for this kernel comes from dbConn inside Set_LogonInfo_XMLData.
		/// </summary>
		[Obsolete("Nur für die Kompatibilität mit den alten Kernel")]
		public void SetLogOnInfo(ref ReportDocumentHolder RDH, string User, string Password)
		{
		}
		public void SetParameter(bool bPrinting, ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::SetParameter(1)", "|\\/|");

			if (RDH == null)
				return;

			Trace.WriteLine("BREAK: TODO Code vervollständigen!!!");
			System.Diagnostics.Debugger.Break();
			if (!(RDH.ReportDoc is CRAXDRT.Report))
				throw new ArgumentException("Typ 'CRAXDRT.Report' erwartet");

		}
		/// <summary>
		/// For each parameter field (1-based), it remembers the first current value and clears the
		/// field. It then applies the matching docParms entry as a discrete value, a value list or
		/// a range, or else falls back to a default, the previous value or a typed dummy. Errors
		/// are logged per field. The returned map holds the field index and name for fields set
		/// from docParms as a single value or as a range.
		/// </summary>
		public Dictionary<int, string> SetParameter(ReportDocumentHolder RDH, bool bPrinting)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::SetParameter(2)", "|\\/|");
			CRAXDRT.Report Rpt = RDH.ReportDoc as CRAXDRT.Report;
			if (Rpt == null)
				throw new ArgumentException("Typ 'CRAXDRT.Report' erwartet");

			FormParam p;
			object val, valX;
			string key;
			Dictionary<int, string> iEvalProtektion = new Dictionary<int, string>();
			int parTyp;

			ArrayList vals;
			CRAXDRT.ParameterFieldDefinitions parmFlds = Rpt.ParameterFields;
			for (int i = 1; i <= parmFlds.Count; i++)
			{
				CRAXDRT.ParameterFieldDefinition parmFld = parmFlds[i];

				// Unterberichtsparameter mit Sonderzeichen im Namen überspringen
				if (parmFld.ReportName == "" || parmFld.ParameterFieldName.IndexOfAny(cc_skip) == -1)
				{
					if (parmFld.ParameterFieldName.StartsWith("Pm-") && !System.Diagnostics.Debugger.IsAttached && Lizenzen.CheckExtendedFeature(99999))
					{
						System.Diagnostics.Debugger.Break();
					}

					val = null;

					object init = null;
					// The first current value is kept as init so it can be restored when neither
					// docParms nor defaults supply one. Multiple values are switched on for the
					// clear and restored afterwards.
					if (parmFld.IsCurrentValueSet)
					{
						if (parmFld.NumberOfCurrentValues > 0)
						{
							init = parmFld.GetNthCurrentValue(1);
						}

						bool bAllowMultiValues = parmFld.EnableMultipleValues;
						parmFld.EnableMultipleValues = true;
						parmFld.ClearCurrentValueAndRange();
						parmFld.EnableMultipleValues = bAllowMultiValues;
					}

					valX = null;
					try
					{
						if (docParms != null && docParms.Count > 0)
						{
							key = parmFld.ParameterFieldName;
							if (docParms.TryGetValue(key, out p))
							{
								// When printing, print_val takes precedence over val, but only if
								// print_val is set.
								if (bPrinting && p.print_val != null)
									val = p.print_val;
								else
									val = p.val;

								// crDiscreteValue gives 1. Every other kind falls through to 3,
								// and then both the discrete block (bit 1) and the range block
								// (bit 2) below run.
								if (parmFld.DiscreteOrRangeKind == CRAXDRT.CRDiscreteOrRangeKind.crDiscreteValue)
									parTyp = 1;
								else if (parmFld.DiscreteOrRangeKind == CRAXDRT.CRDiscreteOrRangeKind.crDiscreteValue)
									parTyp = 2;
								else
									parTyp = 3;

								// A list paired with type 3 yields its third element, if present,
								// as the single value; [low, high, single] gives single. A
								// non-empty list for a discrete field adds every element as a
								// current value and moves to the next field. Any non-list value is
								// used as is.
								if ((parTyp & 1) == 1)
								{
									if (val is ArrayList)
									{
										vals = val as ArrayList;
										if (parTyp == 3)
										{
											if (vals.Count >= 3)
												valX = vals[2];
										}
										else if (vals.Count > 0)
										{
											foreach (object v in val as ArrayList)
											{
												parmFld.AddCurrentValue(v);
											}
											continue;
										}
									}
									else
									{
										valX = val;
									}

									if (valX != null)
										iEvalProtektion.Add(i, p.name);
								}

								// A list with at least two elements becomes a range from element 0
								// to element 1, excluding both bounds as the enum name states. It
								// overwrites the map entry added by the discrete block and moves
								// to the next field.
								if ((parTyp & 2) == 2)
								{
									if (val is ArrayList)
									{
										vals = val as ArrayList;
										if (vals.Count >= 2)
										{
											parmFld.AddCurrentRange(vals[0], vals[1], CRAXDRT.CRRangeInfo.crRangeNotIncludeUpperLowerBound);
											iEvalProtektion[i] = p.name;
											continue;
										}
										else
										{
											Trace.WriteLine("Nix1a", "FrmScan");
										}
									}
									else
									{
										Trace.WriteLine("Nix1b", "FrmScan");
									}
								}
							}
							else
							{
								Trace.WriteLine("Nix3: " + key, "FrmScan");
							}
						}
						// Fallback when no value came from docParms. The first default value is
						// used, else the remembered init is set directly, else a dummy by type:
						// false, 0, 0.0, the current time, or an empty string. Any other type
						// leaves valX null, and the field stays cleared.
						if (valX == null)
						{
							if (parmFld.NumberOfDefaultValues > 0)
							{
								Trace.WriteLineIf(logKernelBase, "$$DEFAULT");
								valX = parmFld.GetNthDefaultValue(1);
							}
							else if (init != null)
							{
								((CRAXDRT.IParameterFieldDefinition)parmFld).SetCurrentValue(init, parmFld.ValueType);
							}
							else
							{
								Trace.WriteLineIf(logKernelBase, "$$DUMMY");
								switch (parmFld.ValueType)
								{
									case CRAXDRT.CRFieldValueType.crBooleanField:
										valX = false;
										break;
									case CRAXDRT.CRFieldValueType.crInt8sField:
									case CRAXDRT.CRFieldValueType.crInt8uField:
									case CRAXDRT.CRFieldValueType.crInt16sField:
									case CRAXDRT.CRFieldValueType.crInt16uField:
									case CRAXDRT.CRFieldValueType.crInt32sField:
									case CRAXDRT.CRFieldValueType.crInt32uField:
										valX = 0;
										break;
									case CRAXDRT.CRFieldValueType.crNumberField:
									case CRAXDRT.CRFieldValueType.crCurrencyField:
										valX = 0.00;
										break;
									case CRAXDRT.CRFieldValueType.crDateField:
									case CRAXDRT.CRFieldValueType.crTimeField:
									case CRAXDRT.CRFieldValueType.crDateTimeField:
										valX = DateTime.Now;
										break;
									case CRAXDRT.CRFieldValueType.crStringField:
										valX = "";
										break;
								}
							}
						}

						// Converts valX to the field's type. Strings go through ToString, and
						// dates and times pass through GetDatePart and GetTimePart. Numbers and
						// currency become double; for example, the int 5 becomes 5.0.
						if (valX != null)
						{
							
							if (parmFld.ValueType == CRAXDRT.CRFieldValueType.crStringField)
							{
								if (!(valX is string))
									valX = valX.ToString();
							}
							else if (parmFld.ValueType == CRAXDRT.CRFieldValueType.crDateField)
							{
								valX = GetDatePart(valX);
							}
							else if (parmFld.ValueType == CRAXDRT.CRFieldValueType.crTimeField)
							{
								valX = GetTimePart(valX);
							}
							else if (parmFld.ValueType == CRAXDRT.CRFieldValueType.crNumberField || parmFld.ValueType == CRAXDRT.CRFieldValueType.crCurrencyField)
							{
								// A number or currency field of range kind gets its
								// minimum-to-maximum range instead of the single value. For
								// example, a dummy 0.00 for such a field is replaced by that
								// range.
								if (parmFld.DiscreteOrRangeKind == CRAXDRT.CRDiscreteOrRangeKind.crRangeValue)
								{
									// Bei Bereichsparametern wird der Standardbereich eingefügt
									Trace.WriteLineIf(logKernelBase, "$$DUMMY---Range");
									parmFld.AddCurrentRange(parmFld.MinimumValue, parmFld.MaximumValue, CRAXDRT.CRRangeInfo.crRangeNotIncludeUpperLowerBound);
									continue;
								}

								if (!(valX is double || valX is float))
									valX = Convert.ToDouble(valX);
							}

							((CRAXDRT.IParameterFieldDefinition)parmFld).SetCurrentValue(valX, parmFld.ValueType);
						}

					}
					catch (Exception ex)
					{
						// The field's value type and the failing value are added to the message,
						// which goes to the log file. The loop then continues with the next
						// parameter.
						string str = "";
						if (parmFld != null)
							str += "pfd: " + parmFld.ValueType.ToString() + "\r";
						if (valX != null)
							str += "Value: " + valX.ToString() + " / " + valX.GetType().ToString() + "\r";
						Trace.WriteLine(ex.Message, "SetParameter");
						VerweisManager.SendMessage(
							Sprachtools.Translate(
							"Fehler beim Setzen des {0}. Parameters ({1}) aufgetreten.\r{2}\r{3}",
							(i + 1), parmFld.Name, ex.Message, str),
							Sprachtools.Translate("FormularModul (AX)"),
							MessageType.Info,
							null, null,
							MessageOutput.LogFile
							);
					}
				}
			}

			return iEvalProtektion;
		}
		/// <summary>
		/// Transfers the holder's own printer parameters and fails when RDH.PP is null.
		/// </summary>
		public override bool WinToCR(ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::WinToCR(1)", "|\\/|");
			return WinToCR(RDH, RDH.PP);
		}
		/// <summary>
		/// Returns false for null parameters, invalid PrinterSettings, a non-CRAXDRT document, or
		/// an empty printer name after selection. Exceptions later in the block are caught and true
		/// is still returned, so true does not guarantee that every setting was applied.
		/// </summary>
		public override bool WinToCR(ReportDocumentHolder RDH, PRINTER_PARAMS2 PP)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::WinToCR(2)", "|\\/|");

			if (PP == null)
				return false;

			PrinterSettings PrtSet = PP.PrtSet;
			if (PrtSet == null || !PrtSet.IsValid)
				return false;

			CRAXDRT.Report ReportDoc = RDH.ReportDoc as CRAXDRT.Report;

			if (ReportDoc == null)
				return false;

			try
			{
				// The printer is selected only when its name differs, which keeps the report's
				// current driver settings otherwise.
				if (ReportDoc.PrinterName != PP.Druckername)
				{
					ReportDoc.SelectPrinter("", PP.Druckername, "");
					Trace.WriteLineIf(logKernelBase, "CRAXDRT::Report::SelectPrinter(" + PP.Druckername + ")", "|\\/|");
				}
				if (ReportDoc.PrinterName == "")
					return false;
				try
				{
					// A duplex value the report rejects is replaced by the printer default.
					ReportDoc.PrinterDuplex = (CRAXDRT.CRPrinterDuplexType)PP.Dplx;
				}
				catch
				{
					ReportDoc.PrinterDuplex = CRAXDRT.CRPrinterDuplexType.crPRDPDefault;
				}
				ReportDoc.PaperOrientation = PP.Querformat ? CRAXDRT.CRPaperOrientation.crLandscape : CRAXDRT.CRPaperOrientation.crPortrait;
				ReportDoc.PaperSource = (CRAXDRT.CRPaperSource)Printers2.GetPaperSource(PP).RawKind;
				ReportDoc.PaperSize = (CRAXDRT.CRPaperSize)Printers2.GetPaperSize(PP).RawKind;
				// Margins are written only for user-defined settings, scaled by f_margin.
				// Otherwise the report keeps its own margins.
				if (PP.Benutzerdef)
				{
					ReportDoc.TopMargin = Convert.ToInt32(f_margin * PP.RandOben);
					ReportDoc.LeftMargin = Convert.ToInt32(f_margin * PP.RandLinks);
					ReportDoc.RightMargin = Convert.ToInt32(f_margin * PP.RandRechts);
					ReportDoc.BottomMargin = Convert.ToInt32(f_margin * PP.RandUnten);
				}
			}
			catch (Exception exc)
			{
				string text = exc.Message;
				COMException e1 = exc as COMException;
			}

			return true;
		}
		/// <summary>
		/// Releases the shared application. m_appl is readonly and keeps pointing at the released
		/// wrapper, so call this only when no further reports will be opened in the AppDomain.
		/// </summary>
		public static void Free()
		{
			if (m_appl != null)
			{
				Trace.WriteLine("KernelAx::.dtor");
				try
				{
					Marshal.ReleaseComObject(m_appl);
				}
				catch { }
			}
		}

		/// <summary>
		/// These explicit interface members do nothing but forward to the KernelBase
		/// implementations.
		/// </summary>
		CRViewerType IKernel.CRViewerType => base.CRViewerType;

		DateTime IKernel.StartTick { get => base.StartTick; set => base.StartTick = value; }

		MapiSupport.SmtpMail.ZephirMailMessage IKernel.EmailHeader { get => base.EmailHeader; set => base.EmailHeader = value; }

		bool IKernel.FaxLizenz => base.FaxLizenz;

		bool IKernel.PreviewMode { get => base.PreviewMode; set => base.PreviewMode = value; }

		string IKernel.Warnings => base.Warnings;

		byte[] IKernel.LoadDataFromCacheEx(int FormID)
		{
			return base.LoadDataFromCacheEx(FormID);
		}

		ReportDocumentHolder IKernel.LoadFormular(int FormID, out DateTime TimeStamp)
		{
			return base.LoadFormular(FormID, out TimeStamp);
		}

		ReportDocumentHolder IKernel.LoadFormular(int FormID, DateTime TimeStamp, int Version)
		{
			return base.LoadFormular(FormID, TimeStamp, Version);
		}

		byte[] IKernel.LoadFormularDataFromArray(byte[] Buffer_in)
		{
			return base.LoadFormularDataFromArray(Buffer_in);
		}

		ReportDocumentHolder IKernel.LoadFormularFromDatei(Formular Formular, string filename, int FormID)
		{
			return base.LoadFormularFromDatei(Formular, filename, FormID);
		}

		ReportDocumentHolder IKernel.LoadFormularFromDB(ref ZephirDataTable zdt, int ID, bool Resync)
		{
			return base.LoadFormularFromDB(ref zdt, ID, Resync);
		}

		ReportDocumentHolder IKernel.LoadFormularFromFile(ref ZephirDataTable zdt, bool bNew, string filename, int FormID)
		{
			return base.LoadFormularFromFile(ref zdt, bNew, filename, FormID);
		}

		ReportDocumentHolder IKernel.LoadFormularFromFormular(Formular Formular, int ID)
		{
			return base.LoadFormularFromFormular(Formular, ID);
		}

		PRINTER_PARAMS2 IKernel.LoadPrinterParams(ReportDocumentHolder RDH, bool bQuick)
		{
			return base.LoadPrinterParams(RDH, bQuick);
		}

		bool IKernel.LoadPrinterParams(ReportDocumentHolder RDH, bool bQuick, out PRINTER_PARAMS2 pp)
		{
			return base.LoadPrinterParams(RDH, bQuick, out pp);
		}

		bool IKernel.QuickPrint(IProgressDialog ProgressManager, int FormID, string FormParam, ArrayList DocParams, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet dataSet, SubreportDataSource[] subReportDataSources, string ReportName)
		{
			return base.QuickPrint(ProgressManager, FormID, FormParam, DocParams, DatenbankAnmeldung, KomplettesDataset, ReportDocumentErzeugt, dataSet, subReportDataSources, ReportName);
		}

		bool IKernel.StdPrint(IProgressDialog ProgressManager, ReportDocumentHolder RDH, int MaxPage, int CurrPage, ArrayList DocParams, bool Fax)
		{
			return base.StdPrint(ProgressManager, RDH, MaxPage, CurrPage, DocParams, Fax);
		}
	}
}
