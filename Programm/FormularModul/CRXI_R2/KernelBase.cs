/*
 * Abstract base for report kernels that fetch Crystal Reports form files from the database or a
 * per-user disk cache, unpack and check them, and print them with stored printer settings. Form
 * bytes flow from the formulare table or the cache through Bzip2 decompression and a header check
 * into a temporary file, which the abstract LoadFormularFromFile turns into a
 * ReportDocumentHolder; the reverse path reads a report file, compresses it and stores it in a
 * Formular or a ZephirDataTable row. Printing loads quick or standard parameters from DruckerParam
 * into RDH.PP, lets the derived kernel prepare the report and apply those parameters, then sends
 * it either to a dot-matrix format engine or to PrintToPrinter. The cache path, license flag,
 * logging flag, DSN and session ID are static and shared by every instance, while lastTimestamp,
 * nVersion and error_code are per-instance results that later calls read back.
 */
namespace FormularModul.CRXI_R2
{
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;
    using DatabaseLibrary;
    using Daten;
    using MapiSupport.SmtpMail;
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing.Printing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Text;
    using System.Windows.Forms;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Globalization;
    using CallaTia;
    using CallaTia.Basis;

    /// <summary>
    /// Works in one of two table modes chosen by the constructor: formulare rows keyed by
    /// FormularID, or formulartor_subrpt rows keyed by SubRptID; the column ordinals and the reload
    /// query prefix are fixed per instance at construction.
    /// </summary>
    public abstract class KernelBase
    {
        /// <summary>
        /// Timestamp of the last form looked up by LoadDataFromCacheEx(int); LoadFormular(int, out
        /// DateTime) hands it back to its caller.
        /// </summary>
        private DateTime lastTimestamp;
        protected DbConnection dbConn;
        /// <summary>
        /// Result code of the latest LoadPrinterParams or LoadPrinterParamsQuick call; QuickPrint
        /// reads it to tell "no quick print set up" (NO_DATA) apart from a missing printer.
        /// </summary>
        protected EC error_code;
        /// <summary>
        /// Set only in the static constructor, when a DatenFormulare license can be opened; it
        /// stays false if opening fails or throws.
        /// </summary>
        private static readonly bool faxLizenz = false;
        protected bool loginTableOK;
        /// <summary>
        /// Shared by all instances and re-read from the registry by each constructor, so the last
        /// kernel created decides whether the Trace.WriteLineIf calls produce output.
        /// </summary>
        protected static bool logKernelBase = false;
        protected static readonly double f_margin = 5.669291338582678;
        /// <summary>
        /// Static fields are initialised in textual order, and f_margin is declared above, so this
        /// yields the reciprocal of 5.669291338582678.
        /// </summary>
        protected static readonly double f_i_mrgn = 1d / f_margin;
        /// <summary>
        /// Column ordinals resolved once per instance from the table schema; in the
        /// formulartor_subrpt mode the group, timestamp and version ordinals are set to 0.
        /// </summary>
        private readonly int iBlobDaten;
        private readonly int iFilename;
        private readonly int iFormularGrpID;
        private readonly int iFormularID;
        private readonly int iMatchcode;
        private readonly int iName;
        private readonly int iTimestamp;
        private readonly int iVersion;
        /// <summary>
        /// Version read together with lastTimestamp by LoadDataFromCacheEx(int) and used in the
        /// cache file name.
        /// </summary>
        private int nVersion;
        /// <summary>
        /// -1 means not yet determined; GetSessionID replaces it on first call and returns the
        /// cached value afterwards.
        /// </summary>
        private static int sessionID = -1;
        /// <summary>
        /// Upper bound applied when a Copies document parameter sets the copy count in QuickPrint
        /// and StdPrint.
        /// </summary>
        public static short MaxCopies = 100;
        /// <summary>
        /// Per-user cache folder ending in a backslash, so file names can be appended directly.
        /// </summary>
        private static readonly string cachePath;
        public static readonly string MandCurrency = "def_MandCurrency";  // Landeswährung
        public static readonly string MandenWährungNKS = "def_MandCurrency_decimal";
        /// <summary>
        /// SQL prefix to which LoadFormularFromDB appends the numeric ID when it resyncs a table.
        /// </summary>
        private readonly string query;
        /// <summary>
        /// Marker that PrinterNameTerminal searches for in a printer name to detect a
        /// session-redirected printer; it is translated once, when the type is initialised.
        /// </summary>
        public static string term = Sprachtools.Translate(" (umgeleitet ");
        public static readonly string UserISOCode = "def_UserISOCode";

        /// <summary>
        /// Creates the cache folder if absent and probes the form license once per process, before
        /// any instance or static member is used.
        /// </summary>
        static KernelBase()
        {
            cachePath = User.AppDataPath + "\\Cache\\";
            new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, cachePath);
            if (!Directory.Exists(cachePath))
            {
                Directory.CreateDirectory(cachePath);
            }
            try
            {
                // The license handle is only used as a presence check: it is closed right away and
                // just the resulting flag is kept.
                CallaTia.Lizenz lizenz = CallaTia.Lizenzen.OpenLicense(CallaTia.Basis.LizenzTyp.DatenFormulare);
                if (lizenz != null)
                {
                    faxLizenz = true;
                    CallaTia.Lizenzen.CloseLicense(lizenz);
                }
            }
            catch (Exception exception)
            {
                // A failing license check is only traced, leaving faxLizenz false instead of
                // failing type initialisation.
                Trace.WriteLine(exception.Message, "KernelBase::cctor");
            }
        }

        /// <summary>
        /// Sets up the kernel for the formulare table; the "WHERE FALSE" query returns no rows but
        /// exposes the schema, so every ordinal can be looked up by column name without loading
        /// data.
        /// </summary>
        public KernelBase(CRViewerType ViewerType)
        {
            CRViewerType = ViewerType;
            CheckLoggingMode();
            this.dbConn = DbConnection.Current;
            this.query = "SELECT * FROM formulare WHERE FormularID=";
            // Any column name missing from the table would fail here, at construction, rather than
            // later during a load.
            ZephirDataTable zephirDataTable = new ZephirDataTable(this.dbConn, "SELECT * FROM formulare WHERE FALSE");
            this.iFormularGrpID = zephirDataTable.GetOrdinal("FormularGrpID");
            this.iFormularID = zephirDataTable.GetOrdinal("FormularID");
            this.iMatchcode = zephirDataTable.GetOrdinal("aMatchcode");
            this.iBlobDaten = zephirDataTable.GetOrdinal("blobDaten");
            this.iTimestamp = zephirDataTable.GetOrdinal("Timestamp");
            this.iFilename = zephirDataTable.GetOrdinal("aFilename");
            this.iVersion = zephirDataTable.GetOrdinal("Version");
            this.iName = zephirDataTable.GetOrdinal("aName");
        }

        /// <summary>
        /// Sets up the kernel for the formulartor_subrpt table; the BFormulartor value itself is
        /// not read, only the choice of this overload matters.
        /// </summary>
        public KernelBase(CRViewerType ViewerType, bool BFormulartor)
        {
            CRViewerType = ViewerType;
            CheckLoggingMode();
            this.dbConn = DbConnection.Current;
            query = "SELECT * FROM formulartor_subrpt WHERE SubRptID=";
            var ZDT = new ZephirDataTable(this.dbConn, "SELECT * FROM formulartor_subrpt WHERE FALSE");
            this.iName = ZDT.GetOrdinal("aName");
            this.iFilename = ZDT.GetOrdinal("aFilename");
            this.iBlobDaten = ZDT.GetOrdinal("blobDaten");
            // In this mode the "form ID" ordinal points at SubRptID, so the ID passed to
            // LoadFormularFromDB selects a subreport row.
            this.iFormularID = ZDT.GetOrdinal("SubRptID");
            // These columns are not looked up in this mode; the formulartor_subrpt branches of the
            // ZDT loaders write only the blob column and SubRptID.
            this.iFormularGrpID = 0;
            this.iTimestamp = 0;
            iVersion = 0;
        }
        /// <summary>
        /// E-Mail-Header um daten per hand zu setzen.
        /// </summary>
        public ZephirMailMessage EmailHeader { get; set; }

