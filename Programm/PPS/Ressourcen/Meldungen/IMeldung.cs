using System.Windows.Forms;
using PPS.Fertigungsaufträge;
using WindowsControlLibrary.SpecialControls.Einheiten;
using PPS.Planung.Arbeitsgänge;
using PPS.Ressourcen.Maschinen;
using PPS.Planung.Terminierung;

namespace PPS.Ressourcen.Meldungen
{
    /// <summary>
    /// Interface zu Meldungen im Zusammenhang mit Wartung von Maschinen
    /// </summary>
    public interface IMeldung
    {
        /// <summary>
        /// Wartung
        /// </summary>
        PPS.Ressourcen.Maschinen.Wartung Wartung
        { get; set; }

    }
}
