/*
 * Holds a process-wide on/off flag for timers that starts enabled. TimerIsEnabled reads it, and
 * DisableTimer and EnableTimer set it and log each change.
 */
using System;

namespace WindowsControlLibrary.Misc
{
    public class TimerThreadManager
    {
        /// <summary>
        /// Volatile, so a write from one thread is seen by readers on other threads without
        /// locking.
        /// </summary>
        private static volatile Boolean enableTimers = true;

        public static Boolean TimerIsEnabled
        {
            get
            {
                return enableTimers;
            }
        }

        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private TimerThreadManager()
        {
            // Private constructor, vorgesehener Interner Konstruktor
        }

        #region Static Geschichten...

        public static void DisableTimer()
        {
            enableTimers = false;
            Logger.Log("Timer deaktiviert");
        }

        public static void EnableTimer()
        {
            enableTimers = true;
            Logger.Log("Timer aktiviert");
        }

        #endregion
    }
}
