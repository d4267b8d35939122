/*
 * Maps the funktion table with FunkID as the primary key and a single aFunktion column; no
 * AutoIncrement flag is set in this constructor.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class FunktionTable : Table
    {
        public readonly TableColumn FunkID;
        public readonly TableColumn aFunktion;

        public FunktionTable(string alias) : base("funktion", alias)
        {
            this.FunkID = new TableColumn(this, "FunkID");
            this.PrimaryKey = this.FunkID;
            this.aFunktion = new TableColumn(this, "aFunktion");
        }
    }
}
