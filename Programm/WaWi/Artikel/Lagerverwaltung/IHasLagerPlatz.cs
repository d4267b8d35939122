/*
 * Marks objects that carry a storage location which can be read and written.
 */
using WaWi.Artikel.Artikelstamm;

namespace WaWi.Artikel.Lagerverwaltung
{
    public interface IHasLagerPlatz
    {
        LagerPlatz Lagerplatz { get; set; }
    }
}
