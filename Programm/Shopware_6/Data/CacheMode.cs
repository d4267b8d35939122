namespace Shopware_6.Data
{
    /// <summary>
    /// Wie lange geladene Daten zwischengespeichert werden.
    /// </summary>
    public enum CacheMode
    {
        /// <summary>Immer aus der Datenbank lesen.</summary>
        None = 0,
        /// <summary>Für eine begrenzte Zeit zwischenspeichern.</summary>
        Temporary = 1,
        /// <summary>Für die Laufzeit des Programms zwischenspeichern.</summary>
        Permanent = 2
    }
}
