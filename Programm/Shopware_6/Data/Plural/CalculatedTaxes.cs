/*
 * Holds one tax line of a calculated price read from JSON: the net amount, the rate and the tax
 * amount. The gross value adds tax to net, so 100 net plus 19 tax gives 119. Saving returns false,
 * deleting throws and caching is off, so the object is only read.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using System;

namespace Shopware_6.Data.Plural
{
    public class CalculatedTaxes : BaseObject
    {
        public const string StaticApiAlias = "tax_calculated";

        [JsonProperty("price")] public decimal PreisNetto;
        [JsonProperty("taxRate")] public decimal Steuersatz;
        [JsonProperty("tax")] public decimal SteuerWert;
        
        // _______________________________

        [JsonIgnore] public decimal PreisBrutto => PreisNetto + SteuerWert;
        [JsonIgnore] public override string ApiAlias => StaticApiAlias;
        public override CacheMode Cache => CacheMode.None;
        public override bool Löschen() => throw new NotSupportedException();
        public override bool Speichern() => false;
        protected override bool Speichern_Modifizieren() => false;
        protected override bool Speichern_Neu() => false;
    }
}
