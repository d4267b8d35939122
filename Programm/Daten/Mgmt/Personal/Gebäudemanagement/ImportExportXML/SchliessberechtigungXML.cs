/*
 * Converts locking permissions to and from rows of a DataSet table. AddSchliessberechtigung
 * appends one row per non-null permission, and the constructor reads the row at a given index back
 * into plain fields. Both use the same upper-cased static names to find the table and its columns.
 * Several writes into one DataSet share one table. The building, area and room row types carry a
 * field of this type next to their own BerechtigungsID.
 */
using System.Data;

namespace Daten.Mgmt.Personal.Gebäudemanagement.ImportExportXML
{
    /// <summary>
    /// One locking-permission row for XML import and export, keyed by BerechtigungsID and the
    /// facility ID and type.
    /// </summary>
    public class SchliessberechtigungXML
    {        
        /// <summary>
        /// On export this holds sb.ID, the same ID a Tür takes as its BerechtigungsID.
        /// </summary>
        public int BerechtigungsID;
        public int AnlagenID;
        public string Bezeichnung = "";
        public string Kennzeichen = "";
        public string AnlagenTyp = "";

        /// <summary>
        /// Unlike the text fields, AnlagenTyp is cast directly, so DBNull there throws.
        /// </summary>
        public SchliessberechtigungXML(DataTable dt, int index)
        {            
            // Kennzeichen is read before Bezeichnung here, unlike in the other row types; the
            // order does not matter because each cell is read by column name.
            this.BerechtigungsID = (int)dt.Rows[index][dt.Columns[ColName_BerechtigungsID]];
            this.Kennzeichen = dt.Rows[index][dt.Columns[ColName_Kennzeichen]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[ColName_Kennzeichen]];
            this.Bezeichnung = dt.Rows[index][dt.Columns[ColName_Bezeichnung]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[ColName_Bezeichnung]];     
            // AnlagenID must hold an int value; DBNull throws, as it does for the other ID column.
            this.AnlagenID = (int)dt.Rows[index][dt.Columns[ColName_AnlagenID]];
            this.AnlagenTyp = (string)dt.Rows[index][dt.Columns[ColName_AnlagenTyp]];                       
        }
        
        /// <summary>
        /// Upper-cased from the schema table names, like the other row types, so every table in the
        /// exported DataSet follows one naming style.
        /// </summary>
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.SchliessberechtigungenTable.TableName.ToUpper();
        public static readonly string ColName_BerechtigungsID = Fenvito.Dal.Schema.Tables.SchliessberechtigungenTable.BerechtigungsID.ColumnName.ToUpper();
        public static readonly string ColName_Bezeichnung = Fenvito.Dal.Schema.Tables.SchliessberechtigungenTable.aBezeichnung.ColumnName.ToUpper();
        public static readonly string ColName_Kennzeichen = Fenvito.Dal.Schema.Tables.SchliessberechtigungenTable.aKennzeichen.ColumnName.ToUpper();
        public static readonly string ColName_AnlagenID = Fenvito.Dal.Schema.Tables.SchliessberechtigungenTable.AnlagenID.ColumnName.ToUpper();
        public static readonly string ColName_AnlagenTyp = Fenvito.Dal.Schema.Tables.SchliessberechtigungenTable.AnlagenTyp.ColumnName.ToUpper();                       
        /// <summary>
        /// A null permission adds nothing and does not create the table either.
        /// </summary>
        public static void AddSchliessberechtigung(DataSet ds, Schließberechtigung sb )
        {
            if(sb == null)
            {
                return;
            }
            DataTable dt;
            DataColumn BerechtigungsID, Bezeichnung, Kennzeichen, AnlagenID, AnlagenTyp;

            // Lookups in an existing table assume all five columns exist. A missing column gives
            // null, and the assignment below throws.
            if(ds.Tables.Contains(SchliessberechtigungXML.TableName))
            {
                dt = ds.Tables[SchliessberechtigungXML.TableName];
                               
                BerechtigungsID = dt.Columns[ColName_BerechtigungsID];
                Bezeichnung = dt.Columns[ColName_Bezeichnung];
                Kennzeichen = dt.Columns[ColName_Kennzeichen];
                AnlagenID = dt.Columns[ColName_AnlagenID];
                AnlagenTyp = dt.Columns[ColName_AnlagenTyp];                                  
            }
            else 
            {
                // Created on the first permission written, with the same upper-cased column names
                // the reader expects.
                dt = new DataTable(SchliessberechtigungXML.TableName);
                              
                // Column types match the constructor's casts: int for the two IDs, string for the
                // three texts.
                BerechtigungsID = dt.Columns.Add(ColName_BerechtigungsID, typeof(int));
                Bezeichnung = dt.Columns.Add(ColName_Bezeichnung, typeof(string));
                Kennzeichen = dt.Columns.Add(ColName_Kennzeichen, typeof(string));
                AnlagenID = dt.Columns.Add(ColName_AnlagenID, typeof(int));
                AnlagenTyp = dt.Columns.Add(ColName_AnlagenTyp, typeof(string));                                
                ds.Tables.Add(dt);
            }

            // A permission already in the table is not detected, so writing the same sb twice
            // gives two rows.
            DataRow dr = dt.NewRow();

            dr[BerechtigungsID] = sb.ID;
            dr[Bezeichnung] = sb.Bezeichnung;
            dr[Kennzeichen] = sb.Kennzeichen;
            // AnlagenID and AnlagenTyp together name what the permission belongs to; Tür.Delete
            // selects database permission rows by these same two columns.
            dr[AnlagenID] = sb.SchließanlagenID;
            dr[AnlagenTyp] = sb.SchließanlagenTyp;                           
                        
            // Only here does the row join the table.
            dt.Rows.Add(dr);
        }
    }
}
