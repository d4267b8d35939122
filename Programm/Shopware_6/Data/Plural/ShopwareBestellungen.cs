using Shopware_6.Data.Base;

namespace Shopware_6.Data.Plural
{
    /// <summary>
    /// Bestellungen (order) werden nicht zwischengespeichert; sie werden einzeln geladen (<see cref="Singular.ShopwareBestellung.GetOrder"/>).
    /// </summary>
    public class ShopwareBestellungen
    {
        public static CacheMode CacheMode = CacheMode.None;
        public static int CacheRefresh = -1;
    }
}
