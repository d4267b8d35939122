using System;

namespace WindowsControlLibrary.SpecialControls
{
    /// <summary>
    /// Wann eine bearbeitbare Liste ItemBearbeiten auslöst: per Doppelklick und/oder auch im schreibgeschützten Zustand.
    /// </summary>
    [Flags]
    public enum ItemBearbeitenAktion
    {
        /// <summary>Bearbeiten nur über die Befehle, kein Doppelklick</summary>
        None = 0,
        /// <summary>wie None</summary>
        Keine = None,
        /// <summary>Doppelklick auf einen Eintrag bearbeitet ihn</summary>
        Doppelklick = 1,
        /// <summary>Bearbeiten ist auch bei geschützter Liste erlaubt</summary>
        Protected = 2,
        /// <summary>Bearbeiten per Doppelklick, auch bei geschützter Liste</summary>
        BearbeitenAktiviert = Doppelklick | Protected
    }
}
