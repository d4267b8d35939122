/*
 * Defines a fixed pair of instances, income with ID 0 and expense with ID 1, on the EnumWrapper
 * base. Their display names are translated once, when the static fields initialize, and GetByID
 * and GetValues query the base with this type.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace ReWeModul.Kassenbuch
{
    public class EinnahmeAusgabeTyp : EnumWrapper
    {
        private EinnahmeAusgabeTyp(int id, string bez)
            : base(id, bez)
        { }

        public static EinnahmeAusgabeTyp GetByID(int val)
        {
            return EnumWrapper.GetByID(typeof(EinnahmeAusgabeTyp), val) as EinnahmeAusgabeTyp;
        }

        public static EinnahmeAusgabeTyp[] GetValues()
        {
            return EnumWrapper.GetValues(typeof(EinnahmeAusgabeTyp)) as EinnahmeAusgabeTyp[];
        }

        /// <summary>
        /// The ID is the numeric value that GetByID takes; the name is translated at type
        /// initialization, not on each lookup.
        /// </summary>
        public static readonly EinnahmeAusgabeTyp Einnahme = new EinnahmeAusgabeTyp(0, Sprachtools.Translate("Einnahme"));
        public static readonly EinnahmeAusgabeTyp Ausgabe = new EinnahmeAusgabeTyp(1, Sprachtools.Translate("Ausgabe"));

    }
}
