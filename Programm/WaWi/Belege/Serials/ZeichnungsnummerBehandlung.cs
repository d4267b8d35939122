namespace WaWi.Belege.Serials
{
    /// <summary>
    /// Steuert die Eingabe der Zeichnungsnummern einer Position, wie ChargenBehandlung und SerialBehandlung.
    /// </summary>
    public enum ZeichnungsnummerBehandlung
    {
        Keine = 0,
        Ja = 1,                         //Lt. Stammdaten,
        EingabeErzwingen = 2,           //Lt. Stammdaten, aber Eingabe erzwingen
    }
}
