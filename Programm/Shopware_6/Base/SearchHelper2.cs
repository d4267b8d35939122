using Newtonsoft.Json;
using Shopware_6.Data.Filter;
using System.Collections.Generic;

namespace Shopware_6.Base
{
	/// <summary>
	/// Packt eine Suchantwort ("total"/"data") in die Liste ihrer Einträge aus.
	/// </summary>
	public static class SearchHelper<TData, TFilter>
		where TData : DataFilterHelper
		where TFilter : ShopwareFilterHelper<TData>
	{
		public static List<TData> DataArrayEntpacken(string Json)
			=> JsonConvert.DeserializeObject<TFilter>(Json)?.Data ?? new List<TData>();
	}
}
