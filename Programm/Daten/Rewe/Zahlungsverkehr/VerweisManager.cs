/*
 * Lets payment code ask the user to edit a text through the static Instanz, which must be set
 * first.
 */
namespace Daten.Rewe.Zahlungsverkehr
{
    public abstract class VerweisManager
    {
        public static VerweisManager Instanz { get; set; }

        public abstract string ShowZeichenkettenDialog(string Zeichenkette);

        public abstract string ShowZeichenkettenDialog(string Zeichenkette, string Sonderzeichen);
    }
}
