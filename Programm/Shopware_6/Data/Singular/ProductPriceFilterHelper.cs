/*
 * Binds the generic filter helper to the product price filter data.
 */
using Shopware_6.Data.Filter;

namespace Shopware_6.Data.Singular
{
    public class ProductPriceFilterHelper : SwFilterHelper<ProductPriceDataFilterHelper>
    {
    }
}
