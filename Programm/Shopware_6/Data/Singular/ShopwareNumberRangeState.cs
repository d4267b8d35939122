/*
 * Maps the shop's number-range records onto plain classes through Newtonsoft.Json: a range, its
 * type, its current state and its sales-channel link. The JSON keys are bound to fields, and
 * CompressedGuidConverter reads the id fields. The records nest inside each other, so one response
 * can fill a small graph: a range holds its type and state, and a type lists its ranges,
 * sales-channel links and state. All four classes read their cache mode from
 * ShopwareNummernkreise.CacheMode. No class here sends or loads anything itself.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using static Shopware_6.Data.Filter.DataFilterHelper;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Current state of a number range. LetzterWert holds the last value the shop handed out.
    /// </summary>
    public class ShopwareNumberRangeState : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Constructors
        [JsonIgnore]
        public const string className = "ShopwareNumberRangeState";
        #endregion

        #region Properties
        /// <summary>
        /// Filled only when the response nests the range object. NummernkreisId carries the id as a
        /// separate key.
        /// </summary>
        [JsonProperty("numberRange")]
        public ShopwareNummernkreis Nummernkreis;
        [JsonProperty("numberRangeId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid NummernkreisId;

        [JsonProperty("lastValue")]
        public long LetzterWert;

        /// <summary>
        /// UrlTerm returns this value. This class does not override ApiAlias.
        /// </summary>
        [JsonIgnore]
        public const string StaticApiAlias = "numberRangeState";

        [JsonIgnore]
        public override CacheMode Cache => ShopwareNummernkreise.CacheMode;
        /// <summary>
        /// The refresh value comes from ShopwareRegeln, while the cache mode above comes from
        /// ShopwareNummernkreise, so changing one of these settings leaves the other alone.
        /// </summary>
        [JsonIgnore]
        public int CacheRefresh => ShopwareRegeln.CacheRefresh;
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;
        #endregion
    }

    /// <summary>
    /// Number range under the "number-range" alias. Muster and Start come from the shop, and Status
    /// carries its last used value.
    /// </summary>
    public class ShopwareNummernkreis : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Constructors
        [JsonIgnore]
        public const string className = "ShopwareNummernkreis";
        [JsonIgnore]
        public const string StaticApiAlias = "number-range";
        [JsonIgnore]
        public const string StaticKeyAlias = "numberRanges";
        [JsonIgnore]
        public new const string StaticOid = "numberRangeId";
        #endregion

        #region Properties

        [JsonProperty("name")]
        public string Name = "";
        /// <summary>
        /// Starts as an empty array, so it is never null when the key is absent from the JSON or
        /// the object is built in code.
        /// </summary>
        [JsonProperty("numberRangeSalesChannels")]
        public ShopwareNummernkreisVerkaufsKanal[] NummernKreiseVerkaufsKanäle = Array.Empty<ShopwareNummernkreisVerkaufsKanal>();
        [JsonProperty("pattern")]
        public string Muster = "";
        [JsonProperty("type")]
        public ShopwareNummernkreisTyp Typ;
        [JsonProperty("typeId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid TypId;
        /// <summary>
        /// Stays null when the response does not nest the state object.
        /// </summary>
        [JsonProperty("state")]
        public ShopwareNumberRangeState Status;

        [JsonProperty("global")]
        public bool Global;

        /// <summary>
        /// The first number of the range, stored apart from the text pattern in Muster.
        /// </summary>
        [JsonProperty("start")]					// StartNummer
        public long Start;					// StartNummer

        [JsonIgnore]
        public override CacheMode Cache => ShopwareNummernkreise.CacheMode;
        [JsonIgnore]
        public int CacheRefresh => ShopwareNummernkreise.CacheRefresh;
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;
        #endregion
    }

    /// <summary>
    /// Number range type, such as the kind of document a range numbers. It is reached through
    /// ShopwareNummernkreis.Typ under the key "type".
    /// </summary>
    public class ShopwareNummernkreisTyp : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Constructors
        [JsonIgnore]
        public const string className = "ShopwareNummernkreis";
        [JsonIgnore]
        public const string StaticApiAlias = "number-range-type";
        [JsonIgnore]
        public const string StaticKeyAlias = "type";
        [JsonIgnore]
        public new const string StaticOid = "numberRangeTypeId";
        #endregion

        #region Properties

        [JsonProperty("typeName")]
        public string Name = "";
        [JsonProperty("technicalName")]
        public string TechnischerName = "";
        /// <summary>
        /// These arrays have no initializer, unlike those on ShopwareNummernkreis, so they stay
        /// null when their keys are absent.
        /// </summary>
        [JsonProperty("numberRanges")]
        public ShopwareNummernkreis[] Bereiche;
        [JsonProperty("numberRangeSalesChannels")]
        public ShopwareNummernkreisVerkaufsKanal[] NummernKreiseVerkaufsKanäle;
        [JsonProperty("state")]
        public ShopwareNumberRangeState Status;

        [JsonProperty("global")]
        public bool Global;

        [JsonIgnore]
        public override CacheMode Cache => ShopwareNummernkreise.CacheMode;
        [JsonIgnore]
        public int CacheRefresh => ShopwareNummernkreise.CacheRefresh;
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        #endregion
    }

    /// <summary>
    /// Sales-channel link for a number range. It inherits all fields of ShopwareNummernkreis and
    /// only hides the API constants with its own alias, key and id name.
    /// </summary>
    public class ShopwareNummernkreisVerkaufsKanal : ShopwareNummernkreis
    {
        #region Constructors
        #endregion

        #region Properties
        /// <summary>
        /// These constants only hide the base ones, and the inherited ApiAlias override still reads
        /// ShopwareNummernkreis.StaticApiAlias. For example, ApiAlias on an instance of this class
        /// gives "number-range", not "number-range-sales-channel". Only code that names this class
        /// directly sees the values here.
        /// </summary>
        [JsonIgnore]
        public new const string StaticApiAlias = "number-range-sales-channel";
        [JsonIgnore]
        public new const string StaticKeyAlias = "numberRangeSalesChannels";
        [JsonIgnore]
        public new const string StaticOid = "numberRangeSalesChannelId";
        #endregion
    }
}
