using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Shopware Land
    /// </summary>
    /// <remarks>https://developer.shopware.com/docs/resources/admin-openapi/#tag/country</remarks>
    public class ShopwareLand : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Felder

        #region JSON Mapping

        #region BOOL

        /// <summary>
        /// Nullable so a response that omits the flag is distinguishable from false.
        /// </summary>
        [JsonProperty("active")]
        public bool? Aktiv;

        [JsonProperty("shippingAvailable")]
        public bool? VersandMöglich;

        #endregion BOOL

        [JsonProperty("iso")]
        public string? IsoCode;

        [JsonProperty("iso3")]
        public string? Iso3Code;

        #endregion JSON Mapping

        #region Klasseneigene Felder

        /// <summary>ClassName</summary>
        /// <value>"ShopwareLand"</value>
        [JsonIgnore]
        public const string className = "ShopwareLand";

        [JsonProperty("name")]
        public string? Name;

        /// <summary>API-ALIAS von Shopware für die Sicht</summary>
        /// <value>country</value>
        public const string StaticApiAlias = "country";

        /// <summary>Bezeichnung des Datenbank-Tabellen-Feldes, über welches sich das Objekt identifiziert</summary>
        public const string StaticKeyAlias = "country";

        public const string StaticOid = "countryId";

        #endregion Klasseneigene Felder

        #endregion Felder

        #region Eigenschaften

        /// <summary>
        /// Caching rules come from the plural collection so all countries share them.
        /// </summary>
        [JsonIgnore]
        public override CacheMode Cache => ShopwareLänder.CacheMode;

        [JsonIgnore]
        public int CacheRefresh => ShopwareLänder.CacheRefresh;

        #endregion Eigenschaften

        #region Methoden

        /// <value>country</value>
        [JsonIgnore]
        public override string ApiAlias => "country";

        /// <summary>
        /// API Sicht
        /// </summary>
        [JsonIgnore]
        public string UrlTerm => "country";

        #endregion Methoden

        #region Überschreibbare Methoden

        public override bool Löschen() => false;

        public override bool Speichern() => false;

        /// <summary>
        ///   +2.) Bei einem existierenden Objekte für die OID, für alle , nur noch Änderungen an die Webshop-API
        /// </summary>
        protected override bool Speichern_Modifizieren() => false;

        /// <summary>
        ///   +1.) Bei einem neuen Objekte, für alle, Anlegen, komplett an Api Übertragen
        /// </summary>
        protected override bool Speichern_Neu() => false;

        /// <summary>
        /// Never returns null, which keeps display bindings working for unnamed countries.
        /// </summary>
        public override string ToString() => Name ?? "";

        #endregion Überschreibbare Methoden

        #region statische Methoden

        /// <summary>
        /// Served from cache unless older than the countries' refresh interval.
        /// </summary>
        public static ShopwareLand? Laden(Guid? ID) => Cacher<ShopwareLand>.GetCachedValue_or_Reload(ID, ShopwareLänder.CacheRefresh);

        #endregion statische Methoden
    }
}
