/*
 * Describes the "folgeartikel" table as a Table subclass whose readonly TableColumn fields are
 * built once in the constructor, each bound to this table and a column name, with FolgeArtikel as
 * the auto-increment primary key.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class FolgeartikelTable : Table
    {
        public readonly TableColumn FolgeArtikel;
        public readonly TableColumn ArtikelID;
		public readonly TableColumn FolgeArtikelID;
		public readonly TableColumn fpMenge;
		public readonly TableColumn fpEinzelpreis;
		public readonly TableColumn eTyp;
		public readonly TableColumn eVorschlagen;
		public readonly TableColumn eWaWiBereich;
		public readonly TableColumn bSkontierbar;
		public readonly TableColumn bMengeFixiert;
		public readonly TableColumn bListenpreis;
		public readonly TableColumn fpSchwelle;
		public readonly TableColumn fpSchwelleBis;

        public FolgeartikelTable(string alias)
			: base("folgeartikel", alias)
        {
			this.FolgeArtikel = new TableColumn(this, "FolgeArtikel");
			// This assignment comes after FolgeArtikel is created; placed earlier, PrimaryKey
			// would receive the field's default null.
			this.PrimaryKey = this.FolgeArtikel;
			this.AutoIncrement = true;
			// The remaining columns are created in the same order as their fields are declared,
			// each with this table as owner.
			this.ArtikelID = new TableColumn(this, "ArtikelID");
			this.FolgeArtikelID = new TableColumn(this, "FolgeArtikelID");
			this.fpMenge = new TableColumn(this, "fpMenge");
			this.fpEinzelpreis = new TableColumn(this, "fpEinzelpreis");
			this.eTyp = new TableColumn(this, "eTyp");
			this.eVorschlagen = new TableColumn(this, "eVorschlagen");
			this.eWaWiBereich = new TableColumn(this, "eWaWiBereich");
			this.bSkontierbar = new TableColumn(this, "bSkontierbar");
			this.bMengeFixiert = new TableColumn(this, "bMengeFixiert");
			this.bListenpreis = new TableColumn(this, "bListenpreis");
			this.fpSchwelle = new TableColumn(this, "fpSchwelle");
			this.fpSchwelleBis = new TableColumn(this, "fpSchwelleBis");
		}
    }
}
