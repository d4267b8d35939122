/*
 * Maps the fertigungsauftragbericht table with six columns, all created against this instance and
 * the caller's alias. The constructor sets neither PrimaryKey nor AutoIncrement, so BerichtID is
 * handled here as an ordinary column.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Datenbankimplementierung für Fertigungsaufträge.
    /// </summary>
    public sealed class FertigungsauftragberichtTable : Table
    {
        public readonly TableColumn BerichtID;
        public readonly TableColumn KundenID;
        public readonly TableColumn ArtikelID;
        public readonly TableColumn eZeitspanne;
        /// <summary>
        /// DateVon and DateBis keep the capital D in both the field name and the column string.
        /// </summary>
        public readonly TableColumn DateVon;
        public readonly TableColumn DateBis;

        public FertigungsauftragberichtTable(string alias) : base("fertigungsauftragbericht", alias)
        {
            BerichtID = new TableColumn(this, "BerichtID");
            KundenID = new TableColumn(this, "KundenID");
            ArtikelID = new TableColumn(this, "ArtikelID");
            eZeitspanne = new TableColumn(this, "eZeitspanne");
            DateVon = new TableColumn(this, "DateVon");
            DateBis = new TableColumn(this, "DateBis");
        }
    }
}
