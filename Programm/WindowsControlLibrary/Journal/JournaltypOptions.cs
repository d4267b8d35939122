using System;

namespace WindowsControlLibrary.Journal
{
    /// <summary>Optionen eines Journaltyps (<see cref="JournaltypAttribute"/>).</summary>
    [Flags]
    public enum JournaltypOptions
    {
        Keine = 0,
        /// <summary>Beim Wechsel des Eintrags wird nicht vor ungespeicherten Änderungen gewarnt.</summary>
        IgnoreNavigationWarning = 1
    }
}
