namespace DatabaseLibrary
{
    /// <summary>
    /// Anmeldedaten eines Benutzers an einer Mandantendatenbank.
    /// Ist <see cref="DbConn"/> bereits offen und <see cref="SkipLoginChecks"/> gesetzt, wird diese Verbindung übernommen.
    /// </summary>
    public class LogonData
    {
        public DB_INTERFACE Interface { get; set; }
        public string Host { get; set; }
        public string Database { get; set; }
        public uint Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public DbConnectionRaw DbConn { get; set; }
        public bool SkipLoginChecks { get; set; }
        public int UserID { get; set; }

        public LogonData(DB_INTERFACE Interface, string Host, string Database, uint Port, string Username, string Password)
        {
            this.Interface = Interface;
            this.Host = Host;
            this.Database = Database;
            this.Port = Port;
            this.Username = Username;
            this.Password = Password;
        }
    }
}
