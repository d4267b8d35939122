/*
 * Maps the geschaeftsjahr table for the DatabaseLibrary layer. The name and alias go to the Table
 * base, JahrID becomes the auto-incrementing primary key, and nine more columns are created as
 * TableColumns bound to this instance.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class GeschaeftsjahrTable : Table
    {
        public readonly TableColumn JahrID;
        public readonly TableColumn dateBeginn;
        public readonly TableColumn dateEnde;
        public readonly TableColumn bRumpfJahr;
        public readonly TableColumn eJahresabschluss;
        public readonly TableColumn dateAbschluss;
        public readonly TableColumn AbschlussBearbeiterID;
        public readonly TableColumn LtzBuchungID;
        public readonly TableColumn eJahrTyp;
        public readonly TableColumn VersionHash;

        public GeschaeftsjahrTable(string alias) : base("geschaeftsjahr", alias)
        {
            this.JahrID = new TableColumn(this, "JahrID");
            this.PrimaryKey = this.JahrID;
            this.AutoIncrement = true;
            // dateBeginn and dateEnde are created as two separate columns, in the same order as
            // their field declarations.
            this.dateBeginn = new TableColumn(this, "dateBeginn");
            this.dateEnde = new TableColumn(this, "dateEnde");
            this.bRumpfJahr = new TableColumn(this, "bRumpfJahr");
            this.eJahresabschluss = new TableColumn(this, "eJahresabschluss");
            this.dateAbschluss = new TableColumn(this, "dateAbschluss");
            this.AbschlussBearbeiterID = new TableColumn(this, "AbschlussBearbeiterID");
            this.LtzBuchungID = new TableColumn(this, "LtzBuchungID");
            this.eJahrTyp = new TableColumn(this, "eJahrTyp");
            // Here the VersionHash column string is capitalised, while GebaeudeafastufeTable binds
            // versionHash; each string is passed unchanged to TableColumn.
            this.VersionHash = new TableColumn(this, "VersionHash");
        }
    }
}
