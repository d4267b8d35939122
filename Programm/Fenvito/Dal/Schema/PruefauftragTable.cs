/*
 * Describes the pruefauftrag table: the constructor hands that name and the alias to the Table
 * base, creates sixteen TableColumns bound to this instance, and makes pruefauftragID the
 * auto-incremented primary key.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle pruefauftrag
    /// </summary>
    public sealed class PruefauftragTable : Table {
        public readonly TableColumn PruefauftragID;
        public readonly TableColumn PruefplanID;
        public readonly TableColumn Versionhash;
        public readonly TableColumn aPruefauftragNummer;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn dateAngelegtAm;
        public readonly TableColumn dateGeaendertAm;
        public readonly TableColumn dateGueltigVon;
        public readonly TableColumn dateGueltigBis;
        public readonly TableColumn eStatus;
        public readonly TableColumn eTyp;
        public readonly TableColumn Vers;
        public readonly TableColumn Bearbeiter;
        public readonly TableColumn PrueflingID;
        public readonly TableColumn PrueferID;
        public readonly TableColumn KurzBeschrID;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public PruefauftragTable(string alias)
            : base("pruefauftrag", alias) {
            // The lower-case string is the column name given to TableColumn, while the field keeps
            // a PascalCase name for use in code.
            this.PruefauftragID = new TableColumn(this, "pruefauftragID");
            this.PrimaryKey = this.PruefauftragID;
            this.AutoIncrement = true;
            // pruefplanID is a plain column here; the same column name appears in pruefanweisung
            // and pruefmittel.
            this.PruefplanID = new TableColumn(this, "pruefplanID");
            // versionhash is declared like any other column; this class neither computes nor
            // compares it.
            this.Versionhash = new TableColumn(this, "versionhash");
            this.aPruefauftragNummer = new TableColumn(this, "aPruefauftragNummer");
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            // Creation, change and validity dates are four separate columns; nothing here checks
            // that dateGueltigVon lies before dateGueltigBis.
            this.dateAngelegtAm = new TableColumn(this, "dateAngelegtAm");
            this.dateGeaendertAm = new TableColumn(this, "dateGeaendertAm");
            this.dateGueltigVon = new TableColumn(this, "dateGueltigVon");
            this.dateGueltigBis = new TableColumn(this, "dateGueltigBis");
            // eStatus and eTyp are declared only as columns; their allowed values are not defined
            // in this class.
            this.eStatus = new TableColumn(this, "eStatus");
            this.eTyp = new TableColumn(this, "eTyp");
            this.Vers = new TableColumn(this, "vers");
            this.Bearbeiter = new TableColumn(this, "bearbeiter");
            this.PrueflingID = new TableColumn(this, "prueflingID");
            this.PrueferID = new TableColumn(this, "prueferID");
            this.KurzBeschrID = new TableColumn(this, "kurzBeschrID");
        }
    }
}
