/*
 * Maps the sprachtext table with TexteID, SprachID and aText. The constructor hands TexteID and
 * then SprachID to PrimaryKey and sets no auto-increment.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SprachtextTable : Table
    {
        public SprachtextTable (string alias) : base ("sprachtext", alias)
        {
            TexteID = new TableColumn (this, "TexteID");            
            PrimaryKey = TexteID;
            SprachID = new TableColumn (this, "SprachID");            
            PrimaryKey = SprachID;
            aText = new TableColumn (this, "aText");
        }

        public readonly TableColumn TexteID;
        public readonly TableColumn SprachID;
        public readonly TableColumn aText;
    }
}
