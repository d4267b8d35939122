using System.Text;

namespace FormularModul
{
    /// <summary>
    /// Text für die Barcode-Schrift "Code 128" (Etiketten: Spalten *_C128). Die Schrift bildet den Codewert v auf das
    /// Zeichen v + 32 (v &lt; 95) bzw. v + 105 ab; Start B = 209, Start C = 210, Stopp = 211.
    /// </summary>
    public static class Code128
    {
        private const int CodeC = 99, CodeB = 100, StartB = 104, StartC = 105, Stopp = 106;

        /// <summary>
        /// Start-, Daten-, Prüf- und Stoppzeichen. Ziffernfolgen (4 am Anfang oder Ende, sonst 6) gehen paarweise in
        /// Zeichensatz C, alles andere in Zeichensatz B. Leerer Text oder Zeichen außerhalb ASCII 32..126 (Umlaute)
        /// ergeben "", da die Schrift sie nicht darstellen kann.
        /// </summary>
        public static string Encode(string Text)
        {
            if (string.IsNullOrEmpty(Text)) return "";
            foreach (char c in Text)
                if (c < 32 || c > 126) return "";

            var Werte = new System.Collections.Generic.List<int>();
            bool SatzC = false;
            int i = 0;
            while (i < Text.Length)
            {
                int Ziffern = ZiffernAb(Text, i);
                bool AmRand = i == 0 || i + Ziffern == Text.Length;
                if (!SatzC && Ziffern >= (AmRand ? 4 : 6))
                {
                    Werte.Add(i == 0 ? StartC : CodeC);
                    SatzC = true;
                }
                else if (i == 0)
                    Werte.Add(StartB);

                if (SatzC && Ziffern >= 2)
                {
                    Werte.Add((Text[i] - '0') * 10 + (Text[i + 1] - '0'));
                    i += 2;
                    continue;
                }
                if (SatzC)
                {
                    Werte.Add(CodeB);
                    SatzC = false;
                }
                Werte.Add(Text[i] - 32);
                i++;
            }

            int Prüfsumme = Werte[0];
            for (int p = 1; p < Werte.Count; p++)
                Prüfsumme += p * Werte[p];
            Werte.Add(Prüfsumme % 103);
            Werte.Add(Stopp);

            var sb = new StringBuilder(Werte.Count);
            foreach (int v in Werte)
                sb.Append((char)(v < 95 ? v + 32 : v + 105));
            return sb.ToString();
        }

        private static int ZiffernAb(string Text, int Start)
        {
            int n = 0;
            while (Start + n < Text.Length && Text[Start + n] >= '0' && Text[Start + n] <= '9') n++;
            return n;
        }
    }
}
