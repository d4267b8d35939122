/*
 * Base for the client and server ends of a ConcurrentSingleMessageQueue<string>. It holds the
 * shared queue, a closing flag and a semaphore whose count is the number of pending signals, which
 * the queue raises through Sema_Release.
 */
using System;
using System.Threading;
using Valnefen.Support;

namespace ConcurrentMessageQueue
{
    // *************************************************************** CCSMQ_Base
    public class CCSMQ_Base
    {
        protected int Id = -1;
        /// <summary>
        /// Starts at 0 and is capped at 10; an eleventh release throws, and Sema_Release turns that
        /// into false.
        /// </summary>
        protected SemaphoreSlim SemaMsgAvailable = new(0, 10);

        protected ConcurrentSingleMessageQueue<string> CcSMsgQ;

        public bool IsClosing { get; protected set; } = false;

        public void Clear()
        {
            SemaMsgAvailable = new SemaphoreSlim(0, 10);
        }

        public bool Sema_Release()
        {
            try
            {
                var oldSemaAvailableCount = SemaMsgAvailable.CurrentCount;
                SemaMsgAvailable.Release();
                var semaAvailableCount = SemaMsgAvailable.CurrentCount;
                if (oldSemaAvailableCount == semaAvailableCount)
                {
                    DebugHelper.DebugMsgStc("semaMsgAvailable UNCHANGED!!!");
                }

                return true;
            }
            catch (Exception Exc)
            { var msg = Exc.Message;
                return false;
            }
        }
    }

}
