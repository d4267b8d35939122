/*
 * Describes the table technologie with the columns KopieNummer and aTechnologieNummer. The
 * constructor passes the fixed name and the alias to Table and binds both columns to this
 * instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle technologie.
    /// </summary>
    public sealed class TechnologieTable : Table
    {
        public readonly TableColumn KopieNummer;
        public readonly TableColumn aTechnologieNummer;

        public TechnologieTable(string alias) : base("technologie", alias)
        {
            KopieNummer = new TableColumn(this, "KopieNummer");
            aTechnologieNummer = new TableColumn(this, "aTechnologieNummer");
        }
    }
}
