using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WindowsControlLibrary.Base;

namespace WaWi.Artikel.Artikelstamm.Folgeverarbeitung
{
    /// <summary>
    /// ImmerVerwenden is 0, so it cannot be tested as a flag with HasFlag; it always tests true.
    /// </summary>
    [Flags]
    public enum FolgeartikelAnwendung
    {
        /// <summary>
        /// Artikel kann immer direkt in den Aufträgen statt dem Standartartikel verwendet werden.
        /// </summary>
        ImmerVerwenden = 0,
        /// <summary>
        /// Artikel kann immer direkt in den Aufträgen statt dem Standartartikel verwendet werden, wird aber im Alternartikelfenster vorgeschlagen.
        /// </summary>
        ImmerVorschlagen = 1,
        /// <summary>
        /// Artikel wird im Alternartikelfenster nicht vorgeschlagen.
        /// </summary>
        NieVorschlagen = 2
    }

    /// <summary>
    /// The values are powers of two and can be combined, for example 2 | 4 = 6.
    /// </summary>
    [Flags]
    public enum AlternativartikelAnwendung
    {
        /// <summary>
        /// Im Alternartikelfenster vorschlagen.
        /// </summary>
        ImmerVorschlagen = 1,
        /// <summary>
        /// Wenn der Standartartikel nicht direkt lieferbar sein sollte.
        /// </summary>
        WennNichtLieferbar = 2,
        /// <summary>
        /// Wenn der Standartartikel nicht lieferbar ist und im normalen Lagerbestand denk nur in einer Sonderablage verfügbar ist.
        /// </summary>
        WennNurIndirektLieferbar = 4
    }
}
