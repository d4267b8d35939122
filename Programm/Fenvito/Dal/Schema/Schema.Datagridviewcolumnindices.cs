/*
 * Maps the datagridviewcolumnindices table to seven TableColumns; no column is marked
 * auto-increment.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class DatagridviewcolumnindicesTable: Table
	{
		public readonly TableColumn DatagridViewID;
		public readonly TableColumn UserID;
		public readonly TableColumn PhysicalIndex;
		public readonly TableColumn Virtualindex;
		public readonly TableColumn Width;
		public readonly TableColumn bVisible;
		public readonly TableColumn aName;

		public DatagridviewcolumnindicesTable(string alias)
			: base("datagridviewcolumnindices", alias)
		{
			// PrimaryKey is assigned three times in a row, for datagridViewID, UserID and
			// PhysicalIndex. Each assignment comes only after that column exists, so no null is
			// assigned.
			DatagridViewID = new TableColumn (this, "datagridViewID");PrimaryKey = DatagridViewID; 
			UserID = new TableColumn (this, "UserID");PrimaryKey = UserID; 
			PhysicalIndex = new TableColumn (this, "PhysicalIndex");PrimaryKey = PhysicalIndex; 
			Virtualindex = new TableColumn (this, "Virtualindex"); 
			Width = new TableColumn (this, "Width"); 
			bVisible = new TableColumn (this, "bVisible"); 
			aName = new TableColumn (this, "aName"); 
		}
	}
}
