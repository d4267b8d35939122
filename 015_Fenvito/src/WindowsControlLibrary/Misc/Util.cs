using System;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Kleine Helfer für Optionsbits, Vergleiche und Datumswerte.
	/// (Nicht zu verwechseln mit Tools.Util der UpdateLibrary.)
	/// </summary>
	public static partial class Util
	{
		/// <summary>Wahr, wenn alle Bits von Flag in Wert gesetzt sind (Optionsfelder wie eOptionen).</summary>
		public static bool HasFlag(int Wert, int Flag) => (Wert & Flag) == Flag;

		public static T Min<T>(T A, T B) where T : IComparable<T> => A.CompareTo(B) <= 0 ? A : B;

		public static T Max<T>(T A, T B) where T : IComparable<T> => A.CompareTo(B) >= 0 ? A : B;

		/// <summary>Kleinerer Wert; ein fehlender Wert zählt nicht (beide fehlend: <see langword="null"/>).</summary>
		public static T? Min<T>(T? A, T? B) where T : struct, IComparable<T>
			=> A == null ? B : B == null ? A : Min(A.Value, B.Value);

		/// <summary>Größerer Wert; ein fehlender Wert zählt nicht (beide fehlend: <see langword="null"/>).</summary>
		public static T? Max<T>(T? A, T? B) where T : struct, IComparable<T>
			=> A == null ? B : B == null ? A : Max(A.Value, B.Value);

		public static DateTime FirstDayInMonth(DateTime Datum) => new DateTime(Datum.Year, Datum.Month, 1);

		public static bool IsWochenende(DayOfWeek Tag) => Tag == DayOfWeek.Saturday || Tag == DayOfWeek.Sunday;
	}
}
