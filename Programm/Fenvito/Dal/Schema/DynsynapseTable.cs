/*
 * Describes the dynsynapse table for the DatabaseLibrary data layer as one TableColumn field per
 * column, each created with this instance as its owner and a fixed column-name string. The
 * constructor passes the table name and alias to the Table base first. It then creates
 * DynSynapseID, makes it the primary key and turns on AutoIncrement before it creates the other
 * columns. The other columns are created in the order the fields are declared. All column fields
 * are readonly, so the set of columns is fixed once the constructor returns, and no member here
 * adds, removes or renames one later.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    /// <summary>
    /// Sealed, and every column is a public readonly field, so a subclass cannot change the layout
    /// and callers cannot swap out a column object.
    /// </summary>
    public sealed class DynsynapseTable : Table
    {
        
        public readonly TableColumn DynSynapseID;
        
        public readonly TableColumn aTabControlGuid;
        
        public readonly TableColumn aBeschriftung;
        
        public readonly TableColumn Links;
        
        public readonly TableColumn Oben;
        
        public readonly TableColumn aTyp;
        
        public readonly TableColumn aName;
        
        public readonly TableColumn aModul;
        
        public readonly TableColumn aFormular;
        
        public readonly TableColumn aKartei;
        
        public readonly TableColumn aDynControlModul;
        
        public readonly TableColumn aDynControlPK;
        
        public readonly TableColumn aDynControlDestination;
        
        public readonly TableColumn aDynControlSource;
        
        public readonly TableColumn aDynControlConfig;
        
        public readonly TableColumn TabIndex;
        
        public readonly TableColumn bSynapseEnabled;
        
        public readonly TableColumn aPfad;
        
        public readonly TableColumn aKlasse;
        
        public readonly TableColumn aBeschreibung;
        
        public readonly TableColumn ElementFrom;
        
        public readonly TableColumn Horizontal;
        
        public readonly TableColumn Vertikal;
        
        public readonly TableColumn aSchriftart;
        
        public readonly TableColumn aARGBSchrift;
        
        public readonly TableColumn aARGBHintergrund;
        
        public readonly TableColumn VersionHash;
        
        /// <summary>
        /// The alias goes to the base unchanged, next to the fixed name "dynsynapse". The base
        /// constructor runs before this body, so the instance is already a set-up Table when it
        /// passes itself to each TableColumn.
        /// </summary>
        public DynsynapseTable(string alias) : 
                base("dynsynapse", alias)
        {
            this.DynSynapseID = new TableColumn(this, "DynSynapseID");
            // PrimaryKey can only be assigned after DynSynapseID has been built; before that line
            // the readonly field still holds null.
            this.PrimaryKey = this.DynSynapseID;
            this.AutoIncrement = true;
            this.aTabControlGuid = new TableColumn(this, "aTabControlGuid");
            this.aBeschriftung = new TableColumn(this, "aBeschriftung");
            // The fields Links, Oben, Horizontal and Vertikal start with a capital letter, but the
            // strings passed for them are "links", "oben", "horizontal" and "vertikal". Only the
            // string reaches TableColumn, so renaming a field leaves the column name as it is, and
            // the reverse.
            this.Links = new TableColumn(this, "links");
            this.Oben = new TableColumn(this, "oben");
            this.aTyp = new TableColumn(this, "aTyp");
            this.aName = new TableColumn(this, "aName");
            this.aModul = new TableColumn(this, "aModul");
            this.aFormular = new TableColumn(this, "aFormular");
            this.aKartei = new TableColumn(this, "aKartei");
            this.aDynControlModul = new TableColumn(this, "aDynControlModul");
            this.aDynControlPK = new TableColumn(this, "aDynControlPK");
            this.aDynControlDestination = new TableColumn(this, "aDynControlDestination");
            this.aDynControlSource = new TableColumn(this, "aDynControlSource");
            this.aDynControlConfig = new TableColumn(this, "aDynControlConfig");
            this.TabIndex = new TableColumn(this, "TabIndex");
            this.bSynapseEnabled = new TableColumn(this, "bSynapseEnabled");
            this.aPfad = new TableColumn(this, "aPfad");
            this.aKlasse = new TableColumn(this, "aKlasse");
            this.aBeschreibung = new TableColumn(this, "aBeschreibung");
            this.ElementFrom = new TableColumn(this, "ElementFrom");
            this.Horizontal = new TableColumn(this, "horizontal");
            this.Vertikal = new TableColumn(this, "vertikal");
            this.aSchriftart = new TableColumn(this, "aSchriftart");
            this.aARGBSchrift = new TableColumn(this, "aARGBSchrift");
            this.aARGBHintergrund = new TableColumn(this, "aARGBHintergrund");
            // VersionHash is the last column created, and every column is created in declaration
            // order.
            this.VersionHash = new TableColumn(this, "VersionHash");
        }
    }
}
