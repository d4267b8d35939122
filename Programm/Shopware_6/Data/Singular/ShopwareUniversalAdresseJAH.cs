/*
 * Deserialization envelope whose data array holds the addresses of a search reply, empty by
 * default.
 */
using Newtonsoft.Json;
using Shopware_6.Data.Base;
using System;

namespace Shopware_6.Data.Singular
{
    public class ShopwareUniversalAdresseJAH : JArrayHelperBase
    {
        [JsonProperty("data")]
        public ShopwareUniversalAdresse[] Data { get; set; } = Array.Empty<ShopwareUniversalAdresse>();
    }
}
