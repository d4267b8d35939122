using System;
using System.Diagnostics;

namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Einfache Protokollausgabe für Hilfsklassen ohne Datenbankzugriff; schreibt auf die Trace-Ausgabe.
    /// </summary>
    public static class Logger
    {
        public static void Log(string Meldung)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + Meldung);
        }

        /// <param name="MitStack">true: die ganze Ausnahme samt Stack, sonst nur die Meldung</param>
        public static void Log(Exception ex, bool MitStack)
        {
            Log(MitStack ? ex.ToString() : ex.Message);
        }
    }
}
