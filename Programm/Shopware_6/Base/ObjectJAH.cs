using Newtonsoft.Json;

namespace Shopware_6.Base
{
	/// <summary>
	/// Antwort der Admin-API mit dem Inhalt unter "data" (Objekt oder Liste).
	/// </summary>
	public class ObjectJAH<T>
	{
		[JsonProperty("total")]
		public long? Total;

		[JsonProperty("data")]
		public T Data;
	}
}
