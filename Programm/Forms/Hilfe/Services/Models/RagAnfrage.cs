/*
 * Builds the JSON body of a question from the message text, the number of documents sent under "k"
 * and an optional conversation id.
 */
using Newtonsoft.Json;

namespace Forms.Hilfe.Services.Models
{
    public class RagAnfrage
    {
        [JsonProperty("message")]
        public string Nachricht { get; set; }

        /// <summary>
        /// When this is null, the conversation_id key is left out of the JSON entirely.
        /// </summary>
        [JsonProperty("conversation_id", NullValueHandling = NullValueHandling.Ignore)]
        public string ConversationId { get; set; }

        [JsonProperty("k")]
        public int AnzahlDokumente { get; set; }

        public RagAnfrage(string nachricht, int anzahlDokumente, string conversationId = null)
        {
            Nachricht = nachricht;
            AnzahlDokumente = anzahlDokumente;
            ConversationId = conversationId;
        }
    }
}
