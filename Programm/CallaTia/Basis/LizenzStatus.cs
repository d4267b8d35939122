namespace CallaTia.Basis
{
    /// <summary>
    /// Ergebnis einer Anfrage an die Lizenzverwaltung (Dongle).
    /// </summary>
    public enum LizenzStatus
    {
        OK = 0,
        /// <summary>Kein Dongle gefunden oder die Lizenz ist nicht darauf.</summary>
        NotFound = 1,
        /// <summary>Alle Lizenzen des Typs sind belegt.</summary>
        NoFreeLicense = 2,
        /// <summary>Die Testzeit ist abgelaufen.</summary>
        TRIALEXPIRED = 3,
        /// <summary>Der Zugriff ist gesperrt (z. B. Mandant im Wartungsmodus).</summary>
        BLOCKED = 4,
        /// <summary>Die Lizenzdaten wurden noch nicht gelesen.</summary>
        NotInitialized = 5,
        /// <summary>Die Schnittstelle des Dongles fehlt oder meldet einen anderen Fehler.</summary>
        Error = 6,
    }
}
