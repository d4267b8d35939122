/*
 * Four window modes with implicit values 0 to 3, Standard being default.
 */
using DatabaseLibrary;

namespace PPS.Planung.Terminierung.FlsTerminierung
{
    public enum Fenstermodus
    {
        Standard,
        Inline,
        Terminal,
        Webbrowser
    }
}
