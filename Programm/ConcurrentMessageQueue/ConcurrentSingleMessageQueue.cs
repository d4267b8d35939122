using System;
using System.Collections.Concurrent;
using System.Threading;
using Valnefen.Support;

namespace ConcurrentMessageQueue
{
    /// <summary>
    /// Die Nachrichten an sich wird über einfache Strings kommuniziert. 
    /// Innerhalb dieses Zephir-Ralvenor-IO-Dienstes reicht das erstma aus.
    /// Die Klassen stellen die Unterscheidung zwischen Sender und Empfänger
    /// sicher.
    /// ACHTUNG: Es gibt noch Reste von Methoden der Senderprüfung zwischen
    /// Client/Server!
    /// (Die Nachrichten kommen immer „blockweise” im CSV-Format an. Es können
    /// daher int- und float-Felder oder mehrzeilige Nachrichten auftreten)
    /// </summary>
    public class ConcurrentSingleMessageQueue<T>
    {
        public int Id { get; private set; }
        static int uid = 0;

        /// <summary>
        /// Each entry carries the side it is addressed to (see Destination) and the payload.
        /// </summary>
        private readonly ConcurrentQueue<(bool Source, T Data)> ccq = new();

        internal CancellationTokenSource cts = new();
        public CCSMQ_Base ccClient, ccServer;

        private SemaphoreSlim semaBusy = new(1, 1);

        public ConcurrentSingleMessageQueue()
        {
            initCounter_Temp++;
            Id = Interlocked.Increment(ref uid);
        }
        private static int initCounter_Temp = 0;
        private static int initCounterS_Temp = 0;

        /// <summary>Count of Messages in Queue</summary>
        public int Count => ccq.Count;

        private bool Signal(bool server)
        {
            // A non-blocking try: if the busy slot is taken, no signal is sent and the message
            // waits in the queue.
            if (!semaBusy.Wait(0))
            {
                DebugHelper.DebugMsgStc("CCMQ-SemaBusy is BUSY!!!");
                return false;
            }

            // Nothing queued: the slot is given back at once because no Dequeue will release it.
            int dest = PeekDestination();
            if (dest < 0)
            {
                semaBusy.Release();
                return true;
            }

            // The busy slot stays taken until a Dequeue releases it, so only one signal is pending
            // at a time. The side the head entry is addressed to is signalled.
            if (dest == 1)
            {
                ccServer?.Sema_Release();
            }
            else
            {
                ccClient?.Sema_Release();
            }
            return true;
        }

        public void Clear()
        {
            while (ccq.Count > 0)
            {
                ccq.TryDequeue(out (bool, T) _);
            }

            // Cancelling stops both worker loops; the source is not recreated, so the queue stays
            // cancelled afterwards.
            cts.Cancel();
            ccClient?.Clear();
            ccServer?.Clear();

            semaBusy = new SemaphoreSlim(1, 1);
        }

        public bool IsCanceled => cts.IsCancellationRequested;

        public T Dequeue(bool server, out bool result42)
        {
            if (!ccq.TryPeek(out var last))
            {
                result42 = false;
                return default;
            }

            // Only the head entry is checked; if it belongs to the other side, nothing is returned
            // even if later entries match.
            if (last.Source != server)
            {
                result42 = false;
                return default;
            }
            result42 = true;

            if (ccq.TryDequeue(out var ret))
            {
                try
                {
                    // Frees the busy slot taken in Signal; a release without a prior take throws
                    // and is ignored here.
                    semaBusy.Release();
                    Signal(PeekDestination() == 1);
                }
                catch (Exception Exc)
                {
                    var e = Exc.Message;
                }
                return last.Data;
            }

            return default;
        }

        public void Enqueue(bool server, T item)
        {
            (bool Source, T Data) a = (server, item);

            ccq.Enqueue(a);

            try
            {
               Signal(server);
            }
            catch (Exception Exc)
            {
                var a1 = Exc.Message;
            }
        }

        /// <summary>
        /// Returns 1 for server, 0 for client, -1 when the queue is empty.
        /// </summary>
        public int PeekDestination()
        {
            if (ccq.TryPeek(out var ret))
            {
                return ret.Source ? 1 : 0;
                }
            else
            {
                return -1;
            }
        }

        public void RegisterServer(ConcurrentSingleMessageQueueServer value)
        {
            ccServer = value;
        }
        public void RegisterClient(ConcurrentSingleMessageQueueClient value)
        {
            ccClient = value;
        }
    }
}
