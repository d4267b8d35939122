/*
 * Caches tax records and indexes them by rate. Alle fetches all taxes from the tax route, passes
 * them through the shared cache, and groups the result by Steuersatz, so that GetPerTaxesRate and
 * GetTaxPerRate can find taxes by a decimal rate. The rate lookups only see what the last Alle
 * call stored.
 */
using System;
using System.Collections.Generic;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using Shopware_6.Data.Singular.Aufgabe;
using Shopware_6.Data.Singular.Kampagne;
using Shopware_6.Data.WhoCan;

namespace Shopware_6.Data.Plural
{
    public class Steuern : Cacher<Steuer>
    {
        /// <summary>
        /// Maps a rate to every tax with that rate, in fetch order; it stays empty until Alle runs.
        /// </summary>
        private static Dictionary<decimal, List<Steuer>> _dictTaxes = new Dictionary<decimal, List<Steuer>>();

        public static CacheMode CacheMode = CacheMode.Permanent;
        public static int CacheRefresh = Zeit.Min * 10;

        static Steuern()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(Steuer), (CacheMode, CacheRefresh));
        }

        /// <summary>
        /// Every call rebuilds the rate lists from the fetched taxes, replacing earlier entries.
        /// </summary>
        public static Steuer[] Alle()
        {
            var itemList = GetAllItems(HttpHelper2<Steuer>.AllObjects("tax"));
            _dictTaxes.Clear();
            foreach (var item in itemList)
            {
                // Example: taxes A at 19, B at 19 and C at 7 give {19: [A, B], 7: [C]}.
                if (!_dictTaxes.TryGetValue(item.Steuersatz, out List<Steuer> taxList))
                {
                    taxList = new List<Steuer>() { item };
                    _dictTaxes.Add(item.Steuersatz, taxList);
                }
                else
                {
                    taxList.Add(item);
                }
            }
            return itemList;
        }

        private static Steuer dlgt4Laden(Guid ID, bool Caching = true)
        {
            Steuer O = AdminApi_Loader.Load<Steuer>(ID);
            return O;
        }

        public static Steuer[] GetPerTaxesRate(decimal Tax)
        {
            if (_dictTaxes.TryGetValue(Tax, out List<Steuer> taxList))
            {
                return taxList.ToArray();
            }
            // Returns null, not an empty array, when the rate is unknown or Alle has not run yet.
            return null;
        }

        public static Steuer GetTaxPerRate(decimal Tax)
        {
            if (_dictTaxes.TryGetValue(Tax, out List<Steuer> taxList))
            {
                // Returns the first tax stored for the rate, e.g. A for 19 in the example above.
                return (taxList.Count > 0) ? taxList[0] : null;
            }
            return null;
        }
    }
}
