namespace WaWi.Belege.GAEB
{
    /// <summary>
    /// Ergebnis eines eingelesenen GAEB-Dokuments.
    /// </summary>
    public interface IGAEBImport
    {
    }
}
