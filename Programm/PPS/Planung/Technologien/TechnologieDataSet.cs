/*
 * Holds the data for the technology printout: header rows in Technologie and their positions in
 * TechnologiePosition. Both tables follow the same pattern: columns are defined in the table
 * constructor, typed rows are made by NewXRow and attached by AddXRow. No relation joins the two
 * tables, and positions carry no key back to the header.
 */
using System;
using System.Data;

namespace PPS.Planung.Technologien
{
	/// <summary>
	/// Daten des Technologiedrucks (Kopf der Technologie und ihre Positionen) für das Formular PPSTechDrafNeu.
	/// </summary>
	public class TechnologieDataSet : DataSet
	{
		/// <summary>
		/// The tables are created and added once, Technologie first; the getter-only properties
		/// keep those instances for the life of the set.
		/// </summary>
		public TechnologieDataSet()
		{
			DataSetName = "TechnologieDataSet";
			Tables.Add(Technologie = new TechnologieDataTable());
			Tables.Add(TechnologiePosition = new TechnologiePositionDataTable());
		}

		public TechnologieDataTable Technologie { get; }
		public TechnologiePositionDataTable TechnologiePosition { get; }

		/// <summary>
		/// Nothing limits this table to one row; the header data is whatever rows are added.
		/// </summary>
		public class TechnologieDataTable : DataTable
		{
			public TechnologieDataTable() : base("Technologie")
			{
				Columns.Add("DatumVon", typeof(DateTime));
				Columns.Add("Nummer", typeof(string));
				Columns.Add("Bezeichnung", typeof(string));
				Columns.Add("ZeichNummer", typeof(string));
				// GültigVon and GültigBis are DateTime columns with no default, so both must be
				// set before their getters are read, because DBNull makes the cast throw.
				Columns.Add("GültigVon", typeof(DateTime));
				Columns.Add("GültigBis", typeof(DateTime));
				Columns.Add("Bearbeiter", typeof(string));
				Columns.Add("Losgröße", typeof(string));
				Columns.Add("Version", typeof(int));
				Columns.Add("Kurztext", typeof(string));
				Columns.Add("Langtext", typeof(string));
			}

			/// <summary>
			/// The cast holds because NewRowFromBuilder below creates every row of this table as a
			/// TechnologieRow; the new row stays detached until AddTechnologieRow.
			/// </summary>
			public TechnologieRow NewTechnologieRow() => (TechnologieRow)NewRow();

			public void AddTechnologieRow(TechnologieRow Row) => Rows.Add(Row);

			protected override Type GetRowType() => typeof(TechnologieRow);

			protected override DataRow NewRowFromBuilder(DataRowBuilder Builder) => new TechnologieRow(Builder);
		}

		public class TechnologieRow : DataRow
		{
			internal TechnologieRow(DataRowBuilder Builder) : base(Builder)
			{
			}

			/// <summary>
			/// Each getter casts the stored value directly, so a column left unset (DBNull) throws
			/// InvalidCastException when read.
			/// </summary>
			public DateTime DatumVon { get => (DateTime)this["DatumVon"]; set => this["DatumVon"] = value; }
			public string Nummer { get => (string)this["Nummer"]; set => this["Nummer"] = value; }
			public string Bezeichnung { get => (string)this["Bezeichnung"]; set => this["Bezeichnung"] = value; }
			public string ZeichNummer { get => (string)this["ZeichNummer"]; set => this["ZeichNummer"] = value; }
			public DateTime GültigVon { get => (DateTime)this["GültigVon"]; set => this["GültigVon"] = value; }
			public DateTime GültigBis { get => (DateTime)this["GültigBis"]; set => this["GültigBis"] = value; }
			public string Bearbeiter { get => (string)this["Bearbeiter"]; set => this["Bearbeiter"] = value; }
			public string Losgröße { get => (string)this["Losgröße"]; set => this["Losgröße"] = value; }
			public int Version { get => (int)this["Version"]; set => this["Version"] = value; }
			public string Kurztext { get => (string)this["Kurztext"]; set => this["Kurztext"] = value; }
			public string Langtext { get => (string)this["Langtext"]; set => this["Langtext"] = value; }
		}

		public class TechnologiePositionDataTable : DataTable
		{
			public TechnologiePositionDataTable() : base("TechnologiePosition")
			{
				// PositionsNummer is stored as text; the table keeps rows in the order they were
				// added and does not sort them itself.
				Columns.Add("PositionsNummer", typeof(string));
				Columns.Add("Typ", typeof(string));
				Columns.Add("Nummer", typeof(string));
				Columns.Add("Bezeichnung", typeof(string));
				Columns.Add("Beschreibung", typeof(string));
				Columns.Add("Kurztext", typeof(string));
				Columns.Add("Langtext", typeof(string));
			}

			public TechnologiePositionRow NewTechnologiePositionRow() => (TechnologiePositionRow)NewRow();

			public void AddTechnologiePositionRow(TechnologiePositionRow Row) => Rows.Add(Row);

			protected override Type GetRowType() => typeof(TechnologiePositionRow);

			protected override DataRow NewRowFromBuilder(DataRowBuilder Builder) => new TechnologiePositionRow(Builder);
		}

		public class TechnologiePositionRow : DataRow
		{
			/// <summary>
			/// Internal constructor: outside the assembly a row can only come from
			/// NewTechnologiePositionRow.
			/// </summary>
			internal TechnologiePositionRow(DataRowBuilder Builder) : base(Builder)
			{
			}

			public string PositionsNummer { get => (string)this["PositionsNummer"]; set => this["PositionsNummer"] = value; }
			public string Typ { get => (string)this["Typ"]; set => this["Typ"] = value; }
			public string Nummer { get => (string)this["Nummer"]; set => this["Nummer"] = value; }
			public string Bezeichnung { get => (string)this["Bezeichnung"]; set => this["Bezeichnung"] = value; }
			public string Beschreibung { get => (string)this["Beschreibung"]; set => this["Beschreibung"] = value; }
			public string Kurztext { get => (string)this["Kurztext"]; set => this["Kurztext"] = value; }
			public string Langtext { get => (string)this["Langtext"]; set => this["Langtext"] = value; }
		}
	}
}
