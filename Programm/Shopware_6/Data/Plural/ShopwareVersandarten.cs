/*
 * Lists all shipping methods of the shop through the Cacher base; dlgt4Laden loads a single one by
 * ID from the admin API, and the cache is registered as permanent.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    /// <summary>
    /// Alle Versandarten des Shops (shipping-method).
    /// </summary>
    public class ShopwareVersandarten
         : Cacher<ShopwareVersandart>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        public static int CacheRefresh = 60 * 60 * 24; // 24 Stunden

        static ShopwareVersandarten()
        {
            LadeItemDlgt = dlgt4Laden;
            // Both values are copied when the static constructor runs, so assigning CacheMode or
            // CacheRefresh afterwards does not change this entry.
            DictCacheTO.Add(typeof(ShopwareVersandart), new(CacheMode, CacheRefresh));
        }

        public static ShopwareVersandart[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareVersandart>.AllObjects(ShopwareVersandart.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }

        private static ShopwareVersandart dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareVersandart>(ID);
        }
    }
}
