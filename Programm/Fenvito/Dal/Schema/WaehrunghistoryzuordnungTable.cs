/*
 * Describes the table waehrunghistoryzuordnung. It pairs HistoryID with WaehrungID, the key column
 * name of WaehrungTable, and declares no primary key of its own.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle waehrunghistoryzuordnung.
    /// </summary>
    public sealed class WaehrunghistoryzuordnungTable : Table
    {
        public readonly TableColumn HistoryID;
        public readonly TableColumn WaehrungID;

        public WaehrunghistoryzuordnungTable(string alias) : base("waehrunghistoryzuordnung", alias)
        {
            HistoryID = new TableColumn(this, "HistoryID");
            WaehrungID = new TableColumn(this, "WaehrungID");
        }
    }
}
