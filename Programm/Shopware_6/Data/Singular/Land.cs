namespace Shopware_6.Data.Singular
{
    using System;
    using Newtonsoft.Json;
    using Shopware_6.Data.Base;
    using Shopware_6.Data.Interfaces;
    using Shopware_6.Data.Plural;

    /// <summary>
    /// Storefront api/search/country.
    /// </summary>
    public class Land : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        /// <summary>
        /// className: Land - "Land".
        /// </summary>
        [JsonIgnore]
        public const string className = "Land";

        /// <summary>
        /// ApiAlias: country - "country".
        /// </summary>
        public const string StaticApiAlias = "country";

        /// <summary>
        /// OidAlias: countryId - *const string StaticOid* - "countryId".
        /// </summary>
        public const string StaticOid = "countryId";

        /// <summary>
        /// ApiAlias: country - "country".
        /// </summary>
        public const string StaticKeyAlias = "country";

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("active")]
        public bool? Aktiv;

        /// <summary>
        /// Field.
        /// Liefert den Namen des LAndes.
        /// </summary>
        [JsonProperty("name")]
        public string Name;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("shippingAvailable")]
        public bool? VersandMöglich;

        /// <summary>
        /// Field.
        /// ISO-Code des Landes.
        /// </summary>
        [JsonProperty("iso")]
        public string IsoCode;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("iso3")]
        public string Iso3Code;

        /// <summary>
        /// Liefert den Cache-Type dieses Objektes.
        /// </summary>
        [JsonIgnore]
        public override CacheMode Cache => Länder.CacheMode;

        /// <summary>
        /// Liefert die Dauer im Cache.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int CacheRefresh => Länder.CacheRefresh;

        /// <inheritdoc/>
        [Newtonsoft.Json.JsonIgnore]
        public override string ApiAlias => "country";

        /// <summary>
        /// Liefert die Abrufphrase.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string UrlTerm => "country";

        /// <inheritdoc/>
        public override bool Löschen()
        {
            // Countries are reference data; delete and save always return false.
            return false;
        }

        /// <inheritdoc/>
        public override bool Speichern()
        {
            return false;
        }

        /// <inheritdoc/>
        protected override bool Speichern_Modifizieren()
        {
            return false;
        }

        /// <inheritdoc/>
        protected override bool Speichern_Neu()
        {
            return false;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Name may be null when the JSON omitted it, so an empty string is returned instead.
            return this.Name ?? "";
        }

        /// <summary>
        /// Liefert ein Länder-Objekt.
        /// </summary>
        /// <param name="ID">Bei null wird ein null-Objekt zurückgeliefert.</param>
        /// <returns>Länder-Objekt.</returns>
        public static Land? Laden(Guid? ID)
        {
            // A null ID returns null, per the parameter doc; otherwise the cached country or a
            // reload after Länder.CacheRefresh.
            return Shopware_6.Data.Base.Cacher<Land>.GetCachedValue_or_Reload(ID, Länder.CacheRefresh);
        }
    }
}
