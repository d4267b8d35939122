/*
 * Models the calculation basis as a fixed set of enum-like objects (net, gross and tax amount)
 * built on EnumWrapper, each with a numeric id and a translated display name, plus typed versions
 * of the base lookups keyed by this type.
 */
using System;

using WindowsControlLibrary.Base;

using WindowsControlLibrary.Globalization;

namespace FiBuModul.Steuerschlüssel
{
    public class Berechnungsbasis : EnumWrapper
    {
        #region EnumWrapper statische Variablen Initialisierung

        public static readonly Berechnungsbasis Nettobetrag = new Berechnungsbasis(0, Sprachtools.Translate("Nettobetrag"));

        public static readonly Berechnungsbasis Bruttobetrag = new Berechnungsbasis(1, Sprachtools.Translate("Bruttobetrag"));

        public static readonly Berechnungsbasis Steuerbetrag = new Berechnungsbasis(2, Sprachtools.Translate("Steuerbetrag"));

        #endregion EnumWrapper statische Variablen Initialisierung

        /// <summary>
        /// Private, so no code outside this class can create instances beyond the three static
        /// fields.
        /// </summary>
        private Berechnungsbasis(int id, String bez) : base(id, bez, null)
        {
        }

        public static new Berechnungsbasis GetByID(int val)
        {
            return (Berechnungsbasis)EnumWrapper.GetByID(typeof(Berechnungsbasis), val);
        }

        public static new Berechnungsbasis[] GetValues()
        {
            return (Berechnungsbasis[])EnumWrapper.GetValues(typeof(Berechnungsbasis));
        }
    }
}
