/*
 * Absolute or relative rating in the ABC analysis, with the values 0 and 1.
 */
namespace WaWi.Artikel.Auswertung.AbcAnalyse
{
    public enum BewertungArt
    {
        Absolut,
        Relativ
    }
}
