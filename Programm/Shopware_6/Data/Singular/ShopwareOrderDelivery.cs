/*
 * Represents an order delivery whose status is a state-machine state referenced by StateId.
 * StateMachine looks in Basics.StateMchn for the machine whose technical name matches
 * TechName_State, ignoring case. State then searches that machine's entry in
 * ShopwareStateMachineObjs.TheStateMachineStateList for the state with the same Id. Writing is
 * disabled, and Laden serves objects through Cacher using the ShopwareOrderDeliveries refresh
 * setting.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Newtonsoft.Json;
using Shopware_6.Json;
using Shopware_6.Data.Plural;

namespace Shopware_6.Data.Singular
{
    public class ShopwareOrderDelivery : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Constructors
        [JsonIgnore]
        public const string className = "ShopwareOrderDelivery";
        #endregion

        #region Fields
        [JsonProperty("name")]
        public string Name = "";
        [JsonProperty("stateId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid StateId;

        [JsonIgnore]
        private ShopwareStateMachineObj stateMachine = null;

        [JsonIgnore]
        private ShopwareStateMachineStateObj state = null;

        /// <summary>
        /// Technical name that selects the delivery state machine.
        /// </summary>
        public const string TechName_State = "order_delivery.state";                           // in ShopwareStateMachine

        #endregion

        #region Properties

        [JsonIgnore]
        public ShopwareStateMachineObj StateMachine
        {
            // The result is kept in the field only once a machine is found; while the field is
            // null, every access repeats the search.
            get { if (stateMachine == null) stateMachine = Basics.StateMchn.FirstOrDefault(x => String.Compare(x.TechnischerName, TechName_State, true) == 0);
                return stateMachine;
            }
        }

        [JsonIgnore]
        public ShopwareStateMachineStateObj State
        {
            // Recomputed on each access, so a changed StateId takes effect at once; the field is
            // overwritten every time. Returns null when there is no machine or no matching state.
            get
            {
                if (StateMachine == null) return null;
                if (StateId == null) return null;
                var zw = ShopwareStateMachineObjs.TheStateMachineStateList[StateMachine];
                state = zw.FirstOrDefault(x => x.Id == StateId);

                return state;
            }
        }

        [JsonIgnore]
        public override CacheMode Cache => ShopwareOrderDeliveries.CacheMode;
        [JsonIgnore]
        public int CacheRefresh => ShopwareOrderDeliveries.CacheRefresh;
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        [JsonIgnore]
        public new const string StaticApiAlias = "order-delivery";
        [JsonIgnore]
        public new const string StaticKeyAlias = "order_delivery";
        [JsonIgnore]
        public new const string StaticOid = "orderDeliveryId";
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;
        #endregion

        #region Array-Definitions
        #endregion

        #region Methods
        public override bool Löschen() { return false/* Löschen geht nicht */; }
        public override bool Speichern() { return false /* bisher nur in Abfrage verfügbar */; }
        protected override bool Speichern_Modifizieren() { return false;/* bisher nur in Abfrage verfügbar */ }
        protected override bool Speichern_Neu() { return false;/* bisher nur in Abfrage verfügbar */ }


        /// <summary>
        /// Returns the cached delivery when possible and otherwise reloads it, using
        /// ShopwareOrderDeliveries.CacheRefresh.
        /// </summary>
        public static ShopwareOrderDelivery Laden(Guid? id) { return Cacher<ShopwareOrderDelivery>.GetCachedValue_or_Reload(id, ShopwareOrderDeliveries.CacheRefresh); }

        #endregion
    }
}
