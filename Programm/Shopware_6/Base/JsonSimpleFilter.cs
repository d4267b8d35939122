using System.Linq;

namespace Shopware_6.Base
{
	/// <summary>
	/// Suchteil "ids":[…]: nur die Objekte mit diesen IDs.
	/// </summary>
	public static class JsonSimpleFilter
	{
		public static string CreateIDsFilterString(params string[] IDs)
			=> "\"ids\":[" + string.Join(",", IDs.Select(id => $"\"{id}\"")) + "]";
	}
}
