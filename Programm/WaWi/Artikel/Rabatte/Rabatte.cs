/*
 * Defines the six discount kinds as an EnumWrapper and moves discounts between Rabatt objects and
 * rows of an ADO.NET DataSet. AddRabatt finds the discount table in the DataSet or creates it with
 * typed columns, then appends one row per call; the RabattXML constructor reads one row of such a
 * table back into public fields. Column names come from the schema of the Rabatte table,
 * upper-cased, plus one extra currency column. Both directions use the same names and column
 * types, so a table written by AddRabatt can be read back by the constructor. Dates travel as
 * strings and the currency as its short code.
 */
using System;
using System.Data;
using DatabaseLibrary;
using FiBuModul.Base;
using WaWi.Artikel.Artikelstamm;
using WaWi.Geschäftspartner;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Währungen;
using WaWi.Artikel.GlobaleOptionen;

namespace WaWi.Artikel.Rabatte
{
	/// <summary>
	/// Fixed objects with an ID and a translated label; the private constructor means only the six
	/// static fields below exist, and the ID is what AddRabatt writes to the eRabattTyp column and
	/// the constructor maps back.
	/// </summary>
	public class RabattTyp : EnumWrapper
	{
		/// <summary>
		/// Festpreis bis
		/// </summary>
		public static readonly RabattTyp FestpreisBisMenge =
			new RabattTyp(1, Sprachtools.Translate("Festpreis bis"));

		/// <summary>
		/// Aufschlag bis
		/// </summary>
		public static readonly RabattTyp AufschlagFestBisMenge =
			new RabattTyp(2, Sprachtools.Translate("Aufschlag bis"));

		/// <summary>
		/// Aufschlag % bis
		/// </summary>
		public static readonly RabattTyp AufschlagProzentBisMenge =
			new RabattTyp(3, Sprachtools.Translate("Aufschlag % bis"));

		/// <summary>
		/// Festpreis ab
		/// </summary>
		public static readonly RabattTyp FestpreisAbMenge =
			new RabattTyp(4, Sprachtools.Translate("Festpreis ab"));

		/// <summary>
		///Nachlass ab
		/// </summary>
		public static readonly RabattTyp NachlassFestAbMenge =
			new RabattTyp(5, Sprachtools.Translate("Nachlass ab"));

		/// <summary>
		///Rabatt % ab
		/// </summary>
		public static readonly RabattTyp RabattAbMenge =
			new RabattTyp(6, Sprachtools.Translate("Rabatt % ab"));

		/// <summary>
		/// Labels are translated once, when the static fields are initialised, so they keep the
		/// language active at that moment.
		/// </summary>
		private RabattTyp(int id, string bez) : base(id, bez, null)
		{
		}

		/// <summary>
		/// Typed lookup in the base registry for this type, e.g. 6 gives RabattAbMenge; what an
		/// unknown ID yields depends on EnumWrapper.GetByID.
		/// </summary>
		public static new RabattTyp GetByID(int val)
		{
			return (RabattTyp) EnumWrapper.GetByID(typeof (RabattTyp), val);
		}

		/// <summary>
		/// The direct array cast needs the base to return an array whose element type is RabattTyp.
		/// </summary>
		public static new RabattTyp[] GetValues()
		{
			return (RabattTyp[]) EnumWrapper.GetValues(typeof (RabattTyp));
		}
	}

	/// <summary>
	/// Flat copy of one discount with one public field per column; the constructor assigns every
	/// field, so the initial values below are overwritten there.
	/// </summary>
	public class RabattXML
	{
		public BelegTyp BelegTyp;
		public DateTime dateBis = DateTime.MinValue;
		public DateTime dateVon = DateTime.MinValue;
		public WaWiBereich eWaWiBereich = WaWiBereich.Verkauf;
		public RabattTyp eRabattTyp = RabattTyp.FestpreisAbMenge;
		public Währung Waehrung;
		public string aBemerkung = "";
		public string aKundenArtikelnummer = "";
		public decimal fpAbMenge;
		public decimal fpMinBestellwert;
		public decimal fpPL1;
		public decimal fpPL2;
		public decimal fpPL3;
		public decimal fpPL4;
		public decimal fpPL5;
		public decimal fpPL6;
		public decimal Lieferzeit;
		public int KalkulationsschemaID;
		public int KundenID;
		public int LieferantID;
		public int LieferantenartikelID;
		public int LieferzeitWE;
		public int RabattID;
		public int TechposID;
		public int VariantenID;
		public long BelegNr;

