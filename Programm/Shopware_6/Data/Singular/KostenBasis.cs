namespace Shopware_6.Data.Singular
{
    using System;
    using Newtonsoft.Json;
    using Shopware_6.Data.Base;
    using Shopware_6.Data.Plural;

    /// <summary>
    /// Erweiterung der Grundklasse Kosten.
    /// </summary>
    public class KostenBasis : BaseObjectSimple
    {
        /// <summary>
        /// Field.
        /// Struktur:
        /// Object=>taxRate:19, price:6.162, tax: {Object}=>taxRate:19, tax:0.98
        /// </summary>
        [JsonProperty("calculatedTaxes")]
        public Plural.CalculatedTaxes[]? BerechneteSteuern;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("taxRules")]
        public Plural.TaxRules[]? TaxRules;

        /// <summary>
        /// Field.
        /// </summary>
        [JsonProperty("apiAlias")]
        public string ApiAlias;

        /// <inheritdoc/>
        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;
    }
}
