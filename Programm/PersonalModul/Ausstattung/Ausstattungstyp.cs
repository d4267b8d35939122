namespace PersonalModul.Ausstattung
{
    /// <summary>Art einer Ausstattung (Spalte AusstattungTyp).</summary>
    public enum Ausstattungstyp
    {
        Schlüssel = 0,
        Bestandteile = 1
    }
}
