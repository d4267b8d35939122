using System.Collections.Generic;

namespace WaWi.Belege.Konsignation
{
    /// <summary>
    /// Argument des Hintergrundlaufs, der die Konsignationsliste füllt: dort gefundene Fehler werden hier gesammelt und
    /// nach dem Lauf angezeigt, statt sie im Worker-Thread zu werfen.
    /// </summary>
    public class ThreadSteuerelementDaten
    {
        public bool fehler;
        public List<string> meldungen = new List<string>();
    }
}
