/*
 * Message handler that writes every outgoing request and its response to Trace output before
 * passing the response on. The three listed exception types are caught and thrown again, so they
 * still reach the caller.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Logik.Web.REST
{
    public class RestMessageLogger : DelegatingHandler
    {
        public RestMessageLogger() : base(new HttpClientHandler()) { }

        /// <inheritdoc />
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage Ergebnis, CancellationToken AbbruchToken)
        {
            try
            {
                Trace.WriteLine(Ergebnis.ToString());

                // The inner HttpClientHandler created in the constructor does the actual sending.
                var result = await base.SendAsync(Ergebnis, AbbruchToken);

                Trace.WriteLine(result.ToString());

                return result;
            }
            catch (HttpRequestException ex)
            {
                throw ex;
            }
            catch (ArgumentNullException ex)
            {
                throw ex;
            }
            catch (InvalidOperationException ex)
            {
                throw ex;
            }
        }
    }
}
