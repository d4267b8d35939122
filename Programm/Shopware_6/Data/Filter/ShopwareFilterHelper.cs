using Newtonsoft.Json;
using System.Collections.Generic;

namespace Shopware_6.Data.Filter
{
	/// <summary>
	/// Hülle einer Suchantwort mit den gefundenen Einträgen unter "data".
	/// </summary>
	public class ShopwareFilterHelper<T> where T : DataFilterHelper
	{
		[JsonProperty("total")]
		public long Total;

		[JsonProperty("data")]
		public List<T> Data;
	}
}
