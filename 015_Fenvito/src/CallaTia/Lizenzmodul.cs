namespace CallaTia
{
    /// <summary>
    /// Erweiterte Merkmale der Lizenz (<see cref="Lizenzen.CheckExtendedFeature(Lizenzmodul)"/>);
    /// der Wert ist die Nummer des Merkmals.
    /// </summary>
    public enum Lizenzmodul
    {
        Separater_Ansprechpartner = 11,
    }
}
