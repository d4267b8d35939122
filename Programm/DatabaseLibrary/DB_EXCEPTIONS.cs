namespace DatabaseLibrary
{
    /// <summary>
    /// Art eines Datenbankfehlers (<see cref="ZephirException.dbException"/>).
    /// </summary>
    public enum DB_EXCEPTIONS
    {
        NONE,
        UNKNOWN,
        /// <summary>Anmeldung oder Zugriff auf Datenbank/Befehl verweigert.</summary>
        ACCESS_DENIED,
        /// <summary>Zugriff auf eine Tabelle oder Spalte verweigert.</summary>
        NoRights,
        /// <summary>Die Berechtigung oder der Benutzer ist nicht (mehr) vergeben.</summary>
        UNKNOWN_GRANT,
    }
}
