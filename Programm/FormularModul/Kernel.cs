/*
 * Loads Crystal Reports forms that are kept as blobs in the formulare table (or in
 * formulartor_subrpt), either bzip2-compressed or raw, keeps a copy of each blob as a .czf file in
 * a per-user cache folder, and turns the bytes into a ReportDocument by way of a temporary file.
 * Printing runs through LoadPrinterParams (rows in DruckerParam), WinToCR and CRToWin (mapping
 * between Crystal print options and Windows printer settings), PrepareReport (data sources,
 * database logon, parameters) and PrintIt. PrintIt switches to the needle-printer engine when the
 * report holds a DruckerCode text object. FullRefresh and DoIt walk the stored forms, scan each
 * one again for codes and write changed codes and blobs back. Instance fields such as docParams,
 * drx and zdt_form carry state between these calls, so the earlier call has to run first.
 */
using System;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections;
using System.Text;

using System.Drawing.Printing;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;

using Daten;
using DatabaseLibrary;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

using MapiSupport.SmtpMail;

using WindowsControlLibrary.Bzip2; // Für Datenkompression
using Globalization = WindowsControlLibrary.Globalization;

using FormularModul.CRXI_R2;

using PaperSource = System.Drawing.Printing.PaperSource;
using PaperSize = System.Drawing.Printing.PaperSize;

namespace FormularModul
{
	// ========================================================================================================
	//
	/// <summary>
	/// Kernel class
	/// </summary>
	// ========================================================================================================
	#region Kernel class
	[Obsolete("Wird normalerweise nicht mehr benötigt - jedoch wegen Formulartor beibehalten, falls dieser mal wieder reaktiviert wird")]
	public partial class Kernel : IKernel
	{
		private static System.Type _PaperSource = typeof(PaperSource);
		/// <summary>
		/// Reflected handle to the non-public 'kind' field of PaperSource. CRToWin and WinToCR read
		/// it to get a tray's raw numeric value instead of the public Kind enum.
		/// </summary>
		private static System.Reflection.FieldInfo fiPSrcKind =
			_PaperSource.GetField("kind", System.Reflection.BindingFlags.Instance | BindingFlags.NonPublic);

		private static System.Type _DrwObj = typeof(CrystalDecisions.CrystalReports.Engine.DrawingObject);
		/// <summary>
		/// Non-public instance properties of DrawingObject, collected once per process when the
		/// type is first used.
		/// </summary>
		private static System.Reflection.PropertyInfo[] piDrwObj = _DrwObj.GetProperties(System.Reflection.BindingFlags.Instance | BindingFlags.NonPublic);

		private static System.Type _BoxObj = typeof(CrystalDecisions.CrystalReports.Engine.BoxObject);
		/// <summary>
		/// The static constructor sets this to the first non-public BoxObject property whose type
		/// is ISCRBoxObject. It stays null when no such property exists.
		/// </summary>
		private static PropertyInfo piBoxObj = null;

		// lokales Cacheverzeichnis der Formulare
		private static string cachePath;

		#region static ctor - detect underlining DrawingObject type, read is value via reflection

		static Kernel()
		{
			// Cache files go in a Cache subfolder of the user's application data path. The
			// trailing backslash lets LoadDataFromCache and SaveDataToCache append a file name
			// directly.
			cachePath = WindowsControlLibrary.Benutzerverwaltung.User.AppDataPath + "\\Cache\\";
			new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, cachePath);
			// The folder is created once per process, so later cache reads and writes don't check
			// for it.
			if (!Directory.Exists(cachePath))
				Directory.CreateDirectory(cachePath);

			// Searches the hidden properties of BoxObject for the one typed as the
			// report-definition box. The loop stops at the first match.
			foreach (PropertyInfo pi in _BoxObj.GetProperties(System.Reflection.BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if (pi.PropertyType.Equals(typeof(CrystalDecisions.ReportAppServer.ReportDefModel.ISCRBoxObject)))
				{
					piBoxObj = pi;
					break;
				}

			}
        }

		#endregion;

		// buffer für CR Komponenten
		private System.Collections.SortedList slZDT = new System.Collections.SortedList();

		// Datenbankverbindung, Emailheader - Infos für Fax & Email
		private DbConnection dbConn;
		private ZephirMailMessage emailHeader;

		/// <summary>
		/// Controls the entry trace lines written by the constructors and several public methods.
		/// </summary>
		protected bool logKernelBase = true;

		// Parameter für Bericht
		private ArrayList docParams;

		// Zeichen, bei denen Parameter aus Unterberichten übersprungen werden
		private char[] cc_skip = new char[] { '.', '?', '$' };

		// Nadeldruckcode des zuletzt gedruckten Berichts
		private string CC_String = "";

		// Daten für die Formularaktualisierung
		private TimeSpan tspan;
		/// <summary>
		/// FullRefresh opens this reader over the FormularID column and DoIt reads it row by row.
		/// It is disposed when the using block in FullRefresh ends, so DoIt has to finish reading
		/// before StarteProgressManager returns.
		/// </summary>
		private DataReaderEx drx;
		/// <summary>
		/// Working table for the formulare row being refreshed. LoadFormularFromDB resyncs it for
		/// each form. LoadFormularFromFile writes the file name, codes and blob into its current
		/// row before DoIt calls Update.
		/// </summary>
		private ZephirDataTable zdt_form;
		private DateTime tick1;
		private bool previewMode;
		/// <summary>
		/// Version of the form found by the last LoadDataFromCacheEx(int) lookup. It goes into the
		/// cache file name.
		/// </summary>
		private int nVersion;
		/// <summary>
		/// SQL prefix that LoadFormularFromDB completes by appending the numeric ID. The
		/// constructor you pick decides whether it reads formulare or formulartor_subrpt.
		/// </summary>
		private string query;

		// Spaltenindizes der Formulartabelle
		private int iBlobDaten;
		/// <summary>
		/// The constructor resolves these column ordinals once from an empty result set, so
		/// ZephirDataTable rows can be indexed without name lookups. In subreport mode
		/// iFormularGrpID, iTimestamp and iMatchcode stay 0 and point at the first column.
		/// </summary>
		private int iFilename;
		private int iFormularID;
		private int iFormularGrpID;
		private int iMatchcode;
		private int iName;
		private int iTimestamp;

		#region error_code; used for Quickprint-Management only
		/// <summary>
		/// Result of the last LoadPrinterParams(RDH, bQuick, out PP) call. QuickPrint reads it to
		/// pick its error message.
		/// </summary>
		private enum EC
		{
			OK = 0,
			NO_USER = 1,
			UNKNOWN_PRINTER = 2,
			UNKNOWN_ERROR = 3
		};
		// aktueller Errorcode (des letzten Aufrufs)
		private EC error_code;
		#endregion;

		#region ctor
		/// <summary>
		/// Form-table mode. It queries formulare and resolves every column ordinal this class uses.
		/// </summary>
		public Kernel()
		{
			Trace.WriteLineIf(this.logKernelBase, "Kernel::.ctor(1)", "|\\/|");

			dbConn = DbConnection.Current;
			// The ID is appended without quotes, so it must be the numeric value that
			// LoadFormularFromDB passes in.
			query = "SELECT * FROM formulare WHERE FormularID=";

			// WHERE FALSE returns no rows but still carries the table schema, which is all
			// GetOrdinal needs.
			ZephirDataTable zdt = new ZephirDataTable(dbConn, "SELECT * FROM formulare WHERE FALSE");
			iFormularID = zdt.GetOrdinal("FormularID");
			iFormularGrpID = zdt.GetOrdinal("FormularGrpID");
			iName = zdt.GetOrdinal("aName");
			iFilename = zdt.GetOrdinal("aFilename");
			iMatchcode = zdt.GetOrdinal("aMatchcode");
			iBlobDaten = zdt.GetOrdinal("blobDaten");
			iTimestamp = zdt.GetOrdinal("Timestamp");
		}

		/// <summary>
		/// Subreport mode. It reads formulartor_subrpt, with SubRptID used where FormularID is used
		/// in form mode. The value of bFormulartor is never read; only the choice of overload
		/// matters.
		/// </summary>
		public Kernel(bool bFormulartor)
		{
			Trace.WriteLineIf(this.logKernelBase, "Kernel::.ctor(2)", "|\\/|");

			dbConn = DbConnection.Current;
			query = "SELECT * FROM formulartor_subrpt WHERE SubRptID=";

			ZephirDataTable zdt = new ZephirDataTable(dbConn, "SELECT * FROM formulartor_subrpt WHERE FALSE");
			iFormularID = zdt.GetOrdinal("SubRptID");
			// This table has no group, timestamp or matchcode columns, so these ordinals stay 0.
			// LoadFormularFromFile uses them only after checking that the table is FORMULARE.
			iFormularGrpID = 0;
			iName = zdt.GetOrdinal("aName");
			iFilename = zdt.GetOrdinal("aFilename");
			iBlobDaten = zdt.GetOrdinal("blobDaten");
			iTimestamp = 0;
		}
		#endregion;

		#region public properties
		public ZephirMailMessage EmailHeader
		{
			get { return emailHeader; }
			set { emailHeader = value; }
		}

		// Liefert Typ des eingesetzten Formularreaders - für CR.NET, immer:
		public CRViewerType CRViewerType
		{
			get { return CRViewerType.Obsolete_dotNet; }
		}

		// letzter Timestamp beim Laden eines Formulars, aus DB: 
		// letzte Formulardatenbankänderung -> so wird DB-Datenänderung im CommmonRepository erkannt
		private DateTime lastTimestamp;
		public DateTime LastTimestamp
		{
			// Holds the Timestamp read by the last LoadDataFromCacheEx(int) call. LoadFormular
			// returns it as the form's timestamp.
			get { return this.lastTimestamp; }
		}
		// Formulartor-Vorgänge anstossen (erneuter Druck, Massenexport, etc... notwendig)
		public DateTime StartTick
		{
			get { return this.tick1; }
			set { this.tick1 = value; }
		}

		// has wird noch in AWP Applikation abgefragt (beim Setzen der Druckparameter, Fax für alle Qualitätsstufen anbieten?)
		// immer false
		public bool FaxLizenz
        {
            get
            {
				return false;
            }
        }

		public bool PreviewMode
		{
			get { return this.previewMode; }
			set { this.previewMode = value; }
		}

		public string CachePath
		{
			get { return Kernel.cachePath; }
		}

		// Warnings unterstützt Kernel nicht
		public string Warnings
		{
			get { return ""; }
		}

