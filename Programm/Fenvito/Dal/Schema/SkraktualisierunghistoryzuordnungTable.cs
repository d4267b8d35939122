/*
 * Describes the skraktualisierunghistoryzuordnung table under an alias, with HistoryID as its
 * primary key; unlike arbeitshistorie, autoInc is not set.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SkraktualisierunghistoryzuordnungTable: Table
    {
        public readonly TableColumn HistoryID;
        public readonly TableColumn SkrAktualisierungID;

        public SkraktualisierunghistoryzuordnungTable(string alias): base("skraktualisierunghistoryzuordnung", alias)
        {
            HistoryID = new(this, "HistoryID");
            primaryKey = HistoryID;
            SkrAktualisierungID = new(this, "SkrAktualisierungID");
        }
    }
}
