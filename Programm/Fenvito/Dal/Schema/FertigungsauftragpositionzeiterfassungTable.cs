/*
 * Maps the fertigungsauftragpositionzeiterfassung table, with FapzID as the auto-incremented
 * primary key. Apart from PositionID, Mitarbeiter and Maschine, the columns form three parallel
 * sets built on the stems TA, TSLohn and TSMaschine. Each set has a datetimeStart column, a
 * running column and a Sec column.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Datenbankimplementierung für Fertigungsauftragspositionzeiterfassung.
    /// </summary>
    public sealed class FertigungsauftragpositionzeiterfassungTable : Table
    {
        /// <summary>
        /// The field is FapzID while the column string is FAPZID, and the string decides which
        /// column is meant.
        /// </summary>
        public readonly TableColumn FapzID;
        public readonly TableColumn PositionID;
        public readonly TableColumn Mitarbeiter;
        public readonly TableColumn Maschine;
        /// <summary>
        /// All three DatetimeStart fields begin with a capital D, but their column strings begin
        /// with a lowercase datetime.
        /// </summary>
        public readonly TableColumn DatetimeStartTA;
        public readonly TableColumn DatetimeStartTSLohn;
        public readonly TableColumn DatetimeStartTSMaschine;
        public readonly TableColumn bTArunning;
        public readonly TableColumn bTSLohnrunning;
        public readonly TableColumn bTSMaschinerunning;
        public readonly TableColumn TASec;
        public readonly TableColumn TSLohnSec;
        /// <summary>
        /// The machine set uses TSMaschSec for its Sec column but the longer stem TSMaschine in its
        /// start and running columns. Keep the stems exactly as written when matching columns
        /// across the three sets.
        /// </summary>
        public readonly TableColumn TSMaschSec;

        public FertigungsauftragpositionzeiterfassungTable(string alias) : base("fertigungsauftragpositionzeiterfassung", alias)
        {
            FapzID = new TableColumn(this, "FAPZID");
            PrimaryKey = FapzID;
            AutoIncrement = true;
            PositionID = new TableColumn(this, "PositionID");
            Mitarbeiter = new TableColumn(this, "Mitarbeiter");
            Maschine = new TableColumn(this, "Maschine");
            DatetimeStartTA = new TableColumn(this, "datetimeStartTA");
            DatetimeStartTSLohn = new TableColumn(this, "datetimeStartTSLohn");
            DatetimeStartTSMaschine = new TableColumn(this, "datetimeStartTSMaschine");
            bTArunning = new TableColumn(this, "bTArunning");
            bTSLohnrunning = new TableColumn(this, "bTSLohnrunning");
            bTSMaschinerunning = new TableColumn(this, "bTSMaschinerunning");
            TASec = new TableColumn(this, "TASec");
            TSLohnSec = new TableColumn(this, "TSLohnSec");
            TSMaschSec = new TableColumn(this, "TSMaschSec");
        }
    }
}
