using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle techposition.
    /// </summary>
    public sealed class TechpositionTable : Table
    {
        public readonly TableColumn TechnologieID;

        public TechpositionTable(string alias) : base("techposition", alias)
        {
            TechnologieID = new TableColumn(this, "TechnologieID");
        }
    }
}
