/*
 * Enum-like input kinds for pay types; Lohnart stores the chosen ID in column eTyp, and
 * ListVerfügbareEingabeArten offers only Tage and Stunden.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace Daten.Mgmt.Personal._Enumerationen
{
    public class LohnartEingabeArt : EnumWrapper
    {
        private LohnartEingabeArt(int val, string bez) : base(val, bez)
        {
        }

        public static readonly LohnartEingabeArt Tage = new(0, "Tage".Translate());
        public static readonly LohnartEingabeArt Stunden = new(1, "Stunden".Translate());
        public static readonly LohnartEingabeArt Betrag = new(2, "Betrag".Translate());
    }
}
