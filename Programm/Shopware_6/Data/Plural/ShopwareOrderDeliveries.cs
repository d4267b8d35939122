using Shopware_6.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    using Base;
    using Interfaces;
    using Singular;

    /// <summary>
    /// Liste aller Lieferungen in Shopware
    /// </summary>
    public class ShopwareOrderDeliveries : Cacher<ShopwareOrderDelivery>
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
        /// Runs once, before the first use of the class, and registers the cache settings for
        /// ShopwareOrderDelivery in DictCacheTO; Add throws if that type already has an entry.
        /// </summary>
        static ShopwareOrderDeliveries()
        {
            CacheMode = CacheMode.None;

            // The value -1 goes together with CacheMode.None, so deliveries are not kept.
            CacheRefresh = -1;
            LadeItemDlgt = dlgt4Laden;

            DictCacheTO.Add(typeof(ShopwareOrderDelivery), (CacheMode, CacheRefresh));
        }
        #endregion

        #region Public-Methoden
        /// <summary>
        /// Die gesamte Liste der Lieferungen aus Shopware
        /// </summary>
        /// <returns>Singular.ShopwareOrderDelivery[]</returns>
        public static ShopwareOrderDelivery[] Alle()
        {
            // Fetches every delivery through the ShopwareDeliveryRangeUrl.Q500P1 range and passes
            // them to GetAllItems.
            return GetAllItems(HttpHelper2<ShopwareOrderDelivery>.AllObjects(ShopwareOrderDelivery.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }
        #endregion

        #region Implementierung abstrakte Methode
        /// <summary>
        /// The single-item loader that the cache calls; the Caching flag is not used here.
        /// </summary>
        private static ShopwareOrderDelivery dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareOrderDelivery>(ID);
        }
        #endregion
    }
}
