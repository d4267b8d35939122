/*
 * Contract for a database row that describes a price rule: article or catalog article, customer or
 * supplier, validity dates, quantity, value, currency and calculation lock.
 */
using FiBuModul.Base;
using WaWi.Artikel.Artikelstamm;
using DatabaseLibrary;
using WaWi.Belege.Allgemein;
using WaWi.Geschäftspartner;
using WaWi.Belege;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base;
using ZephirDateSTA = DatabaseLibrary.ZephirDate;

namespace WaWi.Artikel.Rabatte
{
    public interface IRabatt : IDatabaseRow
    {
        Variante Artikel { get; set; }
        WaWiBereich WaWiBereich { get; set; }
        /// <summary>
        /// ZephirDateSTA is the alias for DatabaseLibrary.ZephirDate declared among the usings.
        /// </summary>
        ZephirDateSTA DateBis { get; set; }
        ZephirDateSTA DateVon { get; set; }
        Kunde Kunde { get; set; }
        WertEinheit Lieferzeit { get; set; }
        /// <summary>
        /// This property is get-only, so the unit cannot be assigned through this interface.
        /// </summary>
        WaWiEinheit Einheit { get; }
        Lieferant Lieferant { get; set; }
        RabattTyp RabattTyp { get; set; }
        Lieferantenkatalog.Lieferantenkatalog Katalogartikel { get; set; }
        bool KalkulationSperre { get; set; }

        bool RabattTypMengeAb { get; }
        decimal[] Preisliste { get; }
        decimal Menge { get; set; }
        decimal MindestBestellwert { get; set; }
        decimal MengeProPreis { get; }
        decimal Wert { get; set; }
        int ArtikelID { get; }
        int KatalogartikelID { get; }
        int TechnologiePositionsID { get; set; }
        /// <summary>
        /// This property is write-only, so the variant ID can be set but not read through this
        /// interface.
        /// </summary>
        int VariantenID { set; }
        int WährungID { get; set; }
        string AngebotNr { get; set; }
        ArtikelfaktorenInfo ArtikelfaktorenInfo(bool neuLaden);
        /// <summary>
        /// Redeclares object.GetHashCode, which every implementing class already has.
        /// </summary>
        int GetHashCode();
    }
}
