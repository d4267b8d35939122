namespace WaWi.Belege.Serials
{
    /// <summary>
    /// Steuert die Seriennummerneingabe einer Position; EingabeErzwingen folgt den Stammdaten, macht die Eingabe aber zur Pflicht.
    /// </summary>
    public enum SerialBehandlung
    {
        Keine = 0,
        Ja = 1,                         //Lt. Stammdaten,
        EingabeErzwingen = 2,           //Lt. Stammdaten, aber Eingabe erzwingen
    }
}
