/*
 * Represents a customer address read from the admin API. Country, state and salutation are kept as
 * ids and resolved on access through the Laden methods of the related types. The account type
 * stays private and is exposed only as the Gewerblich flag. Caching is off, saving reports false
 * and deleting throws.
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
    /// <summary>
    /// Shopware Kundenadresse
    /// </summary>
    /// <remarks>https://developer.shopware.com/docs/resources/admin-openapi/#tag/customer-address</remarks>
    public class ShopwareKundenadresse : Timestamps_CU, IObjectLoaderSupport
    {
        #region Felder

        #region JSON Mapping

        [JsonProperty("salutationId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? AnredeId;

        [JsonProperty("countryStateId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? BundeslandId;

        /// <summary>
        /// Non-nullable, so an absent customerId leaves Guid.Empty.
        /// </summary>
        [JsonProperty("customerId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid KundeId;

        [JsonProperty("countryId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid LandId;

        [JsonProperty("guest")]
        public bool Gast;

        #endregion JSON Mapping

        #region Klasseneigene Felder

        /// <summary>
        /// Reference value for Gewerblich; only this exact string counts as a private account.
        /// </summary>
        private const string _private = "private";

        #region BOOL
        /// <summary>
        /// Defaults to true, so an address whose JSON has no active value is treated as active.
        /// </summary>
        [JsonProperty("active")]
        public bool Aktiv = true;

        /// <summary>
        /// Private yet mapped by its JsonProperty, so it is read from and written to JSON; it stays
        /// private when the JSON carries no account type.
        /// </summary>
        [JsonProperty("accountType")]
        private string accountType = "private";

        [JsonProperty("department")]
        public string? Abteilung;

        #endregion BOOL
        [JsonProperty("additionalAddressLine1")]
        public string? Adresszusatz1;

        [JsonProperty("additionalAddressLine2")]
        public string? Adresszusatz2;

        /// <summary>ClassName</summary>
        /// <value>"ShopwareKundenadresse"</value>
        [JsonIgnore]
        public const string className = "ShopwareKundenadresse";

        [JsonProperty("company")]
        public string? Firma;

        [JsonProperty("lastName")]
        public string Nachname = "";

        /// <summary>API-ALIAS von Shopware für die Sicht</summary>
        /// <value>customer-address</value>
        public const string StaticApiAlias = "customer-address";

        [JsonProperty("zipcode")]
        public string PLZ = "";

        [JsonProperty("city")]
        public string Stadt = "";

        [JsonProperty("street")]
        public string Strasse = "";

        [JsonProperty("phoneNumber")]
        public string? Telefon;

        [JsonProperty("title")]
        public string? Titel;

        [JsonProperty("firstName")]
        public string Vorname = "";

        [JsonProperty("vatIds")]
        private string? VAT_IDs = null;

        #endregion Klasseneigene Felder

        #endregion Felder

        #region Eigenschaften

        /// <summary>
        /// Returns null without a lookup when no state id is set; otherwise returns the result of
        /// ShopwareBundesland.Laden.
        /// </summary>
        public ShopwareBundesland? Bundesland
        {
            get
            {
                if (BundeslandId.HasValue)
                {
                    return ShopwareBundesland.Laden(BundeslandId);
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Looks up LandId through ShopwareLand.Laden on every read; an absent countryId means
        /// Guid.Empty is looked up.
        /// </summary>
        public ShopwareLand Land
        {
            get
            {
                return ShopwareLand.Laden(LandId)!;
            }
        }

        /// <summary>
        /// Hands the nullable id straight to ShopwareAnrede.Laden, whereas Bundesland tests for a
        /// value first.
        /// </summary>
        [JsonIgnore]
        public ShopwareAnrede? Anrede => ShopwareAnrede.Laden(AnredeId);

        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;

        /// <summary>
        /// Anything other than exactly private counts as business, including null, empty or
        /// differently cased values; e.g. business gives true and private gives false.
        /// </summary>
        [JsonIgnore]
        public bool Gewerblich => accountType != _private;

        #endregion Eigenschaften

        #region Methoden

        /// <value>customer-address</value>
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// API Sicht
        /// </summary>
        public string UrlTerm => StaticApiAlias;

        #endregion Methoden

        #region Überschreibbare Methoden

        /// <summary>
        /// Deleting throws NotImplementedException, and the save methods below only return false.
        /// </summary>
        public override bool Löschen() => throw new NotImplementedException();

        public override bool Speichern() => false;

        /// <summary>
        ///   +2.) Bei einem existierenden Objekte für die OID, für alle , nur noch Änderungen an die Webshop-API
        /// </summary>
        protected override bool Speichern_Modifizieren() => false;

        /// <summary>
        ///   +1.) Bei einem neuen Objekte, für alle, Anlegen, komplett an Api Übertragen
        /// </summary>
        protected override bool Speichern_Neu() => false;

        #endregion Überschreibbare Methoden

    }
}
