using WindowsControlLibrary.Benutzerverwaltung;

namespace Daten.Wawi.Artikel.Inventur
{
    /// <summary>
    /// Assignment of serial, batch and drawing numbers to an inventory.
    /// </summary>
    public interface IZuordnungSelektion
    {
        /// <summary>
        /// Primärschlüssel
        /// </summary>
        int ZuordnungsID { get; }

        /// <summary>
        /// Löschen einer Zuordnung von Serien- Chargen- und Zeichnungsnummern
        /// welche den Serien- Chargen- und Zeichnungsnummerbestand von Inventuren verwenden
        /// </summary>
        /// <param name="User">Zugriffsinformation</param>
        /// <param name="ID">Der Schlüssel in WaWi_Inventuren_Artikel_ChargeSerie_Selektion</param>
        void DeleteZuordnungEinzeln(User User, int ID, bool ForInterface);
    }
}
