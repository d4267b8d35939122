/*
 * Moves the single objects of an order article position between a PositionsEinzelObjekt and a row
 * of a DataSet table. AddPositionsEinzelObjekt writes the row, creating the seventeen-column table
 * when the DataSet lacks it. It takes the owning position ID and the variant ID as arguments
 * rather than from the object. The constructor reads a row back into public fields. The four dates
 * travel as text: they are written through DbTools.DateTimeToDBValue into string columns and
 * parsed with Convert.ToDateTime on reading. Reader and writer share the ColName_ constants, so
 * column names match across the round trip.
 */
using System;
using System.Data;

using WaWi.Artikel.Lagerverwaltung;
using WaWi.Belege.Serials;

namespace WaWi.Belege.ImportExport
{
    public class PositionsEinzelObjektXML
    {
        public decimal fpEKP;
        public decimal fpMenge;
        public decimal fpVKP;
        public int BestellungArtikelObjektID;
        public int BestellungArtikelPositionenID;
        public int EtikettenProCharge;
        public int LagerplatzID;
        public int VariantenID;
        /// <summary>
        /// Date fields start at DateTime.MinValue, the same value the writer converts when a date
        /// object is null.
        /// </summary>
        public DateTime dateEinkauf = DateTime.MinValue;
        public DateTime dateHerstellung = DateTime.MinValue;
        public DateTime dateMHD = DateTime.MinValue;
        public DateTime dateVerfall = DateTime.MinValue;
        public string aBemerkungen = "";
        public string aBezeichnung = "";
        public string aCharge = "";
        public string aSerial = "";
        public string aVersion = "";
        public string aZeichnungsnummer = "";

