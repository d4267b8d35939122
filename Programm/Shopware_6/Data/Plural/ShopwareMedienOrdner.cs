/*
 * Gives cached access to media folder records through Cacher. The static constructor registers
 * dlgt4Laden and a temporary cache with a 60*10 refresh. Calling Alle runs that constructor first,
 * so registration precedes GetAllItems on the "media-folder" endpoint. dlgt4Laden loads single
 * folders by ID through AdminApi_Loader.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;

using System;

namespace Shopware_6.Data.Plural
{
    public class ShopwareMedienOrdner
         : Cacher<ShopwareMediumOrdner>
    {
        public static CacheMode CacheMode = CacheMode.Temporary;
        public static int CacheRefresh = 60 * 10; // 10 Minuten

        static ShopwareMedienOrdner()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(ShopwareMediumOrdner), new(CacheMode, CacheRefresh));
        }

        /// <summary>
        /// Liefert die vollständige Liste der Medienordner.
        /// </summary>
        public static ShopwareMediumOrdner[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareMediumOrdner>.AllObjects("media-folder"));
        }

        private static ShopwareMediumOrdner? dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareMediumOrdner>(ID: ID);
        }
    }
}
