/*
 * Maps the price block of an order position and the taxes calculated for it, both as simple JSON
 * objects without caching.
 */
using System;
using Newtonsoft.Json;
using Shopware_6.Data.Base;

namespace Shopware_6.Data.Singular
{

    public class OrderPositionPrice : BaseObjectSimple
    {
        [JsonProperty("unitPrice")]
        public decimal EinzelpreisBrutto;

        [JsonProperty("totalPrice")]
        public decimal GesamtpreisBrutto;

        [JsonProperty("quantity")]
        public int Menge;

        /// <summary>
        /// Starts as an empty array, so a new instance can be iterated before any taxes are set.
        /// </summary>
        [JsonProperty("calculatedTaxes")]
        public OrderPositionTax[] BerechneteSteuern = Array.Empty<OrderPositionTax>();
        [JsonIgnore] public override Base.CacheMode Cache => CacheMode.None;
    }

    public class OrderPositionTax : BaseObjectSimple
    {
        [JsonProperty("price")]
        public decimal Preis;

        [JsonProperty("tax")]
        public decimal Steuer;

        [JsonProperty("taxRate")]
        public decimal Steuersatz;
        [JsonIgnore] public override Base.CacheMode Cache => CacheMode.None;
    }
}
