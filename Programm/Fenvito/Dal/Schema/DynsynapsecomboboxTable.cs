/*
 * Describes the dynsynapsecombobox table: the constructor passes name and alias to Table, creates
 * Id under the string "ID", makes it the auto-increment primary key, then adds ComboBoxID and
 * aContent.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class DynsynapsecomboboxTable : Table
    {
        
        public readonly TableColumn Id;
        
        public readonly TableColumn ComboBoxID;
        
        public readonly TableColumn aContent;
        
        public DynsynapsecomboboxTable(string alias) : 
                base("dynsynapsecombobox", alias)
        {
            this.Id = new TableColumn(this, "ID");
            this.PrimaryKey = this.Id;
            this.AutoIncrement = true;
            this.ComboBoxID = new TableColumn(this, "ComboBoxID");
            this.aContent = new TableColumn(this, "aContent");
        }
    }
}
