/*
 * Describes the pruefmittelerinnerung table: the constructor passes that name and the alias to the
 * Table base, creates six TableColumns bound to this instance and makes PruefmittelErinnerungID
 * the auto-incremented primary key.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle pruefmittelerinnerung
    /// </summary>
    public sealed class PruefmittelerinnerungTable : Table {
        public readonly TableColumn PruefmittelErinnerungID;
        public readonly TableColumn PruefmittelID;
        public readonly TableColumn aErinnerung;
        public readonly TableColumn dateErinnerungsdatum;
        public readonly TableColumn bAnzeigen;
        public readonly TableColumn eArt;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public PruefmittelerinnerungTable(string alias)
            : base("pruefmittelerinnerung", alias) {
            this.PruefmittelErinnerungID = new TableColumn(this, "PruefmittelErinnerungID");
            this.PrimaryKey = this.PruefmittelErinnerungID;
            this.AutoIncrement = true;
            // Uses the same column name as the pruefmittel table's key, as pruefmittelereignis
            // does.
            this.PruefmittelID = new TableColumn(this, "PruefmittelID");
            this.aErinnerung = new TableColumn(this, "aErinnerung");
            this.dateErinnerungsdatum = new TableColumn(this, "dateErinnerungsdatum");
            // bAnzeigen and eArt are declared only as columns; this class defines none of their
            // values.
            this.bAnzeigen = new TableColumn(this, "bAnzeigen");
            this.eArt = new TableColumn(this, "eArt");
        }
    }
}
