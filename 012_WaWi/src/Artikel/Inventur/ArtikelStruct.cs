using WindowsControlLibrary.Base;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung.Bestandsmanagement;
using DatabaseLibrary.Attributes; // Für PreviousNameAttribute
using static DatabaseLibrary.BaseParts;

namespace WaWi.Artikel.Inventur
{
    /// <summary>
    /// Pairs a quantity with an article number.
    /// </summary>
    internal struct ArtikelStruct
    {
        public decimal Menge;
        public string Artikelnummer;
    }
}
