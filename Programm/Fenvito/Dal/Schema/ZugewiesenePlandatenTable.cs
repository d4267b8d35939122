/*
 * Describes the zugewiesene_plandaten table: the constructor passes that name, which contains an
 * underscore that the class name lacks, and the alias to the base Table, makes PlanDID the
 * PrimaryKey and adds SachKontoID and LfdNr.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    // ReSharper disable once InconsistentNaming
    public sealed class ZugewiesenePlandatenTable : Table
    {
        public readonly TableColumn PlanDID;
        public readonly TableColumn SachKontoID, LfdNr;

        public ZugewiesenePlandatenTable(string alias) : base("zugewiesene_plandaten", alias)
        {
            PlanDID = new TableColumn(this, "PlanDID");
            PrimaryKey = PlanDID;

            SachKontoID = new TableColumn(this, "SachKontoID");
            LfdNr = new TableColumn(this, "LfdNr");
        }
    }
}
