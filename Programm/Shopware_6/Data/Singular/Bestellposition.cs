/*
 * Holds one line item of an order as read from the API: label, description, quantity, position,
 * price and the raw payload, linked to its order and product by id. The product is loaded on first
 * access to Artikel and then kept. All three save paths return false without a request, so line
 * items are only read through this class.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Positionen einer Bestellung
    /// </summary>
    public class Bestellposition : Timestamps_CU, IObjectLoaderSupport
    {
        /// <summary>
        /// Backing field for Artikel; stays null until Artikel is first read.
        /// </summary>
        private Artikel product;
        [JsonProperty("payload")]
        public JObject Beifang_TODO = new JObject();
        [JsonProperty("description")]
        public string Beschreibung = "";
        [JsonProperty("label")]
        public string Bezeichnung = "";
        /// <summary>
        /// Product ID
        /// </summary>
        [JsonProperty("productId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid ArtikelId;
        /// <summary>
        /// Not serialized and not set in this class; only BestellungId comes from the JSON.
        /// </summary>
        [JsonIgnore]
        public Bestellung Bestellung;
        [JsonProperty("orderId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid BestellungId;
        [JsonProperty("price")]
        public OrderPositionPrice Preis;
        [JsonProperty("quantity")]
        public int Menge;
        [JsonProperty("position")]
        public int Position;
        [JsonIgnore]
        public const string className = "Bestellposition";
        public const string StaticApiAlias = "order-line-item";
        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;
        /// <summary>
        /// Contains a {0} placeholder for the order id, so it has to be formatted before it forms a
        /// path under an order.
        /// </summary>
        [JsonIgnore]
        public string UrlTerm => "order/{0}/line-items";
        /// <summary>
        /// Produktdaten des zugehörigen Produktes (Artikel)
        /// </summary>
        [JsonIgnore]
        public Artikel Artikel => product ?? (product = Artikel.Laden(ArtikelId));
        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;

        public override bool Speichern() => false;
        protected override bool Speichern_Neu() => false;
        protected override bool Speichern_Modifizieren() => false;
    }
}
