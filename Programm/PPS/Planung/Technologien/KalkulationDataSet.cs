/*
 * Holds the data for the costing printout: one row per quantity tier in KalkulationsStaffel, the
 * costed positions in KalkPositionen and the positions left out of costing in NichtKalkPositionen.
 * Each table is a DataTable subclass that defines its columns in its constructor and creates its
 * own typed row class. Callers get a row from NewXRow, set its typed properties and attach it with
 * AddXRow. No DataRelation or key is declared between the tables, so any link, such as
 * KalkStaffelID to ID, exists only in the values written.
 */
using System;
using System.Data;

namespace PPS.Planung.Technologien
{
	/// <summary>
	/// Daten des Kalkulationsdrucks (je Mengenstaffel die Kosten, die kalkulierten und die nicht kalkulierten Positionen) für das Formular PPSKalkulationDraf.
	/// </summary>
	public class KalkulationDataSet : DataSet
	{
		/// <summary>
		/// The tables are created and added once here, in this order, which is also their order in
		/// Tables; the getter-only properties are assigned inside the Add calls and keep those
		/// instances afterwards.
		/// </summary>
		public KalkulationDataSet()
		{
			DataSetName = "KalkulationDataSet";
			Tables.Add(NichtKalkPositionen = new NichtKalkPositionenDataTable());
			Tables.Add(KalkulationsStaffel = new KalkulationsStaffelDataTable());
			Tables.Add(KalkPositionen = new KalkPositionenDataTable());
		}

		public NichtKalkPositionenDataTable NichtKalkPositionen { get; }
		public KalkulationsStaffelDataTable KalkulationsStaffel { get; }
		public KalkPositionenDataTable KalkPositionen { get; }

		/// <summary>
		/// Positions that were not costed, each with only a work step number and a name, both as
		/// text.
		/// </summary>
		public class NichtKalkPositionenDataTable : DataTable
		{
			public NichtKalkPositionenDataTable() : base("NichtKalkPositionen")
			{
				Columns.Add("ArbeitsgangNummer", typeof(string));
				Columns.Add("Bezeichnung", typeof(string));
			}

			/// <summary>
			/// DataTable.NewRow builds the row through NewRowFromBuilder below, so this cast always
			/// gets a NichtKalkPositionenRow; the row stays detached until
			/// AddNichtKalkPositionenRow is called.
			/// </summary>
			public NichtKalkPositionenRow NewNichtKalkPositionenRow() => (NichtKalkPositionenRow)NewRow();

			/// <summary>
			/// Rows.Add throws if the row already belongs to a table, this one included, so a row
			/// from NewNichtKalkPositionenRow can be added only once.
			/// </summary>
			public void AddNichtKalkPositionenRow(NichtKalkPositionenRow Row) => Rows.Add(Row);

			/// <summary>
			/// DataTable uses this type when it creates arrays of rows, which keeps them typed as
			/// NichtKalkPositionenRow.
			/// </summary>
			protected override Type GetRowType() => typeof(NichtKalkPositionenRow);

			/// <summary>
			/// DataTable calls this whenever it needs a new row, which makes every row of this
			/// table a NichtKalkPositionenRow.
			/// </summary>
			protected override DataRow NewRowFromBuilder(DataRowBuilder Builder) => new NichtKalkPositionenRow(Builder);
		}

		public class NichtKalkPositionenRow : DataRow
		{
			/// <summary>
			/// Internal, so outside the assembly a row can only come from the table's
			/// NewNichtKalkPositionenRow.
			/// </summary>
			internal NichtKalkPositionenRow(DataRowBuilder Builder) : base(Builder)
			{
			}

			/// <summary>
			/// Columns have no default, so a new row holds DBNull until set; reading such a column
			/// casts DBNull to string and throws InvalidCastException. The string key must match
			/// the column name in the table constructor exactly.
			/// </summary>
			public string ArbeitsgangNummer { get => (string)this["ArbeitsgangNummer"]; set => this["ArbeitsgangNummer"] = value; }
			public string Bezeichnung { get => (string)this["Bezeichnung"]; set => this["Bezeichnung"] = value; }
		}

