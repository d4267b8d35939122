/*
 * Maps the gebindebestellungartikelobjektzuordnung table. Its own ID column is the primary key,
 * with no AutoIncrement flag set, and the other three columns hold two object IDs and an fpMenge
 * amount.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class GebindebestellungartikelobjektzuordnungTable : Table
    {
        public readonly TableColumn GebindeBestellungArtikelObjektZuordnungID;
        public readonly TableColumn BestellungGebindeObjektID;
        public readonly TableColumn BestellungArtikelObjektID;
        public readonly TableColumn fpMenge;

        public GebindebestellungartikelobjektzuordnungTable(string alias) : base("gebindebestellungartikelobjektzuordnung", alias)
        {
            this.GebindeBestellungArtikelObjektZuordnungID = new TableColumn(this, "GebindeBestellungArtikelObjektZuordnungID");
            this.PrimaryKey = this.GebindeBestellungArtikelObjektZuordnungID;
            this.BestellungGebindeObjektID = new TableColumn(this, "BestellungGebindeObjektID");
            this.BestellungArtikelObjektID = new TableColumn(this, "BestellungArtikelObjektID");
            // fpMenge appears under the same column string in
            // GebindeeinkaufartikelobjektzuordnungTable, whose layout matches this one column for
            // column.
            this.fpMenge = new TableColumn(this, "fpMenge");
        }
    }
}
