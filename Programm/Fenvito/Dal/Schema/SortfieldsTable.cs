/*
 * Maps the sortfields table with four columns bound to this aliased instance. Unlike most tables
 * here, the constructor sets neither PrimaryKey nor AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SortfieldsTable : Table
    {
        public SortfieldsTable (string alias) : base ("sortfields", alias)
        {
            // The columns are created in the constructor because readonly fields can only be
            // assigned here or at their declaration.
            BenutzerReportID = new TableColumn (this, "BenutzerReportID");            
            TableID = new TableColumn (this, "TableID");            
            FieldID = new TableColumn (this, "FieldID");            
            bAscending = new TableColumn (this, "bAscending");
        }

        public readonly TableColumn BenutzerReportID;
        public readonly TableColumn TableID;
        public readonly TableColumn FieldID;
        public readonly TableColumn bAscending;
    }
}
