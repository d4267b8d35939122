/*
 * Maps the flsfehler table with two columns; FapID, stored as FAPID, is the primary key, and
 * unlike the other tables here the constructor does not set AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema {
	
	public sealed class FlsfehlerTable : Table {
		public readonly TableColumn FapID;
		public readonly TableColumn Options;
		public FlsfehlerTable(string alias) 
			: base("flsfehler", alias) {
				FapID = new TableColumn(this, "FAPID");
				PrimaryKey = FapID;
				Options = new TableColumn(this, "Options");

			}
	}
}
