using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle vertreter.
    /// </summary>
    public sealed class VertreterTable : Table
    {

        public VertreterTable(string alias) : base("vertreter", alias)
        {
        }
    }
}
