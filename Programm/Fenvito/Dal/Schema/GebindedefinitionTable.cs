/*
 * Maps the gebindedefinition table for the DatabaseLibrary layer. The Table base receives the name
 * and alias, GebindedefinitionID becomes the auto-incrementing primary key, and ten further
 * columns are created as TableColumns bound to this instance.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class GebindedefinitionTable : Table
    {
        public readonly TableColumn GebindedefinitionID;
        public readonly TableColumn FolgeArtikel;
        public readonly TableColumn VariantenID;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn fpMengeEK;
        /// <summary>
        /// aEinheitGebinde, EinheitGebindeID and eEinheitGebindeModus are three separate columns,
        /// each created with its own TableColumn below.
        /// </summary>
        public readonly TableColumn aEinheitGebinde;
        public readonly TableColumn fpMengeVK;
        public readonly TableColumn fpKapazitaet;
        public readonly TableColumn bUebermenge;
        public readonly TableColumn EinheitGebindeID;
        public readonly TableColumn eEinheitGebindeModus;

        public GebindedefinitionTable(string alias) : base("gebindedefinition", alias)
        {
            this.GebindedefinitionID = new TableColumn(this, "GebindedefinitionID");
            this.PrimaryKey = this.GebindedefinitionID;
            this.AutoIncrement = true;
            this.FolgeArtikel = new TableColumn(this, "FolgeArtikel");
            this.VariantenID = new TableColumn(this, "VariantenID");
            this.aBezeichnung = new TableColumn(this, "aBezeichnung");
            // fpMengeEK and fpMengeVK are two separate columns, created with aEinheitGebinde
            // between them, in the same order as the field declarations.
            this.fpMengeEK = new TableColumn(this, "fpMengeEK");
            this.aEinheitGebinde = new TableColumn(this, "aEinheitGebinde");
            this.fpMengeVK = new TableColumn(this, "fpMengeVK");
            this.fpKapazitaet = new TableColumn(this, "fpKapazitaet");
            this.bUebermenge = new TableColumn(this, "bUebermenge");
            this.EinheitGebindeID = new TableColumn(this, "EinheitGebindeID");
            this.eEinheitGebindeModus = new TableColumn(this, "eEinheitGebindeModus");
        }
    }
}
