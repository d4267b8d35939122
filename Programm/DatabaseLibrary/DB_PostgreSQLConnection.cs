namespace DatabaseLibrary
{
    /// <summary>
    /// Verbindung über einen PostgreSQL-Treiber (<see cref="DB_TYPE.POSTGRESQL"/>). Dieser Build verbindet nur über
    /// MySqlConnector; <see cref="DbConnectionRaw.Real_DB_Connection"/> ist daher nie von diesem Typ.
    /// </summary>
    public class DB_PostgreSQLConnection
    {
    }
}
