/*
 * Holds one state-machine record read from JSON, with its name, technical name and state-machine
 * id. Its cache mode and refresh interval come from ShopwareStateMachineObjs, so every instance
 * shares them. Delete and save requests return false and do no work.
 */
namespace Shopware_6.Data.Singular
{
    using Newtonsoft.Json;
    using Shopware_6.Data.Base;
    using Shopware_6.Data.Interfaces;
    using Shopware_6.Data.Plural;
    using Shopware_6.Json;
    using System;

    public class ShopwareStateMachineObj : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonProperty("name")]
        public string Name = "";

        [JsonProperty("technicalName")]
        public string TechnischerName = "";

        /// <summary>
        /// The id goes through CompressedGuidConverter when read from or written to JSON, not
        /// through plain Guid handling.
        /// </summary>
        [JsonProperty("stateMachineId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid StateMachineId;

        /// <summary>
        /// Typed as object, so the translated block is kept without mapping its fields.
        /// </summary>
        [JsonProperty("translated")]
        public object Translated;
        [JsonIgnore]
        public const string className = "ShopwareStateMachineObj";
        public const string StaticApiAlias = "state-machine";
        public const string StaticKeyAlias = "state_machine";
        public const string StaticOid = "stateMachineId";
        [JsonIgnore]
        public int CacheRefresh => ShopwareStateMachineObjs.CacheRefresh;
        [JsonIgnore]
        public override CacheMode Cache => ShopwareStateMachineObjs.CacheMode;
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;


        /// <summary>
        /// Returns false without contacting the API, as do the three save overrides below.
        /// </summary>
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

        /// <summary>
        /// Hands the id to Cacher together with the shared refresh interval, which yields either
        /// the cached object or a reloaded one.
        /// </summary>
        public static ShopwareStateMachineObj Laden(Guid? ID)
        {
            return Cacher<ShopwareStateMachineObj>.GetCachedValue_or_Reload(ID, ShopwareStateMachineObjs.CacheRefresh);
        }
    }
}
