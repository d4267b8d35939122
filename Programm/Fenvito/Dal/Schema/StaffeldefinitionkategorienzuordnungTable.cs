/*
 * Maps the staffeldefinitionkategorienzuordnung table with just two columns, StaffeldefinitionID
 * and KategorienID. Both are passed to PrimaryKey in that order after creation, and no
 * auto-increment is set.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class StaffeldefinitionkategorienzuordnungTable : Table
    {
        public StaffeldefinitionkategorienzuordnungTable (string alias) : base ("staffeldefinitionkategorienzuordnung", alias)
        {
            StaffeldefinitionID = new TableColumn (this, "StaffeldefinitionID");            
            PrimaryKey = StaffeldefinitionID;
            KategorienID = new TableColumn (this, "KategorienID");            
            PrimaryKey = KategorienID;
        }

        public readonly TableColumn StaffeldefinitionID;
        public readonly TableColumn KategorienID;
    }
}
