/*
 * Holds the reply to a status check, whose status text, LLM flag and error_type string come from
 * JSON.
 */
using Newtonsoft.Json;
using Forms.Hilfe.BildVerwaltung;

namespace Forms.Hilfe.Services.Models
{
    public class StatusAntwort
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("llm_available")]
        public bool LlmVerfügbar { get; set; }

        [JsonProperty("error_type")]
        public string ErrorType { get; set; }

        /// <summary>
        /// JSON ignores this property, so IstNormal reflects only what other code assigns here
        /// after the reply is read.
        /// </summary>
        [JsonIgnore]
        public ServerFehlerTyp FehlerTyp { get; set; }

        [JsonIgnore]
        public bool IstNormal
        {
            get { return FehlerTyp == ServerFehlerTyp.Keiner; }
        }
    }
}
