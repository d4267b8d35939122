/*
 * Value objects for the price block of an order line: unit and total gross price, quantity and the
 * calculated taxes. Each tax entry holds its price, tax amount and rate. Neither type is cached.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Data.Plural;
using Shopware_6.Json;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Shopware_6.Data.Singular
{
    public class ShopwareOrderPositionPrice : BaseObjectSimple
    {
        #region Constructors
        #endregion

        #region Fields
        [JsonProperty("unitPrice")]
        public decimal EinzelpreisBrutto;
        [JsonProperty("totalPrice")]
        public decimal GesamtpreisBrutto;
        [JsonProperty("quantity")]
        public int Menge;

        #endregion

        #region Properties
        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;
        #endregion

        /// <summary>
        /// Starts as an empty array, so a response without "calculatedTaxes" leaves it non-null.
        /// </summary>
        [JsonProperty("calculatedTaxes")]
        public ShopwareOrderPositionTax[] BerechneteSteuern = Array.Empty<ShopwareOrderPositionTax>();


    }

    public class ShopwareOrderPositionTax : BaseObjectSimple
    {         
        #region Constructors
        #endregion

        #region Fields
        [JsonProperty("price")]
        public decimal Preis;
        [JsonProperty("tax")]
        public decimal Steuer;
        [JsonProperty("taxRate")]
        public decimal Steuersatz;

        #endregion

        #region Properties
        [JsonIgnore]
        public override CacheMode Cache => CacheMode.None;
        #endregion

        

    }
}
