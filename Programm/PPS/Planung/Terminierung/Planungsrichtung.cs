/*
 * Two directions, with Vorwärts as 0 and thus the default value.
 */
using DatabaseLibrary;

namespace PPS.Planung.Terminierung
{
    public enum Planungsrichtung
    {
        Vorwärts,
        Rückwärts
    }
}
