namespace PPS.Fertigungsaufträge.ProduktionbedarfListen
{
    /// <summary>
    /// Differenziert, warum eine Produktionsbedarfsliste erstellt wurde
    /// </summary>
    public enum ProduktionvorschlagArt
    {
        /// <summary>
        /// Auftragsänderung has the implicit value 1.
        /// </summary>
        eigenständig = 0,
        Auftragsänderung
    }
}
