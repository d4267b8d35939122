/*
 * Describes the pruefanweisung table: the constructor passes that name and the alias to the Table
 * base, then builds eighteen TableColumns bound to this instance, with pruefAnwID as the
 * auto-incremented primary key. Its column names start lower-case even where the fields start
 * upper-case.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle pruefanweisung
    /// </summary>
    public sealed class PruefanweisungTable : Table {
        public readonly TableColumn PruefAnwID;
        public readonly TableColumn PruefplanID;
        public readonly TableColumn Posnummer;
        public readonly TableColumn aPruefmerkmal;
        public readonly TableColumn Einheit;
        public readonly TableColumn bAttributiv;
        public readonly TableColumn fpPruefUmfang;
        public readonly TableColumn fpSollwert;
        public readonly TableColumn fpToleranzMin;
        public readonly TableColumn fpToleranzMax;
        public readonly TableColumn fpUGW;
        public readonly TableColumn fpOGW;
        public readonly TableColumn Frequenz;
        public readonly TableColumn PruefmittelID;
        public readonly TableColumn DokuArtID;
        public readonly TableColumn aSollwertAttr;
        public readonly TableColumn PruefortID;
        public readonly TableColumn aKurztext;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public PruefanweisungTable(string alias)
            : base("pruefanweisung", alias) {
            // pruefAnwID is also the column name the pruefanw_bild table uses for its own
            // pruefAnwID column.
            this.PruefAnwID = new TableColumn(this, "pruefAnwID");
            this.PrimaryKey = this.PruefAnwID;
            this.AutoIncrement = true;
            // pruefplanID here and pruefmittelID below carry the names of other tables' ID
            // columns; this class declares them as plain columns like the rest.
            this.PruefplanID = new TableColumn(this, "pruefplanID");
            this.Posnummer = new TableColumn(this, "posnummer");
            this.aPruefmerkmal = new TableColumn(this, "aPruefmerkmal");
            this.Einheit = new TableColumn(this, "einheit");
            // bAttributiv and aSollwertAttr are separate columns next to the numeric fpSollwert;
            // this class does not choose between them.
            this.bAttributiv = new TableColumn(this, "bAttributiv");
            this.fpPruefUmfang = new TableColumn(this, "fpPruefUmfang");
            this.fpSollwert = new TableColumn(this, "fpSollwert");
            // The tolerance bounds and the fpUGW/fpOGW pair are independent columns; no ordering
            // between their values is enforced here.
            this.fpToleranzMin = new TableColumn(this, "fpToleranzMin");
            this.fpToleranzMax = new TableColumn(this, "fpToleranzMax");
            this.fpUGW = new TableColumn(this, "fpUGW");
            this.fpOGW = new TableColumn(this, "fpOGW");
            this.Frequenz = new TableColumn(this, "frequenz");
            this.PruefmittelID = new TableColumn(this, "pruefmittelID");
            this.DokuArtID = new TableColumn(this, "dokuArtID");
            this.aSollwertAttr = new TableColumn(this, "aSollwertAttr");
            this.PruefortID = new TableColumn(this, "pruefortID");
            this.aKurztext = new TableColumn(this, "aKurztext");
        }
    }
}
