namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    /// <summary>
    /// Markierung einer Lagerplanungszeile (Spalte lagerplanung.CheckTag2) während der Lagerkonsistenzprüfung: die Art
    /// der Sollzeile, zu der sie passt. Die Werte sind die des <see cref="Lagerplanung.LagerplanungsTyp"/> derselben Art
    /// (die Prüfung setzt 2, 6 und 7 auch als Zahl); 0 heißt noch nicht zugeordnet.
    /// </summary>
    public enum CheckTag2
    {
        Bestellt = 1,
        Verfuegt = 2,
        Reserviert = 3,
        InProduktion = 4,
        RetoureKunde = 6,
        RetoureLieferant = 7,
        LeihbestandKunde = 8
    }
}
