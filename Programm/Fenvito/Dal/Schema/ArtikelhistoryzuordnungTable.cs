/*
 * Maps the two-column table artikelhistoryzuordnung, with ArtikelID and HistoryID bound to this
 * instance. No primary key and no auto-increment are declared.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle artikelhistoryzuordnung.
    /// </summary>
    public sealed class ArtikelhistoryzuordnungTable : Table
    {
        public readonly TableColumn ArtikelID;
        public readonly TableColumn HistoryID;

        public ArtikelhistoryzuordnungTable(string alias) : base("artikelhistoryzuordnung", alias)
        {
            ArtikelID = new TableColumn(this, "ArtikelID");
            HistoryID = new TableColumn(this, "HistoryID");
        }
    }
}
