/*
 * Sets up access to a Shopware shop from a host address and OAuth2 client credentials. The static
 * constructor reads CacheMode of several plural classes before the first instance exists, so their
 * static setup runs early. The instance constructor checks its arguments, sets HttpHelper's base
 * address and starts the OAuth2 setup. It then waits up to 30 seconds for authentication, requests
 * a token and puts its header on a pooled HTTP client, which it hands back to the pool at the end.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Shopware_6.Base;
using Shopware_6.OAuth2;
using Shopware_6.Data.Plural;

namespace Shopware_6.Data.Singular
{
    public class ShopwareService
    {
        private readonly HttpClient client;
        
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Reading a static member forces each class's static initialization; the values themselves
        /// are discarded.
        /// </summary>
        static ShopwareService()
        {
            // die wichtigsten Entitäten schon mal vorladen
            _ = ShopwareKunden.CacheMode;
            _ = ShopwareLänder.CacheMode;
            _ = ShopwareAnreden.CacheMode;
            _ = ShopwareBundesländer.CacheMode;
            _ = ShopwareVersandarten.CacheMode;
            _ = ShopwareZahlungsarten.CacheMode;
        }

        public ShopwareService(string HostUri, string ClientID, string ClientSecret)
        {
            // Empty and whitespace-only values are rejected with ArgumentNullException too, not
            // only null.
            if (String.IsNullOrWhiteSpace(HostUri))
                throw new ArgumentNullException(nameof(HostUri));

            if (String.IsNullOrWhiteSpace(ClientID))
                throw new ArgumentNullException(nameof(ClientID));

            if (String.IsNullOrWhiteSpace(ClientSecret))
                throw new ArgumentNullException(nameof(ClientSecret));

            HttpClientWrapper wrapper = null;

            try
            {
                // No slash is inserted, so HostUri must end with "/"; for example, "h/" becomes
                // "h/api/".
                string BaseAddress = HostUri + "api/";

                HttpHelper.BaseAddress = HostUri;

                Triade triade = new Triade(HostUri, BaseAddress, cts, true);

                OAuth2Security.Init(HostUri, ClientID, ClientSecret);
                Console.WriteLine(DateTime.Now);
                // A false result after 30000 ms is turned into a TimeoutException.
                if (!OAuth2Security.AuthDoneMre.Wait(30000, cts.Token))
                    throw new TimeoutException("OAuth2-Authentifizierung hat Timeout überschritten.");

                wrapper = HttpHelper.GetHttpClientWrapperJson(false, false);
                client = wrapper.HttpClient;

                if (OAuth2Security.RequestToken(out TokenStore tokenStore, HostUri) && tokenStore != null)
                {
                    client.DefaultRequestHeaders.Authorization = tokenStore.AuthHeaderValue;

                    triade = new Triade(HostUri, BaseAddress, cts, true);
                }
                else
                {
                    client = null;

                    throw new InvalidOperationException("OAuth2-Token konnte nicht abgerufen werden.");
                }
            }
            finally
            {
                // The finally block runs on success and on every exception after the wrapper was
                // taken, so the wrapper goes back to the pool even when the token request fails.
                if (wrapper != null)
                {
                    HttpHelper.ReturnHttpClientWrapperJson(wrapper);
                    client = null;
                }
            }
        }
    }
}
