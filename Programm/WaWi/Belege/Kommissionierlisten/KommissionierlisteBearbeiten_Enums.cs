/*
 * Two assembly-internal enums whose first members, Keine and Keinen, are value 0 and thus the
 * default of an uninitialised field.
 */
namespace WaWi.Belege.Kommissionierlisten
{
    internal enum MengenKommissionierungsArt
    {
        Keine,
        Mehrlieferung,
        Minderlieferung
    }

    internal enum PackplanKommissionierungsAblauf
    {
        Keinen,
        Automatisch,
        Manuell
    }
}
