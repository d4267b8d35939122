/*
 * Calculation methods of the ABC analysis, with the implicit values 0, 1 and 2.
 */
namespace WaWi.Artikel.Auswertung.AbcAnalyse
{
    public enum BerechnungsArt
    {
        ProzentualGesamtumsatz,
        VomGesamtumsatz,
        EinfacherUmsatzvergleich
    }
}
