/*
 * Wraps a DateTime in a reference type, so a database date can be null and still be compared and
 * converted. The arithmetic methods return new instances, implicit conversions work in both
 * directions with DateTime, and equality, ordering and hashing all use Datum. Comparison operators
 * with a null side return false instead of throwing, while the minus operators need both sides
 * non-null.
 */
using System;

namespace DatabaseLibrary
{
    /// <summary>
    /// Datum (mit Uhrzeit) eines Datensatzes, wie es in DATE-/DATETIME-Spalten steht.
    /// Ein fehlender Wert (NULL in der Datenbank) ist <see langword="null"/>.
    /// Vergleiche und Differenzen gehen über <see cref="Datum"/>.
    /// </summary>
    [Serializable]
    public class ZephirDate : IComparable, IComparable<ZephirDate>, IEquatable<ZephirDate>
    {
        /// <summary>Größtes Datum, das als "kein Ende" gespeichert wird.</summary>
        public static readonly DateTime MaxDate = new DateTime(9999, 12, 31);

        /// <summary>
        /// The property is settable, so changing it on a shared instance affects every holder; the
        /// Add methods leave it untouched and return new objects.
        /// </summary>
        public DateTime Datum { get; set; }

        public ZephirDate(DateTime Datum) => this.Datum = Datum;

        public int Year => Datum.Year;
        public int Month => Datum.Month;
        public int Day => Datum.Day;
        public DateTime Date => Datum.Date;
        public DayOfWeek DayOfWeek => Datum.DayOfWeek;
        public long Ticks => Datum.Ticks;
        public TimeSpan TimeOfDay => Datum.TimeOfDay;

        public ZephirDate AddDays(double Tage) => new ZephirDate(Datum.AddDays(Tage));
        public ZephirDate AddMonths(int Monate) => new ZephirDate(Datum.AddMonths(Monate));
        public ZephirDate AddYears(int Jahre) => new ZephirDate(Datum.AddYears(Jahre));
        public ZephirDate Add(TimeSpan Dauer) => new ZephirDate(Datum.Add(Dauer));
        public TimeSpan Subtract(DateTime Wert) => Datum.Subtract(Wert);
        public ZephirDate Subtract(TimeSpan Dauer) => new ZephirDate(Datum.Subtract(Dauer));

        public string ToShortDateString() => Datum.ToShortDateString();
        public string ToString(string Format) => Datum.ToString(Format);
        /// <summary>
        /// Das Datum in der Form der Datenbank (Jahr-Monat-Tag ohne führende Nullen, z.B. "2026-3-1"): die Aufrufer setzen
        /// es so in SQL-Texte (dateAusgang&gt;='…') und Parameter und prüfen das leere Datum auf "1-1-1"; zur Anzeige dient
        /// <see cref="ToShortDateString"/>.
        /// </summary>
        public override string ToString() => Datum.Year + "-" + Datum.Month + "-" + Datum.Day;

        /// <summary>Datum als Wert für eine SQL-Anweisung, z.B. '2024-03-01'.</summary>
        public string ToDBValue() => "'" + Datum.ToString("yyyy-MM-dd") + "'";

        /// <summary>
        /// Only the date part is compared with 9999-12-31, so any time on that day also counts as
        /// the open end; null is never the max date.
        /// </summary>
        public static bool IsMaxDate(ZephirDate Datum) => Datum != null && Datum.Datum.Date >= MaxDate;

        /// <summary>Datum als Zahl JJJJMMTT (0 bei <see langword="null"/>).</summary>
        public static int ZephirDateToInt(ZephirDate Datum) => Datum == null ? 0 : Datum.Year * 10000 + Datum.Month * 100 + Datum.Day;

        /// <summary>Zahl JJJJMMTT als { Jahr, Monat, Tag }.</summary>
        public static int[] IntToZephirDateParameter(int Wert) => new[] { Wert / 10000, Wert / 100 % 100, Wert % 100 };

