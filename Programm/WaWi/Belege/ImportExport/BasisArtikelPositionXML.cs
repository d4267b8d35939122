/*
 * Copies one article position between a BasisArtikelPosition and a row of a DataSet table, in both
 * directions. The static AddBestellungArtikelPosition finds or creates the table and appends one
 * row per call. While writing, it turns references into IDs (0 when absent), booleans into 1 or 0,
 * enumerations into integer IDs and dates into strings. The constructor reads one such row back
 * into public fields and undoes those encodings, so writer and reader must agree on every column
 * name and cell type. Most cells are cast directly, so a missing column or a DBNull cell makes
 * construction throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Daten.Mgmt.Projekt;
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using DatabaseLibrary.Misc;
using FiBuModul.FiBuEinrichtung;
using Tools.Basis;
using WaWi.Artikel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WaWi.Belege.ImportExport
{
	/// <summary>
	/// Holds the values of one position as plain public fields after they are read back from a
	/// table row, with BelegPosition kept read-only.
	/// </summary>
	public class BasisArtikelPositionXML : IPositionXML
	{
		#region static fields
		/// <summary>
		/// Table and column names are upper-cased schema names, and the writer and the constructor
		/// both use these same fields to find the table and its columns.
		/// </summary>
		public static readonly string TableName = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.TableName.ToUpper();
		public static readonly string ColName_BestellungArtikelPositionenID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.BestellungArtikelPositionenID.ColumnName.ToUpper();
		public static readonly string ColName_BestellungID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.BestellungID.ColumnName.ToUpper();
		public static readonly string ColName_LieferanschriftID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.LieferanschriftID.ColumnName.ToUpper();
		/// <summary>
		/// Unlike most names here, this one is a literal and not a schema column; the cell holds
		/// the tax rate of the position's Steuerschlüssel, not a key ID.
		/// </summary>
		public static readonly string ColName_StSchl = "_STSCHL";
		public static readonly string ColName_KostenkontoID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.KostenkontoID.ColumnName.ToUpper();
		public static readonly string ColName_KostenstelleID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.KostenstelleID.ColumnName.ToUpper();
		public static readonly string ColName_KostentraegerID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.KostentraegerID.ColumnName.ToUpper();
		public static readonly string ColName_LagerplatzID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.LagerplatzID.ColumnName.ToUpper();
		public static readonly string ColName_ArtikelID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.ArtikelID.ColumnName.ToUpper();
		public static readonly string ColName_StuecklisteID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.StuecklisteID.ColumnName.ToUpper();
		public static readonly string ColName_LieferantenArtikelstammID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.LieferantenArtikelstammID.ColumnName.ToUpper();
		public static readonly string ColName_aArtikelNummer = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aArtikelNummer.ColumnName.ToUpper();
		public static readonly string ColName_aArtikelNummer2 = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aArtikelNummer2.ColumnName.ToUpper();
		public static readonly string ColName_aBez1 = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aBez1.ColumnName.ToUpper();
		public static readonly string ColName_aBez2 = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aBez2.ColumnName.ToUpper();
		public static readonly string ColName_aNotizen = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aNotizen.ColumnName.ToUpper();
		public static readonly string ColName_aZeichnungsnummer = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aZeichnungsnummer.ColumnName.ToUpper();
		public static readonly string ColName_aVersion = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aVersion.ColumnName.ToUpper();
		public static readonly string ColName_fpEinzelPreis = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpEinzelPreis.ColumnName.ToUpper();
		public static readonly string ColName_fpGesamtPreis = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpGesamtPreis.ColumnName.ToUpper();
		public static readonly string ColName_fpRohertrag = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpRohertrag.ColumnName.ToUpper();
		public static readonly string ColName_fpRabatt = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpRabatt.ColumnName.ToUpper();
		public static readonly string ColName_fpMenge = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpMenge.ColumnName.ToUpper();
		public static readonly string ColName_fpAbgerufeneMenge = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpAbgerufeneMenge.ColumnName.ToUpper();
		public static readonly string ColName_fpInRechnung = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpInRechnung.ColumnName.ToUpper();
		public static readonly string ColName_fpRetoureMenge = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpRetoureMenge.ColumnName.ToUpper();
		public static readonly string ColName_fpAbschlagMenge = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpAbschlagMenge.ColumnName.ToUpper();
		public static readonly string ColName_fpÜberlieferungsmenge = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpÜberlieferungsmenge.ColumnName.ToUpper();
		public static readonly string ColName_BelegPosition = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.BelegPosition.ColumnName.ToUpper();
		/// <summary>
		/// Literal column name; the cell carries the MHD date as text, not as a DateTime.
		/// </summary>
		public static readonly string ColName_dateMHD = "DATEMHD";
		public static readonly string ColName_dateLieferfrist = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.dateLieferfrist.ColumnName.ToUpper();
		public static readonly string ColName_dateFaellig2 = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.dateFaellig2.ColumnName.ToUpper();
		public static readonly string ColName_fpEKP = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.fpEKP.ColumnName.ToUpper();
		public static readonly string ColName_ePositionsTyp = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.ePositionsTyp.ColumnName.ToUpper();
		public static readonly string ColName_eSerienNrVerw = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.eSerienNrVerw.ColumnName.ToUpper();
		public static readonly string ColName_eChargenNrVerw = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.eChargenNrVerw.ColumnName.ToUpper();
		public static readonly string ColName_aKurzText = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aKurzText.ColumnName.ToUpper();
		public static readonly string ColName_aLangText = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aLangText.ColumnName.ToUpper();
		public static readonly string ColName_xTeilsumme = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.xTeilsumme.ColumnName.ToUpper();
		public static readonly string ColName_bLagerbebucht = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.bLagerbebucht.ColumnName.ToUpper();
		public static readonly string ColName_LagerbelegeErzeugen = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.LagerbelegeErzeugen.ColumnName.ToUpper();
		public static readonly string ColName_bPositionReservieren = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.bPositionReservieren.ColumnName.ToUpper();
		public static readonly string ColName_bSkonto = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.bSkonto.ColumnName.ToUpper();
		/// <summary>
		/// Literal column name for the flag taken from the position's Einkaufbedarfsliste.
		/// </summary>
		public static readonly string ColName_bEinkauf = "BEINKAUF";
		public static readonly string ColName_bProvision = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.bProvision.ColumnName.ToUpper();
		public static readonly string ColName_bDirektlieferung = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.bDirektlieferung.ColumnName.ToUpper();
		public static readonly string ColName_VorgaengerArtikelPositionenID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.VorgaengerArtikelPositionenID.ColumnName.ToUpper();
		public static readonly string ColName_ZugeordneterGeschaeftspartnerID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.ZugeordneterGeschaeftspartnerID.ColumnName.ToUpper();
		public static readonly string ColName_aBelegPositionsNummer = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aBelegPositionsNummer.ColumnName.ToUpper();
		public static readonly string ColName_aBelegPositionsNummerAlternativ = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aBelegPositionsNummerAlternativ.ColumnName.ToUpper();
		public static readonly string ColName_aKundenpositionsnummer = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aKundenpositionsnummer.ColumnName.ToUpper();
		public static readonly string ColName_aLieferantennummer = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.aLieferantennummer.ColumnName.ToUpper();
		public static readonly string ColName_eAlternativPosition = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.eAlternativPosition.ColumnName.ToUpper();
		/// <summary>
		/// These underscore-prefixed names are literals too: they carry values derived from the
		/// position (EK factor, MengeProPreis and the unit's Bezeichnung and Modus) rather than
		/// copies of schema columns.
		/// </summary>
		public static readonly string ColName_EKFaktor = "_EKFAKTOR";
		public static readonly string ColName_PreisProMenge = "_PREISPROMENGE";
		public static readonly string ColName_Einheit = "_EINHEIT";
		public static readonly string ColName_EinheitModus = "_EINHEITMODUS";
		public static readonly string ColName_AusgangslagerplatzID = Fenvito.Dal.Schema.Tables.Bestellungartikelpositionen.AusgangslagerplatzID.ColumnName.ToUpper();
		#endregion


		#region Properties
		/// <summary>
		/// The single constructor assigns every field in this region except EinzelObjekte, so the
		/// initial values below are replaced as soon as an object is built.
		/// </summary>
		public int ArtikelID;
		public int BestellungArtikelPositionenID;
		public int BestellungID;
		public int KostenkontoID;
		public int KostenstelleID;
		public int KostentraegerID;
		public int LieferanschriftID;
		public int LagerplatzID;
		public int StuecklisteID;
		public int LieferantenArtikelstammID;
		public string aArtikelNummer = "";
		public string aArtikelNummer2 = "";
		public string aBez1 = "";
		public string aBez2 = "";
		public string aNotizen = "";
		public string aZeichnungsnummer = "";
		public string aVersion = "";
		public decimal fpEinzelPreis;
		public decimal fpGesamtPreis;
		public decimal fpRohertrag;
		public decimal fpRabatt;
		public decimal fpMenge;
		public decimal fpAbgerufeneMenge;
		public decimal fpInRechnung;
		public decimal fpRetoureMenge;
		public decimal fpAbschlagMenge;
		public decimal fpÜberlieferungsmenge;
		private int __BelegPosition;
		/// <summary>
		/// Read-only from outside; its value comes only from the BelegPosition cell in the
		/// constructor.
		/// </summary>
		public int BelegPosition
		{
			get
			{
				return __BelegPosition;
			}
		}

		/// <summary>
		/// DateTime.MinValue stands for no date; a null dateFaellig2 cell is read back as this
		/// value.
		/// </summary>
		public DateTime dateMHD = DateTime.MinValue;
		public DateTime dateLieferfrist = DateTime.MinValue;
		public DateTime dateFaellig2 = DateTime.MinValue;
		public decimal fpEKP;
		public PositionsTyp ePositionsTyp = PositionsTyp.Artikel;
		public Artikel.Artikelstamm.SerienNrVerw eSerienNrVerw = Artikel.Artikelstamm.SerienNrVerw.Keine;
		public ChargenNrVerw eChargenNrVerw = ChargenNrVerw.Keine;
		public string aKurzText = "";
		public string aLangText = "";
		/// <summary>
		/// Teilsumme membership as a byte; a cell whose text does not parse as a byte leaves 0.
		/// </summary>
		public byte xTeilsumme = 0;
		public bool bLagerbebucht = false;
		/// <summary>
		/// Sum of the Belege.Base.Belege.Einlagerung and Rüstschein constants chosen by the writer,
		/// or 0 when neither is chosen.
		/// </summary>
		public int LagerbelegeErzeugen = 0;
		public bool bPositionReservieren = false; 
		public bool bSkonto = false;
		public bool bEinkauf = true; 
		public bool bProvision = false;
		public bool bDirektlieferung = false;
		public int VorgaengerArtikelPositionenID = 0;
		public int ZugeordneterGeschaeftspartnerID = 0;
		public string aBelegPositionsNummer = "";
		public string aBelegPositionsNummerAlternativ = "";
		public string aKundenpositionsnummer = "";
		public string aLieferantennummer = "";
		/// <summary>
		/// ID of the position's AlternativPosition, as written by the writer.
		/// </summary>
		public int eAlternativPosition;
		/// <summary>
		/// Filled from the position's FaktorEkZuLagerZurAnzeige.
		/// </summary>
		public decimal EKFaktor = 0.0M;
		/// <summary>
		/// Tax rate, not a key: the writer stores Steuerschlüssel.Steuersatz or the FiBu default
		/// sales rate.
		/// </summary>
		public decimal StSchl = 0;

		/// <summary>
		/// Filled from the position's MengeProPreis.
		/// </summary>
		public decimal PreisProMenge = 0;
		/// <summary>
		/// Bezeichnung of the position's WaWiEinheit; Modus travels separately in EinheitModus.
		/// </summary>
		public string Einheit = "";
		public WaWiEinheitModus EinheitModus = WaWiEinheitModus.unterlying;
		public int AusgangslagerplatzID = 0;
		/// <summary>
		/// Starts as an empty list; the constructor leaves it as is.
		/// </summary>
		public List<PositionsEinzelObjektXML> EinzelObjekte = new List<PositionsEinzelObjektXML>();
		#endregion

		#region Constructor
		/// <summary>
		/// Reads row Index of DT; Index must be a valid row number or Rows[Index] throws. Every
		/// column listed in the static names must exist, because a failed name lookup passes a null
		/// column to the row indexer.
		/// </summary>
		public BasisArtikelPositionXML(DataTable DT, int Index)
		{
			DataRow DR = DT.Rows[Index];
			DataColumnCollection cols = DT.Columns;

			// Direct casts need the exact boxed type: an int column holding DBNull, or a decimal
			// stored as double, throws InvalidCastException here.
			BestellungArtikelPositionenID = (int)DR[cols[ColName_BestellungArtikelPositionenID]];
			BestellungID = (int)DR[cols[ColName_BestellungID]];
			LieferanschriftID = (int)DR[cols[ColName_LieferanschriftID]];
			// The decimal tax rate, matching the decimal column the writer creates.
			StSchl = (decimal)DR[cols[ColName_StSchl]];
			KostenkontoID = (int)DR[cols[ColName_KostenkontoID]];
			KostenstelleID = (int)DR[cols[ColName_KostenstelleID]];
			KostentraegerID = (int)DR[cols[ColName_KostentraegerID]];
			LagerplatzID = (int)DR[cols[ColName_LagerplatzID]];
			ArtikelID = (int)DR[cols[ColName_ArtikelID]];
			StuecklisteID = (int)DR[cols[ColName_StuecklisteID]];
			LieferantenArtikelstammID = (int)DR[cols[ColName_LieferantenArtikelstammID]];
			aArtikelNummer = (string)DR[cols[ColName_aArtikelNummer]];
			aArtikelNummer2 = (string)DR[cols[ColName_aArtikelNummer2]];
			aBez1 = (string)DR[cols[ColName_aBez1]];
			aBez2 = (string)DR[cols[ColName_aBez2]];
			aNotizen = (string)DR[cols[ColName_aNotizen]];
			aZeichnungsnummer = (string)DR[cols[ColName_aZeichnungsnummer]];
			aVersion = (string)DR[cols[ColName_aVersion]];
			fpEinzelPreis = (decimal)DR[cols[ColName_fpEinzelPreis]];
			fpGesamtPreis = (decimal)DR[cols[ColName_fpGesamtPreis]];
			fpRohertrag = (decimal)DR[cols[ColName_fpRohertrag]];
			fpRabatt = (decimal)DR[cols[ColName_fpRabatt]];
			fpMenge = (decimal)DR[cols[ColName_fpMenge]];
			fpAbgerufeneMenge = (decimal)DR[cols[ColName_fpAbgerufeneMenge]];
			fpInRechnung = (decimal)DR[cols[ColName_fpInRechnung]];
			fpRetoureMenge = (decimal)DR[cols[ColName_fpRetoureMenge]];
			fpAbschlagMenge = (decimal)DR[cols[ColName_fpAbschlagMenge]];
			fpÜberlieferungsmenge = (decimal)DR[cols[ColName_fpÜberlieferungsmenge]];
			// Written to the backing field because the BelegPosition property has no setter.
			__BelegPosition = (int)DR[cols[ColName_BelegPosition]];

			// Dates arrive as text and are parsed by Convert.ToDateTime with the current culture,
			// so the text written by DbTools.DateTimeToDBValue must parse under that culture; a
			// DBNull cell here fails the string cast, unlike dateFaellig2.
			dateMHD = Convert.ToDateTime((string)DR[cols[ColName_dateMHD]]);
			dateLieferfrist = Convert.ToDateTime((string)DR[cols[ColName_dateLieferfrist]]);
			// dateFaellig2 has a date written only for InterneArtikelverwaltung, Reservierung,
			// Lieferschein and Wareneingang documents. For every other document type the writer
			// stores null, read here as no date (DateTime.MinValue).
			dateFaellig2 = Convert.ToDateTime(DR[cols[ColName_dateFaellig2]] as string);

			fpEKP = (decimal)DR[cols[ColName_fpEKP]];

			// The int is cast to PositionsTyp without a range check, so any stored number becomes
			// an enum value.
			ePositionsTyp = (PositionsTyp)(int)DR[cols[ColName_ePositionsTyp]];
			// Both lookups turn the stored ID back into the object that the writer took .ID from.
			eSerienNrVerw = Artikel.Artikelstamm.SerienNrVerw.GetByID((int)DR[cols[ColName_eSerienNrVerw]]);
			eChargenNrVerw = ChargenNrVerw.GetByID((int)DR[cols[ColName_eChargenNrVerw]]);
			// Short and long text go through DbConnection.NullsafeString rather than a direct
			// string cast, unlike the other string columns.
			aKurzText = DbConnection.NullsafeString(DR[cols[ColName_aKurzText]]);
			aLangText = DbConnection.NullsafeString(DR[cols[ColName_aLangText]]);
			// Parsed from the cell's text rather than unboxed. A DBNull cell gives an empty
			// string, "3" gives 3, and "300" is above byte range, so both of those fallbacks leave
			// 0.
			if (!byte.TryParse(DR[cols[ColName_xTeilsumme]].ToString(), out xTeilsumme))
			{
				xTeilsumme = 0;
			}
			// Only an exact 1 counts as true: the writer stores 1 or 0, and a stored 2 would read
			// as false.
			bLagerbebucht = (1 == (int)DR[cols[ColName_bLagerbebucht]]);
			// Kept as the combined number; it is not split back into its Einlagerung and
			// Rüstschein parts.
			LagerbelegeErzeugen = (int)DR[cols[ColName_LagerbelegeErzeugen]];
			bPositionReservieren = (1 == (int)DR[cols[ColName_bPositionReservieren]]);
			bSkonto = (1 == (int)DR[cols[ColName_bSkonto]]);
			bEinkauf = (1 == (int)DR[cols[ColName_bEinkauf]]);
			bProvision = (1 == (int)DR[cols[ColName_bProvision]]);
			bDirektlieferung = (1 == (int)DR[cols[ColName_bDirektlieferung]]);
			// 0 here means the writer found no predecessor position.
			VorgaengerArtikelPositionenID = (int)DR[cols[ColName_VorgaengerArtikelPositionenID]];
			ZugeordneterGeschaeftspartnerID = (int)DR[cols[ColName_ZugeordneterGeschaeftspartnerID]];
			aBelegPositionsNummer = (string)DR[cols[ColName_aBelegPositionsNummer]];
			aBelegPositionsNummerAlternativ = (string)DR[cols[ColName_aBelegPositionsNummerAlternativ]];
			aKundenpositionsnummer = (string)DR[cols[ColName_aKundenpositionsnummer]];
			aLieferantennummer = (string)DR[cols[ColName_aLieferantennummer]];
			eAlternativPosition = (int)DR[cols[ColName_eAlternativPosition]];
			// These three casts match the decimal columns the writer adds for the
			// underscore-prefixed names.
			EKFaktor = (decimal)DR[cols[ColName_EKFaktor]];
			PreisProMenge = (decimal)DR[cols[ColName_PreisProMenge]];
			Einheit = (string)DR[cols[ColName_Einheit]];
			// The boxed cell is unboxed straight to WaWiEinheitModus, which relies on it holding a
			// value of the enum's underlying type; the writer's column is typed int.
			EinheitModus = (WaWiEinheitModus)DR[cols[ColName_EinheitModus]];
			AusgangslagerplatzID = (int)DR[cols[ColName_AusgangslagerplatzID]];
		}
		#endregion


		/// <summary>
		/// Appends exactly one row for Pos; calling it twice for the same position adds two rows.
		/// Pos.Beleg, Lieferanschrift, SerienNrVerw, ChargenNrVerw, AlternativPosition and
		/// WaWiEinheit are dereferenced without a check, so each must be set.
		/// </summary>
		public static void AddBestellungArtikelPosition(DataSet DS, BasisArtikelPosition Pos, bool Kurztext, bool Langtext)
		{
			DataTable DT_Positionen;
			DataColumn coll_BestellungArtikelPositionenID, coll_BestellungID, coll_LieferanschriftID, coll_StSchl, coll_KostenkontoID, coll_KostenstelleID, coll_KostentraegerID,
				   coll_LagerplatzID, coll_ArtikelID, coll_StuecklisteID, coll_LieferantenArtikelstammID, coll_aArtikelNummer, coll_aArtikelNummer2, coll_aBez1, coll_aBez2,
				   coll_aNotizen, coll_aZeichnungsnummer, coll_aVersion, coll_fpEinzelPreis, coll_fpGesamtPreis, coll_fpRohertrag, coll_fpRabatt, coll_fpMenge,
				   coll_fpAbgerufeneMenge, coll_fpInRechnung, coll_fpRetoureMenge, coll_fpAbschlagMenge, coll_fpÜberlieferungsmenge, coll_BelegPosition, coll_dateMHD, coll_dateLieferfrist,
				   coll_dateFaellig2, coll_fpEKP, coll_ePositionsTyp, coll_eSerienNrVerw, coll_eChargenNrVerw, coll_aKurzText, coll_aLangText, coll_xTeilsumme, coll_bLagerbebucht,
				   coll_LagerbelegeErzeugen, coll_bPositionReservieren, coll_bSkonto, coll_bEinkauf, coll_bProvision, coll_bDirektlieferung, coll_VorgaengerArtikelPositionenID,
				   coll_ZugeordneterGeschaeftspartnerID, coll_aBelegPositionsNummer, coll_aBelegPositionsNummerAlternativ, coll_aKundenpositionsnummer, coll_aLieferantennummer, coll_eAlternativPosition,
				   coll_EKFaktor, coll_PreisProMenge, coll_Einheit, coll_EinheitModus, coll_AusgangslagerplatzID;

			DataRow DR;

			// An existing table is reused so that all positions of a DataSet share one table. It
			// must already contain every column named here, or a lookup returns null and the first
			// write to that column throws.
			if (DS.Tables.Contains(TableName))
			{
				DT_Positionen = DS.Tables[TableName];
				DataColumnCollection cols = DT_Positionen.Columns;

				coll_BestellungArtikelPositionenID = cols[ColName_BestellungArtikelPositionenID];
				coll_BestellungID = cols[ColName_BestellungID];
				coll_LieferanschriftID = cols[ColName_LieferanschriftID];
				coll_StSchl = cols[ColName_StSchl];
				coll_KostenkontoID = cols[ColName_KostenkontoID];
				coll_KostenstelleID = cols[ColName_KostenstelleID];
				coll_KostentraegerID = cols[ColName_KostentraegerID];
				coll_LagerplatzID = cols[ColName_LagerplatzID];
				coll_ArtikelID = cols[ColName_ArtikelID];
				coll_StuecklisteID = cols[ColName_StuecklisteID];
				coll_LieferantenArtikelstammID = cols[ColName_LieferantenArtikelstammID];
				coll_aArtikelNummer = cols[ColName_aArtikelNummer];
				coll_aArtikelNummer2 = cols[ColName_aArtikelNummer2];
				coll_aBez1 = cols[ColName_aBez1];
				coll_aBez2 = cols[ColName_aBez2];
				coll_aNotizen = cols[ColName_aNotizen];
				coll_aZeichnungsnummer = cols[ColName_aZeichnungsnummer];
				coll_aVersion = cols[ColName_aVersion];
				coll_fpEinzelPreis = cols[ColName_fpEinzelPreis];
				coll_fpGesamtPreis = cols[ColName_fpGesamtPreis];
				coll_fpRohertrag = cols[ColName_fpRohertrag];
				coll_fpRabatt = cols[ColName_fpRabatt];
				coll_fpMenge = cols[ColName_fpMenge];
				coll_fpAbgerufeneMenge = cols[ColName_fpAbgerufeneMenge];
				coll_fpInRechnung = cols[ColName_fpInRechnung];
				coll_fpRetoureMenge = cols[ColName_fpRetoureMenge];
				coll_fpAbschlagMenge = cols[ColName_fpAbschlagMenge];
				coll_fpÜberlieferungsmenge = cols[ColName_fpÜberlieferungsmenge];
				coll_BelegPosition = cols[ColName_BelegPosition];
				coll_dateMHD = cols[ColName_dateMHD];
				coll_dateLieferfrist = cols[ColName_dateLieferfrist];
				coll_dateFaellig2 = cols[ColName_dateFaellig2];
				coll_fpEKP = cols[ColName_fpEKP];
				coll_ePositionsTyp = cols[ColName_ePositionsTyp];
				coll_eSerienNrVerw = cols[ColName_eSerienNrVerw];
				coll_eChargenNrVerw = cols[ColName_eChargenNrVerw];
				coll_aKurzText = cols[ColName_aKurzText];
				coll_aLangText = cols[ColName_aLangText];
				coll_xTeilsumme = cols[ColName_xTeilsumme];
				coll_bLagerbebucht = cols[ColName_bLagerbebucht];
				coll_LagerbelegeErzeugen = cols[ColName_LagerbelegeErzeugen];
				coll_bPositionReservieren = cols[ColName_bPositionReservieren];
				coll_bSkonto = cols[ColName_bSkonto];
				coll_bEinkauf = cols[ColName_bEinkauf];
				coll_bProvision = cols[ColName_bProvision];
				coll_bDirektlieferung = cols[ColName_bDirektlieferung];
				coll_VorgaengerArtikelPositionenID = cols[ColName_VorgaengerArtikelPositionenID];
				coll_ZugeordneterGeschaeftspartnerID = cols[ColName_ZugeordneterGeschaeftspartnerID];
				coll_aBelegPositionsNummer = cols[ColName_aBelegPositionsNummer];
				coll_aBelegPositionsNummerAlternativ = cols[ColName_aBelegPositionsNummerAlternativ];
				coll_aKundenpositionsnummer = cols[ColName_aKundenpositionsnummer];
				coll_aLieferantennummer = cols[ColName_aLieferantennummer];
				coll_eAlternativPosition = cols[ColName_eAlternativPosition];
				coll_EKFaktor = cols[ColName_EKFaktor];
				coll_PreisProMenge = cols[ColName_PreisProMenge];
				coll_Einheit = cols[ColName_Einheit];
				coll_EinheitModus = cols[ColName_EinheitModus];
				coll_AusgangslagerplatzID = cols[ColName_AusgangslagerplatzID];
			}
			else
			{
				// Column types fixed here decide what the constructor's casts expect: IDs, flags
				// and enum IDs as int, amounts as decimal, dates as string and Teilsumme as byte.
				DT_Positionen = new DataTable(TableName);
				DataColumnCollection cols = DT_Positionen.Columns;

				coll_BestellungArtikelPositionenID = cols.Add(ColName_BestellungArtikelPositionenID, typeof(int));
				coll_BestellungID = cols.Add(ColName_BestellungID, typeof(int));
				coll_LieferanschriftID = cols.Add(ColName_LieferanschriftID, typeof(int));
				coll_StSchl = cols.Add(ColName_StSchl, typeof(decimal));
				coll_KostenkontoID = cols.Add(ColName_KostenkontoID, typeof(int));
				coll_KostenstelleID = cols.Add(ColName_KostenstelleID, typeof(int));
				coll_KostentraegerID = cols.Add(ColName_KostentraegerID, typeof(int));
				coll_LagerplatzID = cols.Add(ColName_LagerplatzID, typeof(int));
				coll_ArtikelID = cols.Add(ColName_ArtikelID, typeof(int));
				coll_StuecklisteID = cols.Add(ColName_StuecklisteID, typeof(int));
				coll_LieferantenArtikelstammID = cols.Add(ColName_LieferantenArtikelstammID, typeof(int));
				coll_aArtikelNummer = cols.Add(ColName_aArtikelNummer, typeof(string));
				coll_aArtikelNummer2 = cols.Add(ColName_aArtikelNummer2, typeof(string));
				coll_aBez1 = cols.Add(ColName_aBez1, typeof(string));
				coll_aBez2 = cols.Add(ColName_aBez2, typeof(string));
				coll_aNotizen = cols.Add(ColName_aNotizen, typeof(string));
				coll_aZeichnungsnummer = cols.Add(ColName_aZeichnungsnummer, typeof(string));
				coll_aVersion = cols.Add(ColName_aVersion, typeof(string));
				coll_fpEinzelPreis = cols.Add(ColName_fpEinzelPreis, typeof(decimal));
				coll_fpGesamtPreis = cols.Add(ColName_fpGesamtPreis, typeof(decimal));
				coll_fpRohertrag = cols.Add(ColName_fpRohertrag, typeof(decimal));
				coll_fpRabatt = cols.Add(ColName_fpRabatt, typeof(decimal));
				coll_fpMenge = cols.Add(ColName_fpMenge, typeof(decimal));
				coll_fpAbgerufeneMenge = cols.Add(ColName_fpAbgerufeneMenge, typeof(decimal));
				coll_fpInRechnung = cols.Add(ColName_fpInRechnung, typeof(decimal));
				coll_fpRetoureMenge = cols.Add(ColName_fpRetoureMenge, typeof(decimal));
				coll_fpAbschlagMenge = cols.Add(ColName_fpAbschlagMenge, typeof(decimal));
				coll_fpÜberlieferungsmenge = cols.Add(ColName_fpÜberlieferungsmenge, typeof(decimal));
				coll_BelegPosition = cols.Add(ColName_BelegPosition, typeof(int));
				// Dates are stored as the strings produced by DbTools.DateTimeToDBValue, and the
				// constructor parses them back with Convert.ToDateTime.
				coll_dateMHD = cols.Add(ColName_dateMHD, typeof(string));
				coll_dateLieferfrist = cols.Add(ColName_dateLieferfrist, typeof(string));
				coll_dateFaellig2 = cols.Add(ColName_dateFaellig2, typeof(string));
				coll_fpEKP = cols.Add(ColName_fpEKP, typeof(decimal));
				coll_ePositionsTyp = cols.Add(ColName_ePositionsTyp, typeof(int));
				coll_eSerienNrVerw = cols.Add(ColName_eSerienNrVerw, typeof(int));
				coll_eChargenNrVerw = cols.Add(ColName_eChargenNrVerw, typeof(int));
				coll_aKurzText = cols.Add(ColName_aKurzText, typeof(string));
				coll_aLangText = cols.Add(ColName_aLangText, typeof(string));
				coll_xTeilsumme = cols.Add(ColName_xTeilsumme, typeof(byte));
				coll_bLagerbebucht = cols.Add(ColName_bLagerbebucht, typeof(int));
				coll_LagerbelegeErzeugen = cols.Add(ColName_LagerbelegeErzeugen, typeof(int));
				coll_bPositionReservieren = cols.Add(ColName_bPositionReservieren, typeof(int));
				coll_bSkonto = cols.Add(ColName_bSkonto, typeof(int));
				coll_bEinkauf = cols.Add(ColName_bEinkauf, typeof(int));
				coll_bProvision = cols.Add(ColName_bProvision, typeof(int));
				coll_bDirektlieferung = cols.Add(ColName_bDirektlieferung, typeof(int));
				coll_VorgaengerArtikelPositionenID = cols.Add(ColName_VorgaengerArtikelPositionenID, typeof(int));
				coll_ZugeordneterGeschaeftspartnerID = cols.Add(ColName_ZugeordneterGeschaeftspartnerID, typeof(int));
				coll_aBelegPositionsNummer = cols.Add(ColName_aBelegPositionsNummer, typeof(string));
				coll_aBelegPositionsNummerAlternativ = cols.Add(ColName_aBelegPositionsNummerAlternativ, typeof(string));
				coll_aKundenpositionsnummer = cols.Add(ColName_aKundenpositionsnummer, typeof(string));
				coll_aLieferantennummer = cols.Add(ColName_aLieferantennummer, typeof(string));
				coll_eAlternativPosition = cols.Add(ColName_eAlternativPosition, typeof(int));
				coll_EKFaktor = cols.Add(ColName_EKFaktor, typeof(decimal));
				coll_PreisProMenge = cols.Add(ColName_PreisProMenge, typeof(decimal));
				coll_Einheit = cols.Add(ColName_Einheit, typeof(string));
				coll_EinheitModus = cols.Add(ColName_EinheitModus, typeof(int));
				coll_AusgangslagerplatzID = cols.Add(ColName_AusgangslagerplatzID, typeof(int));

				// The table joins the DataSet only after all columns exist, so later calls take
				// the lookup branch and find a complete schema.
				DS.Tables.Add(DT_Positionen);
			}


			// NewRow gives the row the table's schema, but it is not in the table until Rows.Add
			// at the end; an exception before that leaves the table unchanged.
			DR = DT_Positionen.NewRow();

			DR[coll_BestellungArtikelPositionenID] = Pos.ID;
			DR[coll_BestellungID] = Pos.Beleg.ID;
			DR[coll_LieferanschriftID] = Pos.Lieferanschrift.ID;
			// Without a Steuerschlüssel on the position, the sales key from the FiBu parameters
			// supplies the rate, so this cell always holds a rate.
			DR[coll_StSchl] = Pos.Steuerschlüssel == null ? FiBuParameter.GetFibuParameter().SteuerschlüsselVerkauf.Steuersatz : Pos.Steuerschlüssel.Steuersatz;
			// Absent references are written as 0 rather than DBNull, so the constructor's int
			// casts still work.
			DR[coll_KostenkontoID] = Pos.FiBuKonto == null ? 0 : Pos.FiBuKonto.ID;
			DR[coll_KostenstelleID] = Pos.Kostenstelle == null ? 0 : Pos.Kostenstelle.ID;
			DR[coll_KostentraegerID] = Pos.Kostenträger == null ? 0 : Pos.Kostenträger.ID;
			DR[coll_LagerplatzID] = Pos.ZielLager == null ? 0 : Pos.ZielLager.ID;
			DR[coll_ArtikelID] = Pos.ArtikelID;
			DR[coll_StuecklisteID] = Pos.Stückliste == null ? 0 : Pos.Stückliste.ID;
			DR[coll_LieferantenArtikelstammID] = Pos.LieferantenartikelID;
			DR[coll_aArtikelNummer] = Pos.ArtikelNummer;
			DR[coll_aArtikelNummer2] = Pos.ArtikelNummer2;
			DR[coll_aBez1] = Pos.Bezeichnung1;
			DR[coll_aBez2] = Pos.Bezeichnung2;
			DR[coll_aNotizen] = Pos.Notizen;
			DR[coll_aZeichnungsnummer] = Pos.Zeichnungsnummer;
			DR[coll_aVersion] = Pos.Version;
			DR[coll_fpEinzelPreis] = Pos.EinzelPreis;
			DR[coll_fpGesamtPreis] = Pos.GesamtPreis;
			DR[coll_fpRohertrag] = Pos.Rohertrag;
			DR[coll_fpRabatt] = Pos.Rabatt;
			DR[coll_fpMenge] = Pos.Menge;
			DR[coll_fpAbgerufeneMenge] = Pos.AbgerufeneMenge;
			DR[coll_fpInRechnung] = Pos.InRechnung;
			DR[coll_fpRetoureMenge] = Pos.RetoureMenge;
			DR[coll_fpAbschlagMenge] = Pos.Abschlagsmenge;
			DR[coll_fpÜberlieferungsmenge] = Pos.Überlieferungsmenge;
			DR[coll_BelegPosition] = Pos.BelegPosition;
			// A missing MHD or due date is written as the DB text of DateTime.MinValue rather than
			// DBNull, because the constructor casts these cells straight to string.
			DR[coll_dateMHD] = Pos.MHD == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue(Pos.MHD.Datum);
			DR[coll_dateLieferfrist] = Pos.FälligkeitsDatum == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue(Pos.FälligkeitsDatum.Datum);
			// The second date depends on the document type. InterneArtikelverwaltung and
			// Reservierung take FälligkeitsDatum2, and Lieferschein and Wareneingang take
			// FälligkeitsDatumBestätigt; in either case a missing date becomes the MinValue text.
			// Every other document type gets null.
			DR[coll_dateFaellig2] = Pos.Beleg.BelegTyp == BelegTyp.InterneArtikelverwaltung || Pos.Beleg.BelegTyp == BelegTyp.Reservierung
				? (Pos.FälligkeitsDatum2 == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue(Pos.FälligkeitsDatum2.Datum))
				: Pos.Beleg.BelegTyp == BelegTyp.Lieferschein || Pos.Beleg.BelegTyp == BelegTyp.Wareneingang ? (Pos.FälligkeitsDatumBestätigt == null ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue(Pos.FälligkeitsDatumBestätigt.Datum)) : null;
			DR[coll_fpEKP] = Pos.EKP;
			DR[coll_ePositionsTyp] = (int)Pos.PositionsTyp;
			DR[coll_eSerienNrVerw] = Pos.SerienNrVerw.ID;
			DR[coll_eChargenNrVerw] = Pos.ChargenNrVerw.ID;
			DR[coll_aKurzText] = Pos.KurzText;
			DR[coll_aLangText] = Pos.LangText;
			DR[coll_xTeilsumme] = Pos.TeilsummenZugehörigkeit;
			// Flags are written as 1 or 0 to match the constructor's test for exactly 1.
			DR[coll_bLagerbebucht] = (Pos.Lagerbebucht) ? 1 : 0;
			// Two flags share one int as a sum. With only EinlagerungErzeugen set the cell holds
			// Belege.Einlagerung, with both set it holds Einlagerung plus Rüstschein, and with
			// neither set it holds 0.
			DR[coll_LagerbelegeErzeugen] = (Pos.EinlagerungErzeugen ? Belege.Base.Belege.Einlagerung : 0) + (Pos.RüstscheinErzeugen ? Belege.Base.Belege.Rüstschein : 0);
			DR[coll_bPositionReservieren] = (Pos.PositionReservieren) ? 1 : 0;
			DR[coll_bSkonto] = (Pos.Skontierbar) ? 1 : 0;
			DR[coll_bEinkauf] = (Pos.Einkaufbedarfsliste) ? 1 : 0;
			DR[coll_bProvision] = (Pos.Provisionierbar) ? 1 : 0;
			DR[coll_bDirektlieferung] = (Pos.Direktlieferung) ? 1 : 0;
			// The null check is made on VorgängerPosition, but the stored value is
			// VorgängerPositionID.
			DR[coll_VorgaengerArtikelPositionenID] = Pos.VorgängerPosition == null ? 0 : Pos.VorgängerPositionID;
			DR[coll_ZugeordneterGeschaeftspartnerID] = Pos.ZugeordneterGeschäftspartner == null ? 0 : Pos.ZugeordneterGeschäftspartner.ID;
			DR[coll_aBelegPositionsNummer] = Pos.BelegPositionsNummer;
			DR[coll_aBelegPositionsNummerAlternativ] = Pos.BelegPositionsNummerAlternativ;
			DR[coll_aKundenpositionsnummer] = Pos.KundenPositionsNummer;
			// The position's Bestellnummer goes into the aLieferantennummer column.
			DR[coll_aLieferantennummer] = Pos.Bestellnummer;
			// Only the ID of the AlternativPosition is kept, and the constructor reads it back as
			// a plain int.
			DR[coll_eAlternativPosition] = Pos.AlternativPosition.ID;
			// Stored under the underscore-prefixed names: FaktorEkZuLagerZurAnzeige becomes
			// EKFaktor, and MengeProPreis becomes PreisProMenge.
			DR[coll_EKFaktor] = Pos.FaktorEkZuLagerZurAnzeige;
			DR[coll_PreisProMenge] = Pos.MengeProPreis;
			// The unit is split into its Bezeichnung text and its Modus, and the Modus goes into
			// an int column.
			DR[coll_Einheit] = Pos.WaWiEinheit.Bezeichnung;
			DR[coll_EinheitModus] = Pos.WaWiEinheit.Modus;
			DR[coll_AusgangslagerplatzID] = Pos.Ausgangslager == null ? 0 : Pos.Ausgangslager.ID;
			// Adding the row makes it part of the table, so it is visible to anything later
			// reading the DataSet and to the constructor by its row index.
			DT_Positionen.Rows.Add(DR);
		}
	}
}
