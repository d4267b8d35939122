using System;

namespace WindowsControlLibrary.Globalization
{
    /// <summary>
    /// Flags für Tabellenfelder (Daten.Globalization.Table)
    /// </summary>
    [Flags()]
    public enum FlagX
    {
        /// <summary>
        /// Bits 2 to 5, 7 and 10 to 15 are unused; new flags must not overlap the ones set here.
        /// </summary>
        None                =   0x00000,
        User                =   0x00001,
        Developer           =   0x00002,        
        /// <summary>
        /// Flags der Sprachschlüssel (stringkey.Version, SprachTupel.Flags) für den Sprachimport in freien Bits;
        /// NoUpdate ist 256 (SprachImport).
        /// </summary>
        Client              =   0x00004,
        Cursor              =   0x00008,
        Updated             =   0x00010,
        Deleted             =   0x00020,
        Future              =   0x00040,
        NoUserUpdate        =   0x00080,
        NoUpdate            =   0x00100,
        Past2               =   0x00100,
        Future2             =   0x00200,
        ReadOnly            =   0x10000,
        ProtectFormat       =   0x20000,
        /// <summary>
        /// ReadOnly, ProtectFormat, Special and Ignore use the upper bits 16 to 19.
        /// </summary>
        Special             =   0x40000,
        /// <summary>
        /// Ignore append Select statement
        /// </summary>
        Ignore              =   0x80000
    }
}
