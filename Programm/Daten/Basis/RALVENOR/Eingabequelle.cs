namespace Daten.Basis.RALVENOR
{
    /// <summary>Quelle einer Terminal-Eingabe; EQ.Short4 liefert die 4-stellige Kurzform.</summary>
    public enum Eingabequelle : byte
    {
        None = 0,
        Remote = 1,
        Barcode = 2,
        Fingerprint = 3,
        Transponder = 4,
        Tastatur = 5,
        Aux_6 = 6,
        Aux_7 = 7,
        Aux_8 = 8,
        Lokal = 9,
        LoRe = 10,
    }
}
