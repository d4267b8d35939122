/*
 * Describes how a database column is read from a DataReaderEx, turned into display text and
 * reduced to a sort key. The non-generic base class holds shared ready-made instances and factory
 * methods. The generic subclass stores three delegates: SqlSelector reads a value at a column
 * index, Formatter turns that value into text, and Comparer gives the value used for sorting. The
 * static instances are single shared objects with public mutable fields, so changing one affects
 * every column that uses it. FaNummer and WertEinheit read two adjacent columns, i and i+1.
 */
using DatabaseLibrary;
using DatabaseLibrary.JSON;
using System;
using System.Globalization;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace WindowsControlLibrary.BaseControls.ListViewControl
{
	/// <summary>
	/// Spalteninformationen und Standarddarstellungen von Datenbankspalten.
	/// </summary>
	public abstract class ColumnType
	{
		/// <summary>
		/// Only the ColumnType&lt;TValue&gt; constructor sets this; the category can differ from
		/// the value type, e.g. CalendarWeek holds a date but reports STRING.
		/// </summary>
		public ZephirColumnTypes ZephirColumnType;

		/// <summary>
		/// A null reader or a DBNull cell yields null; otherwise the raw string is shown unchanged.
		/// </summary>
		public static ColumnType<string> String { get; } = new ColumnType<string>(Formatter: v => v, ZephirColumnType: ZephirColumnTypes.STRING, SqlSelector: (dr, c) => dr?.IsDBNull(c) == false ? dr.GetString(c) : null);

		/// <summary>
		/// There is no DBNull check here; the cell is read as a string and passed through ZJson
		/// with the current user's IsoCode.
		/// </summary>
		public static ColumnType<string> JsonString { get; } = new ColumnType<string>(Formatter: v => v, ZephirColumnType: ZephirColumnTypes.STRING, SqlSelector: (dr, c) => new ZJson(User.Current.IsoCode, dr!.GetString(c)).GetString());

		/// <summary>
		/// The fixed pattern gives two-digit day and month and a four-digit year, independent of
		/// the current culture.
		/// </summary>
		public static ColumnType<DateTime?> Date { get; } = new ColumnType<DateTime?>(Formatter: v => v == null ? null : v.Value.ToString("dd.MM.yyyy"), ZephirColumnType: ZephirColumnTypes.DATE, SqlSelector: (dr, i) => DbTools.ToNullableDateTime(dr![i]));

		/// <summary>
		/// Zeit, formatiert HH:mm.
		/// </summary>
		public static ColumnType<DateTime?> Time { get; } = new ColumnType<DateTime?>(Formatter: v => v == null ? null : v.Value.ToString("HH:mm"), ZephirColumnType: ZephirColumnTypes.TIME, SqlSelector: (dr, i) => DbTools.ToNullableDateTime(dr![i]));

		/// <summary>
		/// The parameterless ToString uses the current culture's date and time pattern.
		/// </summary>
		public static ColumnType<DateTime?> DateTime { get; } = new ColumnType<DateTime?>(Formatter: v => v == null ? null : v.Value.ToString(), ZephirColumnType: ZephirColumnTypes.DATETIME, SqlSelector: (dr, i) => DbTools.ToNullableDateTime(dr![i]));

		/// <summary>
		/// Shared by the CalendarWeek formatter.
		/// </summary>
		private static GregorianCalendar calendar = new GregorianCalendar(GregorianCalendarTypes.Localized);

		/// <summary>
		/// Shows only the week number (1 to 53, weeks start Monday, the first week has at least
		/// four days), but the default Comparer sorts by the full DateTime, so order is
		/// chronological.
		/// </summary>
		public static ColumnType<DateTime?> CalendarWeek { get; } = new ColumnType<DateTime?>(Formatter: v => v == null ? null : calendar.GetWeekOfYear(v.Value, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday).ToString(), ZephirColumnType: ZephirColumnTypes.STRING, SqlSelector: (dr, i) => DbTools.ToNullableDateTime(dr![i]));



		/// <summary>
		/// Column i holds the number and column i+1 the FertigungsauftragArt ID, which becomes null
		/// on DBNull; only the number is shown and used for sorting.
		/// </summary>
		public static ColumnType<(FertigungsauftragArt FaArt, int? NummerAsInt)> FaNummer { get; } = new ColumnType<(FertigungsauftragArt FaArt, int? NummerAsInt)>(Formatter: v => v.NummerAsInt?.ToString(), ZephirColumnType: ZephirColumnTypes.STRING, (dr, i) => (Convert.IsDBNull(dr![i + 1]) ? null : FertigungsauftragArt.GetByID(Convert.ToInt32(dr[i + 1])), DbTools.ToNullableInt(dr[i])), v => v.NummerAsInt);

		/// <summary>
		/// No SqlSelector is given, so values must come from elsewhere; sorting uses the minutes
		/// through the default Comparer.
		/// </summary>
		public static readonly ColumnType<int> MinutenString = new ColumnType<int>(Formatter: m => Mgmt.EinsatzPlanung.Spanne.GetMinutenString(m, Mgmt.EinsatzPlanung.Spanne.StringFormat.StundenMinuten), ZephirColumnType: ZephirColumnTypes.INT);
		/// <summary>
		/// A null value shows the translated "(offen)" text instead of a duration.
		/// </summary>
		public static readonly ColumnType<int?> MinutenStringOffen = new ColumnType<int?>(Formatter: m => m == null ? Sprachtools.Translate("(offen)") : Mgmt.EinsatzPlanung.Spanne.GetMinutenString(m.Value, Mgmt.EinsatzPlanung.Spanne.StringFormat.StundenMinuten), ZephirColumnType: ZephirColumnTypes.INT);
		/// <summary>
		/// Whenever Minuten has a value, MinutenRef is read with .Value, so it must be non-null
		/// then.
		/// </summary>
		public static readonly ColumnType<(int? Minuten, int? MinutenRef)> MinutenStringOffenMitRef = new ColumnType<(int? Minuten, int? MinutenRef)>(Formatter: m => m.Minuten == null ? Sprachtools.Translate("(offen)") : Mgmt.EinsatzPlanung.Spanne.GetMinutenString(m.Minuten.Value, Mgmt.EinsatzPlanung.Spanne.StringFormat.StundenMinuten) + " (" + Mgmt.EinsatzPlanung.Spanne.GetMinutenString(m.MinutenRef!.Value, Mgmt.EinsatzPlanung.Spanne.StringFormat.StundenMinuten) + ")", ZephirColumnType: ZephirColumnTypes.INT);
		/// <summary>
		/// Sorting uses Minuten alone; the reference value only appears in the parentheses.
		/// </summary>
		public static readonly ColumnType<(int Minuten, int MinutenRef)> MinutenStringMitRef = new ColumnType<(int Minuten, int MinutenRef)>(Formatter: ele => Mgmt.EinsatzPlanung.Spanne.GetMinutenString(ele.Minuten, Mgmt.EinsatzPlanung.Spanne.StringFormat.StundenMinuten) + " (" + Mgmt.EinsatzPlanung.Spanne.GetMinutenString(ele.MinutenRef, Mgmt.EinsatzPlanung.Spanne.StringFormat.StundenMinuten) + ")", ZephirColumnType: ZephirColumnTypes.INT, Comparer: v => v.Minuten);

		/// <summary>
		/// The sort key drops the time of day of Zeitpunkt and adds Minuten, a missing value
		/// counting as 0; e.g. Minuten 90 gives that day at 01:30. A null Zeitpunkt gives null text
		/// and a null key.
		/// </summary>
		public static readonly ColumnType<(DateTime? Zeitpunkt, int? Minuten)> ZeitpunktString = new ColumnType<(DateTime? Zeitpunkt, int? Minuten)>(Formatter: ele => ele.Zeitpunkt == null ? null : Mgmt.EinsatzPlanung.Spanne.GetZeitpunktString(ele.Zeitpunkt.Value, ele.Minuten), ZephirColumnType: ZephirColumnTypes.DATE, null, Comparer: ele => ele.Zeitpunkt?.Date.AddMinutes(ele.Minuten ?? 0));
		/// <summary>
		/// Same sort key as ZeitpunktString; MinutenRef only affects the text.
		/// </summary>
		public static readonly ColumnType<(DateTime? Zeitpunkt, int? Minuten, int? MinutenRef)> ZeitpunktStringMitRef = new ColumnType<(DateTime? Zeitpunkt, int? Minuten, int? MinutenRef)>(Formatter: ele => ele.Zeitpunkt == null ? null : Mgmt.EinsatzPlanung.Spanne.GetZeitpunktString(ele.Zeitpunkt.Value, ele.Minuten) + " (" + Mgmt.EinsatzPlanung.Spanne.GetZeitpunktString(ele.Zeitpunkt.Value, ele.MinutenRef) + ")", ZephirColumnType: ZephirColumnTypes.DATE, null, Comparer: ele => ele.Zeitpunkt?.Date.AddMinutes(ele.Minuten ?? 0));

		/// <summary>
		/// True shows a check mark, false a middle dot and null no text.
		/// </summary>
		public static ColumnType<bool?> Bool { get; } = new ColumnType<bool?>(Formatter: v => v == true ? "✔" : v == false ? "·" : null, ZephirColumnType: ZephirColumnTypes.BOOLEAN, SqlSelector: (dr, i) => DbTools.ToNullableBool(dr![i]));

		public static ColumnType<int?> Int { get; } = new ColumnType<int?>(Formatter: v => v == null ? null : v.Value.ToString(), ZephirColumnType: ZephirColumnTypes.INT, SqlSelector: (dr, i) => DbTools.ToNullableInt(dr![i]));
		/// <summary>
		/// Long values are tagged INT like Int.
		/// </summary>
		public static ColumnType<long?> Long { get; } = new ColumnType<long?>(Formatter: v => v == null ? null : v.Value.ToString(), ZephirColumnType: ZephirColumnTypes.INT, SqlSelector: (dr, i) => DbTools.ToNullableLong(dr![i]));

		public static ColumnType<decimal?> Decimal { get; } = new ColumnType<decimal?>(Formatter: v => v == null ? null : v.Value.ToString(), ZephirColumnType: ZephirColumnTypes.DECIMAL, SqlSelector: (dr, i) => DbTools.ToNullableDecimal(dr![i]));

		/// <summary>
		/// Suffix is appended only to non-null values; null shows NullText, and a null Format uses
		/// the general format.
		/// </summary>
		public static ColumnType<decimal?> DecimalFormat(string? Format = null, string? NullText = null, string? Suffix = null) => new ColumnType<decimal?>(v => v != null ? v.Value.ToString(Format) + Suffix : NullText, ZephirColumnTypes.DECIMAL, (dr, i) => DbTools.ToNullableDecimal(dr![i]));
		/// <summary>
		/// Builds a standard numeric format, e.g. Nks 2 gives "n2", which shows 1234.5 as
		/// "1,234.50" under en-US.
		/// </summary>
		public static ColumnType<decimal?> DecimalFormat(int Nks, string? NullText = null, string? Suffix = null) => DecimalFormat("n" + Nks, NullText, Suffix);
		/// <summary>
		/// Same null and suffix rules as DecimalFormat, with the text produced by Format.Menge.
		/// </summary>
		public static ColumnType<decimal?> DecimalMenge(string? NullText = null, string? Suffix = null) => new ColumnType<decimal?>(v => v == null ? NullText : WindowsControlLibrary.Misc.Format.Menge(v.Value) + Suffix, ZephirColumnTypes.DECIMAL, (dr, i) => DbTools.ToNullableDecimal(dr![i]));
		public static ColumnType<decimal?> DecimalMinNks(string? NullText = null, string? Suffix = null) => new ColumnType<decimal?>(v => v == null ? NullText : WindowsControlLibrary.Misc.Format.NKSMinAnzeige(v.Value) + Suffix, ZephirColumnTypes.DECIMAL, (dr, i) => DbTools.ToNullableDecimal(dr![i]));



		public static ColumnType<int?> IntFormat(string? NullText = null, string? Suffix = null) => new ColumnType<int?>(v => v != null ? v.Value.ToString() + Suffix : NullText, ZephirColumnTypes.INT, (dr, i) => DbTools.ToNullableInt(dr![i]));
		public static ColumnType<long?> LongFormat(string? NullText = null, string? Suffix = null) => new ColumnType<long?>(v => v != null ? v.Value.ToString() + Suffix : NullText, ZephirColumnTypes.INT, (dr, i) => DbTools.ToNullableLong(dr![i]));
		/// <summary>
		/// A null Format or Provider falls back to the general pattern and the current culture.
		/// </summary>
		public static ColumnType<DateTime?> DateTimeFormat(string? Format = null, IFormatProvider? Provider = null, string? NullText = null, string? Suffix = null) => new ColumnType<DateTime?>(v => v != null ? v.Value.ToString(Format, Provider) + Suffix : NullText, ZephirColumnTypes.DATETIME, (dr, i) => DbTools.ToNullableDateTime(dr![i]));

		public static ColumnType<T> EnumWrapper<T>(Func<int, int>? IdSelector = null) where T : EnumWrapper
		{
			// Without a selector the stored integer is used directly as the ID.
			IdSelector ??= i => i;
			// DBNull yields default(T), i.e. null; text and sort key are both Bezeichnung, so the
			// column sorts alphabetically by label.
			return new ColumnType<T>(v => v?.Bezeichnung, ZephirColumnTypes.STRING, (dr, c) => dr!.IsDBNull(c) ? default(T) : WindowsControlLibrary.Base.EnumWrapper.GetByID<T>(IdSelector(dr.GetInt32(c))), v => v?.Bezeichnung);
		}
		/// <summary>
		/// Value and unit are read from columns i and i+1; a null result shows NullText.
		/// </summary>
		public static ColumnType<WertEinheit> WertEinheit(string? Format = null, string? NullText = null) => new ColumnType<WertEinheit>(v => v?.ToString(Format) ?? NullText, ZephirColumnTypes.EINHEIT, (dr, i) => WindowsControlLibrary.Misc.WE.GetWertEinheit(dr!, i, i + 1));
	}

	public class ColumnType<TValue> : ColumnType
	{
		/// <summary>
		/// Receives the possibly null value and returns the cell text.
		/// </summary>
		public Func<TValue?, string?> Formatter;
		/// <summary>
		/// Wenn null dann wird die Spalte mit Comparer=v=>v gesetzt um sortiert zu sein.
		/// </summary>
		public Func<TValue?, object?>? Comparer;
		/// <summary>
		/// May be null, as for the minute and Zeitpunkt types, which are filled without a reader.
		/// </summary>
		public Func<DataReaderEx?, int, TValue?>? SqlSelector;

		public ColumnType(Func<TValue?, string?> Formatter, ZephirColumnTypes ZephirColumnType, Func<DataReaderEx?, int, TValue?>? SqlSelector = null, Func<TValue?, object?>? Comparer = null)
		{
			this.Formatter = Formatter;
			this.ZephirColumnType = ZephirColumnType;
			this.SqlSelector = SqlSelector;
			// A missing Comparer is replaced by the identity, so after construction the value
			// itself serves as the sort key.
			this.Comparer = Comparer ?? (c => c);
		}
	}
}
