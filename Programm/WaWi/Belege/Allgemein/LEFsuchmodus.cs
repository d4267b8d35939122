namespace WaWi.Belege.Allgemein
{
    /// <summary>
    /// Suche nach Belegen über Lieferantenfremdbelege (LEF) und Fremdbelege (FE).
    /// </summary>
    public enum LEFsuchmodus
    {
        Egal = 0,
        Fe,
        LefUndFeVerknüpft,
        Equals,
        STARTSWITH,
    }
}
