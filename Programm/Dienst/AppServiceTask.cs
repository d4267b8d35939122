/*
 * Runs an HTTP endpoint for the app on the prefix configured in the ZEPHIR Einrichtung and answers
 * each request with a JSON object of string pairs. Run builds the listener, or rebuilds it when
 * the configured prefix no longer matches or listening has stopped, and starts Listen on a
 * background task. Listen handles one request at a time. Each GET or POST passes through
 * ValidiereAuthentifizierung, then LadeInputDaten for the JSON body, then LadeOutputDaten, which
 * picks the answer by URL. Failures become a RequestException status code plus an "error" entry,
 * and sessions are kept in sessionCache and the appsessions table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using DatabaseLibrary;
using Daten;
using Daten.Basis.RALVENOR;
using Logik.Mgmt;
using Newtonsoft.Json;
using Tools;
using WindowsControlLibrary;
using WindowsControlLibrary.Misc;
using Benutzerverwaltung = WindowsControlLibrary.Benutzerverwaltung;
using Globalization = WindowsControlLibrary.Globalization;
using Mandanten = WindowsControlLibrary.Mandanten;
using ZephirEinrichtung = WindowsControlLibrary.ZephirEinrichtung;

namespace Dienst
{
    public class AppServiceTask : ServiceTask
    {
        /// <summary>
        /// Null whenever the service is not listening; Dispose always resets it, and Run uses null
        /// or a stopped listener as the signal to rebuild.
        /// </summary>
        private HttpListener listener;
        private Task listenerTask;
        /// <summary>
        /// Created lazily by the first "/zef" or "/zef_unterbrechungen" request and then reused for
        /// all later requests.
        /// </summary>
        private RalvenorClient ralvenorClient;
        /// <summary>
        /// True only while Dispose runs, so the outer catch in Listen can tell a shutdown from a
        /// real listening error.
        /// </summary>
        private bool isDisposing;

        /// <summary>
        /// A Basic password starting with this prefix is treated as a session key handed out by an
        /// earlier login, not as a password.
        /// </summary>
        private const string KEY_PREFIX = "#Key:";
        /// <summary>
        /// With this prefix, the rest of the password is passed straight to the database connection
        /// test, and no appsessions row is written.
        /// </summary>
        private const string CRYPTED_PREFIX = "#Crypted:";

        /// <summary>
        /// Maps user name and session key to the loaded user and the session's expiry. It is only
        /// touched during request handling in Listen, and an entry is removed only when a lookup
        /// finds it expired.
        /// </summary>
        private readonly Dictionary<(string User, string SessionKey), (Benutzerverwaltung.User User, DateTime Expiration)> sessionCache = new Dictionary<(string User, string SessionKey), (Benutzerverwaltung.User User, DateTime Expiration)>();

        public AppServiceTask() : base(ZephirServiceTyp.AppService)
        {
        }

        /// <summary>
        /// Closing the listener makes a blocking GetContext in Listen throw, which ends that loop.
        /// The empty catch absorbs errors from Close or Task.Dispose (which throws while the task
        /// is still running), so the fields are always reset afterwards.
        /// </summary>
        public override void Dispose()
        {
            isDisposing = true;

            try
            {
                listener?.Close();
                listenerTask?.Dispose();
            }
            catch { }

            listener = null;
            listenerTask = null;
            isDisposing = false;
        }

        protected override bool Run()
        {
            if (listener?.Prefixes.FirstOrDefault().TrimEnd('/') != ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().AppServicePrefix.TrimEnd('/'))
                Dispose();

            if (listener == null || !listener.IsListening)
            {
                Dispose();

                try
                {
                    if (!HttpListener.IsSupported)
                        throw new Exception("Windows XP SP2 or Server 2003 is required to use the HttpListener class.");
                    if (string.IsNullOrWhiteSpace(ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().AppServicePrefix))
                        throw new Exception(Globalization.Sprachtools.Translate("Server-Prefix in ZEPHIR Einrichtung nicht konfiguriert!"));

                    listener = new HttpListener();
                    listener.Prefixes.Add(ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().AppServicePrefix.TrimEnd('/') + "/");
                    // OPTIONS preflight requests get no credential challenge, while every other
                    // method requires Basic. That way context.User carries the
                    // HttpListenerBasicIdentity read in ValidiereAuthentifizierung.
                    listener.AuthenticationSchemeSelectorDelegate = request =>
                    {
                        VerweisManager.SendMessage($"Request AuthenticationSelector: {request.Url.ToString()}");

                        if (request.HttpMethod == "OPTIONS")
                            return AuthenticationSchemes.Anonymous;
                        else
                            return AuthenticationSchemes.Basic;
                    };
                    listener.Start();

                    // Listen blocks in GetContext, so it runs on its own task and Run can return
                    // at once.
                    listenerTask = new Task(Listen);
                    listenerTask.Start();
                }
                catch (Exception ex)
                {
                    // Leaves the listener null after a start failure, so Run returns false and the
                    // next Run attempts a fresh start.
                    Dispose();
                    VerweisManager.SendException(ex);
                }
            }

            return listener?.IsListening ?? false;
        }

        /// <summary>
        /// Reads the whole body as UTF-8 and expects a flat JSON object of strings. Any parse or
        /// read failure is reported to the client as 400 Bad Request.
        /// </summary>
        private Dictionary<string, string> LadeInputDaten(Stream Stream)
        {
            try
            {
                using (var sr = new StreamReader(Stream, Encoding.UTF8))
                    return (Dictionary<string, string>)JsonConvert.DeserializeObject(sr.ReadToEnd(), typeof(Dictionary<string, string>));
            }
            catch (Exception ex)
            {
                throw new RequestException(HttpStatusCode.BadRequest, Nachricht: Globalization.Sprachtools.Translate("Deserialisierung fehlgeschlagen"), InnerException: ex);
            }
        }

        protected override void SetIntervallMinuten()
        {
            // Dropping the cached Einrichtung after a version change lets the next GetEinrichtung
            // call in Run see a changed prefix.
            if (ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().VersionChanged)
                ZephirEinrichtung.ZephirEinrichtung.ResetCache();

            IntervallMinuten = 30;
        }

        /// <summary>
        /// Chooses the answer by exact match on the raw URL, so a path with a query string falls
        /// through to the 404 at the end.
        /// </summary>
        private Dictionary<string, string> LadeOutputDaten(string Url, Dictionary<string, string> InputDaten, Benutzerverwaltung.User User, string SessionKey)
        {
            switch (Url)
            {
                case "/login":
                    // The keys are translated text and depend on the active language. Only
                    // "SessionKey" is a fixed key the client can rely on.
                    Dictionary<string, string> daten = new Dictionary<string, string>()
                {
                    { Globalization.Sprachtools.Translate("Anzeigename"), User.VollName },
                };
                    // Builds initials from the first letter of the first and last name. A missing
                    // or empty name contributes nothing, since concatenating null yields an empty
                    // string.
                    daten.Add(Globalization.Sprachtools.Translate("Anzeigekürzel"), (User.Vorname?.Length > 0 ? User.Vorname.Substring(0, 1) : null) + (User.Nachname?.Length > 0 ? User.Nachname.Substring(0, 1) : null));
                    daten.Add("SessionKey", SessionKey);
                    return daten;

                case "/logout":
                    return new Dictionary<string, string>();

                case "/info":
                    var infos = new Dictionary<string, string>()
                {
                    { Globalization.Sprachtools.Translate("Benutzer"), User.Username },
                    { Globalization.Sprachtools.Translate("Benutzernr."), User.UserNummer.ToString() },
                    { Globalization.Sprachtools.Translate("Benutzertyp"), User.Benutzertyp.Bezeichnung },
                    { Globalization.Sprachtools.Translate("Name"), User.VollName },
                };

                    // Staff and temporary workers get their number prefixed with "P" or "L".
                    // Suppliers get their number without a prefix, or an empty string when no row
                    // is found.
                    if (User.Benutzertyp == Benutzerverwaltung.Benutzertyp.Mitarbeiter)
                        infos.Add(Globalization.Sprachtools.Translate("Personalnr."), "P" + DatabaseLibrary.DbConnection.Current.getScalar($"SELECT Nummer FROM personal WHERE PersID={User.PersonID}"));

                    else if (User.Benutzertyp == Benutzerverwaltung.Benutzertyp.Leiharbeiter)
                        infos.Add(Globalization.Sprachtools.Translate("Personalnr."), "L" + DatabaseLibrary.DbConnection.Current.getScalar($"SELECT Nummer FROM leiharbeiter WHERE LeihArbID={User.PersonID}")?.ToString());
                    else if (User.Benutzertyp == Benutzerverwaltung.Benutzertyp.Lieferant)
                        infos.Add(Globalization.Sprachtools.Translate("Lieferantennr."), DatabaseLibrary.DbConnection.Current.getScalar($"SELECT Nummer FROM kunden WHERE KundenID={User.PersonID}")?.ToString() ?? string.Empty);

                    infos.Add(Globalization.Sprachtools.Translate("Firma"), Mandanten.Mandant.Current.Firma);
                    infos.Add(Globalization.Sprachtools.Translate("Datenbank"), DbConnection.Current.ToStringConnection());
                    infos.Add(Globalization.Sprachtools.Translate("Serverzeit"), DbConnection.Current.GetDateTime().ToString());

                    infos.Add(Globalization.Sprachtools.Translate("Mandantversion"), Mandanten.Mandant.Current.ZephirVersion);
                    infos.Add(Globalization.Sprachtools.Translate("Dienstversion"), VersionHelper.Format(CurrentAnwendung.Version, true));

                    return infos;

                case "/zef_unterbrechungen":
                    if (ralvenorClient == null)
                        ralvenorClient = new RalvenorClient();

                    // The events are serialized as a JSON array of [guid, name, position] string
                    // triples and placed inside the "events" value. The client therefore has to
                    // decode that value a second time.
                    ralvenorClient.LoadEvents(EventContext.Unterbrechungen, true);
                    return new Dictionary<string, string>()
                {
                    { "events", JsonConvert.SerializeObject(ralvenorClient.RalvenorEvents.Select(s => new[] { s.EventGuid.ToString(), s.EventName, s.Position.ToString() }).ToList()) },
                };

                case "/zef":
                    if (ralvenorClient == null)
                        ralvenorClient = new RalvenorClient();

                    // A missing "EventGuid" entry, a body without data, or a malformed GUID all
                    // end in 400 Bad Request.
                    Guid guidEvent;
                    try
                    {
                        guidEvent = Guid.Parse(InputDaten["EventGuid"]);
                    }
                    catch (Exception ex)
                    {
                        throw new RequestException(HttpStatusCode.BadRequest, Nachricht: Globalization.Sprachtools.Translate("Invalide Event-GUID"), InnerException: ex);
                    }

                    // Only staff and temporary workers have a Ralvenor lookup. For any other user
                    // type the query stays null and the request is rejected below.
                    string getRalvenorUserGuid = User.Benutzertyp == Benutzerverwaltung.Benutzertyp.Mitarbeiter
                        ? $"SELECT RalvenorUserGuid, eOptionen FROM personal WHERE PersID={User.PersonID}"
                        : User.Benutzertyp == Benutzerverwaltung.Benutzertyp.Leiharbeiter
                        ? $"SELECT RalvenorUserGuid, eOptionen FROM leiharbeiter WHERE LeiharbID={User.PersonID}"
                        : null;

                    if (getRalvenorUserGuid != null)
                    {
                        using (var reader = DatabaseLibrary.DbConnection.Current.getResultReaderEx(getRalvenorUserGuid))
                            if (reader.Read())
                            {
                                Guid userGuid;
                                try
                                {
                                    // An empty or unparsable RalvenorUserGuid means the person was
                                    // never registered as a reporter.
                                    userGuid = Guid.Parse(reader.GetString("RalvenorUserGuid"));
                                }
                                catch (Exception ex)
                                {
                                    throw new RequestException(HttpStatusCode.BadRequest, Nachricht: Globalization.Sprachtools.Translate("Der Benutzer ist nicht als Ralvenor-Melder registriert."), InnerException: ex);
                                }

                                // The event is sent only when the person's option flags include
                                // ZEPHIR_Meldung_anzeigen.
                                if (!WindowsControlLibrary.Misc.Util.HasFlag(reader.GetInt32("eOptionen"), (int)RalvenorOptionen.ZEPHIR_Meldung_anzeigen))
                                    throw new RequestException(HttpStatusCode.BadRequest, Nachricht: Globalization.Sprachtools.Translate("Für den Ralvenor-Melder ist die Meldung per App inaktiv."));

                                ralvenorClient.SendEvent(userGuid, guidEvent, ZeitRecordTyp.Automatisch_AppStart);
                            }
                            else
                                throw new RequestException(HttpStatusCode.BadRequest, Nachricht: Globalization.Sprachtools.Translate("Der Benutzer ist nicht als Ralvenor-Melder registriert."));
                    }
                    else
                        throw new RequestException(HttpStatusCode.BadRequest, Nachricht: Globalization.Sprachtools.Translate("Der Benutzer ist kein Personal."));

                    return new Dictionary<string, string>();
            }

            // Reached for every URL that no case handles.
            throw new RequestException(HttpStatusCode.NotFound, Nachricht: Globalization.Sprachtools.Translate("Unbekannte URL"));
        }

        /// <summary>
        /// Handles requests strictly one after another until the listener stops. GetContext throws
        /// once Dispose closes the listener, which leads to the outer catch.
        /// </summary>
        public void Listen()
        {
            VerweisManager.SendMessage($"Listening on Prefixes: {string.Join(", ", listener.Prefixes)}");

            try
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    VerweisManager.SendMessage($"Request GetContext: {context.Request.Url.ToString()}", anhaengText: $"User: {context.User?.Identity?.Name}");

                    HttpListenerRequest request = context.Request;
                    HttpListenerResponse response = context.Response;

                    try
                    {
                        // CORS headers go on every response, including OPTIONS preflights. A
                        // preflight receives only these headers and an empty body when the
                        // response is closed below.
                        response.Headers.Add("Access-Control-Allow-Origin", "*");
                        response.Headers.Add("Access-Control-Allow-Methods", "POST, GET");
                        response.Headers.Add("Access-Control-Allow-Headers", "authorization, content-type");

                        if (request.HttpMethod != "OPTIONS")
                        {
                            if (request.HttpMethod == "GET" || request.HttpMethod == "POST")
                            {
                                // Authentication runs before the body is read, so a rejected
                                // request never reaches parsing or dispatch.
                                var benutzer = ValidiereAuthentifizierung(context.User, out var sessionKey);

                                var inDaten = LadeInputDaten(request.InputStream);
                                var outDaten = LadeOutputDaten(request.RawUrl, inDaten, benutzer, sessionKey);

                                // Disposing the writer flushes the JSON, and closing the stream
                                // completes the body.
                                using (var sw = new StreamWriter(response.OutputStream, Encoding.UTF8))
                                    sw.Write(JsonConvert.SerializeObject(outDaten));
                                response.OutputStream.Close();
                            }
                            else
                            {
                                throw new RequestException(HttpStatusCode.MethodNotAllowed);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        VerweisManager.SendException(ex, Nachricht: "Fehler bei der Anfrage-Verarbeitung", MessageType: ex is RequestException ? MessageType.Information : MessageType.Error);

                        // Each step has its own try because the status line or body may already
                        // have been sent when the error happened, and changing them then would
                        // throw. Without a RequestException, the status defaults to 500.
                        try { response.StatusCode = (int?)((ex as RequestException)?.StatusCode) ?? (int)HttpStatusCode.InternalServerError; } catch { }

                        try { response.StatusDescription = ex.Message; } catch { }

                        try
                        {
                            using (var sw = new StreamWriter(response.OutputStream, Encoding.UTF8))
                                sw.Write(JsonConvert.SerializeObject(new Dictionary<string, string>()
                                {
                                    { "error", ex.Message },
                                }));
                            response.OutputStream.Close();
                        }
                        catch { }
                    }

                    // Runs for success, error and OPTIONS alike, so every request receives a
                    // response.
                    response.Close();
                }
            }
            catch (Exception ex)
            {
                // A shutdown through Dispose is expected and stays silent. Any other listening
                // failure is logged and the listener is torn down so that Run rebuilds it.
                if (!isDisposing)
                {
                    VerweisManager.SendException(ex, Nachricht: "Fehler beim HTTP-Listening");
                    Dispose();
                }
            }
        }

        /// <summary>
        /// Validiert die Authentifizierung des Aufrufs
        /// </summary>
        private Benutzerverwaltung.User ValidiereAuthentifizierung(IPrincipal Prinicipal, out string SessionKey)
        {
            if (Prinicipal == null)
                throw new RequestException(HttpStatusCode.Unauthorized, Nachricht: Globalization.Sprachtools.Translate("Es liegt kein Benutzer vor"));

            if (!(Prinicipal.Identity is HttpListenerBasicIdentity identity))
                throw new RequestException(HttpStatusCode.Unauthorized, Nachricht: Globalization.Sprachtools.Translate("Es liegt keine Identität vor"));

            if (!identity.IsAuthenticated)
                throw new RequestException(HttpStatusCode.Unauthorized, Nachricht: Globalization.Sprachtools.Translate("Es liegt keine Authentisierung vor"));

            if (string.IsNullOrWhiteSpace(identity.Name))
                throw new RequestException(HttpStatusCode.Unauthorized, Nachricht: Globalization.Sprachtools.Translate("Ungültige Benutzerbezeichnung"));

            if (string.IsNullOrEmpty(identity.Password))
                throw new RequestException(HttpStatusCode.Unauthorized, Nachricht: Globalization.Sprachtools.Translate("Anmeldung mit leerem Passwort nicht erlaubt"));

            // A session key found in the cache and not yet expired by database time skips all
            // database checks. An expired entry is dropped, and the key is then checked against
            // appsessions again below.
            if (identity.Password.StartsWith(KEY_PREFIX) && sessionCache.TryGetValue((identity.Name, identity.Password), out var session))
            {
                if (DbConnection.Current.GetDate() < session.Expiration)
                {
                    SessionKey = identity.Password;
                    return session.User;
                }
                else
                    sessionCache.Remove((identity.Name, identity.Password));
            }

            // The user name is matched through a query parameter, and an unknown name gives a
            // generic 401.
            int? userId = DbTools.ToNullableInt(DbConnection.Current.getScalar(@"SELECT UserID FROM user WHERE aUserName=?", new Parameter("aUserName", identity.Name)));

            if (!userId.HasValue)
                throw new RequestException(HttpStatusCode.Unauthorized, Nachricht: Globalization.Sprachtools.Translate("Ungültige Anmeldedaten"));

            var user = new Benutzerverwaltung.User(userId.Value, false);

            // Terminal and service accounts are refused even when their credentials are correct.
            if (user.Benutzertyp.IsTerminalUser || user.Benutzertyp == Benutzerverwaltung.Benutzertyp.Service)
                throw new RequestException(HttpStatusCode.Unauthorized,
                    Nachricht: Globalization.Sprachtools.Translate("Ein Benutzer vom Typ '{0}' kann sich nicht über die App anmelden.", user.Benutzertyp.Bezeichnung));

            try
            {
                if (identity.Password.StartsWith(KEY_PREFIX))
                {
                    SessionKey = identity.Password;

                    // Accepts a stored session with no expiry or one that has not yet expired,
                    // taking the one that expires latest. A key without a matching row ends in the
                    // generic 401 below.
                    using (var reader = DbConnection.Current.getResultReaderEx(@"
SELECT * FROM appsessions WHERE UserID=? AND aSessionKey=? AND (dateExpiration IS NULL OR CURRENT_DATE < dateExpiration) ORDER BY dateExpiration DESC LIMIT 1",
                        new Parameter("UserID", user.UserID), new Parameter("aSessionKey", SessionKey)))
                        if (reader.Read())
                            sessionCache.Add((identity.Name, SessionKey), (user, reader.GetDateTime("dateExpiration")));
                        else
                            throw new Exception("Session-Key nicht gültig");
                }
                else
                {
                    // The password is verified by opening and at once closing a database
                    // connection with the derived provider name and password. If the connection
                    // fails, the catch below turns that into 401.
                    Benutzerverwaltung.User.GetCryptedUser(DbConnection.Current.Database, identity.Name, identity.Password, out var cryptedPw, out var providerName, out var pw);

                    //nur prüfen
                    new DbConnectionRaw(DbConnection.Current.Interface, DbConnection.Current.Database, DbConnection.Current.Server, DbConnection.Current.Port, providerName,
                         identity.Password.StartsWith(CRYPTED_PREFIX) ? identity.Password.Substring(CRYPTED_PREFIX.Length) : pw).Close();

                    // Every password login issues a new key, valid for 180 days from the database
                    // date. For "#Crypted:" logins the key is not stored, so it lives only in
                    // sessionCache.
                    SessionKey = KEY_PREFIX + Guid.NewGuid().ToString();
                    DateTime expiration = DbConnection.Current.GetDate().AddDays(180);

                    if (!identity.Password.StartsWith(CRYPTED_PREFIX))
                        DbConnection.Current.InsertValues("appsessions",
                            new Parameter("UserID", userId),
                            new Parameter("aSessionKey", SessionKey),
                            new Parameter("dateExpiration", expiration)
                            );

                    sessionCache.Add((identity.Name, SessionKey), (user, expiration));
                }
            }
            catch (Exception ex)
            {
                // Any failure in this block is reported with the same generic message, so the
                // client cannot tell a wrong password from an unknown session key.
                throw new RequestException(HttpStatusCode.Unauthorized, Nachricht: Globalization.Sprachtools.Translate("Ungültige Anmeldedaten"), InnerException: ex);
            }

            return user;
        }

        /// <summary>
        /// Carries the HTTP status from the handlers to Listen, which writes it as the response
        /// status and reports the error as information rather than as an error. A null message
        /// becomes an empty string.
        /// </summary>
        public class RequestException : Exception
        {
            public RequestException(HttpStatusCode StatusCode, string Nachricht = null, Exception InnerException = null) : base(Nachricht ?? string.Empty, InnerException)
            {
                this.StatusCode = StatusCode;
            }

            public HttpStatusCode StatusCode { get; set; }
        }
    }
}