        public static implicit operator ZephirDate(DateTime Wert) => new ZephirDate(Wert);
        /// <summary>
        /// A null DateTime? gives a null ZephirDate; this conversion is explicit, unlike the one
        /// from DateTime.
        /// </summary>
        public static explicit operator ZephirDate(DateTime? Wert) => Wert.HasValue ? new ZephirDate(Wert.Value) : null;
        /// <summary>
        /// Converting a null ZephirDate to DateTime throws a NullReferenceException; the DateTime?
        /// conversion below maps null to null.
        /// </summary>
        public static implicit operator DateTime(ZephirDate Wert) => Wert.Datum;
        public static implicit operator DateTime?(ZephirDate Wert) => Wert?.Datum;


        /// <summary>
        /// Two nulls are equal by reference, a null and an instance are never equal, and the
        /// DateTime overloads treat a null ZephirDate as unequal to every DateTime.
        /// </summary>
        public static bool operator ==(ZephirDate a, ZephirDate b) => ReferenceEquals(a, b) || (!(a is null) && !(b is null) && a.Datum == b.Datum);
        public static bool operator !=(ZephirDate a, ZephirDate b) => !(a == b);
        public static bool operator ==(ZephirDate a, DateTime b) => !(a is null) && a.Datum == b;
        public static bool operator !=(ZephirDate a, DateTime b) => !(a == b);
        public static bool operator ==(DateTime a, ZephirDate b) => b == a;
        public static bool operator !=(DateTime a, ZephirDate b) => !(b == a);

        /// <summary>
        /// With a null operand every ordering operator returns false, so neither a &lt; b nor a
        /// &gt;= b holds; CompareTo instead ranks any instance above null.
        /// </summary>
        public static bool operator <(ZephirDate a, ZephirDate b) => a is null || b is null ? false : a.Datum < b.Datum;
        public static bool operator >(ZephirDate a, ZephirDate b) => a is null || b is null ? false : a.Datum > b.Datum;
        public static bool operator <=(ZephirDate a, ZephirDate b) => a is null || b is null ? false : a.Datum <= b.Datum;
        public static bool operator >=(ZephirDate a, ZephirDate b) => a is null || b is null ? false : a.Datum >= b.Datum;
        public static bool operator <(ZephirDate a, DateTime b) => !(a is null) && a.Datum < b;
        public static bool operator >(ZephirDate a, DateTime b) => !(a is null) && a.Datum > b;
        public static bool operator <=(ZephirDate a, DateTime b) => !(a is null) && a.Datum <= b;
        public static bool operator >=(ZephirDate a, DateTime b) => !(a is null) && a.Datum >= b;
        public static bool operator <(DateTime a, ZephirDate b) => !(b is null) && a < b.Datum;
        public static bool operator >(DateTime a, ZephirDate b) => !(b is null) && a > b.Datum;
        public static bool operator <=(DateTime a, ZephirDate b) => !(b is null) && a <= b.Datum;
        public static bool operator >=(DateTime a, ZephirDate b) => !(b is null) && a >= b.Datum;

        /// <summary>
        /// Subtracting two dates yields a TimeSpan and needs both operands to be non-null.
        /// </summary>
        public static TimeSpan operator -(ZephirDate a, ZephirDate b) => a.Datum - b.Datum;
        public static TimeSpan operator -(ZephirDate a, DateTime b) => a.Datum - b;
        public static TimeSpan operator -(DateTime a, ZephirDate b) => a - b.Datum;
        public static ZephirDate operator -(ZephirDate a, TimeSpan b) => new ZephirDate(a.Datum - b);
        public static ZephirDate operator +(ZephirDate a, TimeSpan b) => new ZephirDate(a.Datum + b);

        public int CompareTo(ZephirDate other) => other is null ? 1 : Datum.CompareTo(other.Datum);
        /// <summary>
        /// An object that is neither a ZephirDate nor a DateTime, including null, compares as
        /// smaller, so 1 is returned.
        /// </summary>
        public int CompareTo(object obj) => obj is ZephirDate z ? CompareTo(z) : obj is DateTime d ? Datum.CompareTo(d) : 1;
        public bool Equals(ZephirDate other) => this == other;
        public override bool Equals(object obj) => obj is ZephirDate z ? this == z : obj is DateTime d && Datum == d;
        /// <summary>
        /// The hash comes from Datum to match Equals, so changing Datum of an instance that is
        /// stored as a dictionary key changes its hash.
        /// </summary>
        public override int GetHashCode() => Datum.GetHashCode();
    }
}