        /// <summary>
        /// Implemented by each viewer-specific kernel: opens a report file from disk into a holder;
        /// the array and DB loaders here write a temporary file and then rely on this method.
        /// </summary>
        public abstract ReportDocumentHolder LoadFormularFromFile(string FileName, string ParamName, int ID);

        public abstract bool PrepareReport(ReportDocumentHolder RDH, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, System.Data.DataSet dataSet, SubreportDataSource[] subReportDataSources, ArrayList DocParams, string ReportName);

        protected abstract void PrintToFile(ReportDocumentHolder RDH, string Filename);

        protected abstract void PrintToPrinter(ReportDocumentHolder RDH);

        /// <summary>
        /// Returns the text of the named control code found in the report, or an empty string;
        /// PrintIt treats a non-empty "DRUCKERCODE" result as a request for dot-matrix printing.
        /// </summary>
        protected abstract string SearchControlCode(ReportDocumentHolder RDH, string ControlCode);

        /// <summary>
        /// Applies the printer parameters held in the holder to the report engine; QuickPrint
        /// aborts with a message when this returns false.
        /// </summary>
        public abstract bool WinToCR(ReportDocumentHolder ReportDoc);

        public abstract bool WinToCR(ReportDocumentHolder ReportDoc, PRINTER_PARAMS2 PP);

        public CRViewerType CRViewerType { get; }

        public DateTime StartTick { get; set; }

        /// <summary>
        /// Characters kept for control-code parsing by derived kernels.
        /// </summary>
        protected char[] cc_skip = { '.', '?', '$', '@' };
        /// <summary>
        /// Last control code found by PrintIt; an empty string selects the normal print path.
        /// </summary>
        private string CC_String = "";

        public bool FaxLizenz
        {
            get { return faxLizenz; }
        }

        public bool PreviewMode { get; set; }

        public string Warnings
        {
            get { return warnings; }
        }

        /// <summary>
        /// Collects warning text that derived kernels append; exposed read-only through Warnings.
        /// </summary>
        protected string warnings = "";

        /// <summary>
        /// Shared by all instances, so the ODBC DSN is built at most once per process once a build
        /// succeeds.
        /// </summary>
        private static string _DSN;

        public static string DSN
        {
            get { return _DSN; }
            private set { _DSN = value; }
        }

        /// <summary>
        /// Registers a per-user ODBC data source pointing at the current database server and
        /// returns its name; after one success the cached name is returned without touching the
        /// registry.
        /// </summary>
        public string BuildDSN()
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::BuildDSN", "|\\/|");
            if (!string.IsNullOrWhiteSpace(DSN))
            {
                return DSN;
            }

