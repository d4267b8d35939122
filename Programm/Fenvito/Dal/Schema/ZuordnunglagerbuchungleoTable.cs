/*
 * Describes the zuordnunglagerbuchungleo table: the constructor passes the table name and alias to
 * the base Table, makes ZuordnungID the PrimaryKey and sets AutoIncrement, then creates the
 * SelektionsID, LeoID and Umlagerungsmenge columns.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZuordnunglagerbuchungleoTable : Table
    {
        public readonly TableColumn ZuordnungID;
        public readonly TableColumn SelektionsID, LeoID, Umlagerungsmenge;

        public ZuordnunglagerbuchungleoTable(string alias) : base("zuordnunglagerbuchungleo", alias)
        {
            ZuordnungID = new TableColumn(this, "ZuordnungID");
            PrimaryKey = ZuordnungID;
            AutoIncrement = true;

            SelektionsID = new TableColumn(this, "SelektionsID");
            LeoID = new TableColumn(this, "LeoID");
            Umlagerungsmenge = new TableColumn(this, "Umlagerungsmenge");
        }
    }
}
