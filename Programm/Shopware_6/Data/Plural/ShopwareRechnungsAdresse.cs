/*
 * Declares only a constant, the JSON key alias "billingAddress".
 */
using Newtonsoft.Json;

using Shopware_6.Data.Singular;

using System.Diagnostics.CodeAnalysis;

namespace Shopware_6.Data.Plural
{
    public class ShopwareRechnungsAdresse
    {
        public const string StaticKeyAlias = "billingAddress";
    }
}
