namespace WaWi.Berichtsgenerator
{
    /// <summary>
    /// Schalter des <see cref="Querygenerator"/> (als int übergeben, bitweise kombinierbar): GenerateTemp füllt vorab
    /// die Hilfstabellen des Berichts, NoKey lässt den Schlüssel in der Feldliste weg.
    /// </summary>
    [System.Flags]
    public enum ToolFlags
    {
        None = 0,
        GenerateTemp = 1,
        NoKey = 2
    }
}
