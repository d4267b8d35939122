using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace DatabaseLibrary
{
    /// <summary>
    /// Hilfen, um Werte in SQL-Text zu schreiben (maskiert, in Anführungszeichen) und gelesene Werte NULL-sicher umzuwandeln.
    /// </summary>
    public static class DbTools
    {
        public static readonly CultureInfo CI_de_DE = new CultureInfo("de-DE");

        /// <summary>Maskiert \, ', ", NUL, Zeilenumbrüche und Strg-Z für einen Text in einfachen Anführungszeichen.</summary>
        public static string Escape(string Text)
        {
            if (string.IsNullOrEmpty(Text)) return Text ?? "";
            var sb = new StringBuilder(Text.Length + 8);
            foreach (char c in Text)
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\0': sb.Append("\\0"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\x1a': sb.Append("\\Z"); break;
                    default: sb.Append(c); break;
                }
            return sb.ToString();
        }

        /// <summary>Wie <see cref="Escape"/>, zusätzlich werden die Platzhalter % und _ von LIKE maskiert.</summary>
        public static string EscapeFullText(string Text) => Escape(Text).Replace("%", "\\%").Replace("_", "\\_");

        /// <summary>Hebt die Maskierung von <see cref="Escape"/> auf.</summary>
        public static string Unescape(string Text)
        {
            if (string.IsNullOrEmpty(Text)) return Text;
            var sb = new StringBuilder(Text.Length);
            for (int i = 0; i < Text.Length; i++)
            {
                char c = Text[i];
                if (c == '\\' && i + 1 < Text.Length)
                {
                    char n = Text[++i];
                    sb.Append(n == '0' ? '\0' : n == 'n' ? '\n' : n == 'r' ? '\r' : n == 'Z' ? '\x1a' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Wert als SQL-Literal: NULL, Zahl, 1/0, 'Text', 'Datum Zeit'.</summary>
        public static string ValueToDBValue(object Wert)
        {
            switch (Wert)
            {
                case null: return "NULL";
                case DBNull _: return "NULL";
                case string s: return "'" + Escape(s) + "'";
                case bool b: return b ? "1" : "0";
                case ZephirDate z: return DateTimeToDBValueApostr(z.Datum);
                case DateTime d: return DateTimeToDBValueApostr(d);
                case Enum e: return Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture);
                case IFormattable f when Wert is decimal || Wert is double || Wert is float || Wert is int || Wert is long || Wert is short || Wert is byte || Wert is uint || Wert is ulong || Wert is ushort || Wert is sbyte:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                case IDatabaseRow r: return r.ID.ToString(CultureInfo.InvariantCulture);
                case WindowsControlLibrary.Base.EnumWrapper ew: return ew.ID.ToString(CultureInfo.InvariantCulture);
                default: return "'" + Escape(Convert.ToString(Wert, CultureInfo.InvariantCulture)) + "'";
            }
        }

        /// <summary>Wert als SQL-Literal im Format des ODBC-Typs: Date nur das Datum, Time nur die Uhrzeit, sonst wie <see cref="ValueToDBValue(object)"/>.</summary>
        public static string ValueToDBValue(object Wert, System.Data.Odbc.OdbcType Typ)
        {
            if (Wert is ZephirDate z) Wert = z.Datum;
            if (Wert is DateTime d && Typ == System.Data.Odbc.OdbcType.Date) return DateToDBValue(d);
            if (Wert is DateTime t && Typ == System.Data.Odbc.OdbcType.Time) return "'" + t.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            return ValueToDBValue(Wert);
        }

        /// <summary>Datum und Zeit als SQL-Literal in Anführungszeichen.</summary>
        public static string ValueToDBValue(this DateTime Wert) => DateTimeToDBValueApostr(Wert);

        /// <summary>Datum in Anführungszeichen, z.B. '2024-03-01'.</summary>
        public static string DateToDBValue(DateTime Wert) => "'" + Wert.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";

        /// <summary>Datum (als object, auch ZephirDate oder null) mit Uhrzeit als SQL-Literal, wie <see cref="ValueToDBValue(object)"/>.</summary>
        public static string DateToDBValue(object Wert) => ValueToDBValue(Wert);

        /// <summary>Datum und Zeit ohne Anführungszeichen, z.B. 2024-03-01 13:45:00.</summary>
        public static string DateTimeToDBValue(DateTime Wert) => Wert.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>Datum und Zeit in Anführungszeichen.</summary>
        public static string DateTimeToDBValueApostr(this DateTime Wert) => "'" + DateTimeToDBValue(Wert) + "'";

        /// <summary>Zeit als "hh:mm:ss" (aus TimeSpan, DateTime oder Text).</summary>
        public static string SafeTimeString(object Wert)
        {
            if (Wert is TimeSpan t) return t.ToString(@"hh\:mm\:ss");
            if (Wert is DateTime d) return d.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            string s = Convert.ToString(Wert)?.Trim() ?? "";
            return s.Length == 0 ? "00:00:00" : s;
        }

        /// <summary>Liste als SQL-Tupel, z.B. (1,2,3).</summary>
        public static string Tuple2String<T>(this IEnumerable<T> Werte) => "(" + string.Join(",", Werte.Select(w => ValueToDBValue(w))) + ")";

        public static string Tuple2String(this IEnumerable Werte) => Tuple2String(Werte.Cast<object>());

        /// <summary>Liste in Tupel zu höchstens <paramref name="Größe"/> Werten aufgeteilt.</summary>
        public static IEnumerable<string> Tuple2String<T>(IEnumerable<T> Werte, int Größe)
        {
            var liste = Werte.ToList();
            for (int i = 0; i < liste.Count; i += Größe)
                yield return Tuple2String(liste.Skip(i).Take(Größe));
        }

        private static bool IstNull(object Wert) => Wert == null || Wert is DBNull;

        public static int ToNullsafeInt(this object Wert, int Vorgabe = 0) => IstNull(Wert) ? Vorgabe : Convert.ToInt32(Wert, CultureInfo.InvariantCulture);
        public static string ToNullsafeString(this object Wert, string Vorgabe = "") => IstNull(Wert) ? Vorgabe : Convert.ToString(Wert, CultureInfo.InvariantCulture);
        public static decimal ToNullsafeDecimal(this object Wert, decimal Vorgabe = 0m) => IstNull(Wert) ? Vorgabe : Convert.ToDecimal(Wert, CultureInfo.InvariantCulture);
        public static int? ToNullableInt(this object Wert) => IstNull(Wert) ? null : Convert.ToInt32(Wert, CultureInfo.InvariantCulture);
        public static long? ToNullableLong(object Wert) => IstNull(Wert) ? null : Convert.ToInt64(Wert, CultureInfo.InvariantCulture);
        public static decimal? ToNullableDecimal(object Wert) => IstNull(Wert) ? null : Convert.ToDecimal(Wert, CultureInfo.InvariantCulture);
        public static bool? ToNullableBool(this object Wert) => IstNull(Wert) ? null : Convert.ToBoolean(Wert, CultureInfo.InvariantCulture);
        public static DateTime? ToNullableDateTime(this object Wert) => IstNull(Wert) ? null : Convert.ToDateTime(Wert, CultureInfo.InvariantCulture);

        /// <summary>Fremdschlüssel: 0 oder kleiner wird NULL.</summary>
        public static object NullSafeID(this int ID) => ID <= 0 ? DBNull.Value : ID;
        public static object NullSafeID(this int? ID) => ID.HasValue ? NullSafeID(ID.Value) : DBNull.Value;

        /// <summary>Fremdschlüssel als Parameterwert (Belege: Vorgabe -1 oder 0 heißt "keiner"): 0 oder kleiner wird NULL.</summary>
        public static object NullsafeInt(this int Wert) => NullSafeID(Wert);

        /// <summary>Fremdschlüssel: 0 wird NULL.</summary>
        public static object CheckDBNull0(int Wert) => Wert == 0 ? DBNull.Value : Wert;

        public static object NullSafeDecimal(this decimal? Wert) => Wert.HasValue ? Wert.Value : DBNull.Value;
        public static object NullSafeDecimal(this decimal Wert) => Wert;

        /// <summary>Text als Parameterwert: null wird NULL.</summary>
        public static object NullsafeString(this string Wert) => Wert == null ? DBNull.Value : Wert;

        /// <summary>Kultur zum Namen; ist er leer oder unbekannt, die erste gültige aus der Komma-Liste, sonst die aktuelle.</summary>
        public static CultureInfo GetCurrentCulture(string CultureName, string CsvKulturen)
        {
            foreach (string name in new[] { CultureName }.Concat((CsvKulturen ?? "").Split(',')))
            {
                if (string.IsNullOrWhiteSpace(name)) continue;
                try { return new CultureInfo(name.Trim()); }
                catch (CultureNotFoundException) { }
            }
            return CultureInfo.CurrentCulture;
        }

        /// <summary>Setzt Kultur und UI-Kultur des aktuellen Threads und der neuen Threads.</summary>
        public static void Update_CurrentCulture(string CultureName)
        {
            var ci = GetCurrentCulture(CultureName, null);
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
        }

        /// <summary>1, wenn das Betriebssystem auf Englisch für Europa (en-150, en-IE, en-MT) eingestellt ist, sonst 0.</summary>
        public static int AnalyzeOS()
        {
            string name = CultureInfo.InstalledUICulture.Name;
            return name == "en-150" || name == "en-IE" || name == "en-MT" ? 1 : 0;
        }
    }
}
