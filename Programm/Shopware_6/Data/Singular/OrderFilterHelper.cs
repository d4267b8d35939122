/*
 * Binds the generic filter helper to order data fields. OrderFilterInclude lists the order fields
 * to include, by default only id and orderNumber.
 */
using Newtonsoft.Json;
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Filter;
using Shopware_6.Data.Interfaces;
using Shopware_6.Data.Singular;
using Shopware_API_Base;
using System.Collections.Generic;

namespace Shopware_6.Data.Singular
{
    public class OrderFilterHelper : SwFilterHelper<OrderDataFilterHelper>
    {
    }
    public class OrderFilterInclude
    {
        [JsonProperty("order")]
        public List<string> Order = new List<string>() { "id", "orderNumber" };

    }
}
