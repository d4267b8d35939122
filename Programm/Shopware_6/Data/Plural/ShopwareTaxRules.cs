using Newtonsoft.Json;
using Shopware_6.Base;
using System;

namespace Shopware_6.Data.Plural
{
    using Base;
    using Interfaces;

    /// <summary>
    /// Liste der Steuergruppen für länderspezifische Steuer Shopware
    /// </summary>
    public class ShopwareTaxRules : BaseObject
    {
        #region Member
        /// <summary>
        /// Shopware Cache-Mode
        /// </summary>
        public override CacheMode Cache => Data.CacheMode.None;

        /// <summary>
        /// Immer 100%
        /// </summary>
        [JsonProperty("percentage")]
        public decimal percentage;

        /// <summary>
        /// Steuersatz in Prozent
        /// </summary>
        [JsonProperty("taxRate")]
        public decimal Steuersatz;

        /// <summary>
        /// Steuerwert
        /// </summary>
        [JsonProperty("tax")]
        public decimal SteuerWert;

        /// <summary>
        /// API-URL statisch
        /// </summary>
        public new const string StaticApiAlias = "tax_rules";

        /// <summary>
        ///  API-URL abstract
        /// </summary>
        [JsonIgnore]
        public override string ApiAlias
        {
            get
            {
                return StaticApiAlias;
            }
        }
        #endregion

        #region Löschen
        /// <summary>
        /// Fehler, da TaxRules nur für das Abfragen zuständig sind
        /// </summary>
        public override bool Löschen()
        {
            // Throws instead of returning false, because tax rules are only read.
            throw new NotSupportedException();
        }
        #endregion

        #region Speichern
        /// <summary>
        /// wird für <see cref="ShopwareTaxRules"/> nicht benötigt
        /// </summary>
        public override bool Speichern()
        {
            // Saving is a no-op and always reports false.
            return false;
        }

        /// <summary>
        /// wird für <see cref="ShopwareTaxRules"/> nicht benötigt
        /// </summary>
        protected override bool Speichern_Modifizieren()
        {
            return false;
        }

        /// <summary>
        /// wird für <see cref="ShopwareTaxRules"/> nicht benötigt
        /// </summary>
        protected override bool Speichern_Neu()
        {
            return false;
        }
        #endregion
    }
}
