using WaWi.Artikel.Lagerverwaltung.Lagerplanung;

namespace WaWi.Belege.Interfaces
{
    /// <summary>
    /// Artikelposition eines Belegs (Basis- und Folgeartikelposition, Superposition).
    /// </summary>
    public interface IArtikelPosition : IPosition, ILagerplanung
    {
    }
}
