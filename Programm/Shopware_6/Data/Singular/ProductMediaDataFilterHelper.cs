/*
 * Filter fields for product media: product id and media id as compressed Guids, and position as a
 * string, each under its API JSON name.
 */
using Newtonsoft.Json;
using Shopware_6.Data.Filter;
using Shopware_6.Json;
using System;

namespace Shopware_6.Data.Singular
{
    public class ProductMediaDataFilterHelper : DataFilterHelper
    {
        /// <summary>
        /// Produkt ID
        /// </summary>
        [JsonProperty("productId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid ArtikelId;
        /// <summary>
        /// MediaID | Bestellnummer
        /// </summary>
        [JsonProperty("mediaId"), JsonConverter(typeof(CompressedGuidConverter))]
        public Guid MediaId;

        [JsonProperty("position")]
        public string Position;
    }
}
