using Shopware_6.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    using Base;
    using Interfaces;
    using Singular;

    /// <summary>
    /// Shopware Produkt-Sichtbarkeiten aus Datenbank auslesen
    /// </summary>
    public class ShopwareProduktSichtbarkeiten : Cacher<ShopwareProduktSichtbarkeit>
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
        static ShopwareProduktSichtbarkeiten()
        {
            // Visibilities are kept temporarily and refreshed every 3600 seconds, which is one
            // hour.
            CacheMode = CacheMode.Temporary;

            CacheRefresh = 3600;
            LadeItemDlgt = dlgt4Laden;

            // Registers once per type; a second Add for ShopwareProduktSichtbarkeit throws.
            DictCacheTO.Add(typeof(ShopwareProduktSichtbarkeit), (CacheMode, CacheRefresh));
        }
        #endregion

        #region Public-Methoden
        /// <summary>
        /// Die gesamte Liste der Produkt Sichtbarkeiten aus Shopware
        /// </summary>
        /// <returns>Singular.ShopwareProduktsichtbarkeit[]</returns>
        public static ShopwareProduktSichtbarkeit[] Alle()
        {
            // Fetches all visibilities through the Q500P1 range.
            return GetAllItems(HttpHelper2<ShopwareProduktSichtbarkeit>.AllObjects(ShopwareProduktSichtbarkeit.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }
        #endregion

        #region Implementierung abstrakte Methode
        /// <summary>
        /// The single-item loader that the cache calls; the Caching flag is ignored.
        /// </summary>
        private static ShopwareProduktSichtbarkeit dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareProduktSichtbarkeit>(ID);
        }
        #endregion
    }
}
