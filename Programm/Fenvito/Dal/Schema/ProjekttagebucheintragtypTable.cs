/*
 * Describes the projekttagebucheintragtyp table, which holds only a key column and aTyp, each
 * built as a TableColumn bound to this instance.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle projekttagebucheintragtyp
    /// </summary>
    public sealed class ProjekttagebucheintragtypTable : Table {
        public readonly TableColumn ProjektTagebuchEintragTypID;
        public readonly TableColumn aTyp;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public ProjekttagebucheintragtypTable(string alias)
            : base("projekttagebucheintragtyp", alias) {
            this.ProjektTagebuchEintragTypID = new TableColumn(this, "ProjektTagebuchEintragTypID");
            this.PrimaryKey = this.ProjektTagebuchEintragTypID;
            // AutoIncrement is not set in this constructor, so the key keeps the Table base's
            // default for that setting.
            this.aTyp = new TableColumn(this, "aTyp");
        }
    }
}
