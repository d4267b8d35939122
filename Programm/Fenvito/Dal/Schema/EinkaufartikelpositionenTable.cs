/*
 * Maps the einkaufartikelpositionen table to a single column, BestellungArtikelPositionenID. The
 * constructor sets neither PrimaryKey nor AutoIncrement, so this class registers no key for the
 * table.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle einkaufartikelpositionen.
    /// </summary>
    public sealed class EinkaufartikelpositionenTable : Table
    {
        public readonly TableColumn BestellungArtikelPositionenID;

        public EinkaufartikelpositionenTable(string alias) : base("einkaufartikelpositionen", alias)
        {
            BestellungArtikelPositionenID = new TableColumn(this, "BestellungArtikelPositionenID");
        }
    }
}
