/*
 * Describes the projekte table: the constructor passes its name and the alias to the Table base,
 * builds a TableColumn for each column, and makes ProjektID an auto-incremented primary key.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle projekte
    /// </summary>
    public sealed class ProjekteTable : Table {
        public readonly TableColumn ProjektID;
        public readonly TableColumn bSperre;
        public readonly TableColumn HauptaufgabenID;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public ProjekteTable(string alias)
            : base("projekte", alias) {
            this.ProjektID = new TableColumn(this, "ProjektID");
            // ProjektID must already be assigned here; before that the readonly field still holds
            // its default value.
            this.PrimaryKey = this.ProjektID;
            this.AutoIncrement = true;
            this.bSperre = new TableColumn(this, "bSperre");
            this.HauptaufgabenID = new TableColumn(this, "HauptaufgabenID");
        }
    }
}
