namespace DatabaseLibrary
{
    /// <summary>
    /// Art des Datenbankservers. Die Schreibweisen MySql/MySQL/MYSQL usw. sind ein und derselbe Wert.
    /// </summary>
    public enum DB_TYPE
    {
        Undefined = 0,
        MySql = 1,
        MySQL = MySql,
        MYSQL = MySql,
        MARIADB = MySql,
        PostgreSql = 2,
        POSTGRESQL = PostgreSql,
        // der MySQL-Server über den .NET-Treiber: die virtuelle Liste (FenvitoVirtualListView_OBSOLETE) blättert unter diesem
        // Namen mit LIMIT und FOUND_ROWS()
        SQLServerDotNet = MySql,
        MS_SQL = 3
    }
}
