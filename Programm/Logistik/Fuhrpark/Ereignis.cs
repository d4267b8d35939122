/*
 * Maps one vehicle event (date, cost, tax, vehicle ID, processor names, document number, title and
 * free text) to the Fahrzeugereignisse table through the record base class. GetSaveParameter turns
 * the fields into column/value pairs for writing, and LoadFieldsRaw fills the same fields back
 * from a reader row. Both overrides use the same nine columns, so a new column has to be added to
 * both.
 */
using Fenvito.Dal.Schema;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;

namespace Logistik.Fuhrpark
{
	public class Ereignis : Datensatz
	{
		/// <summary>
		/// Column objects of this table supply the names that both GetSaveParameter and
		/// LoadFieldsRaw use.
		/// </summary>
		private FahrzeugereignisseTable table = Tables.Fahrzeugereignisse;

		private ZephirDate					datum;					//DatetimeDatum
		private decimal						kosten;					//FPKosten
		private decimal						ust;					//FPUST

		private int							fahrzeugid;				//FahrzeugID

		/// <summary>
		/// The text fields start as empty strings, so a new event that is saved without setting
		/// them writes empty text.
		/// </summary>
		private string						bearbeiterName	="";	//ABearbeiterName
		private string						bearbeiteVorname="";	//ABearbeiterVorname
		private string						belegnr			="";	//ABelegNr
		private string						bezeichnung		="";	//ABezeichnung
		private string						textfeld		="";	//ATextfeld

		/// <summary>
		/// Pairs the table with a translated display name for the base class.
		/// </summary>
		public override TableDefinition TableDefinition { get; } = new TableDefinition(Tables.Fahrzeugereignisse, Sprachtools.Translate("Ereignis"));

		/// <summary>
		/// Creates a new, unsaved event under the given parent record.
		/// </summary>
		public Ereignis(IDatensatz Parent) : base(Parent)
		{
		}

		/// <summary>
		/// Creates an event for an existing row ID, passing the ID, the flag true and the parent to
		/// the base constructor.
		/// </summary>
		public Ereignis(IDatensatz Parent, int ID) : base(ID, true, Parent)
		{
		}

		#region Eigenschaften

		public ZephirDate Datum { get => datum; set => datum = value; }
		public decimal Kosten { get => kosten; set => kosten = value; }
		public decimal UST { get => ust; set => ust = value; }
		public int Fahrzeugid { get => fahrzeugid; set => fahrzeugid = value; }
		public string BearbeiterName { get => bearbeiterName; set => bearbeiterName = value; }
		public string BearbeiterVorname { get => bearbeiteVorname; set => bearbeiteVorname = value; }
		public string BelegNr { get => belegnr; set => belegnr = value; }
		public string Bezeichnung { get => bezeichnung; set => bezeichnung = value; }
		public string Textfeld { get => textfeld; set => textfeld = value; }
		#endregion

		/// <summary>
		/// Pairs each column with its field; the two cost columns carry decimal values.
		/// </summary>
		protected override Parameter[] GetSaveParameter()
		{
			return new Parameter[] { new Parameter(table.FahrzeugID, fahrzeugid),
							       new Parameter(table.DatetimeDatum, datum),
							       new Parameter(table.aBezeichnung, bezeichnung),
							       new Parameter(table.aBearbeiterName, bearbeiterName),
							       new Parameter(table.aBearbeiterVorname, bearbeiteVorname),
							       new Parameter(table.fpKosten, kosten),
							       new Parameter(table.fpUST, ust),
							       new Parameter(table.aBelegNr, belegnr),
							       new Parameter(table.aTextfeld, textfeld)
							   };
		}

		/// <summary>
		/// Reads every column that GetSaveParameter writes, looking each one up by name, so the
		/// order of these statements does not matter.
		/// </summary>
		protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
			fahrzeugid		= RD.GetInt32(table.FahrzeugID.ColumnName);
			datum			= RD.GetZephirDate(table.DatetimeDatum.ColumnName);
			kosten			= RD.GetDecimal(table.fpKosten.ColumnName);
			bezeichnung		= RD.GetString(table.aBezeichnung.ColumnName);
			bearbeiterName	= RD.GetString(table.aBearbeiterName.ColumnName);
			bearbeiteVorname= RD.GetString(table.aBearbeiterVorname.ColumnName);
			ust				= RD.GetDecimal(table.fpUST.ColumnName);
			belegnr			= RD.GetString(table.aBelegNr.ColumnName);
			textfeld		= RD.GetString(table.aTextfeld.ColumnName);
        }
	}
}
