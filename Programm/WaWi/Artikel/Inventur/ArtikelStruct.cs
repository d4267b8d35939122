/*
 * Value type, visible only inside this assembly, that pairs an article number with a decimal
 * quantity.
 */
using WindowsControlLibrary.Base;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Artikelstamm;

namespace WaWi.Artikel.Inventur
{
    internal struct ArtikelStruct
    {
        public decimal Menge;
        public string Artikelnummer;
    }
}
