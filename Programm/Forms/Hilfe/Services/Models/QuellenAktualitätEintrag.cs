/*
 * Describes one source by its name, its file and an optional modification time, and turns that
 * time into display text.
 */
using System;
using Newtonsoft.Json;

namespace Forms.Hilfe.Services.Models
{
    public class QuellenAktualitätEintrag
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("file")]
        public string File { get; set; }

        [JsonProperty("last_modified")]
        public DateTime? LastModified { get; set; }

        public string FormatiertesÄnderungsdatum
        {
            get
            {
                // A missing or null last_modified shows a fixed not-found message instead of a
                // date.
                if (!LastModified.HasValue)
                {
                    return "Datei nicht gefunden";
                }
                return LastModified.Value.ToString("dd.MM.yyyy HH:mm");
            }
        }
    }
}
