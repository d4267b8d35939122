/*
 * Describes the arbeitshistorie table under a caller-given alias, so that queries can name its
 * eight columns through typed fields. Each column is bound to this table through its constructor.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class ArbeitshistorieTable: Table
    {
        public readonly TableColumn FunkID;
        public readonly TableColumn HistorieID;
        public readonly TableColumn dateAustritt;
        public readonly TableColumn dateEintritt;
        public readonly TableColumn PersID;
        public readonly TableColumn LeihArbID;
        public readonly TableColumn eArt;
        public readonly TableColumn PersGrupID;

        public ArbeitshistorieTable(string alias): base("arbeitshistorie", alias)
        {
            FunkID = new(this, "FunkID");
            HistorieID = new(this, "HistorieID");
            // primaryKey is set only after HistorieID has been created, because a field read
            // before its assignment would still be null. autoInc is set here too.
            primaryKey = HistorieID;
            autoInc = true;
            dateAustritt = new(this, "dateAustritt");
            dateEintritt = new(this, "dateEintritt");
            PersID = new(this, "PersID");
            LeihArbID = new(this, "LeihArbID");
            eArt = new(this, "eArt");
            PersGrupID = new(this, "PersGrupID");
        }
    }
}
