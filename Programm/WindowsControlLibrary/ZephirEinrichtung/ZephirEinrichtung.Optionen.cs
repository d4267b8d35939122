namespace WindowsControlLibrary.ZephirEinrichtung
{
    public partial class ZephirEinrichtung
    {
        /// <summary>
        /// Bits der Spalte Optionen der Einrichtungstabellen. PPSMAintern_ProduktionsartikelinProduktionsliste ist das
        /// Bit der ppseinrichtung, das PPSEinrichtung.BedarfInProduktionsliste liest (BEDARF_IN_BEDARFSLISTE, invertiert:
        /// gelöscht heißt, die Produktionsartikel kommen in die Produktionsliste).
        /// </summary>
        public enum engZephirEinrichtungOption
        {
            PPSMAintern_ProduktionsartikelinProduktionsliste = 1024
        }
    }
}
