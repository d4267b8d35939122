/*
 * Maps the datagridviewcolumnsort table with four plain columns and sets no PrimaryKey or
 * AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class DatagridviewcolumnsortTable: Table
	{
		public readonly TableColumn DatagridViewID;
		public readonly TableColumn UserID;
		public readonly TableColumn SortColumnIdx;
		public readonly TableColumn bAsc;

		public DatagridviewcolumnsortTable(string alias)
			: base("datagridviewcolumnsort", alias)
		{
			// The column name is the string "datagridViewID" with a lowercase first letter, not
			// the field name.
			DatagridViewID = new TableColumn (this, "datagridViewID"); 
			UserID = new TableColumn (this, "UserID"); 
			SortColumnIdx = new TableColumn (this, "SortColumnIdx"); 
			bAsc = new TableColumn (this, "bAsc"); 
		}
	}
}
