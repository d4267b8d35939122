/*
 * Gives cached access to country records through Cacher. The static constructor registers
 * dlgt4Laden and a temporary cache with refresh 60*60*24. Because Alle is a member of this class,
 * calling it runs that registration before GetAllItems queries the "country" endpoint. dlgt4Laden
 * loads single countries by ID through AdminApi_Loader.
 */
using Newtonsoft.Json;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;

using System;

namespace Shopware_6.Data.Plural
{
    public class ShopwareLänder
         : Cacher<ShopwareLand>
    {
        public static CacheMode CacheMode = CacheMode.Temporary;
        public static int CacheRefresh = 60 * 60 * 24; // 24 Stunden

        static ShopwareLänder()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(ShopwareLand), new(CacheMode, CacheRefresh));
        }

        /// <summary>
        /// Liefert die vollständige Liste der Länder.
        /// </summary>
        public static ShopwareLand[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareLand>.AllObjects("country"));
        }

        private static ShopwareLand? dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareLand>(ID: ID);
        }
    }
}
