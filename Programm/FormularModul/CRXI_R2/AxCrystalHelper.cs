/*
 * Converts an in-memory DataTable into a client-side ADO Recordset, and defines two small argument
 * types for page navigation and zoom changes. ConvertToADORecordSet asks ConvertToADOType for each
 * column's ADO type, appends a field for each column it can map, opens the recordset, and then
 * copies every row into it. Columns with unmapped types are skipped and only traced, so the
 * recordset can end up with fewer fields than the table has columns. Both argument classes hold a
 * read-only old and new value set in their constructors.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System;
using System.Reflection;

namespace FormularModul.CRXI_R2 {
    public class AxCrystalHelper {

        public static ADODB.Recordset ConvertToADORecordSet(System.Data.DataTable DataTable) {
            ADODB.Recordset rs = new ADODB.RecordsetClass();
            rs.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
            rs.DataMember = DataTable.TableName;
            // Holds only the columns whose field was appended, in append order, so that Fields[i]
            // below lines up with mapped[i] even when earlier columns were skipped.
            System.Collections.Generic.List<System.Data.DataColumn> mapped = new System.Collections.Generic.List<System.Data.DataColumn>();
            foreach (System.Data.DataColumn dc in DataTable.Columns) {
                try {
                    ADODB.DataTypeEnum adoType = ConvertToADOType(dc.DataType);
                    int size;
                    ADODB.FieldAttributeEnum fieldAttributeEnum;
                    // Strings become wide variable-length fields with a fixed maximum of 65534;
                    // every other type passes -1 as the size. Both branches mark the field
                    // nullable so that DBNull cells can be stored.
                    if (adoType == ADODB.DataTypeEnum.adVarWChar) {
                        size = 65534;
                        fieldAttributeEnum = ADODB.FieldAttributeEnum.adFldMayBeNull | ADODB.FieldAttributeEnum.adFldIsNullable;
                    } else {
                        size = -1;
                        fieldAttributeEnum = ADODB.FieldAttributeEnum.adFldMayBeNull | ADODB.FieldAttributeEnum.adFldIsNullable;
                    }
                    rs.Fields.Append(dc.ColumnName, adoType, size, fieldAttributeEnum, null);
                    mapped.Add(dc);
                } catch (Exception ex) {
                    System.Diagnostics.Trace.WriteLine(dc.ColumnName + " / " + dc.DataType.ToString() + " / " + ex.Message);
                }
            }

            // Opening with no source or connection creates an empty recordset from the fields
            // appended above, so all fields must be appended before this call.
            rs.Open(System.Reflection.Missing.Value, System.Reflection.Missing.Value, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, 0);

            int colCount = mapped.Count;
            foreach (System.Data.DataRow dr in DataTable.Rows) {
                rs.AddNew(0, 0);
                for (int i = 0; i < colCount; i++) {
                    // Reads by DataColumn rather than by index, because a skipped column shifts
                    // table positions relative to field positions.
                    object value = dr[mapped[i]];
                    // TimeSpan has no matching ADO type, so it is stored as its tick count in the
                    // adBigInt field; for example 1.5 seconds becomes 15,000,000.
                    rs.Fields[i].Value = value is TimeSpan ? ((TimeSpan)value).Ticks : value;
                }
            }
            return rs;
        }

        /// <summary>
        /// Maps a .NET column type to an ADO type by exact type comparison; any type not listed,
        /// such as object or Guid, throws InvalidCastException carrying the type name.
        /// </summary>
        public static ADODB.DataTypeEnum ConvertToADOType(Type DataColumn_DataType) {
            if (DataColumn_DataType.Equals(typeof(bool))) {
                return ADODB.DataTypeEnum.adBoolean;
            }
            if (DataColumn_DataType.Equals(typeof(byte))) {
                return ADODB.DataTypeEnum.adUnsignedTinyInt;
            }
            if (DataColumn_DataType.Equals(typeof(char))) {
                return ADODB.DataTypeEnum.adChar;
            }
            if (DataColumn_DataType.Equals(typeof(System.DateTime))) {
                return ADODB.DataTypeEnum.adDate;
            }
            if (DataColumn_DataType.Equals(typeof(decimal))) {
                return ADODB.DataTypeEnum.adDecimal;
            }
            if (DataColumn_DataType.Equals(typeof(double))) {
                return ADODB.DataTypeEnum.adDouble;
            }
            if (DataColumn_DataType.Equals(typeof(short))) {
                return ADODB.DataTypeEnum.adSmallInt;
            }
            if (DataColumn_DataType.Equals(typeof(int))) {
                return ADODB.DataTypeEnum.adInteger;
            }
            if (DataColumn_DataType.Equals(typeof(sbyte))) {
                return ADODB.DataTypeEnum.adTinyInt;
            }
            if (DataColumn_DataType.Equals(typeof(float))) {
                return ADODB.DataTypeEnum.adSingle;
            }
            if (DataColumn_DataType.Equals(typeof(string))) {
                return ADODB.DataTypeEnum.adVarWChar;
            }
            // Pairs with the tick conversion in ConvertToADORecordSet, which turns each TimeSpan
            // value into a long.
            if (DataColumn_DataType.Equals(typeof(TimeSpan))) {
                return ADODB.DataTypeEnum.adBigInt;
            }
            if (DataColumn_DataType.Equals(typeof(ushort))) {
                return ADODB.DataTypeEnum.adUnsignedSmallInt;
            }
            if (DataColumn_DataType.Equals(typeof(uint))) {
                return ADODB.DataTypeEnum.adUnsignedInt;
            }
            if (DataColumn_DataType.Equals(typeof(ulong))) {
                return ADODB.DataTypeEnum.adUnsignedBigInt;
            }
            if (DataColumn_DataType.Equals(typeof(byte[]))) {
                return ADODB.DataTypeEnum.adBinary;
            }
            throw new InvalidCastException(DataColumn_DataType.ToString());
        }
    }

    /// <summary>
    /// Carries the page number shown before a navigation and the page number being moved to.
    /// </summary>
    public class NavigateEventArgs {
        private int curPageN;
        private int newPageN;

        public NavigateEventArgs(int CurPageN, int NewPageN) {
            curPageN = CurPageN;
            newPageN = NewPageN;
        }

        public int CurrentPageNumber {
            get { return curPageN; }
        }

        public int NewPageNumber {
            get { return newPageN; }
        }
    }

    public class Zoom_EventArgs {
        private int newZoomFactor;
        private int oldZoomFactor;

        public Zoom_EventArgs(int OldZoomFactor, int NewZoomFactor) {
            oldZoomFactor = OldZoomFactor;
            newZoomFactor = NewZoomFactor;
        }

        /// <summary>
        /// Returns the zoom factor in effect before the change, the value passed as OldZoomFactor.
        /// </summary>
        public int CurrentZoomFactor {
            get { return oldZoomFactor; }
        }

        public int NewZoomFactor {
            get { return newZoomFactor; }
        }
    }

}
