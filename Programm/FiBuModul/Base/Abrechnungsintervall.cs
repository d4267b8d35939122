/*
 * Defines a fixed set of five interval values (monthly, 2-monthly, 4-monthly, quarterly, yearly)
 * as static instances of an EnumWrapper subclass, each pairing an integer ID from 0 to 4 with a
 * label translated once during static initialization; lookup by ID and listing go through
 * EnumWrapper, keyed by this type.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace FiBuModul.Base
{
    public class Abrechnungsintervall : EnumWrapper
    {
        /// <summary>
        /// Private, so the static fields below are the only instances; ID and label go unchanged to
        /// the EnumWrapper base.
        /// </summary>
        private Abrechnungsintervall(int ID, string Bez) : base(ID, Bez)
        {
        }


        public static Abrechnungsintervall GetByID(int Val)
        {
            return (Abrechnungsintervall)EnumWrapper.GetByID(typeof(Abrechnungsintervall), Val);
        }

        public static Abrechnungsintervall[] GetValues()
        {
            return (Abrechnungsintervall[])EnumWrapper.GetValues(typeof(Abrechnungsintervall));
        }

        public static Abrechnungsintervall Monatliche = new Abrechnungsintervall(0, Sprachtools.Translate("Monatlich"));

        public static Abrechnungsintervall Zweimonatlich = new Abrechnungsintervall(1, Sprachtools.Translate("2-monatlich"));

        public static Abrechnungsintervall Viermonatlich = new Abrechnungsintervall(2, Sprachtools.Translate("4-monatlich"));

        public static Abrechnungsintervall Vierteljährliche = new Abrechnungsintervall(3, Sprachtools.Translate("Vierteljährlich"));

        public static Abrechnungsintervall Jährliche = new Abrechnungsintervall(4, Sprachtools.Translate("Jährlich"));
    }
}
