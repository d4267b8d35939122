/*
 * Maps the postdokumenttyp table, a key plus one aBezeichnung column, with PostdokumenttypID as
 * key and, unlike most tables here, no AutoIncrement flag.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class PostdokumenttypTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn PostdokumenttypID; // mysql bigint(20) unsigned, PK
		public readonly DatabaseLibrary.Dal.TableColumn aBezeichnung; // mysql char(40)

		public PostdokumenttypTable(string alias)
			: base("postdokumenttyp", alias)
		{
			PostdokumenttypID = new DatabaseLibrary.Dal.TableColumn(this, "PostdokumenttypID");
			PrimaryKey = PostdokumenttypID;
			aBezeichnung = new DatabaseLibrary.Dal.TableColumn(this, "aBezeichnung");
		}
	}	
}
