/*
 * Describes three database tables as typed schema objects. Each sealed class passes its physical
 * table name and a caller-supplied alias to the Table base. It then creates one TableColumn per
 * column, bound to the table instance, and assigns the key column to PrimaryKey. The abuparameter
 * and abzuschreibung tables also set AutoIncrement, so their keys come from the database. The
 * column names are plain strings and must match the database spelling exactly.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	#region [Table Definition: abteilung]

	/// <summary>
	/// Der Tabellentyp für die Tabelle abteilung.
	/// </summary>
	public sealed class AbteilungTable : Table
	{
		public readonly TableColumn AbtID;
		public readonly TableColumn aAbtName;
		
		/// <summary>
		/// The alias is forwarded unchanged, so the same physical table can be instantiated under
		/// more than one alias.
		/// </summary>
		public AbteilungTable(string alias) : base("abteilung", alias)
		{
			AbtID = new TableColumn(this, "AbtID");
			// PrimaryKey is assigned only after AbtID exists, because it must reference the column
			// object. Unlike the other two tables, AutoIncrement is not set here.
			PrimaryKey = AbtID;
			aAbtName = new TableColumn(this, "aAbtName");
		}
	}
	#endregion
	#region [Table Definition: abuparameter]

	/// <summary>
	/// Der Tabellentyp für die Tabelle abuparameter.
	/// </summary>
	public sealed class AbuparameterTable : Table
	{
		public readonly TableColumn AbuParameterID;
		public readonly TableColumn fpAfaDegressiv;
		public readonly TableColumn bErinnerungswert;
		public readonly TableColumn fpBetragGwg;
		public readonly TableColumn fpKalkulatorischerZinssatz;
		public readonly TableColumn VersionHash;
		
		public AbuparameterTable(string alias) : base("abuparameter", alias)
		{
			AbuParameterID = new TableColumn(this, "AbuParameterID");
			PrimaryKey = AbuParameterID;
			// AutoIncrement is set together with PrimaryKey, so AbuParameterID values are expected
			// to be generated rather than supplied.
			AutoIncrement = true;
			fpAfaDegressiv = new TableColumn(this, "fpAfaDegressiv");
			bErinnerungswert = new TableColumn(this, "bErinnerungswert");
			fpBetragGwg = new TableColumn(this, "fpBetragGwg");
			fpKalkulatorischerZinssatz = new TableColumn(this, "fpKalkulatorischerZinssatz");
			VersionHash = new TableColumn(this, "VersionHash");
		}
	}
	#endregion
	#region [Table Definition: abzuschreibung]

	/// <summary>
	/// Der Tabellentyp für die Tabelle abzuschreibung.
	/// </summary>
	public sealed class AbzuschreibungTable : Table
	{
		public readonly TableColumn AbZuschreibungID;
		public readonly TableColumn AnlagegutID;
		public readonly TableColumn dateAbZuschreibung;
		public readonly TableColumn fpBetrag;
		public readonly TableColumn fpProzentsatz;
		public readonly TableColumn AbZuschrArtID;
		public readonly TableColumn aAbZuschrGrund;
		public readonly TableColumn VersionHash;
		
		public AbzuschreibungTable(string alias) : base("abzuschreibung", alias)
		{
			AbZuschreibungID = new TableColumn(this, "AbZuschreibungID");
			PrimaryKey = AbZuschreibungID;
			// As with abuparameter, the AbZuschreibungID key is marked auto-increment right after
			// it is chosen as primary key.
			AutoIncrement = true;
			// AnlagegutID and AbZuschrArtID are declared as plain columns; no relation to other
			// tables is modelled in this class.
			AnlagegutID = new TableColumn(this, "AnlagegutID");
			dateAbZuschreibung = new TableColumn(this, "dateAbZuschreibung");
			fpBetrag = new TableColumn(this, "fpBetrag");
			fpProzentsatz = new TableColumn(this, "fpProzentsatz");
			AbZuschrArtID = new TableColumn(this, "AbZuschrArtID");
			aAbZuschrGrund = new TableColumn(this, "aAbZuschrGrund");
			VersionHash = new TableColumn(this, "VersionHash");
		}
	}
	#endregion
}
