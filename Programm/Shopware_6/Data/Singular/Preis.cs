/*
 * Maps a price summary with net, position, raw and total amounts and a tax status string on top of
 * KostenBasis, with caching off.
 */
using Newtonsoft.Json;
using Shopware_6.Data.Base;

namespace Shopware_6.Data.Singular
{

    public class Preis:KostenBasis
    {
        [JsonProperty("netPrice")]
        public decimal netPrice ;

        [JsonProperty("positionPrice")]
        public decimal positionPrice ;

        [JsonProperty("rawTotal")]
        public decimal rawTotal ;

        [JsonProperty("totalPrice")]
        public decimal totalPrice ;

        [JsonProperty("taxStatus")]
        public string taxStatus ;

        public override CacheMode Cache => CacheMode.None;
    }
}
