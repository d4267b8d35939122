/*
 * Maps an order transaction, alias "order-transaction", and resolves its payment method and
 * transaction state from globally loaded data. StateMachine finds the machine named
 * "order_transaction.state" by case-insensitive name and keeps it. State then searches that
 * machine's state list for StateId on each read. BezahlArt finds the payment method in
 * Basics.PaymentMethode by PaymentMethodId. Save and delete overrides return false, and Laden goes
 * through the cacher with the OrderTransactions refresh interval.
 */
using Newtonsoft.Json;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;
using System.Linq;
using Shopware_6.Base.DatenbankVerbindungs;

namespace Shopware_6.Data.Singular
{
    public class OrderTransaction :
        Timestamps_CU,
        IObjectLoaderSupport,
        ICacher
    {
        #region field

        [JsonProperty("name")] public string Name = "";

        [JsonIgnore] public new const string className = nameof(OrderTransaction);

        public new const string StaticApiAlias = "order-transaction";

        public new const string StaticKeyAlias = "order_transaction";

        public new const string StaticOid = "orderTransactionId";

        public const string TechName_State = "order_transaction.state";

        [JsonIgnore] 
        private StateMachineObj stateMachine;

        [JsonIgnore] 
        public StateMachineObj StateMachine
        {
            get
            {
                // Only a successful match is kept; a null result leaves the field empty, so each
                // later read searches again.
                if (stateMachine == null)
                    stateMachine = Basics.StateMchn.FirstOrDefault(x => string.Compare(x.TechnischerName, TechName_State, true) == 0);

                return stateMachine;
            }
        }

        [JsonProperty("paymentMethodId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid PaymentMethodId;

        [JsonIgnore] 
        private Zahlungsart bezahlArt;
        [JsonIgnore] 
        public Zahlungsart BezahlArt
        {
            get
            {
                // Once found, the payment method is kept, so a later change to PaymentMethodId
                // does not change BezahlArt; a null result is not kept and is searched again on
                // the next read.
                return bezahlArt ?? (bezahlArt = Basics.PaymentMethode.FirstOrDefault(x => x.Id == PaymentMethodId));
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
                // Looked up afresh on each read, unlike StateMachine and BezahlArt, so a new
                // StateId shows at once.
                state = statelist.FirstOrDefault(x => x.Id == StateId);
                return state;
            }
        }
        #endregion

        [JsonIgnore] 
        public override CacheMode Cache => OrderTransactions.CacheMode;

        [JsonIgnore] 
        public int CacheRefresh => OrderTransactions.CacheRefresh;

        [JsonIgnore] 
        public override string ApiAlias => StaticApiAlias;

        [JsonIgnore] 
        public string UrlTerm => StaticApiAlias;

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


        public static OrderTransaction Laden(Guid? ID)
        {
            return Cacher<OrderTransaction>.GetCachedValue_or_Reload(ID, OrderTransactions.CacheRefresh);
        }

        #endregion
    }
}
