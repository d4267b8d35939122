/*
 * Holds the key under which order deliveries are requested as an association.
 */
namespace Shopware_6.Data.Plural
{
    public class LieferUngen
    {
        public const string StaticKeyAlias = "deliveries";
    }
}
