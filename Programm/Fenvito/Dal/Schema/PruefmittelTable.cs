/*
 * Describes the pruefmittel table: the constructor hands that name and the alias to the Table
 * base, creates eleven TableColumns bound to this instance, and makes PruefmittelID the
 * auto-incremented primary key.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle pruefmittel
    /// </summary>
    public sealed class PruefmittelTable : Table {
        public readonly TableColumn PruefmittelID;
        public readonly TableColumn Versionhash;
        public readonly TableColumn aNummer;
        public readonly TableColumn aBez;
        public readonly TableColumn aZeichnNummer;
        public readonly TableColumn TypID;
        public readonly TableColumn RessID;
        public readonly TableColumn dateAngelegtAm;
        public readonly TableColumn dateGeaendertAm;
        public readonly TableColumn PruefplanID;
        public readonly TableColumn KurzBeschrID;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public PruefmittelTable(string alias)
            : base("pruefmittel", alias) {
            this.PruefmittelID = new TableColumn(this, "PruefmittelID");
            this.PrimaryKey = this.PruefmittelID;
            this.AutoIncrement = true;
            // Versionhash is an ordinary column here; nothing in this class sets or compares it.
            this.Versionhash = new TableColumn(this, "Versionhash");
            this.aNummer = new TableColumn(this, "aNummer");
            this.aBez = new TableColumn(this, "aBez");
            this.aZeichnNummer = new TableColumn(this, "aZeichnNummer");
            // TypID and RessID are declared as plain columns; which tables they refer to is not
            // stated here.
            this.TypID = new TableColumn(this, "TypID");
            this.RessID = new TableColumn(this, "RessID");
            this.dateAngelegtAm = new TableColumn(this, "dateAngelegtAm");
            this.dateGeaendertAm = new TableColumn(this, "dateGeaendertAm");
            // The last two column names start lower-case while the earlier ones start upper-case;
            // each string is passed exactly as written.
            this.PruefplanID = new TableColumn(this, "pruefplanID");
            this.KurzBeschrID = new TableColumn(this, "kurzBeschrID");
        }
    }
}
