/*
 * Maps the benutzergruppen table onto four TableColumn fields, with GruppenID as the
 * auto-incremented primary key.
 */
using System;

using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class BenutzergruppenTable : Table
	{
		public readonly TableColumn GruppenID;
		public readonly TableColumn aName;
		public readonly TableColumn aBeschreibung;
		public readonly TableColumn BlobRollenRechte;

		public BenutzergruppenTable(String alias) : base("benutzergruppen", alias)
		{
			GruppenID = new TableColumn(this, "GruppenID");
			this.PrimaryKey = GruppenID;
			this.AutoIncrement = true;
			aName = new TableColumn(this, "aName");
			aBeschreibung = new TableColumn(this, "aBeschreibung");
			// The field is named BlobRollenRechte, but the column string is blobRollenRechte; each
			// TableColumn receives the string, not the field name.
			BlobRollenRechte = new TableColumn(this, "blobRollenRechte");
		}
	}
}
