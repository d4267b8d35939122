/*
 * Represents an order transaction read from the Shopware API under the alias "order-transaction",
 * and nothing can change it here: deleting and every save path return false. JSON fills the
 * payment method id and the state id. The lazy properties turn those ids into objects by searching
 * lists held in Base.Basics and ShopwareStateMachineObjs. Cache settings come from the plural
 * ShopwareOrderTransactions class, and Laden passes that class's refresh value to the generic
 * cacher.
 */
using System;
using System.Linq;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Newtonsoft.Json;

namespace Shopware_6.Data.Singular
{
    public class ShopwareOrderTransaction : Timestamps_CU, IObjectLoaderSupport, ICacher

    {
        [JsonIgnore]
        public const string className = nameof(ShopwareOrderTransaction);

        public const string StaticApiAlias = "order-transaction";
        public const string StaticKeyAlias = "order_transaction";
        public const string StaticOid = "orderTransactionId";

        public const string TechName_State = "order_transaction.state";

        [JsonProperty("name")]
        public string Name = "";

        [JsonProperty("paymentMethodId")]
        [JsonConverter(typeof(Json.CompressedGuidConverter))]
        public Guid PaymentMethodId;
        [JsonIgnore]
        private ShopwareZahlungsart bezahlArt;

        [JsonProperty("stateId")]
        [JsonConverter(typeof(Json.CompressedGuidConverter))]
        public Guid StateId;
        [JsonIgnore]
        public ShopwareStateMachineObj StateMachine
        {
            get
            {
                if (stateMachine is null)
                {
                    // Finds the state machine by its technical name, compared case-insensitively,
                    // and keeps it; if none is found the field stays null and the search runs
                    // again on the next access.
                    stateMachine = Base.Basics.StateMchn.Where(x=> String.Compare(x.TechnischerName, TechName_State, true) == 0).FirstOrDefault();
                }

                return stateMachine;
            }
        }

        [JsonIgnore]
        private ShopwareStateMachineObj stateMachine;

        [JsonIgnore]
        public ShopwareStateMachineStateObj State
        {
            get
            {
                if (StateMachine is null)
                    return null;

                // The state list is taken with the machine as key, and the state is searched again
                // on every access, so a changed StateId shows at once; the private field only
                // holds the last result.
                var list = ShopwareStateMachineObjs.TheStateMachineStateList[StateMachine];

                state = list.Where(x => x.Id == StateId)
                    .FirstOrDefault();

                return state;
            }
        }

        [JsonIgnore]
        private ShopwareStateMachineStateObj state;
        [JsonIgnore]
        public ShopwareZahlungsart BezahlArt
        {
            get
            {
                // Resolved once from the payment method list by PaymentMethodId and then kept, so
                // a later change of PaymentMethodId is not reflected unless the first lookup gave
                // null.
                if (bezahlArt is null)
                    bezahlArt = Base.Basics.PaymentMethode.Where(x => x.Id == PaymentMethodId).FirstOrDefault();

                return bezahlArt;
            }
        }


        [JsonIgnore]
        public override CacheMode Cache { get => ShopwareOrderTransactions.CacheMode; }

        [JsonIgnore]
        public int CacheRefresh { get => ShopwareOrderTransactions.CacheRefresh; }

        [JsonIgnore]
        public override string ApiAlias { get => StaticApiAlias; }
        [JsonIgnore]
        public string UrlTerm { get => StaticApiAlias; }

        public override bool Löschen()
            => false; // Es kann keine Transaktion gelöscht werden.



        public override bool Speichern()
            => false; // Es kann keine Transaktion gespeichert werden.



        protected override bool Speichern_Modifizieren()
            => false; // Es kann keine Transaktion gespeichert werden.



        protected override bool Speichern_Neu()
            => false; // Es kann keine Transaktion gespeichert werden.


        /// <summary>
        /// Delegates to Cacher with the refresh value of ShopwareOrderTransactions.
        /// </summary>
        public static ShopwareOrderTransaction Laden(Guid? ID)
            => Cacher<ShopwareOrderTransaction>.GetCachedValue_or_Reload(ID, ShopwareOrderTransactions.CacheRefresh);

    }
}
