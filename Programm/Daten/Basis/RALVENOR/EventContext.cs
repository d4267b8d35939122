namespace Daten.Basis.RALVENOR
{
    /// <summary>Welche Ereignisliste der Zeitserver liefern soll.</summary>
    public enum EventContext : byte
    {
        GlobalEventList = 0,
        LocalEventList = 1,
        VisualEventList = 2,
        Unterbrechungen = 3,
    }
}
