/*
 * Maps the fahrzeug table to seven columns. FahrzeugID is created first and becomes the PrimaryKey
 * with AutoIncrement on. The other six ID columns are plain columns with no key role in this
 * class.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle fahrzeug (Fuhrpark); Schlüssel FahrzeugID wie in fahrtenbuch.
    /// </summary>
    public sealed class FahrzeugTable : Table
    {
        public readonly TableColumn FahrzeugID;
        public readonly TableColumn AnlagegutID;
        public readonly TableColumn KategorieID;
        public readonly TableColumn KundenID;
        public readonly TableColumn LeihArbID;
        public readonly TableColumn PersID;
        public readonly TableColumn VersichererID;

        public FahrzeugTable(string alias) : base("fahrzeug", alias)
        {
            FahrzeugID = new TableColumn(this, "FahrzeugID");
            this.PrimaryKey = FahrzeugID;
            // AutoIncrement applies to the table and is set next to the key; the ID columns below
            // are ordinary columns whatever it is set to.
            this.AutoIncrement = true;
            AnlagegutID = new TableColumn(this, "AnlagegutID");
            KategorieID = new TableColumn(this, "KategorieID");
            KundenID = new TableColumn(this, "KundenID");
            LeihArbID = new TableColumn(this, "LeihArbID");
            PersID = new TableColumn(this, "PersID");
            VersichererID = new TableColumn(this, "VersichererID");
        }
    }
}
