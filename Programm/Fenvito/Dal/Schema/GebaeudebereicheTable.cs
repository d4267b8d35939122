/*
 * Maps the gebaeudebereiche table for the DatabaseLibrary layer, with GebaeudebereichID as the
 * auto-incrementing primary key. The other eight columns are created as TableColumns bound to this
 * instance.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class GebaeudebereicheTable : Table
    {
        public readonly TableColumn GebaeudebereichID;
        public readonly TableColumn GebaeudeID;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn aKennzeichen;
        public readonly TableColumn aBereichtyp;
        public readonly TableColumn bLeer;
        public readonly TableColumn BerechtigungsID;
        public readonly TableColumn aBereicheTyp;
        public readonly TableColumn OberbereichID;

        public GebaeudebereicheTable(string alias) : base("gebaeudebereiche", alias)
        {
            this.GebaeudebereichID = new TableColumn(this, "GebaeudebereichID");
            this.PrimaryKey = this.GebaeudebereichID;
            this.AutoIncrement = true;
            this.GebaeudeID = new TableColumn(this, "GebaeudeID");
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            this.aKennzeichen = new TableColumn(this, "aKennzeichen");
            // aBereichtyp binds the string aBereichetyp, which differs from the aBereicheTyp
            // column below only in the case of the T. When editing either field, keep the two
            // strings exactly as written so they are not confused.
            this.aBereichtyp = new TableColumn(this, "aBereichetyp");
            this.bLeer = new TableColumn(this, "bLeer");
            this.BerechtigungsID = new TableColumn(this, "BerechtigungsID");
            this.aBereicheTyp = new TableColumn(this, "aBereicheTyp");
            this.OberbereichID = new TableColumn(this, "OberbereichID");
        }
    }
}
