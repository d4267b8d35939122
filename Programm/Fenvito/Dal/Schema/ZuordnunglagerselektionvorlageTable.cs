/*
 * Maps the zuordnunglagerselektionvorlage table: the constructor passes the table name and alias
 * to the base Table, makes LagerSelektionsVorlageID the PrimaryKey with AutoIncrement set, then
 * creates SelektionsvorlageID and the Lager and LagerBereich ID and text columns.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZuordnunglagerselektionvorlageTable : Table
    {
        public readonly TableColumn LagerSelektionsVorlageID;
        public readonly TableColumn SelektionsvorlageID;
        public readonly TableColumn LagerID, aLagerBez;
        public readonly TableColumn LagerBereichID, aLagerBereichBez;

        public ZuordnunglagerselektionvorlageTable(string alias) : base("zuordnunglagerselektionvorlage", alias)
        {
            LagerSelektionsVorlageID = new TableColumn(this, "LagerSelektionsVorlageID");
            PrimaryKey = LagerSelektionsVorlageID;
            AutoIncrement = true;

            SelektionsvorlageID = new TableColumn(this, "SelektionsvorlageID");
            LagerID = new TableColumn(this, "LagerID");
            aLagerBez = new TableColumn(this, "aLagerBez");
            LagerBereichID = new TableColumn(this, "LagerBereichID");
            aLagerBereichBez = new TableColumn(this, "aLagerBereichBez");
        }
    }
}
