/*
 * Caches system configuration entries and finds them by configuration key. Alle fetches every
 * entry into the shared cache and records each key's id in _dictKeyValue. GetSystem_Config turns a
 * key into an id and reads the entry through the cache, so a key is found only after Alle has
 * stored it.
 */
using System;
using System.Collections.Generic;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using Shopware_6.Data.WhoCan;

namespace Shopware_6.Data.Plural
{
    public class System_Config_Prlr : Cacher<System_Config>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        private static SortedDictionary<string, Guid> _dictKeyValue = new SortedDictionary<string, Guid>();

        static System_Config_Prlr()
        {
            LadeItemDlgt = dlgt4Laden;
            // CacheRefresh is declared below, but static field initializers run before the static
            // constructor body, so the tuple gets the initialized value.
            DictCacheTO.Add(typeof(System_Config), (CacheMode, CacheRefresh));
        }

        public static int CacheRefresh = Zeit.Min * 10;

        public static System_Config[] Alle()
        {
            var itemArr = GetAllItems(HttpHelper2<System_Config>.AllObjects("system-config"));

            foreach (var item in itemArr)
            {
                // A repeated key overwrites the earlier id, so the last entry with that key wins;
                // keys are never removed here.
                if (_dictKeyValue.ContainsKey(item.ConfigurationKey))
                {
                    _dictKeyValue[item.ConfigurationKey] = item.Id;
                }
                else
                {
                    _dictKeyValue.Add(item.ConfigurationKey, item.Id);
                }
            }

            return itemArr;
        }

        private static System_Config dlgt4Laden(Guid ID, bool Caching = true)
        {
            System_Config O = AdminApi_Loader.Load<System_Config>(ID);
            return O;
        }

        public static System_Config GetSystem_Config(string Key)
        {
            if (!_dictKeyValue.TryGetValue(Key, out Guid ID)) { return null; }
            var O = GetCachedValue_or_Reload(ID, CacheRefresh);
            return O;
        }
    }
}
