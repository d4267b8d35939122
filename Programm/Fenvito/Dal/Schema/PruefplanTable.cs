/*
 * Describes the pruefplan table: the constructor passes that name and the alias to the Table base,
 * builds fourteen TableColumns bound to this instance and makes PruefplanID the auto-incremented
 * primary key. Several of its fields share names with fields of pruefauftrag, such as the validity
 * dates, eStatus, Vers and Bearbeiter.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle pruefplan
    /// </summary>
    public sealed class PruefplanTable : Table {
        public readonly TableColumn PruefplanID;
        public readonly TableColumn KopienNummer;
        public readonly TableColumn Versionhash;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn dateAngelegtAm;
        public readonly TableColumn dateGeaendertAm;
        public readonly TableColumn dateGueltigVon;
        public readonly TableColumn dateGueltigBis;
        public readonly TableColumn eStatus;
        public readonly TableColumn Vers;
        public readonly TableColumn Bearbeiter;
        public readonly TableColumn aPruefplanNummer;
        public readonly TableColumn fpPpmRate;
        public readonly TableColumn KurzBeschrID;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public PruefplanTable(string alias)
            : base("pruefplan", alias) {
            this.PruefplanID = new TableColumn(this, "PruefplanID");
            this.PrimaryKey = this.PruefplanID;
            this.AutoIncrement = true;
            // KopienNummer sits next to Vers and Versionhash as separate columns; this class does
            // not derive one from another.
            this.KopienNummer = new TableColumn(this, "KopienNummer");
            this.Versionhash = new TableColumn(this, "Versionhash");
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            this.dateAngelegtAm = new TableColumn(this, "dateAngelegtAm");
            this.dateGeaendertAm = new TableColumn(this, "dateGeaendertAm");
            // dateGueltigVon and dateGueltigBis are independent columns; no ordering between them
            // is checked here.
            this.dateGueltigVon = new TableColumn(this, "dateGueltigVon");
            this.dateGueltigBis = new TableColumn(this, "dateGueltigBis");
            this.eStatus = new TableColumn(this, "eStatus");
            this.Vers = new TableColumn(this, "Vers");
            this.Bearbeiter = new TableColumn(this, "Bearbeiter");
            this.aPruefplanNummer = new TableColumn(this, "aPruefplanNummer");
            // fpPpmRate is declared as a plain column with no conversion in this class.
            this.fpPpmRate = new TableColumn(this, "fpPpmRate");
            // Only this last column name starts lower-case; each string reaches TableColumn
            // exactly as written.
            this.KurzBeschrID = new TableColumn(this, "kurzBeschrID");
        }
    }
}
