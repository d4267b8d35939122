using System;

namespace Daten
{
    /// <summary>
    /// Meldet eine Ausnahme direkt an ihr selbst (ex.SendeAusnahme()) über <see cref="VerweisManager.SendeAusnahme"/>.
    /// </summary>
    public static class AusnahmeErweiterung
    {
        /// <param name="Nachricht">Text der Meldung; ohne ihn die Meldung der Ausnahme.</param>
        public static MessageOption SendeAusnahme(this Exception Ex, string Nachricht = null) => VerweisManager.SendeAusnahme(Ex, Nachricht);
    }
}
