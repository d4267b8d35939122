namespace WaWi.Belege.Serials
{
    /// <summary>
    /// Die Einzelobjekte einer Basis- oder Folgeartikelposition.
    /// </summary>
    public interface IPositionsObjektCollection
    {
    }
}
