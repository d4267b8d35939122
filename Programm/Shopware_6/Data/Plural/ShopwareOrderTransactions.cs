using Shopware_6.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    using Base;
    using Interfaces;
    using Singular;

    /// <summary>
    /// Liste aller Zahlungen in Shopware
    /// </summary>
    public class ShopwareOrderTransactions : Cacher<ShopwareOrderTransaction>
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
        /// ShopwareOrderTransaction; a second Add for the same type throws.
        /// </summary>
        static ShopwareOrderTransactions()
        {
            CacheMode = CacheMode.None;

            // The value -1 goes together with CacheMode.None, so payments are not kept.
            CacheRefresh = -1;
            LadeItemDlgt = dlgt4Laden;

            DictCacheTO.Add(typeof(ShopwareOrderTransaction), (CacheMode, CacheRefresh));
        }
        #endregion

        #region Public-Methoden
        /// <summary>
        /// Die gesamte Liste der Zahlungen aus Shopware
        /// </summary>
        /// <returns>Singular.ShopwareOrderTransaction[]</returns>
        public static ShopwareOrderTransaction[] Alle()
        {
            // Uses the same ShopwareDeliveryRangeUrl.Q500P1 range as the other lists, even though
            // these are payments.
            return GetAllItems(HttpHelper2<ShopwareOrderTransaction>.AllObjects(ShopwareOrderTransaction.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }
        #endregion

        #region Implementierung abstrakte Methode
        /// <summary>
        /// The single-item loader that the cache calls; the Caching flag is ignored.
        /// </summary>
        private static ShopwareOrderTransaction dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareOrderTransaction>(ID);
        }
        #endregion
    }
}
