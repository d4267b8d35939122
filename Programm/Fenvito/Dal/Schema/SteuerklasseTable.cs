/*
 * Maps the steuerklasse table with a SteuerklasseID primary key and an aSteuerklasse column. The
 * constructor does not set AutoIncrement.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SteuerklasseTable : Table
    {
        public SteuerklasseTable (string alias) : base ("steuerklasse", alias)
        {
            SteuerklasseID = new TableColumn (this, "SteuerklasseID");            
            PrimaryKey = SteuerklasseID;
            aSteuerklasse = new TableColumn (this, "aSteuerklasse");
        }

        public readonly TableColumn SteuerklasseID;
        public readonly TableColumn aSteuerklasse;
    }
}
