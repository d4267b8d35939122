/*
 * Maps the state of a number range: the last value issued and the range it belongs to, both as an
 * ID and as a nested Nummernkreis. The class has no load or save overrides and no ApiAlias
 * override of its own, so those come from the base type.
 */
using System;
using Newtonsoft.Json;
using Shopware_6.Base.DatenbankVerbindungs;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;



namespace Shopware_6.Data.Singular
{
    public class NumberRangeState : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region field

        public const string className = nameof(NumberRangeState);

        [JsonProperty("numberRange")] public Nummernkreis Nummernkreis;

        [JsonProperty("numberRangeId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid NummernkreisId;

        /// <summary>
        /// Int64, so counters beyond the int range still fit.
        /// </summary>
        [JsonProperty("lastValue")] public Int64 LetzterWert;

        public new const string StaticApiAlias = "numberRangeState";

        #endregion

        #region Constructor

        #endregion

        #region properties

        public override CacheMode Cache => Nummernkreise.CacheMode;

        [JsonIgnore] public int CacheRefresh => Regeln.CacheRefresh;

        [JsonIgnore] public string UrlTerm => StaticApiAlias;

        #endregion
    }
}
