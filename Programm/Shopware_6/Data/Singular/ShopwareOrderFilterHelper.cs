using Newtonsoft.Json;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Shopware_6.Data.Singular
{
  /// <summary>
  /// Class Filter Ersteller Filter Orders.
  /// </summary>
  public class ShopwareOrderFilterHelper : ShopwareFilterHelper<ShopwareOrderDataFilterHelper>
  {

  }

  /// <summary>
  /// Class Order Filter Include Helper
  /// </summary>
  public class ShopwareOrderFilterInclude
  {
    /// <summary>
    /// Value Array for Order.
    /// </summary>
    [JsonProperty("order")]
    public List<string> Order = new List<string>()
    {
      "id",
      "orderNumber"
    };
  }

    /// <summary>
    /// Order Data
    /// </summary>
    public class ShopwareOrderDataFilterHelper : DataFilterHelper
    {
        /// <summary>
        /// Bestellnummer Filter
        /// </summary>
        [JsonProperty("orderNumber")]
        public string? Bestellnummer;
    }
}
