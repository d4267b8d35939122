/*
 * Maps the datagridviews table: the column "datagridViewID", exposed as DatagridViewID, is the
 * auto-increment primary key, and aName is a plain column.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class DatagridviewsTable: Table
	{
		public readonly TableColumn DatagridViewID;
		public readonly TableColumn aName;

		public DatagridviewsTable(string alias)
			: base("datagridviews", alias)
		{
			DatagridViewID = new TableColumn (this, "datagridViewID");PrimaryKey = DatagridViewID;AutoIncrement = true; 
			aName = new TableColumn (this, "aName"); 
		}
	}
}
