/*
 * Carries one text position of an order through a DataSet. AddBestellungTextPosition appends a row
 * built from a Belege.Base.BestellungTextPosition to the table named TableName, creating that
 * table with its seven columns on first use. The constructor reads one such row back into public
 * fields. Both directions address columns through the same upper-cased ColName_ constants, so a
 * table written here can be read here. The format type travels as its integer ID and the text as
 * the position's Rtf string.
 */
using System;
using System.Data;

namespace WaWi.Belege.ImportExport
{
    public class BestellungTextPositionXML : IPositionXML
    {
        /// <summary>
        /// Backing field for BelegPosition. It is set only in the constructor, so callers can read
        /// the position number but not change it.
        /// </summary>
        private int __BelegPosition;
        public int BestellungID;
        public int BestellungTextPositionenID;
        public int QuellBelegID;
        public WindowsControlLibrary.Belege.FormatPositionsTyp eFormatPositionsTyp = WindowsControlLibrary.Belege.FormatPositionsTyp.NurText;
        public string aBezeichnung = "";
        public string aText = "";

        /// <summary>
        /// Copies row Index of DT into the fields by casting each cell directly. A DBNull or a cell
        /// of another type throws InvalidCastException, and an Index outside DT.Rows throws too; no
        /// field falls back to its default.
        /// </summary>
        public BestellungTextPositionXML(DataTable DT, int Index)
        {
            BestellungTextPositionenID = (int)DT.Rows[Index][DT.Columns[ColName_BestellungTextPositionenID]];
            BestellungID = (int)DT.Rows[Index][DT.Columns[ColName_BestellungID]];
            QuellBelegID = (int)DT.Rows[Index][DT.Columns[ColName_QuellBelegID]];
            __BelegPosition = (int)DT.Rows[Index][DT.Columns[ColName_BelegPosition]];
            // The stored integer is turned back into a FormatPositionsTyp through GetByID,
            // reversing the FormatPositionsTyp.ID written by AddBestellungTextPosition.
            eFormatPositionsTyp = WindowsControlLibrary.Belege.FormatPositionsTyp.GetByID((int)DT.Rows[Index][DT.Columns[ColName_eFormatPositionsTyp]]);
            aBezeichnung = (string)DT.Rows[Index][DT.Columns[ColName_aBezeichnung]];
            aText = (string)DT.Rows[Index][DT.Columns[ColName_aText]];
        }

        public int BelegPosition { get { return __BelegPosition; } }

        /// <summary>
        /// Adds one row per call without checking keys, so passing the same position twice yields
        /// two rows.
        /// </summary>
        public static void AddBestellungTextPosition(DataSet DS, Belege.Base.BestellungTextPosition Textpos)
        {
            DataTable DT;
            DataColumn Col_BestellungTextPositionenID;
            DataColumn Col_BestellungID;
            DataColumn Col_QuellBelegID;
            DataColumn Col_BelegPosition;
            DataColumn Col_eFormatPositionsTyp;
            DataColumn Col_aBezeichnung;
            DataColumn Col_aText;
            // An existing table is reused and its columns are looked up by name, so it must
            // already hold every column. Only the first call on a DataSet creates the table and
            // adds it to DS.
            if (DS.Tables.Contains(TableName))
            {
                DT = DS.Tables[TableName];
                Col_BestellungTextPositionenID = DT.Columns[ColName_BestellungTextPositionenID];
                Col_BestellungID = DT.Columns[ColName_BestellungID];
                Col_QuellBelegID = DT.Columns[ColName_QuellBelegID];
                Col_BelegPosition = DT.Columns[ColName_BelegPosition];
                Col_eFormatPositionsTyp = DT.Columns[ColName_eFormatPositionsTyp];
                Col_aBezeichnung = DT.Columns[ColName_aBezeichnung];
                Col_aText = DT.Columns[ColName_aText];
            }
            else
            {
                DT = new DataTable(TableName);
                Col_BestellungTextPositionenID = DT.Columns.Add(ColName_BestellungTextPositionenID, typeof(int));
                Col_BestellungID = DT.Columns.Add(ColName_BestellungID, typeof(int));
                Col_QuellBelegID = DT.Columns.Add(ColName_QuellBelegID, typeof(int));
                Col_BelegPosition = DT.Columns.Add(ColName_BelegPosition, typeof(int));
                Col_eFormatPositionsTyp = DT.Columns.Add(ColName_eFormatPositionsTyp, typeof(int));
                Col_aBezeichnung = DT.Columns.Add(ColName_aBezeichnung, typeof(string));
                Col_aText = DT.Columns.Add(ColName_aText, typeof(string));
                DS.Tables.Add(DT);
            }

            DataRow row = DT.NewRow();

            row[Col_BestellungTextPositionenID] = Textpos.ID;
            // The order ID is taken from the owning Beleg, so Textpos.Beleg has to be set.
            row[Col_BestellungID] = Textpos.Beleg.ID;
            row[Col_QuellBelegID] = Textpos.QuellBelegID;
            row[Col_BelegPosition] = Textpos.BelegPosition;
            row[Col_eFormatPositionsTyp] = Textpos.FormatPositionsTyp.ID;
            row[Col_aBezeichnung] = Textpos.Bezeichnung;
            // The text column receives the RTF form of the text.
            row[Col_aText] = Textpos.Rtf;

            DT.Rows.Add(row);
        }

        /// <summary>
        /// Column and table names are the schema names upper-cased, shared by reader and writer.
        /// </summary>
        public static readonly string ColName_aBezeichnung = Fenvito.Dal.Schema.Tables.Bestellungtextpositionen.aBezeichnung.ColumnName.ToUpper();
        public static readonly string ColName_aText = Fenvito.Dal.Schema.Tables.Bestellungtextpositionen.aText.ColumnName.ToUpper();
        public static readonly string ColName_BelegPosition = Fenvito.Dal.Schema.Tables.Bestellungtextpositionen.BelegPosition.ColumnName.ToUpper();
        public static readonly string ColName_BestellungID = Fenvito.Dal.Schema.Tables.Bestellungtextpositionen.BestellungID.ColumnName.ToUpper();
        public static readonly string ColName_BestellungTextPositionenID = Fenvito.Dal.Schema.Tables.Bestellungtextpositionen.BestellungTextPositionenID.ColumnName.ToUpper();
        public static readonly string ColName_eFormatPositionsTyp = Fenvito.Dal.Schema.Tables.Bestellungtextpositionen.eFormatPositionsTyp.ColumnName.ToUpper();
        public static readonly string ColName_QuellBelegID = Fenvito.Dal.Schema.Tables.Bestellungtextpositionen.QuellBelegID.ColumnName.ToUpper();
        public static readonly string TableName = Fenvito.Dal.Schema.Tables.Bestellungtextpositionen.TableName.ToUpper();
    }
}
