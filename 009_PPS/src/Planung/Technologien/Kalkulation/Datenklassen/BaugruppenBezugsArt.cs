using PPS.Planung.Technologien.Kalkulation.Datenklassen;
using DatabaseLibrary;
using WindowsControlLibrary.SpecialControls.Einheiten;
using PPS.Ressourcen.Maschinen;
using PPS.Planung.Terminierung.FlsTerminierung.Datenklassen;
using System.Windows.Forms;

namespace PPS.Planung.Technologien.Kalkulation.Datenklassen
{
    public enum BaugruppenBezugsArt
    {

        /// <summary>
        /// Explicit values: Eigenfertigung is 0 and therefore the default.
        /// </summary>
        Eigenfertigung = 0,
        Lagerentnahme = 1
    }
}
