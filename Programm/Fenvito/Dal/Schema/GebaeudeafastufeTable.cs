/*
 * Maps the gebaeudeafastufe table. The name and alias go to the Table base, and GebaeudeAfaStufeID
 * becomes the auto-incrementing primary key. The remaining five columns, including
 * SonderGebaeudeAfaID and VersionHash, are created as TableColumns bound to this instance.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class GebaeudeafastufeTable : Table
    {
        public readonly TableColumn GebaeudeAfaStufeID;
        public readonly TableColumn SonderGebaeudeAfaID;
        public readonly TableColumn GebaeudeAfaStufeNr;
        public readonly TableColumn fpAfaProzent;
        public readonly TableColumn Dauer;
        public readonly TableColumn VersionHash;

        public GebaeudeafastufeTable(string alias) : base("gebaeudeafastufe", alias)
        {
            this.GebaeudeAfaStufeID = new TableColumn(this, "GebaeudeAfaStufeID");
            this.PrimaryKey = this.GebaeudeAfaStufeID;
            this.AutoIncrement = true;
            this.SonderGebaeudeAfaID = new TableColumn(this, "SonderGebaeudeAfaID");
            this.GebaeudeAfaStufeNr = new TableColumn(this, "GebaeudeAfaStufeNr");
            this.fpAfaProzent = new TableColumn(this, "fpAfaProzent");
            this.Dauer = new TableColumn(this, "Dauer");
            // The field is VersionHash, while the column string starts in lower case as
            // versionHash; GeschaeftsjahrTable passes VersionHash for its column of the same field
            // name.
            this.VersionHash = new TableColumn(this, "versionHash");
        }
    }
}
