/*
 * Implements IDataRecordEx once on top of four abstract members. Subclasses supply the current
 * row's raw value through Feld, plus column names, types and ordinal lookup, and every getter here
 * converts that value. Name-based overloads resolve the ordinal through GetOrdinal, which throws
 * for an unknown column, and then delegate to the index overload. Numeric and date conversions use
 * the invariant culture, so text like '1.5' parses the same under any locale.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;

namespace DatabaseLibrary
{
    /// <summary>
    /// Gemeinsame Getter von <see cref="DataReaderEx"/>, <see cref="ZephirDataRow"/> und <see cref="ZephirDataTable"/> (dort für die aktuelle Zeile).
    /// Ein NULL-Wert wird als <see langword="null"/> gehalten; die typisierten Getter werfen dann eine
    /// <see cref="InvalidCastException"/> (GetString liefert <see langword="null"/>, GetInt32 0), GetNullsafe* liefern den Vorgabewert, GetNullable* <see langword="null"/>.
    /// </summary>
    public abstract class DataRecordEx : IDataRecordEx
    {
        /// <summary>Wert der Spalte in der aktuellen Zeile (<see langword="null"/> bei NULL).</summary>
        protected abstract object Feld(int i);

        public abstract int FieldCount { get; }
        public abstract string GetName(int i);
        public abstract Type GetFieldType(int i);
        public abstract int TryGetOrdinal(string Name);

        public string GetDataTypeName(int i) => GetFieldType(i).Name;

        /// <summary>
        /// Turns the negative result of TryGetOrdinal into an exception, so every name-based getter
        /// fails on a misspelled column; use HasField or TryGetOrdinal to probe for a column.
        /// </summary>
        public int GetOrdinal(string Name)
        {
            int i = TryGetOrdinal(Name);
            if (i < 0) throw new IndexOutOfRangeException("Spalte '" + Name + "' ist nicht in der Tabelle.");
            return i;
        }

        public bool HasField(string Name) => TryGetOrdinal(Name) >= 0;

        /// <summary>
        /// The explicit IDataRecord indexers return null for NULL, while the public GetValue maps
        /// NULL to DBNull.Value.
        /// </summary>
        object IDataRecord.this[int i] => Feld(i);
        object IDataRecord.this[string Name] => Feld(GetOrdinal(Name));

        public object GetValue(int i) => Feld(i) ?? DBNull.Value;
        public object GetValue(string Name) => GetValue(GetOrdinal(Name));

        /// <summary>
        /// Copies as many values as both the array and the row can hold and returns that count;
        /// NULL entries become DBNull.Value.
        /// </summary>
        public int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        /// <summary>
        /// Checks for both null and DBNull, so either representation coming from Feld counts as
        /// NULL.
        /// </summary>
        public bool IsDBNull(int i) => Feld(i) == null || Feld(i) is DBNull;
        public bool IsDBNull(string Name) => IsDBNull(GetOrdinal(Name));
        public bool IsNull_or_DBNull(int i) => IsDBNull(i);

        /// <summary>
        /// Shared guard of the strict typed getters: a NULL value throws an InvalidCastException
        /// naming the column instead of being converted.
        /// </summary>
        private object Wert(int i)
        {
            object v = Feld(i);
            if (v == null || v is DBNull) throw new InvalidCastException("Die Spalte '" + GetName(i) + "' ist NULL.");
            return v;
        }

        public bool GetBoolean(int i)
        {
            object v = Wert(i);
            // Text counts as true only for '1' or 'true' in any letter case; any other text, such
            // as '0' or 'yes', is false. Non-text values go through Convert.ToBoolean.
            if (v is string s) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        }
        public byte GetByte(int i) => Convert.ToByte(Wert(i), CultureInfo.InvariantCulture);
        public sbyte GetSByte(int i) => Convert.ToSByte(Wert(i), CultureInfo.InvariantCulture);
        /// <summary>
        /// Text yields its first character, so an empty text throws.
        /// </summary>
        public char GetChar(int i) { object v = Wert(i); return v is string s ? s[0] : Convert.ToChar(v); }
        /// <summary>
        /// A Guid is returned unchanged, a byte array is read as the 16 raw Guid bytes, and
        /// anything else is parsed from its text form.
        /// </summary>
        public Guid GetGuid(int i) { object v = Wert(i); return v is Guid g ? g : v is byte[] b ? new Guid(b) : new Guid(Convert.ToString(v)); }
        public short GetInt16(int i) => Convert.ToInt16(Wert(i), CultureInfo.InvariantCulture);
        /// <summary>Ganzzahl der Spalte; bei NULL 0 (so lesen die Aufrufer eine fehlende Verknüpfung, etwa ein Jahr aus einem LEFT JOIN).</summary>
        public int GetInt32(int i) => IsDBNull(i) ? 0 : Convert.ToInt32(Feld(i), CultureInfo.InvariantCulture);
        public uint GetUInt32(int i) => Convert.ToUInt32(Wert(i), CultureInfo.InvariantCulture);
        public ulong GetUInt64(int i) => Convert.ToUInt64(Wert(i), CultureInfo.InvariantCulture);
        public long GetInt64(int i) => Convert.ToInt64(Wert(i), CultureInfo.InvariantCulture);
        public float GetFloat(int i) => Convert.ToSingle(Wert(i), CultureInfo.InvariantCulture);
        public double GetDouble(int i) => Convert.ToDouble(Wert(i), CultureInfo.InvariantCulture);
        public decimal GetDecimal(int i) => Convert.ToDecimal(Wert(i), CultureInfo.InvariantCulture);
        /// <summary>Datum der Spalte; ein in eine Zeile geschriebenes <see cref="ZephirDate"/> (ZDT["dateX"] = Datum) gilt als sein Datum, eine TIME-Spalte als Uhrzeit am Tag 1.</summary>
        public DateTime GetDateTime(int i) { object v = Wert(i); return v is ZephirDate zd ? zd.Datum : v is TimeSpan t ? DateTime.MinValue + t : Convert.ToDateTime(v, CultureInfo.InvariantCulture); }
        /// <summary>Text der Spalte; bei NULL <see langword="null"/> (neue Zeilen einer <see cref="ZephirDataTable"/> sind leer, und ihre Aufrufer vergleichen den Text).
        /// Eine binäre Spalte (z.B. SwGuid) gibt ein Zeichen je gespeichertem Byte (Latin-1).</summary>
        public string GetString(int i)
        {
            object v = Feld(i);
            if (v == null || v is DBNull) return null;
            // Non-binary values are converted with the invariant culture, so a decimal 1.5 reads
            // as '1.5'.
            return v is byte[] b ? System.Text.Encoding.GetEncoding(28591).GetString(b) : Convert.ToString(v, CultureInfo.InvariantCulture);
        }
        public IDataReader GetData(int i) => throw new NotSupportedException();

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            // NULL is read as an empty array; with a null buffer the call only reports the total
            // length.
            byte[] b = GetBlob(i) ?? new byte[0];
            if (buffer == null) return b.Length;
            // Länge 0 heißt: so viel, wie in den Puffer passt
            int n = (int)Math.Min(length > 0 ? length : buffer.Length - bufferoffset, b.Length - fieldOffset);
            // An offset at or past the end gives n <= 0, so 0 is returned and nothing is copied.
            if (n <= 0) return 0;
            Array.Copy(b, fieldOffset, buffer, bufferoffset, n);
            return n;
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            string s = GetString(i);
            if (buffer == null) return s.Length;
            // Same scheme for characters, except that length is used exactly as given, so a length
            // of 0 copies nothing.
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
        public uint GetUInt32(string Name) => GetUInt32(GetOrdinal(Name));
        public ulong GetUInt64(string Name) => GetUInt64(GetOrdinal(Name));
        public long GetInt64(string Name) => GetInt64(GetOrdinal(Name));
        public float GetFloat(string Name) => GetFloat(GetOrdinal(Name));
        public double GetDouble(string Name) => GetDouble(GetOrdinal(Name));
        public decimal GetDecimal(string Name) => GetDecimal(GetOrdinal(Name));
        public DateTime GetDateTime(string Name) => GetDateTime(GetOrdinal(Name));
        public string GetString(string Name) => GetString(GetOrdinal(Name));
        public long GetBytes(string Name, long fieldOffset, byte[] buffer, int bufferoffset, int length)
            => GetBytes(GetOrdinal(Name), fieldOffset, buffer, bufferoffset, length);

        /// <summary>
        /// NULL maps to a null ZephirDate instead of an exception; otherwise the value goes through
        /// GetDateTime, so TIME columns and stored ZephirDate values are handled the same way.
        /// </summary>
        public ZephirDate GetZephirDate(int i) => IsDBNull(i) ? null : new ZephirDate(GetDateTime(i));
        public ZephirDate GetZephirDate(string Name) => GetZephirDate(GetOrdinal(Name));

        public byte[] GetBlob(int i)
        {
            if (IsDBNull(i)) return null;
            object v = Feld(i);
            // A non-binary value is returned as the UTF-8 bytes of its text, whereas GetString
            // reads binary values as Latin-1.
            return v as byte[] ?? System.Text.Encoding.UTF8.GetBytes(Convert.ToString(v));
        }
        public byte[] GetBlob(string Name) => GetBlob(GetOrdinal(Name));
        public byte[] GetArray(int i) => GetBlob(i);
        public byte[] GetArray(string Name) => GetBlob(Name);

        /// <summary>Inhalt einer BLOB-Spalte als Stream (leer bei NULL).</summary>
        public MemoryStream GetStream(int i) => new MemoryStream(GetBlob(i) ?? new byte[0], false);
        public MemoryStream GetStream(string Name) => GetStream(GetOrdinal(Name));

        /// <summary>
        /// The Nullsafe getters test for NULL first and call the strict getter only after that, so
        /// NULL never throws, but a value of the wrong type still does.
        /// </summary>
        public int GetNullsafeInt(int i, int Vorgabe = 0) => IsDBNull(i) ? Vorgabe : GetInt32(i);
        public int GetNullsafeInt(string Name, int Vorgabe = 0) => GetNullsafeInt(GetOrdinal(Name), Vorgabe);
        public long GetNullsafeLong(string Name, long Vorgabe = 0) { int i = GetOrdinal(Name); return IsDBNull(i) ? Vorgabe : GetInt64(i); }
        public decimal GetNullsafeDecimal(int i, decimal Vorgabe = 0m) => IsDBNull(i) ? Vorgabe : GetDecimal(i);
        public decimal GetNullsafeDecimal(string Name, decimal Vorgabe = 0m) => GetNullsafeDecimal(GetOrdinal(Name), Vorgabe);
        public bool GetNullsafeBoolean(int i, bool Vorgabe = false) => IsDBNull(i) ? Vorgabe : GetBoolean(i);
        public bool GetNullsafeBoolean(string Name, bool Vorgabe = false) => GetNullsafeBoolean(GetOrdinal(Name), Vorgabe);
        /// <summary>
        /// By default this returns the empty string for NULL, whereas GetString returns null.
        /// </summary>
        public string GetNullsafeString(int i, string Vorgabe = "") => IsDBNull(i) ? Vorgabe : GetString(i);
        public string GetNullsafeString(string Name, string Vorgabe = "") => GetNullsafeString(GetOrdinal(Name), Vorgabe);
        public DateTime GetNullsafeDateTime(string Name, DateTime Vorgabe) { int i = GetOrdinal(Name); return IsDBNull(i) ? Vorgabe : GetDateTime(i); }
        /// <summary>
        /// The Nullable getters return null for NULL and the converted value otherwise;
        /// GetNullableInt goes through GetInt32, which on its own would read NULL as 0.
        /// </summary>
        public int? GetNullableInt(int i) => IsDBNull(i) ? null : GetInt32(i);
        public int? GetNullableInt(string Name) => GetNullableInt(GetOrdinal(Name));
        public decimal? GetNullableDecimal(string Name) { int i = GetOrdinal(Name); return IsDBNull(i) ? null : GetDecimal(i); }
        public DateTime? GetNullableDateTime(string Name) { int i = GetOrdinal(Name); return IsDBNull(i) ? null : GetDateTime(i); }
    }
}
