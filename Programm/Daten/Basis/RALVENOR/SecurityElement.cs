namespace Daten.Basis.RALVENOR
{
    /// <summary>Art des Sicherheitselements eines Zugangscodes (ASC1, AC01).</summary>
    public enum SecurityElement : byte
    {
        None = 0,
        Transponder = 1,
        Pin = 2,
        Barcode = 3,
        Fingerprint = 4,
    }
}
