/*
 * Reads and writes language-text rows (text ID, language and text) in an in-memory DataSet, in the
 * same way EinheitXML handles units.
 */
using System.Data;

using static Fenvito.Dal.Schema.Tables;

using Tools;

namespace WindowsControlLibrary.SpecialControls
{
    public class SprachTextXML
    {
        /// <summary>
        /// This column name is fixed here rather than taken from the Sprachtext schema, unlike the
        /// other two names.
        /// </summary>
        public static readonly string ColName_Sprache = "_SPRACHE";
        public static readonly string ColName_aText = Sprachtext.aText.ColumnName.ToUpper();
        public static readonly string ColName_TexteID = Sprachtext.TexteID.ColumnName.ToUpper();
        public static readonly string TableName = Sprachtext.TableName.ToUpper();

        public int TexteID; //DB
        public string aText = "";//DB 
        public string Sprache = ""; //DB

        public SprachTextXML(DataTable DT, int Index)
        {
            // In design mode the row is not read and the fields keep their defaults (ID 0, empty
            // strings).
            if (CurrentAnwendung.DesignMode) { return; }
            TexteID = (int)(DT.Rows[Index][DT.Columns[ColName_TexteID]]);
            Sprache = (string)DT.Rows[Index][DT.Columns[ColName_Sprache]];
            aText = (string)DT.Rows[Index][DT.Columns[ColName_aText]];
        }

        /// <summary>
        /// Creates the table with its three columns if it is missing, then appends one row; the Rtf
        /// argument is stored in the aText column.
        /// </summary>
        public static void AddSprachtext(DataSet DS, string Rtf, int TexteID, string Sprache)
        {
            DataTable DT;

            DataColumn TexteIDCol;
            DataColumn SpracheCol;
            DataColumn aTextCol;

            if (DS.Tables.Contains(TableName))
            {
                DT = DS.Tables[TableName];
                TexteIDCol = DT.Columns[ColName_TexteID];
                SpracheCol = DT.Columns[ColName_Sprache];
                aTextCol = DT.Columns[ColName_aText];
            }
            else
            {
                DT = new DataTable(TableName);
                TexteIDCol = DT.Columns.Add(ColName_TexteID, typeof(int));
                SpracheCol = DT.Columns.Add(ColName_Sprache, typeof(string));
                aTextCol = DT.Columns.Add(ColName_aText, typeof(string));

                DS.Tables.Add(DT);
            }

            DataRow R = DT.NewRow();
            R[TexteIDCol] = TexteID;
            R[SpracheCol] = Sprache;
            R[aTextCol] = Rtf;

            DT.Rows.Add(R);
        
        }
       
    }
}
