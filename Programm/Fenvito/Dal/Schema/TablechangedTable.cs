/*
 * Describes tablechanged with four columns, keyed on TableName without AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle tablechanged.
    /// </summary>
    public sealed class TablechangedTable : DatabaseLibrary.Dal.Table
    {
        public TablechangedTable(string alias) : base("tablechanged", alias)
        {
            TableName = new TableColumn(caller: this, aName: "TableName");
            // The key is TableName itself, not a numeric id, and no AutoIncrement is set.
            PrimaryKey = TableName;
            UserID = new TableColumn(caller: this, aName: "UserID");
            // The field NVersion is built with aName nVersion, and DatetimeChanged on the next
            // line with datetimeChanged.
            NVersion = new TableColumn(caller: this, aName: "nVersion");
            DatetimeChanged = new TableColumn(caller: this, aName: "datetimeChanged");
        }

        public readonly DatabaseLibrary.Dal.TableColumn TableName;
        public readonly DatabaseLibrary.Dal.TableColumn UserID;
        public readonly DatabaseLibrary.Dal.TableColumn NVersion;
        public readonly DatabaseLibrary.Dal.TableColumn DatetimeChanged;
    }
}
