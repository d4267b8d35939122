/*
 * Defines the two supported Shopware versions as fixed instances, each with a numeric value and a
 * translated label.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Mandanten;
using static WindowsControlLibrary.Globalization.Sprachtools;


namespace Daten.WebShop
{
    public class ShopwareVersion : EnumWrapper
    {
        public static readonly ShopwareVersion Shopware5 = new ShopwareVersion(5, Translate("Shopware 5"));
        public static readonly ShopwareVersion Shopware6 = new ShopwareVersion(6, Translate("Shopware 6"));

        private ShopwareVersion(int Val, string Bez)
            : base(Val, Bez, null)
        {

        }

        /// <summary>
        /// Maps a stored number to an instance. Any ID other than 6, for example 0 or 7, falls back
        /// to Shopware5.
        /// </summary>
        public static ShopwareVersion GetByID(int ID)
        {
            switch (ID)
            {
                case 5:
                    return Shopware5;
                case 6:
                    return Shopware6;
                default:
                    return Shopware5;
            }
        }
    }
}