            // Stays empty if the first step throws, so callers get an empty name on early failure;
            // if a later step throws, the partly built name is returned but DSN is not set, so the
            // next call tries again.
            string strDSNName = "";
            try
            {
                string type = dbConn.Interface.ToString();
                // The name prefix depends on whether a demo dongle is in use, so demo and licensed
                // installations get separate DSNs.
                string strDSN = Lizenzen.IsDemoDongle ? "ZD " : "Z ";
                string strZephirReg = @"SOFTWARE\Valnefen\ZEPHIR\" + type;
                string strHost = new Resolver(dbConn.Server).DottetAddress(0);
                // Uses the resolved address when there is one and falls back to the configured
                // server name; the DB interface type is appended so different backends get
                // different DSNs.
                strDSNName = strDSN + (strHost ?? dbConn.Server) + " " + type;
                // Keeps only the first 32 characters; for example a 40-character name loses its
                // last 8, which cuts the host and type part at the end.
                if (strDSNName.Length > 32)
                {
                    //Servernamen abschneiden
                    strDSNName = strDSNName.Remove(32, strDSNName.Length - 32);
                }
                // Read access to the application key is asserted so the lookup of the configured
                // Crystal Reports ODBC driver name works under partial trust.
                RegistryPermission regPerm = new RegistryPermission(RegistryPermissionAccess.Read, @"HKEY_CURRENT_USER\" + strZephirReg);
                regPerm.Assert();
                RegistryKey key = Registry.CurrentUser.OpenSubKey(strZephirReg);
                const string strODBCInst = @"Software\ODBC\ODBCINST.INI\";
                string odbc_system = key.GetValue("CR_Driver").ToString();
                key.Close();
                // The permission is widened to the driver entry under HKLM and the per-user DSN
                // key before it is asserted again.
                regPerm.AddPathList(RegistryPermissionAccess.Read, @"HKEY_LOCAL_MACHINE\" + strODBCInst + odbc_system);
                regPerm.AddPathList(RegistryPermissionAccess.AllAccess, @"HKEY_CURRENT_USER\Software\ODBC\ODBC.INI\" + strDSNName);
                // Code access security allows only one active Assert per stack frame, so the first
                // one must be reverted before the widened permission is asserted.
                CodeAccessPermission.RevertAssert();
                regPerm.Assert();
                // Looks up the registered ODBC driver under the driver name read from CR_Driver; a
                // missing key or value throws and ends in the catch below.
                key = Registry.LocalMachine.OpenSubKey(strODBCInst + odbc_system);
                string strODBCDriver = key.GetValue(@"Driver").ToString();
                key.Close();
                // Creates or overwrites the per-user DSN entry with server, port and driver so
                // Crystal Reports can connect by DSN name.
                key = Registry.CurrentUser.CreateSubKey(@"Software\ODBC\ODBC.INI\" + strDSNName);
                key.SetValue("Server", dbConn.Server);
                key.SetValue("Port", dbConn.Port.ToString());
                key.SetValue("Driver", strODBCDriver);
                key.SetValue("Option", "34819");
                key.SetValue("Description", "DSN für Zephir Avenue");
                key.Close();
                // Caches the name only after every registry write has succeeded.
                DSN = strDSNName;
                Trace.WriteLine("DSN = " + strDSNName, "Form");
            }
            catch (Exception exception)
            {
                string msg = exception.Message;
                Trace.WriteLine("KernelBase::BuildDSN - EXCEPTION: " + exception.Message);
            }
            return strDSNName;
        }

        /// <summary>
        /// Validates an unpacked report buffer: a non-zero decompression error, a null buffer,
        /// fewer than 4000 bytes or an unexpected four-byte header each throw an
        /// ApplicationException with a translated message, so the method returns true or throws.
        /// </summary>
        private bool CheckBuffer(ref byte[] Buffer_out, int Err)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::CheckBuffer", "|\\/|");
            if (Err == 0)
            {
                if (Buffer_out != null)
                {
                    if (Buffer_out.Length >= 4000)
                    {
                        if (Buffer_out.Length <= 3 || (Buffer_out[0] == 208 && Buffer_out[1] == 207 && Buffer_out[2] == 17 && Buffer_out[3] == 224))
                        {
                            return true;
                        }
                        else
                            throw new ApplicationException(Sprachtools.Translate("Die Reportdatei hat ein ungültiges Format."));
                    }
                    else
                        throw new ApplicationException(Sprachtools.Translate("Die Reportdatei ist zu klein (Länge={0}).", Buffer_out.Length));
                }
                else
                    throw new ApplicationException(Sprachtools.Translate("Die Reportdatei ist leer."));
            }
            else
                throw new ApplicationException(Sprachtools.Translate("Bei der Dekomprimierung der Reportdatei ist ein Fehler aufgetreten:\r\n{0} / {1}.", WindowsControlLibrary.Bzip2.BzipStreamError.GetErrorText(Err), Err.ToString()));
        }

        /// <summary>
        /// Turns kernel tracing on when the registry value !FormKernel_Debug is "1" or "true" in
        /// any letter case; a missing value defaults to "false", and any registry error turns
        /// tracing off.
        /// </summary>
        private void CheckLoggingMode()
        {
            try
            {
                // CreateSubKey opens the key or creates it, so a missing key does not fail here.
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR"))
                {
                    string c = k.GetValue("!FormKernel_Debug", "false").ToString().ToLower();
                    logKernelBase = ((c == "1" || c == "true"));
                }
            }
            catch
            {
                logKernelBase = false;
            }
        }

        /// <summary>
        /// Hook for derived kernels to release a report document after printing; QuickPrint calls
        /// it once the print has run.
        /// </summary>
        public virtual void DisposeDocument(ref ReportDocumentHolder RDH)
        {
        }

        /// <summary>
        /// Reads a whole cache file by name from the cache folder; a null name, a missing file or
        /// an open failure all yield null rather than an exception.
        /// </summary>
        public byte[] LoadDataFromCache(string Filename)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadDataFromCache", "|\\/|");
            if (Filename == null)
            {
                return null;
            }
            Stream stream;
            try
            {
                string DestFilePath = cachePath + Filename;
                if (!File.Exists(DestFilePath))
                {
                    return null;
                }
                stream = new FileStream(DestFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                Trace.WriteLine(DestFilePath, ">>>");
            }
            catch
            {
                return null;
            }
            byte[] destination = new byte[stream.Length];
            // The whole file is read in a single Read call sized to the stream length.
            stream.Read(destination, 0, (int)stream.Length);
            stream.Close();
            return destination;
        }

        /// <summary>
        /// Looks up the form's current Timestamp and Version, keeps them in lastTimestamp and
        /// nVersion, and loads the form through the cache under the name those values give; returns
        /// null when no formulare row matches.
        /// </summary>
        public byte[] LoadDataFromCacheEx(int FormID)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadDataFromCacheEx(1)", "|\\/|");
            string cmdText = string.Format("SELECT Timestamp,Version FROM formulare WHERE FormularID={0}", FormID);
            using (var dataReader = this.dbConn.getResultReaderEx(cmdText, new Parameter[0]))
            {
                if (dataReader.Read())
                {
                    this.lastTimestamp = dataReader.GetDateTime(0);
                    this.nVersion = dataReader.GetInt32(1);
                    // lastTimestamp is kept in a field because LoadFormular(int, out DateTime)
                    // reports it to its caller after this returns.
                    return LoadDataFromCacheEx(FormID, this.lastTimestamp, this.nVersion);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the form bytes from the cache file named after ID, timestamp and version,
        /// falling back to the database and refreshing the cache on a miss.
        /// </summary>
        public byte[] LoadDataFromCacheEx(int FormID, DateTime TimeStamp, int Version)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadDataFromCacheEx(2)", "|\\/|");
            string Filename;
            // Name parts are the ID as 8 hex digits, the packed timestamp as hex and the version
            // as 3 decimals; for example form 42, a timestamp packing to 0x04420000 and version 7
            // give "0000002A-04420000-007.czf".
            Filename = string.Format("{0:X8}-{1:X8}-{2:D3}.czf", FormID, DateTime2Int32(TimeStamp), Version);
            byte[] arrayBuffer = LoadDataFromCache(Filename);
            if (arrayBuffer == null)
            {
                // TimeStamp is passed by reference and replaced with the database value, so the
                // name rebuilt below matches what is stored even if the caller's timestamp was
                // stale.
                arrayBuffer = this.LoadFormularDataFromDB(FormID, ref TimeStamp);
                if (arrayBuffer != null)
                {
                    Filename = string.Format("{0:X8}-{1:X8}-{2:D3}.czf", FormID, DateTime2Int32(TimeStamp), Version);
                    // Saving also deletes any older cache files for the same form ID.
                    SaveDataToCache(Filename, arrayBuffer);
                }
            }
            return arrayBuffer;
        }

        /// <summary>
        /// Returns the blob of the formulare row with the given ID and writes that row's timestamp
        /// back through TimeStamp; returns null and leaves TimeStamp unchanged when no row exists.
        /// </summary>
        private byte[] LoadFormularDataFromDB(int FormID, ref DateTime TimeStamp)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadFormularDataFromDB", "|\\/|");
            string cmdText = "SELECT blobDaten,Timestamp FROM formulare WHERE FormularID=" + FormID.ToString();
            using (var dataReader = dbConn.getResultReaderEx(cmdText))
            {
                if (dataReader.Read())
                {
                    TimeStamp = dataReader.GetDateTime(1);
                    return dataReader.GetArray(0);
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Loads a report file through the derived kernel and packs its raw bytes, Bzip2-compressed
        /// at level 9, into the given Formular together with the bare file name and the form codes.
        /// </summary>
        public ReportDocumentHolder LoadFormularFromDatei(Formular Formular, string Filename, int FormID)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadFormularFromFile(2)", "|\\/|");
            if (Filename == null)
                return null;
            Stream stream;
            byte[] buffer;
            byte[] bufferOut;
            ReportDocumentHolder holder;
            string appType;
            try
            {
                // Loading the document first checks that the file is a report the engine can open
                // before its bytes are stored.
                holder = LoadFormularFromFile(Filename, "", FormID);
                stream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception exc)
            {
                // Either failure is rethrown with a translated message and the original exception
                // kept as inner exception.
                throw new Exception(Sprachtools.Translate("Das Formular konnte nicht geöffnet werden."), exc);
            }
            // The base ScanReport returns an empty list, so the form codes are empty unless a
            // derived kernel overrides it; keys are joined with '|', for example keys "A" and "B"
            // give "A|B".
            SortedList lResult = ScanReport(null);
            appType = "";
            foreach (DictionaryEntry lEntry in lResult)
                appType = appType + lEntry.Key.ToString() + "|";
            appType = appType.TrimEnd('|');
            buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            stream.Close();
            // Compression status is read afterwards through GetLastError; a non-zero value throws
            // before the Formular is changed.
            bufferOut = WindowsControlLibrary.Bzip2.BzipStream.Compress(buffer, 9);
            if (WindowsControlLibrary.Bzip2.BzipStream.GetLastError() != 0)
            {
                throw new Exception(Sprachtools.Translate("Das Formular konnte nicht komprimiert werden."));
            }
            ReportDocumentHolder holder2;
            // The loaded document is wrapped in a new holder of viewer type Obsolete_dotNet that
            // carries the file name and form ID.
            holder2 = new ReportDocumentHolder(CRXI_R2.CRViewerType.Obsolete_dotNet, holder, Filename, "", FormID);
            Formular.Dateiname = Path.GetFileName(Filename);
            Formular.Formcode = appType;
            Formular.Daten = bufferOut;
            return holder2;
        }

        /// <summary>
        /// Returns the holder for the first row of ZDT, optionally reloading the table first with
        /// this instance's query prefix plus the ID; an empty table yields null.
        /// </summary>
        public ReportDocumentHolder LoadFormularFromDB(ref ZephirDataTable ZDT, int ID, bool Resync)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadFormularFromDB", "|\\/|");
            if (Resync)
            {
                // Resync replaces the table content, so the row read below is the one with this ID
                // in the table chosen by the constructor.
                ZDT.Resync(this.query + ID.ToString());
            }
            if (ZDT.RowCount == 0)
            {
                return null;
            }
            ZDT.First();
            return this.LoadFormularFromArray(ZDT.GetArray(this.iBlobDaten), ID);
        }

        /// <summary>
        /// Loads a form by ID through the cache and reports the database timestamp found by the
        /// lookup; when nothing is loaded TimeStamp is DateTime.MinValue and null is returned.
        /// </summary>
        public ReportDocumentHolder LoadFormular(int FormID, out DateTime TimeStamp)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadFormular(1)", "|\\/|");
            byte[] Buffer_in = LoadDataFromCacheEx(FormID);
            if ((Buffer_in != null) && (Buffer_in.Length > 0))
            {
                // Valid only because LoadDataFromCacheEx(int) just stored the looked-up timestamp
                // in this field.
                TimeStamp = this.lastTimestamp;
                return LoadFormularFromArray(Buffer_in, FormID);
            }
            TimeStamp = DateTime.MinValue;
            return null;
        }

        /// <summary>
        /// Loads a form whose timestamp and version the caller already knows, which skips the extra
        /// lookup query; missing or empty data yields null.
        /// </summary>
        public ReportDocumentHolder LoadFormular(int FormID, DateTime TimeStamp, int Version)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadFormular(2)", "|\\/|");
            byte[] Buffer_in = LoadDataFromCacheEx(FormID, TimeStamp, Version);
            if ((Buffer_in == null) || (Buffer_in.Length == 0))
            {
                return null;
            }
            return LoadFormularFromArray(Buffer_in, FormID);
        }

        /// <summary>
        /// Gives the plain report bytes instead of a holder: decompresses when the buffer carries
        /// the Bzip2 header, checks the result with CheckBuffer, and reports any failure through
        /// SendeAusnahme and returns null.
        /// </summary>
        public byte[] LoadFormularDataFromArray(byte[] Buffer_in)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadFormularDataFromArray", "|\\/|");
            byte[] bufferOut = null;
            try
            {
                int bufferErr = -1;
                // Buffers without this three-byte header are taken as already uncompressed and
                // treated as having no error.
                if ((Buffer_in.Length > 3) && ((Buffer_in[0] == 66) && (Buffer_in[1] == 90)) && (Buffer_in[2] == 104))
                {
                    bufferOut = WindowsControlLibrary.Bzip2.BzipStream.Decompress(Buffer_in);
                    bufferErr = WindowsControlLibrary.Bzip2.BzipStream.GetLastError();
                }
                else
                {
                    bufferOut = Buffer_in;
                    bufferErr = 0;
                }
                if (!CheckBuffer(ref bufferOut, bufferErr))
                {
                    bufferOut = null;
                }
            }
            catch (Exception exc)
            {
                bufferOut = null;
                VerweisManager.SendeAusnahme(exc, null, Sprachtools.Translate("Fehler beim Laden des Formulars"));
            }
            return bufferOut;
        }

