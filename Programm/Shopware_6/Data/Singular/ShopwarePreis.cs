/*
 * Holds the price figures of a Shopware price as read from JSON: net, position, raw total and
 * total price plus the tax status. It sits on the shared cost base class, and its cache mode is
 * fixed to None.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Newtonsoft.Json;

namespace Shopware_6.Data.Singular
{
    public class ShopwarePreis : ShopwareKostenBasis
    {
        [JsonProperty("netPrice")]
        public decimal netPrice;
        [JsonProperty("positionPrice")]
        public decimal positionPrice;
        [JsonProperty("rawTotal")]
        public decimal rawTotal;
        [JsonProperty("totalPrice")]
        public decimal totalPrice;
        [JsonProperty("taxStatus")]
        public string taxStatus;

        /// <summary>
        /// Cache-Status
        /// </summary>
        public override CacheMode Cache
            => CacheMode.None; // es macht keinen Sinn diese Objekte zu speichern.
    }
}
