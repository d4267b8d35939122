/*
 * Moves the price data of one article variant between a Variante and a row of a DataTable, so that
 * prices can travel inside a DataSet next to the other exchange tables. AddArtikelPreise appends
 * one row per call. It creates the table and its typed columns on the first call and reuses them
 * afterwards. The constructor reads one such row back into the public fields. Prices are decimals,
 * while the two promotion-price dates are kept as strings and parsed again on reading; three flags
 * choose which price groups are exported, and unchosen groups are written as zero.
 */
using System;
using System.Data;
using System.Linq;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary.Dal;
using DatabaseLibrary;
using Fenvito.Dal;

namespace WaWi.Artikel.Artikelstamm.ImportExportXML
{
    /// <summary>
    ///  Klasse zum kapseln der Preise eines Artikels für den Datenaustausch
    /// </summary>
    public class ArtikelPreiseXML
    {
        #region Eigenschaften

        #region Vars
        
        /// <summary>
        /// Die Variante, deren Preisdaten gesichert werden sollen
        /// </summary>
        public int VariantenID;

        /// <summary>
        /// fpPL1 to fpPL6 receive positions 0 to 5 of the variant's PreisListe, or zero when the
        /// sale prices were not exported.
        /// </summary>
        public decimal fpPL1;

        public decimal fpPL2;

        public decimal fpPL3;

        public decimal fpPL4;

        public decimal fpPL5;

        public decimal fpPL6;

        /// <summary>
        /// Zero when the row was written with ekp false.
        /// </summary>
        public decimal fpEKPManuell;

        /// <summary>
        /// Zero when the row was written with aktionspreis false; its two validity dates then come
        /// from DateTime.MinValue as well.
        /// </summary>
        public decimal fpAktionspreis;

        /// <summary>
        /// The MinValue default is only seen before construction, because the constructor always
        /// parses both dates from the row.
        /// </summary>
        public DateTime dateAPGueltigVon = DateTime.MinValue;

        public DateTime dateAPGueltigBis = DateTime.MinValue;

        #endregion

        #region Spaltennamen

        /// <summary>
        /// A fixed name rather than a schema table name, so the prices sit in their own table
        /// within the DataSet, while the column names below are taken from the Varianten schema and
        /// upper-cased.
        /// </summary>
        public static readonly string TableName = "_VARIANTENPREISE";

        /// <summary>
        /// Built by the same expression as ArtikelXML.ColName_VariantenID, so a price row and an
        /// article row of the same variant carry the same key column name and value.
        /// </summary>
        public static readonly string ColName_VariantenID = Fenvito.Dal.Schema.Tables.Varianten.VariantenID.ColumnName.ToUpper();
        public static readonly string ColName_fpPL1 = Fenvito.Dal.Schema.Tables.Varianten.fpPL1.ColumnName.ToUpper();
        public static readonly string ColName_fpPL2 = Fenvito.Dal.Schema.Tables.Varianten.fpPL2.ColumnName.ToUpper();
        public static readonly string ColName_fpPL3 = Fenvito.Dal.Schema.Tables.Varianten.fpPL3.ColumnName.ToUpper();
        public static readonly string ColName_fpPL4 = Fenvito.Dal.Schema.Tables.Varianten.fpPL4.ColumnName.ToUpper();
        public static readonly string ColName_fpPL5 = Fenvito.Dal.Schema.Tables.Varianten.fpPL5.ColumnName.ToUpper();
        public static readonly string ColName_fpPL6 = Fenvito.Dal.Schema.Tables.Varianten.fpPL6.ColumnName.ToUpper();
        public static readonly string ColName_fpEKPManuell = Fenvito.Dal.Schema.Tables.Varianten.fpEKPManuell.ColumnName.ToUpper();
        public static readonly string ColName_fpAktionspreis = Fenvito.Dal.Schema.Tables.Varianten.fpAktionspreis.ColumnName.ToUpper();
        public static readonly string ColName_dateAPGueltigVon = Fenvito.Dal.Schema.Tables.Varianten.dateAPGueltigVon.ColumnName.ToUpper();
        public static readonly string ColName_dateAPGueltigBis = Fenvito.Dal.Schema.Tables.Varianten.dateAPGueltigBis.ColumnName.ToUpper();

