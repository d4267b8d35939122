/*
 * Holds the id, name and technical name of a state machine state as plain JSON-mapped data with
 * CacheMode.None. Unlike ShopwareStateMachineStateObj, the name fields stay null when absent, and
 * delete and the save hooks simply return false.
 */
using Newtonsoft.Json;

using Shopware_6.Data.Base;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    public class ShopwareStateMachineStateX : Timestamps_CU
    {
        [JsonProperty("stateMachineId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public  System.Guid StateMachineId;

        [JsonProperty("name")]
        public string? Name;

        [JsonProperty("technicalName")]
        public string? TechnicalName;

        public override CacheMode Cache { get => CacheMode.None; }

        public override bool Löschen()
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
    }
}
