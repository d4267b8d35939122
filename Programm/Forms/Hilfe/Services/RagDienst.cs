/*
 * Talks over HTTP to a retrieval-augmented chatbot server: it checks status, asks a question
 * either in one response or as a Server-Sent Events stream, sends answer feedback, loads feedback
 * options with a 30-minute cache, and loads source data. Every request first resets the shared
 * client's default headers to the licence key. Server error_type strings take priority over HTTP
 * status codes when choosing a ServerFehlerTyp, and each type becomes a translated message for the
 * user. Most methods turn failures into result objects or null. The streaming method instead
 * reports server errors through its callback, while transport failures and cancellation surface as
 * exceptions.
 */
using Forms.Hilfe.BildVerwaltung;
using Forms.Hilfe.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WindowsControlLibrary.Globalization;
using CallaTia;

namespace Forms.Hilfe.Services
{
    /// <summary>
    /// Service für die Kommunikation mit dem RAG-Chatbot
    /// </summary>
    public class RagDienst : IRagService, IDisposable
    {
        /// <summary>
        /// A single client is created in the constructor and reused for every call until Dispose.
        /// Its DefaultRequestHeaders are rewritten before each request by HttpHeadersSetzen.
        /// </summary>
        private readonly HttpClient httpClient;
        /// <summary>
        /// Holds the server URL with trailing slashes removed, so endpoint paths such as "/ask" can
        /// be appended without producing a double slash.
        /// </summary>
        private readonly string basisUrl;
        /// <summary>
        /// Makes Dispose idempotent, so the client is disposed at most once.
        /// </summary>
        private bool wurdeEntsorgt;
        /// <summary>
        /// Used only when the server supplies no usable options and nothing has been cached yet.
        /// The last entry requires a comment. FallbackOptionen hands out a new list holding these
        /// same option objects, so the static list itself is never replaced.
        /// </summary>
        private static readonly System.Collections.Generic.List<FeedbackOption> NotfallOptionen = new System.Collections.Generic.List<FeedbackOption>
        {
            new FeedbackOption { Code = "wrong_answer", Label = "Falsche Antwort", Aktiv = true },
            new FeedbackOption { Code = "invented_info", Label = "Erfundene Information", Aktiv = true },
            new FeedbackOption { Code = "other", Label = "Eigenes Feedback", Aktiv = true, KommentarPflicht = true }
        };

        /// <summary>
        /// Holds the last non-empty option list from the server. It is returned while fresh, and it
        /// is still returned as a fallback after expiry if a reload fails.
        /// </summary>
        private FeedbackOptionen optionenCache;
        /// <summary>
        /// Records the UTC time at which the cache was filled. The MinValue start is never
        /// decisive, because the cache check also requires optionenCache to be non-null.
        /// </summary>
        private DateTime optionenCacheZeit = DateTime.MinValue;
        /// <summary>
        /// A list loaded 29 minutes ago is returned without a request; once 30 minutes have passed,
        /// the next call attempts a reload.
        /// </summary>
        private static readonly TimeSpan CacheTtl = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="serverUrl">URL des RAG-Servers</param>
        /// <param name="timeoutSekunden">Timeout für HTTP-Anfragen in Sekunden</param>
        public RagDienst(string serverUrl, int timeoutSekunden)
        {
            // Null, empty and blank URLs are all rejected with ArgumentNullException, including
            // non-null strings that contain only spaces.
            if (string.IsNullOrWhiteSpace(serverUrl))
                throw new ArgumentNullException(nameof(serverUrl));
            // TrimEnd strips every trailing slash, not just one.
            basisUrl = serverUrl.TrimEnd('/');

            // The timeout applies per request. An exceeded timeout surfaces as
            // TaskCanceledException, which the non-streaming methods catch. HttpClient's Timeout
            // setter throws for zero or negative values, so timeoutSekunden must be positive.
            httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(timeoutSekunden)
            };
        }
        
