/*
 * Enum-like list of the seven filter comparison kinds, with IDs 1 to 7 and translated labels.
 * GetByID and GetValues delegate to the EnumWrapper base, passing this type, and cast the result
 * to ConditionType.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Berichtsgenerator
{
    public class ConditionType : EnumWrapper
    {
        /// <summary>
        /// Private constructor, so the static fields below are the only instances.
        /// </summary>
        private ConditionType(int id, string bez) : base(id, bez, null)
        {
        }

        public static readonly ConditionType Gleich = new ConditionType(1, Sprachtools.Translate("Ist gleich"));
        public static readonly ConditionType GrößerAls = new ConditionType(2, Sprachtools.Translate("Ist größer als"));
        public static readonly ConditionType KleinerAls = new ConditionType(3, Sprachtools.Translate("Ist kleiner als"));
        public static readonly ConditionType WildcardEx = new ConditionType(4, Sprachtools.Translate("Entspricht (Jokerzeichen ?,*)"));
        public static readonly ConditionType RegEx = new ConditionType(5, Sprachtools.Translate("Entspricht (Mustervergleich)"));
        public static readonly ConditionType SoundEx = new ConditionType(6, Sprachtools.Translate("Klingt ähnlich wie"));
        public static readonly ConditionType ImBereich = new ConditionType(7, Sprachtools.Translate("Im Bereich"));

        public static new ConditionType GetByID(int val)
        {
            return (ConditionType)EnumWrapper.GetByID(typeof(ConditionType), val);
        }

        public static new ConditionType[] GetValues()
        {
            return (ConditionType[])EnumWrapper.GetValues(typeof(ConditionType));
        }
    }
}
