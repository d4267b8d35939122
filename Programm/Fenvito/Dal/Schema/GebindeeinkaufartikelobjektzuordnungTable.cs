/*
 * Maps the gebindeeinkaufartikelobjektzuordnung table with the same layout as the Bestellung
 * variant: an ID primary key without an AutoIncrement flag, two object-ID columns and fpMenge.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class GebindeeinkaufartikelobjektzuordnungTable : Table
    {
        public readonly TableColumn GebindeEinkaufArtikelObjektZuordnungID;
        public readonly TableColumn EinkaufGebindeObjektID;
        public readonly TableColumn EinkaufArtikelObjektID;
        public readonly TableColumn fpMenge;

        public GebindeeinkaufartikelobjektzuordnungTable(string alias) : base("gebindeeinkaufartikelobjektzuordnung", alias)
        {
            // The primary key is assigned right after its column is created and before any other
            // column, which is the order every table here follows.
            this.GebindeEinkaufArtikelObjektZuordnungID = new TableColumn(this, "GebindeEinkaufArtikelObjektZuordnungID");
            this.PrimaryKey = this.GebindeEinkaufArtikelObjektZuordnungID;
            this.EinkaufGebindeObjektID = new TableColumn(this, "EinkaufGebindeObjektID");
            this.EinkaufArtikelObjektID = new TableColumn(this, "EinkaufArtikelObjektID");
            this.fpMenge = new TableColumn(this, "fpMenge");
        }
    }
}
