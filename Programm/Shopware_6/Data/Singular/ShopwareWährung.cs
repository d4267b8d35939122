/*
 * Maps a Shopware currency with its names, symbol, ISO code and conversion factor. Cache mode and
 * refresh interval come from the static settings of ShopwareWährungen. Laden resolves a currency
 * by id through the shared Cacher and reloads when needed; ShopwareVerkaufskanal uses it for its
 * default currency. The persistence overrides return false.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular
{
    public class ShopwareWährung : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareWährung);

        public const string StaticApiAlias = "currency";

        /// <summary>
        /// Equal to StaticApiAlias here. For multi-word entities such as shipping_method, the key
        /// alias uses underscores where the API alias has hyphens.
        /// </summary>
        public const string StaticKeyAlias = "currency";

        public const string StaticOid = "currencyId";

        [JsonProperty("name")]
        public string Name = "";

        [JsonProperty("shortName")]
        public string Kurzname = "";

        [JsonProperty("factor")]
        public decimal Umrechnungsfaktor;

        [JsonProperty("symbol")]
        public string Währungszeichen = "";

        [JsonProperty("isoCode")]
        public string IsoCode = "";

        /// <summary>
        /// Both rounding settings are kept as raw JObject, so their inner fields are not mapped and
        /// must be read by key.
        /// </summary>
        [JsonProperty("totalRounding")]
        public Newtonsoft.Json.Linq.JObject? totalRounding;

        [JsonProperty("itemRounding")]
        public Newtonsoft.Json.Linq.JObject? itemRounding;

        [JsonIgnore]
        public int CacheRefresh
            => ShopwareWährungen.CacheRefresh;

        [JsonIgnore]
        public override CacheMode Cache
            => ShopwareWährungen.CacheMode;

        [JsonIgnore] public override string ApiAlias { get => StaticApiAlias; }

        [JsonIgnore] public string UrlTerm { get => StaticApiAlias; }

        public override bool Löschen()
        {
            return false;
        }

        public override bool Speichern()
        {
            return false;
        }

        protected override bool Speichern_Modifizieren()
        {
            return false;
        }

        protected override bool Speichern_Neu()
        {
            return false;
        }

        public override string ToString()
        {
            return Name;
        }

        public static ShopwareWährung Laden(Guid? ID)
        {
            return Cacher<ShopwareWährung>.GetCachedValue_or_Reload(ID, ShopwareWährungen.CacheRefresh);
        }
    }
}
