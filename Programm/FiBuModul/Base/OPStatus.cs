namespace FiBuModul.Base
{
    /// <summary>
    /// Status eines offenen Postens (Spalte eStatus der Tabelle offene_posten).
    /// </summary>
    public enum OPStatus
    {
        // die gespeicherten Werte nach dem SQL der Aufrufer: offene Posten mit eStatus=1 (Kassenblatt, MahnwesenEinrichtung),
        // die ausgeglichenen sind eStatus 0 (PersonKonto.OffenePosten und die Mahnläufe summieren eStatus<>0)
        ausgeglichen = 0,
        offen = 1,
        /// <summary>vollständig bezahlt, wie ausgeglichen</summary>
        Beglichen = ausgeglichen
    }
}
