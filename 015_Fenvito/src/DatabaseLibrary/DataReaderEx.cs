using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace DatabaseLibrary
{
    /// <summary>
    /// Gepuffertes Abfrageergebnis: alle Zeilen werden beim Erzeugen gelesen, so dass die Verbindung
    /// sofort für weitere Befehle frei ist (auch während über das Ergebnis gelesen wird).
    /// </summary>
    public class DataReaderEx : IDataReaderEx
    {
        private readonly string[] namen;
        private readonly Type[] typen;
        private readonly List<object[]> zeilen = new List<object[]>();
        private readonly Dictionary<string, int> ordinal = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private int pos = -1;
        private bool geschlossen;

        /// <summary>Liest das Ergebnis von <paramref name="Reader"/> vollständig ein und schließt ihn.</summary>
        public DataReaderEx(IDataReader Reader)
        {
            using (Reader)
            {
                namen = new string[Reader.FieldCount];
                typen = new Type[Reader.FieldCount];
                for (int i = 0; i < namen.Length; i++)
                {
                    namen[i] = Reader.GetName(i);
                    typen[i] = Reader.GetFieldType(i);
                    if (!ordinal.ContainsKey(namen[i])) ordinal[namen[i]] = i;
                }
                while (Reader.Read())
                {
                    var werte = new object[namen.Length];
                    Reader.GetValues(werte);
                    zeilen.Add(werte);
                }
            }
        }

        public int Rows => zeilen.Count;
        public int FieldCount => namen.Length;
        public int Depth => 0;
        public bool IsClosed => geschlossen;
        public int RecordsAffected => -1;

        public bool Read()
        {
            if (pos < zeilen.Count) pos++;
            return pos < zeilen.Count;
        }

        public bool NextResult() => false;
        public void Close() => geschlossen = true;
        public void Dispose() => Close();
        public DataTable GetSchemaTable() => null;

        private object[] Zeile
        {
            get
            {
                if (pos < 0 || pos >= zeilen.Count) throw new InvalidOperationException("Keine aktuelle Zeile (Read() aufrufen).");
                return zeilen[pos];
            }
        }

        public string GetName(int i) => namen[i];
        public Type GetFieldType(int i) => typen[i];
        public string GetDataTypeName(int i) => typen[i].Name;

        public int GetOrdinal(string Name)
        {
            int i = TryGetOrdinal(Name);
            if (i < 0) throw new IndexOutOfRangeException("Spalte '" + Name + "' ist nicht im Ergebnis.");
            return i;
        }

        public int TryGetOrdinal(string Name)
        {
            if (Name != null && ordinal.TryGetValue(Name, out int i)) return i;
            // "tabelle.spalte" findet auch die Spalte "spalte"
            int p = Name?.LastIndexOf('.') ?? -1;
            if (p >= 0 && ordinal.TryGetValue(Name.Substring(p + 1), out i)) return i;
            return -1;
        }

        public object GetValue(int i) => Zeile[i];
        public object GetValue(string Name) => Zeile[GetOrdinal(Name)];
        public object this[int i] => GetValue(i);
        public object this[string Name] => GetValue(Name);

        public int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            Array.Copy(Zeile, values, n);
            return n;
        }

        public bool IsDBNull(int i) => Zeile[i] == null || Zeile[i] is DBNull;
        public bool IsDBNull(string Name) => IsDBNull(GetOrdinal(Name));

        private object Wert(int i)
        {
            object v = Zeile[i];
            if (v == null || v is DBNull)
                throw new InvalidCastException("Die Spalte '" + namen[i] + "' ist NULL.");
            return v;
        }

        public bool GetBoolean(int i)
        {
            object v = Wert(i);
            if (v is string s) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        }
        public byte GetByte(int i) => Convert.ToByte(Wert(i), CultureInfo.InvariantCulture);
        public sbyte GetSByte(int i) => Convert.ToSByte(Wert(i), CultureInfo.InvariantCulture);
        public char GetChar(int i) { object v = Wert(i); return v is string s ? s[0] : Convert.ToChar(v); }
        public Guid GetGuid(int i) { object v = Wert(i); return v is Guid g ? g : v is byte[] b ? new Guid(b) : new Guid(Convert.ToString(v)); }
        public short GetInt16(int i) => Convert.ToInt16(Wert(i), CultureInfo.InvariantCulture);
        public int GetInt32(int i) => Convert.ToInt32(Wert(i), CultureInfo.InvariantCulture);
        public long GetInt64(int i) => Convert.ToInt64(Wert(i), CultureInfo.InvariantCulture);
        public float GetFloat(int i) => Convert.ToSingle(Wert(i), CultureInfo.InvariantCulture);
        public double GetDouble(int i) => Convert.ToDouble(Wert(i), CultureInfo.InvariantCulture);
        public decimal GetDecimal(int i) => Convert.ToDecimal(Wert(i), CultureInfo.InvariantCulture);
        public DateTime GetDateTime(int i) => Convert.ToDateTime(Wert(i), CultureInfo.InvariantCulture);
        public string GetString(int i)
        {
            object v = Wert(i);
            if (v is byte[] b) return System.Text.Encoding.UTF8.GetString(b);
            return Convert.ToString(v);
        }
        public IDataReader GetData(int i) => throw new NotSupportedException();

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            byte[] b = GetBlob(i) ?? new byte[0];
            if (buffer == null) return b.Length;
            int n = (int)Math.Min(length, b.Length - fieldOffset);
            if (n <= 0) return 0;
            Array.Copy(b, fieldOffset, buffer, bufferoffset, n);
            return n;
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            string s = GetString(i);
            if (buffer == null) return s.Length;
            int n = (int)Math.Min(length, s.Length - fieldoffset);
            if (n <= 0) return 0;
            s.CopyTo((int)fieldoffset, buffer, bufferoffset, n);
            return n;
        }

        public bool GetBoolean(string Name) => GetBoolean(GetOrdinal(Name));
        public byte GetByte(string Name) => GetByte(GetOrdinal(Name));
        public sbyte GetSByte(string Name) => GetSByte(GetOrdinal(Name));
        public char GetChar(string Name) => GetChar(GetOrdinal(Name));
        public Guid GetGuid(string Name) => GetGuid(GetOrdinal(Name));
        public short GetInt16(string Name) => GetInt16(GetOrdinal(Name));
        public int GetInt32(string Name) => GetInt32(GetOrdinal(Name));
        public long GetInt64(string Name) => GetInt64(GetOrdinal(Name));
        public float GetFloat(string Name) => GetFloat(GetOrdinal(Name));
        public double GetDouble(string Name) => GetDouble(GetOrdinal(Name));
        public decimal GetDecimal(string Name) => GetDecimal(GetOrdinal(Name));
        public DateTime GetDateTime(string Name) => GetDateTime(GetOrdinal(Name));
        public string GetString(string Name) => GetString(GetOrdinal(Name));

        /// <summary>Datum der Spalte, <see langword="null"/> bei NULL.</summary>
        public ZephirDate GetZephirDate(int i) => IsDBNull(i) ? null : new ZephirDate(GetDateTime(i));
        public ZephirDate GetZephirDate(string Name) => GetZephirDate(GetOrdinal(Name));

        /// <summary>Inhalt einer BLOB-Spalte, <see langword="null"/> bei NULL.</summary>
        public byte[] GetBlob(int i)
        {
            if (IsDBNull(i)) return null;
            object v = Zeile[i];
            return v as byte[] ?? System.Text.Encoding.UTF8.GetBytes(Convert.ToString(v));
        }
        public byte[] GetBlob(string Name) => GetBlob(GetOrdinal(Name));
        public byte[] GetArray(int i) => GetBlob(i);
        public byte[] GetArray(string Name) => GetBlob(Name);

        public int GetNullsafeInt(int i, int Vorgabe = 0) => IsDBNull(i) ? Vorgabe : GetInt32(i);
        public int GetNullsafeInt(string Name, int Vorgabe = 0) => GetNullsafeInt(GetOrdinal(Name), Vorgabe);
        public long GetNullsafeLong(string Name, long Vorgabe = 0) { int i = GetOrdinal(Name); return IsDBNull(i) ? Vorgabe : GetInt64(i); }
        public decimal GetNullsafeDecimal(int i, decimal Vorgabe = 0m) => IsDBNull(i) ? Vorgabe : GetDecimal(i);
        public decimal GetNullsafeDecimal(string Name, decimal Vorgabe = 0m) => GetNullsafeDecimal(GetOrdinal(Name), Vorgabe);
        public bool GetNullsafeBoolean(string Name, bool Vorgabe = false) { int i = GetOrdinal(Name); return IsDBNull(i) ? Vorgabe : GetBoolean(i); }
        public string GetNullsafeString(int i, string Vorgabe = "") => IsDBNull(i) ? Vorgabe : GetString(i);
        public string GetNullsafeString(string Name, string Vorgabe = "") => GetNullsafeString(GetOrdinal(Name), Vorgabe);
        public DateTime GetNullsafeDateTime(string Name, DateTime Vorgabe) { int i = GetOrdinal(Name); return IsDBNull(i) ? Vorgabe : GetDateTime(i); }
        public int? GetNullableInt(int i) => IsDBNull(i) ? (int?)null : GetInt32(i);
        public int? GetNullableInt(string Name) => GetNullableInt(GetOrdinal(Name));
        public decimal? GetNullableDecimal(string Name) { int i = GetOrdinal(Name); return IsDBNull(i) ? (decimal?)null : GetDecimal(i); }
        public DateTime? GetNullableDateTime(string Name) { int i = GetOrdinal(Name); return IsDBNull(i) ? (DateTime?)null : GetDateTime(i); }
    }
}
