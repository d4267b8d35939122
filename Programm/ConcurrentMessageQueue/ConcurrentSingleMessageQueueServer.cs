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
    public class ConcurrentSingleMessageQueueServer : CCSMQ_Base
    {
        public ConcurrentQueue<string> QueueTxt = new();
        public SemaphoreSlim QueueSema = new(0);
        static int uid;

        public ConcurrentSingleMessageQueueServer(ConcurrentSingleMessageQueue<string> queue)
        {
            CcSMsgQ = queue;
            CcSMsgQ.RegisterServer(this);
        }

        #region Worker
        private void WorkerThread(object data)
        {
            var cancellationToken = CcSMsgQ.cts;

            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    // -1 is Timeout.Infinite; only cancellation ends the wait.
                    if(SemaMsgAvailable.Wait(-1, cancellationToken.Token))
                    {
                        var txt = CcSMsgQ.Dequeue(true, out bool _);
                        // A failed dequeue is stored as an empty string so QueueTxt and QueueSema
                        // stay in step.
                        QueueTxt.Enqueue(txt != null ? txt : "");
                        // QueueSema counts the unread entries in QueueTxt.
                        QueueSema.Release();
                        DebugHelper.DebugMsgStc($"[{Thread.CurrentThread.ManagedThreadId}] CCsMQ-Server::ReceiveText<WorkerEx>: {txt}");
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
        #endregion Worker


        public void Run()
        {
            Id = Interlocked.Increment(ref uid);
            new Thread(WorkerThread) { Name = $"CCMQ_Server {Id:00}" }.Start();
        }
    }
}