		/// <summary>
		/// One row per quantity tier: total costs and the costs for FL, Masch, Lohn and Material,
		/// each with and without surcharge, the surcharge rates, technology header data, and flags
		/// for which cost kinds were calculated.
		/// </summary>
		public class KalkulationsStaffelDataTable : DataTable
		{
			public KalkulationsStaffelDataTable() : base("KalkulationsStaffel")
			{
				// ID is the value that KalkPositionen rows carry in KalkStaffelID; nothing in this
				// table enforces that it is unique.
				Columns.Add("ID", typeof(int));
				Columns.Add("MengeWert", typeof(decimal));
				Columns.Add("MengeEinheit", typeof(string));
				Columns.Add("KostenGesamtOhneZuschlag", typeof(decimal));
				Columns.Add("KostenGesamtMitZuschlag", typeof(decimal));
				// GesamtDurchlaufzeit and AusschussGenauigkeit are text columns, not numeric ones,
				// so the printout shows whatever string was written.
				Columns.Add("GesamtDurchlaufzeit", typeof(string));
				Columns.Add("Kurztext", typeof(string));
				Columns.Add("AusschussGenauigkeit", typeof(string));
				Columns.Add("Strategie", typeof(string));
				Columns.Add("KostenFLOhneZuschlag", typeof(decimal));
				Columns.Add("KostenFLMitZuschlag", typeof(decimal));
				Columns.Add("KostenMaschOhneZuschlag", typeof(decimal));
				Columns.Add("KostenMaschMitZuschlag", typeof(decimal));
				Columns.Add("KostenLohnOhneZuschlag", typeof(decimal));
				Columns.Add("KostenLohnMitZuschlag", typeof(decimal));
				Columns.Add("KostenMaterialOhneZuschlag", typeof(decimal));
				Columns.Add("KostenMaterialMitZuschlag", typeof(decimal));
				Columns.Add("ZuschlagFL", typeof(decimal));
				Columns.Add("ZuschlagMasch", typeof(decimal));
				Columns.Add("ZuschlagLohn", typeof(decimal));
				Columns.Add("ZuschlagMaterial", typeof(decimal));
				Columns.Add("TechBezeichnung", typeof(string));
				Columns.Add("TechNummer", typeof(string));
				Columns.Add("ZeichnNummer", typeof(string));
				// KalkuliertAm is a DateTime column; like every value-type column here, it reads
				// as DBNull until set, and its getter then throws.
				Columns.Add("KalkuliertAm", typeof(DateTime));
				Columns.Add("KalkuliertDurch", typeof(string));
				// The four flags are booleans and NichtKalkuliert is an int; a getter on any of
				// them that was never set throws, just as the text getters do.
				Columns.Add("MaterialKostenberechnung", typeof(bool));
				Columns.Add("LohnKostenberechnung", typeof(bool));
				Columns.Add("MaschinenKostenberechnung", typeof(bool));
				Columns.Add("FremdleistungsKostenBerechnung", typeof(bool));
				Columns.Add("Kommentar", typeof(string));
				Columns.Add("NichtKalkuliert", typeof(int));
			}

			/// <summary>
			/// Same pattern as NichtKalkPositionenDataTable: NewRow goes through NewRowFromBuilder,
			/// so the cast holds, and the row stays detached until AddKalkulationsStaffelRow.
			/// </summary>
			public KalkulationsStaffelRow NewKalkulationsStaffelRow() => (KalkulationsStaffelRow)NewRow();

			public void AddKalkulationsStaffelRow(KalkulationsStaffelRow Row) => Rows.Add(Row);

			protected override Type GetRowType() => typeof(KalkulationsStaffelRow);

			protected override DataRow NewRowFromBuilder(DataRowBuilder Builder) => new KalkulationsStaffelRow(Builder);
		}

