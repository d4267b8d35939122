using System.Net.Http;

namespace Shopware_6.Base
{
	/// <summary>
	/// Synchrone Form von <see cref="AsyncHelper.GetHelperAsync"/>.
	/// </summary>
	public static class SyncHelper
	{
		public static (HttpResponseMessage, object) GetHelper(Triade Triade, HttpClient HttpClient, string Url)
			=> AsyncHelper.GetHelperAsync(Triade, HttpClient, Url).GetAwaiter().GetResult();
	}
}
