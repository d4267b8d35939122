/*
 * Maps the fertigungsauftragbewertungbericht table. BerichtID is the primary key, and four further
 * columns are created against this instance and the caller's alias.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class FertigungsauftragbewertungberichtTable : Table
    {
        public readonly TableColumn BerichtID;
        public readonly TableColumn FertigungsauftragID;
        public readonly TableColumn MitarbeiterID;
        public readonly TableColumn DateVon;
        public readonly TableColumn DateBis;

        public FertigungsauftragbewertungberichtTable(string alias) : base("fertigungsauftragbewertungbericht", alias)
        {
            BerichtID = new TableColumn(this, "BerichtID");
            // The key is assigned after BerichtID exists, but AutoIncrement is not set, unlike the
            // auto-incremented tables in this folder.
            PrimaryKey = BerichtID;
            FertigungsauftragID = new TableColumn(this, "FertigungsauftragID");
            MitarbeiterID = new TableColumn(this, "MitarbeiterID");
            DateVon = new TableColumn(this, "DateVon");
            DateBis = new TableColumn(this, "DateBis");

        }

    }
}
