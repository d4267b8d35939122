/*
 * Maps the mandantensprache table to three columns, making MandantenspracheID the PrimaryKey with
 * AutoIncrement and adding SprachID and aBezeichnung as plain columns.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle mandantensprache.
    /// </summary>
    public sealed class MandantenspracheTable : Table
    {
        public readonly TableColumn MandantenspracheID;
        public readonly TableColumn SprachID;
        public readonly TableColumn aBezeichnung;

        public MandantenspracheTable(string alias) : base("mandantensprache", alias)
        {
            MandantenspracheID = new TableColumn(this, "MandantenspracheID");
            PrimaryKey = MandantenspracheID;
            AutoIncrement = true;
            // The key is MandantenspracheID, not SprachID; SprachID is an ordinary column.
            SprachID = new TableColumn(this, "SprachID");
            aBezeichnung = new TableColumn(this, "aBezeichnung");
        }
    }
}
