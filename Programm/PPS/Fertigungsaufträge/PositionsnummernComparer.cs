using System;
using System.Collections.Generic;

namespace PPS.Fertigungsaufträge
{
	/// <summary>
	/// Vergleicht Positionsnummern von Fertigungsauftragspositionen ("10", "10-20", "10-20-30"): Teil für Teil (durch '-'
	/// getrennt) als Zahl, nicht numerische Teile als Text; eine kürzere Nummer mit gleichem Anfang steht vorn.
	/// </summary>
	public class PositionsnummernComparer : IComparer<string>
	{
		public int Compare(string x, string y)
		{
			if (ReferenceEquals(x, y)) return 0;
			if (x == null) return -1;
			if (y == null) return 1;
			string[] a = x.Split('-'), b = y.Split('-');
			for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
			{
				int c = CompareTeil(a[i], b[i]);
				if (c != 0) return c;
			}
			return a.Length.CompareTo(b.Length);
		}

		/// <summary>
		/// Vergleicht nur den letzten Teil der beiden Nummern ("10-30" nach "20-20").
		/// </summary>
		public static int CompareLetzteNummer(string x, string y)
		{
			if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
			return CompareTeil(x.Substring(x.LastIndexOf('-') + 1), y.Substring(y.LastIndexOf('-') + 1));
		}

		private static int CompareTeil(string a, string b)
		{
			bool na = long.TryParse(a, out long la), nb = long.TryParse(b, out long lb);
			if (na && nb) return la.CompareTo(lb);
			if (na != nb) return na ? -1 : 1;
			return string.Compare(a, b, StringComparison.Ordinal);
		}
	}
}