		public class KalkulationsStaffelRow : DataRow
		{
			internal KalkulationsStaffelRow(DataRowBuilder Builder) : base(Builder)
			{
			}

			/// <summary>
			/// Each property casts the stored object straight to its type, so the value must be of
			/// the column type and not DBNull, or the cast throws.
			/// </summary>
			public int ID { get => (int)this["ID"]; set => this["ID"] = value; }
			public decimal MengeWert { get => (decimal)this["MengeWert"]; set => this["MengeWert"] = value; }
			public string MengeEinheit { get => (string)this["MengeEinheit"]; set => this["MengeEinheit"] = value; }
			public decimal KostenGesamtOhneZuschlag { get => (decimal)this["KostenGesamtOhneZuschlag"]; set => this["KostenGesamtOhneZuschlag"] = value; }
			public decimal KostenGesamtMitZuschlag { get => (decimal)this["KostenGesamtMitZuschlag"]; set => this["KostenGesamtMitZuschlag"] = value; }
			public string GesamtDurchlaufzeit { get => (string)this["GesamtDurchlaufzeit"]; set => this["GesamtDurchlaufzeit"] = value; }
			public string Kurztext { get => (string)this["Kurztext"]; set => this["Kurztext"] = value; }
			public string AusschussGenauigkeit { get => (string)this["AusschussGenauigkeit"]; set => this["AusschussGenauigkeit"] = value; }
			public string Strategie { get => (string)this["Strategie"]; set => this["Strategie"] = value; }
			public decimal KostenFLOhneZuschlag { get => (decimal)this["KostenFLOhneZuschlag"]; set => this["KostenFLOhneZuschlag"] = value; }
			public decimal KostenFLMitZuschlag { get => (decimal)this["KostenFLMitZuschlag"]; set => this["KostenFLMitZuschlag"] = value; }
			public decimal KostenMaschOhneZuschlag { get => (decimal)this["KostenMaschOhneZuschlag"]; set => this["KostenMaschOhneZuschlag"] = value; }
			public decimal KostenMaschMitZuschlag { get => (decimal)this["KostenMaschMitZuschlag"]; set => this["KostenMaschMitZuschlag"] = value; }
			public decimal KostenLohnOhneZuschlag { get => (decimal)this["KostenLohnOhneZuschlag"]; set => this["KostenLohnOhneZuschlag"] = value; }
			public decimal KostenLohnMitZuschlag { get => (decimal)this["KostenLohnMitZuschlag"]; set => this["KostenLohnMitZuschlag"] = value; }
			public decimal KostenMaterialOhneZuschlag { get => (decimal)this["KostenMaterialOhneZuschlag"]; set => this["KostenMaterialOhneZuschlag"] = value; }
			public decimal KostenMaterialMitZuschlag { get => (decimal)this["KostenMaterialMitZuschlag"]; set => this["KostenMaterialMitZuschlag"] = value; }
			public decimal ZuschlagFL { get => (decimal)this["ZuschlagFL"]; set => this["ZuschlagFL"] = value; }
			public decimal ZuschlagMasch { get => (decimal)this["ZuschlagMasch"]; set => this["ZuschlagMasch"] = value; }
			public decimal ZuschlagLohn { get => (decimal)this["ZuschlagLohn"]; set => this["ZuschlagLohn"] = value; }
			public decimal ZuschlagMaterial { get => (decimal)this["ZuschlagMaterial"]; set => this["ZuschlagMaterial"] = value; }
			public string TechBezeichnung { get => (string)this["TechBezeichnung"]; set => this["TechBezeichnung"] = value; }
			public string TechNummer { get => (string)this["TechNummer"]; set => this["TechNummer"] = value; }
			public string ZeichnNummer { get => (string)this["ZeichnNummer"]; set => this["ZeichnNummer"] = value; }
			public DateTime KalkuliertAm { get => (DateTime)this["KalkuliertAm"]; set => this["KalkuliertAm"] = value; }
			public string KalkuliertDurch { get => (string)this["KalkuliertDurch"]; set => this["KalkuliertDurch"] = value; }
			public bool MaterialKostenberechnung { get => (bool)this["MaterialKostenberechnung"]; set => this["MaterialKostenberechnung"] = value; }
			public bool LohnKostenberechnung { get => (bool)this["LohnKostenberechnung"]; set => this["LohnKostenberechnung"] = value; }
			public bool MaschinenKostenberechnung { get => (bool)this["MaschinenKostenberechnung"]; set => this["MaschinenKostenberechnung"] = value; }
			public bool FremdleistungsKostenBerechnung { get => (bool)this["FremdleistungsKostenBerechnung"]; set => this["FremdleistungsKostenBerechnung"] = value; }
			public string Kommentar { get => (string)this["Kommentar"]; set => this["Kommentar"] = value; }
			public int NichtKalkuliert { get => (int)this["NichtKalkuliert"]; set => this["NichtKalkuliert"] = value; }
		}

