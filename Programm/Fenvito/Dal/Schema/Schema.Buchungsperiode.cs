/*
 * Describes the buchungsperiode table for DatabaseLibrary.Dal. The constructor passes the fixed
 * table name and the caller's alias to Table, then binds one TableColumn per field to this
 * instance under the exact column name.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class BuchungsperiodeTable: Table
	{
		/// <summary>
		/// These fields are readonly, so each column reference can only be set in the constructor
		/// below and stays fixed for the life of the instance.
		/// </summary>
		public readonly TableColumn PeriodeID;
		public readonly TableColumn aBezeichnung;
		public readonly TableColumn Nummer;
		public readonly TableColumn Monat;
		public readonly TableColumn Jahr;
		public readonly TableColumn eStatus;
		public readonly TableColumn eJahresabschluss;
		public readonly TableColumn bGesperrt;
		public readonly TableColumn dateAbschluss;
		public readonly TableColumn Quartal;
		public readonly TableColumn EndeBearbeiterID;
		public readonly TableColumn LtzBuchungID;
		public readonly TableColumn JahrID;
		public readonly TableColumn VersionHash;

		public BuchungsperiodeTable(string alias)
			: base("buchungsperiode", alias)
		{
			// PeriodeID becomes the auto-increment primary key. The order matters because
			// PrimaryKey receives the field's current value, which is null before the TableColumn
			// is created.
			PeriodeID = new TableColumn (this, "PeriodeID");PrimaryKey = PeriodeID;AutoIncrement = true; 
			aBezeichnung = new TableColumn (this, "aBezeichnung"); 
			Nummer = new TableColumn (this, "Nummer"); 
			Monat = new TableColumn (this, "Monat"); 
			Jahr = new TableColumn (this, "Jahr"); 
			eStatus = new TableColumn (this, "eStatus"); 
			eJahresabschluss = new TableColumn (this, "eJahresabschluss"); 
			bGesperrt = new TableColumn (this, "bGesperrt"); 
			dateAbschluss = new TableColumn (this, "dateAbschluss"); 
			Quartal = new TableColumn (this, "Quartal"); 
			EndeBearbeiterID = new TableColumn (this, "EndeBearbeiterID"); 
			LtzBuchungID = new TableColumn (this, "LtzBuchungID"); 
			JahrID = new TableColumn (this, "JahrID"); 
			VersionHash = new TableColumn (this, "VersionHash"); 
		}
	}
}
