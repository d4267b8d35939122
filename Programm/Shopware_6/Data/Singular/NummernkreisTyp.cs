/*
 * Maps a number range type, alias "number-range-type", which lists the ranges of that type along
 * with its display and technical names. Caching follows Nummernkreise, the same settings the
 * ranges use.
 */
using Newtonsoft.Json;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;

namespace Shopware_6.Data.Singular
{
    public class NummernkreisTyp : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region field

        [JsonIgnore] 
        public const string className = nameof(Nummernkreis);

        /// <summary>
        /// Has no initializer, so Bereiche, like the sales-channel array below, stays null when the
        /// JSON omits it, unlike the empty array in Nummernkreis.
        /// </summary>
        [JsonProperty("numberRanges")]
        public Nummernkreis[] Bereiche;

        [JsonProperty("typeName")]
        public string Name = "";

        [JsonProperty("technicalName")]
        public string TechnischerName = "";

        public const string StaticApiAlias = "number-range-type";

        public const string StaticKeyAlias = "type";

        public const string StaticOid = "numberRangeTypeId";

        [JsonProperty("numberRangeSalesChannels")]
        public NummernkreisVerkaufsKanal[] NummernKreiseVerkaufsKanäle;

        
        [JsonProperty("state")]
        public NumberRangeState Status;

        [JsonProperty("global")]
        public bool Global;

        #endregion

        [JsonIgnore] public override CacheMode Cache => Nummernkreise.CacheMode;

        [JsonIgnore] public int CacheRefresh => Nummernkreise.CacheRefresh;

        [JsonIgnore] public override string ApiAlias => StaticApiAlias;

        [JsonIgnore] public string UrlTerm => StaticApiAlias;
    }
}
