/*
 * Defines a fixed set of notification image kinds as static EnumWrapper instances, each pairing an
 * integer value with a translated label.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace ProjektModul.Aufgaben
{
    public class Benachrichtigungsimage : EnumWrapper
    {
        /// <summary>
        /// None uses -1 and an untranslated empty label, outside the 0 to 4 range of the other
        /// entries.
        /// </summary>
        public static readonly Benachrichtigungsimage None = new(-1, "");
        public static readonly Benachrichtigungsimage PrioritätHoch = new(0, "Priorität: Hoch".Translate());
        public static readonly Benachrichtigungsimage PrioritätNormal = new(1, "Priorität: Normal".Translate());
        public static readonly Benachrichtigungsimage TerminversandEinladung = new(2, "Terminversand: Einladung".Translate());
        public static readonly Benachrichtigungsimage TerminversandAngenommen = new(3, "Terminversand: Einladung angenommen".Translate());
        public static readonly Benachrichtigungsimage TerminversandAbgelehnt = new(4, "Terminversand: Einladung abgelehnt".Translate());

        /// <summary>
        /// Private, so the static fields are the only instances.
        /// </summary>
        private Benachrichtigungsimage(int Val, string Bez) : base(Val, Bez, null)
        {
        }
    }
}
