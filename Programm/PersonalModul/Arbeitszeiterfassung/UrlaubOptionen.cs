using System;

namespace PersonalModul.Arbeitszeiterfassung
{
    /// <summary>
    /// Bits der Spalte urlaub.eOptionen.
    /// </summary>
    [Flags]
    public enum UrlaubOptionen
    {
        /// <summary>Urlaub zählt unabhängig vom Schichtplan.</summary>
        UnabhängigSchichtplan = 1
    }
}
