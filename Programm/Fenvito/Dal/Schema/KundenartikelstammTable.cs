using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle kundenartikelstamm.
    /// </summary>
    public sealed class KundenartikelstammTable : Table
    {

        public KundenartikelstammTable(string alias) : base("kundenartikelstamm", alias)
        {
        }
    }
}
