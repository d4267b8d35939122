/*
 * Maps the bundesland table for DatabaseLibrary.Dal, passing the fixed name and the caller's alias
 * to Table and creating one named TableColumn per field.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class BundeslandTable: Table
	{
		public readonly TableColumn BundID;
		public readonly TableColumn LandID;
		public readonly TableColumn aBundname;
		public readonly TableColumn aIntrastatKuerzel;
		public readonly TableColumn aBundnameENG;
		public readonly TableColumn aBundnameSPA;
		public readonly TableColumn aBundnameFRE;
		public readonly TableColumn aISO3166;
		public readonly TableColumn aERechnungKolumbienCode;

		public BundeslandTable(string alias)
			: base("bundesland", alias)
		{
			// BundID is created first so that PrimaryKey gets a non-null column; it is also marked
			// auto-increment.
			BundID = new TableColumn (this, "BundID");PrimaryKey = BundID;AutoIncrement = true; 
			// LandID is a plain column; no foreign-key link is declared in this class.
			LandID = new TableColumn (this, "LandID"); 
			aBundname = new TableColumn (this, "aBundname"); 
			aIntrastatKuerzel = new TableColumn (this, "aIntrastatKuerzel"); 
			aBundnameENG = new TableColumn (this, "aBundnameENG"); 
			aBundnameSPA = new TableColumn (this, "aBundnameSPA"); 
			aBundnameFRE = new TableColumn (this, "aBundnameFRE"); 
			aISO3166 = new TableColumn (this, "aISO3166"); 
			aERechnungKolumbienCode = new TableColumn (this, "aERechnungKolumbienCode"); 
		}
	}
}
