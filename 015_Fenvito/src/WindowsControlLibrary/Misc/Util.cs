using System;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Kleine Helfer für Optionsbits, Vergleiche, Datumswerte und Schlüssel.
	/// Pfade und Zeitstempel: Util.2.cs.
	/// </summary>
	public static partial class Util
	{
		/// <summary>Wahr, wenn alle Bits von Flag in Wert gesetzt sind (Optionsfelder wie eOptionen).</summary>
		public static bool HasFlag(int Wert, int Flag) => (Wert & Flag) == Flag;

		public static T Min<T>(this T A, T B) where T : IComparable<T> => A.CompareTo(B) <= 0 ? A : B;

		public static T Max<T>(this T A, T B) where T : IComparable<T> => A.CompareTo(B) >= 0 ? A : B;

		/// <summary>Kleinerer Wert; ein fehlender Wert zählt nicht (beide fehlend: <see langword="null"/>).</summary>
		public static T? Min<T>(T? A, T? B) where T : struct, IComparable<T>
			=> A == null ? B : B == null ? A : Min(A.Value, B.Value);

		/// <summary>Größerer Wert; ein fehlender Wert zählt nicht (beide fehlend: <see langword="null"/>).</summary>
		public static T? Max<T>(T? A, T? B) where T : struct, IComparable<T>
			=> A == null ? B : B == null ? A : Max(A.Value, B.Value);

		public static DateTime FirstDayInMonth(this DateTime Datum) => new DateTime(Datum.Year, Datum.Month, 1);

		/// <summary>Der Tag selbst, wenn er auf den Wochentag fällt, sonst der letzte solche Tag davor.</summary>
		public static DateTime VorherigerWochentag(this DateTime Datum, DayOfWeek Wochentag)
			=> Datum.AddDays(-(((int)Datum.DayOfWeek - (int)Wochentag + 7) % 7));

		/// <summary>Punkte komponentenweise addiert bzw. abgezogen (Verschiebungen auf der Plantafel).</summary>
		public static System.Drawing.Point Add(System.Drawing.Point A, System.Drawing.Point B) => new System.Drawing.Point(A.X + B.X, A.Y + B.Y);

		public static System.Drawing.Point Subtract(System.Drawing.Point A, System.Drawing.Point B) => new System.Drawing.Point(A.X - B.X, A.Y - B.Y);

		public static bool IsWochenende(DayOfWeek Tag) => Tag == DayOfWeek.Saturday || Tag == DayOfWeek.Sunday;

		/// <summary>
		/// Datum plus Tage, begrenzt auf <see cref="DateTime.MinValue"/>/<see cref="DateTime.MaxValue"/>, statt über den
		/// Rand hinaus eine Ausnahme zu werfen (Fristen aus Einstellungswerten).
		/// </summary>
		public static DateTime AddDays(DateTime Datum, double Tage)
		{
			if (Tage < 0 && (Datum - DateTime.MinValue).TotalDays <= -Tage) return DateTime.MinValue;
			if (Tage > 0 && (DateTime.MaxValue - Datum).TotalDays <= Tage) return DateTime.MaxValue;
			return Datum.AddDays(Tage);
		}

		/// <summary>Zwei 32-Bit-Werte zu einem Schlüssel: Hoch in den oberen, Niedrig in den unteren 32 Bit.</summary>
		public static ulong JoinUInt64(int Hoch, int Niedrig) => ((ulong)(uint)Hoch << 32) | (uint)Niedrig;
	}
}
