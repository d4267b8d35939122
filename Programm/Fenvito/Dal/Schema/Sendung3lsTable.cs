/*
 * Maps the sendung3ls table for the DatabaseLibrary data layer: the auto-increment key
 * sendung3lsid, a sendung3id column and twelve further columns. They are built in declaration
 * order, and each is bound to this Table instance and its alias.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class Sendung3lsTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn Sendung3lsid;
		public readonly DatabaseLibrary.Dal.TableColumn Sendung3id;
		public readonly DatabaseLibrary.Dal.TableColumn Alsnummer;
		public readonly DatabaseLibrary.Dal.TableColumn Avdacode;
		public readonly DatabaseLibrary.Dal.TableColumn Alagerkunde;
		public readonly DatabaseLibrary.Dal.TableColumn Azeichenkunde;
		public readonly DatabaseLibrary.Dal.TableColumn aLandname;
		public readonly DatabaseLibrary.Dal.TableColumn aPostfach;
		public readonly DatabaseLibrary.Dal.TableColumn aStrasse;
		public readonly DatabaseLibrary.Dal.TableColumn aPLZ;
		public readonly DatabaseLibrary.Dal.TableColumn aOrt;
		public readonly DatabaseLibrary.Dal.TableColumn Versandart;
		public readonly DatabaseLibrary.Dal.TableColumn Azusatz;
		public readonly DatabaseLibrary.Dal.TableColumn Egedruckt;

		public Sendung3lsTable(string alias)
			: base("sendung3ls", alias)
		{
			// The key column is created before PrimaryKey is assigned so the base class gets the
			// built column rather than the null the readonly field starts with.
			this.Sendung3lsid        = new DatabaseLibrary.Dal.TableColumn(this, "sendung3lsid");
			base.PrimaryKey          = this.Sendung3lsid;
			base.AutoIncrement       = true;
			// The string sendung3id is the same as the key column string of Sendung3Table, but
			// here it is an ordinary column and no relation between the two tables is declared.
			this.Sendung3id          = new DatabaseLibrary.Dal.TableColumn(this, "sendung3id");
			this.Alsnummer           = new DatabaseLibrary.Dal.TableColumn(this, "alsnummer");
			this.Avdacode            = new DatabaseLibrary.Dal.TableColumn(this, "avdacode");
			this.Alagerkunde         = new DatabaseLibrary.Dal.TableColumn(this, "alagerkunde");
			this.Azeichenkunde       = new DatabaseLibrary.Dal.TableColumn(this, "azeichenkunde");
			// The address columns from aLandname through aOrt keep mixed-case strings, while the
			// other strings in this constructor are all lower case.
			this.aLandname           = new DatabaseLibrary.Dal.TableColumn(this, "aLandname");
			this.aPostfach           = new DatabaseLibrary.Dal.TableColumn(this, "aPostfach");
			this.aStrasse            = new DatabaseLibrary.Dal.TableColumn(this, "aStrasse");
			this.aPLZ                = new DatabaseLibrary.Dal.TableColumn(this, "aPLZ");
			this.aOrt                = new DatabaseLibrary.Dal.TableColumn(this, "aOrt");
			this.Versandart          = new DatabaseLibrary.Dal.TableColumn(this, "versandart");
			this.Azusatz             = new DatabaseLibrary.Dal.TableColumn(this, "azusatz");
			this.Egedruckt           = new DatabaseLibrary.Dal.TableColumn(this, "egedruckt");
		}
	}
}
