using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle fahrtenbuchreisezuordnung.
    /// </summary>
    public sealed class FahrtenbuchreisezuordnungTable : Table
    {

        public FahrtenbuchreisezuordnungTable(string alias) : base("fahrtenbuchreisezuordnung", alias)
        {
        }
    }
}
