/*
 * Maps the fremdleistungtechposzuo table for the DatabaseLibrary layer. The base gets the table
 * name and alias, and the constructor creates one TableColumn per column, with ZuordnungID as the
 * auto-incrementing primary key.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class FremdleistungtechposzuoTable : Table
    {
        public readonly TableColumn ZuordnungID;
        /// <summary>
        /// These fields reuse their column strings as names, keeping the a and b prefixes. Only
        /// ZuordnungID, TechPosID and Beistellwert differ from their strings, and only in the case
        /// of the first letter.
        /// </summary>
        public readonly TableColumn aArtikelNummer;
        public readonly TableColumn aArtikelBezeichnung;
        public readonly TableColumn aArtikelBemerkung;
        public readonly TableColumn TechPosID;
        public readonly TableColumn aArtikelBezeichnung2;
        public readonly TableColumn Beistellwert;
        public readonly TableColumn bTechnologieRabatte;

        public FremdleistungtechposzuoTable(string alias) : base("fremdleistungtechposzuo", alias)
        {
            this.ZuordnungID = new TableColumn(this, "zuordnungID");
            this.PrimaryKey = this.ZuordnungID;
            this.AutoIncrement = true;
            this.aArtikelNummer = new TableColumn(this, "aArtikelNummer");
            this.aArtikelBezeichnung = new TableColumn(this, "aArtikelBezeichnung");
            this.aArtikelBemerkung = new TableColumn(this, "aArtikelBemerkung");
            this.TechPosID = new TableColumn(this, "techPosID");
            this.aArtikelBezeichnung2 = new TableColumn(this, "aArtikelBezeichnung2");
            this.Beistellwert = new TableColumn(this, "beistellwert");
            this.bTechnologieRabatte = new TableColumn(this, "bTechnologieRabatte");
        }
    }
}
