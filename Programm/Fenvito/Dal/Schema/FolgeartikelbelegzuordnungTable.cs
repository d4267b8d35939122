/*
 * Maps the "folgeartikelbelegzuordnung" table: the constructor hands the table name and the
 * caller's alias to Table, then creates four columns whose database names are all lowercase, and
 * it assigns no primary key.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class FolgeartikelbelegzuordnungTable : Table
    {
        public readonly TableColumn Bestellposid;
        public readonly TableColumn Folgeartikelposid;
		public readonly TableColumn Eparam;
		public readonly TableColumn Folgeartikelid;

        public FolgeartikelbelegzuordnungTable(string alias)
			: base("folgeartikelbelegzuordnung", alias)
        {
			this.Bestellposid = new TableColumn(this, "bestellposid");
			this.Folgeartikelposid = new TableColumn(this, "folgeartikelposid");
			this.Eparam = new TableColumn(this, "eparam");
			this.Folgeartikelid = new TableColumn(this, "folgeartikelid");
		}
    }
}
