/*
 * Maps the sendung3position2nummer table with six columns for the DatabaseLibrary data layer. Its
 * constructor is the only one in this set that assigns no PrimaryKey, and it also leaves
 * AutoIncrement unset, so both keep whatever the base Table provides.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class Sendung3position2nummerTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn Sendung3positionid;
		public readonly DatabaseLibrary.Dal.TableColumn Azeichnungsnummer;
		public readonly DatabaseLibrary.Dal.TableColumn Achargennummer;
		public readonly DatabaseLibrary.Dal.TableColumn Aseriennummer;
		public readonly DatabaseLibrary.Dal.TableColumn Fpmenge;
		public readonly DatabaseLibrary.Dal.TableColumn Aversionsnummer;

		public Sendung3position2nummerTable(string alias)
			: base("sendung3position2nummer", alias)
		{
			// The string sendung3positionid is the same as the key column string of
			// Sendung3positionTable, but no key is declared on it in this class.
			this.Sendung3positionid = new DatabaseLibrary.Dal.TableColumn(this, "sendung3positionid");
			this.Azeichnungsnummer  = new DatabaseLibrary.Dal.TableColumn(this, "azeichnungsnummer");
			this.Achargennummer     = new DatabaseLibrary.Dal.TableColumn(this, "achargennummer");
			this.Aseriennummer      = new DatabaseLibrary.Dal.TableColumn(this, "aseriennummer");
			this.Fpmenge            = new DatabaseLibrary.Dal.TableColumn(this, "fpmenge");
			this.Aversionsnummer    = new DatabaseLibrary.Dal.TableColumn(this, "aversionsnummer");
		}
	}
}
