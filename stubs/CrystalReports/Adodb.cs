// Plain stand-in for the ADODB COM library (disconnected recordsets handed to the CRAXDRT report
// engine): not the real library. A Recordset keeps its fields and rows in memory.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ADODB
{
    public enum CursorLocationEnum { adUseNone = 1, adUseServer = 2, adUseClient = 3 }
    public enum CursorTypeEnum { adOpenUnspecified = -1, adOpenForwardOnly = 0, adOpenKeyset = 1, adOpenDynamic = 2, adOpenStatic = 3 }
    public enum LockTypeEnum { adLockUnspecified = -1, adLockReadOnly = 1, adLockPessimistic = 2, adLockOptimistic = 3, adLockBatchOptimistic = 4 }
    [Flags]
    public enum FieldAttributeEnum { adFldUnspecified = -1, adFldMayDefer = 2, adFldUpdatable = 4, adFldUnknownUpdatable = 8, adFldFixed = 16, adFldIsNullable = 32, adFldMayBeNull = 64, adFldLong = 128 }
    public enum DataTypeEnum
    {
        adEmpty = 0, adTinyInt = 16, adSmallInt = 2, adInteger = 3, adBigInt = 20, adUnsignedTinyInt = 17,
        adUnsignedSmallInt = 18, adUnsignedInt = 19, adUnsignedBigInt = 21, adSingle = 4, adDouble = 5,
        adCurrency = 6, adDecimal = 14, adNumeric = 131, adBoolean = 11, adError = 10, adUserDefined = 132,
        adVariant = 12, adIDispatch = 9, adIUnknown = 13, adGUID = 72, adDate = 7, adDBDate = 133, adDBTime = 134,
        adDBTimeStamp = 135, adBSTR = 8, adChar = 129, adVarChar = 200, adLongVarChar = 201, adWChar = 130,
        adVarWChar = 202, adLongVarWChar = 203, adBinary = 128, adVarBinary = 204, adLongVarBinary = 205
    }

    public class Field
    {
        internal Field(Fields owner, int index, string name, DataTypeEnum type, int size)
        { this.owner = owner; this.index = index; Name = name; Type = type; DefinedSize = size; }
        private readonly Fields owner;
        private readonly int index;
        public string Name { get; }
        public DataTypeEnum Type { get; }
        public int DefinedSize { get; }
        public object Value
        {
            // With no current row the value reads as null and a write is dropped; ADO raises an
            // error when there is no current record.
            get => owner.Current?[index];
            set { if (owner.Current != null) owner.Current[index] = value; }
        }
    }

    public class Fields : IEnumerable
    {
        private readonly List<Field> list = new List<Field>();
        internal object[] Current;
        public int Count => list.Count;
        /// <summary>
        /// A name that is not found gives null here; ADO raises an error.
        /// </summary>
        public Field this[object index] => index is string s ? list.Find(f => f.Name == s) : list[Convert.ToInt32(index)];
        public void Append(string name, DataTypeEnum type, int definedSize = 0, FieldAttributeEnum attrib = FieldAttributeEnum.adFldUnspecified, object fieldValue = null)
            => list.Add(new Field(this, list.Count, name, type, definedSize));
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public interface Recordset
    {
        CursorLocationEnum CursorLocation { get; set; }
        string DataMember { get; set; }
        Fields Fields { get; }
        int RecordCount { get; }
        void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options);
        void AddNew(object FieldList, object Values);
        void Close();
    }

    public class RecordsetClass : Recordset
    {
        private readonly List<object[]> rows = new List<object[]>();
        public CursorLocationEnum CursorLocation { get; set; } = CursorLocationEnum.adUseServer;
        public string DataMember { get; set; } = "";
        public Fields Fields { get; } = new Fields();
        public int RecordCount => rows.Count;
        public IReadOnlyList<object[]> Rows => rows;
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options) { }
        /// <summary>
        /// Adds an empty row and makes it current, ignoring FieldList and Values, which ADO stores
        /// in the new record.
        /// </summary>
        public void AddNew(object FieldList, object Values)
        {
            var row = new object[Fields.Count];
            rows.Add(row);
            Fields.Current = row;
        }
        public void Close() { }
    }
}
