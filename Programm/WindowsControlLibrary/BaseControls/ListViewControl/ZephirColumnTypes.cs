namespace WindowsControlLibrary.BaseControls.ListViewControl
{
    /// <summary>
    /// Explicit values 0 to 12 with no gaps. A new type needs the next free number.
    /// </summary>
    public enum ZephirColumnTypes
    {
        Nummer = 0,
        STRING = 1,
        INT = 2,
        DATE = 3,
        TIME = 4,
        DATETIME = 5,
        DECIMAL = 6,
        EINHEIT = 7,
        TAG = 8,
        BOOLEAN = 9,
        MonatJahr = 10,
        SachkontoNummer = 11,
        TypNummer = 12,
        // Dateigröße als Text ("1,5 MB", Dokumente.LadeGröße), sortiert nach Bytes
        FileSize = 13,
        // Namen der Dokumentenverwaltung (DokControl)
        String = STRING,
        Date = DATE
    }
}
