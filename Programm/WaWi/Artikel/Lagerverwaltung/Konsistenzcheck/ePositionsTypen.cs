namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    /// <summary>
    /// Weitere Positionsarten (bestellungartikelpositionen.ePositionsTyp), die die Retouren- und Beistellprüfung
    /// hinzunimmt; Werte des <see cref="WindowsControlLibrary.Belege.PositionsTyp"/>. Material ist die Beistellung an
    /// den Lieferanten: dasselbe SQL liest den Artikel nur bei bap.ePositionsTyp=80 (das Gegenstück für den Kunden ist 70).
    /// </summary>
    public enum ePositionsTypen
    {
        Material = WindowsControlLibrary.Belege.PositionsTyp.Lieferantenbeistellung,
        Dienstleistung = WindowsControlLibrary.Belege.PositionsTyp.Dienstleistung
    }
}
