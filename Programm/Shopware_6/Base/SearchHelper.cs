using System.Collections.Generic;
using System.Linq;

namespace Shopware_6.Base
{
	/// <summary>
	/// Baut den JSON-Körper einer Suche (POST search/…) aus Teilen wie "filter", "includes" und "associations".
	/// </summary>
	public static class SearchHelper
	{
		/// <summary>
		/// "includes":{"alias":["feld", …]}: die Antwort enthält nur diese Felder.
		/// </summary>
		public static string CreateIncludes(string Alias, List<string> Felder)
			=> CreateIncludes((Alias, Felder));

		public static string CreateIncludes(params (string Alias, List<string> Felder)[] Teile)
			=> "\"includes\":{" + string.Join(",", Teile.Select(t =>
				   $"\"{t.Alias}\":[" + string.Join(",", t.Felder.Select(f => $"\"{f}\"")) + "]")) + "}";

		/// <summary>
		/// Fügt die Teile zu einem JSON-Objekt zusammen; leere Teile entfallen, ein Teil in geschweiften Klammern wird ausgepackt.
		/// </summary>
		public static string Join(params string[] Teile)
			=> Join((IEnumerable<string>)Teile);

		public static string Join(IEnumerable<string> Teile)
		{
			var liste = new List<string>();

			foreach (var teil in Teile)
			{
				var t = teil?.Trim();

				if (string.IsNullOrEmpty(t))
					continue;

				if (t.StartsWith("{") && t.EndsWith("}"))
					t = t.Substring(1, t.Length - 2).Trim();

				if (t.Length > 0)
					liste.Add(t);
			}

			return "{" + string.Join(",", liste) + "}";
		}
	}
}
