namespace Zahlungsverkehr.Einrichtung
{
    /// <summary>
    /// Nach welchem Datum der Zahlungsvorschlag die offenen Posten zur Zahlung vorschlägt
    /// (Spalte eZahlvorschlag der Tabelle zahlverkehreinrichtung).
    /// </summary>
    public enum Zahlvorschlag
    {
        /// <summary>zum letzten Skontodatum</summary>
        Skonto = 0,
        /// <summary>zum Fälligkeitsdatum</summary>
        Fälligkeit = 1
    }
}
