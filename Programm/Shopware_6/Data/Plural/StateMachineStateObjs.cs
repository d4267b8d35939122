/*
 * Caches state machine states from the admin API in permanent mode. Alle fetches all of them from
 * the state-machine-state route into the shared cache, and dlgt4Laden loads a single state by id.
 */
using System;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using Shopware_6.Data.WhoCan;

namespace Shopware_6.Data.Plural
{
    public class StateMachineStateObjs : Cacher<StateMachineStateObj>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        /// <summary>
        /// This is the largest value an int can hold, well above the Zeit-based refresh values of
        /// the other caches here.
        /// </summary>
        public static int CacheRefresh = int.MaxValue;
        public const string StaticKeyAlias = "state_machine_state";

        static StateMachineStateObjs()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(StateMachineStateObj), (CacheMode, CacheRefresh));
        }

        public static StateMachineStateObj[] Alle()
        {
            var list = HttpHelper2<StateMachineStateObj>.AllObjects("state-machine-state");
            return GetAllItems(list);
        }

        private static StateMachineStateObj dlgt4Laden(Guid ID, bool Caching = true)
        {
            StateMachineStateObj O = AdminApi_Loader.Load<StateMachineStateObj>(ID);
            return O;
        }
    }
}
