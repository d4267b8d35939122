/*
 * Carries the master data of one article variant between a Variante and a row of a DataTable, for
 * exchange through a DataSet; the table is named after the upper-cased Varianten schema table.
 * AddArtikel appends one row per call, creating the table with typed columns on first use and
 * reusing it afterwards. The constructor reads one row back into the public fields. Flags are
 * stored as int 1 or 0, and each measurement as a decimal value plus an int unit ID, with 0
 * standing for a missing measurement or unit; the ArtikelPreiseXML and StaffelPreiseXML fields are
 * not touched by either method, so callers fill them separately.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary.Dal;
using DatabaseLibrary;
using WaWi.Artikel.Rabatte;
using Fenvito.Dal;

namespace WaWi.Artikel.Artikelstamm.ImportExportXML
{
    /// <summary>
    /// The public fields mirror the table columns one to one, and the ColName_ constants are the
    /// only link between a field and its column.
    /// </summary>
    public class ArtikelXML
    {
        #region Eigenschaften

        #region Vars

        /// <summary>
        /// This key is shared with ArtikelPreiseXML rows, whose ID column carries the same name.
        /// </summary>
        public int VariantenID;
        public int BasisArtikelID;
        /// <summary>
        /// The empty-string defaults only matter before construction, because the constructor
        /// assigns every string field from the row.
        /// </summary>
        public string aArtikelNummer = "";        
        public string aArtikelNummer2 = "";        
        public string aAddon = "";
        public string aBez = "";
        public string aBeschr = "";        
        public string aBarcode = "";
        /// <summary>
        /// True only when the stored int is exactly 1.
        /// </summary>
        public bool bLoeschsperre;
        /// <summary>
        /// Each measurement comes as a value plus a matching WE int holding the unit ID of that
        /// value; 0 in the unit field means AddArtikel found no measurement or no unit.
        /// </summary>
        public decimal fpGewicht;
        public int fpGewichtWE;
        public decimal fpLaenge;
        public int fpLaengeWE;
        public decimal fpBreite;
        public int fpBreiteWE;
        public decimal fpHoehe;
        public int fpHoeheWE;
        public int TechnologieID;
        /// <summary>
        /// Read from and written to the variant's Gebindeverwaltung flag as 1 or 0.
        /// </summary>
        public bool bGebinde;


        /// <summary>
        /// Null until a caller assigns it, since neither method of this class fills it.
        /// </summary>
        public ArtikelPreiseXML ArtikelPreiseXML;
        /// <summary>
        /// Starts as an empty list, so callers can add to it directly.
        /// </summary>
        public List<RabattXML> StaffelPreiseXML = new List<RabattXML>();

        #endregion

        #region Spaltennamen

        /// <summary>
        /// The column names below also come from the Varianten schema and are upper-cased the same
        /// way, so tables written by AddArtikel and read by the constructor agree on names.
        /// </summary>
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.Varianten.TableName.ToUpper();

        public static readonly string ColName_VariantenID = Fenvito.Dal.Schema.Tables.Varianten.VariantenID.ColumnName.ToUpper();
        public static readonly string ColName_BasisArtikelID = Fenvito.Dal.Schema.Tables.Varianten.BasisArtikelID.ColumnName.ToUpper();
        public static readonly string ColName_aArtikelNummer = Fenvito.Dal.Schema.Tables.Varianten.aArtikelNummer.ColumnName.ToUpper();
        public static readonly string ColName_aArtikelNummer2 = Fenvito.Dal.Schema.Tables.Varianten.aArtikelNummer2.ColumnName.ToUpper();
        public static readonly string ColName_aAddon = Fenvito.Dal.Schema.Tables.Varianten.aAddon.ColumnName.ToUpper();
        public static readonly string ColName_aBez = Fenvito.Dal.Schema.Tables.Varianten.aBez.ColumnName.ToUpper();
        public static readonly string ColName_aBeschr = Fenvito.Dal.Schema.Tables.Varianten.aBeschr.ColumnName.ToUpper();
        public static readonly string ColName_aBarcode = Fenvito.Dal.Schema.Tables.Varianten.aBarcode.ColumnName.ToUpper();
        public static readonly string ColName_bLoeschsperre = Fenvito.Dal.Schema.Tables.Varianten.bLoeschsperre.ColumnName.ToUpper();
        public static readonly string ColName_fpGewicht = Fenvito.Dal.Schema.Tables.Varianten.fpGewicht.ColumnName.ToUpper();
        public static readonly string ColName_fpGewichtWE = Fenvito.Dal.Schema.Tables.Varianten.fpGewichtWE.ColumnName.ToUpper();
        public static readonly string ColName_fpLaenge = Fenvito.Dal.Schema.Tables.Varianten.fpLaenge.ColumnName.ToUpper();
        public static readonly string ColName_fpLaengeWE = Fenvito.Dal.Schema.Tables.Varianten.fpLaengeWE.ColumnName.ToUpper();
        public static readonly string ColName_fpBreite = Fenvito.Dal.Schema.Tables.Varianten.fpBreite.ColumnName.ToUpper();
        public static readonly string ColName_fpBreiteWE = Fenvito.Dal.Schema.Tables.Varianten.fpBreiteWE.ColumnName.ToUpper();
        public static readonly string ColName_fpHoehe = Fenvito.Dal.Schema.Tables.Varianten.fpHoehe.ColumnName.ToUpper();
        public static readonly string ColName_fpHoeheWE = Fenvito.Dal.Schema.Tables.Varianten.fpHoeheWE.ColumnName.ToUpper();
        public static readonly string ColName_TechnologieID = Fenvito.Dal.Schema.Tables.Varianten.TechnologieID.ColumnName.ToUpper();
        public static readonly string ColName_bGebinde = Fenvito.Dal.Schema.Tables.Varianten.bGebinde.ColumnName.ToUpper();

        #endregion

        #endregion

        #region Konstruktor

        /// <summary>
        /// Kopiert den Inhalt der gewünschten Zeile einer Datatable in ein neues Objekt vom Typ ArtikelXML
        /// </summary>
        /// <param name="dt">Die Datatable, aus der die Informationen zu initialisieren sind</param>
        /// <param name="index">Der Index des Datensatzes, der zum Initialisieren verwendet werden soll</param>
        public ArtikelXML(DataTable dt, int index)
        {
            // Each cell is unboxed or cast, so it must hold exactly the type AddArtikel gives its
            // column (int, string or decimal). A DBNull throws InvalidCastException, including for
            // the string columns.
            this.VariantenID = (int)dt.Rows[index][dt.Columns[ColName_VariantenID]];

            this.BasisArtikelID = (int)dt.Rows[index][dt.Columns[ColName_BasisArtikelID]];

            // Both article numbers and aBeschr are trimmed on reading, while aAddon, aBez and
            // aBarcode are kept as stored. AddArtikel trims the numbers and Bezeichnung, but not
            // Beschreibung.
            aArtikelNummer = ((string)dt.Rows[index][dt.Columns[ColName_aArtikelNummer]]).Trim();

            aArtikelNummer2 = ((string)dt.Rows[index][dt.Columns[ColName_aArtikelNummer2]]).Trim();

            aAddon = (string)dt.Rows[index][dt.Columns[ColName_aAddon]];

            aBez = (string)dt.Rows[index][dt.Columns[ColName_aBez]];

            aBeschr = ((string)dt.Rows[index][dt.Columns[ColName_aBeschr]]).Trim();

            aBarcode = (string)dt.Rows[index][dt.Columns[ColName_aBarcode]];

            // Only an exact 1 gives true; 0 or any other number, such as 2, gives false.
            bLoeschsperre = 1 == (int)dt.Rows[index][dt.Columns[ColName_bLoeschsperre]];
                        
            fpGewicht = (decimal)dt.Rows[index][dt.Columns[ColName_fpGewicht]];

            // A unit ID of 0 is what AddArtikel writes when the weight or its unit was missing.
            fpGewichtWE = (int)dt.Rows[index][dt.Columns[ColName_fpGewichtWE]];

            fpLaenge = (decimal)dt.Rows[index][dt.Columns[ColName_fpLaenge]];

            fpLaengeWE = (int)dt.Rows[index][dt.Columns[ColName_fpLaengeWE]];

            fpBreite = (decimal)dt.Rows[index][dt.Columns[ColName_fpBreite]];

            fpBreiteWE = (int)dt.Rows[index][dt.Columns[ColName_fpBreiteWE]];

            fpHoehe = (decimal)dt.Rows[index][dt.Columns[ColName_fpHoehe]];

            fpHoeheWE = (int)dt.Rows[index][dt.Columns[ColName_fpHoeheWE]];            

            this.TechnologieID = (int)dt.Rows[index][dt.Columns[ColName_TechnologieID]];

            // Follows the same rule as bLoeschsperre: only 1 means true.
            this.bGebinde = 1 == (int)dt.Rows[index][dt.Columns[ColName_bGebinde]];

        }
        #endregion

        #region DataSet-Methoden

        /// <summary>
        /// Fügt ein Variantenobjekt dem übergebenen DataSet hinzu
        /// </summary>
        /// <param name="ds">Das Dataset, in welches das Variantenobjekt eingefügt werden soll</param>
        /// <param name="variante">Die Variante, die dem Dataset hinzugefügt werden soll</param>
        public static void AddArtikel(DataSet ds, Variante variante)
        {
            // Every column variable is bound in one of the two branches below before the row is
            // filled.
            DataTable dt = null;

            DataColumn dcVariantenID = null; 
            DataColumn dcBasisArtikelID = null;
            DataColumn dcaArtikelNummer = null; 
            DataColumn dcaArtikelNummer2 = null;
            DataColumn dcaAddon = null;
            DataColumn dcaBez = null; 
            DataColumn dcaBeschr = null;
            DataColumn dcaBarcode = null;
            DataColumn dcbLoeschsperre = null;
            DataColumn dcfpGewicht = null;
            DataColumn dcfpGewichtWE = null;
            DataColumn dcfpLaenge = null;
            DataColumn dcfpLaengeWE = null;
            DataColumn dcfpBreite = null;
            DataColumn dcfpBreiteWE = null;
            DataColumn dcfpHoehe = null;
            DataColumn dcfpHoeheWE = null;
            DataColumn dcTechnologieID = null;
            DataColumn dcbGebinde = null;


            // Later calls append to the table created by the first call, so one table collects the
            // rows of all exported variants.
            if (ds.Tables.Contains(TableName))
            {
                dt = ds.Tables[TableName];

                dcVariantenID = dt.Columns[ColName_VariantenID]; 
                dcBasisArtikelID = dt.Columns[ColName_BasisArtikelID]; 
                dcaArtikelNummer = dt.Columns[ColName_aArtikelNummer];
                dcaArtikelNummer2 = dt.Columns[ColName_aArtikelNummer2]; 
                dcaAddon = dt.Columns[ColName_aAddon];
                dcaBez = dt.Columns[ColName_aBez]; 
                dcaBeschr = dt.Columns[ColName_aBeschr]; 
                dcaBarcode = dt.Columns[ColName_aBarcode]; 
                dcbLoeschsperre = dt.Columns[ColName_bLoeschsperre]; 
                dcfpGewicht = dt.Columns[ColName_fpGewicht]; 
                dcfpGewichtWE = dt.Columns[ColName_fpGewichtWE]; 
                dcfpLaenge = dt.Columns[ColName_fpLaenge];
                dcfpLaengeWE = dt.Columns[ColName_fpLaengeWE]; 
                dcfpBreite = dt.Columns[ColName_fpBreite]; 
                dcfpBreiteWE = dt.Columns[ColName_fpBreiteWE]; 
                dcfpHoehe = dt.Columns[ColName_fpHoehe];
                dcfpHoeheWE = dt.Columns[ColName_fpHoeheWE]; 
                dcTechnologieID = dt.Columns[ColName_TechnologieID]; 
                dcbGebinde = dt.Columns[ColName_bGebinde];
            }
            else
            {
                // The column types set here are the types the constructor's casts expect.
                dt = new DataTable(TableName);
                dcVariantenID = dt.Columns.Add(ColName_VariantenID, typeof(int));
                dcBasisArtikelID = dt.Columns.Add(ColName_BasisArtikelID, typeof(int));
                dcaArtikelNummer = dt.Columns.Add(ColName_aArtikelNummer, typeof(string));
                dcaArtikelNummer2 = dt.Columns.Add(ColName_aArtikelNummer2, typeof(string));
                dcaAddon = dt.Columns.Add(ColName_aAddon, typeof(string));
                dcaBez = dt.Columns.Add(ColName_aBez, typeof(string));
                dcaBeschr = dt.Columns.Add(ColName_aBeschr, typeof(string));
                dcaBarcode = dt.Columns.Add(ColName_aBarcode, typeof(string));
                dcbLoeschsperre = dt.Columns.Add(ColName_bLoeschsperre, typeof(int));
                dcfpGewicht = dt.Columns.Add(ColName_fpGewicht, typeof(decimal));
                dcfpGewichtWE = dt.Columns.Add(ColName_fpGewichtWE, typeof(int));
                dcfpLaenge = dt.Columns.Add(ColName_fpLaenge, typeof(decimal));
                dcfpLaengeWE = dt.Columns.Add(ColName_fpLaengeWE, typeof(int));
                dcfpBreite = dt.Columns.Add(ColName_fpBreite, typeof(decimal));
                dcfpBreiteWE = dt.Columns.Add(ColName_fpBreiteWE, typeof(int)); 
                dcfpHoehe = dt.Columns.Add(ColName_fpHoehe, typeof(decimal));
                dcfpHoeheWE = dt.Columns.Add(ColName_fpHoeheWE, typeof(int));
                dcTechnologieID = dt.Columns.Add(ColName_TechnologieID, typeof(int));
                dcbGebinde = dt.Columns.Add(ColName_bGebinde, typeof(int));

                // The table is added to the DataSet once, and later calls find it by TableName.
                ds.Tables.Add(dt);
            }
            DataRow row = dt.NewRow();
            row[dcVariantenID] = variante.ID;
            row[dcBasisArtikelID] = variante.BasisArtikel.ID;
            // Artikelnummer, Artikelnummer2 and Bezeichnung are trimmed before storing, while
            // Addon, Beschreibung and Barcode are written unchanged.
            row[dcaArtikelNummer] = variante.Artikelnummer.Trim(); 
            row[dcaArtikelNummer2] = variante.Artikelnummer2.Trim(); 
            row[dcaAddon] = variante.Addon; 
            row[dcaBez] = variante.Bezeichnung.Trim(); 
            row[dcaBeschr] = variante.Beschreibung; 
            row[dcaBarcode] = variante.Barcode; 
            // Booleans become 1 or 0 because the column is int, and the constructor turns them
            // back with a test for 1.
            row[dcbLoeschsperre] = variante.Löschsperre ? 1 : 0; 
            // A missing weight object is written as the value 0.
            row[dcfpGewicht] = variante.GewichtEinzel == null ? decimal.Zero : variante.GewichtEinzel.Wert; 

            // The unit ID is 0 when the weight or its AktEinheit is null. The tests short-circuit
            // left to right, so AktEinheit is never read from a null weight.
            row[dcfpGewichtWE] = variante.GewichtEinzel == null || variante.GewichtEinzel.AktEinheit == null ? 0 : variante.GewichtEinzel.AktEinheit.ID; 
            row[dcfpLaenge] = variante.Länge == null ? decimal.Zero : variante.Länge.Wert; 

            // Example: a Länge with value 12.5 whose AktEinheit is null gives fpLaenge 12.5 and
            // fpLaengeWE 0, while a missing Länge gives 0 and 0.
            row[dcfpLaengeWE] = variante.Länge == null || variante.Länge.AktEinheit == null ? 0 : variante.Länge.AktEinheit.ID; 
            row[dcfpBreite] = variante.Breite == null ? decimal.Zero : variante.Breite.Wert; 

            row[dcfpBreiteWE] = variante.Breite == null || variante.Breite.AktEinheit == null ? 0 : variante.Breite.AktEinheit.ID; 
            row[dcfpHoehe] = variante.Höhe == null ? decimal.Zero : variante.Höhe.Wert; 

            row[dcfpHoeheWE] = variante.Höhe == null || variante.Höhe.AktEinheit == null ? 0 : variante.Höhe.AktEinheit.ID; 
            row[dcTechnologieID] = variante.TechnologieID; 

            // Stored as 1 or 0 and read back by the constructor into bGebinde.
            row[dcbGebinde] = variante.Gebindeverwaltung ? 1 : 0;            

            // Until this call the row is detached and not yet part of dt.
            dt.Rows.Add(row);
        }

        #endregion
    }            
}
