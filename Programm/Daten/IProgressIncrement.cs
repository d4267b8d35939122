using System;

namespace Daten
{
    /// <summary>
    /// Eine Stufe mit bekannter Anzahl Schritten; jeder Schritt beginnt mit <see cref="BeginIncrement"/>.
    /// </summary>
    public interface IProgressIncrement : IDisposable
    {
        void BeginIncrement();

        /// <summary>Beginnt den nächsten Schritt und zeigt sein Element (z. B. die Nummer) als Untertext.</summary>
        void BeginIncrement(string Untertext);

        /// <summary>Setzt den Stand der Stufe unmittelbar (z. B. gelesene MB); mit Untertext auch die zweite Zeile.</summary>
        void SetIncrementValue(int Wert, string Untertext);

        /// <summary>Setzt den Text der Stufe; mit Untertext die zweite Zeile (null leert sie).</summary>
        void SetText(string Text, bool Untertext = false);
    }
}
