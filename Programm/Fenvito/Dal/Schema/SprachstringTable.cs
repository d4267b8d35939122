/*
 * Maps the sprachstring table. The constructor forwards the table name and alias to the base
 * class, builds seven columns tied to this instance, and declares SprachStringID as an
 * auto-increment primary key.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SprachstringTable : Table
    {
        public SprachstringTable (string alias) : base ("sprachstring", alias)
        {
            SprachStringID = new TableColumn (this, "SprachStringID");
            // This is assigned only after SprachStringID exists; any earlier, PrimaryKey would
            // receive null.
            PrimaryKey = SprachStringID;
            AutoIncrement = true;
            StringKeyID = new TableColumn (this, "StringKeyID");            
            MandantenspracheID = new TableColumn (this, "MandantenspracheID");            
            aText = new TableColumn (this, "aText");            
            aTextupdate = new TableColumn (this, "aTextupdate");            
            aComment = new TableColumn (this, "aComment");
            // The string "hCRC32" is the column name; HCRC32 is only the C# field that holds it.
            HCRC32 = new TableColumn (this, "hCRC32");
        }

        public readonly TableColumn SprachStringID;
        public readonly TableColumn StringKeyID;
        public readonly TableColumn MandantenspracheID;
        public readonly TableColumn aText;
        public readonly TableColumn aTextupdate;
        public readonly TableColumn aComment;
        public readonly TableColumn HCRC32;
    }
}
