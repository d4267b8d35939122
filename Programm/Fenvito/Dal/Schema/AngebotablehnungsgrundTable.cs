using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle angebotablehnungsgrund.
    /// </summary>
    public sealed class AngebotablehnungsgrundTable : Table
    {

        public AngebotablehnungsgrundTable(string alias) : base("angebotablehnungsgrund", alias)
        {
        }
    }
}
