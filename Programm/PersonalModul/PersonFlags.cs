using System;

namespace PersonalModul
{
    /// <summary>
    /// Bits der Spalte eOptionen in personal und leiharbeiter (Zeiterfassung am RALVENOR-Server).
    /// </summary>
    [Flags]
    public enum PersonFlags
    {
        /// <summary>Buchen per App.</summary>
        ZETAperApp = 1,
        /// <summary>Buchen per Avenue-Terminal.</summary>
        ZETAperAvenue = 2
    }
}
