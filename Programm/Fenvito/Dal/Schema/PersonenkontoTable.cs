/*
 * Maps the personenkonto table for the data layer: the constructor creates one TableColumn for
 * each of the 22 fields, passes each this instance and its exact column string, and marks
 * PersonenKontoID as the auto-increment key. The fields are readonly, so once built an instance
 * exposes a fixed column set; the table name is fixed, while each caller picks the alias. Apart
 * from the key and VersionHash, the columns are Soll/Haben amount pairs per period, three Vortrag
 * columns and the single fpSaldo2Vorjahr.
 */
namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Sealed, so the column set cannot grow through a subclass; adding a column means a field here
	/// plus a matching TableColumn line in the constructor, or the readonly field stays null.
	/// </summary>
	public sealed class PersonenkontoTable : DatabaseLibrary.Dal.Table
	{
		public readonly DatabaseLibrary.Dal.TableColumn PersonenKontoID; // mysql int(10) unsigned, PK
		/// <summary>
		/// decimal(20,6) leaves 14 digits before the point, so the largest amount these columns
		/// hold is 99999999999999.999999; input with more than six decimals is stored to six.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzSollAktPeriode; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzHabenAktPeriode; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzSollVorjahr; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzHabenVorjahr; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzSollJahr; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzHabenJahr; // mysql decimal(20,6)
		/// <summary>
		/// This pair is declared Haben first, the reverse of the other pairs, and the constructor
		/// creates the two columns in that same order.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzHaben2Vorjahr; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzSoll2Vorjahr; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpVortrag; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpVortragVorjahr; // mysql decimal(20,6)
		/// <summary>
		/// The field and its string both spell VorJahr with a capital J, unlike fpVortragVorjahr;
		/// the string passed to TableColumn is written exactly as it stands and is not derived from
		/// the field name.
		/// </summary>
		public readonly DatabaseLibrary.Dal.TableColumn fpVortrag2VorJahr; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzSollVorperiode; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzHabenVorperiode; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpSaldo2Vorjahr; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzSollFolgeperiode; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzHabenFolgeperiode; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzSollLMVorjahr; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzHabenLMVorjahr; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzSollGesamt; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn fpUmsatzHabenGesamt; // mysql decimal(20,6)
		public readonly DatabaseLibrary.Dal.TableColumn VersionHash; // mysql bigint(20)

		public PersonenkontoTable(string alias)
			: base("personenkonto", alias)
		{
			PersonenKontoID = new DatabaseLibrary.Dal.TableColumn(this, "PersonenKontoID");
			// Set only after PersonenKontoID is created: readonly reference fields start as null,
			// so assigning PrimaryKey first would store null.
			PrimaryKey = PersonenKontoID;
			AutoIncrement = true;
			fpUmsatzSollAktPeriode = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzSollAktPeriode");
			fpUmsatzHabenAktPeriode = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzHabenAktPeriode");
			fpUmsatzSollVorjahr = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzSollVorjahr");
			fpUmsatzHabenVorjahr = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzHabenVorjahr");
			fpUmsatzSollJahr = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzSollJahr");
			fpUmsatzHabenJahr = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzHabenJahr");
			fpUmsatzHaben2Vorjahr = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzHaben2Vorjahr");
			fpUmsatzSoll2Vorjahr = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzSoll2Vorjahr");
			fpVortrag = new DatabaseLibrary.Dal.TableColumn(this, "fpVortrag");
			fpVortragVorjahr = new DatabaseLibrary.Dal.TableColumn(this, "fpVortragVorjahr");
			fpVortrag2VorJahr = new DatabaseLibrary.Dal.TableColumn(this, "fpVortrag2VorJahr");
			fpUmsatzSollVorperiode = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzSollVorperiode");
			fpUmsatzHabenVorperiode = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzHabenVorperiode");
			fpSaldo2Vorjahr = new DatabaseLibrary.Dal.TableColumn(this, "fpSaldo2Vorjahr");
			fpUmsatzSollFolgeperiode = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzSollFolgeperiode");
			fpUmsatzHabenFolgeperiode = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzHabenFolgeperiode");
			fpUmsatzSollLMVorjahr = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzSollLMVorjahr");
			fpUmsatzHabenLMVorjahr = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzHabenLMVorjahr");
			fpUmsatzSollGesamt = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzSollGesamt");
			fpUmsatzHabenGesamt = new DatabaseLibrary.Dal.TableColumn(this, "fpUmsatzHabenGesamt");
			VersionHash = new DatabaseLibrary.Dal.TableColumn(this, "VersionHash");
		}
	}	
}
