/*
 * Describes the pruefmittelereignis table: an auto-incremented PruefmittelEreignisID key plus
 * PruefmittelID, datetimeDatum, aBezeichnung and the aBearbeiterName/aBearbeiterVorname pair, each
 * a TableColumn bound to this instance.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle pruefmittelereignis
    /// </summary>
    public sealed class PruefmittelereignisTable : Table {
        public readonly TableColumn PruefmittelEreignisID;
        public readonly TableColumn PruefmittelID;
        public readonly TableColumn DatetimeDatum;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn aBearbeiterName;
        public readonly TableColumn aBearbeiterVorname;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public PruefmittelereignisTable(string alias)
            : base("pruefmittelereignis", alias) {
            this.PruefmittelEreignisID = new TableColumn(this, "PruefmittelEreignisID");
            this.PrimaryKey = this.PruefmittelEreignisID;
            this.AutoIncrement = true;
            // PruefmittelID uses the same column name as the key of the pruefmittel table.
            this.PruefmittelID = new TableColumn(this, "PruefmittelID");
            // The field DatetimeDatum maps to the column string datetimeDatum; the string is what
            // TableColumn receives.
            this.DatetimeDatum = new TableColumn(this, "datetimeDatum");
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            this.aBearbeiterName = new TableColumn(this, "aBearbeiterName");
            this.aBearbeiterVorname = new TableColumn(this, "aBearbeiterVorname");
        }
    }
}
