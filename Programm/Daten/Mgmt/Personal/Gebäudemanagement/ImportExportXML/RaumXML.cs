/*
 * Converts rooms to and from rows of a DataSet table. AddRaum writes one Raum per call as a new
 * row, and the constructor reads the row at a given index back into public fields. The table and
 * columns are found through the upper-cased static names declared at the top, which both sides
 * share. All AddRaum calls on one DataSet write into the same table.
 */
using System.Data;

namespace Daten.Mgmt.Personal.Gebäudemanagement.ImportExportXML
{
    /// <summary>
    /// One room row for XML import and export, using the upper-cased room table and column names.
    /// </summary>
    public class RaumXML
    {
        #region fields
        /// <summary>
        /// These are declared before the instance fields, but static readonly initializers run
        /// before the constructor first uses them, so their place in the file does not matter.
        /// </summary>
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.RaeumeTable.TableName.ToUpper();
        public static readonly string ColName_RaumID = Fenvito.Dal.Schema.Tables.RaeumeTable.RaumID.ColumnName.ToUpper();
        public static readonly string ColName_Bezeichnung = Fenvito.Dal.Schema.Tables.RaeumeTable.aBezeichnung.ColumnName.ToUpper();
        public static readonly string ColName_Kennzeichen = Fenvito.Dal.Schema.Tables.RaeumeTable.aKennzeichen.ColumnName.ToUpper();
        public static readonly string ColName_GebaeudebereichID = Fenvito.Dal.Schema.Tables.RaeumeTable.GebaeudebereichID.ColumnName.ToUpper();
        public static readonly string ColName_BerechtigungsID = Fenvito.Dal.Schema.Tables.RaeumeTable.BerechtigungsID.ColumnName.ToUpper();
        #endregion

        public int RaumID;
        public int GebaeudebereichID;
        public int BerechtigungsID;
        public SchliessberechtigungXML BerechtigungXML;

        public string Bezeichnung = "";
        public string Kennzeichen = "";

        public bool Ausgewählt = true;

        /// <summary>
        /// DBNull in the text columns becomes an empty string; ID columns must hold ints.
        /// </summary>
        public RaumXML(DataTable dt, int index)
        {
            this.RaumID = (int)dt.Rows[index][dt.Columns[RaumXML.ColName_RaumID]];
            this.Bezeichnung = dt.Rows[index][dt.Columns[RaumXML.ColName_Bezeichnung]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[RaumXML.ColName_Bezeichnung]];
            this.Kennzeichen = dt.Rows[index][dt.Columns[RaumXML.ColName_Kennzeichen]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[RaumXML.ColName_Kennzeichen]];
            this.GebaeudebereichID = (int)dt.Rows[index][dt.Columns[RaumXML.ColName_GebaeudebereichID]];
            // BerechtigungXML stays null, because the constructor fills only the table's five
            // columns.
            this.BerechtigungsID = (int)dt.Rows[index][dt.Columns[RaumXML.ColName_BerechtigungsID]];
        }

        /// <summary>
        /// Appends one room row; the table is created only when the set lacks it.
        /// </summary>
        public static void AddRaum(DataSet ds, Raum raum)
        {
            DataTable dt;
            DataColumn RaumID, Bezeichnung, Kennzeichen, GebaeudebereichID, BerechtigungsID;

            // Contains checks the table name only. An existing table with that name must already
            // have all five columns, or a lookup below yields null and the row assignment throws.
            if(ds.Tables.Contains(RaumXML.TableName))
            {
                dt = ds.Tables[RaumXML.TableName];

                // The unqualified ColName_ fields here are the same static names as the
                // RaumXML.ColName_ fields used in the constructor.
                RaumID = dt.Columns[ColName_RaumID];
                Bezeichnung = dt.Columns[ColName_Bezeichnung];
                Kennzeichen = dt.Columns[ColName_Kennzeichen];
                GebaeudebereichID = dt.Columns[ColName_GebaeudebereichID];
                BerechtigungsID = dt.Columns[ColName_BerechtigungsID];
            }
            else 
            {
                dt = new DataTable(RaumXML.TableName);

                // Column types match the casts in the constructor: int for the IDs, string for the
                // texts.
                RaumID = dt.Columns.Add(ColName_RaumID, typeof(int));
                Bezeichnung = dt.Columns.Add(ColName_Bezeichnung, typeof(string));
                Kennzeichen = dt.Columns.Add(ColName_Kennzeichen, typeof(string));
                GebaeudebereichID = dt.Columns.Add(ColName_GebaeudebereichID, typeof(int));
                BerechtigungsID = dt.Columns.Add(ColName_BerechtigungsID,typeof(int));
                ds.Tables.Add(dt);
            }
            
            DataRow dr = dt.NewRow();

            
            // The created table has no key, so the same room added twice appears as two rows.
            dr[RaumID] = raum.ID;
            dr[Bezeichnung] = raum.Bezeichnung;
            dr[Kennzeichen] = raum.Kennzeichen;
            // A room without a building area is written with ID 0.
            dr[GebaeudebereichID] = raum.Gebäudebereich != null ? raum.Gebäudebereich.ID : 0;
            // AddRaum writes only this ID, not the permission row itself; that row has its own
            // table, written by SchliessberechtigungXML.AddSchliessberechtigung.
            dr[BerechtigungsID] = raum.BerechtigungsID;
            
            dt.Rows.Add(dr);
        }
    }
}
