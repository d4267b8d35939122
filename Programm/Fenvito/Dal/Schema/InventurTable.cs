/*
 * Maps the inventur table to a single column, InventurID, which the constructor makes the
 * PrimaryKey with AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle inventur.
    /// </summary>
    public sealed class InventurTable : Table
    {
        public readonly TableColumn InventurID;

        public InventurTable(string alias) : base("inventur", alias)
        {
            InventurID = new TableColumn(this, "InventurID");
            PrimaryKey = InventurID;
            AutoIncrement = true;
        }
    }
}
