/*
 * Maps the gebinde table for the DatabaseLibrary layer. The constructor gives the Table base the
 * name and alias, sets GebindeID as the auto-incrementing primary key and creates the other
 * sixteen columns as TableColumns bound to this instance.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class GebindeTable : Table
    {
        public readonly TableColumn GebindeID;
        public readonly TableColumn VariantenID;
        public readonly TableColumn LagerPlatzID;
        public readonly TableColumn FapID;
        public readonly TableColumn aGebindenummer;
        public readonly TableColumn aBeschreibung;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn bArchiv;
        /// <summary>
        /// The fp measurement columns come in pairs, each plain column followed by one with a WE
        /// suffix, and the constructor creates them in the same paired order.
        /// </summary>
        public readonly TableColumn fpLaenge;
        public readonly TableColumn fpLaengeWE;
        public readonly TableColumn fpBreite;
        public readonly TableColumn fpBreiteWE;
        public readonly TableColumn fpHoehe;
        public readonly TableColumn fpHoeheWE;
        public readonly TableColumn fpMenge;
        public readonly TableColumn fpMengeWE;
        public readonly TableColumn GebindedefinitionID;

        public GebindeTable(string alias) : base("gebinde", alias)
        {
            this.GebindeID = new TableColumn(this, "GebindeID");
            // PrimaryKey is assigned only after GebindeID is constructed, because before that the
            // field is still null.
            this.PrimaryKey = this.GebindeID;
            this.AutoIncrement = true;
            this.VariantenID = new TableColumn(this, "VariantenID");
            this.LagerPlatzID = new TableColumn(this, "LagerPlatzID");
            this.FapID = new TableColumn(this, "FapID");
            this.aGebindenummer = new TableColumn(this, "aGebindenummer");
            this.aBeschreibung = new TableColumn(this, "aBeschreibung");
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            this.bArchiv = new TableColumn(this, "bArchiv");
            this.fpLaenge = new TableColumn(this, "fpLaenge");
            this.fpLaengeWE = new TableColumn(this, "fpLaengeWE");
            this.fpBreite = new TableColumn(this, "fpBreite");
            this.fpBreiteWE = new TableColumn(this, "fpBreiteWE");
            this.fpHoehe = new TableColumn(this, "fpHoehe");
            this.fpHoeheWE = new TableColumn(this, "fpHoeheWE");
            this.fpMenge = new TableColumn(this, "fpMenge");
            this.fpMengeWE = new TableColumn(this, "fpMengeWE");
            // GebindedefinitionID uses the same column string as the primary key of
            // GebindedefinitionTable.
            this.GebindedefinitionID = new TableColumn(this, "GebindedefinitionID");
        }
    }
}
