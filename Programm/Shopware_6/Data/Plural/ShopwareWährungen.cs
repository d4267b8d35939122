/*
 * Exposes the shop's currencies through the shared Cacher<ShopwareWährung> base. The static
 * constructor runs on first use of the class: it registers dlgt4Laden as the loader for single IDs
 * and stores this type's cache mode and refresh time in DictCacheTO. Alle fetches all currency
 * objects through HttpHelper2 and hands them to GetAllItems.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    /// <summary>
    /// Alle Währungen des Shops (currency).
    /// </summary>
    public class ShopwareWährungen
         : Cacher<ShopwareWährung>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        public static int CacheRefresh = 60 * 60 * 24; // 24 Stunden

        static ShopwareWährungen()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(ShopwareWährung), new(CacheMode, CacheRefresh));
        }

        public static ShopwareWährung[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareWährung>.AllObjects(ShopwareWährung.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }

        private static ShopwareWährung dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareWährung>(ID);
        }
    }
}
