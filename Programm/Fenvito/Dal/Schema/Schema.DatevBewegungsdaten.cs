/*
 * Maps datevbewegungsdaten to 36 columns. DatevBewegungsdatenID is created first and becomes the
 * PrimaryKey with AutoIncrement, and all the others are plain columns. Every field name equals its
 * column string except Kost1 and Kost2. Numeric ID columns such as BelegID, BuchungID, KontoID,
 * GegenKontoID and PeriodeID are stored next to columns like Konto and Gegenkonto, and the class
 * neither fills nor compares them.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
	/// <summary>
	/// Maps "datevbewegungsdaten", one row per exported booking record.
	/// </summary>
	public sealed class DatevbewegungsdatenTable: Table
	{
		/// <summary>
		/// Field names do not always match the column strings, such as Kost1 mapping to "KOST1";
		/// SQL is built from the strings.
		/// </summary>
		public readonly TableColumn DatevBewegungsdatenID;
		public readonly TableColumn aUmsatzKennzeichen;
		public readonly TableColumn fpUmsatz;
		public readonly TableColumn Buchungsschluessel;
		public readonly TableColumn Gegenkonto;
		public readonly TableColumn aBelegfeld1;
		public readonly TableColumn aBelegfeld2;
		public readonly TableColumn dateDatum;
		public readonly TableColumn Konto;
		public readonly TableColumn Kost1;
		public readonly TableColumn Kost2;
		public readonly TableColumn fpKOSTMenge;
		public readonly TableColumn fpSkonto;
		public readonly TableColumn aBuchungstext;
		public readonly TableColumn aUStIdentifikationsNr;
		public readonly TableColumn fpEUSteuersatz;
		public readonly TableColumn aWaehrungsKZUmsatz;
		public readonly TableColumn fpBasiswaehrungsbetrag;
		public readonly TableColumn aWaehrungsKZBasiswaehrung;
		public readonly TableColumn fpWaehrungskurs;
		public readonly TableColumn eDatenTyp;
		public readonly TableColumn bAusgelagert;
		public readonly TableColumn VersionHash;
		public readonly TableColumn SollHabenKennzeichen;
		public readonly TableColumn BelegID;
		public readonly TableColumn BuchungID;
		public readonly TableColumn BuchungVorgangID;
		public readonly TableColumn eStapelKennzeichen;
		public readonly TableColumn eSplitbuchung;
		public readonly TableColumn GegenKontoID;
		public readonly TableColumn KontoID;
		public readonly TableColumn PeriodeID;
		public readonly TableColumn bFestschreibekennzeichen;
		public readonly TableColumn dateLeistungsDatum;
		public readonly TableColumn dateSteuerPeriodeDatum;
		public readonly TableColumn dateExport;

		public DatevbewegungsdatenTable(string alias)
			: base("datevbewegungsdaten", alias)
		{
			// Three statements share this line in a fixed order: the column is built before
			// PrimaryKey takes it, and AutoIncrement is set last.
			DatevBewegungsdatenID = new TableColumn (this, "DatevBewegungsdatenID");PrimaryKey = DatevBewegungsdatenID;AutoIncrement = true; 
			aUmsatzKennzeichen = new TableColumn (this, "aUmsatzKennzeichen"); 
			fpUmsatz = new TableColumn (this, "fpUmsatz"); 
			Buchungsschluessel = new TableColumn (this, "Buchungsschluessel"); 
			// Gegenkonto and GegenKontoID are different columns, told apart only by case and
			// suffix, so keep both strings exact when editing them.
			Gegenkonto = new TableColumn (this, "Gegenkonto"); 
			aBelegfeld1 = new TableColumn (this, "aBelegfeld1"); 
			aBelegfeld2 = new TableColumn (this, "aBelegfeld2"); 
			dateDatum = new TableColumn (this, "dateDatum"); 
			// Konto and KontoID are likewise two different columns.
			Konto = new TableColumn (this, "Konto"); 
			Kost1 = new TableColumn (this, "KOST1"); 
			// Field Kost2 maps to the upper-case string "KOST2", so a search of SQL text for the
			// field name's spelling finds nothing.
			Kost2 = new TableColumn (this, "KOST2"); 
			fpKOSTMenge = new TableColumn (this, "fpKOSTMenge"); 
			fpSkonto = new TableColumn (this, "fpSkonto"); 
			aBuchungstext = new TableColumn (this, "aBuchungstext"); 
			aUStIdentifikationsNr = new TableColumn (this, "aUStIdentifikationsNr"); 
			fpEUSteuersatz = new TableColumn (this, "fpEUSteuersatz"); 
			aWaehrungsKZUmsatz = new TableColumn (this, "aWaehrungsKZUmsatz"); 
			fpBasiswaehrungsbetrag = new TableColumn (this, "fpBasiswaehrungsbetrag"); 
			aWaehrungsKZBasiswaehrung = new TableColumn (this, "aWaehrungsKZBasiswaehrung"); 
			fpWaehrungskurs = new TableColumn (this, "fpWaehrungskurs"); 
			eDatenTyp = new TableColumn (this, "eDatenTyp"); 
			// bAusgelagert and dateExport are separate columns and nothing here keeps them in
			// agreement.
			bAusgelagert = new TableColumn (this, "bAusgelagert"); 
			VersionHash = new TableColumn (this, "VersionHash"); 
			SollHabenKennzeichen = new TableColumn (this, "SollHabenKennzeichen"); 
			// BelegID has the same column name as EinkaufbelegTable's key; this class does not
			// link the two.
			BelegID = new TableColumn (this, "BelegID"); 
			// BuchungID and BuchungVorgangID are both stored, so a record can point at an entry
			// and at a single line of it.
			BuchungID = new TableColumn (this, "BuchungID"); 
			BuchungVorgangID = new TableColumn (this, "BuchungVorgangID"); 
			eStapelKennzeichen = new TableColumn (this, "eStapelKennzeichen"); 
			eSplitbuchung = new TableColumn (this, "eSplitbuchung"); 
			GegenKontoID = new TableColumn (this, "GegenKontoID"); 
			KontoID = new TableColumn (this, "KontoID"); 
			PeriodeID = new TableColumn (this, "PeriodeID"); 
			bFestschreibekennzeichen = new TableColumn (this, "bFestschreibekennzeichen"); 
			dateLeistungsDatum = new TableColumn (this, "dateLeistungsDatum"); 
			dateSteuerPeriodeDatum = new TableColumn (this, "dateSteuerPeriodeDatum"); 
			// Last column. Adding one means a new field above and an assignment here; otherwise
			// the readonly field stays null.
			dateExport = new TableColumn (this, "dateExport"); 
		}
	}
}
