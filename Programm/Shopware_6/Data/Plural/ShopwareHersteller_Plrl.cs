using Newtonsoft.Json;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;

using System;


namespace Shopware_6.Data.Plural
{
    public class ShopwareHersteller_Plrl
         : Cacher<ShopwareHersteller>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        public static int CacheRefresh = 600; // 10 Minuten

        /// <summary>
        /// Registers the loader delegate and a permanent cache with a 600 second refresh for
        /// ShopwareHersteller.
        /// </summary>
        static ShopwareHersteller_Plrl()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(ShopwareHersteller), new(CacheMode, CacheRefresh));
        }

        /// <summary>
        /// Liefert die vollständige Liste der Hersteller.
        /// </summary>
        public static ShopwareHersteller[] Alle()
        {
            // The type argument here is the singular item type, as in the sibling classes.
            return GetAllItems(HttpHelper2<ShopwareHersteller>.AllObjects("product-manufacturer"));
        }

        private static ShopwareHersteller? dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareHersteller>(ID: ID);
        }
    }
}
