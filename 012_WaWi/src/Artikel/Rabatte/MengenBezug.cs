namespace WaWi.Artikel.Rabatte
{
    /// <summary>
    /// Sets which unit the quantity of a discount refers to.
    /// </summary>
    public enum MengenBezug
    {
        Automatisch,
        EKstamm,
        Lager,
        PPS
    }
}
