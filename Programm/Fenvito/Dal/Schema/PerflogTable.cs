/*
 * Maps the perflog table to six columns. PerflogID is the PrimaryKey with AutoIncrement, and
 * UserID, dateZeitstempel, aText, aSpare1 and aSpare2 are plain columns.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle perflog (Leistungsprotokoll).
    /// </summary>
    public sealed class PerflogTable : Table
    {
        public readonly TableColumn PerflogID;
        public readonly TableColumn UserID;
        public readonly TableColumn dateZeitstempel;
        public readonly TableColumn aText;
        /// <summary>
        /// aSpare1 and aSpare2 are real columns of perflog, built the same way as every other
        /// column here.
        /// </summary>
        public readonly TableColumn aSpare1;
        public readonly TableColumn aSpare2;

        public PerflogTable(string alias) : base("perflog", alias)
        {
            PerflogID = new TableColumn(this, "PerflogID");
            PrimaryKey = PerflogID;
            AutoIncrement = true;
            UserID = new TableColumn(this, "UserID");
            dateZeitstempel = new TableColumn(this, "dateZeitstempel");
            aText = new TableColumn(this, "aText");
            aSpare1 = new TableColumn(this, "aSpare1");
            aSpare2 = new TableColumn(this, "aSpare2");
        }
    }
}
