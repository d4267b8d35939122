/*
 * Maps the zuordnunglagerselektion table: the constructor passes the table name and the caller's
 * alias to the base Table, makes LagerSelektionsID the PrimaryKey with AutoIncrement set, then
 * creates ZuordnungID and the Lager, Bereich and Platz ID and text columns, all owned by this
 * instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZuordnunglagerselektionTable : Table
    {
        public readonly TableColumn LagerSelektionsID;
        public readonly TableColumn ZuordnungID;
        public readonly TableColumn LagerID, aLagerBez;
        public readonly TableColumn LagerBereichID;
        public readonly TableColumn aLagerBereichBez, aLagerBereichLagerplatzBez;
        public readonly TableColumn LagerPlatzID;

        public ZuordnunglagerselektionTable(string alias) : base("zuordnunglagerselektion", alias)
        {
            LagerSelektionsID = new TableColumn(this, "LagerSelektionsID");
            PrimaryKey = LagerSelektionsID;
            // AutoIncrement is set right after the key column is chosen, before any other column
            // exists.
            AutoIncrement = true;

            ZuordnungID = new TableColumn(this, "ZuordnungID");
            LagerID = new TableColumn(this, "LagerID");
            aLagerBez = new TableColumn(this, "aLagerBez");
            LagerBereichID = new TableColumn(this, "LagerBereichID");
            aLagerBereichBez = new TableColumn(this, "aLagerBereichBez");
            aLagerBereichLagerplatzBez = new TableColumn(this, "aLagerBereichLagerplatzBez");
            LagerPlatzID = new TableColumn(this, "LagerPlatzID");
        }
    }
}
