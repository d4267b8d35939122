/*
 * Lists all sales channels of the shop through the Cacher base; dlgt4Laden loads a single channel
 * by ID from the admin API, and the cache is registered as permanent.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    /// <summary>
    /// Alle Verkaufskanäle des Shops (sales-channel).
    /// </summary>
    public class ShopwareVerkaufskanäle
         : Cacher<ShopwareVerkaufskanal>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        public static int CacheRefresh = 60 * 60 * 24; // 24 Stunden

        static ShopwareVerkaufskanäle()
        {
            LadeItemDlgt = dlgt4Laden;
            // Registered once in the static constructor; later changes to CacheMode or
            // CacheRefresh do not reach this entry, because both are copied here as values.
            DictCacheTO.Add(typeof(ShopwareVerkaufskanal), new(CacheMode, CacheRefresh));
        }

        public static ShopwareVerkaufskanal[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareVerkaufskanal>.AllObjects(ShopwareVerkaufskanal.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }

        private static ShopwareVerkaufskanal dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareVerkaufskanal>(ID);
        }
    }
}
