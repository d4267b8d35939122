namespace WaWi.Pakete
{
    /// <summary>
    /// Ebene einer Sendung: die Sendung selbst oder eine ihrer Packstück- und Artikelpositionen.
    /// </summary>
    public interface IVersendungPosition
    {
        int ID { get; }

        Sendung3 Sendung { get; }

        IVersendungPosition Parent { get; }
    }
}
