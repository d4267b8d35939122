/*
 * Defines the four scrap-calculation strategies as static instances of an EnumWrapper subclass,
 * each with an ID from 0 to 3 and a translated label. The private constructor keeps the set
 * closed. GetValues and GetByID pass this type to EnumWrapper for the lookup and cast the result
 * back.
 */
using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace PPS.Planung
{
    /// <summary>
    /// Die einzelnen Strategien der Ausschussberechnung.
    /// </summary>
    public class AusschussStrategie : EnumWrapper
    {
        /// <summary>
        /// Labels are translated once, when these static fields are initialised, not on each later
        /// access.
        /// </summary>
        public static AusschussStrategie SimpleTopDown = new AusschussStrategie(0, Sprachtools.Translate("Simple Top-Down"));
        public static AusschussStrategie SimpleBottomUp = new AusschussStrategie(1, Sprachtools.Translate("Simple Bottom-Up"));
        public static AusschussStrategie AbsoluteTopDown = new AusschussStrategie(2, Sprachtools.Translate("Absolut Top- Down"));
        public static AusschussStrategie AbsoluteBottomUp = new AusschussStrategie(3, Sprachtools.Translate("Absolut Bottom-Up"));

        /// <summary>
        /// Standard-Konstruktor.
        /// </summary>
        private AusschussStrategie(int val, string bez)
            : base(val, bez)
        {
        }

        /// <summary>
        /// Erzeugt eine Liste von Enums.
        /// </summary>
        public static AusschussStrategie[] GetValues()
        {
            return (AusschussStrategie[])EnumWrapper.GetValues(typeof(AusschussStrategie));
        }

        /// <summary>
        /// Erzeugt aus dem ID-Wert einen Enum.
        /// </summary>
        public static AusschussStrategie GetByID(int val)
        {
            return (AusschussStrategie)EnumWrapper.GetByID(typeof(AusschussStrategie), val);
        }
    }
}
