/*
 * Describes the eigenleistungbmzuo table as twenty-one TableColumn fields. The constructor gives
 * the Table base its name and alias, creates BetriebsmittelZuOID, and makes it the auto-increment
 * primary key. It then adds the other twenty columns in declaration order, each owned by this
 * instance. Every column string here matches its field name exactly.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class EigenleistungbmzuoTable : Table
    {
        
        public readonly TableColumn BetriebsmittelZuOID;
        
        /// <summary>
        /// EigenleistungID is a plain column; only BetriebsmittelZuOID is assigned to PrimaryKey.
        /// </summary>
        public readonly TableColumn EigenleistungID;
        
        public readonly TableColumn fpMengeVar;
        
        /// <summary>
        /// The order here is fpMengeVar, fpMengeFix, fpMengeFixWE, fpMengeVarWE. In
        /// EigenleistungbgzuoTable each WE column follows its partner instead, and each constructor
        /// repeats its own declaration order.
        /// </summary>
        public readonly TableColumn fpMengeFix;
        
        public readonly TableColumn fpMengeFixWE;
        
        public readonly TableColumn fpMengeVarWE;
        
        public readonly TableColumn VariantenID;
        
        public readonly TableColumn aBemerkung;
        
        public readonly TableColumn bIsOptional;
        
        public readonly TableColumn eBezug;
        
        public readonly TableColumn aArtikelbezeichnung;
        
        /// <summary>
        /// LieferantID, VariantenID and KatalogArtikelID are plain columns; no key or link is set
        /// for them in this class.
        /// </summary>
        public readonly TableColumn LieferantID;
        
        public readonly TableColumn fpLieferzeit;
        
        public readonly TableColumn fpLieferzeitWE;
        
        public readonly TableColumn fpEKP;
        
        public readonly TableColumn bDirektArtikel;
        
        public readonly TableColumn aArtikelnummer;
        
        public readonly TableColumn KatalogArtikelID;
        
        public readonly TableColumn fpMaterialFaktor;
        
        public readonly TableColumn LagerplatzID;
        
        public readonly TableColumn bKundenbeistellung;
        
        public EigenleistungbmzuoTable(string alias) : 
                base("eigenleistungbmzuo", alias)
        {
            this.BetriebsmittelZuOID = new TableColumn(this, "BetriebsmittelZuOID");
            this.PrimaryKey = this.BetriebsmittelZuOID;
            this.AutoIncrement = true;
            this.EigenleistungID = new TableColumn(this, "EigenleistungID");
            this.fpMengeVar = new TableColumn(this, "fpMengeVar");
            this.fpMengeFix = new TableColumn(this, "fpMengeFix");
            this.fpMengeFixWE = new TableColumn(this, "fpMengeFixWE");
            this.fpMengeVarWE = new TableColumn(this, "fpMengeVarWE");
            this.VariantenID = new TableColumn(this, "VariantenID");
            this.aBemerkung = new TableColumn(this, "aBemerkung");
            this.bIsOptional = new TableColumn(this, "bIsOptional");
            this.eBezug = new TableColumn(this, "eBezug");
            this.aArtikelbezeichnung = new TableColumn(this, "aArtikelbezeichnung");
            this.LieferantID = new TableColumn(this, "LieferantID");
            this.fpLieferzeit = new TableColumn(this, "fpLieferzeit");
            this.fpLieferzeitWE = new TableColumn(this, "fpLieferzeitWE");
            this.fpEKP = new TableColumn(this, "fpEKP");
            this.bDirektArtikel = new TableColumn(this, "bDirektArtikel");
            this.aArtikelnummer = new TableColumn(this, "aArtikelnummer");
            this.KatalogArtikelID = new TableColumn(this, "KatalogArtikelID");
            this.fpMaterialFaktor = new TableColumn(this, "fpMaterialFaktor");
            this.LagerplatzID = new TableColumn(this, "LagerplatzID");
            this.bKundenbeistellung = new TableColumn(this, "bKundenbeistellung");
        }
    }
}
