using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle fahrtenbuchreise.
    /// </summary>
    public sealed class FahrtenbuchreiseTable : Table
    {

        public FahrtenbuchreiseTable(string alias) : base("fahrtenbuchreise", alias)
        {
        }
    }
}
