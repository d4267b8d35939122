/*
 * Maps the fahrtenbuchreise table to four columns, creating ReiseID first and registering it as
 * the PrimaryKey with AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Der Tabellentyp für die Tabelle fahrtenbuchreise.
    /// </summary>
    public sealed class FahrtenbuchreiseTable : Table
    {
        public readonly TableColumn ReiseID;
        public readonly TableColumn aNummer;
        public readonly TableColumn aReiseName;
        public readonly TableColumn DatetimeAufschlag;

        public FahrtenbuchreiseTable(string alias) : base("fahrtenbuchreise", alias)
        {
            // Schlüssel wie in fahrtenbuchreisezuordnung (ReiseID)
            ReiseID = new TableColumn(this, "ReiseID");
            // Runs after ReiseID is created; in the other order PrimaryKey would be given a null
            // field.
            this.PrimaryKey = ReiseID;
            this.AutoIncrement = true;
            aNummer = new TableColumn(this, "aNummer");
            aReiseName = new TableColumn(this, "aReiseName");
            DatetimeAufschlag = new TableColumn(this, "DatetimeAufschlag");
        }
    }
}
