/*
 * Builds the JSON filter part of a search request, with one equals condition per field and value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Shopware_6.Base
{
	/// <summary>
	/// Suchteil "filter":[{"type":"equals","field":…,"value":…}, …]; mehrere Bedingungen gelten zusammen (und).
	/// </summary>
	public static class JsonEqualsFilter
	{
		public static string CreateFilterString(string Feld, object Wert)
			=> CreateFilterString((Feld, Wert));

		public static string CreateFilterString(params (string Feld, object Wert)[] Bedingungen)
		{
			var filter = new JArray(Bedingungen.Select(b => new JObject
			{
				["type"] = "equals",
				["field"] = b.Feld,
				["value"] = b.Wert == null ? JValue.CreateNull() : JToken.FromObject(b.Wert)
			}));

			// Returns a fragment without braces: ("id", 5) gives
			// "filter":[{"type":"equals","field":"id","value":5}], and null values become JSON
			// null.
			return "\"filter\":" + filter.ToString(Formatting.None);
		}
	}
}
