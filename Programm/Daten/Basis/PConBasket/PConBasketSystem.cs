using System;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace Daten.Basis.PConBasket
{
    /// <summary>
    /// Aufzählungstyp für verschiedene pConBasket Systemen
    /// </summary>
    public class PConBasketSystem : EnumWrapper
    {
        /// <summary>
        /// Nicht gesetzt
        /// </summary>
        public static readonly PConBasketSystem Default = new PConBasketSystem(0, "");
        /// <summary>
        /// The name is translated once, at type initialisation, so a later language switch does not
        /// change it.
        /// </summary>
        public static readonly PConBasketSystem pConBasket = new PConBasketSystem(1, "pCon.Basket".Translate());
        #region statische Listen

        /// <summary>
        /// Privater Konstruktor
        /// </summary>
        /// <param name="Val">Aufzählungswert</param>
        /// <param name="Bez">Bezeichnung</param>
        private PConBasketSystem(Int32 Val, String Bez)
            : base(Val, Bez)
        {}

        #endregion statische Listen
    }
}
