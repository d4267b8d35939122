/*
 * Defines a fixed set of seventeen values: "Kein" with value 0 and the sixteen German states
 * numbered 1 to 16 in alphabetical order. Each value carries a display name that Sprachtools
 * translates once, when the class is first initialised, so the labels keep the language that was
 * active at that moment. Lookups by the whole set or by number go to EnumWrapper's type-based
 * methods and cast the results back to this class.
 */
using WindowsControlLibrary.Base;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace Stammdaten.Länder
{
    public class BundeslandEnum : EnumWrapper
    {
        /// <summary>
        /// Value 0 stands for no state selected.
        /// </summary>
        public static readonly BundeslandEnum Kein = new BundeslandEnum(0, Translate("Kein"));
        public static readonly BundeslandEnum BadenWürttemberg = new BundeslandEnum(1, Translate("Baden-Württemberg"));
        public static readonly BundeslandEnum Bayern = new BundeslandEnum(2, Translate("Bayern"));
        public static readonly BundeslandEnum Berlin = new BundeslandEnum(3, Translate("Berlin"));
        public static readonly BundeslandEnum Brandenburg = new BundeslandEnum(4, Translate("Brandenburg"));
        public static readonly BundeslandEnum Bremen = new BundeslandEnum(5, Translate("Bremen"));
        public static readonly BundeslandEnum Hamburg = new BundeslandEnum(6, Translate("Hamburg"));
        public static readonly BundeslandEnum Hessen = new BundeslandEnum(7, Translate("Hessen"));
        public static readonly BundeslandEnum MecklenburgVorpommern = new BundeslandEnum(8, Translate("Mecklenburg-Vorpommern"));
        public static readonly BundeslandEnum Niedersachsen = new BundeslandEnum(9, Translate("Niedersachsen"));
        public static readonly BundeslandEnum NordrheinWestfalen = new BundeslandEnum(10, Translate("Nordrhein-Westfalen"));
        public static readonly BundeslandEnum RheinlandPfalz = new BundeslandEnum(11, Translate("Rheinland-Pfalz"));
        public static readonly BundeslandEnum Saarland = new BundeslandEnum(12, Translate("Saarland"));
        public static readonly BundeslandEnum Sachsen = new BundeslandEnum(13, Translate("Sachsen"));
        public static readonly BundeslandEnum SachsenAnhalt = new BundeslandEnum(14, Translate("Sachsen-Anhalt"));
        public static readonly BundeslandEnum SchleswigHolstein = new BundeslandEnum(15, Translate("Schleswig-Holstein"));
        public static readonly BundeslandEnum Thüringen = new BundeslandEnum(16, Translate("Thüringen"));

        /// <summary>
        /// Private, so only the static fields declared here can create values.
        /// </summary>
        private BundeslandEnum(int val, string bez) : base(val, bez)
        { }

        public static BundeslandEnum[] GetValues()
        {
            // Casts the base result for this type to a typed array.
            return (BundeslandEnum[])GetValues(typeof(BundeslandEnum));
        }

        public static BundeslandEnum GetByID(int val)
        {
            // Looks up the value by its number, for example 2 gives Bayern.
            return (BundeslandEnum)GetByID(typeof(BundeslandEnum), val);
        }
    }
}
