using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle bestellunglieferanschriften.
    /// </summary>
    public sealed class BestellunglieferanschriftenTable : Table
    {

        public BestellunglieferanschriftenTable(string alias) : base("bestellunglieferanschriften", alias)
        {
        }
    }
}
