/*
 * Maps the flsauftrag table to three TableColumn fields: FlsAuftragID as the auto-increment
 * primary key, plus FlsPlantafelID and FaID, each named exactly as its field.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{

    public sealed class FlsauftragTable : Table
    {
        public readonly TableColumn FlsAuftragID;
        public readonly TableColumn FlsPlantafelID;
        public readonly TableColumn FaID;
        public FlsauftragTable(string alias)
            : base("flsauftrag", alias)
        {
            FlsAuftragID = new TableColumn(this, "FlsAuftragID");
            PrimaryKey = FlsAuftragID;
            AutoIncrement = true;
            FlsPlantafelID = new TableColumn(this, "FlsPlantafelID");
            FaID = new TableColumn(this, "FaID");
        }
    }
}
