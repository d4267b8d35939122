namespace WaWi.Berichtsgenerator
{
    /// <summary>
    /// Betriebsart einer Tabelle des Berichtsgenerators: Entwurf, Erzeugen der temporären Tabelle oder Abfrage.
    /// </summary>
    public enum OpMode
    {
        Design = 0,
        Create,
        Query,
    }
}
