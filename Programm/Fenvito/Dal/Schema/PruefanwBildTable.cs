/*
 * Describes the pruefanw_bild table with an auto-incremented bildID key, a blobBild column and a
 * pruefAnwID column.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle pruefanw_bild
    /// </summary>
    public sealed class PruefanwBildTable : Table {
        public readonly TableColumn BildID;
        public readonly TableColumn BlobBild;
        public readonly TableColumn PruefAnwID;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public PruefanwBildTable(string alias)
            : base("pruefanw_bild", alias) {
            // The string, here lower-case bildID, is the column name handed to TableColumn; the
            // PascalCase field name is used only in C# code.
            this.BildID = new TableColumn(this, "bildID");
            this.PrimaryKey = this.BildID;
            this.AutoIncrement = true;
            this.BlobBild = new TableColumn(this, "blobBild");
            this.PruefAnwID = new TableColumn(this, "pruefAnwID");
        }
    }
}
