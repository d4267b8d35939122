/*
 * Starts up and shuts down one application package and reports exceptions for it. Try can refuse
 * to start when another instance has reset a named event, and it prepares the calling thread and
 * Windows Forms rendering. It then creates the VerweisManager instance, optionally suppresses
 * standby, and compares the running framework version with the one the assembly targets before
 * handing over to PostMainRelease. Catch traces an exception and shows it through VerweisManager.
 * Finally undoes the standby suppression and signals the event again, so it pairs with a Try that
 * set these up.
 */
using Daten;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Tools;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.RegistryHelper;

namespace Forms._Main
{
    public partial class MainHelper
    {
        /// <summary>
        /// Turns on detailed tracing in Catch; Try sets it.
        /// </summary>
        private bool logging1;
        private readonly bool withPowerMonitor;
        private readonly bool checkSingleInstanz;
        private readonly bool initGui;

        /// <summary>
        /// Static so that Finally can signal the handle created by Try.
        /// </summary>
        private static EventWaitHandle runningEventWaitHandle;
        private static readonly Regex rxGacSystemNumerics;
        private static readonly Regex rxGacMicrosoftCSharp;
        private static readonly Regex rxSysNativeWinMetadata;

        static MainHelper()
        {
            // Backslashes are doubled so the system folder matches literally inside the patterns;
            // with SystemRoot C:\Windows the first pattern matches
            // C:\Windows\Microsoft.NET\assembly\GAC_MSIL\System.Numerics\v4 and anything after it.
            // If SystemRoot is unset, Replace on null throws and the type cannot be initialized.
            string systemRoot = Environment.GetEnvironmentVariable("SystemRoot").Replace("\\", "\\\\");
            string gacPath = systemRoot + "\\\\Microsoft.NET\\\\assembly\\\\GAC_(32|64|MSIL)\\\\";
            rxGacSystemNumerics = new Regex(gacPath + "System.Numerics\\\\v4.*", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            rxGacMicrosoftCSharp = new Regex(gacPath + "Microsoft.CSharp\\\\v4.*", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            rxSysNativeWinMetadata = new Regex(systemRoot + "\\\\SysNative\\\\WinMetadata\\\\.*\\.winmd", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        /// <summary>
        /// The flags are fixed at construction and select the optional steps of Try and Finally.
        /// </summary>
        public MainHelper(bool WithPowerMonitor = false, bool CheckSingleInstanz = false, bool InitGui = true) : base()
        {
            withPowerMonitor = WithPowerMonitor;
            checkSingleInstanz = CheckSingleInstanz;
            initGui = InitGui;
        }
        public bool Try(ZephirPaket CurrentZephirAnwendung)
        {
            Trace.WriteLine("START - " + CurrentZephirAnwendung.Bezeichnung);

            if (checkSingleInstanz)
            {
                // The event starts signaled only when this call creates it; if another process
                // already made it under the same key, its current state is kept.
                runningEventWaitHandle = new EventWaitHandle(true, EventResetMode.ManualReset, CurrentZephirAnwendung.UniqueKey);
                bool resetStatus = false;
                // The first instance finds the event signaled, so WaitOne succeeds and Reset
                // returns true, leaving it unsignaled as a running marker. A second instance finds
                // it unsignaled, WaitOne times out after 100 ms, resetStatus stays false and Try
                // returns false after the message.
                if (runningEventWaitHandle.WaitOne(100))
                {
                    resetStatus = runningEventWaitHandle.Reset();
                }
                if (resetStatus == false)
                {
                    VerweisManager.SendeNachricht("Das Programm läuft bereits auf Ihrem Rechner.", CurrentZephirAnwendung.Bezeichnung, MessageType.Error);
                    return false;
                }
            }

            try
            {
                // CreateSubKey opens or creates the key; any registry error leaves logging1
                // unchanged.
                using (Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Valnefen\\ZEPHIR"))
                {
                    string x = Key.GetValue("ASY$_Debug", "false").ToString().ToLower();
                    this.logging1 = x == "true" || x == "1";
                }
            }
            catch
            {
            }

            // Set after the registry read, so detailed logging in Catch is on whatever the stored
            // value says.
            this.logging1 = true;

            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA) Thread.CurrentThread.SetApartmentState(ApartmentState.STA);
            // A thread's Name can be set only once, so a second assignment on this thread throws.
            Thread.CurrentThread.Name = "MainWindow";

            if (this.initGui)
            {
                // Visual styles are enabled only when the user has them on, the OS supports them
                // and the application state allows some styling.
                if (System.Windows.Forms.VisualStyles.VisualStyleInformation.IsEnabledByUser && System.Windows.Forms.VisualStyles.VisualStyleInformation.IsSupportedByOS && System.Windows.Forms.Application.VisualStyleState != System.Windows.Forms.VisualStyles.VisualStyleState.NoneEnabled)
                {
                    System.Windows.Forms.Application.EnableVisualStyles();
                }
                // This default has to be set before the first window is created, which is why it
                // runs during startup.
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(true);
            }

            VerweisManager.Instanz = new VerweisManager(CurrentZephirAnwendung);

            if (this.withPowerMonitor)
            {
                System.PowerManagement.PowerMonitor PowerMonitor = new System.PowerManagement.PowerMonitor();
                // Standby stays suppressed until Finally calls EnableStandby.
                System.PowerManagement.PM_Support.SuppressStandby();
            }

            var rxVersion = new Regex(@"\d+(\.\d+)*");
            // Holds the first dotted number from the description of the framework the process runs
            // on.
            var requiredNetVersion = rxVersion.Match(RuntimeInformation.FrameworkDescription).Value;
            // The first named argument of TargetFrameworkAttribute is its display name, from which
            // the targeted version number is taken; without the attribute or named arguments this
            // line throws.
            var actualNetVersion = Assembly.GetExecutingAssembly()
                             .CustomAttributes.FirstOrDefault(a => a.AttributeType == typeof(System.Runtime.Versioning.TargetFrameworkAttribute))
                             .NamedArguments[0].TypedValue.Value.ToString();

            var verRequired = rxVersion.Match(requiredNetVersion).Value;
            var verActual = rxVersion.Match(actualNetVersion).Value;

            // Version needs at least major and minor parts, so a match holding a single number
            // throws here.
            var v1 = new Version(verRequired);
            var v2 = new Version(verActual);

            // The prompt appears only when the running framework is older than the targeted one;
            // answering Yes opens the download page and ends the process with exit code 0.
            if (v1 < v2 && VerweisManager.SendeNachricht(Sprachtools.Translate("Auf Ihrem PC ist momentan {0} installiert. Um Zephir starten zu können, benötigen Sie mindestens {1}. Bitte konsultieren Sie Ihren fachlichen Betreuer für eine sichere Installation. Möchten Sie diese Version jetzt herunterladen?", RuntimeInformation.FrameworkDescription, actualNetVersion), Sprachtools.Translate("Versionsfehler"), MessageType.Warning, Daten.MessageOptions.YesNo) == Daten.MessageOption.Ja)
            {
                Process.Start("https://dotnet.microsoft.com/download/dotnet-framework");
                Environment.Exit(0);
            }
            // Otherwise the result of PostMainRelease is what Try returns.
            return PostMainRelease();
        }
        public void Catch(Exception Ex)
        {
            try
            {
                if (this.logging1)
                {
                    System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();

                    // count rises after each written frame and the loop stops once it exceeds 20,
                    // so at most 21 frames of the current call stack, not the exception's, are
                    // traced.
                    int count = 0;
                    foreach (System.Diagnostics.StackFrame sf in st.GetFrames())
                    {
                        Trace.WriteLineIf(logging1, sf.GetMethod().Name + " / " + sf.GetFileName(), "ASY$");
                        count++;
                        if (count > 20) break;
                    }
                    try
                    {
                        // FusionLog is looked up by name so any exception type exposing it, such
                        // as assembly load failures, adds its binding log; a null value throws and
                        // is swallowed.
                        PropertyInfo fusionLogProperty = Ex.GetType().GetProperty("FusionLog");
                        if (fusionLogProperty != null)
                        {
                            string fusionLog = fusionLogProperty.GetValue(Ex, null).ToString();
                            Trace.WriteLineIf(logging1, fusionLog, "ASY$ EX FusionLog");
                        }
                    }
                    catch
                    {
                    }
                }

                string message = Ex.Message;

                Trace.WriteLineIf(logging1, Ex.GetType().ToString(), "ASY$ EX0");
                Trace.WriteLineIf(logging1, message, "ASY$ EX1");

                // Up to three nested inner exception messages are appended, each under its own
                // numbered heading; deeper ones are left out.
                Exception ex2 = Ex.InnerException;

                if (ex2 != null)
                {
                    message += "\r\n\r\nInnerException1:\r\n" + ex2.Message;
                    Trace.WriteLineIf(logging1, ex2.Message, "ASY$ EX2-1");
                    ex2 = ex2.InnerException;
                    if (ex2 != null)
                    {
                        message += "\r\n\r\nInnerException2:\r\n" + ex2.Message;
                        Trace.WriteLineIf(logging1, ex2.Message, "ASY$ EX2-2");
                        ex2 = ex2.InnerException;
                        if (ex2 != null)
                        {
                            message += "\r\n\r\nInnerException3:\r\n" + ex2.Message;
                            Trace.WriteLineIf(logging1, ex2.Message, "ASY$ EX2-3");
                        }
                    }
                }

                // A connection failure, recognized by its source and two markers in the inner
                // message, gets a fixed multilingual text instead of the exception chain; every
                // other exception is sent with the collected message as a report.
                if ((Ex.Source == "Daten" || Ex.Source == "mscorlib") && Ex.InnerException != null && Ex.InnerException.Message.Contains("MySQL_Connection::Open") && Ex.InnerException.Message.Contains("ENr:2003"))
                {
                    VerweisManager.SendeAusnahme(Ex, "Es konnte keine Verbindung zur Datenbank hergestellt werden.\rIl ne pouvait pas se connecter à la base de données.\rNo se pudo conectar a la base de datos.\rCould not connect to the database.\r\r(Code/código: ZPAV-20170531-01)", "Fehler/erreur/error");
                }
                else
                {
                    VerweisManager.SendeAusnahme(Ex, message, "Fehler/erreur/error", output: Daten.MessageOutput.Report);
                }
            }
            catch (Exception ex3)
            {
                // If reporting fails, a plain message with both exception texts is shown instead.
                VerweisManager.SendeNachricht("Es ist ein Fehler aufgetreten.\n\n" + ex3.Message + "\n\n" + Ex.Message);
            }
        }
        private bool logging2 = true;

        public void Finally()
        {
            if (this.withPowerMonitor)
            {
                System.PowerManagement.PM_Support.EnableStandby();
            }

            // Signaling the event again lets the next start pass the single-instance check; the
            // handle is null when no check was made.
            runningEventWaitHandle?.Set();
        }
        /// <summary>
        /// Writes the trace line on its first call, then clears logging2; with true it keeps
        /// calling itself with the same argument and does not return, and later calls write
        /// nothing.
        /// </summary>
        [DebuggerStepThrough]
        private void _(bool __)
        {
            Trace.WriteLineIf(logging2, "StackOverflow...");
            logging2 = false;
            if (__) _(__);
        }
        /// <summary>
        /// Reports success unconditionally.
        /// </summary>
        private bool PostMainDebug()
        {
            return true;

        }
    }
}
