/*
 * Maps the steuersatz table with an auto-increment StSatzID primary key and a single fpSatz
 * column, both tied to this aliased instance.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class SteuersatzTable : Table
    {
        public SteuersatzTable (string alias) : base ("steuersatz", alias)
        {
            StSatzID = new TableColumn (this, "StSatzID");            
            PrimaryKey = StSatzID;
            AutoIncrement = true;
            fpSatz = new TableColumn (this, "fpSatz");
        }

        public readonly TableColumn StSatzID;
        public readonly TableColumn fpSatz;
    }
}
