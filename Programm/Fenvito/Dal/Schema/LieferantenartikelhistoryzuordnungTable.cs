/*
 * Maps lieferantenartikelhistoryzuordnung to HistoryID and LieferantenartikelID with no key set.
 * LieferantenartikelID is also a column name in RabatteTable.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle lieferantenartikelhistoryzuordnung.
    /// </summary>
    public sealed class LieferantenartikelhistoryzuordnungTable : Table
    {
        public readonly TableColumn HistoryID;
        public readonly TableColumn LieferantenartikelID;

        public LieferantenartikelhistoryzuordnungTable(string alias) : base("lieferantenartikelhistoryzuordnung", alias)
        {
            HistoryID = new TableColumn(this, "HistoryID");
            LieferantenartikelID = new TableColumn(this, "LieferantenartikelID");
        }
    }
}
