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
        SQLServerDotNet = 3,
        MS_SQL = SQLServerDotNet
    }
}
