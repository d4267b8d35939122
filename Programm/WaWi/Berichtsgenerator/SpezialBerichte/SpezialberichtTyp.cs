namespace WaWi.Berichtsgenerator.SpezialBerichte
{
    /// <summary>
    /// Arten der Spezialberichte (in spezialberichte.eTyp gespeichert).
    /// </summary>
    public enum SpezialberichtTyp
    {
        FaWerkbereichBericht = 1,
        FaMaschinenpoolBericht = 2
    }
}
