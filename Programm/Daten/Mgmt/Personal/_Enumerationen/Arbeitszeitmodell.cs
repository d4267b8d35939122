/*
 * Enum-like working-time models, each carrying two fixed flags: SpanneAuswählen and
 * HatArbeitszeitrahmen.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace Daten.Mgmt.Personal._Enumerationen
{
    public class Arbeitszeitmodell : EnumWrapper
    {
        /// <summary>
        /// The HatZeitraum argument is stored as HatArbeitszeitrahmen. Gleitzeit sets neither flag,
        /// EingeschränkteGleitzeit sets both, and Schichtarbeit sets only the frame.
        /// </summary>
        private Arbeitszeitmodell(int val, string bez, bool spanneAuswählen, bool HatZeitraum) : base(val, bez)
        {
            SpanneAuswählen = spanneAuswählen;
            HatArbeitszeitrahmen = HatZeitraum;
        }

        public static readonly Arbeitszeitmodell Gleitzeit = new(0, "Gleitzeit".Translate(), false, false);
        public static readonly Arbeitszeitmodell EingeschränkteGleitzeit = new(1, "Eingeschränkte Gleitzeit".Translate(), true, true);
        public static readonly Arbeitszeitmodell Schichtarbeit = new(2, "Schichtarbeit".Translate(), false, true);

        public bool SpanneAuswählen { get; }
        public bool HatArbeitszeitrahmen { get; }
    }
}
