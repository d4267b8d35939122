namespace WaWi.Belege.Serials
{
    /// <summary>
    /// Ein Einzelobjekt (Serie, Charge, Zeichnungsnummer) einer Belegposition.
    /// </summary>
    public interface IPositionsEinzelObjekt
    {
    }
}
