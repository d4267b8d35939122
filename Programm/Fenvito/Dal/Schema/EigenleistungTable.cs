/*
 * Describes the eigenleistung table for the data layer as twenty TableColumn fields. The
 * constructor hands name and alias to the Table base, creates EIGENLEISTUNGID, and makes it the
 * auto-increment primary key. It then creates ArbeitsgangID and the other columns in declaration
 * order. Unlike the Edifact tables, most strings here keep mixed case, and a few begin lower case
 * while their fields begin upper case.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class EigenleistungTable : Table
    {
        
        public readonly TableColumn EigenleistungID;
        
        public readonly TableColumn ArbeitsgangID;
        
        public readonly TableColumn fpRuestzeit;
        
        public readonly TableColumn fpRuestzeitWE;
        
        public readonly TableColumn fpDurchlaufzeit;
        
        public readonly TableColumn fpDurchlaufzeitWE;
        
        public readonly TableColumn fpDurchlaufzeitMasch;
        
        public readonly TableColumn fpDurchlaufzeitMaschWE;
        
        public readonly TableColumn fpTransportzeit;
        
        public readonly TableColumn fpTransportzeitWE;
        
        public readonly TableColumn fpLiegezeit;
        
        public readonly TableColumn fpLiegezeitWE;
        
        public readonly TableColumn fpAusschuss;
        
        public readonly TableColumn fpAusschussfaktor;
        
        public readonly TableColumn FaktorLohnTS;
        
        public readonly TableColumn bTsMaschNetto;
        
        public readonly TableColumn TsMaschNettoRatioWerktag;
        
        public readonly TableColumn TsMaschNettoRatioSamstag;
        
        public readonly TableColumn TsMaschNettoRatioSonntag;
        
        public readonly TableColumn TsMaschNettoRatioFeiertag;
        
        public EigenleistungTable(string alias) : 
                base("eigenleistung", alias)
        {
            this.EigenleistungID = new TableColumn(this, "EIGENLEISTUNGID");
            this.PrimaryKey = this.EigenleistungID;
            this.AutoIncrement = true;
            // Like the key, ArbeitsgangID gets an upper-case string; the fp columns after it keep
            // the field's own spelling.
            this.ArbeitsgangID = new TableColumn(this, "ARBEITSGANGID");
            this.fpRuestzeit = new TableColumn(this, "fpRuestzeit");
            // Five columns have a WE twin: fpRuestzeit, fpDurchlaufzeit, fpDurchlaufzeitMasch,
            // fpTransportzeit and fpLiegezeit. Each twin is created right after its partner, and
            // nothing here links the two beyond the naming.
            this.fpRuestzeitWE = new TableColumn(this, "fpRuestzeitWE");
            this.fpDurchlaufzeit = new TableColumn(this, "fpDurchlaufzeit");
            this.fpDurchlaufzeitWE = new TableColumn(this, "fpDurchlaufzeitWE");
            this.fpDurchlaufzeitMasch = new TableColumn(this, "fpDurchlaufzeitMasch");
            this.fpDurchlaufzeitMaschWE = new TableColumn(this, "fpDurchlaufzeitMaschWE");
            this.fpTransportzeit = new TableColumn(this, "fpTransportzeit");
            this.fpTransportzeitWE = new TableColumn(this, "fpTransportzeitWE");
            this.fpLiegezeit = new TableColumn(this, "fpLiegezeit");
            this.fpLiegezeitWE = new TableColumn(this, "fpLiegezeitWE");
            this.fpAusschuss = new TableColumn(this, "fpAusschuss");
            this.fpAusschussfaktor = new TableColumn(this, "fpAusschussfaktor");
            // FaktorLohnTS gets the string "faktorLohnTS", and the four ratio fields get strings
            // that begin "tsMasch". Only the string reaches TableColumn, so a field and its string
            // must be changed separately.
            this.FaktorLohnTS = new TableColumn(this, "faktorLohnTS");
            this.bTsMaschNetto = new TableColumn(this, "bTsMaschNetto");
            this.TsMaschNettoRatioWerktag = new TableColumn(this, "tsMaschNettoRatioWerktag");
            this.TsMaschNettoRatioSamstag = new TableColumn(this, "tsMaschNettoRatioSamstag");
            this.TsMaschNettoRatioSonntag = new TableColumn(this, "tsMaschNettoRatioSonntag");
            this.TsMaschNettoRatioFeiertag = new TableColumn(this, "tsMaschNettoRatioFeiertag");
        }
    }
}
