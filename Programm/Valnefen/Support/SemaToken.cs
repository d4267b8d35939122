using System;
using System.Diagnostics;
using System.Threading;
using Timeout = System.Threading.Timeout;

namespace Valnefen.Support
{
    /// <summary>
    /// Erweiterung für <see cref="SemaphoreSlim"/> in deren Rahmen Diagnoses realisiert werden können
    /// </summary>
    public class SemaLock : SemaphoreSlim
    {
        /// <summary>
        /// UID of the token that currently holds the lock; a release must present this same UID.
        /// </summary>
        private int takenUID = -1;
        public int WaitTimeout { get; set; } = 60000;

        /// <summary>
        /// Initial and maximum count 1: a single slot that only one holder can take.
        /// </summary>
        public SemaLock() : base(1, 1) { }

        private SemaToken GetToken(bool b)
        {
            if (b)
            {
                var token = new SemaToken(this);
                takenUID = token.UID;
                return token;
            }
            return SemaToken.None;
        }

        /// <summary>
        /// Freigeben des <see cref="SemaToken"/>, falls dieser durch dieses Objekt den <see cref="SemaToken"/> usurpiert hat.
        /// </summary>
        /// <param name="semaToken">Optionaler <see cref="SemaToken"/></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        internal void Release(SemaToken semaToken)
        {
            // Only a real token releases, and only while the slot is occupied; releasing a free
            // lock does nothing.
            if (semaToken.Taken && (CurrentCount == 0))
            {
                // A token from an earlier hold, or another holder's token, throws instead of
                // freeing the current holder's slot.
                if (takenUID != semaToken.UID)
                {
                    throw new ArgumentOutOfRangeException(nameof(semaToken.UID));
                }
                else
                {
                    Release(1);
                }
            }
        }

        /// <summary>
        /// Releases the <see cref="SemaphoreSlim"/> object <b>>once</b>.
        /// </summary>
        /// <returns>the previous count of the <see cref="SemaphoreSlim"/></returns>
        /// <exception cref="NotSupportedException">Always!</exception>
        public new int Release()
        {
            // Hides the base Release so callers must release through the token that acquired the
            // lock.
            throw new NotSupportedException(MethodNameHelper.CallerMemberName(this));
        }

        /// <summary>
        /// Warten auf den <see cref="SemaToken"/> (<see cref="Infinite"/> = <see langword="true"/>)
        /// (Innerhalb eines Tasks kann 'SemaphoreSlim.WaitAsync' verwendet werden)
        /// </summary>
        /// <param name="millisecondsTimeout">If != <see langword="null"/>: use this timeout for waiting</param>
        /// <param name="throwOnTimeout">If != <see langword="null"/>: Defines Exc with method name</param>
        /// <returns><see cref="SemaToken"/></returns>
        public SemaToken Wait(int millisecondsTimeout, string? throwOnTimeoutMethodName = null)
        {
            // Timeout.Infinite is -1; anything smaller is rejected before waiting.
            if (millisecondsTimeout < Timeout.Infinite)
            {
                throw new ArgumentOutOfRangeException(nameof(millisecondsTimeout));
            }

            // On timeout without a method name, SemaToken.None is returned; callers must check
            // Taken.
            var takenA = base.Wait(millisecondsTimeout);
            
            if (!takenA && throwOnTimeoutMethodName != null)
            {
                throw new TimeoutException($"Timeout on enter SemaphoreSlimEx (calling method: {throwOnTimeoutMethodName})");
            }

            return GetToken(takenA);
        }

        /// <summary>
        /// Warten auf den <see cref="SemaToken"/>
        /// (<see cref="Infinite"/> = <see langword="true"/>)
        /// (Innerhalb eines Tasks kann 'SemaphoreSlim.WaitAsync' verwendet werden)
        /// </summary>
        /// <param name="throwOnTimeout">If != <see langword="null"/>: Defines Exc with method name</param>
        /// <returns><see cref="SemaToken"/></returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public SemaToken Wait_Infinite(string? throwOnTimeoutMethodName = null)
        {
            return Wait(Timeout.Infinite, throwOnTimeoutMethodName);
        }

        /// <summary>
        /// Warten auf den <see cref="SemaToken"/>
        /// (Innerhalb eines Tasks kann 'SemaphoreSlim.WaitAsync' verwendet werden)
        /// </summary>
        /// <param name="throwOnTimeout">If != <see langword="null"/>: Defines Exc with method name</param>
        /// <returns><see cref="SemaToken"/></returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public SemaToken Wait(string? throwOnTimeoutMethodName = null)
        {
            return Wait(WaitTimeout, throwOnTimeoutMethodName);
        }
    }
    public class SemaToken
    {
        /// <summary>
        /// Shared counter across all tokens; Interlocked keeps UIDs unique across threads.
        /// </summary>
        private static int id = 0;
        
        /// <summary>
        /// The None token has no lock, so Taken is false and Release does nothing.
        /// </summary>
        public static readonly SemaToken None = new();

        private readonly SemaLock? semaLock;
        
        public int UID { get; private set; }
        private SemaToken()
        {
            UID = Interlocked.Increment(ref id);
        }

        internal SemaToken(SemaLock semaLock) : this()
        {
            this.semaLock = semaLock;
        }
        public bool Taken
        {
            [DebuggerStepThrough] get { return semaLock != null; }
        }

        /// <summary>
        /// Freigeben des <see cref="SemaToken"/> auf der Klasse <see cref="SemaLock"/>.
        /// </summary>
        public void Release()
        {
            try
            {
                semaLock?.Release(this);
            }
            catch(Exception Exc)
            {
                Trace.Write($"EXC in SemaToken *** {Exc.Message}");
                // The exception is traced and rethrown, so a mismatched release still reaches the
                // caller.
                throw;
            }
        }

    }
}
