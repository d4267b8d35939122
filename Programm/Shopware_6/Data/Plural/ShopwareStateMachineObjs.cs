using Shopware_6.Base;
using Shopware_6.Data.Singular;
using System;
using System.Collections.Generic;

namespace Shopware_6.Data.Plural
{
    using Base;
    using Interfaces;
    using Singular;

    /// <summary>
    /// Liste der Status in Shopware
    /// </summary>
    public class ShopwareStateMachineObjs : Cacher<ShopwareStateMachineObj>
    {
        #region Variablen
        /// <summary>
        /// Cache Mode des Datensatzes vorgeben
        /// </summary>
        public static CacheMode CacheMode;

        /// <summary>
        /// Status Ident + dazugehörige Status-Zuweisungen auf Dict
        /// </summary>
        public static Dictionary<ShopwareStateMachineObj, List<ShopwareStateMachineStateObj>> TheStateMachineStateList;

        /// <summary>
        /// Aktualisierung des Cache Datensatz in Sekunden
        /// </summary>
        public static int CacheRefresh;
        /// <summary>
        /// API-URL statisch
        /// </summary>
        public new const string StaticKeyAlias = "state_machine";
        #endregion

        #region Konstruktor
        static ShopwareStateMachineObjs()
        {
            CacheMode = CacheMode.Permanent;

            // This dictionary is created here, but it is not filled anywhere in this class.
            TheStateMachineStateList = new();

            // The value 86400 means the entry is refreshed once a day.
            CacheRefresh = 86400;
            LadeItemDlgt = dlgt4Laden;

            // Registers once per type; a second Add for ShopwareStateMachineObj throws.
            DictCacheTO.Add(typeof(ShopwareStateMachineObj), (CacheMode, CacheRefresh));
        }
        #endregion

        #region Public-Methoden
        /// <summary>
        /// Die erweiterte Liste der Status aus Shopware
        /// </summary>
        public static ShopwareStateMachineObj[] Alle()
        {
            // Fetches all state machines through the Q500P1 range.
            return GetAllItems(HttpHelper2<ShopwareStateMachineObj>.AllObjects(ShopwareStateMachineObj.StaticApiAlias, ShopwareDeliveryRangeUrl.Q500P1));
        }
        #endregion

        #region Implementierung abstrakte Methode
        /// <summary>
        /// The single-item loader that the cache calls; the Caching flag is ignored.
        /// </summary>
        private static ShopwareStateMachineObj dlgt4Laden(Guid ID, bool Caching = true)
        {
            return AdminApi_Loader.Load<ShopwareStateMachineObj>(ID);
        }
        #endregion
    }
}
