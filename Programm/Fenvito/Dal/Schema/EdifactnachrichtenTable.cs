/*
 * Describes the edifactnachrichten table: the constructor gives Table the name and alias, creates
 * EDIFACTNACHRICHTENID and sets it as the auto-increment primary key. It then adds PROFIL,
 * TRANSAKTION, AOBJEKT, NUMMER and GRUPPE as TableColumn objects owned by this instance.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class EdifactnachrichtenTable : Table
    {
        
        public readonly TableColumn EdifactnachrichtenID;
        
        public readonly TableColumn Profil;
        
        public readonly TableColumn Transaktion;
        
        public readonly TableColumn aObjekt;
        
        public readonly TableColumn Nummer;
        
        public readonly TableColumn Gruppe;
        
        public EdifactnachrichtenTable(string alias) : 
                base("edifactnachrichten", alias)
        {
            this.EdifactnachrichtenID = new TableColumn(this, "EDIFACTNACHRICHTENID");
            // This assignment must follow the key column's construction, because before it the
            // field is still null.
            this.PrimaryKey = this.EdifactnachrichtenID;
            this.AutoIncrement = true;
            this.Profil = new TableColumn(this, "PROFIL");
            this.Transaktion = new TableColumn(this, "TRANSAKTION");
            this.aObjekt = new TableColumn(this, "AOBJEKT");
            this.Nummer = new TableColumn(this, "NUMMER");
            this.Gruppe = new TableColumn(this, "GRUPPE");
        }
    }
}
