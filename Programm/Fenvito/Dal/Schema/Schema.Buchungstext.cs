/*
 * Maps the buchungstext table: TextID is the auto-increment primary key, and the three other
 * columns are plain TableColumns named exactly as in the database.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class BuchungstextTable: Table
	{
		public readonly TableColumn TextID;
		public readonly TableColumn aText;
		public readonly TableColumn aBemerkung;
		public readonly TableColumn bSKR98eingestellt;

		public BuchungstextTable(string alias)
			: base("buchungstext", alias)
		{
			TextID = new TableColumn (this, "TextID");PrimaryKey = TextID;AutoIncrement = true; 
			aText = new TableColumn (this, "aText"); 
			aBemerkung = new TableColumn (this, "aBemerkung"); 
			bSKR98eingestellt = new TableColumn (this, "bSKR98eingestellt"); 
		}
	}
}
