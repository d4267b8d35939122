/*
 * Maps the kunden table to four columns, making KundenID the PrimaryKey with AutoIncrement on.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle kunden.
    /// </summary>
    public sealed class KundenTable : Table
    {
        public readonly TableColumn KundenID;
        public readonly TableColumn AnschriftID;
        public readonly TableColumn Nummer;
        public readonly TableColumn aFirm1;

        public KundenTable(string alias) : base("kunden", alias)
        {
            KundenID = new TableColumn(this, "KundenID");
            PrimaryKey = KundenID;
            AutoIncrement = true;
            AnschriftID = new TableColumn(this, "AnschriftID");
            // Nummer is a plain column separate from KundenID; this class does not mark it as a
            // key or require it to be unique.
            Nummer = new TableColumn(this, "Nummer");
            aFirm1 = new TableColumn(this, "aFirm1");
        }
    }
}
