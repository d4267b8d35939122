/*
 * Moves one base-article record between a Basisartikel object and a DataTable inside a DataSet, in
 * both directions, through one shared set of column-name constants. AddBasisArtikel writes: the
 * first time it is called for a DataSet it builds the table with typed columns and registers it,
 * and each call appends one row. The constructor reads: it takes a table with those same columns
 * and copies the row at a given index into public fields. Both directions rely on the same
 * encodings: most flags are Int32 0 or 1, dates are strings, and a null Steuerschlüssel object is
 * written as -1. A table passed to the constructor must therefore have exactly the column names
 * and cell types that AddBasisArtikel produces.
 */
using System;
using System.Data;

using Fenvito.Dal;

namespace WaWi.Artikel.Artikelstamm.ImportExportXML
{
    /// <summary>
    /// The only constructor takes a table and a row index, so every instance is filled from a table
    /// row.
    /// </summary>
    public class BasisArtikelXML
    {
        /// <summary>
        /// The table name and most column names come from the Fenvito.Dal schema and are
        /// upper-cased. The writer and the reader use the same constants, so renaming a schema
        /// column changes the exported name and the name the import expects together.
        /// </summary>
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.Basisartikel.TableName.ToUpper();
        public static readonly string ColName_BasisArtikelID = Fenvito.Dal.Schema.Tables.Basisartikel.BasisArtikelID.ColumnName.ToUpper();
        /// <summary>
        /// Names that start with an underscore are literal strings, not schema lookups. They stay
        /// fixed even if the schema changes, and both directions use them unchanged.
        /// </summary>
        public static readonly string ColName_StSchlVk = "_STSCHLVK";
        public static readonly string ColName_StSchlEk = "_STSCHLEK";
        public static readonly string ColName_KurzBeschrID = Fenvito.Dal.Schema.Tables.Basisartikel.KurzBeschrID.ColumnName.ToUpper();
        public static readonly string ColName_LangBeschrID = Fenvito.Dal.Schema.Tables.Basisartikel.LangbeschrID.ColumnName.ToUpper();
        public static readonly string ColName_aMatchCode = Fenvito.Dal.Schema.Tables.Basisartikel.aMatchCode.ColumnName.ToUpper();
        public static readonly string ColName_aZeichnungsnummer = Fenvito.Dal.Schema.Tables.Basisartikel.aZeichnungsnummer.ColumnName.ToUpper();
        public static readonly string ColName_aVersion = Fenvito.Dal.Schema.Tables.Basisartikel.aVersion.ColumnName.ToUpper();
        public static readonly string ColName_dateVersionVon = Fenvito.Dal.Schema.Tables.Basisartikel.dateVersionVon.ColumnName.ToUpper();
        public static readonly string ColName_fpVKMenge = Fenvito.Dal.Schema.Tables.Basisartikel.fpVKMenge.ColumnName.ToUpper();
        public static readonly string ColName_fpEKMenge = "_FPEKMENGE";
        public static readonly string ColName_aVKEinheit = "_AVKEINHEIT";
        public static readonly string ColName_aEKEinheit = "_AEKEINHEIT";
        /// <summary>
        /// This constant reads the schema column fpFaktorVKzuPPS. The constructor stores that
        /// column in fpFaktorVkZuPPS, and AddBasisArtikel fills it from FaktorLagerZuPPS.
        /// </summary>
        public static readonly string ColName_fpFaktorLagerZuPPS = Fenvito.Dal.Schema.Tables.Basisartikel.fpFaktorVKzuPPS.ColumnName.ToUpper();
        public static readonly string ColName_fpFaktorEkZuVk = "_FPFAKTOREKZUVK";
        /// <summary>
        /// This column holds a Boolean, unlike the other b-prefixed columns, which are Int32 0/1.
        /// It is read into the field bFaktorLagerZuEk.
        /// </summary>
        public static readonly string ColName_bFaktorVkZuEk = "_BFAKTORVKZUEK";
        public static readonly string ColName_PPSEinheitID = Fenvito.Dal.Schema.Tables.Basisartikel.PPSEinheitID.ColumnName.ToUpper();
        public static readonly string ColName_eSerienNrVerw = Fenvito.Dal.Schema.Tables.Basisartikel.eSerienNrVerw.ColumnName.ToUpper();
        public static readonly string ColName_eChargenNrVerw = Fenvito.Dal.Schema.Tables.Basisartikel.eChargenNrVerw.ColumnName.ToUpper();
        public static readonly string ColName_eZeichnungsNrVerw = Fenvito.Dal.Schema.Tables.Basisartikel.eZeichnungsNrVerw.ColumnName.ToUpper();
        public static readonly string ColName_eEKPSchema = Fenvito.Dal.Schema.Tables.Basisartikel.eEKPSchema.ColumnName.ToUpper();
        public static readonly string ColName_bArchiv = Fenvito.Dal.Schema.Tables.Basisartikel.bArchiv.ColumnName.ToUpper();
        public static readonly string ColName_bLoeschsperre = Fenvito.Dal.Schema.Tables.Basisartikel.bLoeschsperre.ColumnName.ToUpper();
        public static readonly string ColName_bAendersperre = Fenvito.Dal.Schema.Tables.Basisartikel.bAendersperre.ColumnName.ToUpper();
        public static readonly string ColName_bLoeschmarke = Fenvito.Dal.Schema.Tables.Basisartikel.bLoeschmarke.ColumnName.ToUpper();
        public static readonly string ColName_bNegativbestandWarnung = Fenvito.Dal.Schema.Tables.Basisartikel.bNegativbestandWarnung.ColumnName.ToUpper();
        public static readonly string ColName_bNegativbestandZulassen = Fenvito.Dal.Schema.Tables.Basisartikel.bNegativbestandZulassen.ColumnName.ToUpper();
        public static readonly string ColName_bVerfuegtbestandueberschreitenZulassen = Fenvito.Dal.Schema.Tables.Basisartikel.bVerfuegtbestandueberschreitenZulassen.ColumnName.ToUpper();
        public static readonly string ColName_bBestandfuehrung = Fenvito.Dal.Schema.Tables.Basisartikel.bBestandfuehrung.ColumnName.ToUpper();
        public static readonly string ColName_bMLFuehrung = Fenvito.Dal.Schema.Tables.Basisartikel.bMLFuehrung.ColumnName.ToUpper();
		/// <summary>
		/// This is the only column name that is neither upper-cased nor taken from the schema, so
		/// the column is named exactly bMHD. Both directions use this constant, so they still match
		/// each other.
		/// </summary>
		public static readonly string ColName_bMHD = "bMHD";
        public static readonly string ColName_bLagerplatzfuehrung = Fenvito.Dal.Schema.Tables.Basisartikel.bLagerplatzfuehrung.ColumnName.ToUpper();
        public static readonly string ColName_eBruttoNetto = Fenvito.Dal.Schema.Tables.Basisartikel.eBruttoNetto.ColumnName.ToUpper();
        public static readonly string ColName_dateAngelegt = Fenvito.Dal.Schema.Tables.Basisartikel.dateAngelegt.ColumnName.ToUpper();
        public static readonly string ColName_dateGeaendert = Fenvito.Dal.Schema.Tables.Basisartikel.dateGeaendert.ColumnName.ToUpper();
        public static readonly string ColName_bArtikelsperreEK = Fenvito.Dal.Schema.Tables.Basisartikel.bArtikelsperreEK.ColumnName.ToUpper();
        public static readonly string ColName_bArtikelsperreVK = Fenvito.Dal.Schema.Tables.Basisartikel.bArtikelsperreVK.ColumnName.ToUpper();
        public static readonly string ColName_bProvision = Fenvito.Dal.Schema.Tables.Basisartikel.bProvision.ColumnName.ToUpper();
        public static readonly string ColName_bPositionsrabatt = Fenvito.Dal.Schema.Tables.Basisartikel.bPositionsrabatt.ColumnName.ToUpper();
        public static readonly string ColName_bSkonto = Fenvito.Dal.Schema.Tables.Basisartikel.bSkonto.ColumnName.ToUpper();
        /// <summary>
        /// This reads the schema column bBoni. Both the field bKondition and the Basisartikel
        /// property KonditionenVerwenden go through this column.
        /// </summary>
        public static readonly string ColName_bKondition = Fenvito.Dal.Schema.Tables.Basisartikel.bBoni.ColumnName.ToUpper();
        public static readonly string ColName_aFakturahinweis = Fenvito.Dal.Schema.Tables.Basisartikel.aFakturahinweis.ColumnName.ToUpper();
        public static readonly string ColName_GarantieEK = Fenvito.Dal.Schema.Tables.Basisartikel.GarantieEK.ColumnName.ToUpper();
        public static readonly string ColName_GarantieVK = Fenvito.Dal.Schema.Tables.Basisartikel.GarantieVK.ColumnName.ToUpper();
        public static readonly string ColName_aWarenNr = Fenvito.Dal.Schema.Tables.Basisartikel.aWarenNr.ColumnName.ToUpper();
        public static readonly string ColName_eArtikelTyp = Fenvito.Dal.Schema.Tables.Basisartikel.eArtikelTyp.ColumnName.ToUpper();
        public static readonly string ColName_aBauform = Fenvito.Dal.Schema.Tables.Basisartikel.aBauform.ColumnName.ToUpper();
        public static readonly string ColName_bKalksperre = Fenvito.Dal.Schema.Tables.Basisartikel.bKalksperre.ColumnName.ToUpper();
        public static readonly string ColName_bWebshop = Fenvito.Dal.Schema.Tables.Basisartikel.bWebshop.ColumnName.ToUpper();