		/// <summary>
		/// Holds the costed positions of all tiers in one table; KalkStaffelID tells which tier row
		/// each position belongs to.
		/// </summary>
		public class KalkPositionenDataTable : DataTable
		{
			public KalkPositionenDataTable() : base("KalkPositionen")
			{
				Columns.Add("KalkStaffelID", typeof(int));
				Columns.Add("Nummer", typeof(string));
				Columns.Add("Bezeichnung", typeof(string));
				Columns.Add("Typ", typeof(string));
				Columns.Add("Beschreibung", typeof(string));
				Columns.Add("Durchlaufzeit", typeof(string));
				// Summenkosten and Einzelkosten are the only numeric columns; Position,
				// AusschussQuote and AusschussFix are text.
				Columns.Add("Summenkosten", typeof(decimal));
				Columns.Add("Einzelkosten", typeof(decimal));
				Columns.Add("Position", typeof(string));
				Columns.Add("AusschussQuote", typeof(string));
				Columns.Add("AusschussFix", typeof(string));
				Columns.Add("ZeichnungsNummer", typeof(string));
			}

			public KalkPositionenRow NewKalkPositionenRow() => (KalkPositionenRow)NewRow();

			public void AddKalkPositionenRow(KalkPositionenRow Row) => Rows.Add(Row);

			protected override Type GetRowType() => typeof(KalkPositionenRow);

			protected override DataRow NewRowFromBuilder(DataRowBuilder Builder) => new KalkPositionenRow(Builder);
		}

		public class KalkPositionenRow : DataRow
		{
			internal KalkPositionenRow(DataRowBuilder Builder) : base(Builder)
			{
			}

			public int KalkStaffelID { get => (int)this["KalkStaffelID"]; set => this["KalkStaffelID"] = value; }
			public string Nummer { get => (string)this["Nummer"]; set => this["Nummer"] = value; }
			public string Bezeichnung { get => (string)this["Bezeichnung"]; set => this["Bezeichnung"] = value; }
			public string Typ { get => (string)this["Typ"]; set => this["Typ"] = value; }
			public string Beschreibung { get => (string)this["Beschreibung"]; set => this["Beschreibung"] = value; }
			public string Durchlaufzeit { get => (string)this["Durchlaufzeit"]; set => this["Durchlaufzeit"] = value; }
			public decimal Summenkosten { get => (decimal)this["Summenkosten"]; set => this["Summenkosten"] = value; }
			public decimal Einzelkosten { get => (decimal)this["Einzelkosten"]; set => this["Einzelkosten"] = value; }
			public string Position { get => (string)this["Position"]; set => this["Position"] = value; }
			public string AusschussQuote { get => (string)this["AusschussQuote"]; set => this["AusschussQuote"] = value; }
			public string AusschussFix { get => (string)this["AusschussFix"]; set => this["AusschussFix"] = value; }
			public string ZeichnungsNummer { get => (string)this["ZeichnungsNummer"]; set => this["ZeichnungsNummer"] = value; }
		}
	}
}
