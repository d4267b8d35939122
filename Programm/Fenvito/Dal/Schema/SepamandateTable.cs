/*
 * Maps the sepamandate table with MandatID as its auto-increment primary key and three more
 * columns. KundenID is declared as a plain column, and no relation to another table is set in this
 * class.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class SepamandateTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn MandatID;
		public readonly DatabaseLibrary.Dal.TableColumn KundenID;
		public readonly DatabaseLibrary.Dal.TableColumn dateUnterschrift;
		public readonly DatabaseLibrary.Dal.TableColumn aBemerkungen;

		public SepamandateTable(string alias)
			: base("sepamandate", alias)
		{
			this.MandatID        = new DatabaseLibrary.Dal.TableColumn(this, "MandatID");
			base.PrimaryKey      = this.MandatID;
			base.AutoIncrement   = true;
			this.KundenID        = new DatabaseLibrary.Dal.TableColumn(this, "KundenID");
			this.dateUnterschrift = new DatabaseLibrary.Dal.TableColumn(this, "dateUnterschrift");
			this.aBemerkungen    = new DatabaseLibrary.Dal.TableColumn(this, "aBemerkungen");
		}
	}
}
