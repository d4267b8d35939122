namespace DatabaseLibrary
{
    /// <summary>
    /// Hilfen über die Tabelle tablechanged, in der jede Tabelle mit gemeinsam gepufferten Daten ihre Version führt.
    /// </summary>
    public static class DbTools2
    {
        /// <summary>
        /// Vermerkt eine Änderung an der Tabelle: zählt ihre Version hoch und hält Benutzer und Zeitpunkt fest.
        /// </summary>
        public static void SetTableChanged(DbConnection Db, int UserID, string Tabelle)
        {
            Db.nonquery("INSERT INTO tablechanged (TableName, UserID, nVersion, datetimeChanged) VALUES (@Tabelle, @UserID, 1, NOW()) " +
                "ON DUPLICATE KEY UPDATE UserID=@UserID, nVersion=nVersion+1, datetimeChanged=NOW()",
                new Parameter("Tabelle", Tabelle), new Parameter("UserID", UserID));
        }
    }
}
