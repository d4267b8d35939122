namespace DatabaseLibrary
{
    /// <summary>
    /// Schnittstelle (Treiber), über die die Verbindung zum Datenbankserver aufgebaut wird.
    /// Die Schreibweisen MySql/MySQL/MYSQL/MYSQLI/MariaDB sind ein und derselbe Wert.
    /// </summary>
    public enum DB_INTERFACE
    {
        Undefined = 0,
        None = Undefined,
        Unbekannt = Undefined,
        MySql = 1,
        MySQL = MySql,
        MYSQL = MySql,
        MYSQLI = MySql,
        MariaDB = MySql,
        SERVER_NEXT = 2
    }
}
