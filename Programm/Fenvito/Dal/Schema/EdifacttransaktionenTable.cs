/*
 * Describes the edifacttransaktionen table with twelve columns. The constructor passes name and
 * alias to the Table base, creates EDIFACTTRANSAKTIONENID, and makes it the primary key with
 * AutoIncrement. It then creates the eleven other columns in declaration order, each owned by this
 * instance, and each with an upper-case string.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    
    public sealed class EdifacttransaktionenTable : Table
    {
        
        public readonly TableColumn EdifacttransaktionenID;
        
        public readonly TableColumn aNummer;
        
        public readonly TableColumn aBezeichnung;
        
        public readonly TableColumn dateErstelldatum;
        
        public readonly TableColumn Profil;
        
        public readonly TableColumn Kunde;
        
        public readonly TableColumn aStatus;
        
        public readonly TableColumn dateExportdatum;
        
        public readonly TableColumn aDateiname;
        
        public readonly TableColumn bLobinterchange;
        
        public readonly TableColumn aLog;
        
        /// <summary>
        /// The field is spelled Versionhash here, while DynsynapseTable uses VersionHash. Each
        /// passes its own string, "VERSIONHASH" here, so code that reaches both tables must use the
        /// matching field name.
        /// </summary>
        public readonly TableColumn Versionhash;
        
        public EdifacttransaktionenTable(string alias) : 
                base("edifacttransaktionen", alias)
        {
            this.EdifacttransaktionenID = new TableColumn(this, "EDIFACTTRANSAKTIONENID");
            this.PrimaryKey = this.EdifacttransaktionenID;
            this.AutoIncrement = true;
            this.aNummer = new TableColumn(this, "ANUMMER");
            this.aBezeichnung = new TableColumn(this, "ABEZEICHNUNG");
            this.dateErstelldatum = new TableColumn(this, "DATEERSTELLDATUM");
            // Profil and Kunde are plain columns; nothing in this class ties them to another table
            // or marks them as keys.
            this.Profil = new TableColumn(this, "PROFIL");
            this.Kunde = new TableColumn(this, "KUNDE");
            this.aStatus = new TableColumn(this, "ASTATUS");
            this.dateExportdatum = new TableColumn(this, "DATEEXPORTDATUM");
            this.aDateiname = new TableColumn(this, "ADATEINAME");
            this.bLobinterchange = new TableColumn(this, "BLOBINTERCHANGE");
            this.aLog = new TableColumn(this, "ALOG");
            this.Versionhash = new TableColumn(this, "VERSIONHASH");
        }
    }
}
