/*
 * Models both the complete JSON answer and the pieces of a streamed answer. RagAntwort is filled
 * from JSON and then judged by IstHtmlAntwort and HatAntwort. Each Rag*Daten class maps one kind
 * of stream payload. RagStreamEreignis gathers their fields, plus an optional full RagAntwort,
 * into one event record with a type.
 */
using System;
using System.Collections.Generic;
using Forms.Hilfe.BildVerwaltung;
using Newtonsoft.Json;

namespace Forms.Hilfe.Services.Models
{
    public class QuellenAnzeige
    {
        [JsonProperty("lines")]
        public List<string> Zeilen { get; set; }
    }

    public class RagAntwort
    {
        [JsonProperty("success")]
        public bool Erfolg { get; set; }

        [JsonProperty("answer_id")]
        public string AnswerId { get; set; }

        [JsonProperty("answer")]
        public string Antwort { get; set; }

        [JsonProperty("antwort")]
        private string LegacyAntwort
        {
            set
            {
                if (string.IsNullOrWhiteSpace(Antwort))
                {
                    Antwort = value;
                }
            }
        }

        [JsonProperty("conversation_id")]
        public string ConversationId { get; set; }

        [JsonProperty("retrieved_docs")]
        public int GefundeneDokumente { get; set; }

        [JsonProperty("source_display")]
        public QuellenAnzeige QuellenAnzeige { get; set; }

        [JsonProperty("error")]
        public string Fehler { get; set; }

        [JsonProperty("error_type")]
        public string ErrorType { get; set; }

        /// <summary>
        /// This has no JsonProperty attribute, so Newtonsoft matches it by its own property name
        /// rather than from error_type.
        /// </summary>
        public ServerFehlerTyp FehlerTyp { get; set; }

        [JsonProperty("contentType")]
        public string ContentType { get; set; }

        [JsonProperty("html")]
        public string Html { get; set; }

        public bool IstHtmlAntwort
        {
            get
            {
                // Both conditions must hold. "TEXT/HTML" matches because the comparison ignores
                // case, but "text/html; charset=utf-8" does not match, and an empty Html body also
                // fails.
                return
                    string.Equals(ContentType, "text/html", StringComparison.OrdinalIgnoreCase) &&
                    !string.IsNullOrWhiteSpace(Html);
            }
        }

        public bool HatAntwort
        {
            get
            {
                // A failed response never counts, even when it carries text. A successful one
                // counts when it has nonblank text or a valid HTML body.
                return Erfolg && (!string.IsNullOrWhiteSpace(Antwort) || IstHtmlAntwort);
            }
        }
    }

    public class RagStreamEreignis
    {
        public RagStreamEreignisTyp Typ { get; set; }
        public string AnswerId { get; set; }
        public string ConversationId { get; set; }
        public string Text { get; set; }
        public string Html { get; set; }
        public RagAntwort Antwort { get; set; }
        public string Fehler { get; set; }
        public ServerFehlerTyp FehlerTyp { get; set; }
    }

    public class RagStreamStartDaten
    {
        [JsonProperty("answer_id")]
        public string AnswerId { get; set; }

        [JsonProperty("conversation_id")]
        public string ConversationId { get; set; }

        [JsonProperty("retrieved_docs")]
        public int RetrievedDocs { get; set; }
    }

    public class RagStreamChunkDaten
    {
        [JsonProperty("text")]
        public string Text { get; set; }
    }

    public class RagStreamFehlerDaten
    {
        [JsonProperty("error")]
        public string Fehler { get; set; }

        [JsonProperty("error_type")]
        public string ErrorType { get; set; }

        [JsonProperty("conversation_id")]
        public string ConversationId { get; set; }
    }

    public class RagStreamParagraphHtmlDaten
    {
        [JsonProperty("html")]
        public string Html { get; set; }

        [JsonProperty("paragraph_html")]
        public string ParagraphHtml { get; set; }
    }
}
