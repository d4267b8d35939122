/*
 * Plain shapes that Json.NET fills from the server's feedback option list. The JsonProperty
 * attributes map the snake_case JSON keys onto these properties, and Optionen starts as an empty
 * list rather than null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Forms.Hilfe.Services.Models
{
    public class FeedbackOptionen
    {
        [JsonProperty("options")]
        public List<FeedbackOption> Optionen { get; set; } = new List<FeedbackOption>();
    }

    public class FeedbackOption
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("active")]
        public bool Aktiv { get; set; }

        [JsonProperty("comment_required")]
        public bool KommentarPflicht { get; set; }
    }
}
