using System;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// eVertragsstatus einer Textposition: das obere Halbbyte hält die Art, das untere die Merker.
    /// </summary>
    [Flags]
    public enum Vertragsstatus : byte
    {
        Keiner = 0x00,
        VertragspositionAktuell = 0x01,
        Periodentext = 0x10,
    }
}
