using System;
using System.Linq;
using DatabaseLibrary;

namespace WindowsControlLibrary.Misc
{
	/// <summary>
	/// Baut die WHERE-Bedingung der Suchpanels aus einem Suchtext.
	/// </summary>
	public static class SucheToolkit
	{
		/// <summary>
		/// Jedes Wort des Suchtexts muss in einem der Felder vorkommen: (f1 LIKE '%w1%' OR f2 LIKE '%w1%') AND (…).
		/// Ein "*" im Wort ist der Platzhalter, dann gilt das Muster genau so (z.B. "Bau*" beginnt mit "Bau");
		/// ein führendes "+" vor einem solchen Muster wird entfernt. Ohne Wörter: (1=1).
		/// </summary>
		public static string GetSuchString(string[] Felder, string Suchtext) => GetSuchString(Felder, Suchtext, false);

		/// <summary>
		/// Wie <see cref="GetSuchString(string[], string)"/>; mit <paramref name="GanzerText"/> gilt der ganze Suchtext
		/// (ohne Ränder) als ein einziges Wort, auch wenn er Leerzeichen enthält (z.B. Serien- und Chargennummern).
		/// </summary>
		public static string GetSuchString(string[] Felder, string Suchtext, bool GanzerText)
		{
			string[] wörter = GanzerText
				? ((Suchtext ?? "").Trim() == "" ? new string[0] : new[] { Suchtext.Trim() })
				: (Suchtext ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (wörter.Length == 0 || Felder == null || Felder.Length == 0)
				return "(1=1)";
			return string.Join(" AND ", wörter.Select(wort =>
			{
				string muster = wort.Contains("*")
					? string.Join("%", wort.TrimStart('+').Split('*').Select(DbTools.EscapeFullText))
					: "%" + DbTools.EscapeFullText(wort) + "%";
				return "(" + string.Join(" OR ", Felder.Select(f => f + " LIKE '" + muster + "'")) + ")";
			}));
		}
	}
}
