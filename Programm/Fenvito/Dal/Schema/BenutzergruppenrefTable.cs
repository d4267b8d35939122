/*
 * Maps the benutzergruppenref table onto three TableColumn fields: RootID, NodeID and blobRef.
 * Unlike the other tables here, this constructor never sets AutoIncrement.
 */
using System;

using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class BenutzergruppenrefTable : Table
	{
		public readonly TableColumn RootID;
		public readonly TableColumn NodeID;
		public readonly TableColumn BlobRef;

		public BenutzergruppenrefTable(String alias) : base("benutzergruppenref", alias)
		{
			RootID = new TableColumn(this, "RootID");
			this.PrimaryKey = RootID;
			NodeID = new TableColumn(this, "NodeID");
			this.PrimaryKey = NodeID;
			BlobRef = new TableColumn(this, "blobRef");
		}
	}
}
