/*
 * Maps inventurhistoryzuordnung to HistoryID and InventurID with no PrimaryKey. InventurID has the
 * same column name as InventurTable's key.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle inventurhistoryzuordnung.
    /// </summary>
    public sealed class InventurhistoryzuordnungTable : Table
    {
        public readonly TableColumn HistoryID;
        public readonly TableColumn InventurID;

        public InventurhistoryzuordnungTable(string alias) : base("inventurhistoryzuordnung", alias)
        {
            HistoryID = new TableColumn(this, "HistoryID");
            InventurID = new TableColumn(this, "InventurID");
        }
    }
}
