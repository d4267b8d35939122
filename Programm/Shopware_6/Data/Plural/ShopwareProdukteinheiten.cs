using Shopware_6.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    using Base;
    using Interfaces;
    using Singular;

    /// <summary>
    /// Shopware Produkt-Einheiten aus Datenbank auslesen
    /// </summary>
    public class ShopwareProdukteinheiten : Cacher<ShopwareProdukteinheit>
    {
        #region Variablen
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
        /// <summary>
        /// Registers units as a temporary cache entry; DictCacheTO.Add throws if the type is
        /// already registered.
        /// </summary>
        static ShopwareProdukteinheiten()
        {
            CacheMode = CacheMode.Temporary;

            // 86400 seconds is one day before a cached unit is refreshed.
            CacheRefresh = 86400;
            LadeItemDlgt = dlgt4Laden;

            DictCacheTO.Add(typeof(ShopwareProdukteinheit), (CacheMode, CacheRefresh));
        }
        #endregion

        #region Public-Methoden
        /// <summary>
        /// Die gesamte Liste der Produkteneinheiten aus der Shopware Datenbank
        /// </summary>
        /// <returns>Singular.ShopwareProdukteinheit[]</returns>
        public static ShopwareProdukteinheit[] Alle()
        {
            // Fetches all units through the Q500P1 range and hands them to GetAllItems.
            return GetAllItems(HttpHelper2<ShopwareProdukteinheit>.AllObjects(ShopwareProdukteinheit.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }
        #endregion

        #region Implementierung abstrakte Methode
        /// <summary>
        /// The single-item loader that the cache calls; the Caching flag is ignored.
        /// </summary>
        private static ShopwareProdukteinheit dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareProdukteinheit>(ID);
        }
        #endregion
    }
}
