/*
 * Maps the benutzerdefiniertenorm_verweise table onto three TableColumn fields. VerweisID is the
 * auto-incremented primary key, and DateinameID is a plain column, as it is in the Saetze table.
 */
using System;

using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class BenutzerdefiniertenormVerweiseTable : Table
	{
		public readonly TableColumn VerweisID;
		public readonly TableColumn aVerweisAuf;
		public readonly TableColumn DateinameID;

		public BenutzerdefiniertenormVerweiseTable(String alias) : base("benutzerdefiniertenorm_verweise", alias)
		{
			VerweisID = new TableColumn(this, "VerweisID");
			this.PrimaryKey = VerweisID;
			this.AutoIncrement = true;
			aVerweisAuf = new TableColumn(this, "aVerweisAuf");
			DateinameID = new TableColumn(this, "DateinameID");
		}
	}
}
