/*
 * Adds nothing to ShopwareNummernkreise; it only gives that type a separate name.
 */
using Shopware_6.Data.Base;

namespace Shopware_6.Data.Plural
{
    public class ShopwareNummernkreiseVerkaufsKanal
        : ShopwareNummernkreise
    {
    }
}
