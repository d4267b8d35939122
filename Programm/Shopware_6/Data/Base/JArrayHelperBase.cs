using Newtonsoft.Json;

namespace Shopware_6.Data.Base
{
	/// <summary>
	/// Basis der Hüllen für Suchantworten ("total" + "data"); die abgeleitete Klasse bringt das typisierte "data".
	/// </summary>
	public abstract class JArrayHelperBase
	{
		/// <summary>
		/// Anzahl der gefundenen Einträge ("total").
		/// </summary>
		[JsonProperty("total")]
		public long Count { get; set; }
	}
}
