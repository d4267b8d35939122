/*
 * Maps the two-column table beleghistoryzuordnung, with BelegID and HistoryID bound to this
 * instance. No primary key or auto-increment is declared.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle beleghistoryzuordnung.
    /// </summary>
    public sealed class BeleghistoryzuordnungTable : Table
    {
        public readonly TableColumn BelegID;
        public readonly TableColumn HistoryID;

        public BeleghistoryzuordnungTable(string alias) : base("beleghistoryzuordnung", alias)
        {
            BelegID = new TableColumn(this, "BelegID");
            HistoryID = new TableColumn(this, "HistoryID");
        }
    }
}
