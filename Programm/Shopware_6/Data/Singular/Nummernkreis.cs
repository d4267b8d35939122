/*
 * Maps a number range, alias "number-range", with its pattern, start value, type, state and
 * sales-channel assignments as read from JSON. Typ and Status arrive inline when the JSON includes
 * them, and caching follows the settings in Nummernkreise.
 */
using System;
using Newtonsoft.Json;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Mit Nummernkeisen kann man Belegungen in Shopware generieren.
    /// </summary>
    public class Nummernkreis : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region field

        /// <summary>
        /// Muster and Name start as empty strings and the sales-channel array as an empty array, so
        /// a new instance has no nulls in them until JSON sets them.
        /// </summary>
        [JsonProperty("pattern")] 
        public string Muster = "";

        [JsonProperty("name")] 
        public string Name = "";

        [JsonProperty("typeId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid TypId;

        [JsonIgnore] 
        public const string className = nameof(Nummernkreis);

        public const string StaticApiAlias = "number-range";

        public const string StaticKeyAlias = "numberRanges";

        public const string StaticOid = "numberRangeId";

        /// <summary>
        /// The elements are NummernkreisVerkaufsKanal, which derives from this class, so each one
        /// carries every Nummernkreis field, including its own copy of this array.
        /// </summary>
        [JsonProperty("numberRangeSalesChannels")] 
        public NummernkreisVerkaufsKanal[] NummernKreiseVerkaufsKanäle = Array.Empty<NummernkreisVerkaufsKanal>();

        
        [JsonProperty("type")] 
        public NummernkreisTyp Typ;

        [JsonProperty("state")] 
        public NumberRangeState Status;

        [JsonProperty("global")] 
        public bool Global;

        [JsonProperty("start")] 
        public long Start;

        #endregion

        [JsonIgnore] public override CacheMode Cache => Nummernkreise.CacheMode;

        [JsonIgnore] public int CacheRefresh => Nummernkreise.CacheRefresh;

        [JsonIgnore] public override string ApiAlias => StaticApiAlias;

        [JsonIgnore] public string UrlTerm => StaticApiAlias;
    }
}
