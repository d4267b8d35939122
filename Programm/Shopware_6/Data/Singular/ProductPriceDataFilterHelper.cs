/*
 * Filter data for product prices, narrowing by a product id written through
 * CompressedGuidConverter.
 */
using Newtonsoft.Json;
using Shopware_6.Data.Filter;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular
{
    public class ProductPriceDataFilterHelper : DataFilterHelper
    {
        [JsonProperty("productId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid ArtikelId;
    }
}
