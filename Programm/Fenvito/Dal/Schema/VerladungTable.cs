using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle verladung.
    /// </summary>
    public sealed class VerladungTable : Table
    {
        public readonly TableColumn Nummer;

        public VerladungTable(string alias) : base("verladung", alias)
        {
            Nummer = new TableColumn(this, "Nummer");
        }
    }
}
