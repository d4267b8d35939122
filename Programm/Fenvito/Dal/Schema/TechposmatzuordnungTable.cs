/*
 * Describes the table techposmatzuordnung. The constructor binds TechPosID and VariantenID to this
 * instance. VariantenID carries the same name as the primary key of VariantenTable.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle techposmatzuordnung.
    /// </summary>
    public sealed class TechposmatzuordnungTable : Table
    {
        public readonly TableColumn TechPosID;
        public readonly TableColumn VariantenID;

        public TechposmatzuordnungTable(string alias) : base("techposmatzuordnung", alias)
        {
            TechPosID = new TableColumn(this, "TechPosID");
            VariantenID = new TableColumn(this, "VariantenID");
        }
    }
}
