/*
 * Loads Crystal Reports documents held in ReportDocumentHolder objects, binds data and parameters
 * to them, and prints, faxes or exports them. PrepareReport sets up a report in this order:
 * barcode pictures (when sidecar data is present), then printer settings through
 * InitPrinterSettings, then subreport parameters and data, then main report data and parameters.
 * Printer settings move both ways between PRINTER_PARAMS2 and the report's PrintOptions: CRToWin
 * reads them from the report, and WinToCR or WinToCR_Lite writes them back. The static constructor
 * caches reflection handles to non-public library members, which several methods use later. The
 * docParms field carries caller parameters from PrepareReport to the SetParameter overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Forms;
using VerweisManager = Daten.VerweisManager;
using MapiSupport.SmtpMail;
using WindowsControlLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Währungen;

using FormularModul.CRXI_PrintLib;
using FormularModul.SyncPDF;

namespace FormularModul.CRXI_R2
{
	/// <summary>
	/// Zusammenfassung für K. Aufgabe: Zugriff auf Formulardateien, eigentliches Anzeigen und Drucken.
	/// </summary>
	public class KernelNET : KernelBase, IKernel
	{
		#region Fields

		/// <summary>
		/// Parameter list stored by PrepareReport and read by SetParameter(3). It holds the
		/// caller's own ArrayList, so the kernel defaults that SetParameter appends also show up in
		/// the caller's list.
		/// </summary>
		private ArrayList docParms;

		/// <summary>
		/// These reflection handles are filled once by the static constructor. If a lookup fails
		/// they stay null, and the methods that use them call them inside try blocks, so any
		/// failure lands in those catch paths.
		/// </summary>
		private static readonly Type tPaperSource;
		private static readonly Type tObjectFormat;
		private static readonly Type tFormatEngine;
		private static readonly FieldInfo fiPSrcKind;
		private static readonly MethodInfo miReportSource;
		private static readonly PropertyInfo piRasProperty;

		#endregion

		/// <summary>
		/// Resolves each non-public member once per AppDomain. GetField, GetProperty and GetMethod
		/// return null rather than throw when a name is not found.
		/// </summary>
		static KernelNET()
		{
			try
			{
				#region PaperSource

				tPaperSource = typeof(System.Drawing.Printing.PaperSource);
				// Reads the non-public "kind" field of PaperSource as a raw integer. CRToWin
				// compares Crystal's paper source against it, and WinToCR casts it to Crystal's
				// PaperSource.
				fiPSrcKind = tPaperSource.GetField("kind", BindingFlags.NonPublic | BindingFlags.Instance);

				#endregion

				#region ObjectFormat

				tObjectFormat = typeof(ObjectFormat);
				// Gives access to the underlying report-definition ObjectFormat, whose ToolTipText
				// Prep_Barcode reads to find barcode picture instructions.
				piRasProperty = tObjectFormat.GetProperty("RasProperty", BindingFlags.NonPublic | BindingFlags.Instance);

				#endregion

				#region FormatEngine

				tFormatEngine = typeof(FormatEngine);
				// Getter for the engine's report source, invoked by µGetPrintDocumentName to
				// obtain the report URI.
				miReportSource = tFormatEngine.GetMethod("get_ReportSource", BindingFlags.NonPublic | BindingFlags.Instance);

				#endregion
			}
			catch (Exception exp)
			{
				// The exception is read and dropped, so a failed lookup leaves the remaining
				// handles unset without stopping type initialisation.
				exp.Message.ToString();
			}
		}

		/// <summary>
		/// Records StartTick at construction; the other constructor leaves it to the base class.
		/// </summary>
		internal KernelNET()
			: base(CRViewerType.dotNet)
		{
			StartTick = DateTime.Now;

			Trace.WriteLine("Laaaaaaaaaaaaaaaaden");
			Trace.WriteLineIf(logKernelBase, "KernelNET::.ctor(1)", "|\\/|");
		}

		/// <summary>
		/// Passes the flag through to the base constructor and, unlike the parameterless
		/// constructor, does not set StartTick.
		/// </summary>
		internal KernelNET(bool bFormulartor)
			: base(CRViewerType.dotNet, bFormulartor)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::.ctor(2)", "|\\/|");
		}

		#region Interface IFormularLogik

		/// <summary>
		/// Each call builds a new viewer bound to this kernel instance.
		/// </summary>
		public Control CreateViewer()
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::CreateViewer", "|\\/|");
			return (new NETReportViewer(this));
		}

		/// <summary>
		/// Builds printer parameters from the report's own PrintOptions. It returns false with pp
		/// null when there is no document, and false when Printers2 finds no parameters for the
		/// printer. An empty printer name means the standard printer is used.
		/// </summary>
		public bool CRToWin(ReportDocumentHolder RDH, out PRINTER_PARAMS2 pp)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::CRToWin", "|\\/|");

			pp = null;
			ReportDocument rpt = GetReportDocument(RDH);
			if (rpt == null)
			{
				return false;
			}

			PrintOptions PrintOpt = rpt.PrintOptions;

			// Sets NoPrinter on the report itself before the printer name is read, so calling this
			// method changes the document's print options.
			PrintOpt.NoPrinter = false;
			pp = PrintOpt.PrinterName == "" ? Printers2.GetPrinterParams(Printers2.StandardPrinterName) : Printers2.GetPrinterParams(PrintOpt.PrinterName);

			if (pp == null)
				return false;

			pp.Dplx = Duplex_CR2Win(PrintOpt.PrinterDuplex);
			pp.Querformat = (PrintOpt.PaperOrientation == PaperOrientation.Landscape);

			PageMargins pm = PrintOpt.PageMargins;
			// Only non-negative margins are copied, and each is scaled by 0.175 and rounded by
			// Convert.ToInt32. For example, a topMargin of 1440 gives RandOben 252.
			if (pm.topMargin >= 0)
				pp.RandOben = Convert.ToInt32(pm.topMargin * 0.175);
			if (pm.leftMargin >= 0)
				pp.RandLinks = Convert.ToInt32(pm.leftMargin * 0.175);
			if (pm.rightMargin >= 0)
				pp.RandRechts = Convert.ToInt32(pm.rightMargin * 0.175);
			if (pm.bottomMargin >= 0)
				pp.RandUnten = Convert.ToInt32(pm.bottomMargin * 0.175);

			// Matches the report's paper size against the printer's list by integer Kind. For
			// example, size value 9 takes the name of the printer entry whose Kind is 9. A value
			// of 0 or less, or no match, leaves the name empty, so the printer's default paper
			// name is used.
			int nDummy = (int)PrintOpt.PaperSize;
			pp.Papiername = "";
			if (nDummy > 0)
			{
				foreach (System.Drawing.Printing.PaperSize ps in Printers2.GetPaperSizes(pp))
				{
					if ((int)ps.Kind == nDummy)
					{
						nDummy = -1;
						pp.Papiername = ps.PaperName;
						break;
					}
				}
			}
			if (pp.Papiername == "")
				pp.Papiername = pp.PrtSet.DefaultPageSettings.PaperSize.PaperName;

			try
			{
				// The report's paper source value holds the raw tray kind read through
				// fiPSrcKind, as WinToCR writes it, so it is compared directly.
				nDummy = (int)PrintOpt.PaperSource;
				// If no tray's raw kind matches, the default tray's name is used. Any exception in
				// this block, such as a null reflection handle, shows a warning and leaves
				// Papierquelle as it stood.
				pp.Papierquelle = "";

				foreach (System.Drawing.Printing.PaperSource ps in Printers2.GetPaperSources(pp))
				{
					if (Convert.ToInt32(fiPSrcKind.GetValue(ps)) == nDummy)
					{
						pp.Papierquelle = ps.SourceName;
						break;
					}
				}
				if (pp.Papierquelle == "")
					pp.Papierquelle = pp.PrtSet.DefaultPageSettings.PaperSource.SourceName;
			}
			catch
			{
				VerweisManager.SendMessage(Sprachtools.Translate("Der gewünschte Papiereinzug konnte nicht ermittelt werden.\nEs wird der Standardeinzug verwendet. (#RFLPREM)"), Sprachtools.Translate("Achtung!"), MessageType.Error, MessageOptions.Ok);
			}

			// Returns true even when the paper source could not be determined.
			return true;
		}

		/// <summary>
		/// Adds one use, then calls DecUseCount repeatedly while the returned count is positive.
		/// This ends once the count reports zero, so every outstanding use is released before the
		/// holder drops the document. If an exception occurs, a message is shown and ClearDocument
		/// is skipped.
		/// </summary>
		public override void DisposeDocument(ref ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::DisposeDocument", "|\\/|");

			ReportDocument rpt = GetReportDocument(RDH);
			if (rpt != null)
			{
				try
				{
					int e = rpt.IncUseCount();
					while (e > 0)
					{
						Trace.WriteLine("DecUseCount: " + e.ToString());
						e = rpt.DecUseCount();
					}

					RDH.ClearDocument();
				}
				catch (Exception exp)
				{
					VerweisManager.SendMessage(exp.Message);
				}
			}
		}

		/// <summary>
		/// Export follows one of three routes. Excel uses explicit format options. PDF goes through
		/// the configured PDF printer when that is enabled. All other formats, and a PDF fallback
		/// the user accepts, use Crystal's ExportToDisk, with ExportFormatType2 converted by its
		/// numeric value. Any exception is reported and yields false.
		/// </summary>
		public bool ExportToDisk(ReportDocumentHolder RDH, ExportFormatType2 Format, string Filename)
		{
			try
			{
				ReportDocument rpt = GetReportDocument(RDH);
				if (rpt == null)
					return false;

				// Excel export always shows grid lines and uses variable column widths, writing
				// straight to Filename.
				if (Format == ExportFormatType2.Excel)
				{
					ExcelFormatOptions e = ExportOptions.CreateExcelFormatOptions();
					e.ShowGridLines = true;							//zeige Gitterlinien
					e.ExcelUseConstantColumnWidth = false;	//Spaltenbreiten nicht konstant
					DiskFileDestinationOptions df = new DiskFileDestinationOptions();
					df.DiskFileName = Filename;
					ExportOptions exportOpts = new ExportOptions();
					exportOpts.ExportDestinationOptions = df;
					exportOpts.ExportDestinationType = ExportDestinationType.DiskFile;
					exportOpts.ExportFormatOptions = e;
					exportOpts.ExportFormatType = ExportFormatType.Excel;
					rpt.Export(exportOpts);

					return true;
				}

				//N E U 13.03.08
				if (Format == ExportFormatType2.PortableDocFormat && Konfiguration.UsePdfDrucker)
				{
					string sPdfDrucker = Konfiguration.PdfDrucker;
					// The printer route is taken only when the configured printer name contains
					// "PDF", ignoring case. Otherwise control falls through to Crystal's own
					// export.
					if (sPdfDrucker.IndexOf("PDF", StringComparison.InvariantCultureIgnoreCase) >= 0)
					{
						string errMsg = "";
						MessageOption rc = MessageOption.DialogInactive;
						PrinterSettings ps = Printers.GetPrinterSettings(sPdfDrucker);
						if (ps == null)		//1. Nachsehen, ob Drucker gefunden werden konnte
							errMsg = Sprachtools.Translate("Der PDF-Drucker '") + sPdfDrucker + Sprachtools.Translate("' konnte nich gefunden werden.");
						else
						{
							PRINTER_PARAMS2 OldPrtParams = null;
							try
							{
								// Takes the shared PDF mutex at once if it is free. Otherwise a
								// modal dialog waits for it, and its result and error text decide
								// whether printing goes ahead.
								if (SyncPDF.SyncPDF.GetMutex())
									rc = MessageOption.Ok;
								else
								{
									using (SyncProgressForm spf = new SyncProgressForm())
									{
										spf.Modus = SyncModus.LockMutex;
										rc = spf.ShowDialog(MainWindowHelper.MainParent).ToMessageOption();
										errMsg = spf.SyncError;
									}
								}

								if (rc == MessageOption.Ok)
								{
									// Temporarily swaps in parameters built from the PDF printer.
									// Only the printer name is pushed to the report, fax mode is
									// turned off and pages 1 to 999999 are printed. A second
									// dialog then waits for Filename to appear.
									OldPrtParams = RDH.PP;
									RDH.PP = new PRINTER_PARAMS2(ps);	//2. Printer ist ok, PrtParams erzeugen
									WinToCR_Lite(RDH, RDH.PP);					//3. PrtParams dem RDH verklabeln
									RDH.PP.Faxmodus = false;						//4. Vorhandene Variablen uberschreiben
									RDH.PP.SeiteAnfang = 1;
									RDH.PP.SeiteEnde = 999999;
									PrintToPrinter(RDH);								//5. Auf den PDF-Drucker drucken!
									using (SyncProgressForm spf = new SyncProgressForm())
									{
										spf.Modus = SyncModus.Wait4File;
										spf.Filename = Filename;
										rc = spf.ShowDialog(MainWindowHelper.MainParent).ToMessageOption();
										errMsg = spf.SyncError;
									}
								}
							}
							catch (Exception exp)
							{
								rc = MessageOption.DialogInactive;
								errMsg = exp.Message;
							}
							finally
							{
								// The mutex is released on every path out of the try block,
								// including exceptions.
								SyncPDF.SyncPDF.FreeMutex();
							}

							MainWindowHelper.MainWindow.Activate();

							// The previous parameters are restored only if the swap actually
							// happened, so a lock failure leaves RDH.PP untouched.
							if (OldPrtParams != null)
							{
								RDH.PP = OldPrtParams;				//6. Finaler Schritt: Alten PrtParams wiederherstellen
								WinToCR_Lite(RDH, RDH.PP);		//7. Alte Druckparameter an Crystal übergeben
							}

							// On failure the user is asked whether to fall back. Answering No
							// returns false, and Yes continues to the direct ExportToDisk call
							// below.
							if (rc == MessageOption.Ok)
								return true;          //Nur falls oben kein Fehler. Sonst noch einmal normal versuchen..
							else
							{
								rc = VerweisManager.SendMessage(Sprachtools.Translate("Es ist ein Fehler bei der PDF-Konvertierung aufgetreten.\r\rUrsache: {0}\r\rMöchten sie ersatzweise den PDF-Konverter von FENVITO benutzen?", errMsg), Sprachtools.Translate("Fehler"), MessageType.Warning, MessageOptions.YesNo);
								if (rc == MessageOption.No)
									return false;
							}
						}
					}
				}
				// E N D E

				rpt.ExportToDisk((ExportFormatType)Enum.ToObject(typeof(ExportFormatType), Format), Filename);
				return true;
			}
			catch (Exception exp)
			{
				VerweisManager.SendException(exp);
				return false;
			}
		}

		/// <summary>
		/// Each of these four extraction members returns null without reading its argument, so
		/// callers must handle a null result.
		/// </summary>
		public List<string> ExtractTableFieldNames(object Table)
		{
			return null;
		}

		public List<string> ExtractGroupFieldNames(object Report)
		{
			return null;
		}

		public List<string> ExtractParamFieldNames(object Report)
		{
			return null;
		}

		public ArrayList ExtractTables(object Report)
		{
			return null;
		}

		/// <summary>
		/// Returns an empty string both for a missing document and for a report whose keywords are
		/// null.
		/// </summary>
		public string GetKeywordsInReport(ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::GetKeywordsInReport", "|\\/|");

			ReportDocument rpt = GetReportDocument(RDH);
			if (rpt == null)
				return "";
			else
				return rpt.SummaryInfo.KeywordsInReport ?? "";
		}

		/// <summary>
		/// The "as" cast yields null when the holder contains an object of another type, and every
		/// caller treats that null as "no document".
		/// </summary>
		public ReportDocument GetReportDocument(ReportDocumentHolder RDH)
		{
			if (RDH != null && RDH.ReportDoc != null)
				return RDH.ReportDoc as ReportDocument;
			else
				return null;
		}

		/// <summary>
		/// Expects a non-null RDH. A copy of the existing parameters is used when present.
		/// Otherwise stored parameters are loaded, and if that fails they are read from the report
		/// through CRToWin. RDH.PP is replaced only after WinToCR accepts the parameters, so a
		/// rejected set leaves the holder unchanged.
		/// </summary>
		public bool InitPrinterSettings(ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::InitPrinterSettings", "|\\/|");

			PRINTER_PARAMS2 pp = null;
			if (RDH.PP != null)
			{
				pp = (PRINTER_PARAMS2)RDH.PP.Clone();
			}
			else if (!LoadPrinterParams(RDH, false, out pp) && !CRToWin(RDH, out pp))
				return false;

			if (WinToCR(RDH, pp))
			{
				RDH.PP = pp;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Exceptions from Load are not caught here and propagate to the caller.
		/// </summary>
		public override ReportDocumentHolder LoadFormularFromFile(string FileName, string ParamName, int FormID)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::LoadFormularFromFile", "|\\/|");

			ReportDocument CRFormular = new ReportDocument();
			CRFormular.Load(FileName);

			return new ReportDocumentHolder(CRViewerType.dotNet, CRFormular, FileName, ParamName, FormID);
		}

		/// <summary>
		/// Recursively walks the report's objects to turn barcode picture instructions into
		/// temporary image files. A subreport's table is detached from its DataSet and placed in a
		/// new one for the recursive call, because a DataTable can belong to only one DataSet at a
		/// time. It is then put back into its original DataSet.
		/// </summary>
		private void Prep_Barcode(ReportDocumentHolder RDH, ReportDocument rpt, DataSet dataSet, Dictionary<string, DataTable> sub_dictTables, ref Dictionary<string, KeyValuePair<string, Bitmap>> dictPict)
		{
			try
			{
				foreach (ReportObject reportObject in rpt.ReportDefinition.ReportObjects)
				{
					if (reportObject.Kind == ReportObjectKind.SubreportObject)
					{
						SubreportObject so = reportObject as SubreportObject;
						string s_name = so.SubreportName;

						ReportDocument sub_rpt = so.OpenSubreport(s_name);

						DataTable sub_dt;
						if (sub_dictTables.TryGetValue(s_name, out sub_dt))
						{
							DataSet sub_ds = sub_dt.DataSet;
							if (sub_ds != null)
								sub_ds.Tables.Remove(sub_dt);
							DataSet sub_dataSet = new DataSet();
							sub_dataSet.Tables.Add(sub_dt);

							Prep_Barcode(RDH, sub_rpt, sub_dataSet, sub_dictTables, ref dictPict);

							sub_dataSet.Tables.Clear();
							if (sub_ds != null)
								sub_ds.Tables.Add(sub_dt);
						}
					}
					else if (reportObject.Kind == ReportObjectKind.PictureObject)
					{
						ObjectFormat ObjFrmt = reportObject.ObjectFormat;
						// Picture tooltips with four '@'-separated parts and a first part of ZPAV
						// (any case) are processed. For example, "zpav@X@{T.A}@{T.B.ID}" gives
						// type X, data column A of table T, target column B and key column ID.
						CrystalDecisions.ReportAppServer.ReportDefModel.ObjectFormat CRI_XI_RObject = piRasProperty.GetValue(ObjFrmt, null) as CrystalDecisions.ReportAppServer.ReportDefModel.ObjectFormat;
						string tip = CRI_XI_RObject.ToolTipText;

						if (!String.IsNullOrEmpty(tip))
						{
							string[] sa = tip.Split('@');
							if (sa.Length == 4 && sa[0].ToUpper() == "ZPAV")
							{
								string typ = sa[1];
								string[] fdn = sa[2].Replace("{", "").Replace("}", "").Split('.');
								string[] fdn2 = sa[3].Replace("{", "").Replace("}", "").Split('.');

								DataTable dt = dataSet.Tables[fdn[0]];
								DataColumn dc = dt.Columns[fdn[1]];
								// The second column is looked up in the data table named by the
								// first reference, not in the table named in the fourth part; that
								// table name is used only for the database update.
								DataColumn dc2 = dt.Columns[fdn2[1]];

								foreach (DataRow dr in dt.Rows)
								{
									string data = dr[dc].ToString();
									if (!String.IsNullOrEmpty(data))
									{
										DataSet ds = new DataSet();
										// The sidecar XML, schema included, is parsed again for
										// every row with non-empty data, and each row gets its own
										// temporary file path.
										ds.ReadXml(new MemoryStream(Encoding.Default.GetBytes(RDH.aFilialdateiXML)), XmlReadMode.ReadSchema);

										string pfowez = Path.GetTempFileName();

										if (BarcodeHelper.Barcode2Grafik(ds, dc2, dr, data, typ, false, true, (fdn2.Length < 3), ref pfowez, ref dictPict))
										{
											// Only files for which image generation succeeded are
											// recorded on the holder as temporary picture files.
											RDH.TempPictureFiles.Add(pfowez);

											// With a three-part target reference, the row's key is
											// parsed as an invariant integer and the file path is
											// written to the named table and column. For example,
											// key 42 and key column ID give the condition "ID=42".
											// Rows whose key does not parse are not updated.
											if (fdn2.Length == 3)
											{
												long keyValue;
												if (long.TryParse(dr[fdn2[2]]?.ToString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out keyValue))
												{
													dbConn.EnableExceptions();
													dbConn.UpdateValues(fdn2[0], fdn2[2] + "=" + keyValue.ToString(System.Globalization.CultureInfo.InvariantCulture), new Parameter(fdn2[1], pfowez));
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception exp)
			{
				// An exception ends the walk for all remaining objects of this report and is
				// reported with the error caption.
				VerweisManager.SendException(exp, null, Sprachtools.S_Fehler);
			}
		}

		/// <summary>
		/// Returns false only when the holder has no document. Subreport tables are keyed by
		/// subreport name, ignoring case, and Dictionary.Add throws on a repeated name. This means
		/// a DataSet source holding two tables, or two sources naming the same subreport, raises an
		/// exception from this method.
		/// </summary>
		public override bool PrepareReport(ReportDocumentHolder RDH, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet dataSet, SubreportDataSource[] subReportDataSources, ArrayList DocParams, string ReportName)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::PrepareReport(1)", "|\\/|");

			ReportDocument ReportDoc = GetReportDocument(RDH);
			if (ReportDoc == null)
				return false;

			Dictionary<string, DataTable> sub_dictTables = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
			if (subReportDataSources != null)
			{
				foreach (SubreportDataSource srds in subReportDataSources)
				{
					if (srds.DataSource is DataTable)
						sub_dictTables.Add(srds.SubReport, srds.DataSource as DataTable);
					if (srds.DataSource is DataSet)
						foreach (DataTable dtable in (srds.DataSource as DataSet).Tables)
							sub_dictTables.Add(srds.SubReport, dtable);
				}
			}

			// Main report tables are keyed by table name, ignoring case, for matching in
			// Set_LogonInfo_XMLData.
			Dictionary<string, DataTable> dictTables = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
			if (dataSet != null)		//Geliefertes oder erzeugtes DataSet => Index der Kunden-Tabelle holen
				foreach (DataTable dtable in dataSet.Tables)
					dictTables.Add(dtable.TableName, dtable);

			// Barcode preparation runs only for sidecar data. Messages go into a fresh protocol
			// cache, and every bitmap collected in dictPict is disposed afterwards, whether or not
			// preparation succeeded.
			if (BarcodeHelper.IsSidecarData(RDH.aFilialdateiXML))
			{
				ProtokollCache.ClearCache();
				ProtokollCache.BeginCache(false);
				ProtokollCache.SetKontext("Folgende Ereignisse können die Anzeige des Berichtes verhindern:");

				Dictionary<string, KeyValuePair<string, Bitmap>> dictPict = new Dictionary<string, KeyValuePair<string, Bitmap>>();
				try
				{
					Prep_Barcode(RDH, ReportDoc, dataSet, sub_dictTables, ref dictPict);
				}
				catch (Exception exp)
				{
					exp.Message.ToString();
				}
				finally
				{
					foreach (KeyValuePair<string, Bitmap> kvp in dictPict.Values)
						kvp.Value.Dispose();
				}

				ProtokollCache.EndCache(true);
			}
			// The result of InitPrinterSettings is not checked, so preparation continues with
			// whatever printer settings the report already has.
			InitPrinterSettings(RDH);
			if (ReportName != null)
				ReportDoc.SummaryInfo.ReportTitle = ReportName;

			// Must be stored before SetParameterP, because SetParameter(3) reads and extends
			// docParms.
			docParms = DocParams;

			ProtokollCache.BeginCache(false);
			ProtokollCache.SetKontext(Sprachtools.Translate("Folgende Ereignisse können die Anzeige des Berichtes verhindern:"));

			// Passing true makes SetParameterP also bind data tables and logon details for the
			// subreports and the main report.
			SetParameterP(ReportDoc, false, true, dictTables, sub_dictTables);

			ProtokollCache.EndCache(false);

			Trace.WriteLine("Prep. Report --");
			return true;
		}

		/// <summary>
		/// Prints to a file through a PrinterSettings object prepared from RDH.PP. Pages 0 to 0, or
		/// the AlleSeiten flag, mean all pages; for example, 2 to 5 selects SomePages from 2 to 5.
		/// The page settings passed along always have Landscape set to true.
		/// </summary>
		protected override void PrintToFile(ReportDocumentHolder RDH, string Filename)
		{
			ReportDocument rpt = GetReportDocument(RDH);
			if (rpt != null)
			{
				PRINTER_PARAMS2 PP = RDH.PP;
				PrinterSettings prtSet = PP.PrtSet;
				prtSet.PrintFileName = Filename;
				prtSet.Collate = PP.Sortieren;
				prtSet.Copies = PP.Kopien;
				prtSet.PrintToFile = true;
				if (PP.AlleSeiten || (PP.SeiteAnfang == 0 && PP.SeiteEnde == 0))
					prtSet.PrintRange = PrintRange.AllPages;
				else
				{
					prtSet.ToPage = PP.SeiteEnde;
					prtSet.FromPage = PP.SeiteAnfang;
					prtSet.PrintRange = PrintRange.SomePages;
				}

				PageSettings ps = new PageSettings(prtSet);
				ps.Landscape = true;
				rpt.PrintToPrinter(prtSet, ps, false);
			}
		}

		/// <summary>
		/// The fax route is used only when fax mode, the fax licence and an email header are all
		/// present. Otherwise the report is printed directly through Crystal.
		/// </summary>
		protected override void PrintToPrinter(ReportDocumentHolder RDH)
		{
			PRINTER_PARAMS2 PP = RDH.PP;

			if (PP.Faxmodus && FaxLizenz && EmailHeader != null)
			{
				string ld = PP.Druckername.ToLower();
				StructFAX sf = new StructFAX();

				sf.Druckername = PP.Druckername;
				sf.Betreff = EmailHeader.Betreff.Trim();
				sf.Username = EmailHeader.Absender.DisplayName.Trim();
				sf.ZielNummer = EmailHeader.Fax.Trim();
				sf.FormatLayout = SearchControlCode(RDH, "formular_option");
				// A unique name in the temp folder, made of the prefix, a 32-character GUID
				// without hyphens and the ".tmp" extension.
				sf.Filename = Path.GetTempPath() + "~T1~" + Guid.NewGuid().ToString().Replace("-", "") + ".tmp";

				PrintToFile(RDH, sf.Filename);

				int waitntry = 0;
				// An IOException is retried every 300 ms while the waited time is under 10000 ms.
				// That gives up to 35 attempts, after which the last IOException is rethrown. Any
				// other exception leaves immediately.
				while (true)
				{
					try
					{
						ZFormatEngine.TobitFAX(sf);
						break;	//Es hatte gefunkt!
					}
					catch (IOException)
					{
						if (waitntry < 10000)
						{
							waitntry += 300;
							Thread.Sleep(300);
							continue;
						}
						throw;
					}
				}
			}
			else
			{
				ReportDocument rpt = GetReportDocument(RDH);
				if (rpt != null)
				{
					const string logFormat = "{0:yyyy-MM-ddTHH:mm:ss.fff} {1}";
					// The interpolated string turns the doubled braces into "{2}" and "{3}", which
					// string.Format then fills. The entry therefore ends with, for example,
					// "[PrintToPrinter - Start (1...3)]".
					Log.Logger(string.Format($"{logFormat} ({{2}}...{{3}})]", DateTime.Now, "[PrintToPrinter - Start", PP.SeiteAnfang, PP.SeiteEnde), true);
					rpt.PrintToPrinter(PP.Kopien, PP.Sortieren, PP.SeiteAnfang, PP.SeiteEnde);
					Log.Logger(string.Format(logFormat, DateTime.Now, "[PrintToPrinter - Ende]"), true);
				}
			}
		}

		/// <summary>
		/// Searches only the sections that come before the first section whose name starts with
		/// "D". It returns the text of the first text object whose name matches ControlCode,
		/// ignoring case, and returns an empty string for a null holder, a missing document, an
		/// empty code or no match.
		/// </summary>
		protected override string SearchControlCode(ReportDocumentHolder RDH, string ControlCode)
		{
			if (RDH == null)
				return "";
			ReportDocument rpt = GetReportDocument(RDH);
			if (rpt == null || String.IsNullOrEmpty(ControlCode))
				return "";

			foreach (Section s in rpt.ReportDefinition.Sections)
			{
				if (s.Name.StartsWith("D"))
					break;
				foreach (ReportObject ro in s.ReportObjects)
				{
					if (ro.Kind == ReportObjectKind.TextObject && String.Compare(ro.Name, ControlCode, true) == 0)
						return (ro as CrystalDecisions.CrystalReports.Engine.TextObject).Text;
				}
			}

			return "";
		}

		/// <summary>
		/// Binds each table by the "Database DLL" attribute of its connection. For ODBC tables it
		/// sets credentials from dbConn. For ADO, field-definition and XML tables it attaches a
		/// DataTable. Any other DLL is reported. Tables without connection attributes are left
		/// alone, and an exception in one table is traced while the loop moves on to the next.
		/// </summary>
		private void Set_LogonInfo_XMLData(ReportDocument ReportDoc, Dictionary<string, DataTable> dictTables)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::Set_LogonInfo_XMLData", "|\\/|");

			Database db = ReportDoc.Database;
			for (int iTable = 0; iTable < db.Tables.Count; iTable++)
			{
				try
				{
					Table table = db.Tables[iTable];
					CrystalDecisions.Shared.ConnectionInfo CI = table.LogOnInfo.ConnectionInfo;
					if (CI.Attributes.Collection.Count > 0)
					{
						string s = CI.Attributes.Collection.Lookup("Database DLL").ToString().ToLowerInvariant();
						if (s == "crdb_odbc.dll") //ODBC
						{
							TableLogOnInfo logInfo = table.LogOnInfo;
							CI = logInfo.ConnectionInfo;
							CI.UserID = dbConn.User;
							CI.Password = dbConn.Password;
							CI.ServerName = BuildDSN();
							CI.DatabaseName = dbConn.Database;
							table.ApplyLogOnInfo(logInfo);
						}
						else if ((String.CompareOrdinal(s, 0, "crdb_ado", 0, 8) == 0 || s == "crdb_fielddef.dll" || s == "crdb_xml.dll") && dictTables != null)
						{
							DataTable dt;
							if (dictTables.TryGetValue(table.Name, out dt))
								table.SetDataSource(dt);
							else
							{
								//N E U 08.2006: Bug im CR. Er (v12) hängt von einer vorhandenen Verbindung den kompletten Tabellennamen an.
								//Dessen Kopie liegt dann im LogOnInfo.TableName.
								string otn = table.LogOnInfo.TableName;
								// Falls back to the last '/'-separated segment of the logon table
								// name. For example, "conn/schema/Kunden" is looked up as
								// "Kunden".
								if (otn != null)
								{
									string[] ota = otn.Split(new char[] { '/' });
									if (ota.Length > 0)
										if (dictTables.TryGetValue(ota[ota.Length - 1], out dt))
										{
											table.SetDataSource(dt);
											continue;
										}
								}
								//needs a name
								if (dictTables.Count == 1 && db.Tables.Count == 1)
								{
									Dictionary<string, DataTable>.ValueCollection.Enumerator dv = dictTables.Values.GetEnumerator();
									dv.MoveNext();
									table.SetDataSource(dv.Current);
									continue;
								}
								string errMsg = Sprachtools.Translate("DataSet für Tabelle '{0}' nicht gefunden.", table.Name);
								// Dummy-Datenbank-Tabelle im Sub-Report!
								if (!table.Name.Equals("VDALieferscheinZeile"))
								{
									VerweisManager.SendMessage(errMsg);
								}
								Trace.WriteLine(errMsg);
							}
						}
						else
						{
							string errMsg =Sprachtools.Translate("Unbekannte DLL '{0}' für Tabelle '{1}'.", s, table.Name);
							VerweisManager.SendMessage(errMsg);
							Trace.WriteLine(errMsg);
						}
					}
				}
				catch (Exception exp)
				{
					Trace.WriteLine(exp.Message, "KernelNET::Set_LogonInfo_XMLData");
				}
			}
		}

		/// <summary>
		/// Accepts the legacy call shape and does nothing, so credentials passed this way have no
		/// effect.
		/// </summary>
		[Obsolete("Nur für die Kompatibilität mit den alten Kernel")]
		public void SetLogOnInfo(ref ReportDocumentHolder RDH, string User, string Password)
		{
			//Nur der Vollständigkeit halber.
		}

		/// <summary>
		/// Throws ArgumentException when the holder has no Crystal document. It sets parameters
		/// only, without binding data, and bPrinting selects print values where they exist.
		/// </summary>
		public void SetParameter(bool bPrinting, ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::SetParameter(1)", "|\\/|");

			ReportDocument ReportDoc = GetReportDocument(RDH);
			if (ReportDoc == null)
				throw new ArgumentException("Typ 'CrystalDecisions...ReportDocument' erwartet");

			Trace.WriteLine("SP+ b,r");
			SetParameterP(ReportDoc, bPrinting, false, null, null);
			Trace.WriteLine("SP- b,r");
		}

		/// <summary>
		/// Appends the user ISO code and the client currency parameters to docParms unless a
		/// parameter with that name is already there. It then fills each parameter field from
		/// docParms, from report defaults or from a typed dummy value. It always returns null.
		/// </summary>
		protected Dictionary<int, string> SetParameter(ReportDocument rpd, bool bPrinting, ReportDocument basedoc, string sr_name)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::SetParameter(3)", "|\\/|");
			bool bUserISOCode = true, bMandantenWährung = true, bMandantenWährungNKS = true;

			//Noch nicht vorhandene Parameter vom Kernel setzen lassen
			if (docParms == null)
				docParms = new ArrayList();
			else
			{
				foreach (FormParam fp in docParms)
				{
					if (fp.name == UserISOCode)
						bUserISOCode = false;
					else if (fp.name == MandCurrency)
						bMandantenWährung = false;
					else if (fp.name == MandenWährungNKS)
						bMandantenWährungNKS = false;
				}
			}

			if (bUserISOCode)
				docParms.Add(new FormParam(KernelBase.UserISOCode, User.Current.IsoCode.ToString()));
			if (bMandantenWährung)
			{
				Währung w = Mandant.Current.Währung;
				//Falls nicht definiert: Zeichen nehmen, sonst WKZ
				docParms.Add(new FormParam(KernelBase.MandCurrency, w.WKZ == "" ? w.Kurzbez : w.WKZ));
			}
			if (bMandantenWährungNKS)
				docParms.Add(new FormParam(KernelBase.MandenWährungNKS, Mandant.Current.Währung.Nachkommastellen));

			int pfc = rpd.DataDefinition.ParameterFields.Count;
			for (int index = 0; index < pfc; index++)
			{
				ParameterFieldDefinition pfd = rpd.DataDefinition.ParameterFields[index];

				// Skips subreport-linked fields whose names start with "Pm-" and contain any
				// character from cc_skip; their current values are left as they are.
				if (pfd.ReportName != "" && pfd.Name.StartsWith("Pm-") && pfd.Name.IndexOfAny(cc_skip) != -1)
				{
					Trace.WriteLine($"Skip: {pfd.Name}", "SetPrm");
					continue;
				}

				// Fields of unknown usage are skipped before their current values are cleared.
				if (pfd.ParameterFieldUsage2 == ParameterFieldUsage2.Unknown)
					continue;

				ParameterValues ppvdef = null;
				// Current values are saved and cleared. The saved copy is restored only when
				// neither docParms nor the default values supply anything.
				if (pfd.HasCurrentValue)
				{
					ppvdef = (ParameterValues)pfd.CurrentValues.Clone();
					pfd.CurrentValues.Clear();
				}

				try
				{
					object oCurVal = null;
					if (docParms != null && docParms.Count > 0)
					{
						bool bFound = false;
						string sFldName = pfd.ParameterFieldName;
						foreach (FormParam fp in docParms)
						{
							if (fp.name == sFldName)
							{
								// While printing, a non-null print_val takes priority over the
								// normal value.
								object oVal = (bPrinting && fp.print_val != null) ? fp.print_val : fp.val;

								if (pfd.DiscreteOrRangeKind == DiscreteOrRangeKind.DiscreteValue)
								{
									// For a discrete field, an ArrayList becomes several discrete
									// values; any other value is passed on as a scalar.
									ArrayList fpval = (oVal as ArrayList);
									if (fpval != null)
									{
										ParameterValues ppv = new ParameterValues();
										foreach (object o in fpval)
										{
											ParameterDiscreteValue pdv = new ParameterDiscreteValue();
											pdv.Value = o;
											ppv.Add(pdv);
										}
										oCurVal = ppv;
									}
									else
										oCurVal = oVal;
								}
								else if (pfd.DiscreteOrRangeKind == DiscreteOrRangeKind.RangeValue)
								{
									if (oVal is ArrayList)
									{
										ParameterValues ppv = new ParameterValues();
										ArrayList fpval = (oVal as ArrayList);
										// A range field takes its first two list items as start
										// and end; for example, [1, 10] gives 1 to 10 and extra
										// items are ignored. Fewer than two items leave oCurVal
										// null, so the fallbacks below apply.
										if (fpval.Count >= 2)
										{
											ParameterRangeValue prv = new ParameterRangeValue();
											prv.StartValue = fpval[0];
											prv.EndValue = fpval[1];
											ppv.Add(prv);
											oCurVal = ppv;
										}
										else
											Trace.WriteLine("Nix1a", "FrmScan");
									}
									else
										Trace.WriteLine("Nix1b", "FrmScan");
								}
								else
								{
									// For fields that take both kinds, each inner ArrayList
									// becomes a range of its first two items and any other element
									// a discrete value. For example, [5, [10, 20]] gives 5 plus 10
									// to 20.
									ArrayList fpval = (oVal as ArrayList);
									if (fpval != null)
									{
										ParameterValues ppv = new ParameterValues();
										foreach (object o in fpval)
										{
											ArrayList fpval2 = (o as ArrayList);
											if (fpval2 != null)
											{
												ParameterRangeValue prv = new ParameterRangeValue();
												prv.StartValue = fpval2[0];
												prv.EndValue = fpval2[1];
												ppv.Add(prv);
											}
											else
											{
												ParameterDiscreteValue pdv = new ParameterDiscreteValue();
												pdv.Value = o;
												ppv.Add(pdv);
											}
										}
										oCurVal = ppv;
									}
									else
										Trace.WriteLine("Nix2", "FrmScan");
								}
								bFound = true;
								break;
							}
						}

						if (!bFound)
							Trace.WriteLine("Nix3: " + sFldName, "FrmScan");
					}

					if (oCurVal == null)
					{
						// Fallback order: the first default value (a range is wrapped, a discrete
						// value is unwrapped), then the saved current values, then a dummy value
						// by type. Other value kinds stay unset.
						if (pfd.DefaultValues.Count > 0)
						{
							Trace.WriteLineIf(logKernelBase, "$$DEFAULT");
							ParameterValue pv = pfd.DefaultValues[0];
							if (pv.IsRange)
							{
								ParameterValues ppv = new ParameterValues();
								ppv.Add(pv);
								oCurVal = ppv;
							}
							else
								oCurVal = (pv as ParameterDiscreteValue).Value;
						}
						else if (ppvdef != null && ppvdef.Count > 0)
							pfd.CurrentValues.AddRange(ppvdef);
						else                                            //2008: Auch Dummy-Parameterfelder muessen auf etwas gesetzt werden.
						{
							Trace.WriteLineIf(logKernelBase, "$$DUMMY");

							switch (pfd.ParameterValueKind)
							{
								case ParameterValueKind.BooleanParameter:
									oCurVal = false;
									break;
								case ParameterValueKind.NumberParameter:
								case ParameterValueKind.CurrencyParameter:
									oCurVal = 0.0;
									break;
								case ParameterValueKind.DateTimeParameter:
								case ParameterValueKind.DateParameter:
								case ParameterValueKind.TimeParameter:
									oCurVal = DateTime.Now;
									break;
								case ParameterValueKind.StringParameter:
									oCurVal = "";
									break;
							}
						}
					}

					if (oCurVal != null)
					{
						// String fields receive the value's ToString. Number and currency range
						// fields ignore oCurVal and get the field's minimum to maximum range with
						// no bounds, and "continue" skips the assignment below. Decimals are
						// converted to double.
						if (pfd.ValueType == FieldValueType.StringField)
						{
							if (!(oCurVal is String))
								oCurVal = oCurVal.ToString();
						}
						else if (pfd.ValueType == FieldValueType.NumberField || pfd.ValueType == FieldValueType.CurrencyField)
						{
							if (pfd.DiscreteOrRangeKind == DiscreteOrRangeKind.RangeValue)
							{
								Trace.WriteLineIf(logKernelBase, "$$DUMMY---Range");
								pfd.CurrentValues.AddRange(pfd.MinimumValue, pfd.MaximumValue, RangeBoundType.NoBound, RangeBoundType.NoBound);
								continue;
							}
							else
							{
								if (oCurVal is Decimal)
									oCurVal = Convert.ToDouble(oCurVal);
							}
						}
						// The main report sets the value by index, while subreport fields (basedoc
						// given) add it to the field definition's current values.
						if (basedoc == null)
							rpd.SetParameterValue(index, oCurVal);
						else
						{
							pfd.CurrentValues.AddValue(oCurVal);
						}
					}
				}
				catch (Exception exp)
				{
					// A failure affects only this parameter; the message shows its position
					// counting from 1.
					VerweisManager.SendMessage(Sprachtools.Translate("Fehler beim Setzen des {0}. Parameters ({1}) aufgetreten.\r{2}", index + 1, pfd.Name, exp.Message), Sprachtools.Translate("FormularModul (.NET)"));
				}
			}

			return null;
		}

		/// <summary>
		/// Handles subreports before the main report. With SetLogonInfo, sub_dictTables must be
		/// non-null. A subreport table is found by the report name or by its lowercased name
		/// without ".rpt" (for example "Detail.rpt" becomes "detail"). If that fails and there is
		/// exactly one table on each side, that table is used. Otherwise the whole dictionary is
		/// passed on for name matching.
		/// </summary>
		private void SetParameterP(ReportDocument ReportDoc, bool bPrinting, bool SetLogonInfo, Dictionary<string, DataTable> dictTable, Dictionary<string, DataTable> sub_dictTables)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::SetParameterP", "|\\/|");
			//Erst Subreports, weil bei Parametersetzen oben im SubReport global:Parm gesucht wird
			foreach (ReportObject reportObject in ReportDoc.ReportDefinition.ReportObjects)
			{
				SubreportObject so = reportObject as SubreportObject;
				if (so != null)
				{
					string s_name = so.SubreportName;
					Trace.WriteLine(s_name, "SubRpt");
					ReportDocument rpd = so.OpenSubreport(s_name);
					SetParameter(rpd, bPrinting, ReportDoc, s_name);

					if (SetLogonInfo)
					{
						//Mit DatenTable aus dem (eindeutigen) Namen/Index matchen.
						DataTable dt;
						if (sub_dictTables.TryGetValue(rpd.Name, out dt) || sub_dictTables.TryGetValue(rpd.Name.ToLower().Replace(".rpt", ""), out dt))
						{
							Dictionary<string, DataTable> dictTable2 = new Dictionary<string, DataTable>();
							dictTable2.Add(dt.TableName, dt);
							Set_LogonInfo_XMLData(rpd, dictTable2);
						}
						else if (sub_dictTables.Count == 1 && rpd.Database.Tables.Count == 1)        //oder wenn nur 1 Tabelle..
						{
							Set_LogonInfo_XMLData(rpd, sub_dictTables);
						}
						else
						{
							sub_dictTables.TryGetValue("VDALieferscheinZeile", out DataTable dt2);
							foreach (Table tbl in rpd.Database.Tables)
							{
								if (rpd.Name.Equals("VDALieferscheinZeile") && dt2 != null)
								{
									string errMsg = Sprachtools.Translate("DataSet für Tabelle '{0}' in Subreport '{1}' nicht gefunden.", tbl.Name, rpd.Name);
									VerweisManager.SendMessage(errMsg);
									Trace.WriteLine(errMsg);
								}
							}
							Set_LogonInfo_XMLData(rpd, sub_dictTables);
						}
					}
				}
			}

			// The main report is bound after all subreports, and its parameters are set last.
			if (SetLogonInfo)
				Set_LogonInfo_XMLData(ReportDoc, dictTable);
			SetParameter(ReportDoc, bPrinting, null, null);
		}

		/// <summary>
		/// Expects a non-null RDH and applies its current parameters.
		/// </summary>
		public override bool WinToCR(ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::WinToCR(1)", "|\\/|");
			return WinToCR(RDH, RDH.PP);
		}

		/// <summary>
		/// Returns false for null parameters, invalid printer settings or a missing document.
		/// Otherwise it returns true even if writing the options threw, because such errors are
		/// only traced and settings applied before the failure stay in place.
		/// </summary>
		public override bool WinToCR(ReportDocumentHolder RDH, PRINTER_PARAMS2 PP)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::WinToCR(2)", "|\\/|");
			if (PP == null)
				return false;

			PrinterSettings PrtSet = PP.PrtSet;
			//Printer noch unbekannt oder unbrauchbar?
			if (PrtSet?.IsValid != true)
				return false;

			ReportDocument rpt = GetReportDocument(RDH);
			if (rpt == null)
				return false;

			try
			{
				PrintOptions crptPrtOpt = rpt.PrintOptions;
				crptPrtOpt.NoPrinter = false;
				crptPrtOpt.PrinterName = PP.Druckername;
				try
				{
					// A duplex value the report rejects is replaced by the printer default.
					crptPrtOpt.PrinterDuplex = Duplex_Win2CR(PP.Dplx);
				}
				catch
				{
					crptPrtOpt.PrinterDuplex = PrinterDuplex.Default;
				}
				crptPrtOpt.PaperOrientation = PP.Querformat ? PaperOrientation.Landscape : PaperOrientation.Portrait;
				crptPrtOpt.PaperSize = Printers2.GetPaperSize(PP).Kind;

				int nPapierQuelle = -1;
				try
				{
					// The tray's raw kind is read through reflection. If that fails, the user is
					// told and the value 15 is used.
					nPapierQuelle = Convert.ToInt32(fiPSrcKind.GetValue(Printers2.GetPaperSource(PP)));
				}
				catch
				{
					VerweisManager.SendMessage(Sprachtools.Translate("Der gewünschte Papiereinzug konnte nicht ermittelt werden.\nEs wird der Standardeinzug verwendet. (#RFLPREM)"), Sprachtools.Translate(" Achtung!"), MessageType.Information, MessageOptions.Ok);
					nPapierQuelle = 15;
				}
				crptPrtOpt.PaperSource = (CrystalDecisions.Shared.PaperSource)nPapierQuelle;
				if (PP.Benutzerdef)
				{
					// Custom margins are scaled by the ratio of the report's full page size to the
					// printer paper size times 2.54, with width and height swapped for landscape.
					// For example, 12000 divided by (827 × 2.54 = 2100.58) is about 5.713, and
					// RandLinks 10 becomes 57.
					PageMargins pm = crptPrtOpt.PageMargins;
					PageSettings prtSet = PrtSet.DefaultPageSettings;
					double defW = pm.leftMargin + pm.rightMargin + crptPrtOpt.PageContentWidth;
					double defH = pm.topMargin + pm.bottomMargin + crptPrtOpt.PageContentHeight;
					if (crptPrtOpt.PaperOrientation == PaperOrientation.Landscape)
					{
						defW = defW / (prtSet.PaperSize.Height * 2.54);
						defH = defH / (prtSet.PaperSize.Width * 2.54);
					}
					else
					{
						defW = defW / (prtSet.PaperSize.Width * 2.54);
						defH = defH / (prtSet.PaperSize.Height * 2.54);
					}
					PageMargins pmx = new PageMargins();
					pmx.topMargin = Convert.ToInt32(defH * PP.RandOben);
					pmx.leftMargin = Convert.ToInt32(defW * PP.RandLinks);
					pmx.rightMargin = Convert.ToInt32(defW * PP.RandRechts);
					pmx.bottomMargin = Convert.ToInt32(defH * PP.RandUnten);
					crptPrtOpt.ApplyPageMargins(pmx);
				}
			}
			catch(Exception ex)
			{
				string msg = ex is COMException ? "externer Fehler im Crystal Reports" : "Fehler";
				Trace.WriteLine("Es ist beim Setzen der Druckparameter ein " + msg + " aufgetreten: " + ex.Message + " Die geänderten Einstellungen wurden nicht übernommen.");
			}

			return true;
		}

		/// <summary>
		/// Sets only NoPrinter and the printer name, leaving paper, duplex and margins unchanged.
		/// ExportToDisk relies on this when it swaps printers temporarily. The checks and the
		/// return values are the same as in WinToCR.
		/// </summary>
		public bool WinToCR_Lite(ReportDocumentHolder RDH, PRINTER_PARAMS2 PP)
		{
			Trace.WriteLineIf(logKernelBase, "KernelNET::WinToCR_Lite", "|\\/|");
			if (PP == null)
				return false;

			//Printer noch unbekannt oder unbrauchbar?
			if (PP.PrtSet?.IsValid != true)
				return false;

			ReportDocument rpt = GetReportDocument(RDH);
			if (rpt == null)
				return false;

			try
			{
				PrintOptions crptPrtOpt = rpt.PrintOptions;
				crptPrtOpt.NoPrinter = false;
				crptPrtOpt.PrinterName = PP.Druckername;
			}
			catch (Exception ex)
			{
				string msg = ex is COMException ? "externer Fehler im Crystal Reports" : "Fehler";
				Trace.WriteLine("Es ist beim Setzen der Druckparameter ein " + msg + " aufgetreten: " + ex.Message + " Die geänderten Einstellungen wurden nicht übernommen.");
			}

			return true;
		}

		//Holt sich den Namen einer zu druckenden .rpt von dem FormatEngine-Objekt (per Ref.)
		private string µGetPrintDocumentName(ReportDocument RepDoc, FormatEngine formatEngine)
		{
			// Builds a print job name. It uses the report title when one exists, otherwise the
			// file name taken from the engine's report URI if that file exists, for example
			// "Crystal Reports - Rechnung.rpt". In all other cases, including any exception, it
			// uses "Crystal Reports" alone.
			string s = "Crystal Reports";
			try
			{
				string sTitle = RepDoc.SummaryInfo.ReportTitle;
				if (sTitle != null && sTitle.Length > 0)
					return s + " - " + sTitle;

				string sRepUri = (miReportSource.Invoke(formatEngine, null) as IReportSource).GetReportUri();

				if (sRepUri == null)
					//Nix,dann nimm den Vorgabenamen: Crystal Reports
					return s;

				Uri URI = new Uri(sRepUri);
				string sRepFile = URI.LocalPath;

				if (File.Exists(sRepFile))
					s = s + " - " + Path.GetFileName(sRepFile);
			}
			catch
			{
			}
			return s;
		}

		public static PrinterDuplex Duplex_Win2CR(Duplex Dpx)
		{
			// Only Default is mapped by name; every other duplex value is cast by its number, so
			// the mapping depends on both enums using the same numeric values.
			return (Dpx == Duplex.Default) ? PrinterDuplex.Default : (PrinterDuplex)Dpx;
		}

		public static Duplex Duplex_CR2Win(PrinterDuplex Dpx)
		{
			// The reverse of Duplex_Win2CR, with the same numeric cast for every value except
			// Default.
			return (Dpx == PrinterDuplex.Default) ? Duplex.Default : (Duplex)Dpx;
		}

		#endregion

		#region IKernel-Explicitly-Implementation

		/******************************************************************************/
		#region IKernel Members

		CRViewerType IKernel.CRViewerType
		{
			// Each explicit IKernel member from here to the end passes straight through to the
			// inherited member of the same name, with the same arguments.
			get
			{
				return CRViewerType;
			}
		}

		DateTime IKernel.StartTick
		{
			get
			{
				return StartTick;
			}
			set
			{
				StartTick = value;
			}
		}

		ZephirMailMessage IKernel.EmailHeader
		{
			get
			{
				return EmailHeader;
			}
			set
			{
				EmailHeader = value;
			}
		}

		bool IKernel.FaxLizenz
		{
			get
			{
				return FaxLizenz;
			}
		}

		bool IKernel.PreviewMode
		{
			get
			{
				return PreviewMode;
			}
			set
			{
				PreviewMode = value;
			}
		}

		string IKernel.Warnings
		{
			get
			{
				return Warnings;
			}
		}

		byte[] IKernel.LoadDataFromCacheEx(int FormID)
		{
			return LoadDataFromCacheEx(FormID);
		}

		/// <summary>
		/// The two LoadFormular overloads differ only in signature, and each forwards to the
		/// matching inherited overload.
		/// </summary>
		ReportDocumentHolder IKernel.LoadFormular(int FormID, out DateTime TimeStamp)
		{
			return LoadFormular(FormID, out TimeStamp);
		}

		ReportDocumentHolder IKernel.LoadFormular(int FormID, DateTime TimeStamp, int Version)
		{
			return LoadFormular(FormID, TimeStamp, Version);
		}

		byte[] IKernel.LoadFormularDataFromArray(byte[] Buffer_in)
		{
			return LoadFormularDataFromArray(Buffer_in);
		}

		ReportDocumentHolder IKernel.LoadFormularFromDatei(Formular Formular, string filename, int FormID)
		{
			return LoadFormularFromDatei(Formular, filename, FormID);
		}

		ReportDocumentHolder IKernel.LoadFormularFromDB(ref ZephirDataTable zdt, int ID, bool Resync)
		{
			return LoadFormularFromDB(ref zdt, ID, Resync);
		}

		ReportDocumentHolder IKernel.LoadFormularFromFile(ref ZephirDataTable zdt, bool bNew, string filename, int FormID)
		{
			return LoadFormularFromFile(ref zdt, bNew, filename, FormID);
		}

		ReportDocumentHolder IKernel.LoadFormularFromFormular(Formular Formular, int ID)
		{
			return LoadFormularFromFormular(Formular, ID);
		}

		PRINTER_PARAMS2 IKernel.LoadPrinterParams(ReportDocumentHolder RDH, bool bQuick)
		{
			return LoadPrinterParams(RDH, bQuick);
		}

		bool IKernel.LoadPrinterParams(ReportDocumentHolder RDH, bool bQuick, out PRINTER_PARAMS2 pp)
		{
			return LoadPrinterParams(RDH, bQuick, out pp);
		}

		/// <summary>
		/// Every argument is forwarded unchanged, so the inherited QuickPrint decides how printing
		/// proceeds.
		/// </summary>
		bool IKernel.QuickPrint(IProgressDialog ProgressManager, int FormID, string FormParam, ArrayList DocParams, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, DataSet dataSet, SubreportDataSource[] subReportDataSources, string ReportName)
		{
			return QuickPrint(ProgressManager, FormID, FormParam, DocParams, DatenbankAnmeldung, KomplettesDataset, ReportDocumentErzeugt, dataSet, subReportDataSources, ReportName);
		}

		bool IKernel.StdPrint(IProgressDialog ProgressManager, ReportDocumentHolder RDH, int MaxPage, int CurrPage, ArrayList DocParams, bool Fax)
		{
			return StdPrint(ProgressManager, RDH, MaxPage, CurrPage, DocParams, Fax);
		}
		#endregion
		/******************************************************************************/
		#endregion
	}
}
