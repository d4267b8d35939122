/*
 * Lists all salutations of the shop through the shared Cacher base; dlgt4Laden loads a single one
 * by ID from the admin API, and the cache is registered as temporary.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    /// <summary>
    /// Alle Anreden des Shops (salutation).
    /// </summary>
    public class ShopwareAnreden
         : Cacher<ShopwareAnrede>
    {
        public static CacheMode CacheMode = CacheMode.Temporary;
        public static int CacheRefresh = 60 * 60 * 24; // 24 Stunden

        static ShopwareAnreden()
        {
            LadeItemDlgt = dlgt4Laden;
            // Mode and refresh are read once here as values, so changing CacheMode or CacheRefresh
            // later leaves the registered entry as it is.
            DictCacheTO.Add(typeof(ShopwareAnrede), new(CacheMode, CacheRefresh));
        }

        public static ShopwareAnrede[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareAnrede>.AllObjects(ShopwareAnrede.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }

        private static ShopwareAnrede dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareAnrede>(ID);
        }
    }
}
