namespace WaWi.Belege.Base
{
    /// <summary>
    /// Wie die lieferbare Menge einer Position ermittelt wird (GetMaxLieferMenge).
    /// </summary>
    public enum LieferbarkeitsTyp
    {
        Normal = 0,
        Direkt,
        Indirekt,
        Total,
    }
}
