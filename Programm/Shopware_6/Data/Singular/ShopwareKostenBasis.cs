/*
 * Holds an order's cost basis as read from JSON: calculated taxes, tax rules and the API alias.
 * Each array stays null when absent, and caching is switched off.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Plural;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Shopware Kosten-Basis
    /// </summary>
    /// <remarks>https://developer.shopware.com/docs/resources/admin-openapi/#tag/order</remarks>
    public class ShopwareKostenBasis : BaseObjectSimple
    {
        [JsonProperty("calculatedTaxes")]
        public ShopwareCalculatedTaxes[]? BerechneteSteuern;

        [JsonProperty("taxRules")]
        public ShopwareTaxRules[]? TaxRules;

        [JsonProperty("apiAlias")]
        public string? ApiAlias;

        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;
    }
}
