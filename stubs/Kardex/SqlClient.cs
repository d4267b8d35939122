// Stand-in (plain) für den MS-SQL-Client (Microsoft.Data.SqlClient), über den der Kardex-Abgleich
// (WaWi.ImportExport.Kardex.KardexAbgleich) die Datenbank des Kardex-Lagersystems liest. Einen MS-SQL-Server
// gibt es hier nicht: die Verbindungsangaben der Kardex-Einrichtung (Server, Datenbank, Benutzer, Kennwort) öffnen
// eine Datenbank auf dem MariaDB-Server; deren Tabellen legt Kardex.sql daneben an. Nur die Namen, die der Abgleich nutzt.
using System;
using System.Data.Common;
using MySqlConnector;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        internal readonly MySqlConnection Verbindung;

        // "Data Source", "Initial Catalog", "User ID" und "Password" versteht MySqlConnector unter denselben Namen.
        public SqlConnection(string connectionString) => Verbindung = new MySqlConnection(connectionString);

        public void Open() => Verbindung.Open();

        public void Dispose() => Verbindung.Dispose();
    }

    public sealed class SqlCommand : IDisposable
    {
        private readonly MySqlCommand befehl;

        public SqlCommand(string cmdText, SqlConnection connection) => befehl = new MySqlCommand(cmdText, connection.Verbindung);

        public DbDataReader ExecuteReader() => befehl.ExecuteReader();

        public void Dispose() => befehl.Dispose();
    }
}
