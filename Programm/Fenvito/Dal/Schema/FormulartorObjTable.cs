/*
 * Maps the "formulartor_obj" table with an auto-increment ObjectID primary key, set right after
 * that column is created, plus five further columns, including BlobFormat and BlobDaten whose
 * database names begin with a lowercase "blob".
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class FormulartorObjTable : Table
    {
        public readonly TableColumn ObjectID;
        public readonly TableColumn SubRptID;
		public readonly TableColumn aName;
		public readonly TableColumn ROKind;
		public readonly TableColumn BlobFormat;
		public readonly TableColumn BlobDaten;

        public FormulartorObjTable(string alias)
			: base("formulartor_obj", alias)
        {
			this.ObjectID = new TableColumn(this, "ObjectID");
			this.PrimaryKey = this.ObjectID;
			this.AutoIncrement = true;
			this.SubRptID = new TableColumn(this, "SubRptID");
			this.aName = new TableColumn(this, "aName");
			this.ROKind = new TableColumn(this, "ROKind");
			this.BlobFormat = new TableColumn(this, "blobFormat");
			this.BlobDaten = new TableColumn(this, "blobDaten");
		}
    }
}
