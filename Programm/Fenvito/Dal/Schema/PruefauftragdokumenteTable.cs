/*
 * Describes the pruefauftragdokumente table: the constructor passes that name and the alias to the
 * Table base, builds seventeen TableColumns bound to this instance, and makes ID the
 * auto-incremented primary key.
 */
namespace Fenvito.Dal.Schema {
    using DatabaseLibrary.Dal;
    using Tools;

    /// <summary>
    /// Zephir.Schema: Tabelle pruefauftragdokumente
    /// </summary>
    public sealed class PruefauftragdokumenteTable : Table {
        public readonly TableColumn Id;
        public readonly TableColumn DokumentenID;
        public readonly TableColumn aPfad;
        public readonly TableColumn aDateiname;
        public readonly TableColumn aVerzeichnis;
        public readonly TableColumn aTyp;
        public readonly TableColumn dateErstellt;
        public readonly TableColumn dateGeaendert;
        public readonly TableColumn fpGroesse;
        public readonly TableColumn bMove;
        public readonly TableColumn aQuelle;
        public readonly TableColumn aBeschreibung;
        public readonly TableColumn dateRunat;
        public readonly TableColumn dateRunto;
        public readonly TableColumn aZielVerzeichnis;
        public readonly TableColumn aPcName;
        public readonly TableColumn aUser;

        /// <summary>
        /// optionaler alias kann angegeben werden
        /// </summary>
        public PruefauftragdokumenteTable(string alias)
            : base("pruefauftragdokumente", alias) {
            // The key column is named ID in upper case and the field Id; the string, not the field
            // name, is what TableColumn receives.
            this.Id = new TableColumn(this, "ID");
            this.PrimaryKey = this.Id;
            this.AutoIncrement = true;
            // From here to DATERUNTO the column names are passed in upper case, unlike the field
            // names.
            this.DokumentenID = new TableColumn(this, "DOKUMENTENID");
            this.aPfad = new TableColumn(this, "APFAD");
            this.aDateiname = new TableColumn(this, "ADATEINAME");
            this.aVerzeichnis = new TableColumn(this, "AVERZEICHNIS");
            this.aTyp = new TableColumn(this, "ATYP");
            this.dateErstellt = new TableColumn(this, "DATEERSTELLT");
            this.dateGeaendert = new TableColumn(this, "DATEGEAENDERT");
            // fpGroesse, bMove and the later DATERUNAT/DATERUNTO pair are declared only as
            // columns; this class gives their values no meaning and no checks.
            this.fpGroesse = new TableColumn(this, "FPGROESSE");
            this.bMove = new TableColumn(this, "BMOVE");
            this.aQuelle = new TableColumn(this, "AQUELLE");
            this.aBeschreibung = new TableColumn(this, "ABESCHREIBUNG");
            this.dateRunat = new TableColumn(this, "DATERUNAT");
            this.dateRunto = new TableColumn(this, "DATERUNTO");
            // The last three column names are passed in mixed case, matching their field names.
            this.aZielVerzeichnis = new TableColumn(this, "aZielVerzeichnis");
            this.aPcName = new TableColumn(this, "aPcName");
            this.aUser = new TableColumn(this, "aUser");
        }
    }
}
