namespace WindowsControlLibrary.Mandanten
{
    /// <summary>
    /// Einstellungen der direkten MySQL-Anbindung im Registry-Schlüssel "MySQL_Direct" (unter DbConnectionRaw.RK_BASE).
    /// </summary>
    public static class CMySqlDirect
    {
        /// <summary>Name des Werts mit den Verbindungsoptionen (DWORD).</summary>
        public const string RK_MYSQL_OPTION = "Option";
    }
}
