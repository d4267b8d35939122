namespace FiBuModul.Base
{
    /// <summary>
    /// Status eines offenen Postens (Spalte eStatus der Tabelle offene_posten).
    /// </summary>
    public enum OPStatus
    {
        offen = 0,
        ausgeglichen = 1,
        /// <summary>vollständig bezahlt, wie ausgeglichen</summary>
        Beglichen = ausgeglichen
    }
}
