/*
 * Holds the key under which an order's billing address is requested as an association.
 */
namespace Shopware_6.Data.Plural
{
    public class RechnungsAdresse
    {
        public const string StaticKeyAlias = "billingAddress";
    }
}
