using System.Threading;
using Daten;

namespace FormularModul.SyncPDF
{
    /// <summary>
    /// Serialises PDF creation across processes through a named system-wide mutex.
    /// </summary>
    public class SyncPDF
    {
        /// <summary>
        /// mutex for sync operations
        /// </summary>
        public static Mutex mtx;
        /// <summary>
        /// current instance owns the mutex
        /// </summary>
        public static bool bMtxOwner;
        /// <summary>
        /// to avoid a mutex "overload"
        /// </summary>
        public static int mtx_counter;

        /// <summary>
        /// releases the mutex
        /// </summary>
        public static void FreeMutex()
        {
            if (mtx != null)
            {
                try
                {
                    // Releases as many times as it was acquired, then closes the handle. Errors
                    // are ignored, so a failed release still leaves the mutex variable as it was.
                    while (mtx_counter > 0)
                    {
                        mtx.ReleaseMutex();
                        mtx_counter--;
                    }

                    mtx.Close();
                    mtx = null;

                    bMtxOwner = false;
                }
                catch { }
            }
        }

        /// <summary>
        /// requests the mutex
        /// </summary>
        public static bool GetMutex()
        {
            try
            {
                // Asks for initial ownership. If another process already holds the mutex,
                // bMtxOwner is false and the method returns false at once instead of waiting. Each
                // call creates a new Mutex object and overwrites mtx.
                mtx = new Mutex(true, "zephir_syncpdf", out bMtxOwner);
                if (!bMtxOwner)
                    bMtxOwner = mtx.WaitOne(0);
                if (bMtxOwner)
                {
                    mtx_counter++;
                    return true;
                }
            }
            catch (System.Exception Exc)
            {
                VerweisManager.SendeAusnahme(Exc);
            }
            return false;
        }
    }
}
