using System.Diagnostics;
using System.Text;

namespace WindowsControlLibrary.Misc
{
    /// <summary>
    /// Hilfen rund um den laufenden Code (Aufrufstapel).
    /// </summary>
    public static class CodeHelper
    {
        /// <summary>
        /// Der Aufrufstapel des Aufrufers als Text, eine Zeile je Ebene (ohne diese Methode).
        /// </summary>
        /// <param name="Ebenen">Die Anzahl der Ebenen im Text.</param>
        /// <param name="MitDateiInfo">Mit Datei und Zeilennummer, soweit die Debug-Informationen sie liefern.</param>
        public static string GetStack(out int Ebenen, bool MitDateiInfo)
        {
            StackTrace st = new StackTrace(1, MitDateiInfo);
            StringBuilder sb = new StringBuilder();
            Ebenen = 0;

            foreach (StackFrame frame in st.GetFrames() ?? new StackFrame[0])
            {
                var methode = frame.GetMethod();
                if (methode == null)
                    continue;

                sb.Append("   bei ");
                sb.Append(methode.DeclaringType != null ? methode.DeclaringType.FullName + "." : string.Empty);
                sb.Append(methode.Name);

                if (MitDateiInfo && frame.GetFileName() != null)
                    sb.Append($" in {frame.GetFileName()}:Zeile {frame.GetFileLineNumber()}");

                sb.AppendLine();
                Ebenen++;
            }
            return sb.ToString();
        }
    }
}
