/*
 * Describes the table stuecklistenhistoryzuordnung. The constructor passes the fixed name and the
 * alias to Table and binds its two columns to this instance. The key column is spelled
 * StuecklisteID, singular.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle stuecklistenhistoryzuordnung.
    /// </summary>
    public sealed class StuecklistenhistoryzuordnungTable : Table
    {
        public readonly TableColumn HistoryID;
        public readonly TableColumn StuecklisteID;

        public StuecklistenhistoryzuordnungTable(string alias) : base("stuecklistenhistoryzuordnung", alias)
        {
            HistoryID = new TableColumn(this, "HistoryID");
            StuecklisteID = new TableColumn(this, "StuecklisteID");
        }
    }
}
