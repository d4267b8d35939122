/*
 * Maps the poolzuo table, which holds only a two-column key pairing RessourcenHeaderID with
 * PoolID; both go to PrimaryKey in turn and no AutoIncrement is set.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class PoolzuoTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn RessourcenHeaderID; // mysql int(10) unsigned, PK
		public readonly DatabaseLibrary.Dal.TableColumn PoolID; // mysql int(10) unsigned, PK

		public PoolzuoTable(string alias)
			: base("poolzuo", alias)
		{
			RessourcenHeaderID = new DatabaseLibrary.Dal.TableColumn(this, "RessourcenHeaderID");
			PrimaryKey = RessourcenHeaderID;
			PoolID = new DatabaseLibrary.Dal.TableColumn(this, "PoolID");
			PrimaryKey = PoolID;
		}
	}	
}
