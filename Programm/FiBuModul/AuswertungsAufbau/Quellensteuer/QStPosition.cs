namespace FiBuModul.AuswertungsAufbau.Quellensteuer
{
    /// <summary>
    /// Positionen der Quellensteuermeldung (Tabelle qstpositionen), je Jahr, Kontenrahmen und Ort.
    /// </summary>
    public static class QStPosition
    {
        /// <summary>
        /// Bedingung auf die Spalte OrtID für die Positionen eines Ortes, als SQL-Liste mit
        /// führendem Leerzeichen (z. B. " IN (12)"), die direkt hinter den Spaltennamen gehängt wird.
        /// </summary>
        public static string OrtIDListeAusgeben(int OrtID)
        {
            return " IN (" + OrtID.ToString() + ")";
        }
    }
}
