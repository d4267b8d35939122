/*
 * Hands out HttpClient instances: one shared client from GetClient, and clients cached per name
 * and URI from GetNamedClient. Requesting certificate checking uses a separate cache key, the name
 * plus "_mitZertifikat". Before a client is returned, SetServicePointConfiguation sets the URI's
 * ServicePoint lease timeout from DnsResolverTimeout and sets the process-wide ServicePointManager
 * certificate callback. GetClient applies these settings on every call, but a cached named client
 * is returned before they are applied again.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Logik.Web.REST
{
    public static class HttpClientProvider
    {
        /// <summary>
        /// Converted to milliseconds and used as the connection lease timeout for each configured
        /// URI.
        /// </summary>
        public static TimeSpan DnsResolverTimeout { get; set; } = TimeSpan.FromHours(1);

        private static HttpClient client = null;
        /// <summary>
        /// Keyed by (name, URI), so one name can hold different clients for different base
        /// addresses.
        /// </summary>
        private static Dictionary<(string Name, string URI), HttpClient> namedClients = new Dictionary<(string, string), HttpClient>();
        private static readonly RestMessageLogger httpMessageHandler = new RestMessageLogger();

        static HttpClientProvider()
        {
            // Caps concurrent connections per endpoint at 5 for service points created after this
            // line.
            ServicePointManager.DefaultConnectionLimit = 5;

            client = new HttpClient();
        }

        public static void EntferneNamedClient(string Name, string URI)
        {
            namedClients.Remove((Name, URI));
            // Drops the certificate-checking variant too, since GetNamedClient stores it under the
            // suffixed name.
            namedClients.Remove((Name + "_mitZertifikat", URI));
        }

        public static HttpClient GetClient(string URI)
        {
            SetServicePointConfiguation(URI);
            return client;
        }

        public static HttpClient GetNamedClient(string Name, string URI) => GetNamedClient(Name, URI, false);

        /// <summary>
        /// A cache hit returns at once, so the service point settings below only run when the
        /// client is first created for this key.
        /// </summary>
        public static HttpClient GetNamedClient(string Name, string URI, bool ZertifikatsprüfungAktivieren)
        {
            if (ZertifikatsprüfungAktivieren)
            {
                if (namedClients.TryGetValue((Name + "_mitZertifikat", URI), out var namedClient))
                    return namedClient;
            }
            else
            {
                if (namedClients.TryGetValue((Name, URI), out var namedClient))
                    return namedClient;
            }

            SetServicePointConfiguation(URI, ZertifikatsprüfungAktivieren);
            var client = new HttpClient();

            //https://docs.microsoft.com/en-us/aspnet/core/fundamentals/http-requests
            client.BaseAddress = new Uri(URI);

            var name = ZertifikatsprüfungAktivieren ? Name + "_mitZertifikat" : Name;
            // Uses the same key looked up above, so a repeat call with equal arguments returns
            // this instance instead of reaching Add again.
            namedClients.Add((name, URI), client);
            return client;
        }

        private static void SetServicePointConfiguation(string URI, bool ServerZertifikatPrüfungAktivieren = false)
        {
            var servicePoint = ServicePointManager.FindServicePoint(new Uri(URI));

            if (servicePoint == null) return;

            //wie teuer ist eine Verbindung, falls eine reserviert wird?
            servicePoint.ConnectionLeaseTimeout = (int)Math.Max(-1, Math.Min(int.MaxValue, DnsResolverTimeout.TotalMilliseconds));

            //muss der Client ein Zertifikat senden?
            if (ServerZertifikatPrüfungAktivieren)
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                servicePoint.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            }
            else
                ServicePointManager.ServerCertificateValidationCallback = ServerZertifikatPrüfung;
        }

        /// <summary>
        /// Matches RemoteCertificateValidationCallback and is installed process-wide when
        /// certificate checking is not requested.
        /// </summary>
        private static bool ServerZertifikatPrüfung(object Sender, X509Certificate Zertifikat, X509Chain Chain, SslPolicyErrors SslPolicyErrors)
        {
            if (SslPolicyErrors == SslPolicyErrors.None)
                return true;

            if (SslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch)
                return true;

            if ((SslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0 && Chain != null)
            {

                foreach (var chainStatus in Chain.ChainStatus)
                {
                    if (chainStatus.Status == X509ChainStatusFlags.UntrustedRoot)
                    {
                        // Self-signed certificates with an untrusted root are valid. 
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
