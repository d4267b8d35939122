/*
 * Maps the gebindelagereinzelobjektzuordnungen table with two columns, GebindeID and
 * LagerEinzelObjektID. Each is assigned to PrimaryKey right after it is created, in that order,
 * and no AutoIncrement flag is set.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class GebindelagereinzelobjektzuordnungenTable : Table
    {
        public readonly TableColumn GebindeID;
        public readonly TableColumn LagerEinzelObjektID;

        public GebindelagereinzelobjektzuordnungenTable(string alias) : base("gebindelagereinzelobjektzuordnungen", alias)
        {
            this.GebindeID = new TableColumn(this, "GebindeID");
            this.PrimaryKey = this.GebindeID;
            this.LagerEinzelObjektID = new TableColumn(this, "LagerEinzelObjektID");
            this.PrimaryKey = this.LagerEinzelObjektID;
        }
    }
}
