/*
 * Maps the filtercondition table to typed TableColumn fields, with FilterConditionID as the
 * auto-increment primary key. Next to its eConditionType, each row holds two value/display-value
 * pairs, aWert1/aAnzeigeWert1 and aWert2/aAnzeigeWert2, plus BenutzerReportID, TableID and FieldID
 * columns.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class FilterconditionTable : Table
    {
        public readonly TableColumn FilterConditionID;
        public readonly TableColumn BenutzerReportID;
        public readonly TableColumn TableID;
        public readonly TableColumn FieldID;
        public readonly TableColumn eConditionType;
        /// <summary>
        /// Each value column has a matching display-value column; the numbered pairs are declared
        /// and constructed in the same order.
        /// </summary>
        public readonly TableColumn aWert1;
        public readonly TableColumn aAnzeigeWert1;
        public readonly TableColumn aWert2;
        public readonly TableColumn aAnzeigeWert2;

        public FilterconditionTable(string alias)
            : base("filtercondition", alias)
        {
            FilterConditionID = new TableColumn(this, "FilterConditionID");
            PrimaryKey = FilterConditionID;
            AutoIncrement = true;
            BenutzerReportID = new TableColumn(this, "BenutzerReportID");
            TableID = new TableColumn(this, "TableID");
            FieldID = new TableColumn(this, "FieldID");
            eConditionType = new TableColumn(this, "eConditionType");
            aWert1 = new TableColumn(this, "aWert1");
            aAnzeigeWert1 = new TableColumn(this, "aAnzeigeWert1");
            aWert2 = new TableColumn(this, "aWert2");
            aAnzeigeWert2 = new TableColumn(this, "aAnzeigeWert2");

        }
    }
}
