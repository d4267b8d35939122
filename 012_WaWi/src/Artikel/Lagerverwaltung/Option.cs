namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Rückgängig marks a booking that is being reversed.
    /// </summary>
    public enum Option
    {
        Normal,
        Rückgängig,
        None
    }
}
