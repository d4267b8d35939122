/*
 * Offers five account-number lengths as the only instances of an EnumWrapper subclass, with IDs 4
 * to 8. For example, GetByID(5) returns S5P6, meaning 5-digit Sachkonten and 6-digit
 * Personenkonten, one digit more. GetValues returns all five.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace FiBuModul.Base
{
    /// <summary>
    /// Länge der Kontonummern: die ID ist die Stellenzahl der Sachkonten, Personenkonten haben eine Stelle mehr (Spalte eKontonummern).
    /// </summary>
    public class Kontonummern : EnumWrapper
    {
        private Kontonummern(int ID, string Bez) : base(ID, Bez)
        {
        }

        public static Kontonummern GetByID(int Val)
        {
            // The cast needs the base lookup to return a Kontonummern instance. A null result
            // passes through as null.
            return (Kontonummern)EnumWrapper.GetByID(typeof(Kontonummern), Val);
        }

        public static Kontonummern[] GetValues()
        {
            return (Kontonummern[])EnumWrapper.GetValues(typeof(Kontonummern));
        }

        /// <summary>
        /// IDs start at 4 because the ID itself is the digit count, so no instance has an ID from 0
        /// to 3.
        /// </summary>
        public static readonly Kontonummern S4P5 = new Kontonummern(4, Sprachtools.Translate("Sachkonten 4-stellig, Personenkonten 5-stellig"));

        public static readonly Kontonummern S5P6 = new Kontonummern(5, Sprachtools.Translate("Sachkonten 5-stellig, Personenkonten 6-stellig"));

        public static readonly Kontonummern S6P7 = new Kontonummern(6, Sprachtools.Translate("Sachkonten 6-stellig, Personenkonten 7-stellig"));

        public static readonly Kontonummern S7P8 = new Kontonummern(7, Sprachtools.Translate("Sachkonten 7-stellig, Personenkonten 8-stellig"));

        public static readonly Kontonummern S8P9 = new Kontonummern(8, Sprachtools.Translate("Sachkonten 8-stellig, Personenkonten 9-stellig"));
    }
}
