namespace WaWi.Belege.ImportExport
{
    /// <summary>
    /// Eine Position eines Belegs im XML-Austausch.
    /// </summary>
    public interface IPositionXML
    {
        /// <summary>Position im Beleg (Sortierung beim Import).</summary>
        int BelegPosition { get; }
    }
}
