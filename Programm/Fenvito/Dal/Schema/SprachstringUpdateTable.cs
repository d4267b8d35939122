/*
 * Maps the sprachstring_update table with an auto-increment ID primary key and four more columns,
 * each created against this aliased instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SprachstringUpdateTable : Table
    {
        public SprachstringUpdateTable (string alias) : base ("sprachstring_update", alias)
        {
            Id = new TableColumn (this, "ID");            
            PrimaryKey = Id;
            AutoIncrement = true;
            aBezeichnung = new TableColumn (this, "aBezeichnung");            
            // Field names here differ from their column strings ("ID", "ISO639_2B",
            // "blobBZIP_Text"), so a search by field name will not find the column name.
            Iso6392b = new TableColumn (this, "ISO639_2B");            
            aVersion = new TableColumn (this, "aVersion");            
            BlobBZIPText = new TableColumn (this, "blobBZIP_Text");
        }

        public readonly TableColumn Id;
        public readonly TableColumn aBezeichnung;
        public readonly TableColumn Iso6392b;
        public readonly TableColumn aVersion;
        public readonly TableColumn BlobBZIPText;
    }
}
