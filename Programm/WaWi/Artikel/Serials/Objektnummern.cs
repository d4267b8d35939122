using System.Text;

namespace WaWi.Artikel.Serials
{
    /// <summary>
    /// Enthält diverse Hilfsfunktionen die im Umgang mit Serial/Chargennummern gebraucht werden.
    /// </summary>    
    public class Objektnummern
    {
        /// <summary>
        /// Erhöht eine Nummer (Serial/Chargen) um Eins.
        /// </summary>
        /// <param name="Num">Die Nummer zur Erhöhung</param>
        /// <returns>Die erhöhte Nummer</returns>
        public static string Increment(string Num)
        {
            // An empty number stays empty; there is no digit to raise and no "1" is inserted.
            if (Num == "")
            {
                return "";
            }

            StringBuilder Neu = new StringBuilder(Num);
            bool Increment = true;
            int Stelle;

            // Walks the trailing digits right to left as a carry chain; e.g. "AB199" becomes
            // "AB200", "X9" becomes "X10".
            for (Stelle = Neu.Length - 1; Stelle >= 0; Stelle--)
            {
                // The first non-digit from the right ends the numeric tail; anything before it is
                // kept unchanged.
                if (!char.IsDigit(Neu[Stelle]))
                {
                    break;
                }

                if (Increment)
                {
                    if (++Neu[Stelle] > '9')
                    {
                        Neu[Stelle] = '0';
                    }
                    else
                    {
                        Increment = false;
                    }
                }
            }
            // A carry past the leftmost digit of the tail widens it: "99" becomes "100", and "AB"
            // with no digits becomes "AB1".
            if (Increment)
            {
                Neu.Insert(Stelle + 1, "1");
            }

            return Neu.ToString();
        }
    }
}
