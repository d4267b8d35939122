/*
 * Caches rule records from the admin API in permanent mode: Alle loads all rules from the rule
 * route into the shared cache, and dlgt4Laden loads a single rule by id when the cache asks for
 * it.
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
    public class Regeln : Cacher<Regel>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        public static int CacheRefresh = Zeit.Min * 10;

        static Regeln()
        {
            LadeItemDlgt = dlgt4Laden;
            // The refresh value registered here is Zeit.Min * 10, copied at type initialization.
            DictCacheTO.Add(typeof(Regel), (CacheMode, CacheRefresh));
        }

        public static Regel[] Alle()
        {
            var list = HttpHelper2<Regel>.AllObjects("rule");
            return GetAllItems(list);
        }

        private static Regel dlgt4Laden(Guid ID, bool Caching = true)
        {
            Regel O = AdminApi_Loader.Load<Regel>(ID);
            return O;
        }
    }
}
