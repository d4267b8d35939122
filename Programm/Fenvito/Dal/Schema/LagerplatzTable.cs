using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle lagerplatz.
    /// </summary>
    public sealed class LagerplatzTable : Table
    {
        public readonly TableColumn LagerbereichID;

        public LagerplatzTable(string alias) : base("lagerplatz", alias)
        {
            LagerbereichID = new TableColumn(this, "LagerbereichID");
        }
    }
}
