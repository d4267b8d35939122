/*
 * Wraps the JSON "sources" array, with one QuellenAktualitätEintrag per source.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Forms.Hilfe.Services.Models
{
    public class QuellenAktualitätAntwort
    {
        [JsonProperty("sources")]
        public List<QuellenAktualitätEintrag> Sources { get; set; }
    }
}
