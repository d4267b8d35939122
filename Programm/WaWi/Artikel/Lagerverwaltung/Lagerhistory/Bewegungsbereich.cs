/*
 * Defines the fixed set of areas a stock movement is assigned to, as an enum-like class built on
 * EnumWrapper. Each static instance carries an integer value and a translated display name, and
 * the private constructor stops any further values being made. GetValues and GetByID pass this
 * type to EnumWrapper's lookups and cast the result back.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung.Lagerhistory
{
    public class Bewegungsbereich : EnumWrapper
    {
        /// <summary>
        /// The integers 0 to 5 are the values handed to the base class and taken by GetByID, so
        /// they, not the translated names, tell the areas apart.
        /// </summary>
        public static readonly Bewegungsbereich Wawi = new Bewegungsbereich(0, Sprachtools.Translate("WaWi"));
        public static readonly Bewegungsbereich Inventur = new Bewegungsbereich(1, Sprachtools.Translate("Inventur"));
        public static readonly Bewegungsbereich Produktion = new Bewegungsbereich(2, Sprachtools.Translate("Produktion"));
        public static readonly Bewegungsbereich Import = new Bewegungsbereich(3, Sprachtools.Translate("Import"));
        public static readonly Bewegungsbereich Lagerkorrektur = new Bewegungsbereich(4, Sprachtools.Translate("Lagerkorrektur"));
        public static readonly Bewegungsbereich Versand = new Bewegungsbereich(5, Sprachtools.Translate("Versand"));

        #region Konstruktor

        private Bewegungsbereich(int val, string bez) : base(val, bez) { }

        #endregion

        #region Methoden

        public static new Bewegungsbereich[] GetValues()
        {
            return (Bewegungsbereich[])EnumWrapper.GetValues(typeof(Bewegungsbereich));
        }

        public static Bewegungsbereich GetByID(int val)
        {
            return (Bewegungsbereich)EnumWrapper.GetByID(typeof(Bewegungsbereich), val);
        }

        #endregion
    }
}
