/*
 * Maps the datenbankfelder table: DatenbankfeldID is the auto-increment primary key, and the
 * remaining four fields are plain TableColumns bound to this instance under their exact database
 * names.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class DatenbankfelderTable: Table
	{
		public readonly TableColumn DatenbankfeldID;
		public readonly TableColumn TabelleID;
		public readonly TableColumn eTyp;
		public readonly TableColumn aFeld;
		public readonly TableColumn aBezeichnung;

		public DatenbankfelderTable(string alias)
			: base("datenbankfelder", alias)
		{
			DatenbankfeldID = new TableColumn (this, "DatenbankfeldID");PrimaryKey = DatenbankfeldID;AutoIncrement = true; 
			TabelleID = new TableColumn (this, "TabelleID"); 
			eTyp = new TableColumn (this, "eTyp"); 
			aFeld = new TableColumn (this, "aFeld"); 
			aBezeichnung = new TableColumn (this, "aBezeichnung"); 
		}
	}
}
