namespace WaWi.Artikel.Artikelstamm
{
    /// <summary>
    /// Zeiteinheiten als ID der Tabelle einheiten (so wie WertEinheit.MinimierteZeitEinheit sie lädt: 11 Sekunden,
    /// 12 Minuten, 13 Stunden, 14 Tage).
    /// </summary>
    public enum agTimeUnit
    {
        Minutes = 12
    }
}
