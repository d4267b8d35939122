/*
 * Sends synchronous JSON requests to a Shopware API and turns the answers into typed objects or
 * error text. Requests are built by CreateHttpRequestMessage on top of Triade.Master.HostApiUri.
 * They are sent through HttpClient instances borrowed from three static queues and handed back
 * once the response has arrived. The JSON body is deserialized either directly or from an
 * ObjectJAH envelope. When the server answers 401, a new OAuth2 token is requested and the
 * prepared clone of the request is sent once more. Borrowed wrappers go back through the matching
 * Return method, and UpdateAuthorization and Terminate act only on wrappers that are idle in the
 * queues at that moment.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shopware_6.Data.Base;
using Shopware_6.Data.Interfaces;
using Shopware_6.OAuth2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace Shopware_6.Base
{
    public class HttpHelper
    {
        /// <summary>
        /// Outcome of a request: Error covers non-success status codes, exceptions and JSON that
        /// cannot be read; NoContent stands for an HTTP 204 answer; Content means a body was read
        /// and deserialized.
        /// </summary>
        public enum ResultCode
        {
            Error = -1,
            NoContent = 0,
            Content = 1,
            UnableToDecode = 2
        }

        public const string _action = "_action/";
        public const string _proxy = "_proxy/";

        public const string api = "api/";
        [JsonIgnore] public const string className = "HttpHelper";
        public const string ContentTypeJson = "application/json";
        public const string ContentTypeVndApiJson = "application/vnd.api+json";
        /// <summary>
        /// Header name carrying the language id; createHttpRequestMessage adds it per request, and
        /// GetHttpClientWrapperJson adds it as a default header on standard-language clients.
        /// </summary>
        public const string HeaderSwLangId = "sw-language-id";

        public const string Response = "?_response=";
        /// <summary>
        /// Appended directly to the POST URI in Speichern_Neu, so that URI must not already contain
        /// a query string.
        /// </summary>
        public const string ResponseBasic = "?_response=basic";
        public const string ResponseDetail = "?_response=detail";
        public static bool AutoAdd2DefaultHeader_ShopwareLanguageId = false;

        /// <summary>
        /// Each entry becomes an Accept-Encoding header on every new client; the array is empty, so
        /// no such header is added.
        /// </summary>
        public static readonly string[] AcptEncoding = Array.Empty<string>();
        /// <summary>
        /// Host used by CreateHttpClient when it is given no host; the first non-empty host passed
        /// to CreateHttpClient is stored here while this is still empty.
        /// </summary>
        public static string BaseAddress = "";

        // ReSharper disable InconsistentNaming
        private static readonly HttpMethod rmPatch = new HttpMethod("PATCH");

        // ReSharper restore InconsistentNaming

        private static readonly ConcurrentQueue<HttpClientWrapper> ccqHttpClientJson = new ConcurrentQueue<HttpClientWrapper>();
        /// <summary>
        /// Pool of clients for requests without the standard-language header; ccqHttpClientJson
        /// holds the clients that carry it, and a wrapper's MitStandardSprache decides which of the
        /// two queues it goes back to.
        /// </summary>
        private static readonly ConcurrentQueue<HttpClientWrapper> ccqHttpClientJsonNew = new ConcurrentQueue<HttpClientWrapper>();
        /// <summary>
        /// Pool for GetHttpClientVndJson; its wrappers go back through ReturnHttpClientVndJson, not
        /// ReturnHttpClientWrapperJson.
        /// </summary>
        private static readonly ConcurrentQueue<HttpClientWrapper> ccqHttpClientVndJson = new ConcurrentQueue<HttpClientWrapper>();

        /// <summary>
        /// Cancelled by Terminate before the pools are drained.
        /// </summary>
        private static CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Counts the clients created for either JSON pool and is never decremented, so it gives
        /// the total ever created, not the number that are idle.
        /// </summary>
        private static int httpClientJsonCount;

        private static int httpClientVndJsonCount;
        /// <summary>
        /// Default language id: standard-language clients send it as a default header, requests
        /// that ask for a language without naming one send it per request, and AddUpdateTranslation
        /// parses it as a Guid.
        /// </summary>
        public static string SwLanguageIdx = null;

        public static string SwLanguageId_ENG = null;

        public static string SwLanguageId_FRE = null;

        public static string SwLanguageId_GER = null;

        public static string SwLanguageId_SPA = null;

        /// <summary>
        /// Posts the given JSON to _action/sync and reports only the result code, the status and
        /// the error text; the deserialized body is thrown away.
        /// </summary>
        public static ResultCode Action_Sync(string Content, out HttpStatusCode StatusCode,
            out string PlainErrorMsg)
        {
            var result = GetHttpResponseMessage_and_ObjectJAH<object>(
                CreateHttpRequestMessage(HttpRequest.POST, _action + "sync", Content, out var requestClone),
                requestClone, out _, out PlainErrorMsg, out StatusCode);
            return result;
        }

        /// <summary>
        /// Patches product/{id} of Value with a language header taken from SwLanguageIdx, which
        /// must hold a parseable Guid or the Guid constructor throws. A 204 answer gives true; any
        /// other success gives true only when a deserialized result came back.
        /// </summary>
        public static bool AddUpdateTranslation<T>(string Content, T Value, out T result) where T : class, IObjectId, new()
        {
            var Uri = "product/" + Value.Id.ToHexString();
            var resultCode =
                GetHttpResponseMessage_and_ObjectJAH<T>(CreateHttpRequestMessage(HttpRequest.PATCH, Uri ?? "", Content,
                        out var requestClone, true, new Guid(SwLanguageIdx)),
                    requestClone, out result, out _, out var StatusCode);

            if (StatusCode == HttpStatusCode.NoContent)
                return resultCode != ResultCode.Error;

            return resultCode != ResultCode.Error && result != null;
        }

        /// <summary>
        /// Pads a Base64 string with '=' up to the next multiple of four characters. Example:
        /// length 10 gives Div 2 and Rest 2, so Div becomes 3 and the string is padded to 12 with
        /// two '='. A string of length 8 comes back unchanged.
        /// </summary>
        public static string Base64Korrektur(string Value)
        {
            var Div = Math.DivRem(Value.Length, 4, out var Rest);

            if (Rest != 0)
            {
                Div++;
                Value = Value.PadRight(Div * 4, '=');
            }

            return Value;
        }

        /// <summary>
        /// Builds a new client with a 10-second timeout and a JSON Accept header. An empty HostUri
        /// falls back to BaseAddress, which must then hold an absolute URI or the Uri constructor
        /// throws. No Authorization is set here; the pool getters set it after taking a client.
        /// </summary>
        public static HttpClient CreateHttpClient(string HostUri = "", bool MitAuthorisation = true)
        {
            if (string.IsNullOrEmpty(HostUri))
                HostUri = BaseAddress;
            else if (string.IsNullOrEmpty(BaseAddress))
                BaseAddress = HostUri;

            var httpClient = new HttpClient { BaseAddress = new Uri(HostUri), Timeout = TimeSpan.FromSeconds(10) };
            var rhh = httpClient.DefaultRequestHeaders;
            rhh.Accept.Add(new MediaTypeWithQualityHeaderValue(ContentTypeJson));

            foreach (var acptEncoding in AcptEncoding)
                rhh.AcceptEncoding.Add(new StringWithQualityHeaderValue(acptEncoding));

            return httpClient;
        }

        public static HttpRequestMessage CreateHttpRequestMessage(HttpRequest Method, string Uri, string Content,
            out HttpRequestMessage Clone, bool AddSwLanguageId = false, Guid? SwLanguageID = null)
        {
            // Two identical messages are built because an HttpRequestMessage can be sent only
            // once; the retry after a 401 sends this clone.
            Clone = createHttpRequestMessage(Method, Uri, Content, AddSwLanguageId, SwLanguageID);
            return createHttpRequestMessage(Method, Uri, Content, AddSwLanguageId, SwLanguageID);
        }

        /// <summary>
        /// <para>Erstellung einer Request um ein Ergebnise vom Typ[<see cref="HttpResponseMessage"/>] zu erhalten.</para>
        /// </summary>
        /// <param name="Method"></param>
        /// <param name="Uri"></param>
        /// <param name="Content"></param>
        /// <param name="AddSwLanguageId"></param>
        /// <param name="SwLanguageID"></param>
        /// <returns></returns>
        private static HttpRequestMessage createHttpRequestMessage(HttpRequest Method, string Uri, string Content,
            bool AddSwLanguageId = false, Guid? SwLanguageID = null)
        {
            // The request URI below is plain concatenation of Triade.Master.HostApiUri and Uri, so
            // Uri must be relative to that API root. HttpRequest values not listed here fall back
            // to GET.
            var method = Method switch
            {
                HttpRequest.DELETE => HttpMethod.Delete,
                HttpRequest.GET => HttpMethod.Get,
                HttpRequest.PATCH => rmPatch,
                HttpRequest.POST => HttpMethod.Post,
                HttpRequest.PUT => HttpMethod.Put,
                _ => HttpMethod.Get
            };

            // HttpRequestMessage: HTTP-Verb + Quell-URI
            var request =
                new HttpRequestMessage
                {
                    Method = method, RequestUri = new Uri(Triade.Master.HostApiUri + Uri)
                };

            // An explicit SwLanguageID wins over SwLanguageIdx; without AddSwLanguageId no
            // language header is added at request level.
            if (AddSwLanguageId)
                request.Headers.Add(HeaderSwLangId, SwLanguageID == null ? SwLanguageIdx : SwLanguageID.Value.ToHexString());

            // Null or whitespace-only content leaves the request without a body; any other text is
            // sent as application/json.
            if (!string.IsNullOrWhiteSpace(Content))
                request.Content = new StringContent(Content) { Headers = { ContentType = new MediaTypeHeaderValue(ContentTypeJson) } };

            return request;
        }

        /// <summary>
        /// Finds the base URI for requesting a new OAuth2 token. When the request URI starts with
        /// the configured host (case-insensitive, trailing slash ignored), the result is that host;
        /// otherwise it is the request's own scheme and authority. Either way the result ends with
        /// a slash.
        /// </summary>
        public static string ErmittleBasisUri(Uri RequestUri)
        {
            string hostUri = null;
            // A NullReferenceException while reading Triade.Master.HostUri leaves hostUri null,
            // which leads to the fallback at the end of the method.
            try
            {
                hostUri = Triade.Master.HostUri;
            }
            catch (NullReferenceException)
            {
            }

            if (!string.IsNullOrWhiteSpace(hostUri) && RequestUri.AbsoluteUri.StartsWith(hostUri.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
            {
                return hostUri.EndsWith("/")
                    ? hostUri
                    : hostUri + "/";
            }

            // Example: for a request to any other host, path and query are dropped and only
            // scheme, authority and a slash remain.
            return $"{RequestUri.Scheme}://{RequestUri.Authority}/";
        }

        /// <summary>
        /// Reads the body of a failed response into PlainErrorMsg. For 400 and 401 it deserializes
        /// the body and returns the first error entry; for other codes and for successful responses
        /// it returns null. A successful response gives an empty PlainErrorMsg. A body that is not
        /// valid JSON makes JsonConvert throw to the caller. With ThrowException,
        /// EnsureSuccessStatusCode throws, but only when the body was not empty.
        /// </summary>
        public static IErrorDetailBase Fehler_auspacken(HttpResponseMessage Response, out string PlainErrorMsg, bool ThrowException = false)
        {
            IErrorDetailBase errorDetail = null;

            if (!Response.IsSuccessStatusCode)
            {
                PlainErrorMsg = AsyncHelper.DecodeHttpResponseMessage(Response) ?? "";

                if (PlainErrorMsg.Length > 0)
                {
                    if (Response.StatusCode == HttpStatusCode.BadRequest)
                        errorDetail= JsonConvert.DeserializeObject<SwErrorBase<ErrorDetails_400>>(PlainErrorMsg)
                            ?.Errors?[0];
                    else if (Response.StatusCode == HttpStatusCode.Unauthorized)
                        errorDetail = JsonConvert.DeserializeObject<SwErrorBase<ErrorDetails_401>>(PlainErrorMsg)
                                ?.Errors?[0];
                    else
                        JsonConvert.DeserializeObject(PlainErrorMsg);

                    if (ThrowException)
                        Response.EnsureSuccessStatusCode();
                }

                return errorDetail;
            }

            PlainErrorMsg = "";
            return errorDetail;
        }

        /// <summary>
        /// Takes a client from the vnd pool and creates one if the pool is empty. With
        /// MitAuthorisierung, it sets the Authorization header from OAuth2Security for the client's
        /// base address. New wrappers here are flagged as standard-language, but this method adds
        /// no language header.
        /// </summary>
        public static HttpClientWrapper GetHttpClientVndJson(bool MitAuthorisierung = true)
        {
            if (ccqHttpClientVndJson.Count == 0)
            {
                ccqHttpClientVndJson.Enqueue(new HttpClientWrapper(CreateHttpClient(), true));
                httpClientVndJsonCount++;
            }

            // Throws an ApplicationException with the caller's name when no wrapper can be taken
            // from the queue.
            if (!ccqHttpClientVndJson.TryDequeue(out var hc))
                throw new ApplicationException(MethodNameHelper.CallerMemberName(className, nameof(GetHttpClientVndJson)));

            var httpClient = hc.HttpClient;
            if (MitAuthorisierung)
                httpClient.DefaultRequestHeaders.Authorization =
                    OAuth2Security.GetAuthHeaderValue(httpClient.BaseAddress.AbsoluteUri);
            return hc;
        }

        public static HttpClientWrapper GetHttpClientWrapperJson()
        {
            // Standard-language client with a refreshed Authorization header.
            return GetHttpClientWrapperJson(true, true);
        }

        /// <summary>
        /// Wird ein anderer HttpClient geholt, dann könnte Shopware die Kommunikation abblocken, weil sie zu viele Aufrufe / pre Zeiteinheit registriert...
        /// </summary>
        /// <returns></returns>
        public static HttpClientWrapper GetHttpClientWrapperJson(bool MitStandardSprache)
        {
            // Authorization is always refreshed on this path.
            return GetHttpClientWrapperJson(true, MitStandardSprache);
        }

        /// <summary>
        /// Picks the pool by MitStandardSprache and creates a client when that pool is empty. It
        /// refreshes Authorization when asked. For standard-language clients it adds the
        /// sw-language-id default header once SwLanguageIdx is set. Because the header is added
        /// only when it is missing, a client keeps the language id it was first given even if
        /// SwLanguageIdx changes later.
        /// </summary>
        public static HttpClientWrapper GetHttpClientWrapperJson(bool MitAuthorisierung, bool MitStandardSprache)
        {
            var ccq = MitStandardSprache ? ccqHttpClientJson : ccqHttpClientJsonNew;

            if (ccq.Count == 0)
            {
                ccq.Enqueue(new HttpClientWrapper(CreateHttpClient(BaseAddress, MitAuthorisierung), MitStandardSprache));
                httpClientJsonCount++;
            }

            if (!ccq.TryDequeue(out var hc))
                throw new ApplicationException(MethodNameHelper.CallerMemberName(className, nameof(GetHttpClientWrapperJson)));

            var httpClient = hc.HttpClient;
            // With MitAuthorisierung false, the client keeps whatever Authorization it last had,
            // for example one set by UpdateAuthorization or by a 401 retry.
            if (MitAuthorisierung)
                httpClient.DefaultRequestHeaders.Authorization = OAuth2Security.GetAuthHeaderValue(httpClient.BaseAddress.AbsoluteUri);

            if (MitStandardSprache && !string.IsNullOrWhiteSpace(SwLanguageIdx) &&
                !httpClient.DefaultRequestHeaders.Contains(HeaderSwLangId))
                httpClient.DefaultRequestHeaders.Add(HeaderSwLangId, SwLanguageIdx);

            return hc;
        }

        /// <summary>
        /// Sends the request on a standard-language client and returns true for any success status.
        /// Otherwise it returns false, with Error describing the failure.
        /// </summary>
        public static bool GetHttpResponseMessage(HttpRequestMessage Request, out JObject Error)
        {
            Error = null;
            try
            {
                var hc = GetHttpClientWrapperJson();
                using (var t = hc.HttpClient.SendAsync(Request))
                {
                    t.Wait();
                    var response = t.Result;
                    // The wrapper goes back to its pool as soon as the response exists, before the
                    // body is read.
                    ReturnHttpClientWrapperJson(hc);

                    if (response.IsSuccessStatusCode == true)
                        return true;

                    var body = AsyncHelper.DecodeHttpResponseMessage(response);

                    // Only a JSON object body is kept; an array or other token makes the as-cast
                    // yield null.
                    if (!string.IsNullOrWhiteSpace(body))
                        Error = JsonConvert.DeserializeObject(body) as JObject;

                    // The status is not a success here, so this throws; the catch then replaces
                    // any Error taken from the body with the exception details.
                    response.EnsureSuccessStatusCode();
                }
            }
            catch (Exception e)
            {
                Error = new JObject
                {
                    ["exception"] = e.GetType().Name,
                    ["message"] = e.Message,
                    ["innerException"] = e.InnerException?.Message,
                    ["stackTrace"] = e.StackTrace,
                };
                _ = e.Message;
            }

            return false;
        }

        /// <summary>
        /// Sends once and deserializes the whole body as T. Without OptHttpClient, it borrows a
        /// pooled client without refreshing its authorization and returns it once the response has
        /// arrived. A client that is passed in stays the caller's to return.
        /// </summary>
        private static ResultCode getHttpResponseMessage_and_Object<T>(HttpRequestMessage Request,
            out T Value, out string PlainErrorMsg, out HttpStatusCode StatusCode, HttpClient OptHttpClient = null, bool MitStandardSprache = true) where T : class, new()
        {
            PlainErrorMsg = null;
            Value = null;
            // PaymentRequired remains the StatusCode only when the send throws before any response
            // arrives.
            StatusCode = HttpStatusCode.PaymentRequired;

            try
            {
                HttpClient client;
                HttpClientWrapper wrapper = null;

                if (OptHttpClient == null)
                {
                    wrapper = GetHttpClientWrapperJson(false, MitStandardSprache);
                    client = wrapper.HttpClient;
                }
                else
                    client = OptHttpClient;

                using (var t = client.SendAsync(Request))
                {
                    t.Wait();

                    var response = t.Result;

                    if (wrapper != null)
                        ReturnHttpClientWrapperJson(wrapper);

                    StatusCode = response.StatusCode;

                    if (!response.IsSuccessStatusCode)
                    {
                        // Only the error text is used. A body that is not JSON makes
                        // Fehler_auspacken throw, and that exception ends in the catch below.
                        Fehler_auspacken(response, out PlainErrorMsg);
                        return ResultCode.Error;
                    }

                    if (response.StatusCode == HttpStatusCode.NoContent)
                        return ResultCode.NoContent;

                    var t2 = response.Content.ReadAsStringAsync();
                    t2.Wait();
                    Value = JsonConvert.DeserializeObject<T>(t2.Result);

                    return ResultCode.Content;
                }
            }
            catch (Exception e)
            {
                PlainErrorMsg = $"Exception: {e.GetType().Name}\r\nMessage: {e.Message}";

                if (e.InnerException != null)
                    PlainErrorMsg += $"\r\nInnerException: {e.InnerException.Message}";

                PlainErrorMsg += $"\r\nStackTrace:\r\n{e.StackTrace}";

                _ = e.Message;
            }

            // Reached only after an exception, because every other path returns inside the try.
            PlainErrorMsg += "Ohne Fehler 1";

            return ResultCode.Error;
        }

        /// <summary>
        /// Adds one retry to the single send. On a 401, it asks OAuth2Security for a new token at
        /// the request's base URI. If that succeeds, it sends Clone with the new token set on both
        /// the client and the request. Any other error, or a failed token request, returns Error
        /// unchanged.
        /// </summary>
        public static ResultCode GetHttpResponseMessage_and_Object<T>(HttpRequestMessage Request,
            HttpRequestMessage Clone, out T Value, out string PlainErrorMsg, out HttpStatusCode StatusCode, bool MitStandardSprache = true) where T : class, new()
        {
            var result = getHttpResponseMessage_and_Object(Request, out Value, out PlainErrorMsg, out StatusCode, null, MitStandardSprache);

            if (result == ResultCode.Error)
            {
                var baseUri = ErmittleBasisUri(Request.RequestUri);

                if (StatusCode == HttpStatusCode.Unauthorized &&
                    OAuth2Security.RequestToken(out var ts, baseUri))
                {
                    // The retry client is borrowed with authorization, overwritten with the fresh
                    // token, and handed back in finally.
                    var httpClientWrapper = GetHttpClientWrapperJson(MitStandardSprache);
                    var httpClient2 = httpClientWrapper.HttpClient;
                    try
                    {
                        httpClient2.DefaultRequestHeaders.Authorization = ts.AuthHeaderValue;
                        Clone.Headers.Authorization = ts.AuthHeaderValue;

                        result = getHttpResponseMessage_and_Object(Clone, out Value, out PlainErrorMsg, out StatusCode, httpClient2, MitStandardSprache);
                    }
                    finally
                    {
                        ReturnHttpClientWrapperJson(httpClientWrapper);
                    }
                }
                else
                    result = ResultCode.Error;
            }

            return result;
        }

        /// <summary>
        /// <para>Lese von Shopware die von [<paramref name="Request"/>] angegebene Ressource aus.  Wird das Ergebnis im JSON-Array-Format erwartet, dann ist <paramref name="Value"/> das Element mit Index 0. Konvertiert die Server-Antwort in eine Instanz vom Typ <typeparamref name="T"/>.</para>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Request">HTTP-Request</param>
        /// <param name="Clone">Klon des HTTP-Requests. Der Parameter ist notwendig, weil der gegebene Request nach dem ersten Senden verbraucht ist. Für die Fehler-Behandlung muss die Nachricht erneut ohne Fehler senbdet werden können.</param>
        /// <param name="Value">Server-Antwort als Instanz vom Typ <typeparamref name="T"/>.</param>
        /// <param name="PlainErrorMsg">Fehlermeldung als Zeichen-Folge.</param>
        /// <param name="StatusCode">HTTP-Status-Code der Antwort vom Server.</param>
        /// <returns></returns>
        public static ResultCode GetHttpResponseMessage_and_ObjectJAH<T>(HttpRequestMessage Request,
            HttpRequestMessage Clone, out T Value, out string PlainErrorMsg, out HttpStatusCode StatusCode, bool MitStandardSprache = true) where T : class, new()
        {
            // Works like GetHttpResponseMessage_and_Object, except that the body is read through
            // an ObjectJAH envelope and the first attempt is written to Trace.
            var result = getHttpResponseMessage_and_ObjectJAH<T>(Request, out Value, out PlainErrorMsg, out StatusCode, null, MitStandardSprache);

            // Only the first attempt is traced, with its status and serialized value; a retry
            // after 401 is not logged here.
            Trace.WriteLine($"Shopware Response {Request.Method} {Request.RequestUri} Status={StatusCode}\r\n" +
                                $"Value:\r\n{(Value != null ? Object2Json(Value) : "null")}");

            if (result == ResultCode.Error)
            {
                var baseUri = ErmittleBasisUri(Request.RequestUri);

                if (StatusCode == HttpStatusCode.Unauthorized &&
                    OAuth2Security.RequestToken(out var ts, baseUri))
                {
                    // Retry on 401 with the refreshed token on both the borrowed client and the
                    // cloned request; the wrapper goes back to its pool in finally, even if the
                    // send fails.
                    var httpClientWrapper = GetHttpClientWrapperJson(true, MitStandardSprache);
                    var httpClient2 = httpClientWrapper.HttpClient;
                    try
                    {
                        httpClient2.DefaultRequestHeaders.Authorization = ts.AuthHeaderValue;
                        Clone.Headers.Authorization = ts.AuthHeaderValue;

                        result = getHttpResponseMessage_and_ObjectJAH(Clone, out Value, out PlainErrorMsg, out StatusCode, httpClient2, MitStandardSprache);
                    }
                    finally
                    {
                        ReturnHttpClientWrapperJson(httpClientWrapper);
                    }
                }
                else
                {
                    // Appended to the error text whenever no retry takes place, for non-401 errors
                    // as well as for a failed token request.
                    PlainErrorMsg += "Ohne Fehler 2";
                    result = ResultCode.Error;
                }
            }

            return result;
        }

        /// <summary>
        /// <para>Lese von Shopware die von [<paramref name="Request"/>] angegebene Ressource aus.  Wird das Ergebnis im JSON-Array-Format erwartet, dann ist <paramref name="Value"/> das Element mit Index 0. Konvertiert die Server-Antwort in eine Instanz vom Typ <typeparamref name="T"/>.</para>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Request">HTTP-Request</param>
        /// <param name="Value">Server-Antwort als Instanz vom Typ <typeparamref name="T"/>.</param>
        /// <param name="PlainErrorMsg">Fehlermeldung als Zeichen-Folge.</param>
        /// <param name="StatusCode">HTTP-Status-Code der Antwort vom Server.</param>
        /// <param name="OptHttpClient"></param>
        /// <param name="MitStandardSprache"></param>
        /// <returns></returns>
        private static ResultCode getHttpResponseMessage_and_ObjectJAH<T>(HttpRequestMessage Request,
             out T Value, out string PlainErrorMsg, out HttpStatusCode StatusCode, HttpClient OptHttpClient = null, bool MitStandardSprache = true) where T : class, new()
        {
            // PaymentRequired remains the StatusCode only when no response arrives; it is a marker
            // and not a server answer.
            PlainErrorMsg = null;
            Value = null;
            StatusCode = HttpStatusCode.PaymentRequired;

            try
            {
                HttpClient client;
                HttpClientWrapper wrapper = null;

                if (OptHttpClient == null)
                {
                    // Borrowed without refreshing Authorization, so the client's last token is
                    // used; a resulting 401 makes the public wrapper retry with a new token.
                    wrapper = GetHttpClientWrapperJson(false, MitStandardSprache);
                    client = wrapper.HttpClient;
                }
                else
                    client = OptHttpClient;

                using (var t = client.SendAsync(Request))
                {
                    t.Wait();

                    var response = t.Result;

                    // Returned before the body is read; further reads use only the response
                    // object.
                    if (wrapper != null)
                        ReturnHttpClientWrapperJson(wrapper);

                    StatusCode = response.StatusCode;

                    if (!response.IsSuccessStatusCode)
                    {
                        Fehler_auspacken(response, out PlainErrorMsg);
                        return ResultCode.Error;
                    }

                    if (response.StatusCode == HttpStatusCode.NoContent)
                        return ResultCode.NoContent;

                    var t2 = response.Content.ReadAsStringAsync();
                    t2.Wait();
                    var json = t2.Result;
                    try
                    {
                        // Value becomes the envelope's Data, or null when the body deserializes to
                        // null.
                        var jah = JsonConvert.DeserializeObject<ObjectJAH<T>>(json);
                        Value = jah == null ? default(T) : jah.Data;
                        return ResultCode.Content;
                    }
                    catch (JsonException jEx)
                    {
                        // üblicherweise liegt die response.Content leider nicht formatiert vor und wenn Debug.WriteLine... fehlt ggfs. die Zeile im Output-Fenster
                        string pretty = json.Length > 5000 ? json.Substring(0, 5000) + $"\r\n... (gekürzt, Gesamtlänge: {json.Length} Zeichen)" : json;
                        // Bodies over 5000 characters are cut: a 12000-character body keeps its
                        // first 5000 characters plus a note giving the total of 12000.
                        PlainErrorMsg = $"JSON-Deserialisierungsfehler: {jEx.Message}\r\n\r\nJSON-Response:\r\n{pretty}\r\n\r\nStackTrace:\r\n{jEx.StackTrace}";
                        return ResultCode.Error;
                    }
                }
            }
            catch (Exception e)
            {
                PlainErrorMsg = $"Exception: {e.GetType().Name}\r\nMessage: {e.Message}";

                if (e.InnerException != null)
                    PlainErrorMsg += $"\r\nInnerException: {e.InnerException.Message}";

                PlainErrorMsg += $"\r\nStackTrace:\r\n{e.StackTrace}";

                _ = e.Message;
            }
            // Reached only after an exception caught above, because every other path returns
            // inside the try.
            PlainErrorMsg += "\n Ohne Fehler 3";
            return ResultCode.Error;
        }

        /// <summary>
        /// Shopware-Medienupload über <c>POST api/_action/media/{mediaId}/upload?extension=...&amp;fileName=...</c>.
        /// Das Medium muss zuvor in Shopware angelegt sein und seine <c>Id</c> muss als <paramref name="MediaId"/> in den Binärdatei-Container eingetragen sein.
        /// </summary>
        /// <param name="MediaId">Id des Shopware-Mediums, ist Shopware nicht bekannt, kommt <c>false</c> zurück</param>
        /// <param name="Daten">Binärdaten der Datei</param>
        /// <param name="Dateierweiterung">Dateierweiterung ohne Punkt, z.B. "jpg"</param>
        /// <param name="Dateiname">Dateiname (URL-kodiert übergeben)</param>
        /// <returns></returns>
        public static bool MediumHochladen(Guid MediaId, byte[] Daten, string Dateierweiterung, string Dateiname)
        {
            // Returns false without sending for an empty MediaId, for missing data, or for an
            // extension that is empty after normalizing.
            if (MediaId == Guid.Empty)
                return false;

            if (Daten == null || Daten.Length == 0)
                return false;

            // Example: " .JPG" becomes "jpg" before it is used for the query and the MIME type.
            Dateierweiterung = Dateierweiterung.Trim().TrimStart('.').ToLowerInvariant();
            if (Dateierweiterung.Length == 0)
                return false;

            // Only the base name, without directory or extension, goes into fileName; both query
            // values are percent-escaped here.
            var fileName = Path.GetFileNameWithoutExtension(Dateiname);
            var uri = $"api/_action/media/{MediaId.ToHexString()}/upload" +
                      $"?extension={Uri.EscapeDataString(Dateierweiterung)}" +
                      $"&fileName={Uri.EscapeDataString(fileName)}";

            // The URI is relative, so it resolves against the borrowed client's BaseAddress and
            // not against HostApiUri.
            var request = new HttpRequestMessage(HttpMethod.Post, uri);

            var content = new ByteArrayContent(Daten);
            // The content type comes from ShopwareMedium.GetMimeType for the normalized extension.
            content.Headers.ContentType = new MediaTypeHeaderValue(Data.Singular.ShopwareMedium.GetMimeType(Dateierweiterung));
            request.Content = content;

            try
            {
                var hc = GetHttpClientWrapperJson();
                try
                {
                    // Blocks on the send. A non-success status is logged with the server's error
                    // text and gives false; exceptions are logged by the outer catch and give
                    // false too.
                    using var response = hc.HttpClient.SendAsync(request).Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        // Fehlerdetails aus der Shopware-Antwort auswerten
                        var pmEx = AsyncHelper.DecodeHttpResponseMessage(response) ?? "(keine Fehlermeldung)";
                        Trace.WriteLine($"Shopware-Medienupload fehlgeschlagen.\r\n" +
                                        $"Medium: {MediaId}\r\n" +
                                        $"Dateierweiterung: {Dateierweiterung}\r\n" +
                                        $"Datenlänge: {Daten.Length}\r\n" +
                                        $"HTTP-Status: {(int)response.StatusCode} ({response.StatusCode})\r\n" +
                                        $"Shopware-Fehler: {pmEx}\r\n" +
                                        $"URL: {uri}");
                        return false;
                    }

                    return true;
                }
                finally
                {
                    // Returned in finally, so the client goes back to the pool on success, on
                    // failure and on exceptions that happen after borrowing.
                    ReturnHttpClientWrapperJson(hc);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Exception beim Shopware-Medienupload.\r\n" +
                                $"Medium: {MediaId}\r\n" +
                                $"Dateierweiterung: {Dateierweiterung}\r\n" +
                                $"Datenlänge: {Daten.Length}\r\n" +
                                $"{ex}");
                return false;
            }
        }

        /// <summary>
        /// Serializes with the serializer from BaseObject.Create_ShopwareSerializer(true);
        /// Speichern_Neu uses it for request bodies and the trace output uses it as well.
        /// </summary>
        public static string Object2Json(object Obj)
        {
            using (var sw = new StringWriter())
            {
                BaseObject.Create_ShopwareSerializer(true).Serialize(new JsonTextWriter(sw), Obj);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Puts a vnd client back without touching its headers.
        /// </summary>
        public static void ReturnHttpClientVndJson(HttpClientWrapper HttpClientWrapper)
        {
            ccqHttpClientVndJson.Enqueue(HttpClientWrapper);
        }

        /// <summary>
        /// Routes a wrapper back by its MitStandardSprache flag. Clients from the non-standard pool
        /// lose any sw-language-id header a caller added, so the next borrower starts without one.
        /// Standard-language clients keep theirs.
        /// </summary>
        public static void ReturnHttpClientWrapperJson(HttpClientWrapper HttpClientWrapper)
        {
            var hc = HttpClientWrapper.HttpClient;
            var standardSprache = HttpClientWrapper.MitStandardSprache;


            if (standardSprache == false && hc.DefaultRequestHeaders.Contains(HeaderSwLangId) == true)
                hc.DefaultRequestHeaders.Remove(HeaderSwLangId);

            var ccq = standardSprache ? ccqHttpClientJson : ccqHttpClientJsonNew;
            ccq.Enqueue(HttpClientWrapper);
        }

        /// <summary>
        /// versucht einen Datenpart von Shopware zu holen oder anzulegen wenn er noch nicht existiert.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ID"></param>
        /// <param name="Content"></param>
        /// <param name="StaticApiAlias"></param>
        /// <param name="Instance"></param>
        /// <param name="StatusCode"></param>
        /// <param name="PlainErrorMsg"></param>
        /// <param name="AddSwLanguageId"></param>
        /// <param name="SwLanguageID"></param>
        /// <returns></returns>
        public static ResultCode Speichern_Modifizieren<T>(Guid ID, string Content, string StaticApiAlias,
            out T Instance, out HttpStatusCode StatusCode, out string PlainErrorMsg, bool AddSwLanguageId = false,
            Guid? SwLanguageID = null) where T : class, new()
        {
            // Logs the PATCH to Trace, then sends it to StaticApiAlias/{id}, with a language
            // header if asked for, retrying once on 401.
            Trace.WriteLine("Shopware PATCH " + StaticApiAlias + "/" + ID.ToHexString() + "\r\nContent:\r\n" + Content);

            var result = GetHttpResponseMessage_and_ObjectJAH<T>(
                CreateHttpRequestMessage(HttpRequest.PATCH, StaticApiAlias + "/" + ID.ToHexString(), Content,
                    out var requestClone, AddSwLanguageId, SwLanguageID), requestClone, out Instance, out PlainErrorMsg, out StatusCode);
            return result;
        }

        // ReSharper disable once RedundantAssignment
        public static ResultCode Speichern_Modifizieren<T>(Guid ID, string Content, string StaticApiAlias,
            out T Instance, out HttpStatusCode StatusCode, out string PlainErrorMsg) where T : class, new()
        {
            // Sends the same PATCH as the overload above, but without the trace output or the
            // language header.
            var result = GetHttpResponseMessage_and_ObjectJAH<T>(
                CreateHttpRequestMessage(HttpRequest.PATCH, StaticApiAlias + "/" + ID.ToHexString(), Content,
                    out var requestClone), requestClone, out Instance, out PlainErrorMsg, out StatusCode);
            return result;
        }

        /// <summary>
        /// Creates an entity by POST. A missing Id is generated, a local creation time with zero
        /// ticks is set to now, and the object is serialized. On any error it returns false and
        /// clears the Id, including one the caller supplied. Otherwise it returns true for 204, or
        /// when a result object was deserialized.
        /// </summary>
        public static bool Speichern_Neu<T>(string URI, T Value, out T Result, bool Standardsprache = true, bool Filtern = false)
            where T : class, IObjectId, new()
        {
            if (Value.Id == Guid.Empty)
                Value.SetId(Guid.NewGuid());

            if (Value is ITimestamps_CU tw)
                if (tw.ErstelltLocal.Ticks == 0)
                    tw.ErstelltLocal = DateTime.Now;

            var content = Object2Json(Value);

            Trace.WriteLine("Shopware POST " + URI + "?_response=basic\r\nContent:\r\n" + content);

            // With Filtern, only the top-level "invalid" property is removed before sending; the
            // trace above still shows the unfiltered body.
            if (Filtern == true)
            {
                var jo = JObject.Parse(content);
                _ = jo.Remove("invalid");
                content = jo.ToString(Formatting.Indented);
            }

            // Standardsprache picks the pool, so false sends from the pool whose clients lose a
            // caller-added language header when they are returned.
            ResultCode result = GetHttpResponseMessage_and_ObjectJAH<T>(
                CreateHttpRequestMessage(HttpRequest.POST, URI + ResponseBasic, content, out var requestClone), requestClone, out Result,
                out var PlainErrorMsg, out var StatusCode, Standardsprache);

            if (result == ResultCode.Error)
            {
                Trace.WriteLine($"Fehler beim Anlegen eines Shopware-Objekts.\r\n" +
                                $"URI: {URI}\r\n" +
                                $"Typ: {typeof(T).FullName}\r\n" +
                                $"HTTP-Status: {(int)StatusCode} ({StatusCode})\r\n" +
                                $"Shopware-Fehler: {PlainErrorMsg ?? "(keine Fehlermeldung)"}\r\n" +
                                $"Request:\r\n{content}");
                Value.SetEmptyId();
                return false;
            }

            // Error has already returned above, so only NoContent and Content reach this point.
            if (StatusCode == HttpStatusCode.NoContent)
                return result != ResultCode.Error;

            return result != ResultCode.Error && Result != null;
        }

        /// <summary>
        /// Empties a pool, cancelling pending requests and disposing each client; an exception for
        /// one client is swallowed so the loop goes on. Wrappers that are borrowed at this moment
        /// are not in the queue and are left undisposed.
        /// </summary>
        private static void SubTerminator(ConcurrentQueue<HttpClientWrapper> Queue)
        {
            try
            {
                while (!Queue.IsEmpty)
                {
                    try
                    {
                        if (Queue.TryDequeue(out var httpCw))
                        {
                            var httpClient = httpCw.HttpClient;
                            httpClient.CancelPendingRequests();
                            httpClient.Dispose();
                        }
                    }
                    catch
                    {
                        // ignore
                    }
                }
            }
            catch
            {
                // igore
            }
        }

        public static void Terminate()
        {
            // Cancels the shared token source, then drains all three pools.
            cts.Cancel();

            SubTerminator(ccqHttpClientJson);
            SubTerminator(ccqHttpClientJsonNew);
            SubTerminator(ccqHttpClientVndJson);
        }

        // ReSharper disable once InconsistentNaming
        public static void UpdateAuthorization(AuthenticationHeaderValue Ahv)
        {
            // Sets the given Authorization header on each client that is idle in the three pools
            // at this moment. A borrowed client keeps its old header until a getter refreshes it
            // or UpdateAuthorization runs again after its return.
            updateAuthorization(ccqHttpClientJson, Ahv);
            updateAuthorization(ccqHttpClientJsonNew, Ahv);
            updateAuthorization(ccqHttpClientVndJson, Ahv);
        }

        /// <summary>
        /// Dequeues the idle wrappers into a list first and re-enqueues them after the update,
        /// which keeps their queue order.
        /// </summary>
        private static void updateAuthorization(ConcurrentQueue<HttpClientWrapper> Ccq, AuthenticationHeaderValue Ahv)
        {
            if (Ccq.Count > 0)
            {
                var shs = new List<HttpClientWrapper>();

                // Token jedes HttpClient's zurücknehmen
                while (Ccq.Count > 0)
                    if (Ccq.TryDequeue(out var hc))
                        shs.Add(hc);

                // Token jedes HttpClient's setzen
                foreach (var httpClientWrapper in shs)
                {
                    httpClientWrapper.HttpClient.DefaultRequestHeaders.Authorization = Ahv;
                    Ccq.Enqueue(httpClientWrapper);
                }
            }
        }

        // 0 = vorhanden, aber keine Daten, 1 = vorhanden und Daten, -1 = fehlerhaft
    }

    // https://github.com/shopware/docs/blob/trunk/guides/integrations-api/api-introduction.md
}
