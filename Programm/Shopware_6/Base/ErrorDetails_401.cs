using Newtonsoft.Json;
using Shopware_6.Data.Interfaces;

namespace Shopware_6.Base
{
	/// <summary>
	/// Fehlereintrag einer Antwort 401 (Anmeldung fehlt oder abgelaufen).
	/// </summary>
	public class ErrorDetails_401 : IErrorDetailBase
	{
		[JsonProperty("status")] public string Status { get; set; }
		[JsonProperty("code")] public string Code { get; set; }
		[JsonProperty("title")] public string Title { get; set; }
		[JsonProperty("detail")] public string Detail { get; set; }
	}
}
