namespace WaWi.Belege.Serials
{
    /// <summary>
    /// Einzelobjekt eines Folgebelegs, das eine Restmenge für weitere Überführungen führt.
    /// </summary>
    public interface IPositionsEinzelObjekt_Ex : IPositionsEinzelObjekt
    {
        decimal RestMenge { get; }
    }
}
