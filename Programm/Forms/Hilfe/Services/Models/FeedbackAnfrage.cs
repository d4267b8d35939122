/*
 * Carries one rating of a given answer as JSON, linking it by answer id to the question, the
 * answer text, an optional comment, the user and the mandant.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Forms.Hilfe.Services.Models
{
    public class FeedbackAnfrage
    {
        [JsonProperty("answer_id")]
        public string AnswerId { get; set; }

        [JsonProperty("rating")]
        public string Rating { get; set; }

        [JsonProperty("question")]
        public string Question { get; set; }

        [JsonProperty("answer")]
        public string Answer { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("mandant")]
        public string Mandant { get; set; }

        /// <summary>
        /// A null list is left out of the JSON entirely rather than sent as null, while an empty
        /// list is still sent as an empty array.
        /// </summary>
        [JsonProperty("selected_status_codes", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> SelectedStatusCodes { get; set; }

        [JsonProperty("selected_status_labels", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> SelectedStatusLabels { get; set; }
    }
}
