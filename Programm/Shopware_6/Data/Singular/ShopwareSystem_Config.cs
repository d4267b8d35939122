/*
 * Wraps one entry of Shopware's system configuration: a key plus a JSON value of any shape. Static
 * shortcuts read well-known keys through ShopwareSystem_Config_Prlr.GetSystem_Config. The private
 * helpers getString and getGuid look up an entry and convert its value, yielding null when the
 * entry or its value is missing, and StandardSteuersatz and Shopname build on them. Cache settings
 * come from ShopwareSystem_Config_Prlr, and Laden resolves entries by id through the shared
 * Cacher.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using System;
using System.Linq;
using System.Net.Http;

namespace Shopware_6.Data.Singular
{
    public class ShopwareSystem_Config : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareSystem_Config);

        public const string StaticApiAlias = "system-config";

        public const string StaticOid = "id";

        [JsonProperty("configurationKey")]
        public string ConfigurationKey = "";
        /// <summary>
        /// Kept as JToken because the value may be a string, number, object or array depending on
        /// the key. Callers convert it with ToObject.
        /// </summary>
        [JsonProperty("configurationValue")]
        public JToken? ConfigurationValue;

        [JsonProperty("salesChannel")]
        public JValue? SalesChannel;

        [JsonProperty("salesChannelId")]
        public string? SalesChannelId;

        [JsonIgnore]
        public static ShopwareSteuer? StandardSteuersatz
        {
            get
            {
                // Returns null both when the default-tax key is missing and when no tax in
                // Basics.Taxes carries the configured id.
                var id = getGuid("core.tax.defaultTaxRate");
                if (id is not null)
                    return Basics.Taxes.FirstOrDefault(t => t.Id == id);
                return null;
            }
        }

        [JsonIgnore]
        public int CacheRefresh => ShopwareSystem_Config_Prlr.CacheRefresh;

        [JsonIgnore]
        public override CacheMode Cache => ShopwareSystem_Config_Prlr.CacheMode;

        [JsonIgnore] public override string ApiAlias { get => StaticApiAlias; }

        /// <summary>
        /// Falls back to an empty string when the shop name entry or its value is absent.
        /// </summary>
        public static string Shopname { get => getString("core.basicInformation.shopName") ?? ""; }

        [JsonIgnore]
        public string UrlTerm { get => StaticApiAlias; }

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
            return ConfigurationKey;
        }

        private static string? getString(string Key)
        {
            return ShopwareSystem_Config_Prlr.GetSystem_Config(Key)?.ConfigurationValue?.ToObject<string>();
        }

        private static Guid? getGuid(string Key)
        {
            // ToObject<Guid> yields a Guid that the null-conditional chain lifts to Guid?, so a
            // missing entry gives null rather than a default Guid.
            return ShopwareSystem_Config_Prlr.GetSystem_Config(Key)?.ConfigurationValue?.ToObject<Guid>();
        }

        public static ShopwareSystem_Config? Laden(Guid? ID)
        {
            return Cacher<ShopwareSystem_Config>.GetCachedValue_or_Reload(ID, ShopwareSystem_Config_Prlr.CacheRefresh);
        }
    }
}
