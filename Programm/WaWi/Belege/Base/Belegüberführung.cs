using Daten;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Ablauf einer Belegüberführung (Angebot → Auftrag → Lieferschein → Rechnung); der Zielbeleg übernimmt
    /// in <see cref="BelegBase.InitBelegÜberführung"/> Kopf und Positionen und merkt hier die Rückfragen des Ablaufs.
    /// </summary>
    public partial class Belegüberführung
    {
        /// <summary>
        /// Vor der Überführung in eine Rechnung wird einmal gefragt, ob eine Proformarechnung entstehen soll;
        /// danach steht der Schalter wieder auf false.
        /// </summary>
        public bool Proformarechnungsabfrage { get; set; }

        /// <summary>
        /// Antwort auf die Proformarechnungsabfrage: nur einen Rüstschein erstellen.
        /// </summary>
        public bool NurRüstscheinerstellen { get; set; }

        /// <summary>
        /// Warnt, wenn einer Gutschrift mehr Rechnungsmenge gegenübersteht, als die Auftragsposition noch als berechnet führt.
        /// </summary>
        public static void GutschriftsWarnung(BelegTyp BelegTyp, decimal InRechnungNeu, decimal InRechnungAlt)
        {
            VerweisManager.SendMessage(Sprachtools.Translate("Achtung: In der {0} ist die berechnete Menge der Auftragsposition ({1}) kleiner als die Menge in den Rechnungen ({2}).",
                BelegTypWrapper.GetWrapperBezeichner(BelegTyp), InRechnungNeu, InRechnungAlt));
        }
    }
}
