/*
 * Maps the plandaten table: the constructor creates five column objects on this instance and makes
 * LfdNr the key.
 */
namespace Fenvito.Dal.Schema
{
	public sealed class PlandatenTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn LfdNr; // mysql bigint(10), PK
		public readonly DatabaseLibrary.Dal.TableColumn PlanNummer; // mysql char(14)
		public readonly DatabaseLibrary.Dal.TableColumn aBezeichnung; // mysql char(40)
		public readonly DatabaseLibrary.Dal.TableColumn fpWerteSoll; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpWerteHaben; // mysql decimal(20,6)

		public PlandatenTable(string alias)
			: base("plandaten", alias)
		{
			LfdNr = new DatabaseLibrary.Dal.TableColumn(this, "LfdNr");
			// Unlike most tables in this namespace, no AutoIncrement flag follows the key, so this
			// class does not mark LfdNr as generated.
			PrimaryKey = LfdNr;
			PlanNummer = new DatabaseLibrary.Dal.TableColumn(this, "PlanNummer");
			aBezeichnung = new DatabaseLibrary.Dal.TableColumn(this, "aBezeichnung");
			fpWerteSoll = new DatabaseLibrary.Dal.TableColumn(this, "fpWerteSoll");
			fpWerteHaben = new DatabaseLibrary.Dal.TableColumn(this, "fpWerteHaben");
		}
	}	
}
