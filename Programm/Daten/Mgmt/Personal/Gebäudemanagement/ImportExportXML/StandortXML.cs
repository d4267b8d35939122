/*
 * Maps building-management locations between their in-memory objects and the upper-cased columns
 * of a DataSet table used for XML import and export. The static name fields are shared by both
 * directions, so the constructor reads exactly the columns that AddStandort writes. AddStandort
 * appends one row per call and creates the table and its five typed columns only on the first call
 * for a DataSet. The constructor then rebuilds an entry from one row of such a table, with empty
 * text and ID 0 standing in for database nulls.
 */
using System;
using System.Data;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.Base;

namespace Daten.Mgmt.Personal.Gebäudemanagement.ImportExportXML
{
    public class StandortXML
    {
        /// <summary>
        /// All names are upper-cased once at type load, so reading and writing always use the same
        /// spelling regardless of the schema's casing.
        /// </summary>
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.StandorteTable.TableName.ToUpper();
        public static readonly string ColName_StandortID = Fenvito.Dal.Schema.Tables.StandorteTable.StandortID.ColumnName.ToUpper();
        public static readonly string ColName_Bezeichnung = Fenvito.Dal.Schema.Tables.StandorteTable.aBezeichnung.ColumnName.ToUpper();
        public static readonly string ColName_Kennzeichen = Fenvito.Dal.Schema.Tables.StandorteTable.aKennzeichen.ColumnName.ToUpper();
        public static readonly string ColName_OrtID = Fenvito.Dal.Schema.Tables.StandorteTable.OrtID.ColumnName.ToUpper();
        public static readonly string ColName_BerechtigungsID = Fenvito.Dal.Schema.Tables.StandorteTable.BerechtigungsID.ColumnName.ToUpper();

        [ZephirIgnore]
        public int StandortID;
        [ZephirIgnore]
        public int OrtID;
        [ZephirIgnore]
        public int BerechtigungsID;
        [ZephirIgnore]
        public SchliessberechtigungXML BerechtigungXML;
        [ZephirIgnore]
        public String Bezeichnung = "";
        [ZephirIgnore]
        public String Kennzeichen = "";
        /// <summary>
        /// Starts as true for every entry built from a row; the constructor never changes it.
        /// </summary>
        [ZephirIgnore]
        public bool Ausgewählt = true;

        /// <summary>
        /// Reads row index of dt; StandortID and OrtID must be non-null ints, because the direct
        /// cast throws on DBNull, while the two texts fall back to "" and BerechtigungsID falls
        /// back to 0.
        /// </summary>
        public StandortXML(DataTable dt, int index)
        {
            StandortID = (int)dt.Rows[index][dt.Columns[ColName_StandortID]];
            Bezeichnung = dt.Rows[index][dt.Columns[ColName_Bezeichnung]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[ColName_Bezeichnung]];
            Kennzeichen = dt.Rows[index][dt.Columns[ColName_Kennzeichen]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[ColName_Kennzeichen]];
            OrtID = (int)dt.Rows[index][dt.Columns[ColName_OrtID]];
            BerechtigungsID = dt.Rows[index][dt.Columns[ColName_BerechtigungsID]] == System.DBNull.Value ? 0 : (int)dt.Rows[index][dt.Columns[ColName_BerechtigungsID]];
        }

        /// <summary>
        /// Convert a Standort object to a DataRow and Add the DataRow to a existing or new DataTable in desired DataSet
        /// </summary>
        public static void AddStandort(DataSet ds, Standort standort)
        {
            System.Data.DataTable dataTable = null;
            System.Data.DataColumn StandortID;
            System.Data.DataColumn Bezeichnung;
            System.Data.DataColumn Kennzeichen;
            System.Data.DataColumn OrtID;
            System.Data.DataColumn BerechtigungsID;
            // Reuses the existing table so repeated calls collect all locations in one table
            // instead of adding a second table with the same name.
            if (ds.Tables.Contains(TableName))
            {
                dataTable = ds.Tables[TableName];
                StandortID = dataTable.Columns[ColName_StandortID];
                Bezeichnung = dataTable.Columns[ColName_Bezeichnung];
                Kennzeichen = dataTable.Columns[ColName_Kennzeichen];
                OrtID = dataTable.Columns[ColName_OrtID];
                BerechtigungsID = dataTable.Columns[ColName_BerechtigungsID];
            }
            else
            {
                // First call for this DataSet: the column order and types here define the layout
                // the constructor expects later.
                dataTable = new System.Data.DataTable(TableName);
                StandortID = dataTable.Columns.Add(ColName_StandortID, typeof(int));
                Bezeichnung = dataTable.Columns.Add(ColName_Bezeichnung, typeof(string));
                Kennzeichen = dataTable.Columns.Add(ColName_Kennzeichen, typeof(string));
                OrtID = dataTable.Columns.Add(ColName_OrtID, typeof(int));
                BerechtigungsID = dataTable.Columns.Add(ColName_BerechtigungsID, typeof(int));
                ds.Tables.Add(dataTable);
            }

            var dataRow = dataTable.NewRow();
            dataRow[StandortID] = standort.ID;
            dataRow[Bezeichnung] = standort.Bezeichnung;
            dataRow[Kennzeichen] = standort.Kennzeichen;
            // A location without a place is written as OrtID 0 rather than DBNull, so reading it
            // back yields 0 and the constructor's int cast does not fail.
            dataRow[OrtID] = standort.Ort == null ? 0 : standort.Ort.ID;
            dataRow[BerechtigungsID] = standort.BerechtigungsID;
            dataTable.Rows.Add(dataRow);
        }
    }
}
