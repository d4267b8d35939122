/*
 * Writes service messages to the Windows Event Log, creating the event source on demand and
 * logging failures to Trace with the tag as category. While userInteractive is true, which is its
 * initial value, every public method returns at once without touching the Event Log.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Valnefen.Support
{
    /// <summary>
    /// Service Logging -> Windows Event Log (EventLog)
    /// </summary>
    public class SystemEventLog
    {
        /// <summary>
        /// Replaced by the constructor's tag argument, which defaults to "".
        /// </summary>
        private readonly string tag = "RalvenorSrvc";
        private readonly string systemChannel;
        private readonly string systemProvider;

        private bool userInteractive = true;
        /// <summary>
        /// Static, so all instances share one handle, opened on the first write.
        /// </summary>
        private static EventLog? eventLog;

        public SystemEventLog(string system_Provider = "ZEPHIR Ralvenor Terminal Service",
            string system_Channel = "ZEPHIR Ralvenor Terminal Service",
            string tag = "")
        {
            systemChannel = system_Channel;
            systemProvider = system_Provider;
            
            this.tag = tag;
        }
        
        /// <summary>
        /// Create Event Log
        /// </summary>
        /// <returns>Creation successful</returns>
        public bool CreateLog()
        {
            if (userInteractive) return true;

            try
            {
                // Failures, such as missing rights to create a source, go to Trace; the method
                // still returns true.
                if (!EventLog.SourceExists(systemProvider)) EventLog.CreateEventSource(systemProvider, systemChannel);
            }
            catch (Exception Exc)
            {
                Trace.WriteLine($"Exc: {Exc.Message}", tag);
            }
            return true;
        }

        public int LogExists()
        {
            // -2==Interaktiv; -1==Exc; 0==No; 1=Yes
            if (userInteractive) return -2;

            try
            {
                return EventLog.SourceExists(systemProvider) ? 1 : 0;
            }
            catch (Exception Exc)
            {
                Trace.WriteLine($"Exc: {Exc.Message}", tag);
            }
            return -1;
        }
        public bool WriteLog(string message)
        {
            if (userInteractive) return true;

            try
            {
                if (!EventLog.Exists(systemChannel))
                {
                    CreateLog();
                    // Waits a second after creating the source before the first write.
                    Thread.Sleep(1000);
                    try
                    {
                        // Source is set to the channel name, not the provider; with the defaults
                        // both are equal.
                        eventLog = new EventLog { Source = systemChannel };
                        eventLog.WriteEntry("NEW!");
                    }
                    catch
                    {
                        // Cleared so the check below reopens the log.
                        eventLog = null;
                        Thread.Sleep(1000);
                    }
                }

                if (eventLog == null)
                {
                    eventLog = new EventLog { Source = systemChannel };
                    eventLog.WriteEntry("OPEN!");
                }

                eventLog.WriteEntry(message);

                return true;
            }
            catch (Exception Exc)
            {
                Trace.WriteLine($"Exc: {Exc.Message}", tag);
                // False only when opening or writing the log failed.
                return false;
            }
        }
    }
}
