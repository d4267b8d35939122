using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Shopware_6.Base;
using Shopware_6.Data.Base;

using System;

namespace Shopware_6.Data.Plural
{
    public class ShopwareCalculatedTaxes
          : BaseObject
    {
        public const string StaticApiAlias = "tax_calculated";

        /// <summary>
        /// Tax lines are never cached.
        /// </summary>
        public override CacheMode Cache { get => CacheMode.None; }

        /// <summary>
        /// Der Wert ohne MwSt. (Single)
        /// </summary>
        [JsonProperty("price")]
        public decimal PreisNetto;

        /// <summary>
        /// Computed on read and never serialized. Example: PreisNetto 100 plus SteuerWert 19 gives
        /// 119.
        /// </summary>
        [JsonIgnore]
        public decimal PreisBrutto => PreisNetto + SteuerWert;

        /// <summary>
        /// Der Steuersatz auf das gesamte Produkt. 
        /// Die ProduktAnzahl ist in PreisNetto bereits berücksichtigt.
        /// </summary>
        [JsonProperty("taxRate")]
        public decimal Steuersatz;
        /// <summary>
        /// Der Steuerwert auf das gesamte Produkt. 
        /// Die ProduktAnzahl ist in PreisNetto bereits berücksichtigt.
        /// </summary>
        [JsonProperty("tax")]
        public decimal SteuerWert;

        [JsonIgnore]
        public override string ApiAlias => StaticApiAlias;

        /// <summary>
        /// Tax lines cannot be saved, so every save path reports false.
        /// </summary>
        public override bool Speichern()
            => false;

        protected override bool Speichern_Modifizieren()
            => false;

        protected override bool Speichern_Neu()
            => false;
    }
}
