/*
 * Represents a Shopware customer read from the admin API, with name fields, account type, address
 * ids and a salutation id. Derived members resolve these ids on access: the salutation through the
 * cache, and the billing and shipping addresses through AdminApi_Loader on every get. Vollname
 * combines salutation, title and name and also serves as ToString. Deleting and saving always
 * report false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Shopware Kunde
    /// </summary>
    /// <remarks>https://developer.shopware.com/docs/resources/admin-openapi/#tag/customer</remarks>
    public class ShopwareKunde : Timestamps_CU, IObjectLoaderSupport, ICacher
    {
        #region Felder

        #region JSON Mapping

        [JsonProperty("salutationId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid? AnredeId;

        /// <summary>
        /// Read without CompressedGuidConverter, unlike the salutation id; RechnungsAdresse loads
        /// the address behind it.
        /// </summary>
        [JsonProperty("defaultBillingAddressId")]
        public Guid ReAdrId;

        [JsonProperty("defaultShippingAddressId")]
        public Guid VsAdrId;

        [JsonProperty("vatIds")]
        public JArray? VAT_IDs;

        #region Date

        [JsonProperty("birthday")]
        public DateTime? Geburtstag;

        #endregion Date

        #region BOOL

        [JsonProperty("active")]
        public bool Aktiv;

        [JsonProperty("guest")]
        public bool Gast;

        #endregion BOOL

        #endregion JSON Mapping

        #region Klasseneigene Felder

        [JsonProperty("email")]
        public string Email = "";

        [JsonProperty("company")]
        public string Firma = "";

        [JsonProperty("accountType")]
        public string KontoTyp = "";

        [JsonProperty("customerNumber")]
        public string Kundennummer = "";

        [JsonProperty("lastName")]
        public string Nachname = "";

        [JsonProperty("firstName")]
        public string Vorname = "";

        [JsonProperty("title")]
        public string? Titel;

        /// <summary>ClassName</summary>
        /// <value>"ShopwareKunde"</value>
        [JsonIgnore]
        public const string className = "ShopwareKunde";

        /// <summary>API-ALIAS von Shopware für die Sicht</summary>
        /// <value>customer</value>
        public const string StaticApiAlias = "customer";

        public const string StaticGewerblich = "business";

        public const string StaticOid = "customerId";

        #endregion Klasseneigene Felder

        #endregion Felder

        #region Eigenschaften

        /// <summary>
        /// Null when no salutation id is set; otherwise the cached salutation for that id.
        /// </summary>
        [JsonIgnore]
        public ShopwareAnrede? Anrede => AnredeId.HasValue ? Cacher<ShopwareAnrede>.GetCachedValue(AnredeId.Value) : null;

        /// <returns><see cref="AdminApi_Loader.Load{T}(Guid?, int)"/></returns>
        [JsonIgnore]
        public ShopwareKundenadresse? RechnungsAdresse
        {
            // The result is not kept in the object, so each read calls the loader again;
            // VersandAdresse works the same way with VsAdrId.
            get => AdminApi_Loader.Load<ShopwareKundenadresse>(ReAdrId);
        }

        /// <returns><see cref="AdminApi_Loader.Load{T}(Guid?, int)"/></returns>
        [JsonIgnore]
        public ShopwareKundenadresse? VersandAdresse
        {
            get => AdminApi_Loader.Load<ShopwareKundenadresse>(VsAdrId);
        }

        [JsonIgnore]
        public override CacheMode Cache => ShopwareKunden.CacheMode;

        /// <summary>
        /// Exact, case-sensitive match on business; an empty or any other account type gives false.
        /// </summary>
        [JsonIgnore]
        public bool Gewerblich => KontoTyp == StaticGewerblich;

        #endregion Eigenschaften

        #region Methoden

        [JsonIgnore]
        public int CacheRefresh => ShopwareKunden.CacheRefresh;

        /// <value>customer</value>
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// Trim removes the gap when one part is empty, e.g. Vorname Max with an empty Nachname
        /// gives Max.
        /// </summary>
        [JsonIgnore]
        public string Name => (Vorname + " " + Nachname).Trim();

        /// <summary>
        /// API Sicht
        /// </summary>
        [JsonIgnore]
        public string UrlTerm => StaticApiAlias;

        /// <summary>
        /// With a null Anrede and Titel, the two leading spaces are trimmed and only Name remains.
        /// A salutation without a title leaves two spaces before Name, because Trim clears only the
        /// outer ends.
        /// </summary>
        [JsonIgnore]
        public string Vollname => $"{Anrede} {Titel} {Name}".Trim();

        /// <summary>
        /// Lade einen Kunden
        /// </summary>
        public static ShopwareKunde? Laden(Guid? ID, bool Force = false) => Cacher<ShopwareKunde>.GetCachedValue_or_Reload(ID, Force ? -1 : ShopwareKunden.CacheRefresh);

        #endregion Methoden

        #region Überschreibbare Methoden

        /// <summary>
        /// Customers are not deleted or saved from here; both methods return false.
        /// </summary>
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
        /// Printing a customer therefore shows salutation, title and name.
        /// </summary>
        public override string ToString() => Vollname;

        #endregion Überschreibbare Methoden
    }
}
