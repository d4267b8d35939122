/*
 * Describes the eigenleistungbgzuo table as thirteen TableColumn fields. The constructor gives the
 * Table base its name and alias, creates BaugruppenZuOID, and makes it the auto-increment primary
 * key. It then adds the other twelve columns in declaration order, with each WE column straight
 * after its partner.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class EigenleistungbgzuoTable : Table
    {
        
        public readonly TableColumn BaugruppenZuOID;
        
        public readonly TableColumn EigenleistungID;
        
        public readonly TableColumn fpMengeVar;
        
        public readonly TableColumn fpMengeVarWE;
        
        public readonly TableColumn fpMengeFix;
        
        public readonly TableColumn fpMengeFixWE;
        
        public readonly TableColumn TechnologieID;
        
        public readonly TableColumn aBemerkung;
        
        public readonly TableColumn eBezug;
        
        public readonly TableColumn bIsOptional;
        
        public readonly TableColumn bEigenfertigung;
        
        public readonly TableColumn bLagerentnahme;
        
        public readonly TableColumn LagerplatzID;
        
        public EigenleistungbgzuoTable(string alias) : 
                base("eigenleistungbgzuo", alias)
        {
            this.BaugruppenZuOID = new TableColumn(this, "BaugruppenZuOID");
            this.PrimaryKey = this.BaugruppenZuOID;
            this.AutoIncrement = true;
            // EigenleistungID is an ordinary column here, not the key; only BaugruppenZuOID is
            // assigned to PrimaryKey.
            this.EigenleistungID = new TableColumn(this, "EigenleistungID");
            this.fpMengeVar = new TableColumn(this, "fpMengeVar");
            this.fpMengeVarWE = new TableColumn(this, "fpMengeVarWE");
            this.fpMengeFix = new TableColumn(this, "fpMengeFix");
            this.fpMengeFixWE = new TableColumn(this, "fpMengeFixWE");
            // The field is TechnologieID, but the string passed is "technologieID"; the two are
            // changed independently.
            this.TechnologieID = new TableColumn(this, "technologieID");
            this.aBemerkung = new TableColumn(this, "aBemerkung");
            this.eBezug = new TableColumn(this, "eBezug");
            this.bIsOptional = new TableColumn(this, "bIsOptional");
            this.bEigenfertigung = new TableColumn(this, "bEigenfertigung");
            this.bLagerentnahme = new TableColumn(this, "bLagerentnahme");
            this.LagerplatzID = new TableColumn(this, "LagerplatzID");
        }
    }
}
