namespace WaWi.Belege.Verträge
{
    /// <summary>
    /// Welche Textposition ein Abrechnungszeitraum (Perio) im erzeugten Beleg bekommt: keine, die normale oder eine mit
    /// der Zeitspanne des Zeitraums.
    /// </summary>
    public enum PerioTextPosTyp
    {
        Keine,
        Normal,
        Zeitspanne,
    }
}
