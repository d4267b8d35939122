using FiBuModul.Base;
using WindowsControlLibrary.Base;

namespace Daten.Wawi.Artikel.Gebindeverwaltung
{
    /// <summary>
    /// Gebinde and Artikel are separate bits; GebindeArtikel works out to 3, both bits set.
    /// </summary>
    public enum GebindeModus 
    {
        /// <summary>
        /// Arbeiten nur/ausschließlich mit Handling-Einheiten (Gebinde)
        /// </summary>
        Gebinde = 1,
        /// <summary>
        /// Arbeiten nur/ausschließlich mit Artikeln (auch wenn diese innerhalb eines Gebindes liegen)
        /// </summary>
        Artikel = 2,
        /// <summary>
        /// Arbeiten mit Gebinden und Artikeln
        /// </summary>
        GebindeArtikel = 0x3 | Gebinde | Artikel
    }
}
