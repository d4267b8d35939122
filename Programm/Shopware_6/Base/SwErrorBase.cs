using Newtonsoft.Json;

namespace Shopware_6.Base
{
	/// <summary>
	/// Fehlerantwort von Shopware: {"errors":[…]}.
	/// </summary>
	public class SwErrorBase<T>
	{
		[JsonProperty("errors")]
		public T[] Errors;
	}
}