        #endregion
        
        #endregion

        #region Konstruktor

        /// <summary>
        /// Kopiert den Inhalt der gewünschten Zeile einer Datatable in ein neues Objekt vom Typ ArtikelPreiseXML
        /// </summary>
        /// <param name="dt">Die DataTable, aus der die Informationen zu initialisieren sind</param>
        /// <param name="index">Index des Datensatzes, der zum Initialisieren verwendet werden soll</param>
        public ArtikelPreiseXML(DataTable dt, int index)
	    {
            // Each read unboxes the cell, so it must hold exactly the type AddArtikelPreise
            // writes, which is int for the ID and decimal for prices. A DBNull or a differently
            // typed value throws InvalidCastException, and an index outside the rows throws as
            // well.
            this.VariantenID = (int)dt.Rows[index][dt.Columns[ColName_VariantenID]];

            fpPL1 = (decimal)dt.Rows[index][dt.Columns[ColName_fpPL1]];

            fpPL2 = (decimal)dt.Rows[index][dt.Columns[ColName_fpPL2]];

            fpPL3 = (decimal)dt.Rows[index][dt.Columns[ColName_fpPL3]];

            fpPL4 = (decimal)dt.Rows[index][dt.Columns[ColName_fpPL4]];

            fpPL5 = (decimal)dt.Rows[index][dt.Columns[ColName_fpPL5]];

            fpPL6 = (decimal)dt.Rows[index][dt.Columns[ColName_fpPL6]];

            fpEKPManuell = (decimal)dt.Rows[index][dt.Columns[ColName_fpEKPManuell]];

            fpAktionspreis = (decimal)dt.Rows[index][dt.Columns[ColName_fpAktionspreis]];

            // The date columns hold strings, so the text is parsed with Convert.ToDateTime, which
            // uses the current culture.
            this.dateAPGueltigVon = Convert.ToDateTime((string)dt.Rows[index][dt.Columns[ColName_dateAPGueltigVon]]);

            this.dateAPGueltigBis = Convert.ToDateTime((string)dt.Rows[index][dt.Columns[ColName_dateAPGueltigBis]]);
	    }

        #endregion

        #region DataSet-Methoden

