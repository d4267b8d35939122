using System;
using System.Data;
using System.Linq;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary.Dal;
using DatabaseLibrary;
using Fenvito.Dal;
using Schema = Fenvito.Dal.Schema;

namespace WaWi.Artikel.Artikelstamm.ImportExportXML
{
    /// <summary>
    ///  Klasse zum kapseln des Artikelbilds eines Artikels für den Datenaustausch
    /// </summary>
    public class BasisartikelImageXML
    {
        #region Eigenschaften

        #region Vars
        
        /// <summary>
        /// Der Basisartikel, dessen BildDaten gesichert werden sollen
        /// </summary>
        public int BasisArtikelID;

        /// <summary>
        /// Raw picture bytes. In the DataTable they are kept as a Base64 string so that they
        /// survive the XML exchange.
        /// </summary>
        public byte[] bLobbild;

        #endregion

        #region Spaltennamen

        /// <summary>
        /// Unlike the variant table, the name here comes from the BasisartikelBilder schema. Only
        /// one picture per base item is carried.
        /// </summary>
        public static readonly string TableName = Schema.Tables.BasisartikelBilder.TableName.ToUpper();

        public static readonly string ColName_BasisArtikelID = Schema.Tables.BasisartikelBilder.BasisArtikelID.ColumnName.ToUpper();

        public static readonly string ColName_bLobbild = Schema.Tables.BasisartikelBilder.bLobbild.ColumnName.ToUpper();

        #endregion
        
        #endregion

        #region Konstruktor

        /// <summary>
        /// Kopiert den Inhalt der gewünschten Zeile einer Datatable in ein neues Objekt vom Typ BasisartikelImageXML
        /// </summary>
        /// <param name="dt">Die DataTable, aus der die Informationen zu initialisieren sind</param>
        /// <param name="index">Index des Datensatzes, der zum Initialisieren verwendet werden soll</param>
        public BasisartikelImageXML(DataTable dt, int index)
	    {
            this.BasisArtikelID = (int)dt.Rows[index][dt.Columns[ColName_BasisArtikelID]];

            // Reverses the Base64 encoding done in AddBasisartikelImage. A malformed string throws
            // FormatException.
            bLobbild = Convert.FromBase64String((string)dt.Rows[index][dt.Columns[ColName_bLobbild]]);
	    }

        #endregion

        #region DataSet-Methoden

        /// <summary>
        /// Fügt das Bild eines Basisartikels dem übergebenen DataSet hinzu
        /// </summary>
        /// <param name="ds">Das Dataset, in welches das Bild eingefügt werden soll</param>
        /// <param name="basisartikel">Der Basisartikel, dessen Bild dem Dataset hinzugefügt werden soll</param>
        public static void AddBasisartikelImage(DataSet ds, Basisartikel basisartikel)
        {
            // Items without a picture write no row. If no item has a picture, the table is never
            // created, and the importer must then expect it to be absent.
            if(basisartikel.ImageData == null)
            {
                return;
            }
            DataTable dt = null;

            DataColumn dcVariantenID = null;
            DataColumn dcBild = null;

            

            if (ds.Tables.Contains(TableName))
            {
                dt = ds.Tables[TableName];

                dcVariantenID = dt.Columns[ColName_BasisArtikelID];
                dcBild = dt.Columns[ColName_bLobbild];
            }
            else
            {
                dt = new DataTable(TableName);

                // The column variable is named after variants but holds the base item ID, as the
                // column name shows.
                dcVariantenID = dt.Columns.Add(ColName_BasisArtikelID, typeof(int));
                dcBild = dt.Columns.Add(ColName_bLobbild, typeof(string));

                ds.Tables.Add(dt);
            }
            DataRow row = dt.NewRow();

            row[dcVariantenID] = basisartikel.ID;
            row[dcBild] = Convert.ToBase64String(basisartikel.ImageData);

            dt.Rows.Add(row);
        }
        #endregion
    }
}
