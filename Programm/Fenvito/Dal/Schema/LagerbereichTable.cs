using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle lagerbereich.
    /// </summary>
    public sealed class LagerbereichTable : Table
    {
        public readonly TableColumn LagerOrtID;

        public LagerbereichTable(string alias) : base("lagerbereich", alias)
        {
            LagerOrtID = new TableColumn(this, "LagerOrtID");
        }
    }
}
