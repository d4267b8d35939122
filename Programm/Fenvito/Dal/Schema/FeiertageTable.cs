/*
 * Maps the feiertage table. Each readonly field holds a TableColumn created against this instance
 * under the caller's alias. FeiertagID is the auto-incremented primary key. None of the fields can
 * be reassigned once construction finishes.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Feiertage, die innerhalb der Applikation gepflegt werden
    /// </summary>
    public sealed class FeiertageTable : Table
    {
        public readonly TableColumn FeiertagID;
        public readonly TableColumn aFeiertage;
        public readonly TableColumn BLandID;
        public readonly TableColumn dateFeiertag;
        public readonly TableColumn bBenutzerdef;
        public readonly TableColumn Tage;
        public readonly TableColumn bBasiertauf;
        public readonly TableColumn BasiertFeiertagID;
        public readonly TableColumn BasiertBeweglFeiertagID;
        public readonly TableColumn BeweglFeiertagID;
        public readonly TableColumn eStatus;
        public readonly TableColumn eWochentag;

        public FeiertageTable(string alias) : base("feiertage", alias)
        {
            FeiertagID = new TableColumn(this, "FeiertagID");
            // This is set right after FeiertagID exists so that the key refers to a real column
            // object and not to null.
            PrimaryKey = FeiertagID;
            AutoIncrement = true;
            aFeiertage = new TableColumn(this, "aFeiertage");
            BLandID = new TableColumn(this, "BLandID");
            dateFeiertag = new TableColumn(this, "dateFeiertag");
            bBenutzerdef = new TableColumn(this, "bBenutzerdef");
            Tage = new TableColumn(this, "Tage");
            bBasiertauf = new TableColumn(this, "bBasiertauf");
            // BasiertFeiertagID and BasiertBeweglFeiertagID map to column strings that start with
            // a lowercase basiert, while BeweglFeiertagID keeps its capital letter. The string
            // passed here names the column, not the field name.
            BasiertFeiertagID = new TableColumn(this, "basiertFeiertagID");
            BasiertBeweglFeiertagID = new TableColumn(this, "basiertBeweglFeiertagID");
            BeweglFeiertagID = new TableColumn(this, "BeweglFeiertagID");
            eStatus = new TableColumn(this, "eStatus");
            eWochentag = new TableColumn(this, "eWochentag");
        }
    }
}
