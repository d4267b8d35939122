/*
 * Maps projekthistoriezuordnung to HistoryID and ProjektID with no PrimaryKey. HistoryID has the
 * same column name as in the other history assignment tables of this schema.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle projekthistoriezuordnung.
    /// </summary>
    public sealed class ProjekthistoriezuordnungTable : Table
    {
        public readonly TableColumn HistoryID;
        public readonly TableColumn ProjektID;

        public ProjekthistoriezuordnungTable(string alias) : base("projekthistoriezuordnung", alias)
        {
            HistoryID = new TableColumn(this, "HistoryID");
            ProjektID = new TableColumn(this, "ProjektID");
        }
    }
}
