/*
 * Reads Shopware system settings and lets callers look one up by its configuration key. Alle
 * fetches every setting through the cache base and records key-to-ID pairs in a private index.
 * GetSystem_Config resolves a key through that index and then reads the setting from the cache,
 * reloading it when needed. Alle must therefore run first, or every lookup returns null.
 */
using Shopware_6.Base;
using System;
using System.Collections.Generic;

namespace Shopware_6.Data.Plural
{
    using Base;
    using Interfaces;
    using Shopware_6.Data.Singular;

    /// <summary>
    /// Shopware System-Config Einstellungen aus Datenbank auslesen
    /// </summary>
    public class ShopwareSystem_Config_Prlr : Cacher<ShopwareSystem_Config>
    {
        #region Variablen
        /// <summary>
        /// Filled only by Alle, and entries are never removed. A key that has since disappeared
        /// keeps pointing at its last ID.
        /// </summary>
        private static SortedDictionary<string, Guid> _dictKeyValue = [];

        /// <summary>
        /// Cache Mode des Datensatzes vorgeben
        /// </summary>
        public static CacheMode CacheMode;
        /// <summary>
        /// Aktualisierung des Cache Datensatz in Sekunden
        /// </summary>
        public static int CacheRefresh;
        #endregion

        #region Konstruktor
        static ShopwareSystem_Config_Prlr()
        {
            CacheMode = CacheMode.Permanent;

            CacheRefresh = 600;
            LadeItemDlgt = dlgt4Laden;

            DictCacheTO.Add(typeof(ShopwareSystem_Config), (CacheMode, CacheRefresh));
        }
        #endregion

        #region Public-Methoden
        /// <summary>
        /// Die gesamte Liste der Single-Einstellungen aus Shopware
        /// </summary>
        /// <returns>Singular.ShopwareSystem_Config[]</returns>
        public static ShopwareSystem_Config[] Alle()
        {
            ShopwareSystem_Config[] rückgabe = GetAllItems(HttpHelper2<ShopwareSystem_Config>.AllObjects(ShopwareSystem_Config.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));

            foreach (var item in rückgabe)
            {
                // When a key appears again, its ID is overwritten, so the last item with that key
                // wins.
                if (_dictKeyValue.ContainsKey(item.ConfigurationKey))
                {
                    _dictKeyValue[item.ConfigurationKey] = item.Id;
                }
                else
                {
                    _dictKeyValue.Add(item.ConfigurationKey, item.Id);
                }
            }

            return rückgabe;
        }

        private static ShopwareSystem_Config dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareSystem_Config>(ID);
        }

        /// <summary>
        /// Systemeinstellung aus Shopware laden
        /// </summary>
        /// <param name="Key">Einstellungskey</param>
        /// <returns>Singular.ShopwareSystem_Config</returns>
        public static ShopwareSystem_Config GetSystem_Config(string Key)
        {
            // Unknown keys return null without any request to Shopware.
            if (!_dictKeyValue.TryGetValue(Key, out var value))
            {
                return null;
            }

            // Resolves the ID through the cache and reloads the setting if its entry has expired
            // after CacheRefresh seconds.
            return GetCachedValue_or_Reload(value, CacheRefresh);
        }
        #endregion
    }
}
