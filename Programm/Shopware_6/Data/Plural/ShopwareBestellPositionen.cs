/*
 * Declares only a constant, the JSON key alias "lineItems".
 */
using Newtonsoft.Json;

using Shopware_6.Data.Singular;


namespace Shopware_6.Data.Plural
{
    public class ShopwareBestellPositionen
    {
        public const string StaticKeyAlias = "lineItems";
    }
}
