using System.Diagnostics;

namespace DatabaseLibrary.Misc
{
    /// <summary>
    /// Protokollzeilen des Programms auf der Trace-Ausgabe.
    /// </summary>
    public static class Log
    {
        public static void Logger(string Text, bool Zeilenumbruch)
        {
            if (Zeilenumbruch)
                Trace.WriteLine(Text);
            else
                Trace.Write(Text);
        }
    }
}
