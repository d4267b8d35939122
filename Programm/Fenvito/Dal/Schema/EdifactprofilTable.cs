/*
 * Describes the edifactprofil table: after the Table base takes the name and alias, the
 * constructor creates EDIFACTPROFILID as the auto-increment primary key, then ANAME, ATYP and
 * BLOBPROFIL.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    /// <summary>
    /// Sealed with public readonly columns, so each instance keeps exactly these four columns.
    /// </summary>
    public sealed class EdifactprofilTable : Table
    {
        
        public readonly TableColumn EdifactprofilID;
        
        public readonly TableColumn aName;
        
        public readonly TableColumn aTyp;
        
        public readonly TableColumn bLobprofil;
        
        public EdifactprofilTable(string alias) : 
                base("edifactprofil", alias)
        {
            this.EdifactprofilID = new TableColumn(this, "EDIFACTPROFILID");
            this.PrimaryKey = this.EdifactprofilID;
            this.AutoIncrement = true;
            this.aName = new TableColumn(this, "ANAME");
            this.aTyp = new TableColumn(this, "ATYP");
            this.bLobprofil = new TableColumn(this, "BLOBPROFIL");
        }
    }
}
