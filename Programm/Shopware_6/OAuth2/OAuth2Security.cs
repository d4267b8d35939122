using Newtonsoft.Json.Linq;
using Shopware_6.Base;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace Shopware_6.OAuth2
{
	/// <summary>
	/// Anmeldung an der Admin-API mit OAuth2 "client_credentials" (POST api/oauth/token); hält je Shop-Wurzel das letzte Token.
	/// </summary>
	public static class OAuth2Security
	{
		private static readonly ConcurrentDictionary<string, TokenStore> tokens = new ConcurrentDictionary<string, TokenStore>();
		private static readonly object locker = new object();

		private static string clientId;
		private static string clientSecret;

		/// <summary>
		/// Wird gesetzt, sobald die erste Anmeldung nach <see cref="Init"/> versucht wurde (mit oder ohne Erfolg).
		/// </summary>
		public static ManualResetEventSlim AuthDoneMre { get; } = new ManualResetEventSlim(false);

		/// <summary>
		/// Merkt sich die Zugangsdaten und meldet sich im Hintergrund an.
		/// </summary>
		public static void Init(string HostUri, string ClientID, string ClientSecret)
		{
			lock (locker)
			{
				AuthDoneMre.Reset();
				tokens.Clear();
				clientId = ClientID;
				clientSecret = ClientSecret;
			}

			ThreadPool.QueueUserWorkItem(zustand =>
			{
				try
				{
					RequestToken(out _, HostUri);
				}
				finally
				{
					AuthDoneMre.Set();
				}
			});
		}

		/// <summary>
		/// Holt ein neues Token vom Shop; false, wenn der Shop die Zugangsdaten ablehnt oder nicht antwortet.
		/// </summary>
		public static bool RequestToken(out TokenStore TokenStore, string HostUri)
		{
			TokenStore = null;
			var basis = basisUri(HostUri);

			try
			{
				var body = new JObject
				{
					["grant_type"] = "client_credentials",
					["client_id"] = clientId,
					["client_secret"] = clientSecret
				};

				using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
				using var content = new StringContent(body.ToString(), Encoding.UTF8, HttpHelper.ContentTypeJson);
				using var response = client.PostAsync(basis + HttpHelper.api + "oauth/token", content).GetAwaiter().GetResult();

				if (!response.IsSuccessStatusCode)
				{
					Trace.WriteLine($"Shopware-Anmeldung abgelehnt: {(int)response.StatusCode} {response.DecodeHttpResponseMessage()}");
					return false;
				}

				var jo = JObject.Parse(response.DecodeHttpResponseMessage());
				var token = (string)jo["access_token"];

				if (string.IsNullOrEmpty(token))
					return false;

				TokenStore = new TokenStore((string)jo["token_type"], token, (int?)jo["expires_in"] ?? 600);
				tokens[basis] = TokenStore;

				// alle HttpClients im Pool bekommen das neue Token
				HttpHelper.UpdateAuthorization(TokenStore.AuthHeaderValue);
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Shopware-Anmeldung fehlgeschlagen: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Kopfzeile "Authorization" mit dem gültigen Token der Shop-Wurzel; ein fehlendes oder abgelaufenes Token wird neu geholt. Null ohne Token.
		/// </summary>
		public static AuthenticationHeaderValue GetAuthHeaderValue(string HostUri)
		{
			if (tokens.TryGetValue(basisUri(HostUri), out var ts) && !ts.Abgelaufen)
				return ts.AuthHeaderValue;

			return RequestToken(out ts, HostUri) ? ts.AuthHeaderValue : null;
		}

		/// <summary>
		/// Vergisst das Token der Shop-Wurzel, damit die nächste Anmeldung die aktuellen Zugangsdaten schickt.
		/// Mit einer Client-ID nur dann, wenn das Token für diese Client-ID geholt wurde.
		/// </summary>
		public static void ClearCache(string HostUri, string ClientID)
		{
			if (ClientID == null || ClientID == clientId)
				tokens.TryRemove(basisUri(HostUri), out _);
		}

		private static string basisUri(string HostUri)
			=> (HostUri ?? "").TrimEnd('/') + "/";
	}
}
