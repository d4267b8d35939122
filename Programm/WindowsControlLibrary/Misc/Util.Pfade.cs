using System;
using System.IO;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Kleine Helfer für Pfade, Zeitstempel und Regex-Muster.
	/// </summary>
	public static partial class Util
	{
		/// <summary>
		/// Wahr, wenn Ordner gleich Elter ist oder darunter liegt.
		/// </summary>
		public static bool IsParentDirectory(string Elter, string Ordner)
		{
			if (string.IsNullOrEmpty(Elter) || string.IsNullOrEmpty(Ordner))
				return false;
			var e = NormalisierePfad(Elter);
			var o = NormalisierePfad(Ordner);
			return IsEqualPath(e, o) || o.StartsWith(e + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsEqualPath(string Pfad1, string Pfad2)
		{
			if (Pfad1 == null || Pfad2 == null)
				return Pfad1 == Pfad2;
			return string.Equals(NormalisierePfad(Pfad1), NormalisierePfad(Pfad2), StringComparison.OrdinalIgnoreCase);
		}

		static string NormalisierePfad(string Pfad)
			=> Path.GetFullPath(Pfad.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar);

		/// <summary>
		/// Schneidet Sekunden und Bruchteile ab.
		/// </summary>
		public static DateTime RoundMinute(DateTime Zeit)
			=> new DateTime(Zeit.Year, Zeit.Month, Zeit.Day, Zeit.Hour, Zeit.Minute, 0, Zeit.Kind);

		/// <summary>
		/// Benannte Regex-Gruppe, z.B. GetRegexGroup("modul", @"\d+") = (?&lt;modul&gt;\d+).
		/// </summary>
		public static string GetRegexGroup(string Name, string Muster)
			=> "(?<" + Name + ">" + Muster + ")";

		/// <summary>
		/// Kalenderwoche nach DIN/ISO (erste Woche mit vier Tagen, Wochenbeginn Montag), wie die KW-Terminierung sie zählt.
		/// </summary>
		public static int CalendarWeek(DateTime Datum)
			=> System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(Datum, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
	}
}
