/*
 * Maps the gebaeude table for the DatabaseLibrary layer. The constructor passes the name and alias
 * to the Table base, then creates seven TableColumns bound to this instance, with GebaeudeID as
 * the primary key and no AutoIncrement flag set.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class GebaeudeTable : Table
    {
        public readonly TableColumn GebaeudeID;
        public readonly TableColumn StandortID;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn aKennzeichen;
        public readonly TableColumn Straße;
        public readonly TableColumn bLeer;
        public readonly TableColumn BerechtigungsID;

        public GebaeudeTable(string alias) : base("gebaeude", alias)
        {
            this.GebaeudeID = new TableColumn(this, "GebaeudeID");
            this.PrimaryKey = this.GebaeudeID;
            this.StandortID = new TableColumn(this, "StandortID");
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            this.aKennzeichen = new TableColumn(this, "aKennzeichen");
            // The field is named Straße, but it binds the column string aStrasse; it is that
            // string that reaches TableColumn.
            this.Straße = new TableColumn(this, "aStrasse");
            this.bLeer = new TableColumn(this, "bLeer");
            this.BerechtigungsID = new TableColumn(this, "BerechtigungsID");
        }
    }
}
