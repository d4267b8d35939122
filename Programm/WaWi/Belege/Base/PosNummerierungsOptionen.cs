namespace WaWi.Belege.Base
{
    /// <summary>
    /// Welche Positionsnummern beim Neunummerieren neu vergeben werden.
    /// </summary>
    public enum PosNummerierungsOptionen
    {
        Alle = 0,
        NurNumerisch,
        NurIndex,
    }
}
