/*
 * Describes a country state as read from the API, tied to its country by LandId. Instances come
 * from Laden, which asks the shared Cacher for the id and passes the refresh setting from
 * Bundesländer. Save and delete return false, so states are only read. ToString yields the name
 * for display.
 */
using Newtonsoft.Json;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;


using Shopware_API_Base;
using Shopware_6.Data.Shopware.ExtensionMethods;
using static Shopware_6.Data.Singular.Regel.ModulTyp;

namespace Shopware_6.Data.Singular
{
    public class Bundesland : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonProperty("name")]
        public string Name = "";
        [JsonProperty("countryId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid LandId;
        /// <summary>
        /// Nullable so that a missing or null JSON value stays distinguishable from false.
        /// </summary>
        [JsonProperty("active")]
        public bool? Aktiv;
        [JsonIgnore]
        public const string className = "Bundesland";
        [JsonProperty("shortCode")]
        public string Kurzzeichen;
        [JsonIgnore]
        public override CacheMode Cache => Bundesländer.CacheMode;
        [JsonIgnore]
        public int CacheRefresh => Bundesländer.CacheRefresh;
        /// <summary>
        /// <see cref="StaticApiAlias"/>
        /// </summary>
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        /// <summary>
        /// <see cref="StaticApiAlias"/>
        /// </summary>
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        public const string StaticApiAlias = "country-state";
        public const string StaticKeyAlias = "country_state";
        public const string StaticOid = "countryStateId";

        protected override bool Speichern_Modifizieren() => false;
        protected override bool Speichern_Neu() => false;

        public static Bundesland Laden(Guid? ID) => Cacher<Bundesland>.GetCachedValue_or_Reload(ID, Bundesländer.CacheRefresh);
        public override bool Löschen() => false;
        public override bool Speichern() => false;
        /// <summary>
        /// Can return null when the JSON set name to null, because the "" default is then
        /// overwritten; Hersteller instead falls back to "".
        /// </summary>
        public override string ToString() => Name;
    }
}