		/// <summary>
		/// Names are upper-cased once when the type is initialised; AddRabatt creates columns under
		/// these names and both methods look columns up with them.
		/// </summary>
		public readonly static string ColName_aBemerkung = Fenvito.Dal.Schema.Tables.Rabatte.aBemerkung.ColumnName.ToUpper();
		public readonly static string ColName_aKundenArtikelnummer = Fenvito.Dal.Schema.Tables.Rabatte.aKundenArtikelnummer.ColumnName.ToUpper();
		public readonly static string ColName_BelegNr = Fenvito.Dal.Schema.Tables.Rabatte.BelegNr.ColumnName.ToUpper();
		public readonly static string ColName_BelegTyp = Fenvito.Dal.Schema.Tables.Rabatte.BelegTyp.ColumnName.ToUpper();
		public readonly static string ColName_dateBis = Fenvito.Dal.Schema.Tables.Rabatte.dateBis.ColumnName.ToUpper();
		public readonly static string ColName_dateVon = Fenvito.Dal.Schema.Tables.Rabatte.dateVon.ColumnName.ToUpper();
		public readonly static string ColName_eRabattTyp = Fenvito.Dal.Schema.Tables.Rabatte.eRabattTyp.ColumnName.ToUpper();
		public readonly static string ColName_eWaWiBereich = Fenvito.Dal.Schema.Tables.Rabatte.eWaWiBereich.ColumnName.ToUpper();
		public readonly static string ColName_fpAbMenge = Fenvito.Dal.Schema.Tables.Rabatte.fpAbMenge.ColumnName.ToUpper();
		public readonly static string ColName_fpMinBestellwert = Fenvito.Dal.Schema.Tables.Rabatte.fpMinBestellwert.ColumnName.ToUpper();
		public readonly static string ColName_fpPL1 = Fenvito.Dal.Schema.Tables.Rabatte.fpPL1.ColumnName.ToUpper();
		public readonly static string ColName_fpPL2 = Fenvito.Dal.Schema.Tables.Rabatte.fpPL2.ColumnName.ToUpper();
		public readonly static string ColName_fpPL3 = Fenvito.Dal.Schema.Tables.Rabatte.fpPL3.ColumnName.ToUpper();
		public readonly static string ColName_fpPL4 = Fenvito.Dal.Schema.Tables.Rabatte.fpPL4.ColumnName.ToUpper();
		public readonly static string ColName_fpPL5 = Fenvito.Dal.Schema.Tables.Rabatte.fpPL5.ColumnName.ToUpper();
		public readonly static string ColName_fpPL6 = Fenvito.Dal.Schema.Tables.Rabatte.fpPL6.ColumnName.ToUpper();
		public readonly static string ColName_KalkulationsschemaID = Fenvito.Dal.Schema.Tables.Rabatte.KalkulationsschemaID.ColumnName.ToUpper();
		public readonly static string ColName_KundenID = Fenvito.Dal.Schema.Tables.Rabatte.KundenID.ColumnName.ToUpper();
		public readonly static string ColName_LieferantID = Fenvito.Dal.Schema.Tables.Rabatte.LieferantID.ColumnName.ToUpper();
		public readonly static string ColName_LieferantenartikelID = Fenvito.Dal.Schema.Tables.Rabatte.LieferantenartikelID.ColumnName.ToUpper();
		public readonly static string ColName_Lieferzeit = Fenvito.Dal.Schema.Tables.Rabatte.Lieferzeit.ColumnName.ToUpper();
		public readonly static string ColName_LieferzeitWE = Fenvito.Dal.Schema.Tables.Rabatte.LieferzeitWE.ColumnName.ToUpper();
		public readonly static string ColName_RabattID = Fenvito.Dal.Schema.Tables.Rabatte.RabattID.ColumnName.ToUpper();
		public readonly static string ColName_TechposID = Fenvito.Dal.Schema.Tables.Rabatte.TechposID.ColumnName.ToUpper();
		public readonly static string ColName_VariantenID = Fenvito.Dal.Schema.Tables.Rabatte.VariantenID.ColumnName.ToUpper();
		/// <summary>
		/// Not taken from the schema; this column holds the currency short code written by
		/// AddRabatt.
		/// </summary>
		public readonly static string ColName_Waehrung = "_WAEHRUNG";
		/// <summary>
		/// Name of the DataTable inside the DataSet, which AddRabatt checks for before creating it.
		/// </summary>
		public readonly static string TableName = Fenvito.Dal.Schema.Tables.Rabatte.TableName.ToUpper();

