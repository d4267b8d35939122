using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle lagerort.
    /// </summary>
    public sealed class LagerortTable : Table
    {

        public LagerortTable(string alias) : base("lagerort", alias)
        {
        }
    }
}