        /// <summary>
        /// Each field mirrors one column above. In this class only the constructor assigns them.
        /// </summary>
        public int BasisArtikelID;
        /// <summary>
        /// AddBasisArtikel writes -1 when the matching Steuerschlüssel object is null. After a
        /// round trip, a value of -1 here therefore means that object was absent at export.
        /// </summary>
        public decimal StSchlVk = -1;
        public decimal StSchlEk = -1;
        /// <summary>
        /// This is 0 when the export ran with Kurztext off. LangBeschrID is 0 when Langtext was
        /// off, because AddBasisArtikel then writes 0 instead of the real ID.
        /// </summary>
        public int KurzBeschrID;
        public int LangBeschrID;
        public string aMatchCode = "";
        public string aZeichnungsnummer = "";
        public string aVersion = "";
        /// <summary>
        /// DateTime.MinValue can also come back from a round trip. AddBasisArtikel writes
        /// DateTimeToDBValue(DateTime.MinValue) whenever the source date object is null.
        /// </summary>
        public DateTime dateVersionVon = DateTime.MinValue;
        public decimal fpVKMenge;
        public decimal fpEKMenge;
        /// <summary>
        /// The constructor trims these two unit strings and no others. Every other string keeps any
        /// surrounding whitespace.
        /// </summary>
        public string aVKEinheit = "";
        public string aEKEinheit = "";
        public decimal fpFaktorVkZuPPS;
        public decimal fpFaktorEkZuVk;
        /// <summary>
        /// This field is filled from the column named by ColName_bFaktorVkZuEk. The field name and
        /// the column name differ, but the writer fills that column from
        /// Basisartikel.bFaktorLagerZuEk.
        /// </summary>
        public bool bFaktorLagerZuEk;
        public int PPSEinheitID;
        public int eSerienNrVerw;
        public int eChargenNrVerw;
        public int eZeichnungsNrVerw;
        public int eEKPSchema;
        public bool bArchiv;
        public bool bLoeschsperre;
        public bool bAendersperre;
        public bool bLoeschmarke;
        public bool bNegativbestandWarnung;
        public bool bNegativbestandZulassen;
        public bool bVerfuegtbestandueberschreitenZulassen;
        public bool bBestandfuehrung;
        public bool bMLFuehrung;
        public bool bMHD;
        public bool bLagerplatzfuehrung;
        public int eBruttoNetto;
        public DateTime dateAngelegt = DateTime.MinValue;
        public DateTime dateGeaendert = DateTime.MinValue;
        public bool bArtikelsperreEK;
        public bool bArtikelsperreVK;
        public bool bProvision;
        public bool bPositionsrabatt;
        public bool bSkonto;
        public bool bKondition;
        public string aFakturahinweis = "";
        public int GarantieEK;
        public int GarantieVK;
        public string aWarenNr = "";
        public int eArtikelTyp;
        public string aBauform = "";
        public bool bKalksperre;
        public bool bWebshop;

