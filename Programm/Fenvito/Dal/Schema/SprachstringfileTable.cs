/*
 * Maps the sprachstringfile table. Its two columns, StringKeyID and FileID, are each handed to
 * PrimaryKey right after they are created, and no auto-increment is set.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SprachstringfileTable : Table
    {
        public SprachstringfileTable (string alias) : base ("sprachstringfile", alias)
        {
            StringKeyID = new TableColumn (this, "StringKeyID");            
            PrimaryKey = StringKeyID;
            FileID = new TableColumn (this, "FileID");            
            PrimaryKey = FileID;
        }

        public readonly TableColumn StringKeyID;
        public readonly TableColumn FileID;
    }
}
