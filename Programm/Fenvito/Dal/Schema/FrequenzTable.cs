/*
 * Maps the frequenz table: a Table base with that name and the given alias, an auto-incrementing
 * FrequenzID primary key and one aBez column.
 */
namespace Fenvito.Dal.Schema
{
    using DatabaseLibrary.Dal;
    
    public sealed class FrequenzTable : Table
    {
        public readonly TableColumn FrequenzID;
        public readonly TableColumn aBez;

        public FrequenzTable(string alias) : base("frequenz", alias)
        {
            this.FrequenzID = new TableColumn(this, "frequenzID");
            this.PrimaryKey = this.FrequenzID;
            this.AutoIncrement = true;
            this.aBez = new TableColumn(this, "aBez");
        }
    }
}
