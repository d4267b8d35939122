namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Zuordnung einer Materialentnahme oder Einlagerung eines Fertigungsauftrags (PPS) zu den Lagereinzelobjekten,
    /// die die Lagerverwaltung beim Buchen anlegt.
    /// </summary>
    public interface IEntnahmeEinlagerungZuo
    {
        int AuftragID { get; }

        int GebindeID { get; }

        string Serial { get; }

        string Charge { get; }

        string Zeichnungsnummer { get; }

        string Version { get; }

        void Create(int LeoID, decimal Menge);
    }
}
