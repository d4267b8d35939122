/*
 * Maps the steuerrestriktionen table: an auto-increment SteuerrestriktionenID primary key plus
 * five columns, all built in the constructor against this aliased instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SteuerrestriktionenTable : Table
    {
        public SteuerrestriktionenTable (string alias) : base ("steuerrestriktionen", alias)
        {
            SteuerrestriktionenID = new TableColumn (this, "SteuerrestriktionenID");            
            PrimaryKey = SteuerrestriktionenID;
            AutoIncrement = true;
            // Every column field is readonly, so the set of columns is fixed once the constructor
            // returns. A new column needs both a field below and a creation line here.
            eSchluesselart = new TableColumn (this, "eSchluesselart");            
            eSteuerregelungKunde = new TableColumn (this, "eSteuerregelungKunde");            
            eSteuerregelungLieferant = new TableColumn (this, "eSteuerregelungLieferant");            
            QStSchlID = new TableColumn (this, "QStSchlID");            
            bQStBefreitLieferant = new TableColumn (this, "bQStBefreitLieferant");
        }

        public readonly TableColumn SteuerrestriktionenID;
        public readonly TableColumn eSchluesselart;
        public readonly TableColumn eSteuerregelungKunde;
        public readonly TableColumn eSteuerregelungLieferant;
        public readonly TableColumn QStSchlID;
        public readonly TableColumn bQStBefreitLieferant;
    }
}
