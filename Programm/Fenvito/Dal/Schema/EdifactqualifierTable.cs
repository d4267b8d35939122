/*
 * Describes the edifactqualifier table: the constructor passes name and alias to Table, makes
 * EDIFACTQUALIFIERID the auto-increment primary key, then adds AVERSION, ACODE and BLOBQUALIFIER.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class EdifactqualifierTable : Table
    {
        
        public readonly TableColumn EdifactqualifierID;
        
        public readonly TableColumn aVersion;
        
        public readonly TableColumn aCode;
        
        public readonly TableColumn bLobqualifier;
        
        /// <summary>
        /// Each instance builds its own TableColumn objects, so two instances with different
        /// aliases share no column objects.
        /// </summary>
        public EdifactqualifierTable(string alias) : 
                base("edifactqualifier", alias)
        {
            this.EdifactqualifierID = new TableColumn(this, "EDIFACTQUALIFIERID");
            this.PrimaryKey = this.EdifactqualifierID;
            this.AutoIncrement = true;
            this.aVersion = new TableColumn(this, "AVERSION");
            this.aCode = new TableColumn(this, "ACODE");
            this.bLobqualifier = new TableColumn(this, "BLOBQUALIFIER");
        }
    }
}
