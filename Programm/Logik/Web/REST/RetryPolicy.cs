/*
 * Runs an action up to MaxWiederholungen times with a fixed blocking pause between attempts and
 * rethrows the last failure. Cancellation is passed on at once, and a ThreadAbortException is
 * turned into an OperationCanceledException.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using WindowsControlLibrary.Globalization;

namespace Logik.Web.REST
{
    public class RetryPolicy
    {
        public static int MaxwiederholungenVorgabe = 3;

        public RetryPolicy(TimeSpan AntwortIntervall)
        {
            // Clamped so that at least one attempt always runs, even if the static default is zero
            // or negative.
            MaxWiederholungen = Math.Max(1, MaxwiederholungenVorgabe);
            Antwortintervall = AntwortIntervall;
        }

        public TimeSpan Antwortintervall { get; private set; }
        
        public int MaxWiederholungen { get; set; }

        public T Execute<T>(Func<T> Aktion)
        {
            // Starts at 1, so the limit counts total attempts. With 3, the action runs up to three
            // times with two pauses, and the third failure is rethrown.
            var wiederholungsZähler = 1;
            T ergebnis;
            while (true)
            {
                try
                {
                    ergebnis = Aktion();
                }
                catch (OperationCanceledException ex)
                {
                    ExceptionDispatchInfo.Capture(ex).Throw();
                    continue;
                }
                catch (ThreadAbortException ex)
                {
                    throw new OperationCanceledException(ex.Message, ex);
                }
                catch(Exception)
                {
                    wiederholungsZähler++;
                    if (wiederholungsZähler > MaxWiederholungen)
                        throw;
                    
                    Task.Delay(Antwortintervall).Wait();
                    continue;
                }
                break;
            }
            return ergebnis;
        }
    }
}
