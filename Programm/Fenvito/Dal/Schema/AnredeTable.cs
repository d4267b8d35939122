using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle anrede.
    /// </summary>
    public sealed class AnredeTable : Table
    {

        public AnredeTable(string alias) : base("anrede", alias)
        {
        }
    }
}
