/*
 * Describes the edifactsegment table: after Table takes the name and alias, EDIFACTSEGMENTSID
 * becomes the auto-increment primary key, followed by AVERSION, ATAG and BLOBSEGMENT.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class EdifactsegmentTable : Table
    {
        
        public readonly TableColumn EdifactsegmentsID;
        
        public readonly TableColumn aVersion;
        
        public readonly TableColumn aTag;
        
        public readonly TableColumn bLobsegment;
        
        public EdifactsegmentTable(string alias) : 
                base("edifactsegment", alias)
        {
            // The field and its string keep the plural EdifactsegmentsID, although the table name
            // is singular.
            this.EdifactsegmentsID = new TableColumn(this, "EDIFACTSEGMENTSID");
            this.PrimaryKey = this.EdifactsegmentsID;
            this.AutoIncrement = true;
            this.aVersion = new TableColumn(this, "AVERSION");
            this.aTag = new TableColumn(this, "ATAG");
            this.bLobsegment = new TableColumn(this, "BLOBSEGMENT");
        }
    }
}
