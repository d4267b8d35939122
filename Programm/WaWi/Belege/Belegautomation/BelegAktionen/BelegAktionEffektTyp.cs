namespace WaWi.Belege.Belegautomation.BelegAktionen
{
    /// <summary>
    /// Art der Wirkung einer Belegaktion (unter eTriggerType gespeichert).
    /// </summary>
    public enum BelegAktionEffektTyp
    {
        Keine = 0,
    }
}
