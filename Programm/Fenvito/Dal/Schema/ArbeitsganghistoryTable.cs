/*
 * Maps the "arbeitsganghistory" table: the constructor creates a TableColumn for each of its five
 * columns against this instance and makes HISTORYID the auto-incrementing primary key, assigned
 * after that column object exists.
 */
using DatabaseLibrary.Dal;
using Tools;

namespace Fenvito.Dal.Schema;

public sealed class ArbeitsganghistoryTable : Table
{
    public readonly TableColumn HistoryID;
    public readonly TableColumn ArbeitsgangID;
    public readonly TableColumn UserID;
    public readonly TableColumn aMessage;
    public readonly TableColumn Timestamp;

    public ArbeitsganghistoryTable(string alias): base ("arbeitsganghistory", alias)
    {
        HistoryID = new TableColumn(this, "HISTORYID");
        PrimaryKey = HistoryID;
        AutoIncrement = true;
        ArbeitsgangID = new TableColumn(this, "ARBEITSGANGID");
        UserID = new TableColumn(this, "USERID");
        aMessage = new TableColumn(this, "AMESSAGE");
        Timestamp = new TableColumn(this, "TIMESTAMP");
    }
}
