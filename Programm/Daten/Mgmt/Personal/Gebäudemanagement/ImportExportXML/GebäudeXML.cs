/*
 * Converts buildings to and from rows of a DataSet table. The static AddGebäude writes one Gebäude
 * per call as a new row, and the constructor reads the row at a given index back into public
 * fields. Both sides find the table and its columns through the same upper-cased static names.
 * Repeated AddGebäude calls on one DataSet share one table. Neither method sets BerechtigungXML or
 * Ausgewählt, which have no column.
 */
using System.Data;

namespace Daten.Mgmt.Personal.Gebäudemanagement.ImportExportXML
{
    /// <summary>
    /// One building row for XML import and export, named like the gebaeude table in upper case.
    /// </summary>
    public class GebäudeXML
    {
        public int GebaeudeID;
        public int StandortID;
        public int BerechtigungsID;
        public SchliessberechtigungXML BerechtigungXML;

        public string Bezeichnung = "";
        public string Kennzeichen = "";
        public string Straße = "";

        public bool Ausgewählt = true;

        /// <summary>
        /// Text columns holding DBNull read as empty strings; the ID columns must be filled.
        /// </summary>
        public GebäudeXML(DataTable dt, int index)
        {
            // The ID cells are cast straight to int, so the column must be typed int. A cell
            // holding a string throws InvalidCastException, just as DBNull does.
            this.GebaeudeID = (int)dt.Rows[index][dt.Columns[GebäudeXML.ColName_GebaeudeID]];
            // Each text cell is read twice, first compared to DBNull and then cast, so any value
            // that is not a string throws.
            this.Bezeichnung = dt.Rows[index][dt.Columns[GebäudeXML.ColName_Bezeichnung]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[GebäudeXML.ColName_Bezeichnung]];
            this.Kennzeichen = dt.Rows[index][dt.Columns[GebäudeXML.ColName_Kennzeichen]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[GebäudeXML.ColName_Kennzeichen]];
            this.StandortID = (int)dt.Rows[index][dt.Columns[GebäudeXML.ColName_StandortID]];
            this.Straße = dt.Rows[index][dt.Columns[GebäudeXML.ColName_Straße]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[GebäudeXML.ColName_Straße]];
            
            this.BerechtigungsID = (int)dt.Rows[index][dt.Columns[GebäudeXML.ColName_BerechtigungsID]];
        }

        /// <summary>
        /// These names are upper-cased once, at type initialization, using the current culture.
        /// Writer and reader both look up tables and columns through them.
        /// </summary>
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.GebaeudeTable.TableName.ToUpper();
        public static readonly string ColName_GebaeudeID = Fenvito.Dal.Schema.Tables.GebaeudeTable.GebaeudeID.ColumnName.ToUpper();
        public static readonly string ColName_Bezeichnung = Fenvito.Dal.Schema.Tables.GebaeudeTable.aBezeichnung.ColumnName.ToUpper();
        public static readonly string ColName_Kennzeichen = Fenvito.Dal.Schema.Tables.GebaeudeTable.aKennzeichen.ColumnName.ToUpper();
        public static readonly string ColName_StandortID = Fenvito.Dal.Schema.Tables.GebaeudeTable.StandortID.ColumnName.ToUpper();
        public static readonly string ColName_Straße = Fenvito.Dal.Schema.Tables.GebaeudeTable.Straße.ColumnName.ToUpper();
        public static readonly string ColName_BerechtigungsID = Fenvito.Dal.Schema.Tables.GebaeudeTable.BerechtigungsID.ColumnName.ToUpper();

        /// <summary>
        /// Appends one building row, building the table and columns only on the first call.
        /// </summary>
        public static void AddGebäude(DataSet ds, Gebäude g)
        {
            DataTable dt;
            DataColumn GebaeudeID, Bezeichnung, Kennzeichen, StandortID, Straße, BerechtigungsID;

            // If a table of this name already exists, its columns are fetched by name. A missing
            // column yields null, and the matching row assignment below throws.
            if(ds.Tables.Contains(GebäudeXML.TableName))
            {
                dt = ds.Tables[GebäudeXML.TableName];

                GebaeudeID = dt.Columns[GebäudeXML.ColName_GebaeudeID];
                Bezeichnung = dt.Columns[GebäudeXML.ColName_Bezeichnung];
                Kennzeichen = dt.Columns[GebäudeXML.ColName_Kennzeichen];
                StandortID = dt.Columns[GebäudeXML.ColName_StandortID];
                Straße = dt.Columns[GebäudeXML.ColName_Straße];
                BerechtigungsID = dt.Columns[GebäudeXML.ColName_BerechtigungsID];
            }
            else 
            {
                // On the first call for this DataSet, the table gets its typed columns before any
                // row is created, since NewRow takes its shape from them.
                dt = new DataTable(GebäudeXML.TableName);

                GebaeudeID = dt.Columns.Add(GebäudeXML.ColName_GebaeudeID, typeof(int));
                Bezeichnung = dt.Columns.Add(GebäudeXML.ColName_Bezeichnung, typeof(string));
                Kennzeichen = dt.Columns.Add(GebäudeXML.ColName_Kennzeichen, typeof(string));
                StandortID = dt.Columns.Add(GebäudeXML.ColName_StandortID, typeof(int));
                Straße = dt.Columns.Add(GebäudeXML.ColName_Straße, typeof(string));
                BerechtigungsID = dt.Columns.Add(GebäudeXML.ColName_BerechtigungsID,typeof(int));
                ds.Tables.Add(dt);
            }
            
            DataRow dr = dt.NewRow();

            // The table built here has no key, so adding the same building twice gives two rows
            // with equal GebaeudeID.
            dr[GebaeudeID] = g.ID;
            dr[Bezeichnung] = g.Bezeichnung;
            dr[Kennzeichen] = g.Kennzeichen;
            // A building without a site is written with StandortID 0.
            dr[StandortID] = g.Standort != null ? g.Standort.ID : 0; 
            dr[Straße] = g.Straße;
            dr[BerechtigungsID] = g.BerechtigungsID;                        
            
            // The row belongs to the table only after this Add; NewRow alone writes nothing into
            // it.
            dt.Rows.Add(dr);
        }
    }
}
