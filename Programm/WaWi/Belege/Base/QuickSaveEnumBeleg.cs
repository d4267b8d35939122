/*
 * Single-bit flags name the columns for a selective save; callers combine them with bitwise OR and
 * test them with bitwise AND.
 */
using System;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Spalten, die BelegBase.QuickSave einzeln schreibt; als Bitfeld kombinierbar.
    /// </summary>
    [Flags]
    public enum QuickSaveEnumBeleg : uint
    {
        /// <summary>
        /// Each value doubles the last, so Bezahlt | BereitsBezahlt gives 0x60 and both bits stay
        /// separately testable.
        /// </summary>
        ArchivFlag = 0x1,
        Ausgedruckt = 0x2,
        BelegTyp = 0x4,
        TypSchluessel = 0x8,
        Bestätigt = 0x10,
        Bezahlt = 0x20,
        BereitsBezahlt = 0x40,
        LetzteZahlung = 0x80,
        dateFaellig = 0x100,
        StatusFlags = 0x200,
        Preisliste = 0x400,
        IstFix = 0x800,
        Wechselgeld = 0x1000,
        MHD = 0x2000,
        Zahlungsstatus = 0x4000,
    }
}
