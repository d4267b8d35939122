using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle buchung.
    /// </summary>
    public sealed class BuchungTable : Table
    {
        public readonly TableColumn PeriodeID;

        public BuchungTable(string alias) : base("buchung", alias)
        {
            PeriodeID = new TableColumn(this, "PeriodeID");
        }
    }
}
