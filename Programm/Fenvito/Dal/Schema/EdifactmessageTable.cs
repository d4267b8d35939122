/*
 * Describes the edifactmessage table with four columns: EDIFACTMESSAGESID as the auto-increment
 * primary key plus ATYP, AVERSION and BLOBMESSAGE. The constructor builds them all after the Table
 * base has taken the name and alias.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class EdifactmessageTable : Table
    {
        
        public readonly TableColumn EdifactmessagesID;
        
        public readonly TableColumn aTyp;
        
        public readonly TableColumn aVersion;
        
        public readonly TableColumn bLobmessage;
        
        public EdifactmessageTable(string alias) : 
                base("edifactmessage", alias)
        {
            this.EdifactmessagesID = new TableColumn(this, "EDIFACTMESSAGESID");
            this.PrimaryKey = this.EdifactmessagesID;
            this.AutoIncrement = true;
            this.aTyp = new TableColumn(this, "ATYP");
            this.aVersion = new TableColumn(this, "AVERSION");
            // The field bLobmessage and the string "BLOBMESSAGE" differ only in case; the string
            // is what gets passed on.
            this.bLobmessage = new TableColumn(this, "BLOBMESSAGE");
        }
    }
}
