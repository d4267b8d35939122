/*
 * Describes the "formulare" table: the constructor passes the table name and alias to Table,
 * creates each readonly column bound to this instance and marks FormularID as the primary key,
 * without setting AutoIncrement as FolgeartikelTable and FormulartorObjTable do.
 */
using System;
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class FormulareTable : Table
    {
        public readonly TableColumn FormularID;
        public readonly TableColumn FormularGrpID;
		public readonly TableColumn aName;
		public readonly TableColumn aFilename;
		public readonly TableColumn aMatchcode;
		public readonly TableColumn aFormcodes;
		public readonly TableColumn aFilialdateiXML;
		public readonly TableColumn bGesperrt;
		public readonly TableColumn BlobDaten;
		public readonly TableColumn Timestamp;
		public readonly TableColumn Version;
		public readonly TableColumn SpracheID;
		public readonly TableColumn BereicheID;
		public readonly TableColumn GueltigAb;
		public readonly TableColumn GueltigBis;

        public FormulareTable(string alias)
			: base("formulare", alias)
        {
			this.FormularID = new TableColumn(this, "FormularID");
			// PrimaryKey is set after FormularID's creation so it refers to the built column
			// rather than a null field.
			this.PrimaryKey = this.FormularID;
			this.FormularGrpID = new TableColumn(this, "FormularGrpID");
			this.aName = new TableColumn(this, "aName");
			this.aFilename = new TableColumn(this, "aFilename");
			this.aMatchcode = new TableColumn(this, "aMatchcode");
			this.aFormcodes = new TableColumn(this, "aFormcodes");
			this.aFilialdateiXML = new TableColumn(this, "aFilialdateiXML");
			this.bGesperrt = new TableColumn(this, "bGesperrt");
			// The string passed here is the column name, so the field and database spellings can
			// differ, as they do for BlobDaten and "blobDaten".
			this.BlobDaten = new TableColumn(this, "blobDaten");
			this.Timestamp = new TableColumn(this, "Timestamp");
			this.Version = new TableColumn(this, "Version");
			this.SpracheID = new TableColumn(this, "SpracheID");
			this.BereicheID = new TableColumn(this, "BereicheID");
			this.GueltigAb = new TableColumn(this, "GueltigAb");
			this.GueltigBis = new TableColumn(this, "GueltigBis");
		}
    }
}
