namespace Daten
{
    /// <summary>
    /// Schritt einer Stufe mit dem Namen dessen, was gerade bearbeitet wird (z. B. des Druckers).
    /// </summary>
    public static class ProgressIncrementErweiterung
    {
        /// <summary>Beginnt den nächsten Schritt und zeigt <paramref name="Text"/> in der zweiten Zeile.</summary>
        public static void BeginIncrement(this IProgressIncrement Increment, string Text)
        {
            Increment.BeginIncrement();
            Increment.SetText(Text, true);
        }
    }
}
