/*
 * Sends synchronous HTTP GET and POST requests through a caller-supplied HttpClient and turns the
 * responses into bytes, strings, streams or deserialised JSON objects. Every request runs inside
 * two nested loops: the RetryPolicy calls the CircuitBreaker, which calls the actual send. With
 * the default limit of three per layer, one request can be sent up to nine times, with a pause
 * only between the outer attempts. Only thrown exceptions cause a retry; HTTP error statuses come
 * back as normal responses and are turned into exceptions afterwards by AntwortAuswerten. The
 * retry limits live on the shared policy instances, and Post and PostDatei change them while they
 * run.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Tools;
using WindowsControlLibrary.Globalization;

namespace Logik.Web.REST
{
    public abstract class ApiBaseClient
    {
        /// <summary>
        /// Used only by PostObjektAlsJson as the character encoding of the JSON request body.
        /// </summary>
        public Encoding Encoding { get; set; } = Encoding.UTF8;

        /// <summary>
        /// Supplied by the caller and used for every request; this class never disposes it.
        /// </summary>
        protected readonly HttpClient httpClient;
        protected readonly IFileSystem dateiSystem;
        protected readonly CircuitBreaker kreisBrecher;
        protected readonly JsonSerializerSettings jsonSerialisierungKonfig;
        protected readonly RetryPolicy wiederversuchRichtlinie;
        
        /// <summary>
        /// Konstruktor.
        /// </summary>
        public ApiBaseClient(HttpClient HttpClient, IFileSystem DateiSystem, RetryPolicy WiederversuchRichtlinie, CircuitBreaker KreisBrecher)
        {
            httpClient = HttpClient;
            dateiSystem = DateiSystem;
            wiederversuchRichtlinie = WiederversuchRichtlinie;
            kreisBrecher = KreisBrecher;

            // Error makes deserialisation in GetDto fail when the JSON has a property that the
            // target type lacks, instead of silently dropping it.
            jsonSerialisierungKonfig = new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error, };
        }

        /// <summary>
        /// Konstruktor mit den Vorgaben: echtes Dateisystem, Wiederholung nach einer Sekunde, Kreisbrecher mit einer Minute.
        /// </summary>
        public ApiBaseClient(HttpClient HttpClient, IFileSystem DateiSystem = null)
            : this(HttpClient, DateiSystem ?? new FileSystem(), new RetryPolicy(TimeSpan.FromSeconds(1)), new CircuitBreaker(TimeSpan.FromMinutes(1)))
        {
        }

        /// <summary>
        /// Does nothing for a null response. For 404 and 500 it throws an HttpRequestException
        /// whose message is the HTML title of the body, or the whole body if there is no title.
        /// Every other non-2xx status is left to EnsureSuccessStatusCode.
        /// </summary>
        protected void AntwortAuswerten(HttpResponseMessage Antwort)
        {
            if (Antwort != null)
            {
                if (Antwort.StatusCode == HttpStatusCode.NotFound)
                {
                    var innere = Antwort.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    var idx1 = innere.IndexOf("<title>");
                    var idx2 = innere.IndexOf("</title>");
                    // 7 is the length of "<title>". For the body "<html><title>Not Found</title>",
                    // idx1 is 6 and idx2 is 22, so Substring(13, 9) yields "Not Found".
                    if (idx1 >= 0 && idx2 >= 0)
                        innere = innere.Substring(idx1 + 7, idx2 - idx1 - 7);
                    throw new HttpRequestException(innere);
                }

                if (Antwort.StatusCode == HttpStatusCode.InternalServerError)
                {
                    var innere = Antwort.Content.ReadAsStringAsync().Result;

                    var idx1 = innere.IndexOf("<title>");
                    var idx2 = innere.IndexOf("</title>");
                    if (idx1 >= 0 && idx2 >= 0)
                        innere = innere.Substring(idx1 + 7, idx2 - idx1 - 7);
                    throw new HttpRequestException(innere);
                }

                Antwort.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// The request message is built inside the innermost lambda, so each attempt sends a new
        /// HttpRequestMessage. The status code is not checked here; callers run AntwortAuswerten on
        /// the result.
        /// </summary>
        public HttpResponseMessage Get(string URL, bool JsonHeaderHinzufügen = false) =>
            wiederversuchRichtlinie.Execute(
                () => kreisBrecher.Execute(
                    () =>
                    {
                        var request = new HttpRequestMessage(HttpMethod.Get, URL);
                        if (JsonHeaderHinzufügen)
                            request.Headers.Add("Accept", "application/json");
                        return httpClient.SendAsync(request).GetAwaiter().GetResult();
                    }));

        public byte[] GetBytes(string URL)
        {
            var respons = Get(URL);
            AntwortAuswerten(respons);
            return respons.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
        }

        public T[] GetDtoArray<T>(string URL)
        {
            return GetDto<T[]>(URL);
        }

        /// <summary>
        /// Sends the Accept header for JSON. HTTP errors surface from GetString unchanged, while
        /// deserialisation errors are wrapped together with the URL and the original message.
        /// </summary>
        public T GetDto<T>(string URL)
        {
            var text = GetString(URL, true);
            try
            {
                return JsonConvert.DeserializeObject<T>(text, jsonSerialisierungKonfig);
            }
            catch (Exception ex)
            {
                throw new Exception(Sprachtools.Translate("Deserialisierung fehlgeschlagen ({0}). {1}", URL, ex.Message), ex);
            }
        }

        public Stream GetStream(string URL)
        {
            var respons = Get(URL);
            AntwortAuswerten(respons);
            // The stream is read from the live response content and the response is not disposed
            // here, so the caller reads and closes it.
            return respons.Content.ReadAsStreamAsync().GetAwaiter().GetResult();
        }

        public string GetString(string URL, bool JsonHeaderHinzufügen = false)
        {
            var respons = Get(URL, JsonHeaderHinzufügen);
            AntwortAuswerten(respons);
            return respons.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Reads the whole body into memory once, before the first attempt. Each attempt then
        /// builds a fresh ByteArrayContent from those bytes and copies the original content headers
        /// onto it, so no content object is reused across attempts. Cancellation sets both retry
        /// limits to 1 for the rest of the call. The finally block always restores the values saved
        /// at the start.
        /// </summary>
        public HttpResponseMessage Post(string URL, HttpContent Inhalt, CancellationToken AbbruchToken = default, bool Kreisbrecher = true)
        {
            // Wenn das Warten oder Warten des Kreisbrechers abgebrochen wird, dann soll kein raus geworfen werden
            var abbruch = false;
            var inhaltBytes = Inhalt?.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            // These limits belong to policy instances shared by every call on this client, which
            // is why they are saved here and written back in the finally block.
            var vorherWiederholungen = wiederversuchRichtlinie.MaxWiederholungen;
            var vorherKreisWiederholungen = kreisBrecher.MaxWiederholungen;

            try
            {
            return wiederversuchRichtlinie.Execute(
                () => kreisBrecher.Execute(
                    () =>
                    {
                        try
                        {

                            HttpContent kopie = null;
                            if (inhaltBytes != null)
                            {
                                kopie = new ByteArrayContent(inhaltBytes);
                                foreach (var kopf in Inhalt.Headers)
                                    kopie.Headers.TryAddWithoutValidation(kopf.Key, kopf.Value);
                            }
                            return httpClient.PostAsync(URL, kopie, AbbruchToken).GetAwaiter().GetResult();
                        }
                        catch (ThreadAbortException ex)
                        {
                            abbruch = true;

                            // alle Wiederholungen canceln
                            wiederversuchRichtlinie.MaxWiederholungen = 1;
                            kreisBrecher.MaxWiederholungen = 1;
                            throw new OperationCanceledException(Sprachtools.Translate("Fehler beim Senden der Anfrage an {0}. {1}", URL, ex.Message), ex);
                        }
                        catch (OperationCanceledException ex)
                        {
                            abbruch = true;

                            // alle Wiederholungen canceln
                            wiederversuchRichtlinie.MaxWiederholungen = 1;
                            kreisBrecher.MaxWiederholungen = 1;
                            throw new OperationCanceledException(Sprachtools.Translate("Fehler beim Senden der Anfrage an {0}. {1}", URL, ex.Message), ex);
                        }
                        catch (Exception ex)
                        {
                            // Other failures are wrapped with the URL; because the original
                            // exception stays the inner exception,
                            // CircuitBreaker.IstTlsOderSslFehler can still find TLS errors through
                            // the inner chain. Once a cancellation has been seen in this call,
                            // later failures are reported as OperationCanceledException.
                            if (!abbruch)
                                throw new Exception(Sprachtools.Translate("Fehler beim Senden der Anfrage an {0}. {1}", URL, ex.Message), ex);

                            throw new OperationCanceledException(Sprachtools.Translate("Fehler beim Senden der Anfrage an {0}. {1}", URL, ex.Message), ex);
                        }
                    }));
            }
            finally
            {
                wiederversuchRichtlinie.MaxWiederholungen = vorherWiederholungen;
                kreisBrecher.MaxWiederholungen = vorherKreisWiederholungen;
            }
        }

        public string PostDatei(string URL, string DateiPfad, string DateiName, bool Kreisbrecher = true)
        {
            using (var content = new MultipartFormDataContent())
            {
                // The file is opened through the injected file system. Post then reads it
                // completely into memory. Disposing the multipart content at the end of the using
                // block also disposes the nested StreamContent and its file stream.
                var datei = new StreamContent(dateiSystem.File.OpenRead(DateiPfad));
                content.Add(datei, "file", DateiName);
                var antwort = Post(URL, content, default, Kreisbrecher);
                AntwortAuswerten(antwort);
                
                // Sets both limits back to the static default whenever the circuit breaker's limit
                // differs from it, even if a caller had chosen another value on purpose.
                if (kreisBrecher.MaxWiederholungen != RetryPolicy.MaxwiederholungenVorgabe)
                {
                    kreisBrecher.MaxWiederholungen = RetryPolicy.MaxwiederholungenVorgabe;
                    wiederversuchRichtlinie.MaxWiederholungen = RetryPolicy.MaxwiederholungenVorgabe;
                }
                if (antwort != null) return antwort.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return null;
            }
        }

        public string PostObjektAlsJson(string URL, object Objekt, CancellationToken Token = default)
        {
            var url = URL;
            // Serialised with the JsonConvert defaults, not with jsonSerialisierungKonfig. A null
            // result from Post leads to the exception below instead of a null return.
            var json = new StringContent(JsonConvert.SerializeObject(Objekt), Encoding, "application/json");
            var antwort = Post(url, json, Token);
            AntwortAuswerten(antwort);

            if (antwort != null)
                return antwort.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            throw new Exception(Sprachtools.Translate("Fehler beim Senden der Anfrage an {0}.", URL));
        }
    }
}
