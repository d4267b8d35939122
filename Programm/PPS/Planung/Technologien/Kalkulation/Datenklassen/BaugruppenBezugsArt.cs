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
        Lagerentnahme = 1,

        /// <summary>
        /// Older names of Eigenfertigung used by the costing: the sub-assembly is built with its own operations
        /// (its operations are costed and go into the matrix), as opposed to Lagerentnahme (bought or taken from stock).
        /// </summary>
        GeplanteBaugruppe = Eigenfertigung,
        Material = Eigenfertigung,
        Baugruppenverbrauch = Eigenfertigung
    }
}
