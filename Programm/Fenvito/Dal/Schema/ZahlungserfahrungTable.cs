/*
 * Describes the zahlungserfahrung table: the constructor passes the table name and alias to the
 * base Table, makes ZahlungserfahrungID the PrimaryKey and adds the single aBez column.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZahlungserfahrungTable : Table
    {
        public readonly TableColumn ZahlungserfahrungID;
        public readonly TableColumn aBez;

        public ZahlungserfahrungTable(string alias) : base("zahlungserfahrung", alias)
        {
            ZahlungserfahrungID = new TableColumn(this, "ZahlungserfahrungID");
            PrimaryKey = ZahlungserfahrungID;

            aBez = new TableColumn(this, "aBez");
        }
    }
}