        /// <summary>
        /// Fills the fields from row Index of DT using direct casts. A DBNull or a cell of another
        /// type throws InvalidCastException instead of leaving the defaults above, and an Index
        /// outside DT.Rows throws as well.
        /// </summary>
        public PositionsEinzelObjektXML(DataTable DT, int Index)
        {
            BestellungArtikelObjektID = (int)DT.Rows[Index][DT.Columns[ColName_BestellungArtikelObjektID]];
            BestellungArtikelPositionenID = (int)DT.Rows[Index][DT.Columns[ColName_BestellungArtikelPositionenID]];
            VariantenID = (int)DT.Rows[Index][DT.Columns[ColName_VariantenID]];
            aSerial = (string)DT.Rows[Index][DT.Columns[ColName_aSerial]];
            EtikettenProCharge = (int)DT.Rows[Index][DT.Columns[ColName_EtikettenProCharge]];
            aCharge = (string)DT.Rows[Index][DT.Columns[ColName_aCharge]];
            aZeichnungsnummer = (string)DT.Rows[Index][DT.Columns[ColName_aZeichnungsnummer]];
            aVersion = (string)DT.Rows[Index][DT.Columns[ColName_aVersion]];
            aBezeichnung = (string)DT.Rows[Index][DT.Columns[ColName_aBezeichnung]];
            aBemerkungen = (string)DT.Rows[Index][DT.Columns[ColName_aBemerkungen]];
            // Each date cell is cast to string before parsing, matching the string-typed date
            // columns created by AddPositionsEinzelObjekt. Convert.ToDateTime parses the text with
            // the current thread culture.
            dateHerstellung = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateHerstellung]]);
            dateMHD = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateMHD]]);
            dateVerfall = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateVerfall]]);
            dateEinkauf = Convert.ToDateTime((string)DT.Rows[Index][DT.Columns[ColName_dateEinkauf]]);
            // Price and quantity are read with a decimal cast, matching the decimal columns the
            // writer creates.
            fpEKP = (decimal)DT.Rows[Index][DT.Columns[ColName_fpEKP]];
            fpMenge = (decimal)DT.Rows[Index][DT.Columns[ColName_fpMenge]];
            LagerplatzID = (int)DT.Rows[Index][DT.Columns[ColName_LagerplatzID]];
        }

        /// <summary>
        /// Appends one row for Obj. BestellungArtikelPositionenID and VariantenID come from the
        /// caller, so the row is linked to whatever position and variant the caller names. No
        /// duplicate check is made, so calling twice with the same object adds two rows.
        /// </summary>
        public static void AddPositionsEinzelObjekt(DataSet DS, PositionsEinzelObjekt Obj, int BestellungArtikelPositionenID, int VariantenID)
        {
            DataTable DT;
            DataColumn Col_BestellungArtikelObjektID;
            DataColumn Col_BestellungArtikelPositionenID;
            DataColumn Col_VariantenID;
            DataColumn Col_aSerial;
            DataColumn Col_aCharge;
            DataColumn Col_EtikettenProCharge;
            DataColumn Col_aZeichnungsnummer;
            DataColumn Col_aVersion;
            DataColumn Col_aBezeichnung;
            DataColumn Col_aBemerkungen;
            DataColumn Col_dateHerstellung;
            DataColumn Col_dateMHD;
            DataColumn Col_dateVerfall;
            DataColumn Col_dateEinkauf;
            DataColumn Col_fpEKP;
            DataColumn Col_fpMenge;
            DataColumn Col_LagerplatzID;
            // When the table already exists, its columns are looked up by name, so it has to hold
            // all seventeen. Otherwise the table is built with fixed column types and added to DS,
            // which means only the first call per DataSet creates it.
            if (DS.Tables.Contains(TableName))
            {
                DT = DS.Tables[TableName];
                Col_BestellungArtikelObjektID = DT.Columns[ColName_BestellungArtikelObjektID];
                Col_BestellungArtikelPositionenID = DT.Columns[ColName_BestellungArtikelPositionenID];
                Col_VariantenID = DT.Columns[ColName_VariantenID];
                Col_aSerial = DT.Columns[ColName_aSerial];
                Col_aCharge = DT.Columns[ColName_aCharge];
                Col_EtikettenProCharge = DT.Columns[ColName_EtikettenProCharge];
                Col_aZeichnungsnummer = DT.Columns[ColName_aZeichnungsnummer];
                Col_aVersion = DT.Columns[ColName_aVersion];
                Col_aBezeichnung = DT.Columns[ColName_aBezeichnung];
                Col_aBemerkungen = DT.Columns[ColName_aBemerkungen];
                Col_dateHerstellung = DT.Columns[ColName_dateHerstellung];
                Col_dateMHD = DT.Columns[ColName_dateMHD];
                Col_dateVerfall = DT.Columns[ColName_dateVerfall];
                Col_dateEinkauf = DT.Columns[ColName_dateEinkauf];
                Col_fpEKP = DT.Columns[ColName_fpEKP];
                Col_fpMenge = DT.Columns[ColName_fpMenge];
                Col_LagerplatzID = DT.Columns[ColName_LagerplatzID];
            }
            else
            {
                DT = new DataTable(TableName);
                Col_BestellungArtikelObjektID = DT.Columns.Add(ColName_BestellungArtikelObjektID, typeof(int));
                Col_BestellungArtikelPositionenID = DT.Columns.Add(ColName_BestellungArtikelPositionenID, typeof(int));
                Col_VariantenID = DT.Columns.Add(ColName_VariantenID, typeof(int));
                Col_aSerial = DT.Columns.Add(ColName_aSerial, typeof(string));
                Col_aCharge = DT.Columns.Add(ColName_aCharge, typeof(string));
                Col_EtikettenProCharge = DT.Columns.Add(ColName_EtikettenProCharge, typeof(int));
                Col_aZeichnungsnummer = DT.Columns.Add(ColName_aZeichnungsnummer, typeof(string));
                Col_aVersion = DT.Columns.Add(ColName_aVersion, typeof(string));
                Col_aBezeichnung = DT.Columns.Add(ColName_aBezeichnung, typeof(string));
                Col_aBemerkungen = DT.Columns.Add(ColName_aBemerkungen, typeof(string));
                // The date columns are typed string, and the reader depends on this when it casts
                // each date cell to string before parsing.
                Col_dateHerstellung = DT.Columns.Add(ColName_dateHerstellung, typeof(string));
                Col_dateMHD = DT.Columns.Add(ColName_dateMHD, typeof(string));
                Col_dateVerfall = DT.Columns.Add(ColName_dateVerfall, typeof(string));
                Col_dateEinkauf = DT.Columns.Add(ColName_dateEinkauf, typeof(string));
                Col_fpEKP = DT.Columns.Add(ColName_fpEKP, typeof(decimal));
                Col_fpMenge = DT.Columns.Add(ColName_fpMenge, typeof(decimal));
                Col_LagerplatzID = DT.Columns.Add(ColName_LagerplatzID, typeof(int));
                DS.Tables.Add(DT);
            }

            DataRow row = DT.NewRow();

            // The object's own ID is written, while the position and variant IDs come from the
            // method arguments and not from Obj.
            row[Col_BestellungArtikelObjektID] = Obj.BestellungArtikelObjektID;
            row[Col_BestellungArtikelPositionenID] = BestellungArtikelPositionenID;
            row[Col_VariantenID] = VariantenID;
            row[Col_aSerial] = Obj.Serial;
            row[Col_aCharge] = Obj.Charge;
            row[Col_EtikettenProCharge] = Obj.EtikettenProCharge;
            row[Col_aZeichnungsnummer] = Obj.Zeichnungsnummer;
            row[Col_aVersion] = Obj.Version;
            row[Col_aBezeichnung] = Obj.Bezeichnung;
            row[Col_aBemerkungen] = Obj.Bemerkungen;
            // A null date object is replaced by DateTime.MinValue before conversion. A missing
            // date and a date of DateTime.MinValue therefore produce the same cell; for example,
            // an object without HerstellungsDatum is written exactly like one whose Datum is
            // MinValue.
            row[Col_dateHerstellung] = Obj.HerstellungsDatum == null ? DatabaseLibrary.DbTools.DateTimeToDBValue(DateTime.MinValue) : DatabaseLibrary.DbTools.DateTimeToDBValue(Obj.HerstellungsDatum.Datum);
            row[Col_dateVerfall] = Obj.VerfallsDatum == null ? DatabaseLibrary.DbTools.DateTimeToDBValue(DateTime.MinValue) : DatabaseLibrary.DbTools.DateTimeToDBValue(Obj.VerfallsDatum.Datum);
            row[Col_dateMHD] = Obj.MHD == null ? DatabaseLibrary.DbTools.DateTimeToDBValue(DateTime.MinValue) : DatabaseLibrary.DbTools.DateTimeToDBValue(Obj.MHD.Datum);
            row[Col_dateEinkauf] = Obj.EinkaufsDatum == null ? DatabaseLibrary.DbTools.DateTimeToDBValue(DateTime.MinValue) : DatabaseLibrary.DbTools.DateTimeToDBValue(Obj.EinkaufsDatum.Datum);
            // Purchase price and quantity go into decimal columns unchanged.
            row[Col_fpEKP] = Obj.EKP;
            row[Col_fpMenge] = Obj.Menge;
            // A missing storage location is written as ID 0, so every row carries an integer here
            // and the reader's int cast finds one.
            row[Col_LagerplatzID] = Obj.Lagerplatz == null ? 0 : Obj.Lagerplatz.ID;

            DT.Rows.Add(row);
        }

        /// <summary>
        /// Column names are the upper-cased schema names, shared by the writer and the constructor.
        /// </summary>
        public static readonly string ColName_aBemerkungen = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.aBemerkungen.ColumnName.ToUpper();
        public static readonly string ColName_aBezeichnung = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.aBezeichnung.ColumnName.ToUpper();
        public static readonly string ColName_aCharge = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.aCharge.ColumnName.ToUpper();
        public static readonly string ColName_aSerial = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.aSerial.ColumnName.ToUpper();
        public static readonly string ColName_aVersion = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.aVersion.ColumnName.ToUpper();
        public static readonly string ColName_aZeichnungsnummer = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.aZeichnungsnummer.ColumnName.ToUpper();
        public static readonly string ColName_BestellungArtikelObjektID = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.BestellungArtikelObjektID.ColumnName.ToUpper();
        public static readonly string ColName_BestellungArtikelPositionenID = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.BestellungArtikelPositionenID.ColumnName.ToUpper();
        public static readonly string ColName_dateEinkauf = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.dateEinkauf.ColumnName.ToUpper();
        public static readonly string ColName_dateHerstellung = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.dateHerstellung.ColumnName.ToUpper();
        /// <summary>
        /// Unlike the other names, the MHD column name is a fixed literal rather than one read from
        /// the schema.
        /// </summary>
        public static readonly string ColName_dateMHD = "DATEMHD";
        public static readonly string ColName_dateVerfall = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.dateVerfall.ColumnName.ToUpper();
        public static readonly string ColName_EtikettenProCharge = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.EtikettenProCharge.ColumnName.ToUpper();
        public static readonly string ColName_fpEKP = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.fpEKP.ColumnName.ToUpper();
        public static readonly string ColName_fpMenge = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.fpMenge.ColumnName.ToUpper();
        public static readonly string ColName_LagerplatzID = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.LagerplatzID.ColumnName.ToUpper();
        public static readonly string ColName_VariantenID = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.VariantenID.ColumnName.ToUpper();
        /// <summary>
        /// Table name, upper-cased like the columns. AddPositionsEinzelObjekt uses it to decide
        /// between reusing and creating the table.
        /// </summary>
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.Bestellungartikelobjekt.TableName.ToUpper();
    }
}
