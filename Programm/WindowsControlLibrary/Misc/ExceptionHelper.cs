using System;
using System.Text;

namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Hilfen für Ausnahmen (Text für Log und Bug-Report).
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// Typ, Meldung und Aufrufstapel der Ausnahme und aller inneren Ausnahmen.
        /// </summary>
        public static string GetExceptionInfo(Exception Ex)
        {
            if (Ex == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            int ebene = 0;

            for (Exception e = Ex; e != null; e = e.InnerException, ebene++)
            {
                if (ebene > 0)
                    sb.AppendLine($"--- innere Ausnahme ({ebene}) ---");

                sb.AppendLine($"{e.GetType().FullName}: {e.Message}");
                sb.AppendLine($"HResult: 0x{e.HResult:X8}" + (e.Source != null ? $", Quelle: {e.Source}" : null));

                if (e.StackTrace != null)
                    sb.AppendLine(e.StackTrace);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Der HRESULT-Code der Ausnahme (z. B. -2146233079 für eine InvalidOperationException).
        /// </summary>
        public static int GetHResult(Exception Ex) => Ex.HResult;
    }
}
