/*
 * Gives cached access to country-state records through the Cacher base class. The static
 * constructor hooks dlgt4Laden in as LadeItemDlgt and registers a temporary cache with refresh
 * 60*60*24 in DictCacheTO. Calling Alle triggers that constructor first, so registration happens
 * before GetAllItems fetches the "country-state" endpoint. Single records load by ID through
 * AdminApi_Loader.
 */
using Newtonsoft.Json;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;

using System;

namespace Shopware_6.Data.Plural
{
    public class ShopwareBundesländer
         : Cacher<ShopwareBundesland>
    {
        public static CacheMode CacheMode = CacheMode.Temporary;
        public static int CacheRefresh = 60 * 60 * 24; // 24 Stunden

        static ShopwareBundesländer()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(ShopwareBundesland), new(CacheMode, CacheRefresh));
        }

        /// <summary>
        /// Liefert die vollständige Liste der Bundesländer.
        /// </summary>
        public static ShopwareBundesland[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareBundesland>.AllObjects("country-state"));
        }

        private static ShopwareBundesland? dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareBundesland>(ID: ID);
        }
    }
}
