using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle kostenstelle.
    /// </summary>
    public sealed class KostenstelleTable : Table
    {

        public KostenstelleTable(string alias) : base("kostenstelle", alias)
        {
        }
    }
}
