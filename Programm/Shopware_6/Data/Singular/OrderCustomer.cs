/*
 * Maps the customer data copied into an order, alias "order-customer", such as name, email,
 * company, customer number and order time. Kunde is excluded from JSON, so it stays null unless
 * other code fills it from KundeId. Bestellt and KundeId are non-nullable and fall back to
 * DateTime.MinValue and Guid.Empty when the JSON omits them. The three save overrides return
 * false, Löschen is left to the base type, and caching is off.
 */
using System;
using Newtonsoft.Json;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.Json;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Kunden für Bestellungen
    /// </summary>
    public class OrderCustomer : Timestamps_CU
    {
        #region field

        /// <summary>
        /// Anrede
        /// </summary>
        [JsonProperty("salutation")]
        public string Anrede;

        [JsonIgnore] 
        public const string className = nameof(OrderCustomer);

        /// <summary>
        /// E-Mail
        /// </summary>
        [JsonProperty("email")] 
        public string Email;

        /// <summary>
        /// Firmanname
        /// </summary>
        [JsonProperty("company")]
        public string Firma;

        /// <summary>
        /// Bestellt am
        /// </summary>
        [JsonProperty("orderDateTime")]
        public DateTime Bestellt;

        /// <summary>
        /// Kundennummer
        /// </summary>
        [JsonProperty("customerNumber")]
        public string KundenNummer;

        /// <summary>
        /// Nachname
        /// </summary>
        [JsonProperty("lastName")]
        public string Nachname;

        /// <summary>
        /// Der passende Kundendatensatz.
        /// </summary>
        [JsonProperty("customerId")]
        [JsonConverter(typeof(CompressedGuidConverter))]
        public Guid KundeId;

        /// <summary>
        /// Der passende Kundendatensatz.
        /// </summary>
        [JsonIgnore]
        public Kunde_Sw Kunde;

        /// <summary>
        /// IP!!
        /// </summary>
        [JsonProperty("remote_address")]
        public string remote_address;

        public const string StaticApiAlias = "order-customer";

        /// <summary>
        /// Titel
        /// </summary>
        [JsonProperty("title")]
        public string Title;

        /// <summary>
        /// Vorname
        /// </summary>
        [JsonProperty("firstName")]
        public string Vorname;

        #endregion

        #region property
        [JsonIgnore] public override string ApiAlias => StaticApiAlias;
        [JsonIgnore] public override CacheMode Cache => CacheMode.None;

        #endregion

        #region method

        /// <summary>
        /// Returns false without any request; together with the two overrides below, this keeps
        /// order customers read-only from this class.
        /// </summary>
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

        #endregion
    }
}
