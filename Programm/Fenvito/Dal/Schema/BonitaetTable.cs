using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle bonitaet (Kreditlimit eines Geschäftspartners, kunden.BoniID).
    /// </summary>
    public sealed class BonitaetTable : Table
    {
        public readonly TableColumn BoniID;

        public BonitaetTable(string alias) : base("bonitaet", alias)
        {
            BoniID = new TableColumn(this, "BoniID");
            this.PrimaryKey = BoniID;
            this.AutoIncrement = true;
        }
    }
}
