/*
 * Maps the status table with a StatusID primary key and an aStatus column. AutoIncrement is not
 * set, unlike the tables here with generated IDs.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class StatusTable : Table
    {
        public StatusTable (string alias) : base ("status", alias)
        {
            StatusID = new TableColumn (this, "StatusID");            
            PrimaryKey = StatusID;
            aStatus = new TableColumn (this, "aStatus");
        }

        public readonly TableColumn StatusID;
        public readonly TableColumn aStatus;
    }
}
