/*
 * Caches product units from the admin API: Alle fetches every record from the unit route into the
 * shared cache, and dlgt4Laden is installed as the per-id loader for single units.
 */
using System;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using Shopware_6.Data.Singular.Aufgabe;
using Shopware_6.Data.Singular.Kampagne;
using Shopware_6.Data.WhoCan;

namespace Shopware_6.Data.Plural
{
    public class Produkteinheiten : Cacher<Produkteinheit>
    {
        public static CacheMode CacheMode = CacheMode.Temporary;
        public static int CacheRefresh = Zeit.Tag;

        static Produkteinheiten()
        {
            LadeItemDlgt = dlgt4Laden;
            // Registers temporary mode with refresh Zeit.Tag for this type; the tuple holds copies
            // of the field values at type initialization.
            DictCacheTO.Add(typeof(Produkteinheit), (CacheMode, CacheRefresh));
        }

        public static Produkteinheit[] Alle()
        {
            var list = HttpHelper2<Produkteinheit>.AllObjects("unit");
            return GetAllItems(list);
        }

        private static Produkteinheit dlgt4Laden(Guid ID, bool Caching = true)
        {
            Produkteinheit O = AdminApi_Loader.Load<Produkteinheit>(ID);
            return O;
        }
    }
}
