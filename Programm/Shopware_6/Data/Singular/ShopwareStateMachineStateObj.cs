/*
 * Represents one state of a Shopware state machine as read from the API, with its JSON properties
 * mapped onto public fields. The owning state machine is resolved lazily through the shared Cacher
 * using StateMachineId. Cache mode and refresh interval come from the static settings of
 * ShopwareStateMachineStateObjs, so every instance follows the collection's configuration. Laden
 * resolves a state by id through the cache and reloads it on demand. The persistence overrides do
 * nothing and report false.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;

using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    public class ShopwareStateMachineStateObj : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareStateMachineStateObj);

        public const string StaticApiAlias = "state-machine-state";

        /// <summary>
        /// Underscore form of the same entity name, next to the hyphenated API alias.
        /// </summary>
        public const string StaticKeyAlias = "state_machine_state";

        public const string StaticOid = "stateMachineStateId";

        [JsonProperty("stateMachineId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid StateMachineId;

        [JsonProperty("name")]
        public string Name = "";

        [JsonProperty("technicalName")]
        public string TechnischerName = "";

        [JsonIgnore]
        private ShopwareStateMachineObj theStateMachine;

        /// <summary>
        /// Untyped slot that is excluded from JSON serialization.
        /// </summary>
        [JsonIgnore]
        public object SmsObj;

        [JsonIgnore]
        public int CacheRefresh
        {
            get
            {
                return ShopwareStateMachineStateObjs.CacheRefresh;
            }
        }

        [JsonIgnore]
        public ShopwareStateMachineObj TheStateMachine
        {
            get
            {
                // The machine is stored only when the cache returns one. A null result is not
                // remembered, so the next access asks the cache again.
                if (theStateMachine is null)
                {
                    theStateMachine = Cacher<ShopwareStateMachineObj>.GetCachedValue(StateMachineId, true);
                }
                return theStateMachine;
            }
        }

        [JsonIgnore]
        public override CacheMode Cache { get => ShopwareStateMachineStateObjs.CacheMode; }

        [JsonIgnore] public override string ApiAlias { get => StaticApiAlias; }

        [JsonIgnore] public string UrlTerm { get => StaticApiAlias; }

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

        public override string ToString()
        {
            return Name;
        }

        public static ShopwareStateMachineStateObj? Laden(Guid? ID)
        {
            return Cacher<ShopwareStateMachineStateObj>.GetCachedValue_or_Reload(ID, ShopwareStateMachineStateObjs.CacheRefresh);
        }
    }
}
