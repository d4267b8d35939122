using Shopware_6.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    using Base;
    using Interfaces;
    using Singular;

    /// <summary>
    /// Shopware Regeln aus Datenbank auslesen
    /// </summary>
    public class ShopwareRegeln : Cacher<ShopwareRegel>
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
        static ShopwareRegeln()
        {
            // Rules are cached permanently and refreshed after 600 seconds, which is ten minutes.
            CacheMode = CacheMode.Permanent;

            CacheRefresh = 600;
            LadeItemDlgt = dlgt4Laden;

            // Registers once per type; Add throws if ShopwareRegel is already in DictCacheTO.
            DictCacheTO.Add(typeof(ShopwareRegel), (CacheMode, CacheRefresh));
        }
        #endregion

        #region Public-Methoden
        /// <summary>
        /// Die gesamte Liste der Regeln aus Shopware
        /// </summary>
        /// <returns>Singular.ShopwareRegel[]</returns>
        public static ShopwareRegel[] Alle()
        {
            // Fetches all rules through the Q500P1 range.
            return GetAllItems(HttpHelper2<ShopwareRegel>.AllObjects(ShopwareRegel.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }
        #endregion

        #region Implementierung abstrakte Methode
        /// <summary>
        /// The single-item loader that the cache calls; the Caching flag is ignored.
        /// </summary>
        private static ShopwareRegel dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareRegel>(ID);
        }
        #endregion
    }
}