        /// <summary>
        /// Prüft ob der LLM-Server verfügbar ist
        /// </summary>
        /// <returns>Statusantwort des Servers</returns>
        public async Task<StatusAntwort> StatusPrüfen()
        {
            string endpunkt = basisUrl + "/status";

            // Every outcome, including exceptions, produces a StatusAntwort with FehlerTyp set, so
            // callers only need to inspect FehlerTyp.
            try
            {
                HttpHeadersSetzen();

                HttpResponseMessage antwort = await httpClient.GetAsync(endpunkt);
                StatusAntwort status;
                // The body is parsed before the status code is checked, so that an error body's
                // error_type can still refine the error type.
                try
                {
                    string jsonAntwort = await antwort.Content.ReadAsStringAsync();
                    // An empty body or a literal JSON null makes DeserializeObject return null.
                    // Unparseable JSON throws and is caught below. Both cases leave an empty
                    // StatusAntwort.
                    status = JsonConvert.DeserializeObject<StatusAntwort>(jsonAntwort) ?? new StatusAntwort();
                }
                catch (Exception)
                {
                    status = new StatusAntwort();
                }

                // On a non-success status, the server's error_type is used first and the HTTP code
                // second. For example, a 503 without an error_type becomes Wartung.
                if (!antwort.IsSuccessStatusCode)
                {
                    status.FehlerTyp = FehlerTypAusAntwortErweitert(status.ErrorType, antwort.StatusCode);
                    return status;
                }

                // A successful HTTP response still counts as a failure when the body does not
                // report the LLM as available.
                if (!status.LlmVerfügbar)
                {
                    status.FehlerTyp = ServerFehlerTyp.Systemfehler;
                    return status;
                }

                status.FehlerTyp = ServerFehlerTyp.Keiner;
                return status;
            }
            catch (HttpRequestException)
            {
                // Connection errors, timeouts and any other exception all produce a status of
                // Systemfehler, so this method does not throw.
                return new StatusAntwort { FehlerTyp = ServerFehlerTyp.Systemfehler };
            }
            catch (TaskCanceledException)
            {
                return new StatusAntwort { FehlerTyp = ServerFehlerTyp.Systemfehler };
            }
            catch (Exception)
            {
                return new StatusAntwort { FehlerTyp = ServerFehlerTyp.Systemfehler };
            }
        }

        /// <summary>
        /// Stellt eine Frage an den RAG-Chatbot
        /// </summary>
        /// <param name="message">Die Frage des Benutzers</param>
        /// <param name="k">Anzahl der zurückzugebenden Ergebnisse</param>
        /// <param name="conversationId">Id der laufenden Unterhaltung</param>
        /// <returns>RAG-Antwort mit generierter Antwort und Quellen</returns>
        public async Task<RagAntwort> FrageStellen(string message, int k = 3, string conversationId = null)
        {
            // This check sits outside the try, so an empty or blank question throws
            // ArgumentException instead of becoming an error result.
            if (string.IsNullOrWhiteSpace(message))
                throw new ArgumentException("Nachricht darf nicht leer sein", nameof(message));

            try
            {
                string endpunkt = this.basisUrl + "/ask";
                RagAnfrage anfrage = new RagAnfrage(message, k, conversationId);

                string jsonDaten = JsonConvert.SerializeObject(anfrage);

                // The using block disposes the request content once the response has been read.
                using (StringContent inhalt = new StringContent(jsonDaten, Encoding.UTF8, "application/json"))
                {
                    HttpHeadersSetzen();

                    HttpResponseMessage antwort = await this.httpClient.PostAsync(endpunkt, inhalt);

                    string antwortJson = await antwort.Content.ReadAsStringAsync();
                    // An empty or invalid body becomes an empty RagAntwort, so the error fields
                    // below can always be set on an object.
                    RagAntwort ragAntwort = DeserialisiereJson<RagAntwort>(antwortJson) ?? new RagAntwort();

                    if (!antwort.IsSuccessStatusCode)
                    {
                        ragAntwort.Erfolg = false;
                        // Prefers the error_type from the body and falls back to the HTTP status
                        // code. For example, a 403 with no error_type gives ZugriffVerweigert.
                        ragAntwort.FehlerTyp = FehlerTypAusAntwort(ragAntwort, antwort.StatusCode);
                        // Keeps an error text the server sent and substitutes the translated
                        // standard text only when none was sent.
                        ragAntwort.Fehler = !string.IsNullOrWhiteSpace(ragAntwort.Fehler) ? ragAntwort.Fehler : FehlerTextFürTyp(ragAntwort.FehlerTyp);
                        return ragAntwort;
                    }

                    // Success is reported either when the server flagged it or when the parsed
                    // answer reports having content.
                    ragAntwort.Erfolg = ragAntwort.Erfolg || ragAntwort.HatAntwort;
                    ragAntwort.FehlerTyp = ServerFehlerTyp.Keiner;
                    return ragAntwort;
                }
            }
            catch (HttpRequestException)
            {
                // Connection failures, timeouts and any other exception produce the same
                // Systemfehler result with an empty answer text.
                return new RagAntwort
                {
                    Erfolg = false,
                    FehlerTyp = ServerFehlerTyp.Systemfehler,
                    Fehler = FehlerTextFürTyp(ServerFehlerTyp.Systemfehler),
                    Antwort = string.Empty
                };
            }
            catch (TaskCanceledException)
            {
                return new RagAntwort
                {
                    Erfolg = false,
                    FehlerTyp = ServerFehlerTyp.Systemfehler,
                    Fehler = FehlerTextFürTyp(ServerFehlerTyp.Systemfehler),
                    Antwort = string.Empty
                };
            }
            catch (Exception)
            {
                return new RagAntwort
                {
                    Erfolg = false,
                    FehlerTyp = ServerFehlerTyp.Systemfehler,
                    Fehler = FehlerTextFürTyp(ServerFehlerTyp.Systemfehler),
                    Antwort = string.Empty
                };
            }
        }