        /// <summary>
        /// Static, so every Kernel instance in the process shares one built DSN. Only BuildDSN sets
        /// it.
        /// </summary>
        public static string DSN
		{
			get;
			private set;
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// BuildDSN - Die DatabaseSourceName-Methode baut den DSN-Namen in der
		/// passenden Form zusammen und prüft, ob der benötigte DSN namens
		/// ZephirCR-Client existiert und baut ihn ggf. neu auf.
		/// </summary>
		/// 
		/// <returns>Name des "Datenbankquellennamen".</returns>
		// -----------------------------------------------------------------------
		#region BuildDSN
		public string BuildDSN()
		{
			// Once a DSN has been built, every later call returns it unchanged, so registry
			// changes made after that build are not picked up.
			if (DSN != null && DSN != "")
			{
				return DSN;	// Hack, falls BuildDSN mehrfach aufgerufen wird
            }

			string ret = "";
			try
			{
				// The connection's interface name becomes part of both the registry key path and
				// the DSN name.
				string interf = dbConn.Interface.ToString();

				#region Bau der ODBC-RegKey
				// Demo licences get a different prefix, so demo and full installations never share
				// a DSN entry.
				string prefix = CallaTia.Lizenzen.IsDemoDongle ? "ZD " : "Z ";

				string ekey = @"SOFTWARE\Valnefen\ZEPHIR\" + interf;
				string address;

				// Resolves the server to a dotted address. When that gives null, the raw server
				// name is used.
				Resolver resolver = new Resolver(dbConn.Server);
				address = resolver.DottetAddress(0);

				// Example: prefix 'Z ', server 'db' with no resolved address and interface 'X'
				// give the name 'Z db X'.
				ret = prefix + (address == null ? dbConn.Server : address) + " " + interf;
				// DSN names are capped at 32 characters. A 40-character result keeps only its
				// first 32.
				if (ret.Length > 32) ret = ret.Remove(32, ret.Length - 32);
				RegistryPermission rp = new RegistryPermission(RegistryPermissionAccess.Read,
					@"HKEY_CURRENT_USER\" + ekey);
				// Read access to the per-interface key is asserted before the key is opened.
				rp.Assert();

				RegistryKey rk = Registry.CurrentUser.OpenSubKey(ekey);

				// ODBC-Treiber aus Registry holen
				string odbcdrv = @"Software\ODBC\ODBCINST.INI\" + rk.GetValue("CR_Driver").ToString();

				rk.Close();

				// The permission is widened to cover the ODBC driver key and the per-user DSN key.
				rp.AddPathList(RegistryPermissionAccess.Read, @"HKEY_LOCAL_MACHINE\" + odbcdrv);	// Read 
				rp.AddPathList(RegistryPermissionAccess.AllAccess, @"HKEY_CURRENT_USER\Software\ODBC\ODBC.INI\" + ret);

				// The first assert is reverted before asserting again, because code access
				// security allows only one active Assert per stack frame.
				CodeAccessPermission.RevertAssert();
				rp.Assert();

				// Treiber-Pfad ablesen
				rk = Registry.LocalMachine.OpenSubKey(odbcdrv);
				// The path of the driver library, read from the ODBCINST entry that CR_Driver
				// names.
				string drv = rk.GetValue("Driver").ToString();
				rk.Close();

				// CurrentUser - Routine so verwenden!!! Wird so vom Setup-Manager geschrieben!!!
				rk = Registry.CurrentUser.CreateSubKey(@"Software\ODBC\ODBC.INI\" + ret);
				// The per-user DSN key is created or opened. On every build it is overwritten with
				// the server, the port, the driver path and fixed option and description values.
				rk.SetValue("Server", dbConn.Server);
				rk.SetValue("Port", dbConn.Port.ToString());
				rk.SetValue("Driver", drv);
				rk.SetValue("Option", "34819");
				rk.SetValue("Description", "DSN für Zephir Avenue");
				rk.Close();
				#endregion;
				
				// save for next buildDSN
				DSN = ret;

				Trace.WriteLine("DSN = " + ret, "Form");
			}
			catch (Exception exc)
			{
				// Any failure, such as a missing registry key or value, is swallowed. DSN then
				// stays unset and the caller gets whatever name was built so far, which may be an
				// empty string.
				string helpstr = exc.Message;
			}

			return ret;
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// CheckBuffer - Die CheckBuffer-Methode prüft den dekomprimierten Stream
		/// darauf hin, ob es sich um ein valides Formular/Report handelt.
		/// 
		/// - Länge < 4000 => invalides Formular
		/// - Fehler bei Dekomprimierung => invalides Formular
		/// - Header/Signatur falsch => invalides Formular
		/// </summary>
		/// 
		/// <param name="buffer_out">dekomprimierter Report</param>
		/// <param name="err">Fehlerwert der Dekomprimierung</param>
		/// 
		/// <returns>true == valider Report</returns>
		// -----------------------------------------------------------------------
		#region CheckBuffer
		private bool CheckBuffer(ref byte[] buffer_out, int err)
		{
			// Either throws an ApplicationException with a translated message or returns true, so
			// callers reject a buffer through the exception, not the return value. The checks run
			// in this order: decompression error code, null buffer, length under 4000 bytes, then
			// the header signature.
			if (err != 0) throw new ApplicationException(
				Globalization.Sprachtools.Translate(
					"Bei der Dekomprimierung der Reportdatei ist ein Fehler aufgetreten:\r\n{0} / {1}.",
					BzipStreamError.GetErrorText(err), err));

			if (buffer_out == null) throw new ApplicationException(
				Globalization.Sprachtools.Translate(
					"Die Reportdatei ist leer."
					));

			if (buffer_out.Length < 4000) throw new ApplicationException(
				Globalization.Sprachtools.Translate(
					"Die Reportdatei ist zu klein (Länge={0}).", buffer_out.Length));

			// Compares the first four bytes with the expected report-file signature. Any mismatch
			// is rejected even though the size check passed.
			if (buffer_out.Length > 3)
				if (buffer_out[0] != 0xD0 || buffer_out[1] != 0xCF || buffer_out[2] != 0x11 || buffer_out[3] != 0xE0)
					throw new ApplicationException(
						Globalization.Sprachtools.Translate(
							"Die Reportdatei hat ein ungültiges Format."));

			return true;
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// CRToWin - Die CRToWin-Methode überträgt CR-Druckparameter in die
		/// lokal vorhandenen Windows - Druckereinstellungen.
		/// </summary>
		/// 
		/// <param name="RDH">Report</param>
		/// <param name="pp">Druckereinstellungen - ausgefüllt</param>
		/// 
		/// <returns>true == ok</returns>
		// -----------------------------------------------------------------------
		#region CRToWin
		public bool CRToWin(ReportDocumentHolder RDH, out PRINTER_PARAMS2 pp)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Copies the Crystal print options of docu into pp: printer name, duplex, margins,
		/// orientation, paper name and tray. Each value is mapped onto what the local default
		/// printer offers.
		/// </summary>
		internal void CRToWin(PRINTER_PARAMS2 pp, ReportDocument docu)
		{
			// #############################################################################
			// tool für pagesource (teil 1)
			// #############################################################################

			// #############################################################################
			// temporäre Druckereinstellungsvariable erstellen, Druckeinstellungen des
			// Crystreports Doks holen
			// #############################################################################
			PrinterSettings printerset = new PrinterSettings();
			PageSettings pageset = printerset.DefaultPageSettings;
			PrintOptions popt = docu.PrintOptions;
			PageMargins margins = popt.PageMargins;

			// A printer named in the report is used only if Windows knows it. Otherwise the
			// default printer's name is restored, and that name is what pp receives.
			if (popt.PrinterName != "")
			{
				String oldName = printerset.PrinterName;
				printerset.PrinterName = popt.PrinterName;

				if (!printerset.IsValid)
					printerset.PrinterName = oldName;

				pp.Druckername = printerset.PrinterName;
			}
			// Crystal's Default duplex has no Windows counterpart and becomes Simplex. Other
			// values are cast by their number.
			pp.Dplx = popt.PrinterDuplex == PrinterDuplex.Default ? Duplex.Simplex : (Duplex)popt.PrinterDuplex;

			// Margins are copied only when all four are non-negative. Each is multiplied by 0.175
			// and rounded, so 1000 becomes 175.
			if (margins.topMargin >= 0 && margins.bottomMargin >= 0 && margins.leftMargin >= 0 && margins.rightMargin >= 0)
			{
				pp.RandOben = Convert.ToInt32(margins.topMargin * 0.175);
				pp.RandLinks = Convert.ToInt32(margins.leftMargin * 0.175);
				pp.RandRechts = Convert.ToInt32(margins.rightMargin * 0.175);
				pp.RandUnten = Convert.ToInt32(margins.bottomMargin * 0.175);
			}
			pp.Querformat = popt.PaperOrientation == PaperOrientation.Landscape;

			// The paper size is matched by its numeric kind against the printer's paper list. A
			// kind of 0 or below skips the search.
			int paperkind = (int)popt.PaperSize;

			pp.Papiername = "";
			if (paperkind > 0)
			{
				foreach (PaperSize s in printerset.PaperSizes)
				{
					if ((int)s.Kind == paperkind)
					{
						paperkind = -1;
						pp.Papiername = s.PaperName;
						break;
					}
				}
			}
			// If no size matched, or none was set, the default page's paper name is used.
			if (pp.Papiername == "")
				pp.Papiername = printerset.DefaultPageSettings.PaperSize.PaperName;

			// #############################################################################
			// Papierschacht über "wild reflection" setzen, falls zugewiesen
			// #############################################################################
			try
			{
				// The Crystal source value is compared with the reflected Windows "kind" field.
				// For example, a Crystal source of 2 matches the printer source whose kind is 2.
				paperkind = (int)popt.PaperSource;
				// Cleared first so the fallback below can tell whether the loop found a tray.
				pp.Papierquelle = "";

				foreach (PaperSource p in printerset.PaperSources)
				{
					if (Convert.ToInt32(fiPSrcKind.GetValue(p)) == paperkind)
					{
						pp.Papierquelle = p.SourceName;
						break;
					}
				}

				// If no tray matched, the printer's default tray name is used.
				if (pp.Papierquelle == "")
					pp.Papierquelle = printerset.DefaultPageSettings.PaperSource.SourceName;
			}
			catch
			{
				// A failure while reading the reflected field only shows a warning. pp keeps the
				// tray name it had at that point.
				VerweisManager.SendeNachricht_OBSOLETE(
					Globalization.Sprachtools.Translate(
						"Der gewünschte Papiereinzug konnte nicht ermittelt werden.\n" +
						"Es wird der Standardeinzug verwendet. (#RFLPREM)"),
						Globalization.Sprachtools.Translate("Achtung!"),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		// Tool für Pagesource: Ergänzung Crystal Einstellungen im Documents

		internal void CRToWin(PrinterSettings printerset, ReportDocument docu)
		{
			// #############################################################################
			// temporäre Druckereinstellungsvariable erstellen, Druckeinstellungen des
			// Crystreports Doks holen
			// #############################################################################

			PageSettings pageset = printerset.DefaultPageSettings;
			// Same mapping as the overload above, but the values are written into printerset and
			// into the PageSettings returned by its DefaultPageSettings, not into a
			// PRINTER_PARAMS2.
			PrintOptions popt = docu.PrintOptions;
			PageMargins margins = popt.PageMargins;

			// A printer name Windows doesn't accept is rolled back to the previous printer.
			if (popt.PrinterName != "")
			{
				String oldName = printerset.PrinterName;

				printerset.PrinterName = popt.PrinterName;

				if (!printerset.IsValid)
					printerset.PrinterName = oldName;
			}
			// Default duplex becomes Simplex, as in the other overload.
			printerset.Duplex = popt.PrinterDuplex == PrinterDuplex.Default ? Duplex.Simplex : (Duplex)popt.PrinterDuplex;

			if (margins.topMargin >= 0 && margins.bottomMargin >= 0 && margins.leftMargin >= 0 && margins.rightMargin >= 0)
			{
				pageset.Margins.Top = Convert.ToInt32(margins.topMargin * 0.175);
				pageset.Margins.Left = Convert.ToInt32(margins.leftMargin * 0.175);
				pageset.Margins.Right = Convert.ToInt32(margins.rightMargin * 0.175);
				pageset.Margins.Bottom = Convert.ToInt32(margins.bottomMargin * 0.175);
			}
			pageset.Landscape = popt.PaperOrientation == PaperOrientation.Landscape;

			int paperkind = (int)popt.PaperSize;
			// Unlike the PRINTER_PARAMS2 overload, there is no fallback here: without a matching
			// kind the page size stays as it was.
			if (paperkind > 0)
			{
				foreach (PaperSize s in printerset.PaperSizes)
				{
					if ((int)s.Kind == paperkind)
					{
						paperkind = -1;
						pageset.PaperSize = s;
						break;
					}
				}
			}

			// 1.2 Papierschacht über "wild reflection" setzen, falls zugewiesen

			try
			{
				// Same direct comparison as above. Without a match the page settings keep their
				// current paper source.
				paperkind = (int)popt.PaperSource;
				foreach (PaperSource p in printerset.PaperSources)
				{
					if (Convert.ToInt32(fiPSrcKind.GetValue(p)) == paperkind)
					{
						pageset.PaperSource = p;
						break;
					}
				}
			}
			catch
			{
				// On a reflection failure the warning is shown and the current tray is kept.
				VerweisManager.SendeNachricht_OBSOLETE(
					Globalization.Sprachtools.Translate(
						"Der gewünschte Papiereinzug konnte nicht ermittelt werden.\n" +
						"Es wird der Standardeinzug verwendet. (#RFLPREM)"),
						Globalization.Sprachtools.Translate("Achtung!"),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		#endregion;
		
		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// DateTime2Int32 - Die DateTime2Int32-Methode wandelt ein Datum in einen
		/// optimierten Integer-Wert um.
		/// </summary>
		/// 
		/// <param name="dt">zu konvertierender Wert</param>
		/// 
		/// <returns>long32-Wert</returns>
		// -----------------------------------------------------------------------
		#region DateTime2Int32
		static public long DateTime2Int32(DateTime dt)
		{
			// Packs the time into bit fields: seconds in bits 0-5, minutes in 6-11, hours in
			// 12-16, day in 17-21, month in 22-25, and years counted from 2004 from bit 26 up. The
			// sum is computed in int and then widened to long. Example: one year past 2004, month
			// 3, day 4, hour 5, minute 6, second 7 gives 0x4000000+0xC00000+0x80000+0x5000+0x180+7
			// = 0x4C85187, which the cache file name writes as '04C85187'.
			return
				((dt.Year - 2004) << 26) + (dt.Month << 22) + (dt.Day << 17) +
				(dt.Hour << 12) + (dt.Minute << 6) + (dt.Second);
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// DisposeDocument - Die DisposeDocument-Methode gibt ein DocumentObjekt,
		/// also einen geöffneten CR-Report, komplett aus dem Speicher frei.
		/// </summary>
		/// 
		/// <param name="RDH">der CR-Report</param>
		// -----------------------------------------------------------------------
		#region DisposeDocument
		public void DisposeDocument(ref ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(this.logKernelBase, "Kernel::DisposeDocument", "|\\/|");

			if (RDH != null && RDH.ReportDoc != null)
				try
				{
					ReportDocument cr = RDH.ReportDoc as ReportDocument;
					// IncUseCount returns the level after adding one use. Decrementing until it
					// reaches 0 releases every use, including the one just added, before the
					// holder is cleared.
					int tLevel = cr.IncUseCount();
					while (tLevel > 0) // auf 0 runter
						tLevel = cr.DecUseCount();

					// Errors while releasing are swallowed, so this method doesn't throw from this
					// block.
					RDH.ClearDocument();
				}
				catch
				{
				}
		}
		#endregion;

		// #############################################################
		//
		/// <summary>
		/// DoIt - Die DoIt-Methode aktualisiert alle Formulare in der
		/// Datentabelle formulare:
		/// 
		/// - alle Reportobjekte "DruckerCode" werden in der Reportdatei
		///   aufgelistet.
		/// - geänderte Formularcodes werden in die Datenbank geschrieben
		/// </summary>
		/// 
		/// <param name="ProgressManager">Fortschrittsdialog</param>
		// #############################################################
		#region DoIt
		private void DoIt(Daten.IProgressDialog ProgressManager)
		{
			// Runs inside the progress dialog that FullRefresh starts. For each form ID in drx it
			// reloads the report from the database, scans it again for codes and fills its
			// subreports from their object tables. If the report has codes, it writes the codes,
			// the recompressed blob and a timestamp in server time back into the formulare row.
			try
			{
				// The timer thread is paused for the whole run and resumed in the finally block,
				// also on abort, early return or exception.
				WindowsControlLibrary.Misc.TimerThreadManager.DisableTimer();

				// Without an open reader there is nothing to refresh.
				if (this.drx == null)
					return;

				// The progress step count is the reader's row count, one step per form.
				using (Daten.IProgressIncrement tInc = ProgressManager.UseIncrement(this.drx.Rows,
							Globalization.Sprachtools.Translate("Formulare"),
							Globalization.Sprachtools.Translate("werden aktualisiert")))
				{
					ReportDocument prpt = null;

					// ermittelt temporäres Verzeichnis des Benutzers
					System.Security.Permissions.EnvironmentPermission tmpPerm
						= new EnvironmentPermission(PermissionState.Unrestricted);

					// Temp folder for the {guid}.rpt files written while each changed form is
					// saved and recompressed.
					string tmpPath = System.IO.Path.GetTempPath();

					System.Security.Permissions.FileIOPermission tmpFIOPerm
						= new FileIOPermission(FileIOPermissionAccess.AllAccess, tmpPath);

					string ss;
					StringBuilder sb;
					// startet Datenreader, Schleife über alle Formulare
					while (this.drx.Read())
					{
						// Abort is checked once per form, after the step is counted. Returning
						// here still re-enables the timer in the finally block.
						tInc.BeginIncrement();
						// User hat Abbruch gewählt?
						if (ProgressManager.HasAborted)
							return;

						// -----------------------------------------------------------------------
						// lädt eine Reportfile... wenn ein Fehler auftritt, verwirft er das
						// Formular aus der Aktualisierungsmenge und setzt mit dem nächsten fort
						// -----------------------------------------------------------------------
						#region Load a report file
						try
						{
							// Column 0 of the reader is the FormularID. Resync set to true reloads
							// zdt_form for exactly this form before its blob is read.
							ReportDocumentHolder prh = LoadFormularFromDB(
								ref zdt_form, drx.GetInt32(0), true);
							// When the form has no row, the holder is null and this line throws,
							// which the catch handles like any other load failure.
							prpt = prh.ReportDoc as ReportDocument;
						}
						catch (Exception e_dummy)
						{
							String msg = e_dummy.Message;
							// The error is reported and the form is left out of this run. The loop
							// continues with the next form.
							VerweisManager.SendeAusnahme(e_dummy, null, Globalization.Sprachtools.Translate(
								"Formulartor"));

							prpt = null;
						}
						#endregion;
						// wenn kaputt -> discard!
						if (prpt == null)
						{
							Trace.WriteLine("Kaputt:" + drx.GetString(0), "Formulartor");
							continue;
						}

						// scannt nach Codes in DruckJobs...
						#region Scan Report
						sb = new StringBuilder(1024);
						// ScanReport gives printer codes with a null value, and subreport form
						// codes with the opened subreport as value.
						foreach (DictionaryEntry de in this.ScanReport(prpt))
						{
							ss = de.Key.ToString();

							if (de.Value == null)
							{
								// ScanReport has already put braces around printer codes, so this
								// adds a second pair: the key '{AB}' is written as '{{AB}}|'.
								sb.AppendFormat("{{{0}}}|", ss);
							}
							else
							{
								sb.AppendFormat("{0}|", ss);
								// Each subreport's object table is queried once per FullRefresh
								// and kept in slZDT under its code. A code with no rows skips
								// SetData, but the code has already been appended to the list.
								if (slZDT.IndexOfKey(ss) == -1)
								{
									ZephirDataTable zdt_tmp = new ZephirDataTable(dbConn,
										@"SELECT o.* FROM formulartor_obj o,formulartor_subrpt s WHERE s.aName='" + EscapeSqlText(ss) +
											@"' and s.SubRptID=o.SubRptID");
									if (zdt_tmp.RowCount <= 0)
										continue;
									slZDT.Add(ss, zdt_tmp);
								}

								ReportDocument rd_tmp = de.Value as ReportDocument;
								// SetData gets the cached table for this code, and the subreport
								// is closed right after.
								this.SetData(ref rd_tmp, (ZephirDataTable)slZDT[ss]);
								rd_tmp.Close();
							}
						}

						// Entries such as '{{A}}|' and 'X1|' are joined in the list's sorted
						// order, and the last '|' is trimmed.
						string formcodes = sb.ToString().TrimEnd('|');
						#endregion ;//end Scan Report - SubRoutine

						// sammelt alle gefundenen codes und schreibt diese in die Datenbank,
						// wenn das Formular solche beinhaltet
						if (formcodes != "")
						{
							// The ID text from the reader builds the WHERE clause. The aFormcodes
							// column is written only when the stored codes differ.
							string where = "FormularID=" + drx.GetString(0);
							if (dbConn.gettext("SELECT aFormcodes FROM Formulare WHERE " + where) != formcodes)
								dbConn.UpdateValues("Formulare", where,
									new DatabaseLibrary.Parameter[] { new DatabaseLibrary.Parameter("aFormcodes", formcodes) });

							// saves Reportfile in DB
							ss = tmpPath + "{" + Guid.NewGuid().ToString() + "}.rpt";

							try
							{
								// The report is saved to a temp .rpt file and read back through
								// LoadFormularFromFile with bNew false. That call recompresses it
								// and writes the file name, codes and blob into the current row of
								// zdt_form. Failures here are only traced, so the row may keep its
								// old blob.
								prpt.SaveAs(ss);
								prpt.Close();
				
								ReportDocumentHolder saved = LoadFormularFromFile(ref zdt_form, false,
									ss, drx.GetInt32(0));
								ReportDocument savedDoc = saved == null ? null : saved.ReportDoc as ReportDocument;
								if (savedDoc != null)
									savedDoc.Close();
							}
							catch (Exception exc)
							{
								Trace.WriteLine(exc.Message, "Formulartor");
							}


							// FullRefresh sets tspan to the offset of the database server's clock
							// from local time. With the server 5 minutes ahead, a local 10:00 is
							// stored as 10:05.
							zdt_form["Timestamp"] = DateTime.Now.Add(tspan);

							// remove compose-buffer...
							try
							{
								// The temp file is removed before Update. A failed delete is
								// ignored.
								File.Delete(ss);
							}
							catch { }						

							// add Timestamp
							zdt_form.Update();
						}

						// Closes the main report whether or not it had codes.
						prpt.Close();
					}
					return;
				}
			}
			finally
			{
				WindowsControlLibrary.Misc.TimerThreadManager.EnableTimer();
			}
		}
		#endregion; // End of DoIt - Subroutine

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// ExportToDisk - Die ExportToDisk-Methode exportiert einen Report direkt
		/// auf Disk - also nicht in den Arbeitsspeicher durch Zuweisung an ein
		/// CR-Dokumentobjekt.
		/// </summary>
		/// 
		/// <param name="RDH">Report</param>
		/// <param name="Format">Reportformat-Exportdatei</param>
		/// <param name="Filename">Zieldatei/Zielpfad</param>
		/// 
		/// <returns>true == ok</returns>
		// -----------------------------------------------------------------------
		#region ExportToDisk
		public bool ExportToDisk(ReportDocumentHolder RDH,
			ExportFormatType2 Format, string Filename)
		{
			// ExportFormatType2 is cast by number to Crystal's ExportFormatType, so the two enums
			// must keep matching values. A missing document gives false. An export error is shown
			// in a message box and also gives false.
			try
			{
				if (RDH != null && RDH.ReportDoc != null)
				{
					(RDH.ReportDoc as ReportDocument).ExportToDisk(
						(CrystalDecisions.Shared.ExportFormatType)Format, Filename);
					return true;
				}
				else return false;
			}
			catch (Exception exc)
			{
				VerweisManager.SendeAusnahme(exc, null, null, null, null, null, false, Daten.MessageOutput.MessageBox);
				return false;
			}
		}
		#endregion;

		#region Extraction Routines

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// ExtractGroupFieldNames - Gruppenfeldnamen extrahieren
		/// </summary>
		public List<string> ExtractGroupFieldNames(object Report)
		{
			return null;
		}
		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// ExtractParamFieldNames - Parameterbezeichnungen extrahieren
		/// </summary>
		public List<string> ExtractParamFieldNames(object Report)
		{
			return null;
		}
		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// ExtractTableFieldNames - Tabllennamensliste extrahieren
		/// </summary>
		public List<string> ExtractTableFieldNames(object Table)
		{
			return null;
		}
		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// ExtractTables - Tabllennamen extrahieren
		/// </summary>
		public ArrayList ExtractTables(object Report)
		{
			return null;
		}
		#endregion;

		// #############################################################
		//
		/// <summary>
		/// FullRefresh - Die FullRefresh-Methode aktualisert alle
		/// Formulare (alle oder nur die mit Formularcodes) in der
		/// Datentabelle formulare.
		/// </summary>
		/// 
		/// <param name="bAllForms">alle oder nur aktualisierungsbedürftige?</param>
		// #############################################################
		#region FullRefresh
		internal void FullRefresh(bool bAllForms)	// true => all, false => nur mit Formularcodes
		{
			// Offset of the database server's clock from local time. DoIt adds it to DateTime.Now
			// when it stamps rows.
			tspan = dbConn.GetDateTime(false) - DateTime.Now;
			// Empty formulare table keyed on FormularID. Its name makes LoadFormularFromFile take
			// the FORMULARE branch when DoIt saves a form.
			zdt_form = new ZephirDataTable(dbConn, "Formulare", "SELECT * FROM Formulare WHERE FALSE",
				null, false, new string[] { "FormularID" });

			// Cached subreport object tables are dropped, so each refresh reads them again.
			this.slZDT.Clear();

			// SQL-Query on Demand...
			string sql_query = "SELECT FormularID FROM Formulare";

			// Without bAllForms, only forms that already have stored codes are refreshed.
			if (!bAllForms)
				sql_query += " WHERE (aFormcodes IS NOT NULL) AND (aFormcodes != '')";

			// SQL-Request

			using (drx = dbConn.getResultReaderEx(sql_query))
			{
				// nur starten wenn Rows > 0
				if (drx.Rows > 0)
					VerweisManager.Instanz.StarteProgressManager(new Action<Daten.IProgressDialog>(this.DoIt),
						Daten.ProgressDialogTyp.BmpFromExe);
			}
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// GetKeywordsInReport - liefert die Schlüsselwörter aus den
		/// Berichtsinformationen des Formulars.
		/// </summary>
		/// 
		/// <param name="RDH">Formularobjekt</param>
		/// 
		/// <returns>Schlüsselwörter oder ""</returns>
		// -----------------------------------------------------------------------
		#region GetKeywordsInReport
		public string GetKeywordsInReport(ReportDocumentHolder RDH)
		{
			Trace.WriteLineIf(this.logKernelBase, "Kernel::GetKeywordsInReport", "|\\/|");

			// A null holder, a null document, a document of another type, or a report without
			// keywords all give an empty string.
			string sKeywords = null;
			if (RDH != null && RDH.ReportDoc != null)
			{
				ReportDocument doc = RDH.ReportDoc as ReportDocument;
				if (doc != null)
					sKeywords = doc.SummaryInfo.KeywordsInReport;
			}

			return sKeywords == null ? "" : sKeywords;
        }
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// GetReportDocument - Liefert CR-Reportobjekt aus Formularobjekt
		/// </summary>
		/// 
		/// <param name="RDH">Formularobjekt</param>
		/// 
		/// <returns>CR-Document</returns>
		// -----------------------------------------------------------------------
		#region GetReportDocument
		public ReportDocument GetReportDocument(ReportDocumentHolder RDH)
		{
			// Gives null for a null holder, a missing document, or a document that is not a
			// ReportDocument.
			return (RDH == null || RDH.ReportDoc == null) ? null
				: RDH.ReportDoc as ReportDocument;
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// InitPrinterSettings - Initialisierung für Druckereinstellungen
		/// </summary>
		/// 
		/// <param name="RDH">Formularobjekt</param>
		/// 
		/// <returns>true == ok</returns>
		// -----------------------------------------------------------------------
		#region InitPrinterSettings
		public bool InitPrinterSettings(ReportDocumentHolder RDH)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// LoadDataFromCache - lädt ein Reportformular aus dem lokalen Zephir-Cache
		/// </summary>
		/// 
		/// <param name="filename">Dateiname des lokalen Caches</param>
		/// 
		/// <returns>das Formular, wie es im Cache liegt</returns>
		/// 
		/// <remarks>
		/// das Formular wird nicht dekomprimiert
		/// </remarks>
		// -----------------------------------------------------------------------
		#region LoadDataFromCache
		public byte[] LoadDataFromCache(string filename)
		{
			// A null name, a missing file or a failed open gives null. The bytes come back exactly
			// as stored, compressed or not.
			if (filename == null)
				return null;

			Stream ifile;
			byte[] buffer_in = null;
			try
			{
				string path = Kernel.cachePath + filename;
				if (!File.Exists(path))
					return null;

				ifile = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			catch
			{
				return null;
			}
			// The whole file is read with a single Read call into a buffer of the file's length.
			buffer_in = new byte[ifile.Length];
			ifile.Read(buffer_in, 0, (int)ifile.Length);

			ifile.Close();
			return buffer_in;
		}
		#endregion;


		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// LoadDataFromCacheEx - lädt Reportformular über ID (erweitert)
		/// </summary>
		/// <param name="id">ID des Formulars</param>
		/// <returns>das Formular aus Cache oder DB, oder null bei Fehlern</returns>
		// -----------------------------------------------------------------------
		#region LoadDataFromCacheEx

		public byte[] LoadDataFromCacheEx(int id)
		{
			// Reads the form's current Timestamp and Version into lastTimestamp and nVersion, so
			// LastTimestamp reflects this lookup. An unknown ID gives null and leaves both fields
			// unchanged.
			using (DataReaderEx drx = this.dbConn.getResultReaderEx
				("SELECT Timestamp,Version FROM formulare WHERE FormularID=" + id.ToString()))
			{
				if (drx.Read())
				{
					this.lastTimestamp = drx.GetDateTime(0);
					this.nVersion = drx.GetInt32(1);
				}
				else
					return null;
			}
			return LoadDataFromCacheEx(id, this.lastTimestamp, this.nVersion);
		}

		public byte[] LoadDataFromCacheEx(int id, DateTime timestamp, int Version)
		{
			// Cachfilewert fixieren
			string s1 = DateTime2Int32(timestamp).ToString("X8");
			// Example: ID 26, version 2 and a packed timestamp of 0x4C85187 give
			// '0000001A-04C85187-002.czf'. A new timestamp or version gives a new name, so an
			// older cache file no longer matches.
			string cache_filename = id.ToString("X8") + "-" + s1 + "-" + Version.ToString("D3") + ".czf";

			// versuchen Format aus dem Cache zu erhalten
			byte[] buffer_in = this.LoadDataFromCache(cache_filename);
			if (buffer_in == null)
			{
				// Cache war negativ... versuchen komprimiertes Formular aus DB zu lesen
				using (DataReaderEx drx = this.dbConn.getResultReaderEx
					("SELECT blobDaten FROM formulare WHERE FormularID=" + id.ToString()))
				{
					// On a cache miss the blob is read from the database and written to the cache,
					// which also deletes older cache files of the same form. An unknown ID leaves
					// the result null.
					if (drx.Read())
					{
						buffer_in = drx.GetArray(0);
						this.SaveDataToCache(cache_filename, buffer_in);
					}
				}
			}

			return buffer_in;
		}

		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// LoadFormular - Die LoadFormular-Methode lädt ein neues Formular.
		/// </summary>
		/// 
		/// <param name="FormID">ID des Formulars</param>
		/// <param name="TimeStamp">Letzter Änderungszeitpunkt des Formulars</param>
		/// 
		/// <returns></returns>
		// -----------------------------------------------------------------------
		#region LoadFormular
		public ReportDocumentHolder LoadFormular(int FormID,
			out DateTime TimeStamp)
		{
			// Traces every time, whatever logKernelBase is set to.
			Trace.WriteLineIf(true, "Kernel::LoadFormular(1)", "|\\/|");

			byte[] buffer_in = this.LoadDataFromCacheEx(FormID);
			// An empty or missing buffer counts as a missing form: TimeStamp becomes
			// DateTime.MinValue and null is returned.
			if (buffer_in != null && buffer_in.Length > 0)
			{
				// LoadDataFromCacheEx(int) set lastTimestamp just above.
				TimeStamp = this.lastTimestamp;
				// The holder is built from the same buffer. If decompression or validation fails,
				// it is created with a null document.
				return this.LoadFormularFromArray(buffer_in, FormID);
			}

			// Fehler, komplettes Formular nicht in DB gefunden....
			TimeStamp = DateTime.MinValue;
			return null;
		}

		public ReportDocumentHolder LoadFormular(int FormID, DateTime TimeStamp, int Version)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// LoadFormularFromArray - Die LoadFormularFromArray-Methode liest ein
		/// komprimiertes Array an Daten aus, dekomprimiert dieses und liefert
		/// ein CR-Rohdokument zurück.
		/// </summary>
		/// 
		/// <param name="buffer_in">komprimiertes Array</param>
		/// 
		/// <returns>CR-Reportdokument</returns>
		// -----------------------------------------------------------------------
		#region LoadFormularFromArray
		public ReportDocument LoadFormularFromArray(byte[] buffer_in)
		{
			// Returns null instead of throwing. Decompression, validation and load errors are
			// reported through VerweisManager and swallowed, and a null input fails the same way.
			ReportDocument prpt = null;
			string tmp_path = null;

			try
			{
				// wenn nicht komprimiert, gleich auscheiden

				int err = -1;
				byte[] buffer_out;

				// wenn komprimiert...
				if (buffer_in.Length > 3 && buffer_in[0] == 0x42 && buffer_in[1] == 0x5A && buffer_in[2] == 0x68)
				{
					// Input that starts with the bzip2 stream header is decompressed, and the
					// library's last error code goes to CheckBuffer. Any other input is treated as
					// an uncompressed report file.
					buffer_out = BzipStream.Decompress(buffer_in);
					err = BzipStream.GetLastError();
				}
				else // nicht komprimiert...
				{
					buffer_out = buffer_in;
					err = 0;
				}

				// gronze Prüfung
				if (this.CheckBuffer(ref buffer_out, err))
				{
					// The report is loaded from a path, so the bytes are first written to a
					// uniquely named temp file. The finally block deletes that file whether or not
					// Load succeeded.
					tmp_path = Path.GetTempPath() + "~" + Guid.NewGuid().ToString().Replace("-", "") + ".tmp";

					FileStream f = File.Create(tmp_path);
					f.Write(buffer_out, 0, buffer_out.Length);
					f.Close();

					Trace.WriteLine("New Doc");
					prpt = new ReportDocument();

					Trace.WriteLine("Load Doc +");
					prpt.Load(tmp_path);
					Trace.WriteLine("Load Doc -");
				}
			}
			catch (Exception exc)
			{
				VerweisManager.SendeAusnahme(exc, null,
					Globalization.Sprachtools.Translate("Fehler beim Laden des Formulars"));
			}
			finally
			{
				if (tmp_path != null && File.Exists(tmp_path))
					File.Delete(tmp_path);
			}
			return prpt;
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// LoadFormularDataFromArray - Die LoadFormularDataFromArray-Methode liest 
		/// ein komprimiertes Array an Daten aus, dekomprimiert dieses und liefert
		/// das Ergebnis zurück.
		/// </summary>
		/// 
		/// <param name="buffer_in">komprimiertes Array</param>
		/// 
		/// <returns>dekomprimiertes Array</returns>
		// -----------------------------------------------------------------------
		#region LoadFormularDataFromArray
		public byte[] LoadFormularDataFromArray(byte[] buffer_in)
		{
			// Same decompression and validation as LoadFormularFromArray, but it returns the
			// report bytes instead of a document. Any failure is reported and gives null.
			byte[] buffer_out = null;

			try
			{
				// wenn nicht komprimiert, gleich auscheiden

				int err = -1;

				// wenn komprimiert...
				if (buffer_in.Length > 3 && buffer_in[0] == 0x42 && buffer_in[1] == 0x5A && buffer_in[2] == 0x68)
				{
					buffer_out = BzipStream.Decompress(buffer_in);
					err = BzipStream.GetLastError();
				}
				else // nicht komprimiert...
				{
					buffer_out = buffer_in;
					err = 0;
				}

				// gronze Prüfung
				if (!this.CheckBuffer(ref buffer_out, err))
					buffer_out = null;
			}
			catch (Exception exc)
			{
				buffer_out = null;
				VerweisManager.SendeAusnahme(exc, null,
					Globalization.Sprachtools.Translate("Fehler beim Laden des Formulars"));
			}

			return buffer_out;
		}
		#endregion;

		#region LoadFormularFromArray
		/// <summary>
		/// When loading fails, the holder is still created, with a null document.
		/// </summary>
		public ReportDocumentHolder LoadFormularFromArray(byte[] buffer_in, int FormID)
		{
			return new ReportDocumentHolder(CRViewerType.Obsolete_dotNet,
				this.LoadFormularFromArray(buffer_in), null, null, FormID);
		}

		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// LoadFormularFromDatei - Die LoadFormularFromDatei-Methode liest ein
		/// Formular aus einer .rpt-Datei in den Arbeitsspeicher.
		/// </summary>
		/// 
		/// <param name="Formular">Formularstruktur in die die Daten gespeichert werden</param>
		/// <param name="filename">Pfad zur Reportdatei</param>
		/// <param name="FormID">ID der Formulars</param>
		/// 
		/// <returns>CR-Dokument</returns>
		// -----------------------------------------------------------------------
		#region LoadFormularFromDatei
		public ReportDocumentHolder LoadFormularFromDatei(Formular Formular, string filename, int FormID)
		{
			// Reads a .rpt file into a ReportDocument and stores in Formular the file name, the
			// form's codes and the file bytes compressed with bzip2 at level 9. Open, load and
			// compression failures throw translated exceptions. A null filename returns null.
			if (filename == null)
				return null;

			ReportDocument docu;
			Stream ifile;
			byte[] buffer_in, buffer_out;

			try
			{
				docu = new ReportDocument();
				docu.Load(filename);

				ifile = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			}
			catch
			{
				throw new Exception(Globalization.Sprachtools.Translate(
					"Das Formular konnte nicht geöffnet werden."));
			}
			// The codes are the ScanReport keys joined with '|', for example '{A}|X1'.
			SortedList sl_data = this.ScanReport(docu);
			string fn_str = "";
			foreach (DictionaryEntry de in sl_data)
				fn_str += de.Key.ToString() + "|";

			fn_str = fn_str.TrimEnd('|');

			buffer_in = new byte[ifile.Length];
			ifile.Read(buffer_in, 0, (int)ifile.Length);

			ifile.Close();

			// Compression works on the raw file bytes, not on the loaded document.
			buffer_out = BzipStream.Compress(buffer_in, 9);
			if (BzipStream.GetLastError() != 0)
				throw new Exception(Globalization.Sprachtools.Translate(
					"Das Formular konnte nicht komprimiert werden."));

			ReportDocumentHolder retval = new ReportDocumentHolder(CRViewerType.Obsolete_dotNet, docu, filename, "", FormID);
			// Formular keeps only the file name, not the folder.
			Formular.Dateiname = Path.GetFileName(filename);
			Formular.Formcode = fn_str;
			Formular.Daten = buffer_out;

			return retval;
		}
		#endregion;

		#region LoadFormularFromDB
		public ReportDocumentHolder LoadFormularFromDB(ref ZephirDataTable Zdt,
			int ID, bool Resync)
		{
			// With Resync, the table is queried again for this ID using the constructor's query
			// prefix. Without it, whatever the table already holds is used.
			if (Resync)
				Zdt.Resync(this.query + ID.ToString());

			if (Zdt.RowCount == 0)
				return null;

			// Only the first row is read. The blob column index comes from the constructor.
			Zdt.First();

			// lade eine Reportdatei
			ReportDocument doc = this.LoadFormularFromArray(Zdt.GetArray(this.iBlobDaten));

			return new ReportDocumentHolder(CRViewerType.Obsolete_dotNet, doc, "", "", ID);
		}
		#endregion;

		#region LoadFormularFromFile
		public ReportDocumentHolder LoadFormularFromFile(string FileName,
			string ParamName, int FormID)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public ReportDocumentHolder LoadFormularFromFile(ref ZephirDataTable zdt, bool bNew,
			string filename, int FormID)
		{
			// Loads, scans and compresses the file like LoadFormularFromDatei. Unlike it, this
			// method shows errors in a message box and returns null, and writes its results into
			// zdt instead of a Formular.
			if (filename == null)
				return null;

			ReportDocument docu;
			Stream ifile;
			byte[] buffer_in, buffer_out;

			try
			{
				docu = new ReportDocument();
				docu.Load(filename);

				ifile = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			}
			catch
			{
				VerweisManager.SendeNachricht_OBSOLETE(
					Globalization.Sprachtools.Translate(
						"Das Formular konnte nicht geöffnet werden."),
						Globalization.Sprachtools.Translate(
						"Fehler beim Öffnen der Datei."),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return null;
			}
			SortedList sl_data = ScanReport(docu);
			string fn_str = "";
			foreach (DictionaryEntry de in sl_data)
				fn_str += de.Key.ToString() + "|";

			fn_str = fn_str.TrimEnd('|');

			buffer_in = new byte[ifile.Length];
			ifile.Read(buffer_in, 0, (int)ifile.Length);

			ifile.Close();

			buffer_out = BzipStream.Compress(buffer_in, 9);
			if (BzipStream.GetLastError() != 0)
			{
				VerweisManager.SendeNachricht_OBSOLETE(
					Globalization.Sprachtools.Translate(
						"Das Formular konnte nicht komprimiert werden."),
					Globalization.Sprachtools.Translate(
						"Fehler bei der Kompression."),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return null;
			}

			// bNew discards the existing rows, so the matching case below adds a fresh row.
			if (bNew)
				zdt.Clear();

			ReportDocumentHolder retval = new ReportDocumentHolder(CRViewerType.Obsolete_dotNet, docu, filename, "", FormID);

			// The branch is chosen by table name, ignoring case. Each branch adds a row only for a
			// new or empty table; otherwise it updates the current row.
			switch (zdt.TableName.ToUpper())
			{
				case "FORMULARE":
					if (bNew || zdt.RowCount == 0)
					{
						zdt.AddRow();
						// New form rows start with ID 0, no group, and an empty name and
						// matchcode.
						zdt[iFormularID] = 0;
						zdt[iFormularGrpID] = null;
						zdt[iName] = "";
						zdt[iMatchcode] = "";
					}
					zdt[iFilename] = Path.GetFileName(filename);
					zdt["aFormcodes"] = fn_str;

					break;
				case "FORMULARTOR_SUBRPT":
					if (bNew || zdt.RowCount == 0)
					{
						zdt.AddRow();
						// Subreport rows only get SubRptID 0 here. File name and codes are not
						// stored for them.
						zdt["SubRptID"] = 0;
					}
					break;
				default:
					// Tables with any other name get no blob, but the loaded document is still
					// returned.
					return retval;
			}

			// For both known tables, the compressed bytes go into the blob column of the current
			// row.
			zdt[iBlobDaten] = buffer_out;
			return retval;
		}
		#endregion;

		#region LoadFormularFromFormular
		public ReportDocumentHolder LoadFormularFromFormular(Formular Formular, int ID)
		{
			// Formular.Daten holds the compressed bytes that LoadFormularFromDatei produced.
			ReportDocument doc = this.LoadFormularFromArray(Formular.Daten);
			return new ReportDocumentHolder(CRViewerType.Obsolete_dotNet, doc, "", "", ID);
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// LoadPrinterParams - Die Abkürzungsmethode einer einfachen Druckerladmethode
		/// lädt die Druckereinstellungen.
		/// </summary>
		/// 
		/// <param name="RDH">das Formular</param>
		/// <param name="bQuick">Schnelldrucken oder nicht</param>
		/// 
		/// <returns>Druckerparameter oder Standardeinstellungen</returns>
		// -----------------------------------------------------------------------
		#region LoadPrinterParams
		public PRINTER_PARAMS2 LoadPrinterParams(ReportDocumentHolder RDH, bool bQuick)
		{
			PRINTER_PARAMS2 pp;
			// When no stored row with a valid printer is found, the standard printer's parameters
			// are used instead.
			if (!LoadPrinterParams(RDH, bQuick, out pp))
				pp = Printers2.GetPrinterParams(Printers2.StandardPrinterName);

			return pp;
		}

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// LoadPrinterParams - Die LoadPrinterParams-Methode lädt die 
		/// Druckereinstellungen.
		/// </summary>
		/// 
		/// <param name="RDH">das Formular</param>
		/// <param name="PP">Druckerparameter</param>
		/// 
		/// <returns>true == ok</returns>
		// -----------------------------------------------------------------------
		public bool LoadPrinterParams(ReportDocumentHolder RDH, out PRINTER_PARAMS2 PP)
		{
			PP = null;
			return false;
		}

		public bool LoadPrinterParams(ReportDocumentHolder RDH,
			bool bQuick, out PRINTER_PARAMS2 PP)
		{
			// PP starts with default values and is filled only when a matching row names a printer
			// that Windows accepts.
			PP = new PRINTER_PARAMS2();

			StringBuilder sb = new StringBuilder("SELECT * FROM DruckerParam WHERE ", 1024);
			if (bQuick)
			{
				// Quick-print rows match by form group. The mask clears the low 10 bits of both
				// IDs, so form 0x1234 (4660) matches stored IDs 0x1000 to 0x13FF. Rows for the
				// current user or with no user qualify, ordered by UserID descending.
				sb.Append("(FormularID & " + 0x7FFFFC00.ToString() + ")=" +
					(RDH.FormID & 0x7FFFFC00).ToString() + " AND bQuick=1 AND " +
					"(UserID=" + WindowsControlLibrary.Benutzerverwaltung.User.Current.UserID.ToString() + " OR UserID IS NULL) AND " +
					(string.IsNullOrEmpty(RDH.ParamName) ? "(aParamName IS NULL OR aParamName='')" : "aParamName='" + EscapeSqlText(RDH.ParamName) + "'") +
					" ORDER BY UserID DESC");
			}
			else
			{
				// Normal printing needs an exact form ID and a row that belongs to the current
				// user.
				sb.Append("FormularID=" + RDH.FormID.ToString() +
					" AND bQuick=0 AND UserID=" + WindowsControlLibrary.Benutzerverwaltung.User.Current.UserID.ToString() + " AND " +
					(string.IsNullOrEmpty(RDH.ParamName) ? "(aParamName IS NULL OR aParamName='')" : "aParamName='" + EscapeSqlText(RDH.ParamName) + "'"));
			}
			// An empty ParamName matches a NULL or empty aParamName; a given name is escaped and
			// matched exactly. LIMIT 1 keeps at most one row.
			sb.Append(" LIMIT 1");

			// Set before the query, so any path that doesn't reach a known outcome leaves
			// UNKNOWN_ERROR.
			error_code = EC.UNKNOWN_ERROR;
            
			using (DataReaderEx drx = this.dbConn.getResultReaderEx(sb.ToString()))
			{
				if (drx.Read())
				{
					PrinterSettings ps = new PrinterSettings();
					// The stored printer name is checked against the installed printers before any
					// value is copied.
					ps.PrinterName = drx.GetString("aDruckerName");
					if (ps.IsValid)
					{
						PP.Druckername = ps.PrinterName;
						PP.Papiername = drx.GetString("aPapierName");
						PP.Papierquelle = drx.GetString("aPapierQuelle");
						PP.RandOben = drx.GetInt32("RandOben");
						PP.RandUnten = drx.GetInt32("RandUnten");
						PP.RandLinks = drx.GetInt32("RandLinks");
						PP.RandRechts = drx.GetInt32("RandRechts");
						int dplx = drx.GetInt32("eDuplex");
						// A stored duplex of 0 or less becomes 1, which is Duplex.Simplex.
						PP.Dplx = (Duplex)(dplx > 0 ? dplx : 1);
						PP.Kopien = drx.GetInt16("Kopien");
						PP.Sortieren = drx.GetBoolean("bSortierung");
						PP.Querformat = drx.GetBoolean("bQuerformat");
						PP.Benutzerdef = drx.GetBoolean("bCustomFormat");
						PP.FormID = drx.GetInt32("FormularID");
						PP.Parameter = drx.GetString("aParamName");
						PP.Schnelldruck = drx.GetBoolean("bQuick");
						// Parameters loaded here always have file printing turned off.
						PP.Dateidruck = false;

						error_code = EC.OK;
						return true;
					}
					else
						error_code = EC.UNKNOWN_PRINTER;
				}
				else
					error_code = EC.NO_USER;
			}
			return false;
		}

		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// PrepareReport - Report vorbereiten für Druckausgabe
		/// </summary>
		/// 
		/// <param name="RDH">Report</param>
		/// <param name="DatenbankAnmeldung">per Datenbankanmeldung?</param>
		/// <param name="KomplettesDataset">kompl. Datenset?</param>
		/// <param name="ReportDocumentErzeugt"></param>
		/// <param name="dataSet">Spezifisches Datenset</param>
		/// <param name="subReportDataSources">spezielle Subreports</param>
		/// <param name="DocParams">spezielle Dokumentenparameter</param>
		/// <param name="ReportName">Reportbezeichnung</param>
		/// 
		/// <returns>true == ok</returns>
		// -----------------------------------------------------------------------
		#region PrepareReport
		public bool PrepareReport(ReportDocumentHolder RDH, bool DatenbankAnmeldung,
			bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt,
			DataSet dataSet, SubreportDataSource[] subReportDataSources,
			ArrayList DocParams, string ReportName)
		{
			Trace.WriteLine("Prepare+");
			// Returns false only for a missing holder or document. The later steps report their
			// own errors.
			if (RDH == null || RDH.ReportDoc == null)
				return false;

			ReportDocument RD = RDH.ReportDoc as ReportDocument;

			if (ReportDocumentErzeugt != null)
			{
				// Handlers get a new holder around the same ReportDocument, with form ID 0.
				// Changes they make to the document therefore reach what is printed.
				ReportDocumentErzeugtEventArgs ce = new ReportDocumentErzeugtEventArgs();
				ce.RDH = new ReportDocumentHolder(CRViewerType.Obsolete_dotNet, RD, null, null, 0);
				ReportDocumentErzeugt(this, ce);
			}

			// Report-Datenbasis mit dem Datenset füllen - aber nur, wenn es gefüllt ist, ansonsten den "alten" (ggf. leeren) Datensatz mit SR verwenden
			int tbc = 0;
			// A missing or empty data set leaves the report's current data binding untouched.
			if (dataSet != null && dataSet.Tables != null && dataSet.Tables.Count > 0)
			{
				String strCRTN;	// Name by Crystal Report
				String strXPTN;	// Name by .NET DataSet
				ConnectionInfo cinfo;
				Database CRDB = RD.Database;

				for (int z = 0; z < dataSet.Tables.Count; z++)
				{
					// get name properties...
					strCRTN = dataSet.Tables[z].TableName;
					// Example: data set 'Sales-2' with table 'Items' also matches a Crystal table
					// named 'Sales_2_Items'.
					strXPTN = dataSet.DataSetName.Replace('-', '_') + "_" + dataSet.Tables[z].TableName;

					for (int k = 0; k < CRDB.Tables.Count; k++)
					{
						try
						{
							// Only tables whose connection uses one of the two data-set drivers
							// receive a DataTable. Database-bound tables and tables whose
							// attributes can't be read are skipped.
							cinfo = (CRDB.Tables[k].LogOnInfo).ConnectionInfo;
							if (cinfo.Attributes.Collection.Count > 0)
							{
								string dll = cinfo.Attributes.Collection.Lookup("Database DLL").ToString();
								if (dll != "crdb_fielddef.dll" && dll != "crdb_adoplus.dll")
									continue;  // for-Schleife...
							}
						}
						catch
						{
							continue;
						}

						// Tabellennamen von Crystal vergleichen mit Zephir - Servernamen
						// compare Crystal tablename with Zephir Resultset tablename
						if (string.Compare(CRDB.Tables[k].Name, strCRTN, true) == 0 ||
							string.Compare(CRDB.Tables[k].Name, strXPTN, true) == 0 ||
							CRDB.Tables.Count == 1) // nur eine Tabelle...
						{
							// übertrage Datenset
							CRDB.Tables[k].SetDataSource(dataSet.Tables[z]);
							// Names are compared ignoring case, and each data-set table is bound
							// to at most one Crystal table. A single-table report takes every
							// data-set table in turn, so the last one wins.
							tbc++;
							break;
						}
					}
				}
			}

			// ##################################################
			// Logoninfos setzen...
			// ##################################################
			if (DatenbankAnmeldung)
				SetLogOnInfo(ref RDH, dbConn.User, dbConn.Password);

			// ##################################################
			// Sub-Report-Daten setzen
			// ##################################################
			if (subReportDataSources != null)
			{
				// A named subreport that opens gets its own source. When there is only one source,
				// it is bound to every subreport and the loop ends there.
				ReportDocument sr;
				foreach (FormularModul.SubreportDataSource sds in subReportDataSources)
				{
					if (sds.SubReport != null && sds.SubReport != "")
					{
						// per Subreport
						sr = RD.OpenSubreport(sds.SubReport);
						if (sr != null)
						{
							sr.SetDataSource(sds.DataSource);
							continue;
						}
					}
					// per Index in Documentsammlung
					if (subReportDataSources.Length == 1)
					{
						// gibt's vielleicht nur einen SR und die ganze Datenlst kann dran.....
						foreach (object x in RD.Subreports)
							((ReportDocument)x).SetDataSource(sds.DataSource);
						break;
					}
				}
			}

			// ##################################################
			// lege Dokumentenparameterterobjekt ab...
			// ##################################################
			this.docParams = DocParams;

			// ##################################################
			// setzte Berichtsparameter...
			// ##################################################

			this.SetParameter(true, RD);

			// docParams was set to this call's DocParams before SetParameter ran, because
			// SetParameter reads it from the instance. It stays set for later SetParameter calls
			// on this Kernel.
			Trace.WriteLine("Prepare-");
			return true;
		}
		#endregion;

		#region PrintIt
		private bool PrintIt(ReportDocument reportdoc, PRINTER_PARAMS2 pp, bool Fax)
		{
			// Prints through the needle-printer engine when the report has a DruckerCode text
			// object, and through Crystal's PrintToPrinter otherwise. False means nothing was
			// sent.
			if (reportdoc == null)
				return false;

			// ##################################################
			// evtl. falsche Druckdaten korrigieren...
			// ##################################################
			if (pp.SeiteAnfang < 0) pp.SeiteAnfang = 0;
			// A negative start page becomes 0, and an end page before the start is raised to it,
			// so start -2 and end -5 become 0 and 0.
			if (pp.SeiteEnde < pp.SeiteAnfang) pp.SeiteEnde = pp.SeiteAnfang;

			// ##################################################
			// Nadeldruck-Code extrahieren
			// ##################################################
			bool bNDSeites = false;
			// CC_String holds the upper-cased DruckerCode text of the last report printed, or an
			// empty string when it had none.
			CC_String = "";

			// read raw Crystal Reports data
			foreach (ReportObject ro in reportdoc.ReportDefinition.ReportObjects)
			{
				// das ganze geht natürlich nur, wenn alle Parameter auch zuweisbar sind....
				if (ro.Kind == ReportObjectKind.TextObject && ro.Name.ToUpper() == "DRUCKERCODE")
				{
					bNDSeites = true;
					CC_String = (ro as TextObject).Text.ToUpper();	// work with copy
					break;
				}
			}

			if (bNDSeites)
			{
				string err_msg = "";

				// prepare engine
				FormularModul.CRXI_PrintLib.ZFormatEngine fmt = new FormularModul.CRXI_PrintLib.ZFormatEngine(reportdoc);

				// If no processor is found for the report's code, the setup error message is shown
				// and the method returns false.
				if (fmt == null || fmt.Processor == null)
				{
					err_msg = Globalization.Sprachtools.Translate(
						"Es wurde kein passender " +
						"Steuercode {0} gefunden.\r" +
						"Bitte überprüfen sie die " +
						"Einstellungen in der Nadeldruckerverwaltung.",
						(fmt == null || fmt.EngineCode == null) ? "" : ("(" + fmt.EngineCode + ")"));
				}
				else
				{
					// Lists the printers the engine's processor supports. If there are none, the
					// second error message is shown.
					ArrayList al = FormularModul.CRXI_PrintLib.PrinterSupport.GetAvailablePrinters(fmt.Processor);
					if (al.Count > 0)
					{
						// When the report's printer is not one the processor supports, the first
						// supported printer is used.
						if (!al.Contains(reportdoc.PrintOptions.PrinterName))
						{
							reportdoc.PrintOptions.NoPrinter = false;
							reportdoc.PrintOptions.PrinterName = (string)al[0];
						}

						// die Coolen Threads drehen beim Drucken immer durch...
						VerweisManager.Instanz.InvokeIfRequired(new Action(() =>
							fmt.PrintToPrinter(pp.Kopien, pp.Sortieren, pp.SeiteAnfang, pp.SeiteEnde)), Fax);
					}
					else
						err_msg = Globalization.Sprachtools.Translate("Es wurde kein passender " +
							"Nadeldrucker gefunden.\r" +
							"Bitte überprüfen sie die " +
							"Einstellungen in der Nadeldruckerverwaltung.\r" +
							"(Steuercode: ") + fmt.Processor.Name + ")";
				}

				if (err_msg != "")
				{
					// Any engine error is shown in a message box and the method returns false
					// without printing.
					VerweisManager.SendeNachricht_OBSOLETE(err_msg,
						Globalization.Sprachtools.Translate("Fehler beim Drucken"), MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					return false;
				}
			}
			else
			{
				// die Coolen Threads drehen beim Drucken immer durch...
				VerweisManager.Instanz.InvokeIfRequired(new Action(() =>
					reportdoc.PrintToPrinter(pp.Kopien, pp.Sortieren, pp.SeiteAnfang, pp.SeiteEnde)), Fax);
			}
			return true;
		}
		#endregion;

		#region QuickPrint
		/// <summary>
		/// Prints a stored form directly with the quick-print settings of its form group, without a
		/// dialog. The steps are: load printer parameters, load and decompress the form, raise
		/// ReportDocumentErzeugt, PrepareReport, WinToCR, then PrintIt. The first failure shows one
		/// combined message and returns false. With no installed printers it returns false at once.
		/// </summary>
		public bool QuickPrint(Daten.IProgressDialog ProgressManager,
			int ID, string FormParam, ArrayList DokParams,
			bool DatenbankAnmeldung, bool KomplettesDataset,
			ReportDocumentErzeugtHandler ReportDocumentErzeugt,
			DataSet dataSet, SubreportDataSource[] SubReportDataSources,
			string ReportName, int SprachID = -1)
		{

			// Abbruchbedingungen...
			if (PrinterSettings.InstalledPrinters.Count == 0)
				return false;

			using (ProgressManager.UseIndefinit(
				Globalization.Sprachtools.Translate("Der Druckvorgang läuft")))
			{
				string error_str = "";
				PRINTER_PARAMS2 pp;
				ReportDocument doc = null;

				// wenns geht die Druckerparameter laden, ggf. Grundstellungen...
				ReportDocumentHolder rdh = new ReportDocumentHolder(
					CRViewerType.Obsolete_dotNet, null, null, ReportName, ID);

				// This holder has no document; it only carries ID and ReportName into the printer
				// parameter lookup.
				pp = this.LoadPrinterParams(rdh, true);

				if (pp.Druckername == "")
				{
					// error_code comes from the LoadPrinterParams call just made. NO_USER means no
					// matching quick-print row exists; every other code is reported as a missing
					// printer.
					if (error_code == EC.NO_USER)
						error_str = Globalization.Sprachtools.Translate(
							"Für dieses Formular wurde noch kein Schnelldruck eingerichtet.");
					else
						error_str = Globalization.Sprachtools.Translate(
							"Der angegebene Drucker konnte nicht gefunden werden.");
				}
				else
				{
					// wenns geht, das komplette Formularobjekt laden und direkt an den Drucker schikken...
					byte[] buffer_in = this.LoadDataFromCacheEx(ID);

					if (buffer_in == null)
						error_str = Globalization.Sprachtools.Translate(
							"Das passende Formular konnte nicht gefunden werden.");
					else
					{
						doc = this.LoadFormularFromArray(buffer_in);
						if (doc == null)
							error_str = Globalization.Sprachtools.Translate(
								"Das passende Formular konnte nicht geladen werden.");
						else
						{
							rdh = new ReportDocumentHolder(CRViewerType.Obsolete_dotNet, doc, null, ReportName, ID);

							if (ReportDocumentErzeugt != null)
							{
								ReportDocumentErzeugtEventArgs ce = new ReportDocumentErzeugtEventArgs();
								ce.RDH = rdh;
								ReportDocumentErzeugt(this, ce);
							}
							// The event has already been raised above, so null is passed here and
							// it isn't raised a second time.
							this.PrepareReport(rdh, DatenbankAnmeldung, KomplettesDataset,
								null, dataSet,
								SubReportDataSources, DokParams, "");

							// WinToCR returns false only for a printer it can't resolve. Errors
							// while setting options are reported inside it.
							if (!this.WinToCR(doc, pp))
								error_str = Globalization.Sprachtools.Translate("Die Druckparameter konnten nicht gesetzt werden.");
						}
					}
				}

				if (error_str != "")
				{
					string m1 = error_str + "\r\r" +
						Globalization.Sprachtools.Translate("Bitte überprüfen sie ggf. die Einstellungen für den Schnelldruck");
					if (FormParam != null && FormParam != "")
						m1 += Globalization.Sprachtools.Translate(" für den Formulartyp ") + "'" + FormParam + "'.";
					else
						m1 += ".";
					m1 += "\r" + Globalization.Sprachtools.Translate("Sie können diese unter 'Datei/Administration/Schnelldruck' ändern.");

					VerweisManager.SendeNachricht_OBSOLETE(m1, Globalization.Sprachtools.Translate("Schnelldruck"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					// The document is closed here because this path returns before the try/finally
					// below.
					if (doc != null)
						doc.Close();
					return false;
				}
				pp.SeiteAnfang = 0;	// Startseite bei Schnelldruck immer auf 1
				pp.SeiteEnde = 0;	// Endseite - bei Schnelldruck immer auf Ende
				try
				{
					return this.PrintIt(doc, pp, false);
				}
				finally
				{
					// The report is closed after printing, even if PrintIt throws.
					doc.Close();
				}
			}
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// SaveDataToCache - speichert  einen Reportdatenblock im lokalen Zephir-Cache
		/// </summary>
		/// 
		/// <param name="cache_file">Dateiname innerhalb Cache</param>
		/// <param name="buffer_in">Datenblock</param>
		/// 
		/// <returns>true == ok, sonst false</returns>
		// -----------------------------------------------------------------------
		#region SaveDataToCache
		public bool SaveDataToCache(string cache_file, byte[] buffer_in)
		{
			// A null name gives false. Otherwise every cache file of the same form is deleted
			// first, found by the first nine characters: '0000001A-04C85187-002.czf' gives the
			// pattern '0000001A-*.czf'. Names built by LoadDataFromCacheEx are longer than nine
			// characters, which Remove(9) requires.
			if (cache_file != null)
			{
				string tmp_srch = cache_file.Remove(9) + "*.czf";
				string[] cache_files = Directory.GetFiles(cachePath, tmp_srch);

				// alle alten Cache-Dateien dieses Formulars löschen.
				try
				{
					foreach (string f in cache_files)
						File.Delete(f);

					// Daten in Cache-Datei schreiben...
					FileStream ofile = File.Create(cachePath + cache_file);
					// Any delete or write failure inside the try gives false.
					ofile.Write(buffer_in, 0, buffer_in.Length);
					ofile.Close();

					return true;
				}
				catch
				{
				}
			}
			return false;
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// ScanReport - sucht im übergebenen Report nach Suchmasken und gibt diese
		/// als SortedList zurück.
		/// </summary>
		/// 
		/// <param name="docu">Crystal Report Dokument</param>
		/// 
		/// <returns>die Liste der Codes</returns>
		// -----------------------------------------------------------------------
		#region ScanReport
		internal SortedList ScanReport(ReportDocument docu)
		{
			string s_val;
			string fn_str = "";

			// Keys are the form's codes. The value is null for a DruckerCode object and the opened
			// subreport for a FormCode object. SortedList.Add throws on a duplicate key; the catch
			// then ends the scan and returns the entries added so far.
			SortedList sl_data = new SortedList();
			try
			{
				foreach (ReportObject docobj in docu.ReportDefinition.ReportObjects)
				{
					if (docobj is TextObject &&
						string.Compare(docobj.Name, "DruckerCode", true) == 0)
					{
						s_val = (docobj as TextObject).Text;
						// Example: ' A|B{C} ' loses its '|', '{' and '}' characters, is trimmed
						// and becomes '{ABC}'.
						s_val = s_val.Replace("|", "").Replace("{", "").Replace("}", "");
						s_val = "{" + s_val.Trim() + "}";

						fn_str = fn_str + s_val.Trim() + "|";
						// checkt, ob idx schon vorhanden ist...
						sl_data.Add(s_val, null);
					}
					// Auch in SubReports nach Steuercodes / Pagesource suchen
					else if (docobj is SubreportObject)
					{
						SubreportObject so = (SubreportObject)docobj;
						// Only top-level subreports are searched, and only the first FormCode text
						// object in each.
						ReportDocument srd = so.OpenSubreport(so.SubreportName);

						foreach (ReportObject srdobj in srd.ReportDefinition.ReportObjects)
						{
							if (srdobj is TextObject &&
								string.Compare(srdobj.Name, "FormCode", true) == 0)
							{
								// The code is the text before the first space, with '|' removed:
								// 'X1 rest' gives 'X1'.
								s_val = (srdobj as TextObject).Text.Split(' ')[0].Replace("|", "");

								fn_str = fn_str + s_val.Trim() + "|";
								// checkt, ob idx schon vorhanden ist...
								sl_data.Add(s_val, srd);
								break;
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Errors end the scan without a message. fn_str is only written to the trace.
				string executeChkmsg = exc.Message;
			}
			fn_str = fn_str.TrimEnd('|');

			Trace.WriteLine(fn_str, "ScanRpt");
			return sl_data;
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// SetLogOninfo
		/// -> setzt bestimmte Parameter Tabellenobjekten des Reportobjektes
		/// </summary>
		/// 
		/// <param name="user">Datenbankbenutzer</param>
		/// <param name="password">Datenbankbenutzerpasswort</param>
		/// <param name="RDH">Formular</param>
		// -----------------------------------------------------------------------
		#region SetLogonInfo
		public void SetLogOnInfo(ref ReportDocumentHolder RDH, string user, string password)
		{
			// Points every database-bound table of the report and of its top-level subreports at
			// the DSN from BuildDSN, with the given user, password and the connection's database
			// name. Tables fed from data sets are left as they are.
			ReportDocument rpt_docu = RDH.ReportDoc as ReportDocument;
			ReportDocument.EnableEventLog((EventLogLevel)2);

			// CR ODBC-Schnittstelle holen
			String datasource = this.BuildDSN();

			TableLogOnInfo logoninfo;
			ConnectionInfo cinfo;

			// ##################################################
			// eventuelle SubReports "grob"-bearbeiten...
			// ##################################################

			foreach (object x in rpt_docu.ReportDefinition.ReportObjects)
			{
				if (x is SubreportObject)
				{
					// alle Tabellen des SubReports
					foreach (CrystalDecisions.CrystalReports.Engine.Table t in 
						(x as SubreportObject).OpenSubreport((x as SubreportObject).SubreportName).Database.Tables)
					{
						try
						{
							logoninfo = t.LogOnInfo;
							cinfo = logoninfo.ConnectionInfo;

							try
							{
								// If the driver lookup throws, the table is treated as
								// database-bound and still gets the logon values.
								if (cinfo.Attributes.Collection.Count > 0)
								{
									// Tabellen aus Datensets brauchen keine Anmeldung
									string dll = cinfo.Attributes.Collection.Lookup("Database DLL").ToString();
									if (dll == "crdb_fielddef.dll" || dll == "crdb_adoplus.dll")
										continue;  // for-Schleife...
								}
							}
							catch (Exception exc)
							{
								Trace.WriteLine(exc.Message, "FormView Lookup");
							}
							cinfo.UserID = user;
							cinfo.Password = password;
							cinfo.ServerName = datasource;
							cinfo.DatabaseName = dbConn.Database;

							// ApplyLogOnInfo is what puts the changed ConnectionInfo into effect
							// for the table. Failures for a single table are only traced.
							t.ApplyLogOnInfo(logoninfo);
						}
						catch (Exception exc)
						{
							Trace.WriteLine(exc.Message, "FormView Apply");
						}
					}
				}
			}

			// ##################################################
			// die eigentliche Tabellen bearbeiten...
			// ##################################################
			bool bLastTestConnect = false;
			foreach (CrystalDecisions.CrystalReports.Engine.Table t in rpt_docu.Database.Tables)
			{
				try
				{
					logoninfo = t.LogOnInfo;
					cinfo = logoninfo.ConnectionInfo;

					try
					{
						if (cinfo.Attributes.Collection.Count > 0)
						{
							// Tabellen aus Datensets brauchen keine Anmeldung
							string dll = cinfo.Attributes.Collection.Lookup("Database DLL").ToString();
							if (dll == "crdb_fielddef.dll" || dll == "crdb_adoplus.dll")
								continue;  // for-Schleife...
						}
					}
					catch (Exception exc)
					{
						Trace.WriteLine(exc.Message, "FormView Lookup");
					}

					cinfo.UserID = user;
					cinfo.Password = password;
					cinfo.ServerName = datasource;
					cinfo.DatabaseName = dbConn.Database;

					t.ApplyLogOnInfo(logoninfo);
				}
				catch (Exception exc)
				{
					Trace.WriteLine("Tabelle: " + t.Name + " / Exception: " + exc.Message, "FormView");
				}

				// Connectivity is tested table by table until one test succeeds. Tables with the
				// default connection type are not tested.
				if (t.LogOnInfo.ConnectionInfo.Type != default(ConnectionInfoType) && !bLastTestConnect)
					bLastTestConnect = t.TestConnectivity();
			}
		}
		#endregion;


		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// SetParameter - setzt Parameterwerte.
		/// </summary>
		/// 
		/// <param name="bPrinting">true == Parameter im Druckvorgang setzen</param>
		/// <param name="rpd">Report</param>
		// -----------------------------------------------------------------------
		#region SetParameter
		public void SetParameter(bool bPrinting, ReportDocument rpd)
		{
			// Sets the main report's parameters directly, then each top-level subreport's through
			// the parent report with the subreport name. A null report does nothing.
			if (rpd == null)
				return;

			// ################################################
			// Dokumentenparameter
			// ################################################

			Trace.WriteLine("SP+ b,r");
			this.SetParameter(rpd, bPrinting);

			// der Code setzt nur die oberste Subreportebene
			foreach (object x in rpd.ReportDefinition.ReportObjects)
			{
				if (x is SubreportObject)
				{
					SubreportObject so = (SubreportObject)x;
					Trace.WriteLine(so.SubreportName, "SubRpt");

					// Subreport values are set on rpd, the parent, keyed by the subreport's name.
					this.SetParameter(so.OpenSubreport(so.SubreportName), bPrinting, rpd, so.SubreportName);
				}
			}
			Trace.WriteLine("SP- b,r");
		}

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// SetParameter - setzt Parameterwerte.
		/// </summary>
		/// 
		/// <param name="bPrinting">true == Parameter im Druckvorgang setzen</param>
		/// <param name="rpd">Report</param>
		// -----------------------------------------------------------------------
		public void SetParameter(ReportDocument rpd, bool bPrinting)
		{
			// Finds a value for each parameter field by index, in this order: the first docParams
			// entry whose name equals ParameterFieldName, then the field's first default value,
			// then a default based on the field's type. Errors are shown per parameter and the
			// loop goes on.
			Trace.WriteLine("SP+ r,b");

			int pdc = rpd.DataDefinition.ParameterFields.Count;
			for (int i = 0; i < pdc; i++)
			{
				// Linked subreport parameters whose names start with 'Pm-' and contain '.', '?' or
				// '$' are skipped.
				ParameterFieldDefinition pfd = rpd.DataDefinition.ParameterFields[i];

				// verknüpfte Unterberichtsparameter (Pm-...) mit Sonderzeichen überspringen
				if (pfd.ReportName.Length > 0 && pfd.Name.StartsWith("Pm-") && pfd.Name.IndexOfAny(cc_skip) >= 0)
					continue;	// nächstes Objekt...

				if (pfd.ReportName.Length > 0)
					Trace.WriteLine("Cont: " + pfd.Name, "FrmScan");

				try
				{
					object param_val = null;
					if (this.docParams != null && this.docParams.Count > 0)
					{
						bool bFound = false;
						string drName = pfd.ParameterFieldName;
						foreach (FormParam fp in this.docParams)
						{
							// Freihandel: den ersten Parameter nehmen, der passt
							if (fp.name == drName)
							{
								object val;
								// When printing, print_val is used if it is set; otherwise val is
								// used.
								if (bPrinting && fp.print_val != null)
									val = fp.print_val;
								else
									val = fp.val;

								if (pfd.DiscreteOrRangeKind == DiscreteOrRangeKind.DiscreteValue)
								{
									// Discrete fields take an ArrayList as several discrete values
									// and any other object as a single value.
									if (val is ArrayList)
									{
										ParameterValues pvs = new ParameterValues();
										foreach (object v in (ArrayList)val)
										{
											ParameterDiscreteValue pdv = new ParameterDiscreteValue();
											pdv.Value = v;
											pvs.Add(pdv);
										}
										param_val = pvs;
									}
									else
										param_val = val;
								}
								else if (pfd.DiscreteOrRangeKind == DiscreteOrRangeKind.RangeValue)
								{
									// Range fields need an ArrayList of two-element ArrayLists,
									// each giving a start and an end: [[1,5],[10,20]] becomes two
									// ranges. Other elements are ignored. A value that is not a
									// list leaves param_val null, so the defaults below apply.
									if (val is ArrayList)
									{
										ParameterValues v_list = new ParameterValues();
										foreach (object range in (ArrayList)val)
										{
											if (range is ArrayList)
											{
												ParameterRangeValue prv = new ParameterRangeValue();
												prv.StartValue = (range as ArrayList)[0];
												prv.EndValue = (range as ArrayList)[1];
												v_list.Add(prv);
											}
										}
										param_val = v_list;
									}
									else
										Trace.WriteLine("Nix1", "FrmScan");
								}
								else // Unbestimmt - wähle ohne Typ...
								{
									// Fields of any other kind accept a mix: nested lists become
									// ranges, and all other elements become discrete values.
									if (val is ArrayList)
									{
										ParameterValues v_list = new ParameterValues();
										foreach (object v in (ArrayList)val)
										{
											if (v is ArrayList)
											{
												ParameterRangeValue prv = new ParameterRangeValue();
												prv.StartValue = (v as ArrayList)[0];
												prv.EndValue = (v as ArrayList)[1];
												v_list.Add(prv);
											}
											else
											{
												ParameterDiscreteValue pdv = new ParameterDiscreteValue();
												pdv.Value = v;
												v_list.Add(pdv);
											}
										}
										param_val = v_list;
									}
									else
										Trace.WriteLine("Nix2", "FrmScan");
								}
								bFound = true;
								break;
							}
						}
						if (!bFound) // Parameter nicht gefunden...
							Trace.WriteLine("Nix3: " + drName, "FrmScan");
					}

					// A matching entry that produced no value falls through to the defaults, the
					// same as a missing entry.
					if (param_val != null)
						// setze Dokmenentenparameter...
						rpd.SetParameterValue(i, param_val);
					else if (pfd.DefaultValues.Count > 0)
						// Standardformularparameter aus Formularvorgaben
						rpd.SetParameterValue(i, pfd.DefaultValues[0]);
					else
					{
						// setze Standardparameter - Datentypenbasiert	
						switch (pfd.ParameterValueKind)
						{
							// Defaults by type are false, 0.0, the current time, or an empty
							// string. Parameters of any other kind are left unset.
							case ParameterValueKind.BooleanParameter:
								param_val = false;
								break;
							case ParameterValueKind.NumberParameter:
							case ParameterValueKind.CurrencyParameter:
								param_val = 0.0;
								break;
							case ParameterValueKind.DateParameter:
							case ParameterValueKind.DateTimeParameter:
							case ParameterValueKind.TimeParameter:
								param_val = DateTime.Now;
								break;
							case ParameterValueKind.StringParameter:
								param_val = "";
								break;
						}
						if (param_val != null)
							rpd.SetParameterValue(i, param_val);
					}
				}
				catch (Exception exc)
				{
					// The message shows the 1-based parameter number, and the next parameter is
					// still processed.
					VerweisManager.SendeNachricht(
						Globalization.Sprachtools.Translate(
							"Fehler beim Setzen des {0}. Parameters ({1}) aufgetreten.\r{2}",
							(i + 1), pfd.Name, exc.Message),
							Globalization.Sprachtools.Translate(
							" FormularModul"),
							null, null, null, Daten.MessageOutput.MessageBox);
				}
			}
			Trace.WriteLine("SP- r,b");
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// SetParameter
		/// </summary>
		/// 
		/// <param name="bPrinting">true, wenn beim Druck</param>
		/// <param name="RDH">Berichtsobjekt</param>
		// -----------------------------------------------------------------------
		#region SetParameter
		public void SetParameter(bool bPrinting, ReportDocumentHolder RDH)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// SetParameter - setzt Parameterwerte.
		/// </summary>
		/// 
		/// <param name="bPrinting">true == Parameter im Druckvorgang setzen</param>
		/// <param name="rpd">Report</param>
		/// <param name="basedoc">Basisparameterdokument (Parentdoc)</param>
		/// <param name="sr_name">Subreportname</param>
		// -----------------------------------------------------------------------
		public void SetParameter(ReportDocument rpd, bool bPrinting,
			ReportDocument basedoc, string sr_name)
		{
			// Same value lookup as SetParameter(rpd, bPrinting), but each value is set on basedoc
			// by field name and subreport name, so a subreport's parameters go through its parent.
			Trace.WriteLine("SP+ r,b,r,s");

			int pdc = rpd.DataDefinition.ParameterFields.Count;
			for (int i = 0; i < pdc; i++)
			{
				ParameterFieldDefinition pfd = rpd.DataDefinition.ParameterFields[i];

				// verknüpfte Unterberichtsparameter (Pm-...) mit Sonderzeichen überspringen
				if (pfd.ReportName.Length > 0 && pfd.Name.StartsWith("Pm-") && pfd.Name.IndexOfAny(cc_skip) >= 0)
					continue;	// nächstes Objekt...

				if (pfd.ReportName.Length > 0)
					Trace.WriteLine("Cont: " + pfd.Name, "FrmScan");

				try
				{
					object param_val = null;
					if (this.docParams != null && this.docParams.Count > 0)
					{
						bool bFound = false;
						string drName = pfd.ParameterFieldName;

						foreach (FormParam fp in this.docParams)
						{
							// Freihandel: den ersten Parameter nehmen, der passt
							if (fp.name == drName)
							{
								object val;
								if (bPrinting && fp.print_val != null)
									val = fp.print_val;
								else
									val = fp.val;

								if (pfd.DiscreteOrRangeKind == DiscreteOrRangeKind.DiscreteValue)
								{
									if (val is ArrayList)
									{
										ParameterValues pvs = new ParameterValues();
										foreach (object v in (ArrayList)val)
										{
											ParameterDiscreteValue pdv = new ParameterDiscreteValue();
											pdv.Value = v;
											pvs.Add(pdv);
										}
										param_val = pvs;
									}
									else
										param_val = val;
								}
								else if (pfd.DiscreteOrRangeKind == DiscreteOrRangeKind.RangeValue)
								{
									if (val is ArrayList)
									{
										ParameterValues v_list = new ParameterValues();
										foreach (object range in (ArrayList)val)
										{
											if (range is ArrayList)
											{
												ParameterRangeValue prv = new ParameterRangeValue();
												prv.StartValue = (range as ArrayList)[0];
												prv.EndValue = (range as ArrayList)[1];
												v_list.Add(prv);
											}
										}
										param_val = v_list;
									}
									else
										Trace.WriteLine("Nix1", "FrmScan");
								}
								else // Unbestimmt - wähle ohne Typ...
								{
									if (val is ArrayList)
									{
										ParameterValues v_list = new ParameterValues();
										foreach (object v in (ArrayList)val)
										{
											if (v is ArrayList)
											{
												ParameterRangeValue prv = new ParameterRangeValue();
												prv.StartValue = (v as ArrayList)[0];
												prv.EndValue = (v as ArrayList)[1];
												v_list.Add(prv);
											}
											else
											{
												ParameterDiscreteValue pdv = new ParameterDiscreteValue();
												pdv.Value = v;
												v_list.Add(pdv);
											}
										}
										param_val = v_list;
									}
									else
										Trace.WriteLine("Nix2", "FrmScan");
								}
								bFound = true;
								break;
							}
						}
						if (!bFound) // Parameter nicht gefunden...
							Trace.WriteLine("Nix3: " + drName, "FrmScan");
					}

					if (param_val != null)
						// setze Dokmenentenparameter...per SR!
						basedoc.SetParameterValue(
								rpd.DataDefinition.ParameterFields[i].Name, param_val, sr_name);
					else if (pfd.DefaultValues.Count > 0)
						// Standardformularparameter aus Formularvorgaben
						basedoc.SetParameterValue(
								rpd.DataDefinition.ParameterFields[i].Name, pfd.DefaultValues[0], sr_name);
					else
					{
						// setze Standardparameter - Datentypenbasiert	
						switch (pfd.ParameterValueKind)
						{
							case ParameterValueKind.BooleanParameter:
								param_val = false;
								break;
							case ParameterValueKind.NumberParameter:
							case ParameterValueKind.CurrencyParameter:
								param_val = 0.0;
								break;
							case ParameterValueKind.DateParameter:
							case ParameterValueKind.DateTimeParameter:
							case ParameterValueKind.TimeParameter:
								param_val = DateTime.Now;
								break;
							case ParameterValueKind.StringParameter:
								param_val = "";
								break;
						}
						// Defaults by type are not applied to fields whose name contains '?'.
						if (param_val != null)
							if (pfd.ParameterFieldName.IndexOf('?') == -1)
								basedoc.SetParameterValue(
									rpd.DataDefinition.ParameterFields[i].Name, param_val, sr_name);
					}
				}
				catch (Exception exc)
				{
					// As in the other overload, a failure is reported for each parameter without
					// stopping the loop.
					VerweisManager.SendeNachricht(
						Globalization.Sprachtools.Translate(
							"Fehler beim Setzen des {0}. Parameters ({1}) aufgetreten.\r{2}",
							(i + 1), pfd.Name, exc.Message),
							Globalization.Sprachtools.Translate(
							" FormularModul"),
							null, null, null, Daten.MessageOutput.MessageBox);
				}

			}
			Trace.WriteLine("SP- r,b,r,s");
		}
		#endregion;

		#region StdPrint
		/// <summary>
		/// Prints a loaded form once the print dialog confirms. The parameters come from RDH.PP or,
		/// when that is null, from the user's stored non-quick row, with the standard printer as
		/// the fallback; they are kept on the holder for later calls.
		/// </summary>
		public bool StdPrint(Daten.IProgressDialog ProgressManager,
			ReportDocumentHolder RDH, int MaxPage, int CurrPage,
			ArrayList DocParams, bool Fax)
		{
			// Abbruchbedingungen...
			if (PrinterSettings.InstalledPrinters.Count == 0)
				return false;

			if (RDH == null)
				return false;

			ReportDocument doc = RDH.ReportDoc as ReportDocument;
			if (doc == null)
				return false;

			// Druckereinstellungen machen...
			PRINTER_PARAMS2 pp = RDH.PP;
			if (pp == null)
			{
				Trace.WriteLine("PRINTER_PARMS2 == null, lade Standardrucker", "Kernel::StdPrint");
				pp = this.LoadPrinterParams(RDH, false);
				RDH.PP = pp;
			}

			if (pp == null)
				return false;

			// A false result from the dialog returns false without printing. Otherwise the same pp
			// object goes to PrintIt.
			if (!Daten.Basis.Formulare.VerweisManager.Instanz.ShowFormularDruckKernel(
					pp, MaxPage, CurrPage, Fax))
				return false;

			// als letzten, dann drucken, der Rest hängt von Usereingaben ab...
			using (ProgressManager.UseIndefinit(Fax ?
						Globalization.Sprachtools.Translate("Der Faxvorgang läuft") :
						Globalization.Sprachtools.Translate("Der Druckvorgang läuft")))
			{
				// Fax picks the progress text and also decides how PrintIt invokes the print call.
				return PrintIt(doc, pp, Fax);
			}
		}

		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// WinToCR - Die WinToCR-Methode überträgt die lokal vorhandenen 
		/// Windows-Druckereinstellungen in das aktuelle CR-Dokument.
		/// </summary>
		/// 
		/// <param name="RDH">das Formular</param>
		/// 
		/// <returns>true == ok</returns>
		// -----------------------------------------------------------------------
		#region WinToCR
		public bool WinToCR(ReportDocumentHolder RDH)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public bool WinToCR(ReportDocumentHolder RDH, PRINTER_PARAMS2 pp)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public bool WinToCR(ReportDocument reportdoc, PRINTER_PARAMS2 pp)
		{
			// Returns false only when pp names a printer that can't be resolved. After that it
			// returns true even if setting an option failed; such failures are shown in a message
			// instead.
			PrinterSettings printerset = Printers.GetPrinterSettings(pp.Druckername);
			// #####################################################################################
			// Prüfung, ob richtiger Drucker: 
			// #####################################################################################
			if (printerset == null || !printerset.IsValid)
				return false;

			// #####################################################################################
			// Werte setzen (Etage XP)
			// #####################################################################################
			try
			{
				PrintOptions popt = reportdoc.PrintOptions;

				popt.NoPrinter = false;
				popt.PrinterName = pp.Druckername;
				try
				{
					// A duplex value that Crystal rejects falls back to its Default.
					popt.PrinterDuplex = (PrinterDuplex)pp.Dplx;
				}
				catch
				{
					popt.PrinterDuplex = PrinterDuplex.Default;
				}
				popt.PaperOrientation = pp.Querformat ? PaperOrientation.Landscape : PaperOrientation.Portrait;
				// The paper size comes from the printer's paper with the stored name, using that
				// paper's Kind number.
				popt.PaperSize = (CrystalDecisions.Shared.PaperSize)Printers.GetPaperSize(printerset, pp.Papiername).Kind;

				int paperkind;
				try
				{
					// The tray is mapped to its raw kind through reflection. As in CRToWin, the
					// value is used without an offset.
					paperkind = Convert.ToInt32(fiPSrcKind.GetValue(
						Printers.GetPaperSource(printerset, pp.Papierquelle)));
				}
				catch
				{
					VerweisManager.SendeNachricht_OBSOLETE(
						Globalization.Sprachtools.Translate(
						"Der gewünschte Papiereinzug konnte nicht ermittelt werden.\n" +
							"Es wird der Standardeinzug verwendet. (#RFLPREM)"),
							Globalization.Sprachtools.Translate(
							"Achtung!"),
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
					// If reflection fails, a warning is shown and a fixed tray value is used.
					paperkind = 15; // FormSource
				}
				popt.PaperSource = (CrystalDecisions.Shared.PaperSource)paperkind;

				// Custom margins are rescaled from the stored values into Crystal's units, using
				// the ratio of the report's full page size to the Windows paper size.
				if (pp.Benutzerdef)
				{
					// Randeinstellungen

					// 22.08.2003 Formel müsste stimmen
					PageMargins pm = popt.PageMargins;
					PageSettings ps = printerset.DefaultPageSettings;

					// The full page width and height are the content size plus both margins, as
					// Crystal reports them.
					double wByte = pm.leftMargin + pm.rightMargin + popt.PageContentWidth;
					double hByte = pm.topMargin + pm.bottomMargin + popt.PageContentHeight;

					if (popt.PaperOrientation == PaperOrientation.Landscape)
					{
						// LANDSCAPE
						wByte = wByte / Convert.ToDouble(ps.PaperSize.Height * 2.54);
						hByte = hByte / Convert.ToDouble(ps.PaperSize.Width * 2.54);
					}
					else
					{
						wByte = wByte / Convert.ToDouble(ps.PaperSize.Width * 2.54);
						hByte = hByte / Convert.ToDouble(ps.PaperSize.Height * 2.54);
					}

					PageMargins pm2 = new PageMargins();
					// Example: a width ratio of 2.0 turns RandLinks 10 into a left margin of 20,
					// and a height ratio of 1.5 turns RandOben 8 into a top margin of 12.
					pm2.topMargin = Convert.ToInt32(hByte * pp.RandOben);
					pm2.leftMargin = Convert.ToInt32(wByte * pp.RandLinks);
					pm2.rightMargin = Convert.ToInt32(wByte * pp.RandRechts);
					pm2.bottomMargin = Convert.ToInt32(hByte * pp.RandUnten);

					popt.ApplyPageMargins(pm2);
				}
			}
			catch (Exception exc)
			{
				string errorkind;
				// Exceptions from the Crystal COM layer get their own wording in the message.
				if (exc is System.Runtime.InteropServices.COMException)
					errorkind = Globalization.Sprachtools.Translate("externer Fehler im Crystal Reports");
				else
					errorkind = Globalization.Sprachtools.Translate("Fehler");

				VerweisManager.SendeNachricht(
					Globalization.Sprachtools.Translate(
						"Es ist beim Setzen der Druckparameter ein {0} aufgetreten:\r" +
						"\r{1}\r\r" +
						"Die geänderten Einstellungen wurden nicht übernommen.",
						errorkind, exc.Message));
			}

			return true;
		}
		#endregion;

		// #############################################################
		//
		/// <summary>
		/// GetParamsFromReport - holt Druckerinformationen aus geöffnetem .rpt 
		/// </summary>
		/// 
		/// <param name="doc">geöffneter Report</param>
		/// 
		/// <returns>StructurInstance von Druckerinformationen</returns>
		// #############################################################
		#region GetParamsFromReport
		static public PRINTER_PARAMS2 GetParamsFromReport(ReportDocument doc)
		{
			// Unlike CRToWin, the paper and tray names come straight from the Crystal enums
			// through ToString, not from the printer's lists. The margins are copied without the
			// non-negative check, using the same 0.175 factor.
			PRINTER_PARAMS2 result = new PRINTER_PARAMS2();
			PrintOptions popt = doc.PrintOptions;

			result.Druckername = popt.PrinterName;
			result.Papiername = popt.PaperSize.ToString();
			result.Papierquelle = popt.PaperSource.ToString();

			PageMargins pmarg = popt.PageMargins;
			result.Querformat = popt.PaperOrientation == PaperOrientation.Landscape;

			result.RandOben = Convert.ToInt32(pmarg.topMargin * 0.175);
			result.RandLinks = Convert.ToInt32(pmarg.leftMargin * 0.175);
			result.RandRechts = Convert.ToInt32(pmarg.rightMargin * 0.175);
			result.RandUnten = Convert.ToInt32(pmarg.bottomMargin * 0.175);
			// Default duplex becomes Simplex, as in CRToWin.
			result.Dplx = popt.PrinterDuplex == PrinterDuplex.Default ? Duplex.Simplex : (Duplex)popt.PrinterDuplex;

			return result;
		}
		#endregion;

		// -----------------------------------------------------------------------
		//
		/// <summary>
		/// EscapeSqlText - maskiert einen Text für die Verwendung in einem
		/// SQL-Stringliteral.
		/// </summary>
		// -----------------------------------------------------------------------
		#region EscapeSqlText
		private static string EscapeSqlText(string value)
		{
			// Backslashes are doubled first, then single quotes, so the input a\'b becomes a\\''b.
			// Null stays null.
			return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
		}
		#endregion;
	}
	#endregion;
}
