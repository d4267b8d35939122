/*
 * Maps doors between their in-memory objects and an upper-cased DataSet table for XML import and
 * export, following the same pattern as the location mapping. AddTür appends one row per call and
 * creates the table with its five typed columns only when the DataSet does not have it yet. The
 * constructor rebuilds a door from one row, using the same static column names, so both directions
 * always agree on the layout.
 */
using System;
using System.Data;
using DatabaseLibrary.Dal;

namespace Daten.Mgmt.Personal.Gebäudemanagement.ImportExportXML
{
    public class TürXML
    {

        /// <summary>
        /// Upper-casing here fixes one spelling for both the writer and the reader of the table.
        /// </summary>
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.TuerenTable.TableName.ToUpper();
        public static readonly string ColName_TuerID = Fenvito.Dal.Schema.Tables.TuerenTable.TuerID.ColumnName.ToUpper();
        public static readonly string ColName_Bezeichnung = Fenvito.Dal.Schema.Tables.TuerenTable.aBezeichnung.ColumnName.ToUpper();
        public static readonly string ColName_Kennzeichen = Fenvito.Dal.Schema.Tables.TuerenTable.aKennzeichen.ColumnName.ToUpper();
        public static readonly string ColName_RaumID = Fenvito.Dal.Schema.Tables.TuerenTable.RaumID.ColumnName.ToUpper();
        public static readonly string ColName_BerechtigungsID = Fenvito.Dal.Schema.Tables.TuerenTable.BerechtigungsID.ColumnName.ToUpper();

        [ZephirIgnore]
        public int TürID;
        [ZephirIgnore]
        public int RaumID;
        [ZephirIgnore]
        public int BerechtigungsID;
        [ZephirIgnore]
        public SchliessberechtigungXML BerechtigungXML;
        [ZephirIgnore]
        public String Bezeichnung = "";
        [ZephirIgnore]
        public String Kennzeichen = "";
        /// <summary>
        /// True for every door built from a row; nothing in this class resets it.
        /// </summary>
        [ZephirIgnore]
        public bool Ausgewählt = true;

        /// <summary>
        /// Unlike the location mapping, BerechtigungsID is cast directly here, so a DBNull in that
        /// column throws; only the two text columns fall back to "".
        /// </summary>
        public TürXML(DataTable dt, int index)
        {
            TürID = (int)dt.Rows[index][dt.Columns[ColName_TuerID]];
            Bezeichnung = dt.Rows[index][dt.Columns[ColName_Bezeichnung]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[ColName_Bezeichnung]];
            Kennzeichen = dt.Rows[index][dt.Columns[ColName_Kennzeichen]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[ColName_Kennzeichen]];
            RaumID = (int)dt.Rows[index][dt.Columns[ColName_RaumID]];
            // AddTür always writes tür.BerechtigungsID, so rows it produced carry an int in this
            // column.
            BerechtigungsID = (int)dt.Rows[index][dt.Columns[ColName_BerechtigungsID]];
        }

        /// <summary>
        /// Convert a Tür object to a DataRow and Add the DataRow to a existing or new DataTable in desired DataSet
        /// </summary>
        public static void AddTür(DataSet ds, Tür tür)
        {
            System.Data.DataTable dataTable = null;
            System.Data.DataColumn TürID;
            System.Data.DataColumn Bezeichnung;
            System.Data.DataColumn Kennzeichen;
            System.Data.DataColumn RaumID;
            System.Data.DataColumn BerechtigungsID;
            // When the table already exists, its columns are looked up by name, so a table created
            // elsewhere must use these exact column names.
            if (ds.Tables.Contains(TableName))
            {
                dataTable = ds.Tables[TableName];
                TürID = dataTable.Columns[ColName_TuerID];
                Bezeichnung = dataTable.Columns[ColName_Bezeichnung];
                Kennzeichen = dataTable.Columns[ColName_Kennzeichen];
                RaumID = dataTable.Columns[ColName_RaumID];
                BerechtigungsID = dataTable.Columns[ColName_BerechtigungsID];
            }
            else
            {
                dataTable = new System.Data.DataTable(TableName);
                TürID = dataTable.Columns.Add(ColName_TuerID, typeof(int));
                Bezeichnung = dataTable.Columns.Add(ColName_Bezeichnung, typeof(string));
                Kennzeichen = dataTable.Columns.Add(ColName_Kennzeichen, typeof(string));
                RaumID = dataTable.Columns.Add(ColName_RaumID, typeof(int));
                BerechtigungsID = dataTable.Columns.Add(ColName_BerechtigungsID, typeof(int));
                ds.Tables.Add(dataTable);
            }

            var dataRow = dataTable.NewRow();
            dataRow[TürID] = tür.ID;
            dataRow[Bezeichnung] = tür.Bezeichnung;
            dataRow[Kennzeichen] = tür.Kennzeichen;
            // A door without a room is stored as RaumID 0, which keeps the constructor's int cast
            // from failing on read-back.
            dataRow[RaumID] = tür.Raum != null ? tür.Raum.ID : 0;
            dataRow[BerechtigungsID] = tür.BerechtigungsID;
            dataTable.Rows.Add(dataRow);
        }
    }
}
