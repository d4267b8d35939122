namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    /// <summary>
    /// Art einer Lagerplanungszeile, wie die Lagerkonsistenzprüfung sie nach lagerplanung.ePlanungsTyp summiert; die Werte
    /// sind die des <see cref="Lagerplanung.LagerplanungsTyp"/> (Lieferung: verfügt, RetoureVK: Rücknahme, RetoureEK: Rückgabe).
    /// </summary>
    public enum Buchungsart
    {
        Bestellung = 1,
        Lieferung = 2,
        Reservierung = 3,
        Produktion = 4,
        RetoureVK = 6,
        RetoureEK = 7
    }
}
