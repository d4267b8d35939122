/*
 * Maps the gehaltsgruppe table: GehaltsgruppeID is the primary key, set without an AutoIncrement
 * flag, and aGehaltsgruppe is the only other column.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class GehaltsgruppeTable : Table
    {
        public readonly TableColumn GehaltsgruppeID;
        public readonly TableColumn aGehaltsgruppe;

        public GehaltsgruppeTable(string alias) : base("gehaltsgruppe", alias)
        {
            this.GehaltsgruppeID = new TableColumn(this, "GehaltsgruppeID");
            this.PrimaryKey = this.GehaltsgruppeID;
            this.aGehaltsgruppe = new TableColumn(this, "aGehaltsgruppe");
        }
    }
}
