/*
 * Declares only a constant, the JSON key alias "deliveries".
 */
using Newtonsoft.Json;

using Shopware_6.Data.Singular;


namespace Shopware_6.Data.Plural
{
    public class ShopwareLieferUngen
    {
        public const string StaticKeyAlias = "deliveries";
    }
}
