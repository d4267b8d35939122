using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Data.Interfaces;

namespace Shopware_6.Base
{
	/// <summary>
	/// Fehlereintrag einer Antwort 400 (ungültige Anfrage), mit Verweis auf das fehlerhafte Feld.
	/// </summary>
	public class ErrorDetails_400 : IErrorDetailBase
	{
		[JsonProperty("status")] public string Status { get; set; }
		[JsonProperty("code")] public string Code { get; set; }
		[JsonProperty("title")] public string Title { get; set; }
		[JsonProperty("detail")] public string Detail { get; set; }
		[JsonProperty("source")] public JObject Source { get; set; }
		[JsonProperty("meta")] public JObject Meta { get; set; }
	}
}
