/*
 * Copies building-area records between a DataSet table and objects. The constructor reads one row,
 * picked by index, into the public fields. AddGebäudebereich appends one row per Gebäudebereich,
 * creating the table and its seven columns on the first call and reusing them afterwards. Both
 * sides look up the table and columns through the same static names, so a table built by
 * AddGebäudebereich has exactly the columns the constructor reads.
 */
using System.Data;

namespace Daten.Mgmt.Personal.Gebäudemanagement.ImportExportXML
{
    public class GebäudebereichXML
    {
        public int GebaeudebereichID;
        public int GebaeudeID;
        public int OberbereichID;

        public int BerechtigungsID;
        /// <summary>
        /// The constructor never fills this reference, only the plain BerechtigungsID.
        /// </summary>
        public SchliessberechtigungXML BerechtigungXML;

        public string Bezeichnung = "";
        public string Kennzeichen = "";
        public string Bereichtyp = "";

        /// <summary>
        /// Starts true, and the constructor leaves it that way.
        /// </summary>
        public bool Ausgewählt = true;
        
        public GebäudebereichXML(DataTable dt, int index)
        {
            // The ID columns are cast straight to int, so a DBNull in any of them throws
            // InvalidCastException. The text columns instead turn DBNull into "".
            this.GebaeudebereichID = (int)dt.Rows[index][dt.Columns[GebäudebereichXML.ColName_GebaeudebereichID]];
            this.Bezeichnung = dt.Rows[index][dt.Columns[GebäudebereichXML.ColName_Bezeichnung]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[GebäudebereichXML.ColName_Bezeichnung]];
            this.Kennzeichen = dt.Rows[index][dt.Columns[GebäudebereichXML.ColName_Kennzeichen]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[GebäudebereichXML.ColName_Kennzeichen]];
            this.GebaeudeID = (int)dt.Rows[index][dt.Columns[GebäudebereichXML.ColName_GebaeudeID]];
            this.Bereichtyp = dt.Rows[index][dt.Columns[GebäudebereichXML.ColName_Bereichtyp]] == System.DBNull.Value ? "" : (string)dt.Rows[index][dt.Columns[GebäudebereichXML.ColName_Bereichtyp]];
            this.OberbereichID = (int)dt.Rows[index][dt.Columns[GebäudebereichXML.ColName_OberbereichID]];

            this.BerechtigungsID = (int)dt.Rows[index][dt.Columns[GebäudebereichXML.ColName_BerechtigungsID]];                       
        }

        /// <summary>
        /// These static readonly names are the schema names in upper case, computed once when the
        /// type is first used. Reader and writer both depend on them.
        /// </summary>
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.GebaeudebereicheTable.TableName.ToUpper();
        public static readonly string ColName_GebaeudebereichID = Fenvito.Dal.Schema.Tables.GebaeudebereicheTable.GebaeudebereichID.ColumnName.ToUpper();
        public static readonly string ColName_Bezeichnung = Fenvito.Dal.Schema.Tables.GebaeudebereicheTable.aBezeichnung.ColumnName.ToUpper();
        public static readonly string ColName_Kennzeichen = Fenvito.Dal.Schema.Tables.GebaeudebereicheTable.aKennzeichen.ColumnName.ToUpper();
        public static readonly string ColName_GebaeudeID = Fenvito.Dal.Schema.Tables.GebaeudebereicheTable.GebaeudeID.ColumnName.ToUpper();
        public static readonly string ColName_Bereichtyp = Fenvito.Dal.Schema.Tables.GebaeudebereicheTable.aBereicheTyp.ColumnName.ToUpper();
        public static readonly string ColName_OberbereichID = Fenvito.Dal.Schema.Tables.GebaeudebereicheTable.OberbereichID.ColumnName.ToUpper();       
        public static readonly string ColName_BerechtigungsID = Fenvito.Dal.Schema.Tables.GebaeudebereicheTable.BerechtigungsID.ColumnName.ToUpper();

        public static void AddGebäudebereich(DataSet ds, Gebäudebereich gbereich)
        {
            DataTable dt;
            DataColumn GebaeudebereichID, Bezeichnung, Kennzeichen, GebaeudeID, Bereichtyp, OberbereichID, BerechtigungsID;

            // Reusing an existing table lets repeated calls collect all areas as rows of one table
            // instead of adding a second table with the same name.
            if(ds.Tables.Contains(GebäudebereichXML.TableName))
            {
                dt = ds.Tables[GebäudebereichXML.TableName];

                GebaeudebereichID = dt.Columns[GebäudebereichXML.ColName_GebaeudebereichID];
                Bezeichnung = dt.Columns[GebäudebereichXML.ColName_Bezeichnung];
                Kennzeichen = dt.Columns[GebäudebereichXML.ColName_Kennzeichen];
                GebaeudeID = dt.Columns[GebäudebereichXML.ColName_GebaeudeID];
                Bereichtyp = dt.Columns[GebäudebereichXML.ColName_Bereichtyp];
                OberbereichID = dt.Columns[GebäudebereichXML.ColName_OberbereichID];
                BerechtigungsID = dt.Columns[GebäudebereichXML.ColName_BerechtigungsID];
            }
            else 
            {
                // On the first call the columns are defined with their types, int for IDs and
                // string for texts, before the table joins the DataSet.
                dt = new DataTable(GebäudebereichXML.TableName);

                GebaeudebereichID = dt.Columns.Add(GebäudebereichXML.ColName_GebaeudebereichID, typeof(int));
                Bezeichnung = dt.Columns.Add(GebäudebereichXML.ColName_Bezeichnung, typeof(string));
                Kennzeichen = dt.Columns.Add(GebäudebereichXML.ColName_Kennzeichen, typeof(string));
                GebaeudeID = dt.Columns.Add(GebäudebereichXML.ColName_GebaeudeID, typeof(int));
                Bereichtyp = dt.Columns.Add(GebäudebereichXML.ColName_Bereichtyp, typeof(string));
                OberbereichID = dt.Columns.Add(GebäudebereichXML.ColName_OberbereichID,typeof(int));
                BerechtigungsID = dt.Columns.Add(GebäudebereichXML.ColName_BerechtigungsID,typeof(int));
                ds.Tables.Add(dt);
            }
            
            // NewRow only builds a row with this table's schema. The row is not part of the table
            // until Rows.Add below.
            DataRow dr = dt.NewRow();

            dr[GebaeudebereichID] = gbereich.ID;
            dr[Bezeichnung] = gbereich.Bezeichnung;
            dr[Kennzeichen] = gbereich.Kennzeichen;
            // An area without a building is stored with GebaeudeID 0, for example an area whose
            // Gebäude is null gives 0 in that column.
            dr[GebaeudeID] = gbereich.Gebäude != null ? gbereich.Gebäude.ID : 0;
            dr[Bereichtyp] = gbereich.BereichTyp;
            // Oberbereich is read without a null check, so the passed area must have an
            // Oberbereich set.
            dr[OberbereichID] = gbereich.Oberbereich.ID;
            dr[BerechtigungsID] = gbereich.BerechtigungsID;
            
            dt.Rows.Add(dr);
        }
    }
}
