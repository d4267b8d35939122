/*
 * Gives cached access to default media folder records through Cacher. The static constructor
 * registers dlgt4Laden and a permanent cache whose refresh is int.MaxValue. Calling Alle runs that
 * constructor first, so registration precedes GetAllItems on the "media-default-folder" endpoint.
 * dlgt4Laden loads single records by ID through AdminApi_Loader.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;

using System;

namespace Shopware_6.Data.Plural
{
    public class ShopwareMedienStdOrdner
         : Cacher<ShopwareMediumStdOrdner>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        public static int CacheRefresh = int.MaxValue;

        /// <summary>
        /// Creating an instance also triggers the static registration, if it has not run yet.
        /// </summary>
        public ShopwareMedienStdOrdner()
        { }

        static ShopwareMedienStdOrdner()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(ShopwareMediumStdOrdner), new(CacheMode, CacheRefresh));
        }

        /// <summary>
        /// Liefert die vollständige Liste der Standard-Medienordner.
        /// </summary>
        public static ShopwareMediumStdOrdner[] Alle()
        {
            return GetAllItems(HttpHelper2<ShopwareMediumStdOrdner>.AllObjects("media-default-folder"));
        }

        private static ShopwareMediumStdOrdner? dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareMediumStdOrdner>(ID: ID);
        }
    }
}
