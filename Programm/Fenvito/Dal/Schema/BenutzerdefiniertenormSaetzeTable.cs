/*
 * Describes the benutzerdefiniertenorm_saetze table for the DatabaseLibrary data layer. It keeps
 * one readonly TableColumn per column, each bound to this instance, and SatzID is the
 * auto-incremented primary key.
 */
using System;

using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class BenutzerdefiniertenormSaetzeTable : Table
	{
		public readonly TableColumn SatzID;
		public readonly TableColumn bVorkommen;
		public readonly TableColumn aSatz;
		public readonly TableColumn DateinameID;

		public BenutzerdefiniertenormSaetzeTable(String alias) : base("benutzerdefiniertenorm_saetze", alias)
		{
			SatzID = new TableColumn(this, "SatzID");
			this.PrimaryKey = SatzID;
			this.AutoIncrement = true;
			bVorkommen = new TableColumn(this, "bVorkommen");
			aSatz = new TableColumn(this, "aSatz");
			DateinameID = new TableColumn(this, "DateinameID");
		}
	}
}
