using System.Text;

namespace FormularModul
{
    /// <summary>Kleine Helfer für Formularfelder.</summary>
    public static class Misc
    {
        /// <summary>
        /// Text für ein RTF-Feld: \ { } werden maskiert, Zeichen über 127 (auch die Zeichen der Barcode-Schrift)
        /// als \'hh (bis 255) bzw. \uN? geschrieben. null ergibt "".
        /// </summary>
        public static string Encode4RTF(string Text)
        {
            if (string.IsNullOrEmpty(Text)) return "";
            var sb = new StringBuilder(Text.Length);
            foreach (char c in Text)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c < 128) sb.Append(c);
                else if (c < 256) sb.Append("\\'").Append(((int)c).ToString("x2"));
                else sb.Append("\\u").Append((short)c).Append('?');
            }
            return sb.ToString();
        }
    }
}
