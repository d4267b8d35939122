namespace WaWi.Belege.ImportExport
{
    /// <summary>
    /// Eine Position eines Belegs im XML-Austausch.
    /// </summary>
    public interface IPositionXML
    {
    }
}
