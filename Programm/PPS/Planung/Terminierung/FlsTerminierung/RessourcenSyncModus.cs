/*
 * Three sync modes with explicit values; None is 0, thus default.
 */
using DatabaseLibrary;

namespace PPS.Planung.Terminierung.FlsTerminierung
{
    public enum RessourcenSyncModus
    {
        None = 0,
        Bearbeitungstyp = 1,
        Arbeitsgang = 2
    }
}
