/*
 * Gives cached access to customer records through Cacher. The static constructor hooks in the ID
 * loader and registers a temporary cache with a 60*10 refresh. Calling Alle runs that constructor
 * first, so registration precedes GetAllItems on the "customer" endpoint. dlgt4Laden loads single
 * customers through AdminApi_Loader.
 */
using Newtonsoft.Json;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;

using System;

namespace Shopware_6.Data.Plural
{
     public class ShopwareKunden
         : Cacher<ShopwareKunde>
    {
        public static CacheMode CacheMode = CacheMode.Temporary;
        /// <summary>
        /// The constructor reads this when it runs, so later assignments leave the registered entry
        /// unchanged.
        /// </summary>
        public static int CacheRefresh = 60 * 10; // 10 Minuten

        static ShopwareKunden()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(ShopwareKunde), new(CacheMode, CacheRefresh));
        }

        /// <summary>
        /// Liefert die vollständige Liste der Kunden.
        /// </summary>
        public static ShopwareKunde[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareKunde>.AllObjects("customer"));
        }

        private static ShopwareKunde? dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareKunde>(ID: ID);
        }
    }
}
