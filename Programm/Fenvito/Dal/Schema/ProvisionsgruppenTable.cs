/*
 * Describes the provisionsgruppen table: the constructor names it for the Table base, creates its
 * four columns bound to this instance, and sets ProvisionsgruppenID as the auto-incremented
 * primary key.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle provisionsgruppen
    /// </summary>
    public sealed class ProvisionsgruppenTable : Table {
        public readonly TableColumn ProvisionsgruppenID;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn Nummer;
        public readonly TableColumn VersionHash;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public ProvisionsgruppenTable(string alias)
            : base("provisionsgruppen", alias) {
            this.ProvisionsgruppenID = new TableColumn(this, "ProvisionsgruppenID");
            this.PrimaryKey = this.ProvisionsgruppenID;
            this.AutoIncrement = true;
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            this.Nummer = new TableColumn(this, "Nummer");
            // Columns are created in declaration order; only the key column has to exist before
            // the PrimaryKey assignment.
            this.VersionHash = new TableColumn(this, "VersionHash");
        }
    }
}
