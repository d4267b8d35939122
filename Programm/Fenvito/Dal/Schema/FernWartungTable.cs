/*
 * Maps the fernwartung table, keyed by KundenID. It declares one readonly TableColumn field per
 * column, each created against this instance and the caller's alias.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Fernwartung-Datenbankimplementierung
    /// </summary>
    public sealed class FernwartungTable : Table
    {
        public readonly TableColumn KundenID;
        public readonly TableColumn aTyp;
        public readonly TableColumn aServer;
        public readonly TableColumn aParameter;
        public readonly TableColumn dateBegin;
        public readonly TableColumn dateEnd;
        public readonly TableColumn aUser;
        public readonly TableColumn aPassword;

        public FernwartungTable(string alias) : base("fernwartung", alias)
        {
            KundenID = new TableColumn(this, "KundenID");
            // KundenID becomes the primary key but AutoIncrement is left unset. The
            // fertigungsauftragbewertungbericht table does the same, while the other keyed tables
            // in this folder set AutoIncrement.
            PrimaryKey = KundenID;
            aTyp = new TableColumn(this, "aTyp");
            aServer = new TableColumn(this, "aServer");
            aParameter = new TableColumn(this, "aParameter");
            dateBegin = new TableColumn(this, "dateBegin");
            dateEnd = new TableColumn(this, "dateEnd");
            aUser = new TableColumn(this, "aUser");
            aPassword = new TableColumn(this, "aPassword");
        }
    }
}
