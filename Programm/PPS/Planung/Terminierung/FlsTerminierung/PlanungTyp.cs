/*
 * Defines a closed set of planning types on the EnumWrapper base, each pairing an integer code
 * with a translated label; the private constructor keeps code outside this class from creating
 * further values.
 */
using WindowsControlLibrary.Base;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace PPS.Planung.Terminierung.FlsTerminierung
{
    public class PlanungTyp : EnumWrapper
    {
        private PlanungTyp(int val, string bez) : base(val, bez)
        { }

        public static readonly PlanungTyp Dynamisch = new PlanungTyp(0, Translate("Dynamisch"));
        public static readonly PlanungTyp Fix = new PlanungTyp(1, Translate("Fix"));
        public static readonly PlanungTyp FixVorwärts = new PlanungTyp(10, Translate("FixVorwärts"));
        public static readonly PlanungTyp FixRückwärts = new PlanungTyp(11, Translate("FixRückwärts"));
        public static readonly PlanungTyp FixManuell = new PlanungTyp(12, Translate("FixManuell"));
    }
}