        /// <summary>
        /// The constructor sets neither reference, so both stay null until something assigns them.
        /// </summary>
        public ArtikelXML ArtikelXML;
        public BasisartikelImageXML BasisartikelImageXML;

        /// <summary>
        /// Both flags start true, and nothing in this class changes them.
        /// </summary>
        public bool NeuerArtikel = true;
        public bool Ausgewählt = true;

        /// <summary>
        /// Reads row Index of DT by column name. Every cell is read with an unboxing cast, so each
        /// cell must hold exactly the type AddBasisArtikel gave its column. A DBNull or any other
        /// type throws InvalidCastException. A missing column gives a null DataColumn, which makes
        /// the row indexer throw. An Index outside Rows throws as well.
        /// </summary>
        public BasisArtikelXML(DataTable DT, int Index)
        {
            BasisArtikelID = (int)DT.Rows[Index][DT.Columns[ColName_BasisArtikelID]];
            // Decimal cells come back exactly as they were stored. A value of -1 here marks a null
            // Steuerschlüssel object at export.
            StSchlVk = (decimal)DT.Rows[Index][DT.Columns[ColName_StSchlVk]];
            StSchlEk = (decimal)DT.Rows[Index][DT.Columns[ColName_StSchlEk]];
            KurzBeschrID = (int)DT.Rows[Index][DT.Columns[ColName_KurzBeschrID]];
            LangBeschrID = (int)DT.Rows[Index][DT.Columns[ColName_LangBeschrID]];
            // String cells are taken as stored, except the two units below, which are trimmed.
            aMatchCode = (string)DT.Rows[Index][DT.Columns[ColName_aMatchCode]];
            aZeichnungsnummer = (string)DT.Rows[Index][DT.Columns[ColName_aZeichnungsnummer]];
            aVersion = (string)DT.Rows[Index][DT.Columns[ColName_aVersion]];
            // The date is stored as a string and parsed with Convert.ToDateTime, which uses the
            // current culture. A string that culture cannot parse throws FormatException, so the
            // export and the import must use compatible date formats.
            dateVersionVon = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateVersionVon]]);
            fpVKMenge = (decimal)DT.Rows[Index][DT.Columns[ColName_fpVKMenge]];
            fpEKMenge = (decimal)DT.Rows[Index][DT.Columns[ColName_fpEKMenge]];
            // Trim removes leading and trailing whitespace, so a stored unit of " kg " becomes
            // "kg" in the field.
            aVKEinheit = ((string)DT.Rows[Index][DT.Columns[ColName_aVKEinheit]]).Trim();
            aEKEinheit = ((string)DT.Rows[Index][DT.Columns[ColName_aEKEinheit]]).Trim();
            fpFaktorVkZuPPS = (decimal)DT.Rows[Index][DT.Columns[ColName_fpFaktorLagerZuPPS]];
            fpFaktorEkZuVk = (decimal)DT.Rows[Index][DT.Columns[ColName_fpFaktorEkZuVk]];
            // This cell is cast to bool instead of being compared with 1. AddBasisArtikel creates
            // this column as Boolean, not Int32.
            bFaktorLagerZuEk = (bool)DT.Rows[Index][DT.Columns[ColName_bFaktorVkZuEk]];
            PPSEinheitID = (int)DT.Rows[Index][DT.Columns[ColName_PPSEinheitID]];
            eSerienNrVerw = (int)DT.Rows[Index][DT.Columns[ColName_eSerienNrVerw]];
            eChargenNrVerw = (int)DT.Rows[Index][DT.Columns[ColName_eChargenNrVerw]];
            eZeichnungsNrVerw = (int)DT.Rows[Index][DT.Columns[ColName_eZeichnungsNrVerw]];
            eEKPSchema = (int)DT.Rows[Index][DT.Columns[ColName_eEKPSchema]];
            // For Int32 flags, only exactly 1 gives true; 0, 2 or -1 all give false. This matches
            // AddBasisArtikel, which writes only 1 or 0.
            bArchiv = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bArchiv]];
            bLoeschsperre = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bLoeschsperre]];
            bAendersperre = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bAendersperre]];
            bLoeschmarke = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bLoeschmarke]];
            bNegativbestandWarnung = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bNegativbestandWarnung]];
            bNegativbestandZulassen = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bNegativbestandZulassen]];
            bVerfuegtbestandueberschreitenZulassen = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bVerfuegtbestandueberschreitenZulassen]];
            bBestandfuehrung = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bBestandfuehrung]];
            bMLFuehrung = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bMLFuehrung]];
            // This lookup uses the mixed-case name bMHD, the same constant AddBasisArtikel uses to
            // create the column.
            bMHD = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bMHD]];
            bLagerplatzfuehrung = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bLagerplatzfuehrung]];
            // This is an Int32 read as is, not a flag, so it skips the 1 == test. The same applies
            // to the other e-prefixed values and the two Garantie values.
            eBruttoNetto = (int)DT.Rows[Index][DT.Columns[ColName_eBruttoNetto]];
            // This uses the same string-to-date parse as dateVersionVon. A null creation or change
            // date at export arrives here as DateTimeToDBValue of DateTime.MinValue.
            dateAngelegt = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateAngelegt]]);
            dateGeaendert = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateGeaendert]]);
            bArtikelsperreEK = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bArtikelsperreEK]];
            bArtikelsperreVK = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bArtikelsperreVK]];
            bProvision = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bProvision]];
            bPositionsrabatt = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bPositionsrabatt]];
            bSkonto = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bSkonto]];
            bKondition = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bKondition]];
            // This is empty when the export ran with Fakturahinweis false, because AddBasisArtikel
            // then writes an empty string.
            aFakturahinweis = (string)DT.Rows[Index][DT.Columns[ColName_aFakturahinweis]];
            GarantieEK = (int)DT.Rows[Index][DT.Columns[ColName_GarantieEK]];
            GarantieVK = (int)DT.Rows[Index][DT.Columns[ColName_GarantieVK]];
            aWarenNr = (string)DT.Rows[Index][DT.Columns[ColName_aWarenNr]];
            eArtikelTyp = (int)DT.Rows[Index][DT.Columns[ColName_eArtikelTyp]];
            aBauform = (string)DT.Rows[Index][DT.Columns[ColName_aBauform]];
            // The last two flags use the same rule as the others: only a stored 1 gives true.
            bKalksperre = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bKalksperre]];
            bWebshop = 1 == (int)DT.Rows[Index][DT.Columns[ColName_bWebshop]];
        }

        /// <summary>
        /// Appends one row built from Basisartikel to the table named TableName in DS, creating
        /// that table first if DS lacks it. The three bool parameters only decide whether the
        /// Fakturahinweis text and the two description IDs are exported; when one is off, an empty
        /// string or 0 is written instead. Nothing checks for an existing row with the same ID, so
        /// calling this twice for one article adds two rows.
        /// </summary>
        public static void AddBasisArtikel(DataSet DS, Basisartikel Basisartikel, bool Fakturahinweis, bool Kurztext, bool Langtext)
        {
            // Each column handle is resolved once, in one of the two branches below. The row is
            // then filled through DataColumn objects rather than repeated name lookups.
            DataTable table;
            DataColumn colBasisArtikelID;
            DataColumn colStSchlVk;
            DataColumn colStSchlEk;
            DataColumn colKurzBeschrID;
            DataColumn colLangBeschrID;
            DataColumn colMatchCode;
            DataColumn colZeichnungsnummer;
            DataColumn colVersion;
            DataColumn colVersionVon;
            DataColumn colVKMenge;
            DataColumn colEKMenge;
            DataColumn colVKEinheit;
            DataColumn colEKEinheit;
            DataColumn colFaktorLagerZuPPS;
            DataColumn colFaktorEkZuVk;
            DataColumn colFaktorVkZuEk;
            DataColumn colPPSEinheitID;
            DataColumn colSerienNrVerw;
            DataColumn colChargenNrVerw;
            DataColumn colZeichnungsNrVerw;
            DataColumn colEKPSchema;
            DataColumn colArchiv;
            DataColumn colLoeschsperre;
            DataColumn colAendersperre;
            DataColumn colLoeschmarke;
            DataColumn colNegativbestandWarnung;
            DataColumn colNegativbestandZulassen;
            DataColumn colVerfuegtbestandueberschreitenZulassen;
            DataColumn colBestandfuehrung;
            DataColumn colMLFuehrung;
            DataColumn colMHD;
            DataColumn colLagerplatzfuehrung;
            DataColumn colBruttoNetto;
            DataColumn colAngelegt;
            DataColumn colGeaendert;
            DataColumn colArtikelsperreEK;
            DataColumn colArtikelsperreVK;
            DataColumn colProvision;
            DataColumn colPositionsrabatt;
            DataColumn colSkonto;
            DataColumn colKondition;
            DataColumn colFakturahinweis;
            DataColumn colGarantieEK;
            DataColumn colGarantieVK;
            DataColumn colWarenNr;
            DataColumn colArtikelTyp;
            DataColumn colBauform;
            DataColumn colKalksperre;
            DataColumn colWebshop;

            // An existing table is reused as it is found, and its columns are looked up by name.
            // If a table of this name was made with other columns, a lookup yields null and the
            // row assignment below throws.
            if (DS.Tables.Contains(TableName))
            {
                table = DS.Tables[TableName];
                colBasisArtikelID = table.Columns[ColName_BasisArtikelID];
                colStSchlVk = table.Columns[ColName_StSchlVk];
                colStSchlEk = table.Columns[ColName_StSchlEk];
                colKurzBeschrID = table.Columns[ColName_KurzBeschrID];
                colLangBeschrID = table.Columns[ColName_LangBeschrID];
                colMatchCode = table.Columns[ColName_aMatchCode];
                colZeichnungsnummer = table.Columns[ColName_aZeichnungsnummer];
                colVersion = table.Columns[ColName_aVersion];
                colVersionVon = table.Columns[ColName_dateVersionVon];
                colVKMenge = table.Columns[ColName_fpVKMenge];
                colEKMenge = table.Columns[ColName_fpEKMenge];
                colVKEinheit = table.Columns[ColName_aVKEinheit];
                colEKEinheit = table.Columns[ColName_aEKEinheit];
                colFaktorLagerZuPPS = table.Columns[ColName_fpFaktorLagerZuPPS];
                colFaktorEkZuVk = table.Columns[ColName_fpFaktorEkZuVk];
                colFaktorVkZuEk = table.Columns[ColName_bFaktorVkZuEk];
                colPPSEinheitID = table.Columns[ColName_PPSEinheitID];
                colSerienNrVerw = table.Columns[ColName_eSerienNrVerw];
                colChargenNrVerw = table.Columns[ColName_eChargenNrVerw];
                colZeichnungsNrVerw = table.Columns[ColName_eZeichnungsNrVerw];
                colEKPSchema = table.Columns[ColName_eEKPSchema];
                colArchiv = table.Columns[ColName_bArchiv];
                colLoeschsperre = table.Columns[ColName_bLoeschsperre];
                colAendersperre = table.Columns[ColName_bAendersperre];
                colLoeschmarke = table.Columns[ColName_bLoeschmarke];
                colNegativbestandWarnung = table.Columns[ColName_bNegativbestandWarnung];
                colNegativbestandZulassen = table.Columns[ColName_bNegativbestandZulassen];
                colVerfuegtbestandueberschreitenZulassen = table.Columns[ColName_bVerfuegtbestandueberschreitenZulassen];
                colBestandfuehrung = table.Columns[ColName_bBestandfuehrung];
                colMLFuehrung = table.Columns[ColName_bMLFuehrung];
                colMHD = table.Columns[ColName_bMHD];
                colLagerplatzfuehrung = table.Columns[ColName_bLagerplatzfuehrung];
                colBruttoNetto = table.Columns[ColName_eBruttoNetto];
                colAngelegt = table.Columns[ColName_dateAngelegt];
                colGeaendert = table.Columns[ColName_dateGeaendert];
                colArtikelsperreEK = table.Columns[ColName_bArtikelsperreEK];
                colArtikelsperreVK = table.Columns[ColName_bArtikelsperreVK];
                colProvision = table.Columns[ColName_bProvision];
                colPositionsrabatt = table.Columns[ColName_bPositionsrabatt];
                colSkonto = table.Columns[ColName_bSkonto];
                colKondition = table.Columns[ColName_bKondition];
                colFakturahinweis = table.Columns[ColName_aFakturahinweis];
                colGarantieEK = table.Columns[ColName_GarantieEK];
                colGarantieVK = table.Columns[ColName_GarantieVK];
                colWarenNr = table.Columns[ColName_aWarenNr];
                colArtikelTyp = table.Columns[ColName_eArtikelTyp];
                colBauform = table.Columns[ColName_aBauform];
                colKalksperre = table.Columns[ColName_bKalksperre];
                colWebshop = table.Columns[ColName_bWebshop];
            }
            else
            {
                // These column types set what the constructor's casts expect. IDs, flags and
                // e-prefixed values are Int32, amounts and factors are Decimal, texts and dates
                // are String, and one factor flag is Boolean.
                table = new DataTable(TableName);
                colBasisArtikelID = table.Columns.Add(ColName_BasisArtikelID, typeof(System.Int32));
                colStSchlVk = table.Columns.Add(ColName_StSchlVk, typeof(System.Decimal));
                colStSchlEk = table.Columns.Add(ColName_StSchlEk, typeof(System.Decimal));
                colKurzBeschrID = table.Columns.Add(ColName_KurzBeschrID, typeof(System.Int32));
                colLangBeschrID = table.Columns.Add(ColName_LangBeschrID, typeof(System.Int32));
                colMatchCode = table.Columns.Add(ColName_aMatchCode, typeof(System.String));
                colZeichnungsnummer = table.Columns.Add(ColName_aZeichnungsnummer, typeof(System.String));
                colVersion = table.Columns.Add(ColName_aVersion, typeof(System.String));
                // Dates are stored as strings, not DateTime values, and are filled from
                // DateTimeToDBValue. The constructor parses them back with Convert.ToDateTime.
                colVersionVon = table.Columns.Add(ColName_dateVersionVon, typeof(System.String));
                colVKMenge = table.Columns.Add(ColName_fpVKMenge, typeof(System.Decimal));
                colEKMenge = table.Columns.Add(ColName_fpEKMenge, typeof(System.Decimal));
                colVKEinheit = table.Columns.Add(ColName_aVKEinheit, typeof(System.String));
                colEKEinheit = table.Columns.Add(ColName_aEKEinheit, typeof(System.String));
                colFaktorLagerZuPPS = table.Columns.Add(ColName_fpFaktorLagerZuPPS, typeof(System.Decimal));
                colFaktorEkZuVk = table.Columns.Add(ColName_fpFaktorEkZuVk, typeof(System.Decimal));
                colFaktorVkZuEk = table.Columns.Add(ColName_bFaktorVkZuEk, typeof(System.Boolean));
                colPPSEinheitID = table.Columns.Add(ColName_PPSEinheitID, typeof(System.Int32));
                colSerienNrVerw = table.Columns.Add(ColName_eSerienNrVerw, typeof(System.Int32));
                colChargenNrVerw = table.Columns.Add(ColName_eChargenNrVerw, typeof(System.Int32));
                colZeichnungsNrVerw = table.Columns.Add(ColName_eZeichnungsNrVerw, typeof(System.Int32));
                colEKPSchema = table.Columns.Add(ColName_eEKPSchema, typeof(System.Int32));
                // Flag columns are Int32 rather than Boolean, so the row holds 1 or 0 and the
                // constructor tests for 1.
                colArchiv = table.Columns.Add(ColName_bArchiv, typeof(System.Int32));
                colLoeschsperre = table.Columns.Add(ColName_bLoeschsperre, typeof(System.Int32));
                colAendersperre = table.Columns.Add(ColName_bAendersperre, typeof(System.Int32));
                colLoeschmarke = table.Columns.Add(ColName_bLoeschmarke, typeof(System.Int32));
                colNegativbestandWarnung = table.Columns.Add(ColName_bNegativbestandWarnung, typeof(System.Int32));
                colNegativbestandZulassen = table.Columns.Add(ColName_bNegativbestandZulassen, typeof(System.Int32));
                colVerfuegtbestandueberschreitenZulassen = table.Columns.Add(ColName_bVerfuegtbestandueberschreitenZulassen, typeof(System.Int32));
                colBestandfuehrung = table.Columns.Add(ColName_bBestandfuehrung, typeof(System.Int32));
                colMLFuehrung = table.Columns.Add(ColName_bMLFuehrung, typeof(System.Int32));
                colMHD = table.Columns.Add(ColName_bMHD, typeof(System.Int32));
                colLagerplatzfuehrung = table.Columns.Add(ColName_bLagerplatzfuehrung, typeof(System.Int32));
                colBruttoNetto = table.Columns.Add(ColName_eBruttoNetto, typeof(System.Int32));
                colAngelegt = table.Columns.Add(ColName_dateAngelegt, typeof(System.String));
                colGeaendert = table.Columns.Add(ColName_dateGeaendert, typeof(System.String));
                colArtikelsperreEK = table.Columns.Add(ColName_bArtikelsperreEK, typeof(System.Int32));
                colArtikelsperreVK = table.Columns.Add(ColName_bArtikelsperreVK, typeof(System.Int32));
                colProvision = table.Columns.Add(ColName_bProvision, typeof(System.Int32));
                colPositionsrabatt = table.Columns.Add(ColName_bPositionsrabatt, typeof(System.Int32));
                colSkonto = table.Columns.Add(ColName_bSkonto, typeof(System.Int32));
                colKondition = table.Columns.Add(ColName_bKondition, typeof(System.Int32));
                colFakturahinweis = table.Columns.Add(ColName_aFakturahinweis, typeof(System.String));
                colGarantieEK = table.Columns.Add(ColName_GarantieEK, typeof(System.Int32));
                colGarantieVK = table.Columns.Add(ColName_GarantieVK, typeof(System.Int32));
                colWarenNr = table.Columns.Add(ColName_aWarenNr, typeof(System.String));
                colArtikelTyp = table.Columns.Add(ColName_eArtikelTyp, typeof(System.Int32));
                colBauform = table.Columns.Add(ColName_aBauform, typeof(System.String));
                colKalksperre = table.Columns.Add(ColName_bKalksperre, typeof(System.Int32));
				colWebshop = table.Columns.Add(ColName_bWebshop, typeof(System.Int32));

                // The table joins DS only after all its columns exist, so later calls find it
                // complete through the Contains branch.
                DS.Tables.Add(table);
            }

            // NewRow gives a row with this table's columns that is not yet part of the table. If
            // an exception occurs while the row is being filled, the table is left unchanged,
            // because the row is added only at the end.
            DataRow R = table.NewRow();
            R[colBasisArtikelID] = Basisartikel.ID;
            // A null Steuerschlüssel object writes -1; otherwise its Steuersatz is written. For
            // example, a Steuersatz of 19 is stored as 19 in the Decimal column, and a null object
            // is stored as -1.
            R[colStSchlVk] = Basisartikel.SteuerschlüsselVK == null ? -1 : Basisartikel.SteuerschlüsselVK.Steuersatz;
            R[colStSchlEk] = Basisartikel.SteuerschlüsselEK == null ? -1 : Basisartikel.SteuerschlüsselEK.Steuersatz;
            // With Kurztext false, the ID is written as 0. The next line applies the same rule
            // with Langtext.
            R[colKurzBeschrID] = Kurztext ? Basisartikel.KurzBeschreibungID : 0;
            R[colLangBeschrID] = Langtext ? Basisartikel.LangBeschreibungID : 0;
            R[colMatchCode] = Basisartikel.Matchcode;
            R[colZeichnungsnummer] = Basisartikel.Zeichnungsnummer;
            R[colVersion] = Basisartikel.Version;
            // A null VersionVon writes DateTimeToDBValue(DateTime.MinValue); otherwise its Datum
            // is converted. The creation and change dates below use the same null handling.
            R[colVersionVon] = Basisartikel.VersionVon == null ? DatabaseLibrary.DbTools.DateTimeToDBValue(DateTime.MinValue) : DatabaseLibrary.DbTools.DateTimeToDBValue(Basisartikel.VersionVon.Datum);
            R[colVKMenge] = Basisartikel.VKMenge;
            R[colEKMenge] = Basisartikel.EKMenge;
            R[colVKEinheit] = Basisartikel.VKEinheit;
            R[colEKEinheit] = Basisartikel.EKEinheit;
            R[colFaktorLagerZuPPS] = Basisartikel.FaktorLagerZuPPS;
            // The column named for an Ek-to-Vk factor is filled from FaktorEkZuLagerZurAnzeige.
            // The constructor reads it back into fpFaktorEkZuVk.
            R[colFaktorEkZuVk] = Basisartikel.FaktorEkZuLagerZurAnzeige;
            // This is the one Boolean cell. It is written directly rather than as 1 or 0, matching
            // the column type chosen above.
            R[colFaktorVkZuEk] = Basisartikel.bFaktorLagerZuEk;
            // These related objects are dereferenced without null checks, unlike the
            // Steuerschlüssel and date objects. Each must be set, or a NullReferenceException ends
            // the call before the row is added.
            R[colPPSEinheitID] = Basisartikel.PPSEinheit.ID;
            R[colSerienNrVerw] = Basisartikel.SerienNrVerw.ID;
            R[colChargenNrVerw] = Basisartikel.ChargenNrVerw.ID;
            R[colZeichnungsNrVerw] = Basisartikel.ZeichnungsNrVerw.ID;
            R[colEKPSchema] = Basisartikel.EkpSchema.ID;
            // A flag becomes 1 only when the property compares equal to true; otherwise it is 0.
            // The constructor turns exactly 1 back into true.
            R[colArchiv] = Basisartikel.Archiv == true ? 1 : 0;
            R[colLoeschsperre] = Basisartikel.Löschsperre == true ? 1 : 0;
            R[colAendersperre] = Basisartikel.Änderungssperre == true ? 1 : 0;
            R[colLoeschmarke] = Basisartikel.Löschmarke == true ? 1 : 0;
            R[colNegativbestandWarnung] = Basisartikel.Negativbestandwarnung == true ? 1 : 0;
            R[colNegativbestandZulassen] = Basisartikel.NegativbestandZulassen == true ? 1 : 0;
            R[colVerfuegtbestandueberschreitenZulassen] = Basisartikel.VerfügtbestandüberschreitenZulassen == true ? 1 : 0;
            R[colBestandfuehrung] = Basisartikel.Bestandführung == true ? 1 : 0;
            R[colMLFuehrung] = Basisartikel.MLFührung == true ? 1 : 0;
            R[colMHD] = Basisartikel.MHD == true ? 1 : 0;
            R[colLagerplatzfuehrung] = Basisartikel.LagerplatzFührung == true ? 1 : 0;
            // Only the ID of the related object is stored, not the object itself. The constructor
            // reads it back as a plain int.
            R[colBruttoNetto] = Basisartikel.BruttoNetto.ID;
            // A null ErstellungsDatum or ÄnderungsDatum is written as
            // DateTimeToDBValue(DateTime.MinValue), just like VersionVon.
            R[colAngelegt] = Basisartikel.ErstellungsDatum == null ? DatabaseLibrary.DbTools.DateTimeToDBValue(DateTime.MinValue) : DatabaseLibrary.DbTools.DateTimeToDBValue(Basisartikel.ErstellungsDatum.Datum);
            R[colGeaendert] = Basisartikel.ÄnderungsDatum == null ? DatabaseLibrary.DbTools.DateTimeToDBValue(DateTime.MinValue) : DatabaseLibrary.DbTools.DateTimeToDBValue(Basisartikel.ÄnderungsDatum.Datum);
            R[colArtikelsperreEK] = Basisartikel.ArtikelSperreEK == true ? 1 : 0;
            R[colArtikelsperreVK] = Basisartikel.ArtikelSperreVK == true ? 1 : 0;
            R[colProvision] = Basisartikel.Provision == true ? 1 : 0;
            R[colPositionsrabatt] = Basisartikel.PositionsRabatt == true ? 1 : 0;
            R[colSkonto] = Basisartikel.Skonto == true ? 1 : 0;
            R[colKondition] = Basisartikel.KonditionenVerwenden == true ? 1 : 0;
            // With Fakturahinweis false, an empty string is written, so the text is left out of
            // the export.
            R[colFakturahinweis] = Fakturahinweis ? Basisartikel.Fakturahinweis : "";
            // The Garantie values are copied as they are, with no 0/1 conversion, and the
            // constructor reads them as plain ints.
            R[colGarantieEK] = Basisartikel.GarantieEK;
            R[colGarantieVK] = Basisartikel.GarantieVK;
            R[colWarenNr] = Basisartikel.WarenNummer;
            // Like the other related objects, ArtikelTyp is dereferenced directly, and only its ID
            // reaches the row.
            R[colArtikelTyp] = Basisartikel.ArtikelTyp.ID;
            R[colBauform] = Basisartikel.Bauform;
            R[colKalksperre] = Basisartikel.Kalkulationssperre == true ? 1 : 0;
			// The last flag uses the same 1 or 0 encoding as the others. The constructor maps it
			// back to the field bWebshop.
			R[colWebshop] = Basisartikel.Webshop == true ? 1 : 0;

            // The row enters the table only here, and each call adds exactly one row.
            table.Rows.Add(R);
        }
    }
}
