/*
 * Maps a tax rule JSON object with percentage, taxRate and tax values onto decimal fields, without
 * caching, under the alias tax_rules.
 */
using Newtonsoft.Json;

using Shopware_6.Base;
using Shopware_6.Data.Base;

namespace Shopware_6.Data.Plural
{
    public class TaxRules : BaseObject
    {
        public override CacheMode Cache { get { return CacheMode.None; } }

        [JsonProperty("percentage")]
        public decimal percentage;

        [JsonProperty("taxRate")]
        public decimal Steuersatz;

        [JsonProperty("tax")]
        public decimal SteuerWert;

        public const string StaticApiAlias = "tax_rules";
        [JsonIgnore]
        public override string ApiAlias { get { return StaticApiAlias; } }

        /// <summary>
        /// All three save overrides return false, so no save goes through this type's overrides.
        /// </summary>
        public override bool Speichern()
        {
            return false;
        }

        protected override bool Speichern_Modifizieren()
        {
            return false;
        }

        protected override bool Speichern_Neu()
        {
            return false;
        }
    }
}
