namespace WindowsControlLibrary.SpecialControls.Einheiten
{
    /// <summary>
    /// Welche Schreibweise einer Einheit angezeigt wird (als eEinheitModus in der Datenbank gespeichert):
    /// Einheitenzeichen, Bezeichnung (Einzahl) oder Bezeichnung in der Mehrzahl.
    /// </summary>
    public enum WaWiEinheitModus
    {
        Einheitenzeichen = 0,
        Bezeichnung = 1,
        Bezeichnung_MZ = 2,

        // Ältere Schreibweisen derselben Werte
        Einheitzeichen = Einheitenzeichen,
        KurzzeichenEinzahl = Einheitenzeichen,
        Einheitname = Bezeichnung,
        Einzahl = Bezeichnung,
        Einheitname_Mehrzahl = Bezeichnung_MZ,
        Mehrzahl = Bezeichnung_MZ,
        unterlying = Einheitenzeichen,
    }
}
