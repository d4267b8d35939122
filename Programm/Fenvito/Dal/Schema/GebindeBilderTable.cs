/*
 * Maps the gebinde_bilder table, with GebindebildID as the auto-incrementing primary key;
 * GebindeID and BlobBild bind the column strings GebindeID and blobBild.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;

    public sealed class GebindeBilderTable : Table
    {
        public readonly TableColumn GebindebildID;
        public readonly TableColumn GebindeID;
        public readonly TableColumn BlobBild;

        public GebindeBilderTable(string alias) : base("gebinde_bilder", alias)
        {
            this.GebindebildID = new TableColumn(this, "GebindebildID");
            this.PrimaryKey = this.GebindebildID;
            this.AutoIncrement = true;
            this.GebindeID = new TableColumn(this, "GebindeID");
            this.BlobBild = new TableColumn(this, "blobBild");
        }
    }
}
