/*
 * Maps the bwaaufbau database table for DatabaseLibrary.Dal. The constructor passes the fixed
 * table name and a caller-chosen alias to Table, then builds one TableColumn per column, each
 * bound to this instance under its exact database name.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class BwaaufbauTable: Table
	{
		public readonly TableColumn BWApositionID;
		public readonly TableColumn eSeite;
		public readonly TableColumn aBezeichnung;
		public readonly TableColumn Nummer;
		public readonly TableColumn GruppeID1;
		public readonly TableColumn GruppeID2;
		public readonly TableColumn GruppeID3;
		public readonly TableColumn GruppeID4;
		public readonly TableColumn GruppeID5;
		public readonly TableColumn fpWert1;
		public readonly TableColumn fpWert2;
		public readonly TableColumn VersionHash;

		public BwaaufbauTable(string alias)
			: base("bwaaufbau", alias)
		{
			// The key column has to exist before PrimaryKey is set, because the readonly field is
			// still null until this assignment. The key is also marked auto-increment.
			BWApositionID = new TableColumn (this, "BWApositionID");PrimaryKey = BWApositionID;AutoIncrement = true; 
			eSeite = new TableColumn (this, "eSeite"); 
			aBezeichnung = new TableColumn (this, "aBezeichnung"); 
			Nummer = new TableColumn (this, "Nummer"); 
			GruppeID1 = new TableColumn (this, "GruppeID1"); 
			GruppeID2 = new TableColumn (this, "GruppeID2"); 
			GruppeID3 = new TableColumn (this, "GruppeID3"); 
			GruppeID4 = new TableColumn (this, "GruppeID4"); 
			GruppeID5 = new TableColumn (this, "GruppeID5"); 
			fpWert1 = new TableColumn (this, "fpWert1"); 
			fpWert2 = new TableColumn (this, "fpWert2"); 
			VersionHash = new TableColumn (this, "VersionHash"); 
		}
	}
}
