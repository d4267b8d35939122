/*
 * Describes the zahlungsartjeland table, linking ZahlungsartID and LandID; the constructor passes
 * the table name and the caller's alias to the base Table and creates both columns bound to this
 * instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZahlungsartjelandTable : Table
    {
        public readonly TableColumn ZahlungsartID;
        public readonly TableColumn LandID;

        public ZahlungsartjelandTable(string alias) : base("zahlungsartjeland", alias)
        {
            ZahlungsartID = new TableColumn(this, "ZahlungsartID");
            PrimaryKey = ZahlungsartID;

            LandID = new TableColumn(this, "LandID");
            PrimaryKey = LandID;
        }
    }
}
