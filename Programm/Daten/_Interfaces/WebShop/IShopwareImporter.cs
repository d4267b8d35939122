using System;

namespace Daten._Interfaces.WebShop
{
    /// <summary>
    /// Fehlermeldung is an out parameter, so implementers must assign it on every return path.
    /// </summary>
    public interface IShopwareImporter
    {
        /// <summary>
        /// Prüft, ob ggf. noch nicht im Webshop verknüpfte Zahlungsbedingungen existieren und zeigt ggf. einen Assistenten zur Verknüpfung.
        /// </summary>
        Boolean Abgleich_Zahlungsbedingungen(out String Fehlermeldung);
    }

}
