using Shopware_6.Base;
using Shopware_6.Data.Singular;
using System;

namespace Shopware_6.Data.Plural
{
    using Base;
    using Interfaces;
    using Singular;

    /// <summary>
    /// Liste der einzelnen Status in Shopware
    /// </summary>
    public class ShopwareStateMachineStateObjs : Cacher<ShopwareStateMachineStateObj>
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
        /// <summary>
        /// API-URL statisch
        /// </summary>
        public new const string StaticKeyAlias = "state_machine_state";
        #endregion

        #region Konstruktor
        static ShopwareStateMachineStateObjs()
        {
            CacheMode = CacheMode.Permanent;
            // int.MaxValue seconds is about 68 years, so in practice the states are never
            // refreshed.
            CacheRefresh = int.MaxValue;
            LadeItemDlgt = dlgt4Laden;

            // Registers once per type; a second Add for ShopwareStateMachineStateObj throws.
            DictCacheTO.Add(typeof(ShopwareStateMachineStateObj), (CacheMode, CacheRefresh));
        }
        #endregion

        #region Public-Methoden
        /// <summary>
        /// Die komplette Liste der Status von Shopware
        /// </summary>
        /// <returns>Singular.ShopwareStateMachineStateObj[]</returns>
        public static ShopwareStateMachineStateObj[] Alle()
        {
            // Fetches all states through the Q500P1 range.
            return GetAllItems(HttpHelper2<ShopwareStateMachineStateObj>.AllObjects(ShopwareStateMachineStateObj.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }
        #endregion

        #region Implementierung abstrakte Methode
        /// <summary>
        /// The single-item loader that the cache calls; the Caching flag is ignored.
        /// </summary>
        private static ShopwareStateMachineStateObj dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareStateMachineStateObj>(ID);
        }
        #endregion
    }
}
