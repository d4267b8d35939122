/*
 * Maps the two-column table ansprechpartnerkategorienzuordnung, with AnspID and KategorienID bound
 * to this instance. No primary key and no auto-increment are declared.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle ansprechpartnerkategorienzuordnung.
    /// </summary>
    public sealed class AnsprechpartnerkategorienzuordnungTable : Table
    {
        public readonly TableColumn AnspID;
        public readonly TableColumn KategorienID;

        public AnsprechpartnerkategorienzuordnungTable(string alias) : base("ansprechpartnerkategorienzuordnung", alias)
        {
            AnspID = new TableColumn(this, "AnspID");
            KategorienID = new TableColumn(this, "KategorienID");
        }
    }
}
