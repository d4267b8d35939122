/*
 * The measure an ABC analysis evaluates: revenue or gross profit.
 */
namespace WaWi.Artikel.Auswertung.AbcAnalyse
{
    public enum AuswertungsArt
    {
        Umsatz,
        Rohertrag
    }
}
