/*
 * Adds the order number to the data filter fields, serialized as orderNumber.
 */
using Newtonsoft.Json;
using Shopware_6.Data.Filter;

namespace Shopware_6.Data.Singular
{
    public class OrderDataFilterHelper : DataFilterHelper
    {
        /// <summary>
        /// Bestellnummer
        /// </summary>
        [JsonProperty("orderNumber")]
        public string Bestellnummer;
    }
}
