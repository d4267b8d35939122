/*
 * Describes the projekttagebucheintrag table with seven columns: each TableColumn receives this
 * instance and its database column name, and ProjektTagebuchEintragID becomes the auto-incremented
 * primary key.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle projekttagebucheintrag
    /// </summary>
    public sealed class ProjekttagebucheintragTable : Table {
        public readonly TableColumn ProjektTagebuchEintragID;
        public readonly TableColumn ProjektTagebuchEintragTypID;
        public readonly TableColumn ProjektID;
        public readonly TableColumn UserID;
        public readonly TableColumn aName;
        public readonly TableColumn aBeschreibung;
        public readonly TableColumn dateDatum;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public ProjekttagebucheintragTable(string alias)
            : base("projekttagebucheintrag", alias) {
            // Created first so it can be assigned to PrimaryKey on the next line.
            this.ProjektTagebuchEintragID = new TableColumn(this, "ProjektTagebuchEintragID");
            this.PrimaryKey = this.ProjektTagebuchEintragID;
            this.AutoIncrement = true;
            this.ProjektTagebuchEintragTypID = new TableColumn(this, "ProjektTagebuchEintragTypID");
            // The name ProjektID matches the key column name of the projekte table, as
            // ProjektTagebuchEintragTypID does for the projekttagebucheintragtyp table.
            this.ProjektID = new TableColumn(this, "ProjektID");
            this.UserID = new TableColumn(this, "UserID");
            this.aName = new TableColumn(this, "aName");
            this.aBeschreibung = new TableColumn(this, "aBeschreibung");
            this.dateDatum = new TableColumn(this, "dateDatum");
        }
    }
}
