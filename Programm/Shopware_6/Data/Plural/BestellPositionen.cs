/*
 * Holds the key under which order line items are requested as an association.
 */
namespace Shopware_6.Data.Plural
{
    public class BestellPositionen
    {
        public const string StaticKeyAlias = "lineItems";
    }
}
