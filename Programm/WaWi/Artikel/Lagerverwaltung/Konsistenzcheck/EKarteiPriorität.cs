namespace WaWi.Artikel.Lagerverwaltung.Konsistenzcheck
{
    /// <summary>
    /// Priorität einer Lagerplanungszeile (lagerplanung.ePrioritaet), die die Prüfung beim Neuanlegen schreibt. Normal ist
    /// 0: der Wert, den eine Lagerplanung ohne gesetzte Priorität speichert und mit dem WaWi die gewöhnlichen Zeilen abfragt.
    /// </summary>
    public enum EKarteiPriorität
    {
        Normal = 0
    }
}
