namespace WaWi.Belege.Serials
{
    /// <summary>
    /// Controls batch entry; EingabeErzwingen follows the master data but makes entry mandatory.
    /// </summary>
    public enum ChargenBehandlung
    {
        Keine = 0,
        Ja = 1,                         //Lt. Stammdaten,
        EingabeErzwingen = 2,           //Lt. Stammdaten, aber Eingabe erzwingen
    }
}
