/*
 * Caches product visibility records from the admin API: Alle fetches all of them from the
 * product-visibility route and passes them to the shared cache, and dlgt4Laden, which the static
 * constructor installs as the item loader, loads one record by id.
 */
using System;
using System.Net.Http;

using Newtonsoft.Json;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Singular;

namespace Shopware_6.Data.Plural
{
    public class ProduktSichtbarkeiten : Cacher<ProduktSichtbarkeit>
    {
        public static CacheMode CacheMode = CacheMode.Temporary;
        public static int CacheRefresh = Zeit.Std;

        static ProduktSichtbarkeiten()
        {
            LadeItemDlgt = dlgt4Laden;
            // The tuple copies the current values, so later changes to the public static fields do
            // not change this registration.
            DictCacheTO.Add(typeof(ProduktSichtbarkeit), (CacheMode, CacheRefresh));
        }

        public static ProduktSichtbarkeit[] Alle()
        {
            var list = HttpHelper2<ProduktSichtbarkeit>.AllObjects("product-visibility");
            return GetAllItems(list);
        }

        private static ProduktSichtbarkeit dlgt4Laden(Guid ID, bool Caching = true)
        {
            ProduktSichtbarkeit O = AdminApi_Loader.Load<ProduktSichtbarkeit>(ID);
            return O;
        }
    }
}
