namespace DatabaseLibrary
{
    /// <summary>
    /// Schnittstelle (Treiber), über die die Verbindung zum Datenbankserver aufgebaut wird.
    /// Die Schreibweisen MySql/MySQL/MYSQL/MYSQLI/MariaDB/SERVER_NEXT sind ein und derselbe Wert 0: so ist
    /// default(DB_INTERFACE) (Rückfall beim Lesen eines Skripts und im Dialog "Neuer Mandant") wie der eine Eintrag
    /// SERVER_NEXT dieses Dialogs die MySQL/MariaDB-Schnittstelle.
    /// Gespeichert und verglichen wird der Name (ToString, in mandanten.eInterface 'MySql'); bei gleichen Werten wählt
    /// ToString den Namen nach der Reihenfolge, diese gibt "MySQL" (nicht umstellen).
    /// </summary>
    public enum DB_INTERFACE
    {
        Undefined = -1,
        None = Undefined,
        Unbekannt = Undefined,
        MYSQLI = MySql,
        SERVER_NEXT = MySql,
        MariaDB = MySql,
        MySql = 0,
        MySQL = MySql,
        MYSQL = MySql
    }
}
