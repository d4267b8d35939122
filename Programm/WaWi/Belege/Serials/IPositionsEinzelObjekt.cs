using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Serials;
using WaWi.Belege.Interfaces;

namespace WaWi.Belege.Serials
{
    /// <summary>
    /// Ein Einzelobjekt (Serie, Charge, Zeichnungsnummer) einer Belegposition: das Objekt der Auftrags-/Bestellposition
    /// (PositionsEinzelObjekt) oder das daraus überführte Objekt eines Folgebelegs (FolgePositionsObjekt).
    /// </summary>
    public interface IPositionsEinzelObjekt : ILagerObjektEx
    {
        int BestellungArtikelObjektID { get; }
        int BestellungGebindeObjektID { get; }

        /// <summary>
        /// Menge, die bei der nächsten Überführung in den Folgebeleg übernommen wird.
        /// </summary>
        decimal ÜberführungsMenge { get; set; }

        IPositionsEinzelObjekt VorgängerObjekt { get; }
        IArtikelPosition Position { get; }
        Variante Artikel { get; }

        void Delete();
        bool EntsprichtIdentifikationsdaten(IPositionsEinzelObjekt vergleichsobjekt);
    }
}
