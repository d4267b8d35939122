/*
 * Maps the postbuchuser table, where each row carries a PostbuchID, a UserID and three '+'/'-'
 * flag columns for reading, writing and deleting; the constructor creates seven column objects on
 * this instance and makes PBUserID the auto-increment key.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class PostbuchuserTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn PBUserID; // mysql bigint(20) unsigned, PK
		/// <summary>
		/// Same name and bigint(20) unsigned type as the key column of PostbuecherTable.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn PostbuchID; // mysql bigint(20) unsigned
		public readonly DatabaseLibrary.Dal.TableColumn UserID; // mysql int(10)
		public readonly DatabaseLibrary.Dal.TableColumn Leserecht; // mysql enum('+','-')
		public readonly DatabaseLibrary.Dal.TableColumn Schreibrecht; // mysql enum('+','-')
		public readonly DatabaseLibrary.Dal.TableColumn Loeschrecht; // mysql enum('+','-')
		public readonly DatabaseLibrary.Dal.TableColumn VersionHash; // mysql bigint(20)

		public PostbuchuserTable(string alias)
			: base("postbuchuser", alias)
		{
			PBUserID = new DatabaseLibrary.Dal.TableColumn(this, "PBUserID");
			// Set after PBUserID is created, before AutoIncrement, the same order as every
			// auto-increment table here.
			PrimaryKey = PBUserID;
			AutoIncrement = true;
			PostbuchID = new DatabaseLibrary.Dal.TableColumn(this, "PostbuchID");
			UserID = new DatabaseLibrary.Dal.TableColumn(this, "UserID");
			Leserecht = new DatabaseLibrary.Dal.TableColumn(this, "Leserecht");
			Schreibrecht = new DatabaseLibrary.Dal.TableColumn(this, "Schreibrecht");
			Loeschrecht = new DatabaseLibrary.Dal.TableColumn(this, "Loeschrecht");
			VersionHash = new DatabaseLibrary.Dal.TableColumn(this, "VersionHash");
		}
	}	
}
