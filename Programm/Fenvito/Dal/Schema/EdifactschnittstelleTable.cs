/*
 * Describes the edifactschnittstelle table: the constructor hands name and alias to Table and
 * creates EDIFACTSCHNITTSTELLEID as the auto-increment primary key. It then creates
 * SCHNITTSTELLENID, ANACHRICHTENTYP and ANACHRICHTENVERSION.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class EdifactschnittstelleTable : Table
    {
        
        public readonly TableColumn EdifactschnittstelleID;
        
        public readonly TableColumn SchnittstellenID;
        
        public readonly TableColumn aNachrichtentyp;
        
        public readonly TableColumn aNachrichtenversion;
        
        public EdifactschnittstelleTable(string alias) : 
                base("edifactschnittstelle", alias)
        {
            this.EdifactschnittstelleID = new TableColumn(this, "EDIFACTSCHNITTSTELLEID");
            this.PrimaryKey = this.EdifactschnittstelleID;
            this.AutoIncrement = true;
            // SchnittstellenID is a plain column here; only EdifactschnittstelleID is assigned to
            // PrimaryKey.
            this.SchnittstellenID = new TableColumn(this, "SCHNITTSTELLENID");
            this.aNachrichtentyp = new TableColumn(this, "ANACHRICHTENTYP");
            this.aNachrichtenversion = new TableColumn(this, "ANACHRICHTENVERSION");
        }
    }
}
