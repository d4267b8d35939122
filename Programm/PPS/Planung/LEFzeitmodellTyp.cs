using PPS.Ressourcen.Maschinen;
using System.Windows.Forms;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary;
using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;
using PPS.Planung.Terminierung.FlsTerminierung;
using FiBuModul;
using PPS.Fertigungsaufträge;

namespace PPS.Planung
{
    /// <summary>
    /// No explicit values are given: EINZELTAG is 0 and KEIN is 5. Reordering the members changes
    /// their numbers.
    /// </summary>
    public enum LEFzeitmodellTyp
    {
        EINZELTAG,
        WOCHENTAG,
        SAMSTAG,
        SONNTAG,
        FEIERTAG,
        KEIN,

        /// <summary>
        /// No time model type set (treated like a weekday by the machine net ratio); the name some callers use for KEIN.
        /// </summary>
        UNDEFINIERT = KEIN
    }
}
