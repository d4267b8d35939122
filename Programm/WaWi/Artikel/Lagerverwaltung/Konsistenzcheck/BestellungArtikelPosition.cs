namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    /// <summary>
    /// Zeile von bestellungartikelpositionen, wie die Lagerkonsistenzprüfung sie nach ihrer Positionsart auswählt.
    /// </summary>
    public static class BestellungArtikelPosition
    {
        /// <summary>
        /// Positionsarten (Spalte bestellungartikelpositionen.ePositionsTyp, auch stklst_positionen.Art), deren Zeilen
        /// bestellt bzw. verfügt planen. Die Werte sind die des <see cref="WindowsControlLibrary.Belege.PositionsTyp"/>:
        /// die Prüfung nimmt die drei nur zusammen und vergleicht im selben SQL sp.Art mit 10, 20 (Unterstückliste wird
        /// aufgelöst) und 50 (ArtikelID ist eine Lieferantenartikel-ID), bap.ePositionsTyp mit 50.
        /// </summary>
        public enum PosTypen
        {
            NORMAL = WindowsControlLibrary.Belege.PositionsTyp.Artikel,
            INTERN = WindowsControlLibrary.Belege.PositionsTyp.Stückliste,
            RUECKGABE = WindowsControlLibrary.Belege.PositionsTyp.Lieferantenartikel
        }
    }
}
