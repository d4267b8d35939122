/*
 * Maps the ppsbericht table: the constructor creates five column objects on this instance and
 * makes PPSBerichtID the auto-increment key.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class PpsberichtTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn PPSBerichtID; // mysql bigint(20) unsigned, PK
		public readonly DatabaseLibrary.Dal.TableColumn PPSBerichtTyp; // mysql enum('TABLE','LIST')
		/// <summary>
		/// char(15), the same width as aUser and aPcName in PostbuchdokumenteTable.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn aBenutzername; // mysql char(15)
		public readonly DatabaseLibrary.Dal.TableColumn aBezeichnung; // mysql char(40)
		public readonly DatabaseLibrary.Dal.TableColumn dateErstellt; // mysql date

		public PpsberichtTable(string alias)
			: base("ppsbericht", alias)
		{
			// The field and its string use the capitalised PPSBericht spelling, while the class
			// and table name use ppsbericht.
			PPSBerichtID = new DatabaseLibrary.Dal.TableColumn(this, "PPSBerichtID");
			PrimaryKey = PPSBerichtID;
			AutoIncrement = true;
			PPSBerichtTyp = new DatabaseLibrary.Dal.TableColumn(this, "PPSBerichtTyp");
			aBenutzername = new DatabaseLibrary.Dal.TableColumn(this, "aBenutzername");
			aBezeichnung = new DatabaseLibrary.Dal.TableColumn(this, "aBezeichnung");
			dateErstellt = new DatabaseLibrary.Dal.TableColumn(this, "dateErstellt");
		}
	}	
}
