namespace Daten.Mgmt.Personal.Gebäudemanagement
{
    /// <summary>
    /// Ebene einer Schließanlage; der Wert steht in schliessberechtigungen.AnlagenTyp
    /// (Standort 0 … Tür 4, wie die Löschabfragen der Anlagen ihn verwenden).
    /// </summary>
    public enum SchließanlagenTyp
    {
        Standort = 0,
        Gebäude = 1,
        Gebäudebereich = 2,
        Raum = 3,
        Tür = 4
    }
}