        /// <summary>
        /// Turns stored form bytes into a loaded report: unpacks and checks them like
        /// LoadFormularDataFromArray, writes them to a temporary file because the engine loads from
        /// a path, and opens that file through the derived kernel; failures are reported and give
        /// null.
        /// </summary>
        public ReportDocumentHolder LoadFormularFromArray(byte[] Buffer_in, int FormID)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadFormularFromArray", "|\\/|");
            ReportDocumentHolder holder = null;
            string tmpfile = null;
            try
            {
                int err = -1;
                byte[] bufferOut;
                if ((Buffer_in.Length > 3) && ((Buffer_in[0] == 66) && (Buffer_in[1] == 90)) && (Buffer_in[2] == 104))
                {
                    bufferOut = WindowsControlLibrary.Bzip2.BzipStream.Decompress(Buffer_in);
                    err = WindowsControlLibrary.Bzip2.BzipStream.GetLastError();
                }
                else
                {
                    bufferOut = Buffer_in;
                    err = 0;
                }
                if (CheckBuffer(ref bufferOut, err))
                {
                    // A GUID without dashes gives a unique name of the form "~" plus 32 hex digits
                    // plus ".tmp" in the user's temp folder, so parallel loads do not share a
                    // file.
                    tmpfile = System.IO.Path.GetTempPath() + "~" + Guid.NewGuid().ToString().Replace("-", "") + ".tmp"; ;
                    FileStream tmpfs = File.Create(tmpfile);
                    tmpfs.Write(bufferOut, 0, bufferOut.Length);
                    tmpfs.Close();
                    Trace.WriteLine("New Doc");
                    Trace.WriteLine("Load Doc +");
                    holder = LoadFormularFromFile(tmpfile, "", FormID);
                    Trace.WriteLine("Load Doc -");
                }
            }
            catch (Exception exc)
            {
                VerweisManager.SendeAusnahme(exc, null, Sprachtools.Translate("Fehler beim Laden des Formulars"));
            }
            finally
            {
                // The temporary file is removed once a holder was created, whether or not anything
                // after it throws.
                if ((holder != null) && (tmpfile != null) && (File.Exists(tmpfile)))
                {
                    File.Delete(tmpfile);
                }
            }
            return holder;
        }

        /// <summary>
        /// Overload without a form ID; it only traces and returns null.
        /// </summary>
        public ReportDocumentHolder LoadFormularFromFile(ref ZephirDataTable ZDT, bool BNew, string Filename)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadFormularFromFile(1)", "|\\/|");
            return null;
        }

        /// <summary>
        /// Imports a report file into a ZephirDataTable row: loads it through the derived kernel,
        /// compresses its bytes and writes them and the metadata into ZDT according to the table's
        /// name; open or compression failures show a message and return null.
        /// </summary>
        public ReportDocumentHolder LoadFormularFromFile(ref ZephirDataTable ZDT, bool BNew, string Filename, int FormID)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadFormularFromFile(2)", "|\\/|");
            if (Filename == null)
                return null;
            Stream stream;
            byte[] buffer;
            byte[] bufferOut;
            ReportDocumentHolder holder;
            try
            {
                holder = LoadFormularFromFile(Filename, "", FormID);
                stream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Formular konnte nicht geöffnet werden."), Sprachtools.Translate("Fehler beim Öffnen der Datei."), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return null;
            }
            SortedList lResult = ScanReport(null);
            string appType = "";
            foreach (DictionaryEntry lEntry in lResult)
                appType = appType + lEntry.Key.ToString() + "|";
            appType = appType.TrimEnd('|');
            buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            stream.Close();
            bufferOut = WindowsControlLibrary.Bzip2.BzipStream.Compress(buffer, 9);
            if (WindowsControlLibrary.Bzip2.BzipStream.GetLastError() != 0)
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Formular konnte nicht komprimiert werden."), Sprachtools.Translate("Fehler bei der Kompression."), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return null;
            }
            // With BNew the table is emptied first, so the AddRow below starts a fresh single
            // record instead of changing the loaded one.
            if (BNew)
            {
                ZDT.Clear();
            }
            holder = new ReportDocumentHolder(CRXI_R2.CRViewerType.Obsolete_dotNet, holder, Filename, "", FormID);
            // The table name picks the columns to fill: formulare goes on after the switch,
            // formulartor_subrpt stores only the blob, and any other table is left unchanged while
            // the holder is still returned.
            switch (ZDT.TableName.ToUpper())
            {
                case "FORMULARE":
                    break;

                case "FORMULARTOR_SUBRPT":
                    if (BNew || (ZDT.RowCount == 0))
                    {
                        ZDT.AddRow();
                        // A new subreport row gets ID 0 as a placeholder.
                        ZDT["SubRptID"] = 0;
                    }
                    ZDT[this.iBlobDaten] = bufferOut;
                    return holder;

                default:
                    return holder;
            }
            // A new formulare row gets ID 0, no group and empty name and match code; an existing
            // row keeps those values and only its file name, form codes and blob are replaced.
            if (BNew || (ZDT.RowCount == 0))
            {
                ZDT.AddRow();
                ZDT[this.iFormularID] = 0;
                ZDT[this.iFormularGrpID] = null;
                ZDT[this.iName] = "";
                ZDT[this.iMatchcode] = "";
            }
            ZDT[this.iFilename] = Path.GetFileName(Filename);
            ZDT["aFormcodes"] = appType;
            ZDT[this.iBlobDaten] = bufferOut;
            return holder;
        }

        /// <summary>
        /// Same table import as LoadFormularFromFile with a form ID, but without opening the report
        /// in the engine; holder is never assigned, so the result is null on every path and the ZDT
        /// update is the only effect.
        /// </summary>
        public ReportDocumentHolder LoadFormularFromFile2ZDT(ref ZephirDataTable ZDT, bool BNew, string Filename)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadFormularFromFile2ZDT", "|\\/|");
            if (Filename == null)
                return null;
            Stream stream;
            byte[] buffer;
            byte[] bufferOut;
            ReportDocumentHolder holder = null;
            try
            {
                stream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Formular konnte nicht geöffnet werden."), Sprachtools.Translate("Fehler beim Öffnen der Datei."), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return null;
            }
            SortedList lResult = ScanReport(null);
            string appType = "";
            foreach (DictionaryEntry lEntry in lResult)
                appType = appType + lEntry.Key.ToString() + "|";
            appType = appType.TrimEnd('|');
            buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            stream.Close();
            bufferOut = WindowsControlLibrary.Bzip2.BzipStream.Compress(buffer, 9);
            if (WindowsControlLibrary.Bzip2.BzipStream.GetLastError() != 0)
            {
                VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Das Formular konnte nicht komprimiert werden."), Sprachtools.Translate("Fehler bei der Kompression."), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return null;
            }
            if (BNew)
            {
                ZDT.Clear();
            }
            switch (ZDT.TableName.ToUpper())
            {
                case "FORMULARE":
                    break;

                case "FORMULARTOR_SUBRPT":
                    if (BNew || (ZDT.RowCount == 0))
                    {
                        ZDT.AddRow();
                        ZDT["SubRptID"] = 0;
                    }
                    ZDT[this.iBlobDaten] = bufferOut;
                    return holder;

                default:
                    return holder;
            }
            if (BNew || (ZDT.RowCount == 0))
            {
                ZDT.AddRow();
                ZDT[this.iFormularID] = 0;
                ZDT[this.iFormularGrpID] = null;
                ZDT[this.iName] = "";
                ZDT[this.iMatchcode] = "";
            }
            ZDT[this.iFilename] = Path.GetFileName(Filename);
            ZDT["aFormcodes"] = appType;
            ZDT[this.iBlobDaten] = bufferOut;
            return holder;
        }

        /// <summary>
        /// Formular aus Bytearray
        /// </summary>
        /// <param name="Formular"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReportDocumentHolder LoadFormularFromFormular(Formular Formular, int ID)
        {
            return LoadFormularFromArray(Formular.Daten, ID);
        }

        /// <summary>
        /// Convenience wrapper around the out overload that returns the standard parameters, or
        /// null when none could be loaded; BQuick is not passed on.
        /// </summary>
        public PRINTER_PARAMS2 LoadPrinterParams(ReportDocumentHolder RDH, bool BQuick)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadPrinterParams(1)", "|\\/|");
            PRINTER_PARAMS2 PP = new PRINTER_PARAMS2();
            PP.Druckername = "";
            LoadPrinterParams(RDH, out PP);
            return (PP);
        }

        /// <summary>
        /// Loads the current user's standard (non-quick) printer setup for the holder's form and
        /// parameter name from DruckerParam; returns false with PP null and error_code explaining
        /// why when no row matches or no valid printer is found.
        /// </summary>
        public bool LoadPrinterParams(ReportDocumentHolder RDH, out PRINTER_PARAMS2 PP)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadPrinterParams(2)", "|\\/|");
            int formId = RDH.FormID;
            string paramName = RDH.ParamName;
            StringBuilder sbSQL = new StringBuilder("SELECT * FROM DruckerParam WHERE ", 1024);
            // A null or empty parameter name matches rows where aParamName is NULL or empty; any
            // other name is quoted after escaping through EscapeSql.
            sbSQL.Append(
                "FormularID=" + formId + " AND bQuick=0 AND UserID=" + User.Current.UserID + " AND " +
                (string.IsNullOrEmpty(paramName)
                     ? "(aParamName IS NULL OR aParamName='')"
                     : "aParamName='" + EscapeSql(paramName) + "'"));

            sbSQL.Append(" LIMIT 1");
            // Stays UNKNOWN_ERROR when a row exists but neither the stored nor the standard
            // printer yields parameters.
            error_code = EC.UNKNOWN_ERROR;
            using (DataReaderEx rdr = this.dbConn.getResultReaderEx(sbSQL.ToString()))
            {
                if (rdr.Read())
                {
                    // The stored printer name is mapped to the current terminal session's
                    // redirected printer when one exists.
                    string printerName = PrinterNameTerminal(GetSessionID(), rdr.GetString("aDruckerName"));
                    PP = Printers2.GetPrinterParams(printerName);
                    if (PP == null)
                    {
                        // A printer name that yields no parameters falls back to the system's
                        // standard printer.
                        PP = Printers2.GetPrinterParams(Printers2.StandardPrinterName);
                    }
                    if (PP != null)
                    {
                        // Stored paper, margin, duplex, copy and layout settings are applied only
                        // when the printer settings are valid; otherwise the code is
                        // UNKNOWN_PRINTER.
                        if (PP.PrtSet.IsValid)
                        {
                            PP.Papiername = rdr.GetString("aPapierName");
                            PP.Papierquelle = rdr.GetString("aPapierQuelle");
                            PP.RandOben = rdr.GetInt32("RandOben");
                            PP.RandUnten = rdr.GetInt32("RandUnten");
                            PP.RandLinks = rdr.GetInt32("RandLinks");
                            PP.RandRechts = rdr.GetInt32("RandRechts");
                            PP.Dplx = SafeDuplexFromInt(rdr.GetInt32("eDuplex"));
                            PP.Kopien = rdr.GetInt16("Kopien");
                            PP.Sortieren = rdr.GetBoolean("bSortierung");
                            PP.Querformat = rdr.GetBoolean("bQuerformat");
                            PP.Benutzerdef = rdr.GetBoolean("bCustomFormat");
                            PP.FormID = rdr.GetInt32("FormularID");
                            PP.Parameter = rdr.GetString("aParamName");
                            PP.Schnelldruck = rdr.GetBoolean("bQuick");
                            PP.Dateidruck = false;
                            error_code = EC.OK;
                            return true;
                        }
                        else
                        {
                            error_code = EC.UNKNOWN_PRINTER;
                        }
                    }
                }
                else error_code = EC.NO_DATA;
            }
            PP = null;
            return false;
        }

        /// <summary>
        /// Overload with a quick-print flag; it loads nothing and returns false with PP null.
        /// </summary>
        public bool LoadPrinterParams(ReportDocumentHolder RDH, bool BQuick, out PRINTER_PARAMS2 PP)
        {
            PP = null;
            return false;
        }

        /// <summary>
        /// Finds the quick-print setup for the holder's form, stores it in RDH.PP and returns true;
        /// rows for the current user and rows without a user are both read, with the query ordered
        /// by UserID descending, and the first row whose printer is valid or is the e-mail
        /// pseudo-printer is used.
        /// </summary>
        public bool LoadPrinterParamsQuick(ReportDocumentHolder RDH, int SprachID = -1)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::LoadPrinterParams(3)", "|\\/|");
            int formId = RDH.FormID;
            string paramName = RDH.ParamName;
            // Buche immmer Schnelldruck wie das eingestellt worden ist! ABER - falls eine Sprache eingestellt ist nach der sprache filtern.
            var query = "SELECT * \n" +
                        "FROM DruckerParam d \n" +
                        "LEFT JOIN formulare f ON d.FormularID = f.FormularID \n" +
                        "WHERE d.bQuick=1 \n" +
                        " AND (d.FormularID & " + 0x7FFFFC00 + ")=" + (formId & 0x7FFFFC00) + " AND (d.UserID=" + User.Current.UserID + " OR d.UserID IS NULL) AND " +
                        (string.IsNullOrEmpty(RDH.ParamName)
                             ? "(d.aParamName IS NULL OR d.aParamName='')"
                             : "d.aParamName='" + EscapeSql(RDH.ParamName) + "'");
            // The query is passed with SprachID through these helpers before the ORDER BY is
            // added, so any language filter they add sits inside the WHERE part.
            var prefSprachID = Tools.PrefSprachID(SprachID, query);
            query = Tools.AbfrageZusammenbauen2(query, prefSprachID);
            query = query + "\n";
            String saSpracheLnaggUser;
            saSpracheLnaggUser = " ORDER BY d.UserID DESC";
            query = query + saSpracheLnaggUser;
            error_code = EC.UNKNOWN_ERROR;
            using (DataReaderEx rdr = this.dbConn.getResultReaderEx(query))
            {
                PRINTER_PARAMS2 PP;
                while (rdr.Read())
                {
                    PrinterSettings printerSettings = new PrinterSettings();
                    PP = new PRINTER_PARAMS2(printerSettings);
                    string printerName = PrinterNameTerminal(GetSessionID(), rdr.GetString("aDruckerName"));
                    printerSettings.PrinterName = printerName;
                    // The e-mail pseudo-printer is accepted even though PrinterSettings does not
                    // see it as an installed printer.
                    bool isMail = printerName == Sprachtools.Translate("ZEPHIR Avenue E-Mail-Versand");
                    if (printerSettings.IsValid || isMail)
                    {
                        PP.Druckername = printerSettings.PrinterName;
                        PP.Papiername = rdr.GetString("aPapierName");
                        PP.Papierquelle = rdr.GetString("aPapierQuelle");
                        PP.RandOben = rdr.GetInt32("RandOben");
                        PP.RandUnten = rdr.GetInt32("RandUnten");
                        PP.RandLinks = rdr.GetInt32("RandLinks");
                        PP.RandRechts = rdr.GetInt32("RandRechts");
                        PP.Dplx = SafeDuplexFromInt(rdr.GetInt32("eDuplex"));
                        PP.Kopien = rdr.GetInt16("Kopien");
                        PP.Sortieren = rdr.GetBoolean("bSortierung");
                        PP.Querformat = rdr.GetBoolean("bQuerformat");
                        PP.Benutzerdef = rdr.GetBoolean("bCustomFormat");
                        PP.FormID = rdr.GetInt32("FormularID");
                        PP.Parameter = rdr.GetString("aParamName");
                        PP.Schnelldruck = rdr.GetBoolean("bQuick");
                        PP.Dateidruck = false;
                        RDH.PP = PP;
                        error_code = EC.OK;
                        return true;
                    }
                    // Set after each rejected row, so when rows exist but none has a usable
                    // printer the result is UNKNOWN_PRINTER.
                    error_code = EC.UNKNOWN_PRINTER;
                }
                // NO_DATA only when the reader saw no rows at all.
                if (rdr.Rows == 0)
                {
                    error_code = EC.NO_DATA;
                }
            }
            return false;
        }

        /// <summary>
        /// Prints with the parameters already in RDH.PP, either through the dot-matrix engine when
        /// the report has a DRUCKERCODE control code or through the derived kernel's
        /// PrintToPrinter; returns false only for a null holder or after showing an error message.
        /// </summary>
        private bool PrintIt(ReportDocumentHolder RDH, bool Fax)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::PrintIt", "|\\/|");
            if (RDH == null)
                return false;
            PRINTER_PARAMS2 PP = RDH.PP;
            // Clamps the page range: a negative start becomes 0 and an end before the start is set
            // to the start, for example -1..-5 becomes 0..0.
            if (PP.SeiteAnfang < 0)
                PP.SeiteAnfang = 0;
            if (PP.SeiteEnde < PP.SeiteAnfang)
                PP.SeiteEnde = PP.SeiteAnfang;
            // Code für Nadeldrucknutzung
            CC_String = SearchControlCode(RDH, "DRUCKERCODE");
            if (CC_String != "")
            {
                string s = "";
                // An error text is chosen for the ActiveX and default viewer types, yet the report
                // check below still runs and may replace it; whatever text is left decides the
                // outcome.
                if (RDH.Typ == CRViewerType.ActiveX)
                {
                    s = Sprachtools.Translate("Das aktuell aktive ActiveX-Druckmodul unterstützt keinen Nadeldruck.\rBitte wählen sie unter 'Datei/Administration/ZEPHIR Einrichtung/Benutzeroberfläche'\rdas .NET-Druckmodul aus.");
                }
                else if (RDH.Typ == default(CRViewerType))
                {
                    s = Sprachtools.Translate("Unbekannter Dokumenttyp für Nadeldruck.");
                }
                var report = RDH.ReportDoc as ReportDocument;
                if (report != null)
                {
                    var zfe = new CRXI_PrintLib.ZFormatEngine(report);
                    if (zfe == null || zfe.Processor == null)
                    {
                        s = Sprachtools.Translate("Es wurde kein passender Steuercode {0} gefunden.\rBitte überprüfen sie die Einstellungen in der Nadeldruckerverwaltung.", ((zfe != null) && ((zfe.EngineCode != null))) ? "(" + zfe.EngineCode + ")" : "");
                    }
                    else
                    {
                        ArrayList prnList = CRXI_PrintLib.PrinterSupport.GetAvailablePrinters(zfe.Processor);
                        if (prnList.Count > 0)
                        {
                            // If the report's printer cannot serve this control code, the first
                            // printer that can is chosen instead.
                            if (!prnList.Contains(report.PrintOptions.PrinterName))
                            {
                                report.PrintOptions.NoPrinter = false;
                                report.PrintOptions.PrinterName = (string)prnList[0];
                            }
                            // The print call is routed through InvokeIfRequired so it runs on the
                            // thread VerweisManager requires.
                            VerweisManager.Instanz.InvokeIfRequired(new Action(() => zfe.PrintToPrinter(PP.Kopien, PP.Sortieren, PP.SeiteAnfang, PP.SeiteEnde)));
                        }
                        else
                        {
                            s = Sprachtools.Translate("Es wurde kein passender Nadeldrucker gefunden.\rBitte überprüfen sie die Einstellungen in der Nadeldruckerverwaltung.\r(Steuercode: {0})", zfe.Processor.Name);
                        }
                    }
                }
                if (s != "")
                {
                    VerweisManager.SendeNachricht_OBSOLETE(s, Sprachtools.Translate("Fehler beim Drucken"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            else
            {
                VerweisManager.Instanz.InvokeIfRequired(new Action(() => PrintToPrinter(RDH)));
            }
            return true;
        }

        /// <summary>
        /// Prints a form with no dialog using the saved quick-print setup: loads parameters,
        /// fetches and loads the form, lets the caller adjust the document, prepares the report,
        /// applies the printer settings and prints; every failure shows one message with a hint to
        /// the quick-print settings and returns false.
        /// </summary>
        public bool QuickPrint(IProgressDialog ProgressManager, int FormID, string FormParam, ArrayList DocParams, bool DatenbankAnmeldung, bool KomplettesDataset, ReportDocumentErzeugtHandler ReportDocumentErzeugt, System.Data.DataSet DataSet, SubreportDataSource[] SubReportDataSources, string ReportName, int SprachID = -1)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::QuickPrint", "|\\/|");
            // Without any installed printer nothing is tried and no message is shown.
            if (PrinterSettings.InstalledPrinters.Count == 0)
                return false;
            using (ProgressManager.UseIndefinit(Sprachtools.Translate("Der Druckvorgang läuft")))
            {
                try
                {
                    // PerfLogger is called with 'O' here and with 'C' in the finally block, so
                    // both are logged even when a step throws.
                    VerweisManager.Instanz.PerfLogger(this, 'O');
                    string s = "";
                    ReportDocumentHolder RDH = null;
                    // A placeholder holder carries only the form ID and parameter name into
                    // LoadPrinterParamsQuick, which stores the found settings in its PP.
                    ReportDocumentHolder RDH3 = new ReportDocumentHolder(CRViewerType, null, "", FormParam, FormID);
                    if (!LoadPrinterParamsQuick(RDH3, SprachID))
                    {
                        s = error_code == EC.NO_DATA
                                ? Sprachtools.Translate("Für dieses Formular wurde noch kein Schnelldruck eingerichtet.")
                                : Sprachtools.Translate("Der angegebene Drucker konnte nicht gefunden werden.");
                    }
                    else
                    {
                        // The form is loaded by the ID from the found setup, which can differ from
                        // the requested ID because of the masked match in LoadPrinterParamsQuick.
                        byte[] Buffer = LoadDataFromCacheEx(RDH3.PP.FormID);
                        if (Buffer == null)
                        {
                            s = Sprachtools.Translate("Das passende Formular konnte nicht gefunden werden.");
                        }
                        else
                        {
                            RDH = LoadFormularFromArray(Buffer, RDH3.PP.FormID);
                            if (RDH == null)
                            {
                                s = Sprachtools.Translate("Das passende Formular konnte nicht geladen werden.");
                            }
                            else
                            {
                                RDH.PP = RDH3.PP;
                                RDH.ParamName = RDH3.ParamName;
                                // Branch XML for the form is read straight from formulare and
                                // attached to the holder before preparation.
                                RDH.aFilialdateiXML = dbConn.getScalar("SELECT aFilialdateiXML FROM formulare WHERE formulare.FormularID=" + RDH.FormID) as string;
                                if (ReportDocumentErzeugt != null)
                                {
                                    ReportDocumentErzeugtEventArgs arg = new ReportDocumentErzeugtEventArgs { RDH = RDH };
                                    // The caller's handler sees the loaded holder before
                                    // PrepareReport runs, and PrepareReport itself gets no
                                    // handler, so it is raised once.
                                    ReportDocumentErzeugt(this, arg);
                                }
                                if (!PrepareReport(RDH, DatenbankAnmeldung, KomplettesDataset, null, DataSet, SubReportDataSources, DocParams, ReportName))
                                {
                                    s = Sprachtools.Translate("Das Formular konnte nicht vorbereitet werden.");
                                }
                                else if (!WinToCR(RDH))
                                {
                                    s = Sprachtools.Translate("Die Druckparameter konnten nicht gesetzt werden.");
                                }
                            }
                        }
                    }
                    if (s != "")
                    {
                        VerweisManager.SendeNachricht_OBSOLETE(s + "\r" + "\r" + Sprachtools.Translate("Bitte überprüfen sie ggf. die Einstellungen für den Schnelldruck{0}.", (((FormParam != null)) && (FormParam != "")) ? Sprachtools.Translate(" für den Formulartyp ") + "'" + FormParam + "'" : "") + "\r" + Sprachtools.Translate("Sie können diese unter 'Datei/Administration/Schnelldruck' ändern."), Sprachtools.Translate("Schnelldruck"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                    else
                    {
                        // ActiveX takes pages 1 to 9999 as the full range, while the other viewer
                        // types get 0..0.
                        if (CRViewerType == CRViewerType.ActiveX)
                        {
                            RDH.PP.SeiteAnfang = 1;
                            RDH.PP.SeiteEnde = 9999;
                        }
                        else
                        {
                            RDH.PP.SeiteAnfang = 0;
                            RDH.PP.SeiteEnde = 0;
                        }
                        if (DocParams != null)
                        {
                            foreach (FormularModul.FormParam p in DocParams)
                            {
                                if (p.sp == FormularModul.FormParam.SpecialParam.Copies)
                                {
                                    long val = Convert.ToInt64(p.val);
                                    // Copies from a Copies parameter are clamped: above MaxCopies
                                    // gives MaxCopies and negatives give 1, for example 250 gives
                                    // 100 and -3 gives 1; zero stays 0.
                                    RDH.PP.Kopien = (short)(val > MaxCopies ? MaxCopies : val < 0 ? 1 : Convert.ToInt16(val));
                                }
                            }
                        }
                        bool printStatus = PrintIt(RDH, false);
                        // The document is released after printing whatever the print result is.
                        DisposeDocument(ref RDH);
                        return printStatus;
                    }
                }
                finally
                {
                    VerweisManager.Instanz.PerfLogger(this, 'C');
                }
            }
        }

        /// <summary>
        /// Writes form bytes to the cache under the given name after deleting every cached file
        /// whose name starts with the same nine characters, which for names built by
        /// LoadDataFromCacheEx is the form ID and its dash; returns false on a null name or a write
        /// error.
        /// </summary>
        public bool SaveDataToCache(string Cache_file, byte[] Buffer_in)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::SaveDataToCache", "|\\/|");
            if (Cache_file != null)
            {
                // Needs a name of at least nine characters; for form 42 the pattern becomes
                // "0000002A-*.czf", removing outdated timestamp and version variants of that form.
                string str = Cache_file.Remove(9) + "*.czf";
                string[] strArray = Directory.GetFiles(cachePath, str);
                try
                {
                    for (var counter = 0; counter < strArray.Length; counter++)
                    {
                        File.Delete(strArray[counter]);
                    }
                    var destination = File.Create(cachePath + Cache_file);
                    destination.Write(Buffer_in, 0, Buffer_in.Length);
                    destination.Close();
                    Trace.WriteLine(cachePath + Cache_file, ">>>");
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the report's form codes as list keys; the base version finds none, and the
        /// loaders join whatever keys an override returns into the aFormcodes text.
        /// </summary>
        internal virtual SortedList ScanReport(ReportDocumentHolder RDH)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::ScanReport", "|\\/|");
            return new SortedList();
        }

        /// <summary>
        /// Prints interactively: uses RDH.PP or loads the standard printer setup into it, applies a
        /// Copies parameter, shows the print dialog and prints; returns false with no holder, no
        /// printer, no setup or when the dialog is cancelled.
        /// </summary>
        public bool StdPrint(IProgressDialog ProgressManager, ReportDocumentHolder RDH, int MaxPage, int CurrPage, ArrayList DocParams, bool Fax)
        {
            Trace.WriteLineIf(logKernelBase, "KernelBase::StdPrint", "|\\/|");
            if ((RDH == null) || (PrinterSettings.InstalledPrinters.Count == 0))
            {
                return false;
            }
            PRINTER_PARAMS2 PP = RDH.PP;
            if (PP == null)
            {
                Trace.WriteLine("PRINTER_PARMS2 == null, lade Standarddrucker", "Kernel::StdPrint");
                // Loaded parameters are stored on the holder, so a later call reuses them without
                // reading the database again.
                PP = LoadPrinterParams(RDH, false);
                RDH.PP = PP;
            }
            if (PP == null)
            {
                return false;
            }
            if (DocParams != null)
            {
                foreach (FormParam p in DocParams)
                {
                    if (p.sp == FormParam.SpecialParam.Copies)
                    {
                        long val = Convert.ToInt64(p.val);
                        RDH.PP.Kopien = (short)(val > MaxCopies ? MaxCopies : val < 0 ? 1 : Convert.ToInt16(val));
                    }
                }
            }
            // The dialog receives PP and the e-mail header; a false result ends printing without
            // an error message.
            if (!Daten.Basis.Formulare.VerweisManager.Instanz.ShowFormularDruckKernelBase(EmailHeader, PP, MaxPage, CurrPage, Fax))
            {
                return false;
            }
            using (ProgressManager.UseIndefinit(Fax ? Sprachtools.Translate("Der Faxvorgang läuft") : Sprachtools.Translate("Der Druckvorgang läuft")))
            {
                // RDH.PP is swapped in only for the print call and put back afterwards.
                var oldPP = RDH.PP;  //Wegen RDH -> Ex
                RDH.PP = PP;
                bool printStatus = PrintIt(RDH, Fax);
                RDH.PP = oldPP;
                return printStatus;
            }
        }

        /// <summary>
        /// Returns the kernel for the viewer type set in the registry; GetViewerType throws on an
        /// unknown setting, so null comes back only for an enum value not handled here.
        /// </summary>
        public static IKernel CreateKernel()
        {
            switch (GetViewerType())
            {
                case CRViewerType.Obsolete_dotNet:
                    {
                        IKernel k = new Kernel();
                        return k;
                    }

                case CRViewerType.ActiveX:
                    return new KernelAx();

                case CRViewerType.dotNet:
                    return new KernelNET();
            }
            return null;
        }

        /// <summary>
        /// Packs a date and time into one number with fixed bit fields: years since 2004 from bit
        /// 26, month from bit 22, day from bit 17, hour from bit 12, minute from bit 6 and second
        /// in the low bits; for example the start of 2005 (month 1, day 1, midnight) gives
        /// (1&lt;&lt;26)+(1&lt;&lt;22)+(1&lt;&lt;17) = 71434240, or 0x04420000.
        /// </summary>
        public static long DateTime2Int32(DateTime DT)
        {
            return ((DT.Year - 2004) << 26) + (DT.Month << 22) + (DT.Day << 17) + (DT.Hour << 12) + (DT.Minute << 6) + DT.Second;
        }

        /// <summary>
        /// Deletes only the listed files lying inside the user's temp folder, skipping nulls and
        /// other paths and ignoring deletion errors.
        /// </summary>
        public static void DeleteTempFiles(List<string> PictureFiles)
        {
            if (PictureFiles != null)
            {
                string tempPath = Path.GetTempPath();
                foreach (string p in PictureFiles)
                {
                    if ((p != null) && p.StartsWith(tempPath))
                    {
                        try
                        {
                            File.Delete(p);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Date of the value as converted by GetDateTime_Object, with the time set to midnight.
        /// </summary>
        public static DateTime GetDatePart(object DT)
        {
            return (GetDateTime_Object(DT)).Date;
        }

        /// <summary>
        /// Returns a DateTime as it is, converts any other value with Convert.ToDateTime, and on a
        /// conversion error traces it and returns DateTime.MinValue.
        /// </summary>
        public static DateTime GetDateTime_Object(object DT)
        {
            if (DT is DateTime)
            {
                return (DateTime)DT;
            }
            try
            {
                return Convert.ToDateTime(DT);
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex, null, null, null, null, null, false, MessageOutput.Trace);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns the terminal-server session ID of this process, or 0 outside a terminal session
        /// or when the process session cannot be read; the result is cached for the process
        /// lifetime.
        /// </summary>
        public static int GetSessionID()
        {
            if (sessionID == -1)
            {
                if (SystemInformation.TerminalServerSession)
                {
                    try
                    {
                        sessionID = Process.GetCurrentProcess().SessionId;
                    }
                    catch (Exception ex)
                    {
                        sessionID = 0;
                        Trace.WriteLine(ex.Message, "GetSessionID");
                    }
                }
                else
                {
                    sessionID = 0;
                }
            }
            return sessionID;
        }

        /// <summary>
        /// Keeps only the time of day on the earliest DateTime date, so values from different days
        /// compare by time alone.
        /// </summary>
        public static DateTime GetTimePart(object DT)
        {
            return new DateTime(GetDateTime_Object(DT).TimeOfDay.Ticks);
        }

        /// <summary>
        /// Reads the viewer choice from the registry, defaulting to "N": "A" means ActiveX but
        /// falls back to "N" when the ActiveX viewer check fails, "N" means .NET and "$" the
        /// obsolete .NET kernel; any other value, after upper-casing, throws.
        /// </summary>
        public static CRViewerType GetViewerType()
        { 
            string str;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR"))
            {
                str = key.GetValue("!CrystalViewer (A,N,S)", "N").ToString().ToUpper();

                if ((str == "A") && !WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.CheckAxCrystal()) {
                    str = "N"; 
                }
                switch (str) {
                    case "A":
                        return CRViewerType.ActiveX;
                    case "N":
                        return CRViewerType.dotNet;
                    case "$":
                        return CRViewerType.Obsolete_dotNet;
                }
                throw new Exception(Sprachtools.Translate("Falscher Registry-Eintrag:") + " '" + str + "'");
            }
        }
 
        /// <summary>
        /// Maps a stored printer name to this session: a redirect suffix is cut off, and in
        /// sessions other than 0 the same printer with this session's suffix is used when it
        /// exists; for example "Laser (umgeleitet 2)" in session 5 becomes "Laser (umgeleitet 5)"
        /// if that printer is valid, otherwise "Laser", using the untranslated marker.
        /// </summary>
        public static string PrinterNameTerminal(int SessionID, string PrinterName)
        {
            string printerName = PrinterName.Trim();
            PrinterSettings ps = new PrinterSettings();
            int pos = printerName.IndexOf(term);
            if (pos > -1)
            {
                // ...  (umgeleitet  für Session 3) ...
                printerName = printerName.Substring(0, pos).Trim();
                if (SessionID != 0)
                {
                    // Drucker für die aktuelle Session umbenennen
                    string printerName_SessionX = printerName + term + SessionID + ")";
                    ps.PrinterName = printerName_SessionX;
                    if (ps.IsValid)
                    {
                        printerName = printerName_SessionX;
                    }
                }
            }
            return printerName;
        }

        /// <summary>
        /// Converts a stored duplex number to the Duplex enum, where 0 is not a defined member and
        /// is mapped to Duplex.Default; any other number is cast as it is, for example 2 gives
        /// Duplex.Vertical.
        /// </summary>
        public static Duplex SafeDuplexFromInt(int DuplexID)
        {
            try
            {
                return DuplexID == 0 ? Duplex.Default : (Duplex)DuplexID;
            }
            catch
            {
                return Duplex.Simplex;
            }
        }

        /// <summary>
        /// Escapes a value for a single-quoted SQL literal by doubling backslashes and single
        /// quotes; for example a'b\c becomes a''b\\c, and null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
