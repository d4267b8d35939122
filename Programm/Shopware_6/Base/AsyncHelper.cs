using Newtonsoft.Json;
using Shopware_6.OAuth2;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Shopware_6.Base
{
	/// <summary>
	/// Asynchrone GET-Abfragen an die Admin-API; bei 401 wird einmal mit neuem Token wiederholt.
	/// </summary>
	public static class AsyncHelper
	{
		/// <summary>
		/// Liest den Inhalt einer Antwort als Text (z.B. die Fehlermeldung); null, wenn es keinen gibt.
		/// </summary>
		public static string DecodeHttpResponseMessage(this HttpResponseMessage Response)
		{
			if (Response?.Content == null)
				return null;

			return Response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
		}

		public static async Task<(HttpResponseMessage, object)> GetHelperAsync(Triade Triade, HttpClient HttpClient, string Url)
		{
			var response = await HttpClient.GetAsync(Url, Triade.Cts.Token).ConfigureAwait(false);

			if (response.StatusCode == HttpStatusCode.Unauthorized &&
			    OAuth2Security.RequestToken(out var ts, Triade.HostUri))
			{
				var request = new HttpRequestMessage(HttpMethod.Get, Url);
				request.Headers.Authorization = ts.AuthHeaderValue;
				response = await HttpClient.SendAsync(request, Triade.Cts.Token).ConfigureAwait(false);
			}

			if (!response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.NoContent)
				return (response, null);

			var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			return (response, string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject(text));
		}
	}
}
