/*
 * Runs an action repeatedly without any pause until it succeeds, the attempt limit is reached, or
 * a single attempt takes longer than the reset timeout. Both limits end in a
 * CircuitBreakerOpenException. Cancellation and TLS or SSL errors are passed on at once without
 * another attempt. The static IstTlsOderSslFehler decides which errors count as TLS or SSL errors
 * by checking the exception type name, keywords in the message, WebException status values and the
 * whole inner-exception chain.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.ExceptionServices;
using System.Threading;
using WindowsControlLibrary.Globalization;

namespace Logik.Web.REST
{
    public class CircuitBreaker
    {
        /// <summary>
        /// The limit is copied from RetryPolicy.MaxwiederholungenVorgabe when the instance is
        /// created, so later changes to that static field do not reach existing instances.
        /// </summary>
        public CircuitBreaker(TimeSpan ResetTimeout)
        {
            MaxWiederholungen = RetryPolicy.MaxwiederholungenVorgabe;
            resetTimeout = ResetTimeout;
        }

        public int MaxWiederholungen { get; set; }
        
        public T Execute<T>(Func<T> Action)
        {
            var retryCount = 0;
            // Holds the start time at first and then the time of the most recent failure, so the
            // timeout check below measures the duration of one attempt, not the total time.
            var exceptionTime = DateTimeOffset.UtcNow;
            // ReSharper disable once TooWideLocalVariableScope
            T ergebnis;
            while (true)
            {
                try
                {
                    ergebnis = Action();
                }
                catch (OperationCanceledException ex)
                {
                    // Rethrows the cancellation with its original stack trace, so no further
                    // attempt follows.
                    ExceptionDispatchInfo.Capture(ex).Throw();
                    continue;
                }
                catch (ThreadAbortException ex)
                {
                    throw new OperationCanceledException(ex.Message, ex);
                }
                catch (Exception ex)
                {
                    // spezielle Abfrage, um eine Authentifizierung des Clients bei SSL mit Zertifikaten zu erhalten z.B. E-Nvoice Server
                    if (IstTlsOderSslFehler(ex))
                        ExceptionDispatchInfo.Capture(ex).Throw();

                    var msg = Sprachtools.Translate("Die Verbindung zu Ihrem DMS - Server konnte nicht automatisch wiederhergestellt werden.") + "\n\n";

                    // With a one-minute timeout, an attempt that fails after hanging for 70
                    // seconds opens the breaker at once, whatever the attempt count is.
                    if (DateTimeOffset.UtcNow - exceptionTime > resetTimeout)
                        throw new CircuitBreakerOpenException(msg + Sprachtools.Translate("Ausführungszeit für die Aktion darf nicht {0} überschreiten.", resetTimeout));
                    retryCount++;
                    exceptionTime = DateTimeOffset.UtcNow;
                    // retryCount counts failures, so a limit of 3 allows three attempts. A limit
                    // of 1 or less stops after the first failure.
                    if (retryCount >= MaxWiederholungen)
                        throw new CircuitBreakerOpenException(msg + Sprachtools.Translate("Anzahl der Wiederholungen darf nicht {0} ({1}) überschreiten.", nameof(MaxWiederholungen), MaxWiederholungen));
                    continue;
                }
                break;
            }
            return ergebnis;
        }

        /// <summary>
        /// Returns false for null. Both English and German message texts are matched, and for
        /// WebException the status values TrustFailure, SecureChannelFailure and SendFailure also
        /// count. The checks then continue down the inner-exception chain.
        /// </summary>
        public static bool IstTlsOderSslFehler(Exception Ex)
        {
            if (Ex == null) return false;

            // Compares only the lowercased type name, so any exception whose type name contains
            // this text matches, whatever its namespace.
            if (Ex.GetType().Name.ToLower().Contains("authenticationexception"))
                return true;

            // Prüfe auf TLS/SSL-Fehler in der Fehlermeldung
            var message = Ex.Message?.ToLower() ?? "";
            if (message.Contains("ssl") ||
                message.Contains("tls") ||
                message.Contains("certificate") ||
                message.Contains("zertifikat") ||
                message.Contains("secure connection") ||
                message.Contains("sichere verbindung") ||
                message.Contains("handshake") ||
                message.Contains("authentication failed") ||
                message.Contains("protokollverletzung") ||
                message.Contains("authentifizierung fehlgeschlagen"))
            {
                return true;
            }

            // Prüfe HttpRequestException auf TLS-Probleme
            if (Ex is HttpRequestException httpEx && httpEx.InnerException != null)
            {
                return IstTlsOderSslFehler(httpEx.InnerException);
            }

            // Prüfe WebException auf Sicherheitsfehler
            if (Ex is System.Net.WebException webEx)
            {
                if (webEx.Status == System.Net.WebExceptionStatus.TrustFailure ||
                    webEx.Status == System.Net.WebExceptionStatus.SecureChannelFailure ||
                    webEx.Status == System.Net.WebExceptionStatus.SendFailure)
                {
                    return true;
                }
            }

            // Rekursiv prüfen, falls es eine Inner-Exception gibt
            return Ex.InnerException != null && IstTlsOderSslFehler(Ex.InnerException);
        }

        private readonly TimeSpan resetTimeout;    
    }

    /// <summary>
    /// Thrown when the attempt or time limit is exceeded. RetryPolicy treats it like any other
    /// failure and starts another outer attempt.
    /// </summary>
    public class CircuitBreakerOpenException : Exception
    {
        public CircuitBreakerOpenException() { }

        public CircuitBreakerOpenException(string Nachricht) : base(Nachricht) { }
    }
}
