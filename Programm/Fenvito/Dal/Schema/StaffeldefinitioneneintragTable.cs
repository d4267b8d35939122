/*
 * Maps the staffeldefinitioneneintrag table. It has an auto-increment StaffeldefinitioneneintragID
 * primary key, a StaffeldefinitionID column, an fpAbMenge column and six parallel columns, fpVK1
 * through fpVK6, all created against this aliased instance in the constructor.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class StaffeldefinitioneneintragTable : Table
    {
        public StaffeldefinitioneneintragTable (string alias) : base ("staffeldefinitioneneintrag", alias)
        {
            StaffeldefinitioneneintragID = new TableColumn (this, "StaffeldefinitioneneintragID");            
            PrimaryKey = StaffeldefinitioneneintragID;
            // AutoIncrement is set after PrimaryKey, once the key column already exists.
            AutoIncrement = true;
            StaffeldefinitionID = new TableColumn (this, "StaffeldefinitionID");            
            fpAbMenge = new TableColumn (this, "fpAbMenge");            
            // The six fpVK columns are separate fields, so code that handles all of them must name
            // each one. Adding a seventh needs both a new field and a new line here.
            fpVK1 = new TableColumn (this, "fpVK1");            
            fpVK2 = new TableColumn (this, "fpVK2");            
            fpVK3 = new TableColumn (this, "fpVK3");            
            fpVK4 = new TableColumn (this, "fpVK4");            
            fpVK5 = new TableColumn (this, "fpVK5");            
            fpVK6 = new TableColumn (this, "fpVK6");
        }

        public readonly TableColumn StaffeldefinitioneneintragID;
        public readonly TableColumn StaffeldefinitionID;
        public readonly TableColumn fpAbMenge;
        public readonly TableColumn fpVK1;
        public readonly TableColumn fpVK2;
        public readonly TableColumn fpVK3;
        public readonly TableColumn fpVK4;
        public readonly TableColumn fpVK5;
        public readonly TableColumn fpVK6;
    }
}
