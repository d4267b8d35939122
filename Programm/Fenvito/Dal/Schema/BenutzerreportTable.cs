/*
 * Maps the benutzerreport table onto ten TableColumn fields. The constructor creates them after
 * the base Table has received the fixed name benutzerreport and the caller's alias.
 */
using System;

using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	public sealed class BenutzerreportTable : Table
	{
		public readonly TableColumn BenutzerReportID;
		public readonly TableColumn aBemerkungen;
		public readonly TableColumn aBezeichnung;
		public readonly TableColumn FormularID;
		public readonly TableColumn ModulID;
		public readonly TableColumn Versionhash;
		public readonly TableColumn UserID;
		public readonly TableColumn eZugriffsflag;
		public readonly TableColumn aBezeichnungSpracheID;
		public readonly TableColumn aBemerkungenSpracheID;

		public BenutzerreportTable(String alias) : base("benutzerreport", alias)
		{
			// Each column is built with this, so it belongs to this table instance. PrimaryKey is
			// assigned only after BenutzerReportID is created, because the readonly field is still
			// null before that line.
			BenutzerReportID = new TableColumn(this, "BenutzerReportID");
			this.PrimaryKey = BenutzerReportID;
			this.AutoIncrement = true;
			aBemerkungen = new TableColumn(this, "aBemerkungen");
			aBezeichnung = new TableColumn(this, "aBezeichnung");
			FormularID = new TableColumn(this, "FormularID");
			ModulID = new TableColumn(this, "ModulID");
			// The field Versionhash maps to the lower-case column string versionhash.
			Versionhash = new TableColumn(this, "versionhash");
			UserID = new TableColumn(this, "UserID");
			eZugriffsflag = new TableColumn(this, "eZugriffsflag");
			aBezeichnungSpracheID = new TableColumn(this, "aBezeichnungSpracheID");
			aBemerkungenSpracheID = new TableColumn(this, "aBemerkungenSpracheID");
		}
	}
}
