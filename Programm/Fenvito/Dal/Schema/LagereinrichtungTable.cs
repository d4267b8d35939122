/*
 * Describes the lagereinrichtung table to the data layer, with one column, StandardlagerID, and no
 * primary key or auto-increment set here.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle lagereinrichtung.
    /// </summary>
    public sealed class LagereinrichtungTable : Table
    {
        public readonly TableColumn StandardlagerID;

        /// <summary>
        /// The alias goes unchanged to the base table, together with the fixed table name.
        /// </summary>
        public LagereinrichtungTable(string alias) : base("lagereinrichtung", alias)
        {
            StandardlagerID = new TableColumn(this, "StandardlagerID");
        }
    }
}
