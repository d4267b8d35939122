/*
 * Describes tablejoin: TableJoinID is built first and made PrimaryKey with AutoIncrement on,
 * followed by six columns stored in readonly fields. Its TabelleID column carries the same name as
 * the key of tabelle.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Klasse für die Tabelle tablejoin.
    /// </summary>
    public sealed class TablejoinTable : DatabaseLibrary.Dal.Table
    {
        public TablejoinTable(string alias) : base("tablejoin", alias)
        {
            TableJoinID = new TableColumn(caller: this, aName: "TableJoinID");
            // TableJoinID exists before this line, so PrimaryKey gets a real column.
            PrimaryKey = TableJoinID;
            AutoIncrement = true;
            BenutzerReportID = new TableColumn(caller: this, aName: "BenutzerReportID");
            // Built with the same name as the key column of TabelleTable.
            TabelleID = new TableColumn(caller: this, aName: "TabelleID");
            aAlias = new TableColumn(caller: this, aName: "aAlias");
            eJoinType = new TableColumn(caller: this, aName: "eJoinType");
            JoinTableID = new TableColumn(caller: this, aName: "JoinTableID");
            // JoinTableID and JoinColumnID are the last two columns built.
            JoinColumnID = new TableColumn(caller: this, aName: "JoinColumnID");
        }

        public readonly DatabaseLibrary.Dal.TableColumn TableJoinID;
        public readonly DatabaseLibrary.Dal.TableColumn BenutzerReportID;
        public readonly DatabaseLibrary.Dal.TableColumn TabelleID;
        public readonly DatabaseLibrary.Dal.TableColumn aAlias;
        public readonly DatabaseLibrary.Dal.TableColumn eJoinType;
        public readonly DatabaseLibrary.Dal.TableColumn JoinTableID;
        public readonly DatabaseLibrary.Dal.TableColumn JoinColumnID;
    }
}
