/*
 * Exposes the shop's payment methods in the same way. The static constructor wires dlgt4Laden,
 * which loads one record by ID from the admin API, into Cacher<ShopwareZahlungsart> and registers
 * the type's cache settings in DictCacheTO. Alle requests every payment method under
 * ShopwareZahlungsart.StaticApiAlias and passes the result to GetAllItems.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    /// <summary>
    /// Alle Zahlungsarten des Shops (payment-method).
    /// </summary>
    public class ShopwareZahlungsarten
         : Cacher<ShopwareZahlungsart>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        public static int CacheRefresh = 60 * 60 * 24; // 24 Stunden

        static ShopwareZahlungsarten()
        {
            LadeItemDlgt = dlgt4Laden;
            // The static field initializers above run before this body, so DictCacheTO receives
            // the declared CacheMode and CacheRefresh values.
            DictCacheTO.Add(typeof(ShopwareZahlungsart), new(CacheMode, CacheRefresh));
        }

        public static ShopwareZahlungsart[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareZahlungsart>.AllObjects(ShopwareZahlungsart.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }

        private static ShopwareZahlungsart dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareZahlungsart>(ID);
        }
    }
}
