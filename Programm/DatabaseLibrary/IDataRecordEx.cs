/*
 * Extends IDataRecord with name-based overloads of the typed getters, ZephirDate and byte-array
 * getters, and defaulting or nullable variants, so callers can read columns by name without
 * looking up ordinals first.
 */
using System;
using System.Data;

namespace DatabaseLibrary
{
    /// <summary>
    /// Datenzeile mit Zugriff über den Spaltennamen und NULL-sicheren Gettern.
    /// Die typisierten Getter werfen bei NULL eine <see cref="InvalidCastException"/>;
    /// GetNullsafe* liefern dann den Vorgabewert, GetNullable* liefern <see langword="null"/>.
    /// </summary>
    public interface IDataRecordEx : IDataRecord
    {
        bool IsDBNull(string Name);
        /// <summary>
        /// A negative result means the column is missing; DataRecordEx turns that into an exception
        /// in its name-based getters.
        /// </summary>
        int TryGetOrdinal(string Name);
        object GetValue(string Name);

        int GetInt32(string Name);
        short GetInt16(string Name);
        long GetInt64(string Name);
        byte GetByte(string Name);
        /// <summary>
        /// GetSByte also needs an index overload here, because IDataRecord itself has no sbyte
        /// getter.
        /// </summary>
        sbyte GetSByte(int i);
        sbyte GetSByte(string Name);
        bool GetBoolean(string Name);
        decimal GetDecimal(string Name);
        float GetFloat(string Name);
        double GetDouble(string Name);
        string GetString(string Name);
        char GetChar(string Name);
        Guid GetGuid(string Name);
        DateTime GetDateTime(string Name);
        ZephirDate GetZephirDate(int i);
        ZephirDate GetZephirDate(string Name);
        /// <summary>
        /// In DataRecordEx the byte-array getters return null for a NULL column.
        /// </summary>
        byte[] GetBlob(int i);
        byte[] GetBlob(string Name);
        byte[] GetArray(int i);
        byte[] GetArray(string Name);

        /// <summary>
        /// Each Nullsafe variant returns Vorgabe for NULL; several of them exist only in the
        /// name-based form.
        /// </summary>
        int GetNullsafeInt(int i, int Vorgabe = 0);
        int GetNullsafeInt(string Name, int Vorgabe = 0);
        long GetNullsafeLong(string Name, long Vorgabe = 0);
        decimal GetNullsafeDecimal(int i, decimal Vorgabe = 0m);
        decimal GetNullsafeDecimal(string Name, decimal Vorgabe = 0m);
        bool GetNullsafeBoolean(string Name, bool Vorgabe = false);
        string GetNullsafeString(int i, string Vorgabe = "");
        string GetNullsafeString(string Name, string Vorgabe = "");
        DateTime GetNullsafeDateTime(string Name, DateTime Vorgabe);
        int? GetNullableInt(int i);
        int? GetNullableInt(string Name);
        decimal? GetNullableDecimal(string Name);
        DateTime? GetNullableDateTime(string Name);
    }
}
