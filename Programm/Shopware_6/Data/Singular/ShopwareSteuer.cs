/*
 * Maps a Shopware tax entry, its name and rate, from JSON. Its cache mode and refresh interval
 * come from the static settings of ShopwareSteuern. Laden resolves an instance by id through the
 * shared Cacher and reloads when needed, and the persistence overrides only return false.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using System;
using System.Net.Http;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// <seealso cref="https://shopware.stoplight.io/docs/admin-api/e536452ef5350-search-tax-listing"/>
    /// </summary>
    public class ShopwareSteuer : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        [JsonIgnore]
        public const string className = nameof(ShopwareSteuer);

        public const string StaticApiAlias = "tax";

        public const string StaticOid = "taxId";

        [JsonProperty("name")]
        public string Name = "";

        /// <summary>
        /// Read from the JSON property taxrate as a percentage, for example 19 for a 19 % rate,
        /// which ToString prints with two decimals.
        /// </summary>
        [JsonProperty("taxrate")]
        public decimal Steuersatz;

        [JsonIgnore]
        public int CacheRefresh
            => ShopwareSteuern.CacheRefresh;

        [JsonIgnore]
        public override CacheMode Cache
            => ShopwareSteuern.CacheMode;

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
            // N2 formats with the current culture, so a tax named Standard with rate 19 reads
            // "Standard / 19,00 %" under a German culture and "Standard / 19.00 %" under an
            // English one.
            return $"{Name} / {Steuersatz:N2} %";
        }

        public static ShopwareSteuer Laden(Guid? ID)
        {
            return Cacher<ShopwareSteuer>.GetCachedValue_or_Reload(ID, ShopwareSteuern.CacheRefresh);
        }
    }
}
