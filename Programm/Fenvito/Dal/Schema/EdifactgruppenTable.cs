/*
 * Describes the edifactgruppen table with two columns: after the Table base takes the name and
 * alias, the key column becomes the auto-increment primary key and NUMMER follows.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class EdifactgruppenTable : Table
    {
        
        public readonly TableColumn EdifactgruppenreferenznummernID;
        
        public readonly TableColumn Nummer;
        
        public EdifactgruppenTable(string alias) : 
                base("edifactgruppen", alias)
        {
            // The column strings are all upper case while the field names are mixed case; only the
            // string is passed to TableColumn.
            this.EdifactgruppenreferenznummernID = new TableColumn(this, "EDIFACTGRUPPENREFERENZNUMMERNID");
            this.PrimaryKey = this.EdifactgruppenreferenznummernID;
            this.AutoIncrement = true;
            this.Nummer = new TableColumn(this, "NUMMER");
        }
    }
}
