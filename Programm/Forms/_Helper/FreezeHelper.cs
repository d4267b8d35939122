/*
 * Logs SystemEvents handlers that are bound to a Windows Forms synchronization context of a thread
 * other than the main one, which the log text names as a possible freeze cause. Enable creates the
 * single static instance with a timestamped log file in the startup folder. It also starts a
 * thread that loops over GetPossiblyBlockingEventHandlers and appends one entry per hit; Disable
 * or Dispose aborts that thread. The scan reads private SystemEvents fields through reflection,
 * and for each hit GetStackTrace briefly suspends the handler's thread to capture its stack.
 * CheckAutoStart enables logging once when a per-user registry flag asks for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DatabaseLibrary;
using Microsoft.Win32;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.RegistryHelper;

namespace Forms._Helper
{
    public class FreezeHelper : IDisposable
    {
        /// <summary>
        /// Null while logging is off; LogEnabled and LogFilePath read it.
        /// </summary>
        private static FreezeHelper instanz = null;

        private readonly string logFilePath;
        private Thread logThread;

        private BindingFlags _flagsStatic = BindingFlags.NonPublic | BindingFlags.Static;
        private BindingFlags _flagsInstance = BindingFlags.NonPublic | BindingFlags.Instance;


        public FreezeHelper(string LogFilePath)
        {
            this.logFilePath = LogFilePath;

            try
            {
                // Creates or empties the log file and closes the handle at once, so later appends
                // start from an empty file; a failure is only traced.
                File.Create(this.logFilePath).Dispose();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("FreezeHelper - " + ex?.ToString());
            }
        }

        public static bool LogEnabled { get { return instanz != null; } }

        public static string LogFilePath { get { return instanz?.logFilePath; } }

        private void CheckSystemEventsHandlersForFreeze()
        {
            // Runs until Dispose aborts the thread; each pass rescans every handler, so a handler
            // that stays registered is logged again on every pass.
            while (true)
            {
                try
                {
                    // ToList finishes the whole scan, stack captures included, before any line is
                    // written to the file.
                    foreach (EventHandlerInfo syncContextDelegate in GetPossiblyBlockingEventHandlers().ToList())
                    {
                        string str = string.Format("SystemEvents handler '{0}.{1}' could freeze app due to wrong thread.",
                                       syncContextDelegate.EventHandlerDelegate.Method.DeclaringType,
                                       syncContextDelegate.EventHandlerDelegate.Method.Name)
                                   + string.Format(" ThreadId: {0},", syncContextDelegate.Thread.ManagedThreadId)
                                   + string.Format(" IsThreadPoolThread:{0},", syncContextDelegate.Thread.IsThreadPoolThread)
                                   + string.Format(" IsAlive:{0},", syncContextDelegate.Thread.IsAlive)
                                   + " ThreadName:" + syncContextDelegate.Thread.Name
                                   + Environment.NewLine + syncContextDelegate.StackTrace
                                   + Environment.NewLine;

                        File.AppendAllText(this.logFilePath,
                            DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + ": " + str + Environment.NewLine);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("FreezeHelper - " + ex?.ToString());
                }
            }
        }

        private IEnumerable<EventHandlerInfo> GetPossiblyBlockingEventHandlers()
        {
            // _handlers holds a collection of handler entries for each system event; if the field
            // or its Values is null, nothing is yielded.
            object systemEventsHandlers = typeof(SystemEvents).GetField("_handlers", this._flagsStatic).GetValue(null);
            if (!(systemEventsHandlers?.GetType().GetProperty("Values").GetValue(systemEventsHandlers) is IEnumerable enumerable))
                yield break;

            // The entries are flattened and copied first, so handlers added or removed during the
            // scan do not change what is being walked.
            foreach (object item in enumerable.Cast<IEnumerable>().SelectMany(x => x.OfType<object>()).ToList())
            {
                object field1 = item.GetType().GetField("_syncContext", this._flagsInstance).GetValue(item);
                if (field1 is WindowsFormsSynchronizationContext)
                {
                    var destinationThreadRef = (WeakReference)field1.GetType().GetField("destinationThreadRef", this._flagsInstance).GetValue(field1);
                    // IsAlive here tells whether the weak reference still holds its Thread object,
                    // not whether that thread runs; thread liveness is checked separately before
                    // the stack is taken.
                    if (destinationThreadRef.IsAlive)
                    {
                        var thread = (Thread)destinationThreadRef.Target;
                        // Handlers whose context targets the main thread or the scanning thread
                        // itself are not reported.
                        if (thread.ManagedThreadId != 1 /*Main Thread*/ && thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
                        {
                            var @delegate = (Delegate)item.GetType().GetField("_delegate", this._flagsInstance).GetValue(item);
                            var stackTraceStr = string.Empty;
                            try
                            {
                                if (thread.IsAlive)
                                    stackTraceStr = GetStackTrace(thread)?.ToString().Trim();
                            }
                            catch { }
                            // If the thread had exited or the capture failed, the entry carries an
                            // empty StackTrace.
                            yield return new EventHandlerInfo() { Thread = thread, EventHandlerDelegate = @delegate, StackTrace = stackTraceStr };
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // Abort ends the endless scan loop; the log file stays on disk.
            this.logThread?.Abort();
        }

        /// <summary>
        /// In some cases this function can get stuck. 
        /// Starting an helper thread does not solve the problem but can/should be helpful in analyzing such a situation.
        /// It is better to use Thread.Suspend().
        /// </summary>
        /// <param name="targetThread">The target thread.</param>
        /// <returns></returns>
        private static System.Diagnostics.StackTrace GetStackTrace(Thread targetThread)
        {
            using (var fallbackThreadReady = new ManualResetEvent(false))
            using (var exitedSafely = new ManualResetEvent(false))
            {
                // While the capture runs, this helper resumes the target every 200 ms, so a target
                // left suspended by a stuck capture is released and can carry on.
                var fallbackThread = new Thread(() =>
                {
                    fallbackThreadReady.Set();
                    while (!exitedSafely.WaitOne(200))
                    {
                        try
                        {
                            targetThread.Resume();
                        }
                        catch (Exception)
                        {
                            // Whatever happens, do never stop to resume the target-thread regularly until the main-thread has exited safely.
                        }
                    }
                });

                fallbackThread.Name = "GetStackFallbackThread";
                try
                {
                    fallbackThread.Start();
                    // Waiting for the ready signal ensures the resume loop is running before the
                    // target is suspended.
                    fallbackThreadReady.WaitOne();
                    targetThread.Suspend();
                    System.Diagnostics.StackTrace stTrace = null;
                    try
                    {
                        // The StackTrace constructor for another thread needs that thread
                        // suspended, hence the Suspend just before; true requests file and line
                        // data.
                        stTrace = new System.Diagnostics.StackTrace(targetThread, true);
                    }
                    catch (System.Threading.ThreadStateException)
                    {
                        //thread has already exited or hasn't started yet
                    }
                    try
                    {
                        targetThread.Resume();
                    }
                    catch (System.Threading.ThreadStateException)
                    {
                        // whatever happens, after calling GetStackTrace the thread must be in the same state as it was before the function call. 
                    }

                    return stTrace;
                }
                finally
                {
                    // Resumes the target in case the normal path was interrupted, then stops the
                    // fallback loop and waits for it before the events are disposed by the using blocks.
                    try
                    {
                        targetThread.Resume();
                    }
                    catch (Exception)
                    {
                        // The target was not suspended; nothing to resume.
                    }
                    exitedSafely.Set();
                    fallbackThread.Join();
                }
            }
        }

        public static void Enable()
        {
            if (instanz == null)
            {
                // Only the first call creates the instance and its thread; later calls do nothing
                // until Disable clears it, and each new instance gets its own timestamped file.
                instanz = new FreezeHelper(Application.StartupPath + "\\FreezeLog_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".txt");
                instanz.logThread = new Thread(instanz.CheckSystemEventsHandlersForFreeze);
                instanz.logThread.Start();
            }
        }

        public static void Disable()
        {
            if (instanz != null)
            {
                instanz.Dispose();
                instanz = null;
            }
        }

        public static void CheckAutoStart()
        {
            // GetValueOrSet returns false and stores it when the flag is absent; a true flag is
            // reset to false before enabling, so logging starts on one program start only.
            if (GlobalRegistryHelper.GetValueOrSet<bool>("FreezeAnalyseProtokollAutostart", User.Current.ID, GlobalGroup.Zephir_Basis, false))
            {
                GlobalRegistryHelper.SetValue<bool>("FreezeAnalyseProtokollAutostart", User.Current.ID, GlobalGroup.Zephir_Basis, false);
                Enable();
            }
        }

        /// <summary>
        /// One record per reported handler: its delegate, the thread its context targets and that
        /// thread's stack text, which may be empty.
        /// </summary>
        private class EventHandlerInfo
        {
            public Delegate EventHandlerDelegate { get; set; }
            public Thread Thread { get; set; }
            public string StackTrace { get; set; }
        }
    }
}
