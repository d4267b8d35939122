/*
 * Wraps the CRAXDRT COM report engine to load report files, bind data and parameter values, map
 * printer settings in both directions, print and export. A shared static Application object,
 * created once in the static constructor, opens every report, and each report then travels inside
 * a ReportDocumentHolder. The public PrepareReport turns DataSet tables into ADO recordsets keyed
 * by table name and turns document parameters into a case-insensitive map, then hands them to the
 * internal overload. That overload applies printer settings, binds tables through
 * Set_LogonInfo_XMLData and sets parameters through SetParameter, first for the main report and
 * then for each subreport found in the sections. The docParms field carries the parameters from
 * PrepareReport to SetParameter, so SetParameter relies on a preceding PrepareReport, and Free
 * releases the shared application.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using CRAXDRT;
using ADODB;
using System.Diagnostics;
using System.Drawing.Printing;
using Daten;
using WindowsControlLibrary.Globalization;
using CallaTia;

namespace FormularModul.CRXI_R2
{
	public class KernelAx : KernelBase, IKernel
	{
		#region Kernel-Booster static constructor

		/// <summary>
		/// Shared COM application for all kernel instances. It stays null if creation throws or the
		/// AppDomain is already flagged as closing, and LoadFormularFromFile then fails with a
		/// NullReferenceException on OpenReport.
		/// </summary>
		public static readonly CRAXDRT.Application m_appl = null;
        /// <summary>
        /// Set to true just before the creation attempt, so it is also true when the COM
        /// constructor throws.
        /// </summary>
        protected static bool firstInit = false;

		/// <summary>
		/// Runs once per AppDomain before the first use of the type. A non-null "AppClosing" entry
		/// in the AppDomain data skips creation, leaving m_appl null.
		/// </summary>
		static KernelAx()
		{
			if (AppDomain.CurrentDomain.GetData("AppClosing")==null)
			{
				if (m_appl==null)
				{
					Trace.WriteLine("Create CRAXDRT.Application", "KernelAx::.cctor");
					try
					{
                        firstInit = true;
						// m_appl is static readonly, so this constructor is the only place it can
						// be assigned.
						m_appl = new CRAXDRT.Application();							
					}
					catch(Exception ex)
					{				
						Trace.WriteLine(ex.Message, "KernelAx::.cctor");
					}
				}
			}
			else
			{
				Trace.WriteLine("-- EXIT --",   "KernelAx::.cctor");
			}
		}		

		#endregion

		#region Variablen

		/// <summary>
		/// Case-insensitive map from parameter name to FormParam. Each PrepareReport call replaces
		/// it, SetParameter reads it, and the main report and all subreports share the same map.
		/// </summary>
		Dictionary<string, FormParam> docParms = new Dictionary<string,FormParam>(StringComparer.OrdinalIgnoreCase);
		
		#endregion

		#region Konstruktor(en)

		internal KernelAx()
		: base(CRViewerType.ActiveX)
		{
			// StartTick is inherited from KernelBase; only this constructor sets it, and the
			// bFormulartor overload does not.
			StartTick = DateTime.Now;
			Trace.WriteLine("Laaaaaaaaaaaaaaaaden");
			Trace.WriteLineIf(logKernelBase, "KernelAx::.ctor(1)", "|\\/|");
		}

		internal KernelAx(bool bFormulartor)
		: base(CRViewerType.ActiveX, bFormulartor)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::.ctor(2)", "|\\/|");			
		}

		#endregion

		#region private function ConvertFormParamList(ArrayList DocParams)

		/// <summary>
		/// Builds a case-insensitive name-to-FormParam map from an ArrayList of FormParam. A null
		/// or empty list yields an empty map. Names differing only in case, such as "Datum" and
		/// "DATUM", count as duplicates and make Add throw ArgumentException. An element that is
		/// not a FormParam fails the foreach cast.
		/// </summary>
		private Dictionary<string, FormParam> ConvertFormParamList(ArrayList DocParams)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::ConvertFormParamList", "|\\/|");

			Dictionary<string, FormParam> res = new Dictionary<string,FormParam>(StringComparer.OrdinalIgnoreCase);

			if (DocParams!=null && DocParams.Count>0)
			{
				// kein Replace wegen Fehlermeldung bei doppelten Einträgen
				foreach (FormParam p in DocParams)
				{
					res.Add(p.name, p);
				}
			}
			return res;
		}


		#endregion

		#region CRToWin(out PRINTER_PARAMS2 pp)

		/// <summary>
		/// Reads the printer setup stored in the report into a new PRINTER_PARAMS2. It returns
		/// false, with pp left null, when there is no document, the document is not a
		/// CRAXDRT.Report, or Printers2 cannot resolve the printer. An empty report printer name
		/// falls back to the standard printer.
		/// </summary>
		public bool CRToWin(ReportDocumentHolder RDH, out PRINTER_PARAMS2 pp)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::CRToWin", "|\\/|");

			pp = null;
			if (RDH.ReportDoc==null)
			{
				return false;
			}

			CRAXDRT.Report rep = RDH.ReportDoc as CRAXDRT.Report;
			if (rep == null)
			{
				return false;
			}

			// Initialisiere Druckerparameter überhaupt?
			if (rep.PrinterName=="")
			{
				pp = Printers2.GetPrinterParams(Printers2.StandardPrinterName);
			}
			else
			{
				// nur, wenn gefundener Drucker auf dem Rechner installiert; sonst Misserfolg melden
				pp = Printers2.GetPrinterParams(rep.PrinterName);
			}

			// A null result means Printers2 could not resolve the named printer; the existing
			// comment above ties this to the printer being installed.
			if (pp==null)
			{
				return false;
			}

			// muss zwischen WIN und CR übereinstimmen!
			pp.Dplx = rep.PrinterDuplex;

			// Ausrichtung
			pp.Querformat = (rep.PaperOrientation==CRPaperOrientation.crLandscape);

			// Rand/Margin
			if (rep.TopMargin>=0)	
			{
				// Only non-negative report margins are taken over, scaled by the base-class factor
				// f_i_mrgn and rounded to int. Negative margins leave whatever GetPrinterParams
				// supplied.
				pp.RandOben   = Convert.ToInt32(rep.TopMargin   * f_i_mrgn);
			}
			if (rep.LeftMargin>=0)	
			{
				pp.RandLinks  = Convert.ToInt32(rep.LeftMargin  * f_i_mrgn);
			}
			if (rep.RightMargin>=0)	
			{
				pp.RandRechts = Convert.ToInt32(rep.RightMargin * f_i_mrgn);
			}
			if (rep.BottomMargin>=0)	
			{
				pp.RandUnten  = Convert.ToInt32(rep.BottomMargin * f_i_mrgn);
			}

			// The report's paper size enum is compared as a raw kind against the printer's paper
			// sizes. For example, raw kind 9 matches only a PaperSize whose RawKind is 9. A value
			// of 0 or less, or no match, falls back to the printer's default paper name below.
			int i = (int)rep.PaperSize;

			pp.Papiername = "";

			if (i>0)
			{				
				foreach (PaperSize ps in Printers2.GetPaperSizes(pp))
				{
					if (ps.RawKind == i)
					{
						i = -1;
						pp.Papiername = ps.PaperName;
						break;
					}
				}
			}

			if (pp.Papiername=="")
			{
				pp.Papiername = pp.PrtSet.DefaultPageSettings.PaperSize.PaperName;
			}

			// The paper source is matched the same way, but without the positive-value guard. With
			// no match, the printer's default source name is used.
			i = (int) rep.PaperSource;

			pp.Papierquelle = "";

			foreach (PaperSource ps in Printers2.GetPaperSources(pp))
			{
				if (ps.RawKind == i)
				{
					pp.Papierquelle = ps.SourceName;
					break;
				}
			}

			if (pp.Papierquelle=="")
			{
				pp.Papierquelle = pp.PrtSet.DefaultPageSettings.PaperSource.SourceName;
			}

			Trace.WriteLineIf(logKernelBase, "KernelAx::CRToWin <X>", "|\\/|");

			string info = "PRTN="+pp.Druckername
						+"|PSRC="+pp.Papierquelle
						+"|PNAM="+pp.Papiername
						+"|DPLX="+((int)pp.Dplx).ToString()
						+"|LNDS="+(pp.Querformat?'T':'F')
						+"|MRGT="+pp.RandOben
						+"|MRGB="+pp.RandUnten
						+"|MRGL="+pp.RandLinks
						+"|MRGR="+pp.RandRechts;

			return true;
		}
		#endregion

		#region Dispose

		/// <summary>
		/// Releases the COM report held by the holder and clears the holder. If the document is not
		/// a CRAXDRT.Report, the cast gives null, the static overload does nothing, and the holder
		/// is still cleared.
		/// </summary>
		public override void DisposeDocument(ref ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::DisposeDocument(1)", "|\\/|");

			if (RDH != null && RDH.ReportDoc != null)
			{
				DisposeDocument( (RDH.ReportDoc as CRAXDRT.Report) );
				RDH.ClearDocument();
			}
		}

		/// <summary>
		/// ReleaseComObject decrements the runtime-callable wrapper's reference count and returns
		/// the count left, which is traced. Any exception is swallowed and res then stays 0.
		/// </summary>
		public static void DisposeDocument (CRAXDRT.Report ReportDoc)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::DisposeDocument(2)", "|\\/|");

			if (ReportDoc != null)
			{
				int res = 0;
				
				try
				{
					res = System.Runtime.InteropServices.Marshal.ReleaseComObject(ReportDoc);
				}
				catch
				{
				}

				Trace.WriteLineIf(logKernelBase, "KernelAx::DisposeDocument(2) (Res: "+res.ToString()+")", "|\\/|");
			}
		}

		#endregion

		#region public bool ExportToDisk(ReportDocumentHolder RDH, ExportFormatType2 Format, string Filename)

		/// <summary>
		/// Exports a CRAXDRT report to a disk file. Only Excel (Excel 97 format, all pages,
		/// gridlines, variable column widths) and PDF (all pages) are handled; any other format
		/// returns false before the destination is set. Export failures are reported through
		/// VerweisManager and also return false.
		/// </summary>
		public bool ExportToDisk(ReportDocumentHolder RDH, ExportFormatType2 Format, string Filename)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::ExportToDisk", "|\\/|");
			Report rep = RDH.ReportDoc as Report;

			if (rep == null)
			{
				return false;
			}

			ExportOptions eo = rep.ExportOptions;

			if (Format == ExportFormatType2.Excel)
			{
				eo.ExcelShowGridlines = true;
				eo.ExcelExportAllPages = true;				
				eo.ExcelUseConstantColumnWidth = false;

				eo.FormatType = CRExportFormatType.crEFTExcel97;
			}
			else if (Format == ExportFormatType2.PortableDocFormat)
			{
				eo.PDFExportAllPages = true;

				eo.FormatType = CRExportFormatType.crEFTPortableDocFormat;
			}
			else
			{
				return false;
			}

			eo.DestinationType = CRExportDestinationType.crEDTDiskFile;
			eo.DiskFileName = Filename;

			try
			{
				Trace.WriteLine("EXPOOOORT +++");

				rep.Export(false);

				Trace.WriteLine("EXPOOOORT ---");
			}
			catch (Exception ex)
			{
				// Break into the debugger only when one is attached, so running installs continue
				// and simply return false.
				VerweisManager.SendeAusnahme(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
				return false;
			}

			return true;

		}

		#endregion

		#region public List<string> ExtractGroupFieldNames(object Report)

		/// <summary>
		/// Returns the report's group name field names, sorted with the default string comparer,
		/// which is culture-sensitive. An argument that is not a CRAXDRT.Report gives a null rep
		/// and a NullReferenceException.
		/// </summary>
		public List<string> ExtractGroupFieldNames(object Report)
		{
			CRAXDRT.Report rep = Report as CRAXDRT.Report;
			
			List<string> res = new List<string>(rep.GroupNameFields.Count);

			foreach (GroupNameFieldDefinition gndef in rep.GroupNameFields)
			{
				res.Add(gndef.GroupNameFieldName);
			}

			res.Sort();

			return res;
		}
		#endregion

		#region public List<string> ExtractParamFieldNames(object Report)

		/// <summary>
		/// Returns the parameter field names, sorted the same way. It accepts any object
		/// implementing IReport, and a non-IReport argument fails on the null reference.
		/// </summary>
		public List<string> ExtractParamFieldNames(object Report)
		{
			IReport rep = Report as IReport;
			List<string> res = new List<string>(rep.ParameterFields.Count);

			foreach (IParameterFieldDefinition pfd in rep.ParameterFields)
			{
				res.Add(pfd.Name);
			}

			res.Sort();
			return res;
		}
		#endregion

		#region public List<string> ExtractTableFieldNames(object Table)

		/// <summary>
		/// Field names come wrapped in braces with a table prefix. For example, "{Kunde.Name}"
		/// becomes "Kunde.Name" after Substring(1, Length-2), then "Name" after removing "Kunde.".
		/// Replace removes the prefix wherever it occurs in the name, and a name shorter than two
		/// characters makes Substring throw.
		/// </summary>
		public List<string> ExtractTableFieldNames(object Table)
		{
			IDatabaseTable table = Table as IDatabaseTable;

			List<string> res = new List<string>(table.Fields.Count);

			string dummy;
			string tblname = table.Name+".";

			foreach (IFieldDefinition fielddef in table.Fields)
			{
				// Feldname, hier noch mit {} als 1-/letztes Zeichen
				dummy = fielddef.Name;
				dummy = fielddef.Name.Substring(1, dummy.Length-2);

				res.Add( dummy.Replace(tblname, ""));
			}

			res.Sort();

			return res;
		}
		#endregion

		#region public ArrayList ExtractTables(object Report)

		/// <summary>
		/// Returns the report's IDatabaseTable objects themselves, not names, which can then be
		/// passed one by one to ExtractTableFieldNames.
		/// </summary>
		public ArrayList ExtractTables(object Report)
		{
			return ExtractTables(Report, false);
		}

		private ArrayList ExtractTables(object Report, bool Subreport)
		{			
			IReport rep = Report as IReport;

			// Capacity comes from the table count, and the list keeps the collection's enumeration
			// order.
			ArrayList res = new ArrayList(rep.Database.Tables.Count);
            foreach (IDatabaseTable table in rep.Database.Tables)
            {
                res.Add(table);
            }
			return res;
		}
		#endregion

		#region public string GetKeywordsInReport(ReportDocumentHolder RDH)

		/// <summary>
		/// Returns the report's keywords, or an empty string when the holder, its document or the
		/// CRAXDRT cast is missing.
		/// </summary>
		public string GetKeywordsInReport(ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::GetKeywordsInReport", "|\\/|");

			if (RDH != null && RDH.ReportDoc != null)
			{
				CRAXDRT.Report rep = RDH.ReportDoc as CRAXDRT.Report;

				if (rep != null)
				{
					return rep.KeywordsInReport;
				}
			}
			return "";
		}

		#endregion

		#region GetReportDocument(ReportDocumentHolder RDH)

		/// <summary>
		/// Casts to the managed ReportDocument type. For holders built by this kernel, which
		/// contain CRAXDRT reports, the result is null.
		/// </summary>
		public CrystalDecisions.CrystalReports.Engine.ReportDocument GetReportDocument(ReportDocumentHolder RDH)
		{
			if (RDH == null)
			{
				return null;
			}

			return (RDH.ReportDoc as CrystalDecisions.CrystalReports.Engine.ReportDocument);
		}

		#endregion

		#region private Dictionary<string, Report> GetSubreports(CRAXDRT.Report ReportDoc)

		/// <summary>
		/// Maps each subreport name to its opened subreport, across all sections. The map is
		/// case-insensitive, so two subreports whose names differ only in case make Add throw. The
		/// section and object counters only feed the trace line.
		/// </summary>
		private Dictionary<string, Report> GetSubreports(CRAXDRT.Report ReportDoc)
		{
			Dictionary<string, Report> subreps = new Dictionary<string,Report>(StringComparer.OrdinalIgnoreCase);

			int snr = 0;
			int onr;

			foreach (ISection sec in ReportDoc.Sections)
			{
				snr++;

				onr = 0;
				foreach (IReportObject ro in sec.ReportObjects)
				{
					onr++;
					if (ro is SubreportObject)
					{
						SubreportObject srh = ro as SubreportObject;
						subreps.Add(srh.SubreportName, srh.OpenSubreport());
                        System.Diagnostics.Trace.WriteLine(snr.ToString() + " <> " + onr.ToString(), ">>>");
                    }
				}
			}

			return subreps;
		}
		#endregion

		#region  InitPrinterSettings(ReportDocumentHolder RDH)

		/// <summary>
		/// Chooses printer settings in a fixed order: settings already on the holder, then
		/// LoadPrinterParams from the base class, then the report's own setup via CRToWin. The
		/// chosen settings are stored in RDH.PP only after WinToCR has pushed them into the report
		/// successfully. A null RDH throws.
		/// </summary>
		public bool InitPrinterSettings(ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::InitPrinterSettings", "|\\/|");

			PRINTER_PARAMS2 pp = null;

			// ist schon vorher eine Einstellung gesetzt, 
			// z.B. über eigenes Fenster, dann überschreiben 
			// wir das bestimmt nicht :)
			if (RDH.PP != null)
			{
				// Working on a clone keeps the holder's original settings untouched if WinToCR
				// fails; on success the clone replaces them.
				pp = (PRINTER_PARAMS2)RDH.PP.Clone();
			}
			else
			{
				// versuche Printersettings vom letzten Druck

				if (!LoadPrinterParams(RDH, out pp))
				{
					// ansonsten noch von Report
					if (!CRToWin(RDH, out pp))
					{
						return false;
					}
				}
			}

			// Wert übernehmen ins RH und Wert ans CR schicken
			if (WinToCR(RDH, pp))
			{
				RDH.PP = pp;
				return true;
			}

			return false;
		}

		#endregion

        #region virtual public override ReportDocumentHolder LoadFormularFromFile(string FileName, string ParamName, int FormID)
        public override ReportDocumentHolder LoadFormularFromFile(string FileName, string ParamName, int FormID)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::LoadFormularFromFile", "|\\/|");

			// The second OpenReport argument is passed as null. The holder records the file,
			// parameter name and form ID alongside the opened report.
			Report rep = m_appl.OpenReport(FileName, null);

			return new ReportDocumentHolder(CRViewerType.ActiveX, rep, FileName, ParamName, FormID);
		}
		#endregion

		#region PrepareReport(ReportDocumentHolder RDH, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, Dictionary<string, Recordset> dictTable, Dictionary<string, Dictionary<string, Recordset>> sub_dictTables, Dictionary<string, FormParam> DocParms, string ReportName)

		/// <summary>
		/// Binds data and parameters to a CRAXDRT report and all its subreports, then returns true.
		/// It returns false only when the document is not a CRAXDRT.Report. Messages raised while
		/// binding are collected by ProtokollCache between BeginCache and EndCache and end up in
		/// warnings.
		/// </summary>
		internal bool PrepareReport(ReportDocumentHolder RDH,
									bool DatenbankAnmeldung,
									bool KomplettesDataset,
									ReportDocumentErzeugtHandler ReportDocumentErzeugt,
                                    Dictionary<string, Recordset> dictTable,
									Dictionary<string, Dictionary<string, Recordset>> sub_dictTables, // enthält die TabellenDictionaries für die einzelnen SubReports
									Dictionary<string, FormParam> DocParms,
									string ReportName)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::PrepareReport(2)", "|\\/|");

			#region Initialisierung

			warnings = "";
			Trace.WriteLine("##### CLEAR Warnings #####");
			// Reset so that Set_LogonInfo_XMLData tests connectivity again for this preparation.
			loginTableOK = false;

			CRAXDRT.Report rep = RDH.ReportDoc as CRAXDRT.Report;
            if (rep == null)
            {
                return false;
            }

            // The result is not checked, so preparation continues even when no printer settings
            // could be applied.
            InitPrinterSettings(RDH);
		
			if (ReportName != null)
				rep.ReportTitle = ReportName;

			// Must be set before the SetParameter calls below, because SetParameter reads the
			// field rather than taking the map as an argument.
			docParms = DocParms;

            // Opens the message cache before any binding, so table and parameter messages sent
            // during preparation are collected under this context text.
            Daten.ProtokollCache.BeginCache(false);
            Daten.ProtokollCache.SetKontext(Sprachtools.Translate("Folgende Ereignisse können die Anzeige des Berichtes verhindern:"));

			#endregion

			// Prepare Main Report
            Set_LogonInfo_XMLData(rep, dictTable, null);
            // Passing false makes SetParameter use each FormParam's val, not its print_val.
            SetParameter(RDH, false);

            #region Loop subreports

            int snr = 0;
			int onr;
		
			// Subreports
			foreach (ISection sec in rep.Sections)
			{
				snr++;

				onr = 0;
				
				foreach (IReportObject ro in sec.ReportObjects)
				{
					onr++;
				
					if (ro is SubreportObject)
					{
						SubreportObject sro = ro as SubreportObject;
						Report parm_rep = sro.OpenSubreport();
						string subrpt_name = sro.SubreportName;
                        
                        // Lookup order: exact subreport name (case-insensitive), then the name
                        // lowercased with ".rpt" removed, e.g. "Positionen.RPT" becomes
                        // "positionen". TryGetValue overwrites the dictTable parameter, which is
                        // harmless because the main report is already bound.
                        if (sub_dictTables.TryGetValue(sro.SubreportName, out dictTable)
							|| sub_dictTables.TryGetValue(sro.SubreportName.ToLower().Replace(".rpt", ""), out dictTable))
						{
							Set_LogonInfo_XMLData(parm_rep, dictTable, subrpt_name);
						}
						else if (sub_dictTables.Count==1 && parm_rep.Database.Tables.Count==1)
						{
							Dictionary<string, Dictionary<string, Recordset>>.ValueCollection.Enumerator vctr = sub_dictTables.Values.GetEnumerator();
							vctr.MoveNext();
							Set_LogonInfo_XMLData(parm_rep, vctr.Current, subrpt_name);
                        }
						else
						{
							Set_LogonInfo_XMLData(parm_rep, null, subrpt_name);
						}

						// A temporary holder lets the subreport go through the same SetParameter
						// path, sharing docParms with the main report.
						ReportDocumentHolder rdh = new ReportDocumentHolder(CRViewerType.ActiveX, parm_rep, "", "", 0);

						SetParameter(rdh, false);

						System.Diagnostics.Trace.WriteLine(snr.ToString() + " <> " + onr.ToString(), ">>>");
					}
				}
			}

			#endregion

			#region NewGuiMessages setzen

			Trace.WriteLine("##### SET Warnings #####");
			// The messages are read before EndCache closes the cache.
			warnings = Daten.ProtokollCache.Messages;
            Daten.ProtokollCache.EndCache(false, null);

			#endregion

			Trace.WriteLine("Prep. Report --");
			return true;
		}
		#endregion

		#region PrepareReport(ReportDocumentHolder RDH, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet dataSet, SubreportDataSource[] subReportDataSources, ArrayList DocParams, string ReportName)

		/// <summary>
		/// Converts each DataSet table to an ADO recordset keyed by table name, and builds one
		/// table map per SubreportDataSource. A DataTable source is used directly, a DataSet
		/// contributes only its first table, and any other source registers an empty map. Subreport
		/// names that repeat, ignoring case, make Add throw.
		/// </summary>
		public override bool PrepareReport(ReportDocumentHolder RDH,
											bool DatenbankAnmeldung,
											bool KomplettesDataset,
											ReportDocumentErzeugtHandler ReportDocumentErzeugt,
											DataSet dataSet,
											SubreportDataSource[] subReportDataSources,
											ArrayList DocParams,
											string ReportName)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::PrepareReport(1)", "|\\/|");

			Dictionary<string, Recordset> dictTable = new Dictionary<string,Recordset>(StringComparer.OrdinalIgnoreCase);

			if (dataSet != null)
			{
				foreach (DataTable dt in dataSet.Tables)
				{			
					dictTable.Add(dt.TableName, AxCrystalHelper.ConvertToADORecordSet(dt));
				}
			}

			Dictionary<string, Dictionary<string, Recordset>> sub_dictTable = new Dictionary<string,Dictionary<string, Recordset>>(StringComparer.OrdinalIgnoreCase);

			if (subReportDataSources != null)
			{
				foreach (SubreportDataSource sreport in subReportDataSources)
				{
					Dictionary<string, Recordset> dictSubTable = new Dictionary<string,Recordset>(StringComparer.OrdinalIgnoreCase);

					if (sreport.DataSource is DataTable)
					{
						DataTable table = sreport.DataSource as DataTable;
						dictSubTable.Add(table.TableName, AxCrystalHelper.ConvertToADORecordSet(table));
					}
					else if (sreport.DataSource is DataSet && (sreport.DataSource as DataSet).Tables.Count > 0)
					{
						DataTable table = (sreport.DataSource as DataSet).Tables[0];
						dictSubTable.Add(table.TableName, AxCrystalHelper.ConvertToADORecordSet(table));
					}

					sub_dictTable.Add(sreport.SubReport, dictSubTable);
				}
			}

			// docParms is set here and again by the internal overload, using the same map.
			docParms = ConvertFormParamList(DocParams);

			return PrepareReport(RDH,
								DatenbankAnmeldung,
								KomplettesDataset,
								ReportDocumentErzeugt,
								dictTable,
								sub_dictTable,
								docParms,
								ReportName);
		}
		#endregion

		#region PrintToFile, PrintToPrinter

		/// <summary>
		/// Prints to a file using the holder's settings. A start or end page of 0 is treated as 1,
		/// so 0..0 prints only page 1. A null RDH.PP throws.
		/// </summary>
		protected override void PrintToFile(ReportDocumentHolder RDH, string Filename)
		{
			PRINTER_PARAMS2 pp = RDH.PP;

			if (pp.SeiteAnfang == 0)
			{
				pp.SeiteAnfang = 1;
			}

			if (pp.SeiteEnde == 0)
			{
				pp.SeiteEnde = 1;
			}

			(RDH.ReportDoc as Report).PrintOutEx(false,
												pp.Kopien,
												pp.Sortieren,
												pp.SeiteAnfang,
												pp.SeiteEnde,
												Filename);

		}

		/// <summary>
		/// In fax mode, with a fax license and an e-mail header present, a printer whose lowercased
		/// name contains both marker words makes this method render the report to a temp file. That
		/// file is handed to ZFormatEngine.TobitFAX, and the method returns without a normal print.
		/// </summary>
		protected override void PrintToPrinter(ReportDocumentHolder RDH)
		{
			PRINTER_PARAMS2 pp = RDH.PP;

			if (pp.Faxmodus
				&& FaxLizenz
				&& EmailHeader != null)
			{
				string dnl = pp.Druckername.ToLower();

				if (dnl.Contains("tobit") && dnl.Contains("faxware"))
				{
                    // Filename aus GUID mit Prefix '~T1~', notwendig für FaxWare
                    StructFAX sfax = new StructFAX();
                    sfax.Druckername = pp.Druckername;
                    sfax.Betreff = EmailHeader.Betreff.Trim();
                    sfax.Username = EmailHeader.Absender.DisplayName.Trim();
                    sfax.ZielNummer = EmailHeader.Fax.Trim();
                    // Guid.ToString() gives 36 characters; removing the four dashes leaves 32 hex
                    // digits. The result is the temp path plus "~T1~" plus those digits plus
                    // ".tmp".
                    sfax.Filename = System.IO.Path.GetTempPath() + "~T1~" + Guid.NewGuid().ToString().Replace("-", "") + ".tmp";

                    PrintToFile(RDH, sfax.Filename);
                    FormularModul.CRXI_PrintLib.ZFormatEngine.TobitFAX(sfax);

					return;
				}
			}

			// Same page defaulting as PrintToFile, applied to the holder's settings object itself.
			if (pp.SeiteAnfang == 0)
			{
				pp.SeiteAnfang = 1;
			}

			if (pp.SeiteEnde == 0)
			{
				pp.SeiteEnde = 1;
			}

			(RDH.ReportDoc as Report).PrintOut(false,
												pp.Kopien,
                                                pp.Sortieren,
												pp.SeiteAnfang,
												pp.SeiteEnde);
		}

		#endregion

		#region SearchControlCode

		/// <summary>
		/// Finds a text object by name, ignoring case, and returns its text. Only sections before
		/// the first one whose name starts with "D" are searched. The first match wins, and a
		/// missing holder, document, code or match returns an empty string.
		/// </summary>
		protected override string SearchControlCode(ReportDocumentHolder RDH, string ControlCode)
		{
			if (RDH == null || RDH.ReportDoc == null || string.IsNullOrEmpty(ControlCode))
			{
				return "";
			}

			foreach (CRAXDRT.Section s in ((RDH.ReportDoc as CRAXDRT.Report).Sections))
			{
				// nur im bereich bis zum details-bereich suchen
				if (s.Name.StartsWith("D"))
				{
					break;
				}
				foreach (IReportObject ro in s.ReportObjects)
				{
					if ((ro is CRAXDRT.ITextObject) 
						&& string.Compare((ro as CRAXDRT.ITextObject).Name, ControlCode, true) == 0)
					{
						return (ro as CRAXDRT.ITextObject).Text;
					}
				}
			}
			return "";
		}
		#endregion

		#region Set_LogonInfo_XMLData(CRAXDRT.Report ReportDoc, Dictionary<string, Recordset> dictTables, string SubRptName)

		/// <summary>
		/// Binds one report's tables to their sources. Saved data is discarded first so that the
		/// report reads the new sources. Each table is then handled by its lowercased driver DLL
		/// name: ODBC and query drivers get logon info built from BuildDSN and dbConn; ADO,
		/// field-definition and XML drivers get a recordset from dictTables; anything else produces
		/// a message. Each table runs in its own try block, so one failing table does not stop the
		/// others.
		/// </summary>
		private void Set_LogonInfo_XMLData(CRAXDRT.Report ReportDoc, Dictionary<string, Recordset> dictTables, string SubRptName)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::Set_LogonInfo_XMLData", "|\\/|");

			string txt;
			Recordset rst;
			DatabaseTable dbtable;

			#region Repset vorhanden, dann benutzen
			try
			{
				if (ReportDoc.HasSavedData)
				{
					ReportDoc.DiscardSavedData();
				}
			}
			catch (Exception ex)
			{
				// A failed discard is only traced, and binding continues.
				Trace.WriteLineIf(logKernelBase, ex.Message, "KernelAx::Set_LogonInfo_XMLData(DiscardSavedData)");
			}
			#endregion

			// bei erledigtem SetTableLocation bzw. anderen Funktionen (s.u.) wird der
			// Schleifendurchlauf 'einmalig' abgebrochen. Da es sich aber um ein IEnumerable handelt
			// Einkapselung in einer einfachen for-Schleife

			for (int i = 1; i <= ReportDoc.Database.Tables.Count; i++)
			{
				try
				{
					dbtable = ReportDoc.Database.Tables[i];

					// Lowercasing lets the exact DLL-name comparisons below ignore case.
					string dllname = dbtable.DllName.ToLowerInvariant();

					if (dllname == "crdb_odbc.dll"
						|| dllname.IndexOf("XXXquery", StringComparison.OrdinalIgnoreCase) != -1)
					{
						dbtable.SetLogOnInfo(BuildDSN(), dbConn.Database, dbConn.User, dbConn.Password);

						// Quallitäten haben beim Setzen Vorrang, der Rep kommt mit den Quallis nur klar, wenn man richtig initialisiert
						if (dbtable.Qualifiers.Count>0)
						{
							dbtable.SetTableLocation(dbtable.Location, dbtable.SubLocation, dbtable.ConnectBufferString);
						}

						// Only the first table that passes TestConnectivity sets the flag; once it
						// is true, later tables are not tested.
						if (!loginTableOK)
						{
							loginTableOK = dbtable.TestConnectivity();
						}
					}
					else if (dllname == "crdb_query.dll")
					{
						// The existing value is deleted and re-added as "0", and the loop stops at
						// the first match.
						foreach (string key in (string[])dbtable.ConnectionProperties.NameIDs)
						{
							if (key == "Use Saved Properties")
							{
								dbtable.ConnectionProperties.Delete("Use Saved Properties");
								dbtable.ConnectionProperties.Add("Use Saved Properties", "0");
								break;
							}
						}
						dbtable.ConnectionProperties.Add("Gaga", "Raga");
						dbtable.SetLogOnInfo(BuildDSN(), dbConn.Database, dbConn.User, dbConn.Password);
					}
					else if ((string.CompareOrdinal(dllname, 0, "crdb_ado", 0, 8) == 0
								|| dllname == "crdb_fielddef.dll"
								|| dllname == "crdb_xml.dll")
								&& dictTables != null)
					{
						if (dictTables.TryGetValue(dbtable.Name, out rst))
						{
							// ACHTUNG bei OUT-Param als CR-Var (CR-Object) geht das erstmal in die Hose
							dbtable.SetDataSource(rst, 3);
						}
						// wenn Berichtsname (dbtable.Name) und Servertabellen-, view- oder Spname(::Location)
						// nicht identisch, prüfen, ob dbtable.Location auch in dictTab existiert.
						else if (dbtable.Location !=  null
                            && dictTables.TryGetValue(dbtable.Location.Split('/')[dbtable.Location.Split('/').Length-1], out rst))
						{
							dbtable.SetDataSource(rst, 3);
						}
						// Letzte Chance: nur 1 Recordset übergeben und nur 1 Tabelle im DD des Rep.
						else if (dictTables.Count == 1 && ReportDoc.Database.Tables.Count == 1)
						{
							Dictionary<string, Recordset>.ValueCollection.Enumerator vctr = dictTables.Values.GetEnumerator();
							vctr.MoveNext();
							dbtable.SetDataSource(vctr.Current, 3);
						}
						else
						{
							// The message names the subreport only when one is given. The missing
							// table is then skipped with continue, and nothing is bound for it.
							if (string.IsNullOrEmpty(SubRptName))
							{
								txt = Sprachtools.Translate("DataSet für Tabelle '{0}' im Hauptbericht nicht gefunden.", dbtable.Name);
							}
							else
							{
							   txt	= Sprachtools.Translate("DataSet für Tabelle '{0}' in Unterbericht '{1}' nicht gefunden.", dbtable.Name, SubRptName ?? "<keiner>");
							}

							VerweisManager.SendeNachricht(txt);
							Trace.WriteLine(txt);
							continue;
						}
					}
					else
					{
						if (SubRptName == null || SubRptName == "")
						{
							txt = Sprachtools.Translate("Unbekannte DLL '{0}' für Tabelle '{1}'  im Hauptbericht.", dllname, dbtable.Name);
						}
						else
						{
							txt = Sprachtools.Translate("Unbekannte DLL '{0}' für Tabelle '{1}' in Unterbericht '{2}'.", dllname, dbtable.Name, SubRptName);
						}

						VerweisManager.SendeNachricht(txt);
						Trace.WriteLine(txt);
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message, "KernelAx::Set_LogonInfo_XMLData");
				}
			}

		}
		#endregion

		#region SetLogOnInfo(ReportDocumentHolder RDH, string User, string Password)
        [Obsolete("Nur für die Kompatibilität mit den alten Kernel")]
        public void SetLogOnInfo(ref ReportDocumentHolder RDH, string User, string Password)
        {
            // leere Methode nur für Kompatibilität mit Kernel 
        }
		#endregion

		#region SetParameter(ReportDocumentHolder RDH, bool bPrinting)

		public void SetParameter(bool bPrinting, ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::SetParameter(1)", "|\\/|");

            if (RDH == null)
            {
                return;
            }
            System.Diagnostics.Trace.WriteLine("BREAK: TODO Code vervollständigen!!!");
            System.Diagnostics.Debugger.Break();
            if (!(RDH.ReportDoc is Report))
            {
                throw new ArgumentException("Typ 'CRAXDRT.Report' erwartet");
            }
			
		}

		/// <summary>
		/// Fills the report's parameter fields one by one, from index 1 to Count. For each field,
		/// the current values are cleared and a value is taken from docParms, or else from the
		/// default value, the previous current value, or a placeholder for its type. The value is
		/// then converted to the field type and set. Returns a map from field index to FormParam
		/// name for fields filled from docParms. An error on one field is reported and the loop
		/// moves on to the next.
		/// </summary>
		public Dictionary<int, string> SetParameter(ReportDocumentHolder RDH, bool bPrinting)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::SetParameter(2)", "|\\/|");

			Report rep = RDH.ReportDoc as Report;
            if (rep == null)
            {
                throw new ArgumentException("Typ 'CRAXDRT.Report' erwartet");
            }
			Dictionary<int, string> _params = new Dictionary<int, string>();

			ParameterFieldDefinition pfield;
			ParameterFieldDefinitions pfields = rep.ParameterFields;

			for (int i = 1; i <= pfields.Count; i++)
			{
				pfield = pfields[i];

				// keine Befüllung von ausgeblendeten SubRep-Parametern
				if (pfield.ReportName == ""
					|| pfield.ParameterFieldName.IndexOfAny(cc_skip) == -1)
				{
					if (pfield.ParameterFieldName.StartsWith("Pm-") && !Debugger.IsAttached && Lizenzen.CheckExtendedFeature(99999)) System.Diagnostics.Debugger.Break();
					object dfltVal = null;

					// The first current value is remembered before clearing, so it can be restored
					// when no other value is found.
					if (pfield.IsCurrentValueSet)
					{
						if (pfield.NumberOfCurrentValues > 0)
						{
							dfltVal = pfield.GetNthCurrentValue(1);
						}
						// ACHTUNG Danger...
						bool pfMultiVal = pfield.EnableMultipleValues;

						// After clearing, the field's own multiple-values setting is restored, so
						// later Add/Set calls see the original mode.
						pfield.EnableMultipleValues = true; // wegen ADDRANGE
						pfield.ClearCurrentValueAndRange();

						pfield.EnableMultipleValues = pfMultiVal;
					}

					object val;
					val = null;

					try
					{
						if (docParms != null && docParms.Count > 0)
						{
							string pfieldName = pfield.ParameterFieldName;
							FormParam fp;

							if (docParms.TryGetValue(pfieldName, out fp))
							{
								object fpVal;

								if (bPrinting && fp.print_val != null)
								{
									fpVal = fp.print_val;
								}
								else
								{
									fpVal = fp.val;
								}

								// Bit 1 selects discrete handling and bit 2 range handling; 3 runs
								// both blocks.
								int discrOrRange;

								if (pfield.DiscreteOrRangeKind == CRDiscreteOrRangeKind.crDiscreteValue)
								{
									discrOrRange = 1;
								}
								else if (pfield.DiscreteOrRangeKind == CRDiscreteOrRangeKind.crDiscreteValue)
								{
									discrOrRange = 2;
								}
								else
								{
									discrOrRange = 3;
								}

								// A plain value becomes val. An ArrayList on a pure discrete field
								// adds every element as a current value and skips everything below
								// via continue. When both kinds apply, element [2] of a list with
								// at least three elements becomes val.
								if ((discrOrRange & 1) == 1)
								{
									if (fpVal is ArrayList)
									{
										ArrayList valList = fpVal as ArrayList;

										if (discrOrRange == 3)
										{
											if (valList.Count >= 3)
											{
												val = valList[2];
											}
										}
										else if (valList.Count > 0)
										{
											foreach (object v in valList)
											{
												pfield.AddCurrentValue(v);
											}
											continue;
										}
									}
									else
									{
										val = fpVal;
									}

									if (val != null)
									{
										// Add is used here and the indexer in the range block, so
										// a field reaching both blocks updates the same entry
										// without a duplicate-key exception.
										_params.Add(i, fp.name);
									}
								}

								if ((discrOrRange & 2) == 2)
								{
									if (fpVal is ArrayList)
									{
										ArrayList valList3 = fpVal as ArrayList;

										if (valList3.Count >= 2)
										{
											// Elements [0] and [1] become the lower and upper
											// bounds, excluding both ends. The continue that
											// follows goes straight to the next field, so nothing
											// below runs for this one.
											pfield.AddCurrentRange(valList3[0],
																	valList3[1],
																	CRRangeInfo.crRangeNotIncludeUpperLowerValue);
											_params[i] = fp.name;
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
								Trace.WriteLine("Nix3: " + pfieldName, "FrmScan");
							}
						}

						// Fallback order: the first default value, which is then converted and set
						// below; otherwise the remembered current value, set as it is; otherwise a
						// placeholder chosen by value type. Types without a case leave val null,
						// and the field stays cleared.
						if (val == null)
						{
							if (pfield.NumberOfDefaultValues > 0)
							{
								Trace.WriteLineIf(logKernelBase, "$$DEFAULT");

								val = pfield.GetNthDefaultValue(1);
							}
							else if (dfltVal != null)
							{
								pfield.SetCurrentValue(dfltVal, pfield.ValueType);
							}
							else
							{
								Trace.WriteLineIf(logKernelBase, "$$DUMMY");

								switch (pfield.ValueType)
								{
									case CRFieldValueType.crBooleanField:
										{ val = false; } break;

									case CRFieldValueType.crInt16sField:
									case CRFieldValueType.crInt16uField:
									case CRFieldValueType.crInt32sField:
									case CRFieldValueType.crInt32uField:
									case CRFieldValueType.crInt8sField:
									case CRFieldValueType.crInt8uField:
										{ val = 0; } break;

									case CRFieldValueType.crCurrencyField:
									case CRFieldValueType.crNumberField:
										{ val = 0.0; } break;

									case CRFieldValueType.crDateField:
									case CRFieldValueType.crDateTimeField:
									case CRFieldValueType.crTimeField:
										{ val = DateTime.Now; } break;

									case CRFieldValueType.crStringField:
										{ val = ""; } break;

									default:
										break;
								}
							}
						}

						if (val != null)
						{
							// Non-string values for string fields are converted with ToString; for
							// example, the integer 5 becomes "5".
							if (pfield.ValueType == CRFieldValueType.crStringField)
							{
								if (!(val is string))
								{
									val = val.ToString();
								}
							}
							else if (pfield.ValueType == CRFieldValueType.crDateField)
							{
								// suche Datum aus DateTime heraus, sonst scheitert die Rep.ParameterInitialisierung am Typ

								val = KernelBase.GetDatePart(val);
							}
							else if (pfield.ValueType == CRFieldValueType.crTimeField)
							{
								val = KernelBase.GetTimePart(val);
							}
							else if (pfield.ValueType == CRFieldValueType.crCurrencyField
                                || pfield.ValueType == CRFieldValueType.crNumberField)
							{
								// Numeric fields of range kind ignore val and get their own
								// MinimumValue..MaximumValue as a range, excluding both ends.
								if (pfield.DiscreteOrRangeKind == CRDiscreteOrRangeKind.crRangeValue)
								{
									Trace.WriteLineIf(logKernelBase, "$$DUMMY---Range");

									pfield.AddCurrentRange(pfield.MinimumValue,
															pfield.MaximumValue,
															CRRangeInfo.crRangeNotIncludeUpperLowerValue);
									continue;
								}
								else
								{
									if (!(val is double || val is float))
									{
										val = Convert.ToDouble(val);
									}
								}
							}

							pfield.SetCurrentValue(val, pfield.ValueType);
						}
					}
					catch (Exception ex)
					{
						// The report lists the field's value type and, if known, the value with
						// its .NET type, then sends the text through VerweisManager.
						string msg = "";

						if (pfield != null)
						{
							msg += "pfd: " + pfield.ValueType.ToString() + "\r";
						}
						if (val != null)
						{
							msg += "Value: " + val.ToString() + " / " + val.GetType().ToString() + "\r";
						}

						Trace.WriteLine(ex.Message, "SetParameter");
						VerweisManager.SendeNachricht(
							Sprachtools.Translate(
							"Fehler beim Setzen des {0}. Parameters ({1}) aufgetreten.\r{2}\r{3}",
							i + 1, pfield.Name, ex.Message, msg),
							Sprachtools.Translate("FormularModul (AX)"));
					}
				}
			}

			return _params;
		}
		#endregion

		public override bool WinToCR(ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::WinToCR(1)", "|\\/|");

			// Pushes the holder's own settings; a null RDH throws.
			return WinToCR(RDH, RDH.PP);
		}

		#region WinToCR(PRINTER_PARAMS2 PP)

		/// <summary>
		/// Pushes PRINTER_PARAMS2 into a CRAXDRT report. It returns false for null settings,
		/// invalid PrinterSettings, a document of another type, or an empty report printer name
		/// after selection. Exceptions thrown after those checks are caught, and the method still
		/// returns true.
		/// </summary>
		public override bool WinToCR(ReportDocumentHolder RDH, PRINTER_PARAMS2 PP)
		{
			Trace.WriteLineIf(logKernelBase, "KernelAx::WinToCR(2)", "|\\/|");

			if (PP == null)
			{
				return false;
			}

			PrinterSettings pSet = PP.PrtSet;

			if (pSet == null || !pSet.IsValid)
			{
				return false;
			}

			CRAXDRT.Report rep = RDH.ReportDoc as CRAXDRT.Report;

			if (rep == null)
			{
				return false;
			}

			try
			{
				// SelectPrinter is called only when the name differs, which avoids resetting the
				// report's printer setup needlessly.
				if (rep.PrinterName != PP.Druckername)
				{
					rep.SelectPrinter("", PP.Druckername, "");
					Trace.WriteLineIf(logKernelBase, "CRAXDRT::Report::SelectPrinter("+PP.Druckername+")", "|\\/|");
				}

				if (rep.PrinterName == "")
				{
					return false;
				}

				try
				{
					// If the report rejects the requested duplex mode, the printer default is used
					// instead.
					rep.PrinterDuplex = PP.Dplx;
				}
				catch
				{
					rep.PrinterDuplex = CRPrinterDuplexType.crPRDTDefault;
				}

				rep.PaperOrientation = (PP.Querformat
										? CRPaperOrientation.crLandscape
										: CRPaperOrientation.crPortrait);

				// Source and size are set as the raw kinds of the PaperSource and PaperSize that
				// Printers2 resolves for these settings.
				rep.PaperSource = (CRPaperSource)Printers2.GetPaperSource(PP).RawKind;
				rep.PaperSize = (CRPaperSize)Printers2.GetPaperSize(PP).RawKind;

				// Margins are written only for user-defined settings, scaled by the base-class
				// factor f_margin and rounded to int.
				if (PP.Benutzerdef)
				{
					rep.TopMargin = Convert.ToInt32(f_margin * PP.RandOben);
					rep.LeftMargin = Convert.ToInt32(f_margin * PP.RandLinks);
					rep.RightMargin = Convert.ToInt32(f_margin * PP.RandRechts);
					rep.BottomMargin = Convert.ToInt32(f_margin * PP.RandUnten);
				}
			}
			catch (Exception ex)
			{
				string txt = ex.Message;
                System.Runtime.InteropServices.COMException x = ex as System.Runtime.InteropServices.COMException;
            }

			return true;
		}
		#endregion

		/// <summary>
		/// Releases the shared COM application, swallowing any exception. Because m_appl is
		/// readonly it keeps pointing at the released object, so this is only for shutdown after
		/// the last report use.
		/// </summary>
		public static void Free()
		{
			if (m_appl != null)
			{
				Trace.WriteLine("KernelAx::.dtor");

				try
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(m_appl);
				}
				catch
				{
				}
			}
		}
	}
}
