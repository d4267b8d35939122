using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle farbtabelle (Farben eines Profils).
    /// </summary>
    public sealed class FarbtabelleTable : Table
    {
        public readonly TableColumn FarbID;
        public readonly TableColumn ProfileID;

        public FarbtabelleTable(string alias) : base("farbtabelle", alias)
        {
            FarbID = new TableColumn(this, "FarbID");
            PrimaryKey = FarbID;
            AutoIncrement = true;
            ProfileID = new TableColumn(this, "ProfileID");
        }
    }
}