        /// <summary>
        /// Fügt einem Dataset ein ArtikelPreiseXML-Objekt hinzu
        /// </summary>
        /// <param name="ds">Das DataSet, in welches das ArtikelPreiseXML-Objekt eingefügt werden soll</param>
        /// <param name="variante">Die Variante, deren Daten beim Import übergeben werden sollen</param>
        public static void AddArtikelPreise(DataSet ds, Variante variante, bool ekp, bool vkp, bool aktionspreis)
        {
            // With no price group chosen, nothing is written, and a table that does not exist yet
            // is not created either.
            if (!ekp && !vkp && !aktionspreis)
            {
                return;
            }

            DataTable dt = null;

            DataColumn dcVariantenID = null;
            DataColumn dcfpPL1 = null;
            DataColumn dcfpPL2 = null;
            DataColumn dcfpPL3 = null;
            DataColumn dcfpPL4 = null;
            DataColumn dcfpPL5 = null;
            DataColumn dcfpPL6 = null;
            DataColumn dcfpEKPManuell = null;
            DataColumn dcfpAktionspreis = null;
            DataColumn dcdateAPGueltigVon = null;
            DataColumn dcdateAPGueltigBis = null;

            // Repeated calls for several variants share this one table, and its columns are found
            // by the same names used when it was created below.
            if (ds.Tables.Contains(TableName))
            {
                dt = ds.Tables[TableName];

                dcVariantenID = dt.Columns[ColName_VariantenID];
                dcfpPL1 = dt.Columns[ColName_fpPL1];
                dcfpPL2 = dt.Columns[ColName_fpPL2];
                dcfpPL3 = dt.Columns[ColName_fpPL3];
                dcfpPL4 = dt.Columns[ColName_fpPL4];
                dcfpPL5 = dt.Columns[ColName_fpPL5];
                dcfpPL6 = dt.Columns[ColName_fpPL6];
                dcfpEKPManuell = dt.Columns[ColName_fpEKPManuell];
                dcfpAktionspreis = dt.Columns[ColName_fpAktionspreis];
                dcdateAPGueltigVon = dt.Columns[ColName_dateAPGueltigVon];
                dcdateAPGueltigBis = dt.Columns[ColName_dateAPGueltigBis];
            }
            else
            {
                // The column types match the casts in the constructor: an int key, decimal prices
                // and string dates.
                dt = new DataTable(TableName);

                dcVariantenID = dt.Columns.Add(ColName_VariantenID, typeof(int));
                dcfpPL1 = dt.Columns.Add(ColName_fpPL1, typeof(decimal));
                dcfpPL2 = dt.Columns.Add(ColName_fpPL2, typeof(decimal));
                dcfpPL3 = dt.Columns.Add(ColName_fpPL3, typeof(decimal));
                dcfpPL4 = dt.Columns.Add(ColName_fpPL4, typeof(decimal));
                dcfpPL5 = dt.Columns.Add(ColName_fpPL5, typeof(decimal));
                dcfpPL6 = dt.Columns.Add(ColName_fpPL6, typeof(decimal));
                dcfpEKPManuell = dt.Columns.Add(ColName_fpEKPManuell, typeof(decimal));
                dcfpAktionspreis = dt.Columns.Add(ColName_fpAktionspreis, typeof(decimal));
                dcdateAPGueltigVon = dt.Columns.Add(ColName_dateAPGueltigVon, typeof(string));
                dcdateAPGueltigBis = dt.Columns.Add(ColName_dateAPGueltigBis, typeof(string));

                // The table is registered in the DataSet only once, on the first call.
                ds.Tables.Add(dt);
            }
            // NewRow only applies the table's schema; the row becomes part of the table at
            // Rows.Add below.
            DataRow row = dt.NewRow();

            row[dcVariantenID] = variante.ID;
            // Example: with vkp false and ekp true, fpPL1 to fpPL6 and fpAktionspreis are 0, and
            // only fpEKPManuell holds the variant's value.
            row[dcfpPL1] = vkp ? variante.PreisListe[0] : decimal.Zero;
            row[dcfpPL2] = vkp ? variante.PreisListe[1] : decimal.Zero;
            row[dcfpPL3] = vkp ? variante.PreisListe[2] : decimal.Zero;
            row[dcfpPL4] = vkp ? variante.PreisListe[3] : decimal.Zero;
            row[dcfpPL5] = vkp ? variante.PreisListe[4] : decimal.Zero;
            row[dcfpPL6] = vkp ? variante.PreisListe[5] : decimal.Zero;
            row[dcfpEKPManuell] = ekp ? variante.EKPmanuell : decimal.Zero;
            row[dcfpAktionspreis] = aktionspreis ? variante.Aktionspreis : decimal.Zero;
            // The null test comes first, so Datum is never read from a missing date. A missing
            // date or aktionspreis false both store the converted DateTime.MinValue instead.
            row[dcdateAPGueltigVon] = variante.AktionspreisGültigVon == null || !aktionspreis ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue(variante.AktionspreisGültigVon.Datum);
            row[dcdateAPGueltigBis] = variante.AktionspreisGültigBis == null || !aktionspreis ? DbTools.DateTimeToDBValue(DateTime.MinValue) : DbTools.DateTimeToDBValue(variante.AktionspreisGültigBis.Datum);

            dt.Rows.Add(row);
        }
        #endregion
    }
}
