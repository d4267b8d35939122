/*
 * Maps an order delivery, alias "order-delivery", and resolves its delivery state from globally
 * loaded state machine data. StateMachine looks up the machine named "order_delivery.state" and
 * keeps it once found. State then searches that machine's state list for the entry whose Id equals
 * StateId. Save and delete overrides return false, and Laden reads through the cacher with the
 * OrderDeliveries refresh interval.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Shopware_6.Base.DatenbankVerbindungs;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    public class OrderDelivery : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region field

        [JsonProperty("name")]
        public string Name = "";

        [JsonIgnore]
        public new const string className = nameof(OrderDelivery);

        public new const string StaticApiAlias = "order-delivery";

        public new const string StaticKeyAlias = "order_delivery";
        public new const string StaticOid = "orderDeliveryId";

        public const string TechName_State = "order_delivery.state";

        [JsonIgnore]
        private StateMachineObj stateMachine;

        [JsonIgnore]
        public StateMachineObj StateMachine
        {
            get
            {
                // string.Compare with ignoreCase true matches the technical name in any casing;
                // when no machine matches, the field stays null and the next read searches again.
                if (stateMachine == null)
                    stateMachine = Basics.StateMchn.FirstOrDefault(x => string.Compare(x.TechnischerName, TechName_State, true) == 0);

                return stateMachine;
            }
        }

        [JsonProperty("stateId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid StateId;

        [JsonIgnore]
        private StateMachineStateObj state;

        [JsonIgnore]
        public StateMachineStateObj State
        {
            get
            {
                // Without a state machine there is no list to search, so State returns null.
                if (StateMachine != null && StateId != null) { }
                else
                    return null;

                var statelist = StateMachineObjs.TheStateMachineStateList[StateMachine];
                // Recomputed on every read, so a changed StateId takes effect at once; the field
                // only holds the last result.
                state = statelist.FirstOrDefault(x => x.Id == StateId);
                return state;
            }
        }

        #endregion

        [JsonIgnore] public override CacheMode Cache => OrderDeliveries.CacheMode;
        [JsonIgnore] public int CacheRefresh => OrderDeliveries.CacheRefresh;
        [JsonIgnore] public override string ApiAlias => StaticApiAlias;
        [JsonIgnore] public string UrlTerm => StaticApiAlias;

        #region method

        public override bool Löschen()
        {
            return false;
        }

        public override bool Speichern()
        {
            return false;
        }

        protected override bool Speichern_Modifizieren()
        {
            return false;
        }

        protected override bool Speichern_Neu()
        {
            return false;
        }

        public static OrderDelivery Laden(Guid? id)
        {
            return Cacher<OrderDelivery>.GetCachedValue_or_Reload(id, OrderDeliveries.CacheRefresh);
        }
        #endregion
    }
}
