namespace WaWi.Belege.Belegautomation.BelegAktionen
{
    /// <summary>
    /// Art des Auslösers einer Belegaktion (Spalte eTriggerType).
    /// </summary>
    public enum BelegAktionTriggerTyp
    {
        Belegüberführung = 0,
    }
}
