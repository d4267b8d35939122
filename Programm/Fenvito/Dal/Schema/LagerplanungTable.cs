using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle lagerplanung.
    /// </summary>
    public sealed class LagerplanungTable : Table
    {
        public readonly TableColumn VariantenID;

        public LagerplanungTable(string alias) : base("lagerplanung", alias)
        {
            VariantenID = new TableColumn(this, "VariantenID");
        }
    }
}
