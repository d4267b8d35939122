/*
 * Caches state machine records from the admin API in permanent mode. Alle fetches all machines
 * from the state-machine route into the shared cache, and dlgt4Laden loads one by id. A public
 * dictionary is also provided for pairing machines with their states.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Singular;

namespace Shopware_6.Data.Plural
{
    public class StateMachineObjs : Cacher<StateMachineObj>
    {
        public static CacheMode CacheMode = CacheMode.Permanent;
        /// <summary>
        /// Keyed by the machine object itself, so lookups rely on how StateMachineObj defines
        /// equality; this class only creates the empty dictionary.
        /// </summary>
        public static Dictionary<StateMachineObj, List<StateMachineStateObj>> TheStateMachineStateList = new Dictionary<StateMachineObj, List<StateMachineStateObj>>();
        public static int CacheRefresh = Zeit.Tag;
        public const string StaticKeyAlias = "state_machine";

        static StateMachineObjs()
        {
            LadeItemDlgt = dlgt4Laden;
            DictCacheTO.Add(typeof(StateMachineObj), (CacheMode, CacheRefresh));
        }

        public static StateMachineObj[] Alle()
        {
            var list = HttpHelper2<StateMachineObj>.AllObjects("state-machine");
            return GetAllItems(list);
        }

        private static StateMachineObj dlgt4Laden(Guid ID, bool Caching = true)
        {
            StateMachineObj O = AdminApi_Loader.Load<StateMachineObj>(ID);
            return O;
        }
    }
}
