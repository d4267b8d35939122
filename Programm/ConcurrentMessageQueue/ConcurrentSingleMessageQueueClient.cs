/*
 * Client end of the shared string queue. The constructor registers it with the queue, and PushText
 * puts text on the queue flagged for the server. Incoming entries flagged for the client are taken
 * either by the worker thread started with Run, which raises SendText, or by PopTextAsync. Both
 * consume the same semaphore, so each signal wakes only one of them.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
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
    public class ConcurrentSingleMessageQueueClient : CCSMQ_Base
    {
        public delegate void EventHandlerTextReceived(string data);
        public delegate void EventHandlerSendText(string data);
        public event EventHandlerTextReceived TextReceived;
        public event EventHandlerSendText SendText;

        /// <summary>
        /// Starts at -1, so the first Run gives Id 0 and the thread name CCMQ_Client 00.
        /// </summary>
        static int uid = -1;

        public ConcurrentSingleMessageQueueClient(ConcurrentSingleMessageQueue<string> queue)
        {
            CcSMsgQ = queue;
            CcSMsgQ.RegisterClient(this);
        }

        #region Worker
        private void workerThread(object data)
        {
            // This is the queue's token source; the queue's Clear cancels it, which ends this loop
            // through OperationCanceledException.
            var cancellationToken = CcSMsgQ.cts;

            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    if (SemaMsgAvailable.Wait(Timeout.Infinite, cancellationToken.Token))
                    {
                        DebugHelper.DebugMsgStc("semaMsgAvailable OK ***");
                        // If the head entry is flagged for the server, this returns null and
                        // nothing is raised.
                        var txt = CcSMsgQ.Dequeue(false, out _);
                        DebugHelper.DebugMsgStc($"[{Thread.CurrentThread.ManagedThreadId}] CCsMQ-Client::ReceiveText<WorkerEx>: {txt}");
                        if (txt != null)
                        {
                            SendText?.Invoke(txt);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception Exc)
            {
                var msg = Exc.Message;
            }

            IsClosing = true;
        }

        public async Task<string> PopTextAsync()
        {
            // 600000 ms is ten minutes; on timeout null is returned without touching the queue.
            if (!(await SemaMsgAvailable.WaitAsync(600000)))
            {
                return null;
            }

            var ret = CcSMsgQ.Dequeue(false, out bool result);
            // txt feeds only the log line: it is "<FAIL>" when the head entry was not for the
            // client, and the return value then stays null.
            var txt = result ? ((ret != null) ? ret : "") : "<FAIL>";
            DebugHelper.DebugMsgStc($"[{Thread.CurrentThread.ManagedThreadId}] CCsMQ-Client::ReceiveText<WorkerEx>: {txt}");

            return ret;
        }
        #endregion Worker


        public void PushText(string text)
        {
            DebugHelper.DebugMsgStc($"[{Thread.CurrentThread.ManagedThreadId}] CCsMQ-Client::SendText<WorkerEx>: {text}");
            // The true flag makes the queue signal the server's semaphore.
            CcSMsgQ.Enqueue(Destination.Server, text);
            TextReceived?.Invoke(text);
        }

        public void Run()
        {
            Id = Interlocked.Increment(ref uid);
            new Thread(workerThread) { Name = $"CCMQ_Client {Id:00}" }.Start();
	    }
    }
}
