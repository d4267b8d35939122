/*
 * Caches shipping methods from the admin API in permanent mode. Alle fetches all of them from the
 * shipping-method route into the shared cache, and dlgt4Laden loads a single method by id.
 */
using System;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;

namespace Shopware_6.Data.Plural
{
    public class Versandarten : Cacher<Versandart>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        public static int CacheRefresh = Zeit.Min * 10;
        public const string StaticKeyAlias = "shippingMethods";

        static Versandarten()
        {
            LadeItemDlgt = dlgt4Laden;
            // The tuple holds copies of the mode and of the Zeit.Min * 10 refresh at type
            // initialization.
            DictCacheTO.Add(typeof(Versandart), (CacheMode, CacheRefresh));
        }

        public static Versandart[] Alle()
        {
            var itemList = HttpHelper2<Versandart>.AllObjects("shipping-method");
            return GetAllItems(itemList);
        }

        private static Versandart dlgt4Laden(Guid ID, bool Caching = true)
        {
            Versandart O = AdminApi_Loader.Load<Versandart>(ID);
            return O;
        }
    }
}
