/*
 * Describes the table sendunghistoryzuordnung to the query layer. The constructor passes the fixed
 * name and the caller's alias to Table and creates its HistoryID and SendungID columns, both bound
 * to this instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle sendunghistoryzuordnung.
    /// </summary>
    public sealed class SendunghistoryzuordnungTable : Table
    {
        public readonly TableColumn HistoryID;
        public readonly TableColumn SendungID;

        public SendunghistoryzuordnungTable(string alias) : base("sendunghistoryzuordnung", alias)
        {
            HistoryID = new TableColumn(this, "HistoryID");
            SendungID = new TableColumn(this, "SendungID");
        }
    }
}
