namespace CallaTia
{
    /// <summary>
    /// Erweiterte Merkmale der Lizenz (<see cref="Lizenzen.CheckExtendedFeature(Lizenzmodul)"/>);
    /// der Wert ist die Nummer des Merkmals.
    /// </summary>
    public enum Lizenzmodul
    {
        Separater_Ansprechpartner = 11,
        SchnittstelleWaWiPPS = 12,
        XMLLager = 13,
        Technologie_AG_Einstellung = 14,
    }
}
