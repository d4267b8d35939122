/*
 * Maps the two-column table aufgabenhistoryzuordnung, with AufgabenID and HistoryID bound to this
 * instance. No primary key and no auto-increment are declared.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle aufgabenhistoryzuordnung.
    /// </summary>
    public sealed class AufgabenhistoryzuordnungTable : Table
    {
        public readonly TableColumn AufgabenID;
        public readonly TableColumn HistoryID;

        public AufgabenhistoryzuordnungTable(string alias) : base("aufgabenhistoryzuordnung", alias)
        {
            AufgabenID = new TableColumn(this, "AufgabenID");
            HistoryID = new TableColumn(this, "HistoryID");
        }
    }
}
