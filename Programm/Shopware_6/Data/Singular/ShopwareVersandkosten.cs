/*
 * Holds the shipping cost figures of an order as read from JSON, on top of the fields of
 * ShopwareKostenBasis. The list, reference and regulation prices are optional and stay null when
 * absent, and the type is never cached.
 */
using Newtonsoft.Json;

using Shopware_6.Data.Base;


namespace Shopware_6.Data.Singular
{
    public class ShopwareVersandkosten : ShopwareKostenBasis
    {
        [JsonProperty("listPrice")]
        public decimal? listPrice;

        [JsonProperty("quantity")]
        public decimal quantity;

        [JsonProperty("referencePrice")]
        public decimal? referencePrice;

        [JsonProperty("regulationPrice")]
        public decimal? regulationPrice;

        [JsonProperty("totalPrice")]
        public decimal totalPrice;

        [JsonProperty("unitPrice")]
        public decimal unitPrice;

        public override CacheMode Cache { get => CacheMode.None; }
    }
}
