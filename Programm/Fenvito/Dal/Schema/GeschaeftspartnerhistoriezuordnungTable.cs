/*
 * Maps the two-column table geschaeftspartnerhistoriezuordnung, GeschaeftspartnerID and HistoryID.
 * Neither column is set as PrimaryKey, so this class registers no key for the table.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle geschaeftspartnerhistoriezuordnung.
    /// </summary>
    public sealed class GeschaeftspartnerhistoriezuordnungTable : Table
    {
        public readonly TableColumn GeschaeftspartnerID;
        public readonly TableColumn HistoryID;

        public GeschaeftspartnerhistoriezuordnungTable(string alias) : base("geschaeftspartnerhistoriezuordnung", alias)
        {
            GeschaeftspartnerID = new TableColumn(this, "GeschaeftspartnerID");
            HistoryID = new TableColumn(this, "HistoryID");
        }
    }
}
