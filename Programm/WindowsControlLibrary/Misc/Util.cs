using System;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Kleine Helfer für Optionsbits, Vergleiche, Datumswerte und Schlüssel.
	/// Pfade und Zeitstempel: Util.Pfade.cs.
	/// </summary>
	public static partial class Util
	{
		/// <summary>Wahr, wenn alle Bits von Flag in Wert gesetzt sind (Optionsfelder wie eOptionen).</summary>
		public static bool HasFlag(int Wert, int Flag) => (Wert & Flag) == Flag;

		public static T Min<T>(this T A, T B) where T : IComparable<T> => A.CompareTo(B) <= 0 ? A : B;

		public static T Max<T>(this T A, T B) where T : IComparable<T> => A.CompareTo(B) >= 0 ? A : B;

		/// <summary>Wert in die Grenzen Min..Max gezogen (gespeicherte Teilmengen einer Position: 0..Menge).</summary>
		public static T Clamp<T>(this T Wert, T Min, T Max) where T : IComparable<T>
			=> Wert.CompareTo(Min) < 0 ? Min : Wert.CompareTo(Max) > 0 ? Max : Wert;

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
		public static System.Drawing.Point Add(this System.Drawing.Point A, System.Drawing.Point B) => new System.Drawing.Point(A.X + B.X, A.Y + B.Y);

		public static System.Drawing.Point Subtract(this System.Drawing.Point A, System.Drawing.Point B) => new System.Drawing.Point(A.X - B.X, A.Y - B.Y);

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

		/// <summary>
		/// Datum plus Monate wie <see cref="DateTime.AddMonths"/>; fällt Datum auf den letzten Tag seines Monats, ist das
		/// Ergebnis der letzte Tag des Zielmonats. So bleiben Periodenenden am Monatsende (31.03. → 30.04. → 31.05.)
		/// statt auf den 30. zu rutschen (Verträge, wiederkehrende Buchungen).
		/// </summary>
		public static DateTime AddMonth(DateTime Datum, int Monate)
		{
			DateTime Ergebnis = Datum.AddMonths(Monate);
			if (Datum.Day == DateTime.DaysInMonth(Datum.Year, Datum.Month))
				Ergebnis = Ergebnis.AddDays(DateTime.DaysInMonth(Ergebnis.Year, Ergebnis.Month) - Ergebnis.Day);
			return Ergebnis;
		}

		/// <summary>Zwei 32-Bit-Werte zu einem Schlüssel: Hoch in den oberen, Niedrig in den unteren 32 Bit.</summary>
		public static ulong JoinUInt64(int Hoch, int Niedrig) => ((ulong)(uint)Hoch << 32) | (uint)Niedrig;

		/// <summary>Umkehrung von <see cref="JoinUInt64"/>: gibt den oberen Wert zurück, den unteren in Niedrig.</summary>
		public static int SplitUInt64(ulong Schlüssel, ref int Niedrig)
		{
			Niedrig = (int)(uint)Schlüssel;
			return (int)(uint)(Schlüssel >> 32);
		}

		/// <summary><see cref="string.Format(string, object[])"/> am Formattext (SQL-Texte mit IDs).</summary>
		public static string Frmt(this string Format, params object[] Werte) => string.Format(Format, Werte);
	}
}
