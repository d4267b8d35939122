/*
 * Describes the zahlungsarten table for the data layer: the constructor passes the table name and
 * the caller's alias to the base Table, makes ZahlungsartID the PrimaryKey and creates the aBez
 * and bStandard columns for this instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZahlungsartenTable : Table
    {
        public readonly TableColumn ZahlungsartID;
        public readonly TableColumn aBez, bStandard;

        public ZahlungsartenTable(string alias) : base("zahlungsarten", alias)
        {
            ZahlungsartID = new TableColumn(this, "ZahlungsartID");
            PrimaryKey = ZahlungsartID;

            aBez = new TableColumn(this, "aBez");
            bStandard = new TableColumn(this, "bStandard");
        }
    }
}
