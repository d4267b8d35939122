/*
 * Maps the customer snapshot stored with an order, as returned under the "order-customer" API
 * alias, onto fields with German names. The class is query-only: Speichern and both save variants
 * return false without sending a request.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Newtonsoft.Json;
using Shopware_6.Json;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Shopware_6.Data.Singular
{
    public class ShopwareOrderCustomer : Timestamps_CU
    {
        #region Constructors
        [JsonIgnore]
        public const string className = "ShopwareOrderCustomer";
        #endregion

        #region Fields
        [JsonProperty("customerId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid KundeId;
        /// <summary>
        /// Not part of the JSON, so deserialization leaves it null; it holds a value only if other
        /// code assigns one.
        /// </summary>
        [JsonIgnore]
        public ShopwareKunde Kunde;
        /// <summary>
        /// Non-nullable, so a response without "orderDateTime" leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("orderDateTime")]
        public DateTime Bestellt;
        [JsonProperty("salutation")]
        public string Anrede;
        [JsonProperty("email")]
        public string Email;
        [JsonProperty("company")]
        public string Firma;
        [JsonProperty("customerNumber")]
        public string KundenNummer;
        [JsonProperty("lastName")]				// Shopware V6.3: Nachname des Kunden
        public string Nachname;
        [JsonProperty("remote_address")]
        public string remote_address;
        [JsonProperty("title")]
        public string Title;
        [JsonProperty("firstName")]				// Shopware V6.3: Vorname des Kunden
        public string Vorname;
        #endregion

        #region Properties
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        /// <summary>
        /// Objects of this type are never cached.
        /// </summary>
        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;
        [JsonIgnore]
        public new const string StaticApiAlias = "order-customer";
        #endregion

        #region Methods

        public override bool Speichern() { return false /* bisher nur in Abfrage verfügbar */; }
        protected override bool Speichern_Modifizieren() { return false;/* bisher nur in Abfrage verfügbar */ }
        protected override bool Speichern_Neu() { return false;/* bisher nur in Abfrage verfügbar */ }

        #endregion
    }
}