		/// <summary>
		/// Reads row Index of a table built by AddRabatt; each value is cast directly, so a column
		/// must hold exactly the type AddRabatt gives it, and a DBNull value or a missing column
		/// throws instead of giving a default.
		/// </summary>
		public RabattXML(DataTable DT, int Index)
		{
			RabattID = (int)DT.Rows[Index][DT.Columns[ColName_RabattID]];
            TechposID = (int)DT.Rows[Index][DT.Columns[ColName_TechposID]];
            VariantenID = (int)DT.Rows[Index][DT.Columns[ColName_VariantenID]];
            KundenID = (int)DT.Rows[Index][DT.Columns[ColName_KundenID]];
            LieferantID = (int)DT.Rows[Index][DT.Columns[ColName_LieferantID]];
            LieferantenartikelID = (int)DT.Rows[Index][DT.Columns[ColName_LieferantenartikelID]];
            Lieferzeit = (decimal)DT.Rows[Index][DT.Columns[ColName_Lieferzeit]];
            LieferzeitWE = (int)DT.Rows[Index][DT.Columns[ColName_LieferzeitWE]];
            fpPL1 = (decimal)DT.Rows[Index][DT.Columns[ColName_fpPL1]];
            fpPL2 = (decimal)DT.Rows[Index][DT.Columns[ColName_fpPL2]];
            fpPL3 = (decimal)DT.Rows[Index][DT.Columns[ColName_fpPL3]];
            fpPL4 = (decimal)DT.Rows[Index][DT.Columns[ColName_fpPL4]];
            fpPL5 = (decimal)DT.Rows[Index][DT.Columns[ColName_fpPL5]];
            fpPL6 = (decimal)DT.Rows[Index][DT.Columns[ColName_fpPL6]];
            fpAbMenge = (decimal)DT.Rows[Index][DT.Columns[ColName_fpAbMenge]];
            aBemerkung = (string)DT.Rows[Index][DT.Columns[ColName_aBemerkung]];
            // Dates were stored as strings through DbTools.DateTimeToDBValue; Convert.ToDateTime
            // parses them with the current culture, so the stored format must be one that culture
            // accepts.
            dateVon = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateVon]]);
            dateBis = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateBis]]);
            // Enum-like values are stored as their IDs and mapped back through GetByID, while
            // BelegTyp is cast straight from the stored int.
            eWaWiBereich = WaWiBereich.GetByID((int)DT.Rows[Index][DT.Columns[ColName_eWaWiBereich]]);
            eRabattTyp = RabattTyp.GetByID((int)DT.Rows[Index][DT.Columns[ColName_eRabattTyp]]);
            // Holds the price source, Rabatt.PreisQuelle, which AddRabatt stores as a long.
            BelegNr = (long)DT.Rows[Index][DT.Columns[ColName_BelegNr]];
            BelegTyp = (BelegTyp)(int)DT.Rows[Index][DT.Columns[ColName_BelegTyp]];
            KalkulationsschemaID = (int)DT.Rows[Index][DT.Columns[ColName_KalkulationsschemaID]];
            aKundenArtikelnummer = (string)DT.Rows[Index][DT.Columns[ColName_aKundenArtikelnummer]];
            // Turns the stored short code back into a Währung object.
            Waehrung = Währung.LoadByKurzbez(((string)DT.Rows[Index][DT.Columns[ColName_Waehrung]]), false);
            fpMinBestellwert = (decimal)DT.Rows[Index][DT.Columns[ColName_fpMinBestellwert]];
		}

		/// <summary>
		/// Appends one row for Rabatt to the discount table of DS, creating the table on first use;
		/// several calls on the same DataSet collect their discounts in that one table, one row
		/// each.
		/// </summary>
		public static void AddRabatt(DataSet DS, Rabatt Rabatt)
		{
			DataTable dt;
			DataColumn colRabattID, colTechposID, colVariantenID, colKundenID, colLieferantID, colLieferantenartikelID,
                        colLieferzeit, colLieferzeitWE, colfpPL1, colfpPL2, colfpPL3, colfpPL4, colfpPL5, colfpPL6, colfpAbMenge,
                        colaBemerkung, coldateVon, coldateBis, coleWaWiBereich, coleRabattTyp, colBelegNr, colBelegTyp,
                        colKalkulationsschemaID, colaKundenArtikelnummer, colWaehrung, colfpMinBestellwert;

			// An existing table is reused and its columns are looked up by name; it must contain
			// all of them, because assigning a value through a missing, and so null, column
			// throws.
			if (DS.Tables.Contains(TableName))
			{
				dt = DS.Tables[TableName];
				colRabattID = dt.Columns[ColName_RabattID];
                colTechposID = dt.Columns[ColName_TechposID];
                colVariantenID = dt.Columns[ColName_VariantenID];
                colKundenID = dt.Columns[ColName_KundenID];
                colLieferantID = dt.Columns[ColName_LieferantID];
                colLieferantenartikelID = dt.Columns[ColName_LieferantenartikelID];
                colLieferzeit = dt.Columns[ColName_Lieferzeit];
                colLieferzeitWE = dt.Columns[ColName_LieferzeitWE];
                colfpPL1 = dt.Columns[ColName_fpPL1];
                colfpPL2 = dt.Columns[ColName_fpPL2];
                colfpPL3 = dt.Columns[ColName_fpPL3];
                colfpPL4 = dt.Columns[ColName_fpPL4];
                colfpPL5 = dt.Columns[ColName_fpPL5];
                colfpPL6 = dt.Columns[ColName_fpPL6];
                colfpAbMenge = dt.Columns[ColName_fpAbMenge];
                colaBemerkung = dt.Columns[ColName_aBemerkung];
                coldateVon = dt.Columns[ColName_dateVon];
                coldateBis = dt.Columns[ColName_dateBis];
                coleWaWiBereich = dt.Columns[ColName_eWaWiBereich];
                coleRabattTyp = dt.Columns[ColName_eRabattTyp];
                colBelegNr = dt.Columns[ColName_BelegNr];
                colBelegTyp = dt.Columns[ColName_BelegTyp];
                colKalkulationsschemaID = dt.Columns[ColName_KalkulationsschemaID];
                colaKundenArtikelnummer = dt.Columns[ColName_aKundenArtikelnummer];
                colWaehrung = dt.Columns[ColName_Waehrung];
                colfpMinBestellwert = dt.Columns[ColName_fpMinBestellwert];
			}
			else
			{
				// The types chosen here are what the constructor casts to: IDs as int, amounts as
				// decimal, dates and texts as string, BelegNr as long.
				dt = new DataTable(TableName);
				colRabattID = dt.Columns.Add(ColName_RabattID, typeof(int));
                colTechposID = dt.Columns.Add(ColName_TechposID, typeof(int));
                colVariantenID = dt.Columns.Add(ColName_VariantenID, typeof(int));
                colKundenID = dt.Columns.Add(ColName_KundenID, typeof(int));
                colLieferantID = dt.Columns.Add(ColName_LieferantID, typeof(int));
                colLieferantenartikelID = dt.Columns.Add(ColName_LieferantenartikelID, typeof(int));
                colLieferzeit = dt.Columns.Add(ColName_Lieferzeit, typeof(decimal));
                colLieferzeitWE = dt.Columns.Add(ColName_LieferzeitWE, typeof(int));
                colfpPL1 = dt.Columns.Add(ColName_fpPL1, typeof(decimal));
                colfpPL2 = dt.Columns.Add(ColName_fpPL2, typeof(decimal));
                colfpPL3 = dt.Columns.Add(ColName_fpPL3, typeof(decimal));
                colfpPL4 = dt.Columns.Add(ColName_fpPL4, typeof(decimal));
                colfpPL5 = dt.Columns.Add(ColName_fpPL5, typeof(decimal));
                colfpPL6 = dt.Columns.Add(ColName_fpPL6, typeof(decimal));
                colfpAbMenge = dt.Columns.Add(ColName_fpAbMenge, typeof(decimal));
                colaBemerkung = dt.Columns.Add(ColName_aBemerkung, typeof(string));
                coldateVon = dt.Columns.Add(ColName_dateVon, typeof(string));
                coldateBis = dt.Columns.Add(ColName_dateBis, typeof(string));
                coleWaWiBereich = dt.Columns.Add(ColName_eWaWiBereich, typeof(int));
                coleRabattTyp = dt.Columns.Add(ColName_eRabattTyp, typeof(int));
                colBelegNr = dt.Columns.Add(ColName_BelegNr, typeof(long));
                colBelegTyp = dt.Columns.Add(ColName_BelegTyp, typeof(int));
                colKalkulationsschemaID = dt.Columns.Add(ColName_KalkulationsschemaID, typeof(int));
                colaKundenArtikelnummer = dt.Columns.Add(ColName_aKundenArtikelnummer, typeof(string));
                colWaehrung = dt.Columns.Add(ColName_Waehrung, typeof(string));
				colfpMinBestellwert = dt.Columns.Add(ColName_fpMinBestellwert, typeof(decimal));
				// The table is added to DS only when created, so later calls find it through
				// Contains.
				DS.Tables.Add(dt);
			}

			// NewRow gives a detached row with the table's schema; it joins the table only at
			// Rows.Add below, so an exception while filling leaves no partial row behind.
			DataRow dr = dt.NewRow();
			dr[colRabattID] = Rabatt.ID;
            dr[colTechposID] = Rabatt.TechnologiePositionsID;
            // The VariantenID column receives the discount's ArtikelID.
            dr[colVariantenID] = Rabatt.ArtikelID;
            dr[colKundenID] = Rabatt.KundenID;
            dr[colLieferantID] = Rabatt.LieferantID;
            dr[colLieferantenartikelID] = Rabatt.lieferantenartikelID;
            // A missing delivery time is written as value 0 and unit 0, and a time without unit
            // keeps its value with unit 0; e.g. Lieferzeit null gives Lieferzeit 0 and
            // LieferzeitWE 0.
            dr[colLieferzeit] = Rabatt.Lieferzeit == null
				? 0
				: Rabatt.Lieferzeit.Wert;
            dr[colLieferzeitWE] = (Rabatt.Lieferzeit == null || Rabatt.Lieferzeit.AktEinheit == null)
				? 0
				: Rabatt.Lieferzeit.AktEinheit.ID;
            // Price list entries 0 to 5 go to fpPL1 to fpPL6, so Preisliste must offer at least
            // six entries.
            dr[colfpPL1] = Rabatt.Preisliste[0];
            dr[colfpPL2] = Rabatt.Preisliste[1];
            dr[colfpPL3] = Rabatt.Preisliste[2];
            dr[colfpPL4] = Rabatt.Preisliste[3];
            dr[colfpPL5] = Rabatt.Preisliste[4];
            dr[colfpPL6] = Rabatt.Preisliste[5];
            dr[colfpAbMenge] = Rabatt.Menge;
            dr[colaBemerkung] = Rabatt.Bemerkung;
            // A missing start or end date is written as DateTime.MinValue converted like any other
            // date, so both date columns always receive a string.
            dr[coldateVon] = (Rabatt.DateVon == null)
				? DbTools.DateTimeToDBValue(DateTime.MinValue)
				: DbTools.DateTimeToDBValue(Rabatt.DateVon.Datum);
            dr[coldateBis] = (Rabatt.DateBis == null)
				? DbTools.DateTimeToDBValue(DateTime.MinValue)
				: DbTools.DateTimeToDBValue(Rabatt.DateBis.Datum);
            dr[coleWaWiBereich] = Rabatt.WaWiBereich.ID;
            dr[coleRabattTyp] = Rabatt.RabattTyp.ID;
            // BelegNr carries the price source and BelegTyp the source document type as int.
            dr[colBelegNr] = Rabatt.PreisQuelle;
            dr[colBelegTyp] = (int)Rabatt.QuellBelegTyp;
            dr[colKalkulationsschemaID] = Rabatt.KalkulationsschemaID;
            // A null customer article number becomes an empty string, so the column always holds a
            // string for the constructor's cast.
            dr[colaKundenArtikelnummer] = Rabatt.KundenArtikelnummer == null
				? ""
				: Rabatt.KundenArtikelnummer;
            // The column holds the currency's short code, which the constructor reads back through
            // LoadByKurzbez; no currency gives an empty code.
            dr[colWaehrung] = Rabatt.WährungID > 0 ? Währung.GetByID(Rabatt.WährungID).Kurzbez : "";
			// The minimum order value is read back as decimal by the constructor.
			dr[colfpMinBestellwert] = Rabatt.MindestBestellwert;
			dt.Rows.Add(dr);
		}
	}
}
