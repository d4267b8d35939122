/*
 * Maps the steuerbefehle table. The constructor passes the name and alias to the base class,
 * creates seven columns bound to this instance, and makes the column named "CCID" the
 * auto-increment primary key.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SteuerbefehleTable : Table
    {
        public SteuerbefehleTable (string alias) : base ("steuerbefehle", alias)
        {
            CcID = new TableColumn (this, "CCID");            
            PrimaryKey = CcID;
            AutoIncrement = true;
            aName = new TableColumn (this, "aName");            
            aBaseCC = new TableColumn (this, "aBaseCC");            
            Codepage = new TableColumn (this, "Codepage");            
            // Several fields are capitalised differently from their column strings, for example
            // TCodes for "tCodes" and TBeschreibung for "tBeschreibung"; the string is what names
            // the column.
            TCodes = new TableColumn (this, "tCodes");            
            TBeschreibung = new TableColumn (this, "tBeschreibung");            
            TDruckerzuordnung = new TableColumn (this, "tDruckerzuordnung");
        }

        public readonly TableColumn CcID;
        public readonly TableColumn aName;
        public readonly TableColumn aBaseCC;
        public readonly TableColumn Codepage;
        public readonly TableColumn TCodes;
        public readonly TableColumn TBeschreibung;
        public readonly TableColumn TDruckerzuordnung;
    }
}
