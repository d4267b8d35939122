/*
 * Holds the reply to a feedback post, which is a success flag plus an error text.
 */
using Newtonsoft.Json;

namespace Forms.Hilfe.Services.Models
{
    public class FeedbackAntwort
    {
        [JsonProperty("success")]
        public bool Erfolg { get; set; }

        [JsonProperty("error")]
        public string Fehler { get; set; }
    }
}
