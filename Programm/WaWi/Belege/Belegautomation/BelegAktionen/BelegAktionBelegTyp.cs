namespace WaWi.Belege.Belegautomation.BelegAktionen
{
    /// <summary>
    /// Belegart, von der und zu der ein Auslöser einer Belegaktion greift.
    /// </summary>
    public enum BelegAktionBelegTyp
    {
        Alle = 0,
    }
}