        /// <summary>
        /// Posts the question to /ask/stream and reads the Server-Sent Events body line by line.
        /// Event and data lines are collected until a blank line, then handed to
        /// StreamEreignisVerarbeiten, which invokes the callback once per recognised event. Callers
        /// must expect OperationCanceledException on cancellation and HttpRequestException on
        /// connection failure, because these exceptions are not caught here.
        /// </summary>
        public async Task FrageStreamen(string message, Func<RagStreamEreignis, Task> ereignisVerarbeiten, CancellationToken cancellationToken, int k = 3, string conversationId = null)
        {
            if (string.IsNullOrWhiteSpace(message))
                throw new ArgumentException("Nachricht darf nicht leer sein", nameof(message));
            if (ereignisVerarbeiten == null)
                throw new ArgumentNullException(nameof(ereignisVerarbeiten));

            string endpunkt = this.basisUrl + "/ask/stream";
            RagAnfrage anfrage = new RagAnfrage(message, k, conversationId);
            string jsonDaten = JsonConvert.SerializeObject(anfrage);

            using (HttpRequestMessage anfrageNachricht = new HttpRequestMessage(HttpMethod.Post, endpunkt))
            {
                anfrageNachricht.Content = new StringContent(jsonDaten, Encoding.UTF8, "application/json");
                // HttpHeadersSetzen is called before SendAsync because the headers live on the
                // shared client, not on this request message.
                HttpHeadersSetzen();

                // ResponseHeadersRead returns as soon as the headers arrive, so events can be read
                // while the server is still writing instead of after the whole body has been
                // buffered.
                using (HttpResponseMessage antwort = await this.httpClient.SendAsync(anfrageNachricht, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    // A non-success status produces exactly one Error event through the callback,
                    // and no stream reading takes place.
                    if (!antwort.IsSuccessStatusCode)
                    {
                        await HttpFehlerAlsStreamEreignisVerarbeiten(antwort, ereignisVerarbeiten);
                        return;
                    }

                    // ReadLineAsync takes no token, so cancellation disposes the response instead.
                    // This breaks a pending read. Disposing the registration at the end of the
                    // block unhooks the handler again.
                    using (CancellationTokenRegistration abbruchRegistrierung = cancellationToken.Register(() =>
                    {
                        try
                        {
                            antwort.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                    }))
                    using (System.IO.Stream antwortStream = await antwort.Content.ReadAsStreamAsync())
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(antwortStream, Encoding.UTF8))
                    {
                        string eventName = null;
                        StringBuilder dataBuilder = new StringBuilder();

                        while (true)
                        {
                            // Cancellation is checked once per line, before each read.
                            cancellationToken.ThrowIfCancellationRequested();

                            string zeile;
                            try
                            {
                                // When cancellation disposes the stream, the read fails with
                                // ObjectDisposedException or IOException. Only in that case are
                                // these exceptions turned into OperationCanceledException; without
                                // a cancellation request they propagate unchanged.
                                zeile = await reader.ReadLineAsync();
                            }
                            catch (ObjectDisposedException) when (cancellationToken.IsCancellationRequested)
                            {
                                throw new OperationCanceledException(cancellationToken);
                            }
                            catch (System.IO.IOException) when (cancellationToken.IsCancellationRequested)
                            {
                                throw new OperationCanceledException(cancellationToken);
                            }

                            // ReadLineAsync returns null only at the end of the stream.
                            if (zeile == null)
                                break;

                            // A blank line ends an event. Nothing is dispatched when neither a
                            // name nor data was collected, so consecutive blank lines produce no
                            // empty events.
                            if (string.IsNullOrEmpty(zeile))
                            {
                                if (!string.IsNullOrWhiteSpace(eventName) || dataBuilder.Length > 0)
                                    await StreamEreignisVerarbeiten(eventName, dataBuilder.ToString(), ereignisVerarbeiten);

                                eventName = null;
                                dataBuilder.Clear();
                            }
                            else if (zeile.StartsWith("event:", StringComparison.OrdinalIgnoreCase))
                            {
                                // If an event has several event: lines, the last one wins.
                                eventName = zeile.Substring("event:".Length).Trim();
                            }
                            else if (zeile.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                            {
                                // Only the whitespace after the colon is removed. Several data
                                // lines are joined with newlines; for example, "data: abc"
                                // followed by "data:def" gives abc, a newline, then def.
                                string dataZeile = zeile.Substring("data:".Length).TrimStart();
                                if (dataBuilder.Length > 0)
                                    dataBuilder.AppendLine();
                                dataBuilder.Append(dataZeile);
                            }
                        }

                        // Dispatches a pending event when the stream ends without a final blank
                        // line, so the last event is not lost.
                        if (!string.IsNullOrWhiteSpace(eventName) || dataBuilder.Length > 0)
                            await StreamEreignisVerarbeiten(eventName, dataBuilder.ToString(), ereignisVerarbeiten);
                    }
                }
            }
        }

        /// <summary>
        /// Sendet ein Feedback zu einer Antwort an den Server.
        /// </summary>
        public async Task<FeedbackAntwort> FeedbackSenden(FeedbackAnfrage anfrage)
        {
            // A null request throws before the try, so it is not turned into an error result.
            if (anfrage == null)
                throw new ArgumentNullException(nameof(anfrage));

            try
            {
                string endpunkt = basisUrl + "/feedback";
                StringContent inhalt = new StringContent(JsonConvert.SerializeObject(anfrage), Encoding.UTF8, "application/json");

                HttpHeadersSetzen();

                HttpResponseMessage antwort = await httpClient.PostAsync(endpunkt, inhalt);

                // For non-success statuses only the HTTP code determines the message; the response
                // body is not read.
                if (!antwort.IsSuccessStatusCode)
                {
                    ServerFehlerTyp fehlerTyp = FehlerTypAusHttpStatus(antwort.StatusCode);
                    return new FeedbackAntwort
                    {
                        Erfolg = false,
                        Fehler = FehlerTextFürTyp(fehlerTyp)
                    };
                }

                string antwortJson = await antwort.Content.ReadAsStringAsync();
                // A body that yields null, such as an empty one, counts as success. Invalid JSON
                // throws here and ends in the generic failure result below.
                FeedbackAntwort ergebnis = JsonConvert.DeserializeObject<FeedbackAntwort>(antwortJson);
                if (ergebnis == null)
                {
                    ergebnis = new FeedbackAntwort();
                    ergebnis.Erfolg = true;
                }

                return ergebnis;
            }
            catch (HttpRequestException)
            {
                // The three catch blocks give different translated texts for a connection failure,
                // a timeout and any other error.
                return new FeedbackAntwort { Erfolg = false, Fehler = Sprachtools.Translate("Feedback konnte nicht gesendet werden. Bitte prüfen Sie Ihre Verbindung.") };
            }
            catch (TaskCanceledException)
            {
                return new FeedbackAntwort { Erfolg = false, Fehler = Sprachtools.Translate("Das Senden des Feedbacks hat zu lange gedauert. Bitte versuchen Sie es erneut.") };
            }
            catch (Exception)
            {
                return new FeedbackAntwort { Erfolg = false, Fehler = Sprachtools.Translate("Feedback konnte nicht gesendet werden. Bitte versuchen Sie es erneut.") };
            }
        }

        /// <summary>
        /// Lädt die aktuellen Feedback-Optionen vom Server (mit 30-Minuten-Cache).
        /// </summary>
        public async Task<FeedbackOptionen> FeedbackOptionenLaden()
        {
            // Returns a cached list younger than 30 minutes without contacting the server.
            if (optionenCache != null && (DateTime.UtcNow - optionenCacheZeit) < CacheTtl)
                return optionenCache;

            try
            {
                string endpunkt = basisUrl + "/feedback/options";
                HttpHeadersSetzen();
                HttpResponseMessage antwort = await httpClient.GetAsync(endpunkt);

                // Every failure path returns FallbackOptionen and leaves the cache time unchanged,
                // so each later call tries to reload.
                if (!antwort.IsSuccessStatusCode)
                    return FallbackOptionen();

                string antwortJson = await antwort.Content.ReadAsStringAsync();
                FeedbackOptionen geladen = JsonConvert.DeserializeObject<FeedbackOptionen>(antwortJson);

                // A missing or empty list counts as failure, so the cache never holds an empty
                // list.
                if (geladen?.Optionen == null || geladen.Optionen.Count == 0)
                    return FallbackOptionen();

                optionenCache = geladen;
                optionenCacheZeit = DateTime.UtcNow;
                return optionenCache;
            }
            catch (Exception)
            {
                return FallbackOptionen();
            }
        }

        /// <summary>
        /// Liefert die notwendigsten Optionen: zuletzt gecachte Liste oder hartcodierter Fallback.
        /// </summary>
        private FeedbackOptionen FallbackOptionen()
        {
            // A stale server list is preferred over the hard-coded options.
            if (optionenCache != null)
                return optionenCache;

            // Returns a fresh list object, so callers can modify it without affecting
            // NotfallOptionen itself.
            return new FeedbackOptionen
            {
                Optionen = new System.Collections.Generic.List<FeedbackOption>(NotfallOptionen)
            };
        }

        /// <summary>
        /// Lädt die Aktualitäts-/Wissensbasis-Daten (/debug/sources).
        /// </summary>
        public async Task<QuellenAktualitätAntwort> QuellenAktualitätLaden()
        {
            // Returns null for a non-success status, for any exception, and for a body that
            // deserializes to null. Callers must therefore handle null.
            try
            {
                string endpunkt = basisUrl + "/debug/sources";
                HttpHeadersSetzen();

                HttpResponseMessage antwort = await httpClient.GetAsync(endpunkt);
                if (!antwort.IsSuccessStatusCode)
                    return null;

                string antwortJson = await antwort.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<QuellenAktualitätAntwort>(antwortJson);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Setzt den Headers auf den HTTPClient
        /// </summary>
        private void HttpHeadersSetzen()
        {
            // Clear removes all default headers before the licence header is added, so repeated
            // calls never accumulate duplicate X-License-Key values.
            this.httpClient.DefaultRequestHeaders.Clear();
            this.httpClient.DefaultRequestHeaders.Add("X-License-Key", Lizenzen.LizenzNr);
        }

        /// <summary>
        /// Maps an event name and its data to a typed RagStreamEreignis and awaits the callback.
        /// The switch has no default, so events with unknown names are dropped silently.
        /// </summary>
        private async Task StreamEreignisVerarbeiten(string eventName, string data, Func<RagStreamEreignis, Task> ereignisVerarbeiten)
        {
            string eventNameNormiert = (eventName ?? string.Empty).Trim();
            // An event without a name but with data is treated as a chunk. If both name and data
            // are blank, the name stays empty, matches no case and the event is dropped.
            if (string.IsNullOrWhiteSpace(eventNameNormiert) && !string.IsNullOrWhiteSpace(data))
                eventNameNormiert = "chunk";

            switch (eventNameNormiert)
            {
                case "start":
                    {
                        // Missing or invalid start data still produces a Start event, only with
                        // null ids.
                        RagStreamStartDaten startDaten = DeserialisiereJson<RagStreamStartDaten>(data) ?? new RagStreamStartDaten();
                        await ereignisVerarbeiten(new RagStreamEreignis
                        {
                            Typ = RagStreamEreignisTyp.Start,
                            AnswerId = startDaten.AnswerId,
                            ConversationId = startDaten.ConversationId
                        });
                        break;
                    }
                case "chunk":
                    {
                        // The typed parse may return null. ExtrahiereChunkText then tries other
                        // shapes and, as a last resort, uses the raw data.
                        RagStreamChunkDaten chunkDaten = DeserialisiereJson<RagStreamChunkDaten>(data);
                        await ereignisVerarbeiten(new RagStreamEreignis
                        {
                            Typ = RagStreamEreignisTyp.Chunk,
                            Text = ExtrahiereChunkText(data, chunkDaten)
                        });
                        break;
                    }
                case "paragraph_html":
                    {
                        RagStreamParagraphHtmlDaten paragraphHtmlDaten = DeserialisiereJson<RagStreamParagraphHtmlDaten>(data);
                        await ereignisVerarbeiten(new RagStreamEreignis
                        {
                            Typ = RagStreamEreignisTyp.ParagraphHtml,
                            Html = ExtrahiereParagraphHtml(data, paragraphHtmlDaten)
                        });
                        break;
                    }
                case "done":
                    {
                        // The done event carries the complete answer. FehlerTyp is reset to
                        // Keiner, and Text repeats the answer text for callers that read only
                        // Text.
                        RagAntwort done = DeserialisiereJson<RagAntwort>(data) ?? new RagAntwort();
                        done.FehlerTyp = ServerFehlerTyp.Keiner;

                        await ereignisVerarbeiten(new RagStreamEreignis
                        {
                            Typ = RagStreamEreignisTyp.Done,
                            AnswerId = done.AnswerId,
                            ConversationId = done.ConversationId,
                            Antwort = done,
                            Text = done.Antwort
                        });
                        break;
                    }
                case "error":
                    {
                        RagStreamFehlerDaten fehlerDaten = DeserialisiereJson<RagStreamFehlerDaten>(data) ?? new RagStreamFehlerDaten();
                        // A known error_type decides the type. Anything else is treated as HTTP
                        // 500 and becomes Systemfehler; for example, "maintenance" gives Wartung
                        // and a missing error_type gives Systemfehler.
                        ServerFehlerTyp fehlerTyp = FehlerTypAusAntwortErweitert(fehlerDaten.ErrorType, HttpStatusCode.InternalServerError);

                        await ereignisVerarbeiten(new RagStreamEreignis
                        {
                            Typ = RagStreamEreignisTyp.Error,
                            ConversationId = fehlerDaten.ConversationId,
                            FehlerTyp = fehlerTyp,
                            Fehler = !string.IsNullOrWhiteSpace(fehlerDaten.Fehler) ? fehlerDaten.Fehler : FehlerTextFürTyp(fehlerTyp)
                        });
                        break;
                    }
            }
        }

        /// <summary>
        /// Tries, in order: the typed html field, the typed paragraph_html field, a RagAntwort's
        /// Html, a bare JSON string, and finally the raw html or paragraph_html keys. Unlike chunk
        /// text, it returns an empty string rather than the raw data when nothing matches.
        /// </summary>
        private string ExtrahiereParagraphHtml(string data, RagStreamParagraphHtmlDaten paragraphHtmlDaten)
        {
            // The typed checks skip whitespace-only HTML, so such a value falls through to the
            // next source.
            if (!string.IsNullOrWhiteSpace(paragraphHtmlDaten?.Html))
                return paragraphHtmlDaten.Html;

            if (!string.IsNullOrWhiteSpace(paragraphHtmlDaten?.ParagraphHtml))
                return paragraphHtmlDaten.ParagraphHtml;

            RagAntwort gesamtAntwort = DeserialisiereJson<RagAntwort>(data);
            if (!string.IsNullOrWhiteSpace(gesamtAntwort?.Html))
                return gesamtAntwort.Html;

            try
            {
                // Data that is not JSON makes Parse throw. The exception is caught below and gives
                // an empty string.
                JToken token = JToken.Parse(data);

                // A JSON string literal is taken as the HTML itself; for example, the data
                // "<p>x</p>" in quotes yields <p>x</p>.
                if (token.Type == JTokenType.String)
                    return token.Value<string>() ?? string.Empty;

                return token["html"]?.Value<string>()
                    ?? token["paragraph_html"]?.Value<string>()
                    ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Looks for text in this order: the typed chunk text, a RagAntwort's answer, its Html, a
        /// bare JSON string, then the text, chunk, answer or delta keys. If none of these is found,
        /// the raw data is returned unchanged.
        /// </summary>
        private string ExtrahiereChunkText(string data, RagStreamChunkDaten chunkDaten)
        {
            // The check uses IsNullOrEmpty rather than IsNullOrWhiteSpace, so a chunk that is just
            // a space or a newline is passed on instead of being replaced.
            if (!string.IsNullOrEmpty(chunkDaten?.Text))
                return chunkDaten.Text;

            RagAntwort gesamtAntwort = DeserialisiereJson<RagAntwort>(data);
            if (!string.IsNullOrEmpty(gesamtAntwort?.Antwort))
                return gesamtAntwort.Antwort;

            if (!string.IsNullOrEmpty(gesamtAntwort?.Html))
                return gesamtAntwort.Html;

            try
            {
                // Plain non-JSON text, such as the word Hallo, makes Parse throw
                // JsonReaderException. That exception is caught, and the text is returned as is.
                JToken token = JToken.Parse(data);
                if (token.Type == JTokenType.String)
                    return token.Value<string>() ?? string.Empty;

                // JSON arrays, numbers and other non-object values are returned as the raw data.
                if (!(token is JObject))
                    return data ?? string.Empty;

                string wert = token["text"]?.Value<string>()
                    ?? token["chunk"]?.Value<string>()
                    ?? token["answer"]?.Value<string>()
                    ?? token["delta"]?.Value<string>();

                if (!string.IsNullOrEmpty(wert))
                    return wert;
            }
            catch (JsonReaderException)
            {
            }

            // Reached when a JSON object has none of the known keys, or when parsing failed.
            return data ?? string.Empty;
        }

        /// <summary>
        /// Turns a failed HTTP response on the streaming endpoint into one Error event. The body is
        /// parsed as both RagAntwort and RagStreamFehlerDaten, and values from the first parse are
        /// preferred.
        /// </summary>
        private async Task HttpFehlerAlsStreamEreignisVerarbeiten(HttpResponseMessage antwort, Func<RagStreamEreignis, Task> ereignisVerarbeiten)
        {
            RagAntwort fehlerAntwort = null;
            RagStreamFehlerDaten fehlerDaten = null;
            string fehlerJson = string.Empty;

            // Reading or parsing failures are swallowed here, so the event is always sent, falling
            // back to information derived from the status code alone.
            try
            {
                fehlerJson = await antwort.Content.ReadAsStringAsync();
                if (!string.IsNullOrWhiteSpace(fehlerJson))
                {
                    fehlerAntwort = DeserialisiereJson<RagAntwort>(fehlerJson);
                    fehlerDaten = DeserialisiereJson<RagStreamFehlerDaten>(fehlerJson);
                }
            }
            catch (Exception)
            {
            }

            // For example, a 403 with an empty body gives ZugriffVerweigert and, because no text
            // was parsed, its standard translated message.
            ServerFehlerTyp fehlerTyp = FehlerTypAusAntwortErweitert(fehlerAntwort?.ErrorType ?? fehlerDaten?.ErrorType, antwort.StatusCode);
            string fehlerText = fehlerAntwort?.Fehler ?? fehlerDaten?.Fehler;

            await ereignisVerarbeiten(new RagStreamEreignis
            {
                Typ = RagStreamEreignisTyp.Error,
                AnswerId = fehlerAntwort?.AnswerId,
                ConversationId = fehlerAntwort?.ConversationId ?? fehlerDaten?.ConversationId,
                FehlerTyp = fehlerTyp,
                Fehler = !string.IsNullOrWhiteSpace(fehlerText) ? fehlerText : FehlerTextFürTyp(fehlerTyp)
            });
        }

        /// <summary>
        /// Returns null for blank input or JSON that fails to deserialize, so callers can write ??
        /// new T() instead of handling exceptions.
        /// </summary>
        private T DeserialisiereJson<T>(string json) where T : class
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;

            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps 401 and 403 to ZugriffVerweigert, 503 to Wartung, and 400 and 422 to
        /// UngültigeAnfrage. Every other code, including 404 and 500, becomes Systemfehler.
        /// </summary>
        private ServerFehlerTyp FehlerTypAusHttpStatus(HttpStatusCode statusCode)
        {
            switch (statusCode)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    return ServerFehlerTyp.ZugriffVerweigert;

                case HttpStatusCode.ServiceUnavailable:
                    return ServerFehlerTyp.Wartung;

                case HttpStatusCode.BadRequest:
                // 422 is the standard HTTP Unprocessable Entity code; it is written as a cast from
                // the number.
                case (HttpStatusCode)422:
                    return ServerFehlerTyp.UngültigeAnfrage;

                default:
                    return ServerFehlerTyp.Systemfehler;
            }
        }

        private ServerFehlerTyp FehlerTypAusAntwort(RagAntwort antwort, HttpStatusCode statusCode)
        {
            // Passes a null error_type when the answer itself is null, which leads to the
            // status-code mapping.
            return FehlerTypAusAntwortErweitert(antwort?.ErrorType, statusCode);
        }

        /// <summary>
        /// Known server error_type strings win over the HTTP status. For example, "no_contract"
        /// with status 500 still gives ZugriffVerweigert. A null or unknown string falls through to
        /// the default branch, which uses the status code.
        /// </summary>
        private ServerFehlerTyp FehlerTypAusAntwortErweitert(string errorType, HttpStatusCode statusCode)
        {
            switch (errorType)
            {
                case "maintenance":
                    return ServerFehlerTyp.Wartung;

                case "no_contract":
                    return ServerFehlerTyp.ZugriffVerweigert;

                case "system_error":
                    return ServerFehlerTyp.Systemfehler;

                default:
                    return FehlerTypAusHttpStatus(statusCode);
            }
        }

        /// <summary>
        /// Vereinheitlichte Fehlermeldungen für SOFI
        /// </summary>
        /// <param name="fehlerTyp">Typ des Fehlers</param>
        /// <returns>Fehlertext</returns>
        private string FehlerTextFürTyp(ServerFehlerTyp fehlerTyp)
        {
            // Every type gets a text passed through Sprachtools.Translate. Systemfehler, Keiner
            // and any unlisted value share the generic message.
            switch (fehlerTyp)
            {
                case ServerFehlerTyp.Wartung:
                    return Sprachtools.Translate("Der KI Server wurde wegen geplanter Wartungsarbeiten für kurze Zeit stillgelegt. Der Dienst wird in Kürze wieder verfügbar sein. Bitte wenden Sie sich bis dahin bei weiteren Fragen an unseren Support.");

                case ServerFehlerTyp.ZugriffVerweigert:
                    return Sprachtools.Translate("Sofi ist für Ihren Mandanten leider nicht verfügbar. Ursache könnte ein inaktiver Wartungsvertrag sein. Bitte konsultieren Sie Ihren FENVITO-Partner um einen Wartungsvertrag abzuschließen.");

                case ServerFehlerTyp.UngültigeAnfrage:
                    return Sprachtools.Translate("Ich konnte Ihre Frage leider nicht verstehen. Bitte formulieren Sie Ihre Frage vollständiger und versuchen Sie es erneut.");

                default:
                    return Sprachtools.Translate("Bei der Arbeit mit dem KI Server ist ein unerwarteter Fehler eingetreten. Wir arbeiten intensiv an der Wiederinbetriebnahme. Bitte wenden Sie sich bis dahin bei weiteren Fragen an unseren Support.");
            }
        }

        /// <summary>
        /// Entsorgt die Ressourcen
        /// </summary>
        public void Dispose()
        {
            // Calls after the first do nothing.
            if (!wurdeEntsorgt)
            {
                httpClient?.Dispose();
                wurdeEntsorgt = true;
            }
        }
    }
}
