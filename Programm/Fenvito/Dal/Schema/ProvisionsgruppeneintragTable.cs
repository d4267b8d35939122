/*
 * Describes the provisionsgruppeneintrag table: the constructor passes that name and the alias to
 * the Table base, creates nine columns bound to this instance and makes ProvisionsgruppenEintragID
 * the auto-incremented primary key.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle provisionsgruppeneintrag
    /// </summary>
    public sealed class ProvisionsgruppeneintragTable : Table {
        public readonly TableColumn ProvisionsgruppenEintragID;
        public readonly TableColumn ProvisionsgruppenID;
        public readonly TableColumn KundengruppenID;
        public readonly TableColumn WarengruppeID;
        public readonly TableColumn eProvisionBasis;
        public readonly TableColumn fpProvisionSatz;
        public readonly TableColumn fpBetragvon;
        public readonly TableColumn fpBetragbis;
        public readonly TableColumn eVerknuepfung;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public ProvisionsgruppeneintragTable(string alias)
            : base("provisionsgruppeneintrag", alias) {
            this.ProvisionsgruppenEintragID = new TableColumn(this, "ProvisionsgruppenEintragID");
            this.PrimaryKey = this.ProvisionsgruppenEintragID;
            this.AutoIncrement = true;
            // Uses the same column name as the primary key of the provisionsgruppen table.
            this.ProvisionsgruppenID = new TableColumn(this, "ProvisionsgruppenID");
            this.KundengruppenID = new TableColumn(this, "KundengruppenID");
            this.WarengruppeID = new TableColumn(this, "WarengruppeID");
            // Only the column is declared here; the values eProvisionBasis and eVerknuepfung may
            // take are not defined in this class.
            this.eProvisionBasis = new TableColumn(this, "eProvisionBasis");
            this.fpProvisionSatz = new TableColumn(this, "fpProvisionSatz");
            // fpBetragvon and fpBetragbis are two separate columns; nothing in this class relates
            // their values to each other.
            this.fpBetragvon = new TableColumn(this, "fpBetragvon");
            this.fpBetragbis = new TableColumn(this, "fpBetragbis");
            this.eVerknuepfung = new TableColumn(this, "eVerknuepfung");
        }
    }
}
