namespace Daten.Basis.RALVENOR
{
    /// <summary>Bezugszeitraum eines Saldotexts (SLD1).</summary>
    public enum SaldoTyp : byte
    {
        Heute = 0,
        Woche = 1,
        Monat = 2,
    }
}
