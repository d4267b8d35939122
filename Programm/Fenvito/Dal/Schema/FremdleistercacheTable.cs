/*
 * Maps the "fremdleistercache" table with three columns, UserID, LieferantID and aFremdleistungID;
 * the constructor sets neither a primary key nor auto-increment, only the table name and alias.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    public sealed class FremdleistercacheTable : Table
    {
        public readonly TableColumn UserID;
        public readonly TableColumn LieferantID;
        public readonly TableColumn aFremdleistungID;

        public FremdleistercacheTable(string alias)
			: base("fremdleistercache", alias)
        {
			this.UserID = new TableColumn(this, "UserID");
			this.LieferantID = new TableColumn(this, "LieferantID");
			this.aFremdleistungID = new TableColumn(this, "aFremdleistungID");
		}
    }
}
